using UnityEngine;

/// <summary>
/// Represents a single UI element within the game.
/// </summary>

[AddComponentMenu("GameUI/SheepButtonController")]
public class SheepButtonController : MonoBehaviour
{
	public UIImageButton imageButton;
	public bool useTransits = false;
	
	private void Awake()
	{
		imageButton = GetComponent<UIImageButton>();
	}

	private void FireBeam()
	{
		GameRoot.PlayerMain.FireBeam();
	}

	private void OnPress(bool pressed)
	{
		// Fires once on press, not on release, and only while the image button is enabled.
		if(pressed && imageButton.enabled)
		{
			FireBeam();
		}
	}

	private void OnTransit(bool inTransit)
	{
		// make sure we only convert to sheep if the player isn't pressing another button on screen
		if(inTransit && useTransits && imageButton.enabled && GameStateManager.GetFocusedGameStateType() != eGameStateType.Practice)
		{
			FireBeam();
		}
	}
}
