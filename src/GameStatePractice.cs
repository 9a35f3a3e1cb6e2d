using UnityEngine;
using System.Collections;

/// <summary>
/// Practice mode.
/// </summary>
[GameStateType(eGameStateType.Practice)]
public class GameStatePractice : GameStateBase
{
	
	private HUDController hudPanel;
	private UIPanel practicePanel;
	private UIPanel howToPlayPanel;

	private PracticeController practiceController;
	private HowToPlayController howToPlayController;

	private void Awake ()
	{
		hudPanel = GetScenePanelByName("PanelPlay").GetComponent<HUDController>();
		practicePanel = GetScenePanelByName("PanelPractice");
		howToPlayPanel = GetScenePanelByName("PanelHowToPlay");
		
		practiceController = practicePanel.GetComponent<PracticeController>();
		howToPlayController = howToPlayPanel.GetComponent<HowToPlayController>();
	}
	
	/// <summary>
	/// Called when this state becomes the focused state.
	/// </summary>
	public override void OnFocusStart()
	{
		base.OnFocusStart ();
		// Both the plain SetActive and NGUITools.SetActive are called; NGUITools also applies the
		// state to children.
		hudPanel.gameObject.SetActive (true);
		hudPanel.UpdateItems (null, false);
		practicePanel.gameObject.SetActive (true);

		NGUITools.SetActive (hudPanel.gameObject, true);
		NGUITools.SetActive (practicePanel.gameObject, true);
		practiceController.Start ();

		GameRoot.HUD.StartToShowButtons ();

		StartCoroutine (WaitForHUDTransition_Coroutine ());

		GameRoot.Music.PlayCategory(MusicManager.eCategory.GamePlay);
	}

	private IEnumerator WaitForHUDTransition_Coroutine()
	{
		//wait for HUD to be shown
		yield return null;
		yield return StartCoroutine (Utilities.WaitForTweensToComplete (GameRoot.HUD.gameObject));
		howToPlayPanel.gameObject.SetActive (true);

		NGUITools.SetActive (howToPlayPanel.gameObject, true);
	}

	/// <summary>
	/// Called during the Update() phase while this state is the focused state.
	/// </summary>
	public override void OnFocusUpdate()
	{
		if (practiceController.dummy != null && howToPlayController.gameObject.activeInHierarchy)
		{
			ColorMap.ColorPair pair = GameRoot.ColorMapping.FindColorPairByInputColor(practiceController.dummy.TrueColor);
			
			if (pair != null)
			{
				howToPlayController.UpdateText (GameRoot.PlayerMain, pair);
				// Text is updated to match the dummy's colour pair but kept hidden.
				howToPlayController.showText = false;
			}
		}
		else if (practiceController.dummy == null && GameRoot.EnemySpawnerMain.ActiveDummiesCount > 0)
		{
			howToPlayController.ShowNothing ();
		}
	}

	/// <summary>
	/// Raises the focus end event.
	/// </summary>
	public override void OnFocusEnd()
	{
		base.OnFocusEnd ();
		// OnFocusStart starts the wait for the HUD again, so the how-to-play panel shows only in focus.
		StopAllCoroutines ();

		hudPanel.gameObject.SetActive (false);
		practicePanel.gameObject.SetActive (false);
		howToPlayPanel.gameObject.SetActive (false);

		NGUITools.SetActive (hudPanel.gameObject, false);
		NGUITools.SetActive (practicePanel.gameObject, false);
		NGUITools.SetActive (howToPlayPanel.gameObject, false);
	}
}
