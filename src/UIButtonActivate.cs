using UnityEngine;

/// <summary>
/// When the object is clicked, activate or deactivate another object.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Button Activate")]
public class UIButtonActivate : MonoBehaviour
{
	public UnityEngine.GameObject target;
	public bool state = true;

	/// <summary>
	/// A null target is ignored. When state is false, the target is deactivated.
	/// </summary>
	void	OnClick ()
	{
		if (target != null)
		{
			NGUITools.SetActive(target, state);
		}
	}
}
