// Different types of weights
// http://www.blackwasp.co.uk/CSharpRandomWeighted.aspx

using System;
using System.Linq;

[Serializable]
public class Weights
{
    public float[] weights;

    /// <summary>
    /// Recomputed on every call, so changes to the weights take effect at once.
    /// </summary>
    private float total
    {
        get { return weights.Sum(); }
    }

    /// <summary>
    /// Gets a random index number based on the weighted values
    /// </summary>
    /// <returns>Index of weighted array</returns>
    public int GetIndex()
    {
        float rand = UnityEngine.Random.Range(0, total);
        float rollingSum = 0;

        float max = 0;
        float step = 0;

        for (int i = 0; i < weights.Length; i++)
        {
            max = step + weights[i]; // Add the current weight
            // Random.Range for floats can return its upper bound. The rand == total check sends
            // that edge case to the first index with a weight, not past the end.
            if (((rand >= rollingSum) && (rand < max)) || (rand == total && weights[i] > 0))
            {
                return i;
            }
            rollingSum = max;
            step += weights[i];
        }
        // Returns -1 only when nothing matched, for example when there are no weights.
        return -1;
    }
    
    public T GetEnumValue<T>()
    {
        Array values = System.Enum.GetValues(typeof(T));

        int index = GetIndex();
        // The index maps to enum declaration order, so the weights must line up with the order of
        // GetValues.
        if ((index >= 0) && (index < values.Length))
        {
            return (T)values.GetValue(index);
        }
        return default(T);
    }
}
