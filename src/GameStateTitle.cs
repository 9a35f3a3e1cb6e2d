/*
 * Runs the title screen. Focus start resets the background, shows the title and vignette panels
 * and plays menu music. The tap button stays disabled until the panel's PennerTween stops. Exit
 * reverses that tween and sets isExiting, so when the reversed tween stops, OnFocusUpdate replaces
 * this state with the main menu. Escape quits the application.
 */
using UnityEngine;

/// <summary>
/// Title state
/// </summary>
[AddComponentMenu("GameState/GameStateTitle")]
[GameStateType(eGameStateType.Title)]
public class GameStateTitle : GameStateBase
{
	private const string cPanelName = "PanelTitle";
	private const string cPanelVignetteName = "PanelVignette";

	private UIPanel panel;
	private StartButtonController tapScreen;
	
	private PennerTween tween;
	private bool isExiting;

	private UIPanel vignettePanel;
	
	private void Awake ()
	{
		panel = base.GetScenePanelByName (cPanelName);
		tween = panel.GetComponentInChildren<PennerTween>();
		
		vignettePanel = GetScenePanelByName (cPanelVignetteName);
	}
	
	/// <summary>
	/// Called when this state becomes the focused state.
	/// </summary>
	public override void OnFocusStart()
	{
		GameRoot.BackgroundManager.SwitchToWithFade (GameRoot.BackgroundManager.normalStartLevel, 0);

		NGUITools.SetActive (panel.gameObject, true);
		NGUITools.SetActive (vignettePanel.gameObject, true);

		GameRoot.Music.PlayCategory(MusicManager.eCategory.MainMenu);
		// Looked up by child name on every focus start, then disabled so taps are ignored while
		// the intro tween still plays.
		Transform textTrans = Utilities.FindInChildren(panel.transform, "TapScreenButton");
		tapScreen = textTrans.GetComponent<StartButtonController>();
		tapScreen.enabled = false;
		
		// Cleared so a refocused title waits for a fresh Exit call.
		isExiting = false;
	}
	
	/// <summary>
	/// Called during the Update() phase while this state is the focused state.
	/// </summary>
	public override void OnFocusUpdate()
	{
		base.OnFocusUpdate ();
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Application.Quit ();
		}
		if (tween == null)
		{
			tween = panel.GetComponentInChildren<PennerTween>();
		}
		if (!tween.isActive)
		{
			if(!isExiting)
			{
				tapScreen.enabled = true;
			}
			else
			{
				// Replacing the state in one call keeps the state below from being refocused
				// between the pop and the push.
				GameStateManager.PopAndPushGameState (eGameStateType.MainMenu);
			}
		}
	}

	/// <summary>
	/// Raises the focus end event.
	/// </summary>
	public override void OnFocusEnd()
	{
		NGUITools.SetActive (panel.gameObject, false);
	}

	public void Exit()
	{
		tween.ActivateReverse ();
		isExiting = true;
	}
}
