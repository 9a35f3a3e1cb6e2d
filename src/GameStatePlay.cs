/*
 * Drives normal play and serves as the base for the tutorial and insanity states. Awake caches the
 * HUD and how-to-play panels. Becoming active resets stats, player and spawner. Gaining focus
 * shows the HUD. Each focused frame decides whether instruction prompts for dummy wolves, or for a
 * nearby wolf in Easy mode, should be shown. Losing focus hides HUD buttons, and leaving the stack
 * clears creatures and hides the HUD.
 */
using UnityEngine;

/// <summary>
/// This is the main play state.
/// </summary>
[AddComponentMenu("GameState/GameStatePlay")]
[GameStateType(eGameStateType.Play)]
public class GameStatePlay : GameStateBase
{
	//panel names
	private const string cPanelPlayName = "PanelPlay";
	private const string cPanelHowToPlayName = "PanelHowToPlay";

	//scene panels
	protected UIPanel hudPanel;
	protected UIPanel howToPlayPanel;

	protected HowToPlayController howToPlayController;

	public enum eDifficulty
	{
		None = 0,
		Easy = 1,
		Medium = 2,
		Hard = 3,
	}

	protected virtual void Awake ()
	{
		hudPanel = base.GetScenePanelByName (cPanelPlayName);
		howToPlayPanel = base.GetScenePanelByName (cPanelHowToPlayName);
		// The true argument makes inactive objects count, so the controller is found even while
		// its panel is hidden; [0] takes the first match.
		howToPlayController = GameRoot.UIRootMain.GetComponentsInChildren<HowToPlayController>(true)[0];
	}
	
	/// <summary>
	/// Called when this state becomes the active state on the stack.
	/// </summary>
	public override void OnActiveStart()
	{
		Achievements.ResetPerPlaythroughStats ();
		NGUITools.SetActive (hudPanel.gameObject, false);
		GameRoot.PausePanel.gameObject.SetActive (false);
		
		GameRoot.PlayerMain.Reset ();
		GameRoot.EnemySpawnerMain.ShutDown ();
	}

	/// <summary>
	/// Raises the focus start event.
	/// </summary>
	public override void OnFocusStart()
	{
		// On the first focus the panel is simply turned on. If it is still on when focus returns,
		// its buttons are shown again instead, since OnFocusEnd only hides buttons and leaves the
		// panel active.
		if (!hudPanel.gameObject.activeInHierarchy)
		{
			NGUITools.SetActive (hudPanel.gameObject, true);
		}
		else
		{
			GameRoot.HUD.StartToShowButtons ();
		}

		GameRoot.Music.PlayCategory(MusicManager.eCategory.GamePlay);
	}
	
	/// <summary>
	/// Raises the focus update event.
	/// </summary>
	public override void OnFocusUpdate()
	{
		Enemy closestWolf = GameRoot.EnemySpawnerMain.GetClosestEnemy ();
		// True only when an Easy state is anywhere on the stack, at least one enemy is active, no
		// RainbowBeam item is in use and the nearest wolf is nearer than the tweakable fraction of
		// the play area. With a threshold of 0.3, a wolf at 0.2 shows the prompt and one at 0.4
		// does not.
		bool closeEnoughToEasyModeWolf = GameStateManager.IsActive (eGameStateType.Easy)
			&& GameRoot.EnemySpawnerMain.ActiveEnemyCount > 0
				&& (GameRoot.PlayerMain.activeItem == null || (GameRoot.PlayerMain.activeItem != null
			            && GameRoot.PlayerMain.activeItem.itemType != ItemType.RainbowBeam))
					&& closestWolf != null
					&& closestWolf.GetDistanceToPlayerPctPlayArea () < ColorSheepTweakables.Instance.easyModePromptDistancePct;
		
		
		//do instructions?
		if (!TimeManager.Paused && (GameRoot.EnemySpawnerMain.ActiveDummiesCount > 0 || closeEnoughToEasyModeWolf))
		{
			if (!howToPlayPanel.gameObject.activeSelf)
			{
				// The panel stays off until the HUD tweens finish, so the prompt appears only
				// after the HUD has settled.
				if (!Utilities.AreTweensActive (GameRoot.HUD.gameObject))
				{
					NGUITools.SetActive (howToPlayPanel.gameObject, true);
				}
			}

			// The multiplier display is held at 0 while instructions are up.
			GameRoot.HUD.UpdateMultiplier(0);
			Enemy preferredEnemy = GameRoot.EnemySpawnerMain.GetClosestEnemy ();
			if(preferredEnemy == null)
			{
				howToPlayController.ShowNothing ();
			}
			else
			{
				ColorMap.ColorPair pair = GameRoot.ColorMapping.FindColorPairByInputColor(preferredEnemy.TrueColor);
				howToPlayController.UpdateText (GameRoot.PlayerMain, pair);
			}
		}
		else
		{
			if (howToPlayPanel.gameObject.activeSelf)
			{
				NGUITools.SetActive (howToPlayPanel.gameObject, false);
			}
		}
	}
	
	/// <summary>
	/// Raises the focus end event.
	/// </summary>
	public override void OnFocusEnd()
	{
		base.OnFocusEnd ();
		// With health at or below zero, null is passed; otherwise only Score is listed.
		GameRoot.HUD.StartToHideButtons (GameRoot.PlayerMain.health.number <= 0 ? null : new HUDElement[]{HUDElement.Score});
		GameRoot.PausePanel.gameObject.SetActive (false);
		NGUITools.SetActive (howToPlayController.gameObject, false);
	}

	/// <summary>
	/// Called when this state stops being the active state on the stack.
	/// </summary>
	public override void OnActiveEnd()
	{
		base.OnActiveEnd ();

		GameRoot.CreatureManager.ClearCreatures ();

		NGUITools.SetActive (hudPanel.gameObject, false);
		GameRoot.PausePanel.gameObject.SetActive (false);
	}
}
