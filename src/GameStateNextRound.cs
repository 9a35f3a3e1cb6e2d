/*
 * Runs the between-rounds screen. Awake takes the NextRoundController from the "PanelNextRound"
 * panel, and each focus start runs a coroutine that turns that panel on and either plays its intro
 * UI or hides everything and exits at once, as showInfoFirst says. While focused it keeps the HUD
 * updating, and Escape exits; losing focus hides the panel.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Next round state.
/// </summary>
[AddComponentMenu("GameState/GameStateNextRound")]
[GameStateType(eGameStateType.NextRound)]
public class GameStateNextRound : GameStateBase
{
	private const string cPanelName = "PanelNextRound";

	private NextRoundController controller;

	/// <summary>
	/// Read anew on each focus start; false skips the intro UI entirely.
	/// </summary>
	public bool showInfoFirst = true;
	
	private void Awake ()
	{
		UIPanel panel = base.GetScenePanelByName (cPanelName);
		controller = panel.GetComponent<NextRoundController>();
	}
	
	/// <summary>
	/// Called when this state becomes the focused state.
	/// </summary>
	public override void OnFocusStart()
	{
		StartCoroutine (DoScore_Coroutine ());
	}
	
	public override void OnFocusUpdate()
	{
		base.OnFocusUpdate ();
		if (GameRoot.HUD != null)
		{
			GameRoot.HUD.Update ();
		}
		// Escape is ignored while the controller's intro is still running.
		if (Input.GetKeyDown(KeyCode.Escape) && !controller.runningIntro)
		{
			controller.Exit ();
		}
	}

	private IEnumerator DoScore_Coroutine()
	{
		controller.gameObject.SetActive (true);

		if (showInfoFirst)
		{
			yield return StartCoroutine (controller.ShowUI_Coroutine ());
		}
		else
		{
			controller.HideAll ();
			controller.Exit (false);
		}
	}

	/// <summary>
	/// Raises the focus end event.
	/// </summary>
	public override void OnFocusEnd()
	{
		NGUITools.SetActive (controller.gameObject, false);
	}
}
