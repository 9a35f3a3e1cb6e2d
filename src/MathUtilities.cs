using UnityEngine;

public static class MathUtilities
{
    #region Static Member Functions

    /// <summary>
    /// Returns launch angles in degrees for reaching (x, y) from the origin at the given speed;
    /// angle1 uses +√ and angle2 uses −√. Both stay 0 when the target is unreachable or x is about
    /// 0, which looks the same as a real 0° answer. For example, g=10, v=10, x=10, y=0 gives 45°
    /// for both.
    /// </summary>
    public static void CalculateAngleToAchieveTarget(float x, float y, float gravity, float speed, out float angle1, out float angle2)
    {
        angle1 = angle2 = 0.0f;

        float underRoot = Mathf.Pow(speed, 4) - gravity * (gravity * Mathf.Pow(x, 2) + 2 * y * Mathf.Pow(speed, 2));

        // If we have a negative root, we can't reach x & y with this speed
        // Leave both angles at zero
        if(underRoot < 0) return;

        var denominator = gravity * x;

        // dangerously close to infinity; leave both angles at zero
        if(Mathf.Approximately(denominator, 0)) return;

        var numerator1 = Mathf.Pow(speed, 2) + Mathf.Sqrt(underRoot);
        var numerator2 = Mathf.Pow(speed, 2) - Mathf.Sqrt(underRoot);

        angle1 = Mathf.Rad2Deg * Mathf.Atan(numerator1 / denominator);
        angle2 = Mathf.Rad2Deg * Mathf.Atan(numerator2 / denominator);
    }

    #endregion //Static Member Functions
}
