using UnityEngine;

/// <summary>
/// Represents a single UI element within the game.
/// </summary>

[AddComponentMenu("GameUI/UIButtonDelegate")]
public class UIButtonDelegate : MonoBehaviour
{
	public delegate void OnClickDelegate();
	public OnClickDelegate clickDelegate;
	
	public void OnClick()
	{
		if(clickDelegate != null)
		{
			clickDelegate();
		}
	}
	
	void OnDisable()
	{
		// Every subscriber is dropped on disable, so owners must re-register when it is enabled
		// again.
		clickDelegate = null;
	}
}
