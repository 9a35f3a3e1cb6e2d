/*
 * Exits the focused title state on a click or on Enter, keypad Enter or Space, then disables
 * itself so the exit runs only once. Enabling or disabling the component switches its collider to
 * match, which stops further clicks.
 */
using UnityEngine;

/// <summary>
/// Represents a single UI element within the game.
/// </summary>

[AddComponentMenu("GameUI/StartButtonController")]
public class StartButtonController : MonoBehaviour
{
	void OnClick()
	{
		if(enabled)
		{
			(GameStateManager.GetFocusedGameState() as GameStateTitle).Exit();
			enabled = false;
		}
	}

	private void OnEnable()
	{
		collider.enabled = true;
	}

	private void OnDisable()
	{
		collider.enabled = false;
	}

	private void OnKey(KeyCode key)
	{
		KeyCode[] allowedKeys = new KeyCode[]{KeyCode.KeypadEnter, KeyCode.Return, KeyCode.Space};

		foreach(KeyCode allowedKey in allowedKeys)
		{
			if(allowedKey == key)
			{
				OnClick();
				break;
			}
		}
	}
}
