/*
 * Keeps a mute setting under the PlayerPrefs key "Muted" (1 muted, 0 not) and shows the on or off
 * sprite to match. Start applies a saved setting and otherwise leaves the volume as it is. Each
 * toggle flips the volume between 0 and 1 and saves at once.
 */
using UnityEngine;

/// <summary>
/// Represents a single UI element within the game.
/// </summary>

public class SoundController : MonoBehaviour
{
	public UISprite on, off;
	
	private void Start()
	{
		if(PlayerPrefs.HasKey("Muted"))
		{
			AudioListener.volume = PlayerPrefs.GetInt("Muted") == 1? 0f: 1f;
			SetupSprites();
		}
	}

	private void OnEnable()
	{
		SetupSprites();
	}

	public void ToggleAudio()
	{
		AudioListener.volume = AudioListener.volume <= 0f? 1f: 0f;
		SetupSprites();
		PlayerPrefs.SetInt("Muted", AudioListener.volume <= 0f? 1: 0);
		PlayerPrefs.Save();
	}

	private void OnClick()
	{
		ToggleAudio();
	}
	
	private void SetupSprites()
	{
		if(on != null && off != null)
		{
			on.enabled = AudioListener.volume > 0f;
			off.enabled = !on.enabled;
		}
	}
}
