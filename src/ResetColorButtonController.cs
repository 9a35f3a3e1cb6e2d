using UnityEngine;

/// <summary>
/// Represents a single UI element within the game.
/// </summary>

[AddComponentMenu("GameUI/ResetColorButtonController")]
public class ResetColorButtonController : MonoBehaviour
{
	void DoColorReset()
	{
		// The button only forwards to the player; no other state is touched.
		GameRoot.PlayerMain.ResetColorSliders();
	}
	
	void OnClick()
	{
		DoColorReset();
	}
}
