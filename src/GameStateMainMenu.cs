using UnityEngine;
using System.Collections;

/// <summary>
/// Main menu state
/// </summary>
[AddComponentMenu("GameState/GameStateMainMenu")]
[GameStateType(eGameStateType.MainMenu)]
public class GameStateMainMenu : GameStateBase
{
	private const string cPanelMenuName = "PanelMainMenu";

	private MainMenuController mainMenuController;
	
	private FadeController fade = null;
	
	private void Awake ()
	{
		UIPanel panel = base.GetScenePanelByName (cPanelMenuName);
		mainMenuController = panel.GetComponent<MainMenuController>();
	}
	
	/// <summary>
	/// Called when this state becomes the focused state.
	/// </summary>
	public override void OnFocusStart()
	{
		// Looked up lazily because the FadeController may not exist yet in Awake.
		if (fade == null)
		{
			fade = FindObjectOfType(typeof(FadeController)) as FadeController;
		}
		if (fade.currentOpacity > 0)
		{
			fade.Fade (0, 0.2f);
		}
		
		// Undoes the double speed set by Insanity mode.
		PennerTween.timeScale = 1;
		
		ClearDynamicUI ();
		NGUITools.SetActive (mainMenuController.gameObject, true);

		GameRoot.PlayerMain.Reset (false);
		GameRoot.EnemySpawnerMain.ShutDown ();

		mainMenuController.ResetButtons ();
		mainMenuController.SlideInButtons ();

		GameRoot.Music.PlayCategory(MusicManager.eCategory.MainMenu);
	}
	
	/// <summary>
	/// Not started anywhere in this class; OnFocusStart does the same steps without waiting a
	/// frame.
	/// </summary>
	private IEnumerator OnFocusStart_Coroutine()
	{
		if (fade == null)
		{
			fade = FindObjectOfType(typeof(FadeController)) as FadeController;
		}
		if (fade.currentOpacity > 0)
		{
			fade.Fade (0, 0.2f);
		}
		
		ClearDynamicUI ();
		NGUITools.SetActive (mainMenuController.gameObject, true);
		yield return null;

		GameRoot.PlayerMain.Reset (false);
		GameRoot.EnemySpawnerMain.ShutDown ();

		mainMenuController.ResetButtons ();
		mainMenuController.SlideInButtons ();

		GameRoot.Music.PlayCategory(MusicManager.eCategory.MainMenu);
	}
	
	/// <summary>
	/// Raises the focus end event.
	/// </summary>
	public override void OnFocusEnd()
	{
		NGUITools.SetActive (mainMenuController.gameObject, false);
	}
	
	private void ClearDynamicUI ()
	{
		ClearDynamicUI_Recursive (GameRoot.DynamicUI.transform);
	}
	
	/// <summary>
	/// Depth-first: every child and the target itself is destroyed unless it is tagged DynamicUI,
	/// and tagged subtrees are skipped whole. The root itself is also destroyed if untagged.
	/// </summary>
	private void ClearDynamicUI_Recursive (Transform target)
	{
		//I know the tag and layer are already defined and can be rapidly accessed, but
		//we need the string of the tag to move around it
		foreach(Transform child in target)
		{
			if(child.gameObject.tag != "DynamicUI")
			{
				ClearDynamicUI_Recursive(child);
			}
		}
		if(target.gameObject.tag != "DynamicUI")
		{
			Destroy(target.gameObject);
		}
	}
}
