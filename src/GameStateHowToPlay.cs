using UnityEngine;
using System.Collections;

/// <summary>
/// Tutorial state
/// </summary>
[GameStateType(eGameStateType.HowToPlay)]
[AddComponentMenu("GameState/GameStateHowToPlay")]
public class GameStateHowToPlay : GameStatePlay
{
	private UIPanel howToPlayCompletePanel = null;
	private bool exiting = false;
	private bool spawningDone = false;

	/// <summary>
	/// True only once SpawnCoroutine has run to its end; cleared again on each activation and
	/// deactivation so a rerun starts from false.
	/// </summary>
	public bool IsSpawningDone()
	{
		return spawningDone;
	}

	protected override void Awake()
	{
		base.Awake ();

		howToPlayCompletePanel = GetScenePanelByName("PanelHowToPlayComplete");
		// Hidden until the tutorial finishes; OnFocusUpdate shows it once spawningDone is set.
		NGUITools.SetActive(howToPlayCompletePanel.gameObject, false);
	}

	/// <summary>
	/// Called when this state becomes the active state on the stack.
	/// </summary>
	public override void OnActiveStart()
	{
		base.OnActiveStart ();
		// Stopped by name before starting so a second activation never runs two spawn sequences at
		// once; string-based Start/StopCoroutine must use the same name.
		StopCoroutine("SpawnCoroutine");
		StartCoroutine("SpawnCoroutine");

		//if we haven't already, set hasCompletedTutorial in PlayerPrefs
		if (!PlayerPrefs.HasKey(GameRoot.cHasCompletedTutorial))
		{
			PlayerPrefs.SetInt(GameRoot.cHasCompletedTutorial, 1);
			PlayerPrefs.Save ();
		}
		// Cleared after the coroutine starts; this is safe only because the coroutine's first
		// yield comes before it can set the flag.
		spawningDone = false;
	}
	public override void OnActiveEnd()
	{
		base.OnActiveEnd ();
		StopCoroutine("SpawnCoroutine");
		GameRoot.HUD.scoreLabel.cachedTransform.parent.parent.gameObject.SetActive (true);
		spawningDone = false;
	}
	private IEnumerator SpawnCoroutine()
	{
		//wait until the HUD is ready
		while (!GameRoot.HUD.gameObject.activeInHierarchy)
		{
			yield return null;
		}

		// Hides the grandparent of the score label, which holds the score display, during the
		// tutorial; OnActiveEnd shows it again.
		GameRoot.HUD.scoreLabel.cachedTransform.parent.parent.gameObject.SetActive (false);

		//spawn 2-3 wolves that are the same color
		//when all of them die, forcefully reset the wolf
		//when the wolf is back at the starting color, let the player collect that one

		IEnumerator spawner = GameRoot.EnemySpawnerMain.SpawnDummyWolfEnumerator(3);
		// Each outer step plus the two inner steps advance the spawner three times, so one batch
		// spawns per pass, then the loop waits until that batch is cleared.
		while (spawner.MoveNext())
		{
			int falseInc = 1;
			while(falseInc <3)
			{
				spawner.MoveNext ();
				++falseInc;
			}

			while(GameRoot.EnemySpawnerMain.ActiveEnemyCount > 0)
			{
				yield return new WaitForSeconds (0.2f);
			}
			yield return new WaitForSeconds (0.5f);
		}
		
		while (!GameRoot.HUD.gameObject.activeInHierarchy)
		{
			yield return null;
		}
		// The reset phase: sheep buttons are disabled so the player can reach the black wolf's
		// colour only through the reset control.
		howToPlayController.resetTutorial = true;
		GameRoot.HUD.StartToHideButtons (HUDElement.Multiplier);
		SheepButtonController [] sheep = FindObjectsOfType(typeof(SheepButtonController)) as SheepButtonController[];
		foreach(SheepButtonController shep in sheep)
		{
			shep.imageButton.enabled = false;
		}
		howToPlayController.ShowResetExplanationPrompt ();

		Color resetWolfColor = Color.black;
		// The sliders are forced to pure red so the player starts away from black and has to use
		// reset to match it.
		GameRoot.PlayerMain.SliderR.sliderValue = 1f;
		GameRoot.PlayerMain.SliderG.sliderValue = 0f;
		GameRoot.PlayerMain.SliderB.sliderValue = 0f;
		GameRoot.EnemySpawnerMain.SpawnDummyWolf (0, resetWolfColor);

		// Short grace period so the colour check below does not pass before the player has acted.
		yield return new WaitForSeconds(0.5f);

		while(!Utilities.ColorEqualityRGB(GameRoot.PlayerMain.TrueColor, resetWolfColor))
		{
			yield return null;
		}
		// Sheep buttons come back once the player is at black, so the black wolf can be collected.
		foreach(SheepButtonController shep in sheep)
		{
			shep.imageButton.enabled = true;
		}
		while(GameRoot.EnemySpawnerMain.ActiveEnemyCount > 0)
		{
			yield return new WaitForSeconds (0.2f);
		}
		yield return new WaitForSeconds (0.5f);
		
		foreach(SheepButtonController shep in sheep)
		{
			shep.imageButton.enabled = false;
		}
		howToPlayController.resetTutorial = false;


		howToPlayController.itemTutorial = true;
		GameRoot.HUD.StartToHideButtons (new HUDElement[]{HUDElement.Item});
		GameRoot.HUD.StartToShowButtons (new HUDElement[]{HUDElement.Reset, HUDElement.ColorAndIntensity, HUDElement.Score});
		
		// Four wolves spawn with spawn positions 0, 0.25, 0.5 and 0.75, each using a colour picked
		// from the dummy colour list.
		for(int i = 0; i < 4; ++i)
		{
			int randomDummy = Random.Range (0, GameRoot.EnemySpawnerMain.dummyWolfColorIndices.Count);
			GameRoot.EnemySpawnerMain.SpawnDummyWolf ((i / 4.0f), GameRoot.ColorMapping.colorPairs[GameRoot.EnemySpawnerMain.dummyWolfColorIndices[randomDummy]].input);
		}
		ItemType tutorialItemType = ItemType.Lightning;
		ItemBase tutorialItem = GameRoot.EnemySpawnerMain.SpawnItem (tutorialItemType, null);
		// The tutorial item must not despawn before the player picks it up, because the loop below
		// waits for it.
		tutorialItem.fadesToAutodestroy = false;
		tutorialItem.pulseOnLand = true;
		
		NGUITools.SetActive(howToPlayController.gameObject, true);
		howToPlayController.ShowItemDropPrompt();
		
		while(GameRoot.PlayerMain.GetItemCount (tutorialItemType) <= 0)
		{
			yield return null;
		}
		InventoryButtonController inventoryButton = FindObjectOfType (typeof(InventoryButtonController)) as InventoryButtonController;
		// Scaling before the inventory button's intro finishes would capture the wrong original
		// scale.
		while(!inventoryButton.introDone)
		{
			yield return null;
		}
		Vector3 originalScale = inventoryButton.gameObject.transform.localScale;
		TweenScale ts = TweenScale.Begin(inventoryButton.gameObject, 0.15f,
		                                                 Utilities.scaled(new Vector3(1.1f, 1.1f, 1.1f), inventoryButton.gameObject.transform.localScale));
		ts.style = UITweener.Style.PingPong;
		ts.method = UITweener.Method.EaseInOut; 
		
		howToPlayController.ShowItemUsePrompt ();
		
		while(GameRoot.EnemySpawnerMain.ActiveEnemyCount > 0)
		{
			yield return new WaitForSeconds (0.2f);
		}
		yield return new WaitForSeconds (0.5f);
		// Restores the scale captured before the ping-pong tween, because resetting the tween
		// alone may leave it mid-pulse.
		inventoryButton.gameObject.transform.localScale = originalScale;
		ts.Reset ();
		Destroy (ts);
		
		foreach(SheepButtonController shep in sheep)
		{
			shep.imageButton.enabled = true;
		}
		howToPlayController.itemTutorial = false;

		spawningDone = true;
	}

	/// <summary>
	/// Called when this state becomes the focused state.
	/// </summary>
	public override void OnFocusStart()
	{
		base.OnFocusStart ();
	}

	/// <summary>
	/// Called during the Update() phase while this state is the focused state.
	/// </summary>
	public override void OnFocusUpdate()
	{
		base.OnFocusUpdate ();

		// The activeInHierarchy check makes the completion panel appear only once rather than
		// being re-enabled every frame.
		if (!howToPlayCompletePanel.gameObject.activeInHierarchy && spawningDone)
		{
			NGUITools.SetActive(howToPlayController.gameObject, false);
			NGUITools.SetActive (howToPlayCompletePanel.gameObject, true);
		}

		// allow exiting when appropriate
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Exit();
		}
	}

	/// <summary>
	/// Start down the process of exiting this state and returning to the main menu.
	/// </summary>
	private void Exit()
	{
		// Guards against Escape being pressed again while the exit coroutine is still waiting on
		// HUD tweens.
		if (!exiting)
		{
			StartCoroutine(Exit_Coroutine());
		}
	}

	/// <summary>
	/// Kills the remaining enemies, hides the tutorial UI and returns to the main menu.
	/// </summary>
	/// <returns>The coroutine.</returns>
	private IEnumerator Exit_Coroutine()
	{
		exiting = true;
		
		// clear enemies
		foreach(Enemy e in GameRoot.EnemySpawnerMain.living)
		{
			e.Kill (Enemy.eDeathType.Normal);
		}
		howToPlayController.gameObject.SetActive (false);
		howToPlayController.ResetState ();
		GameRoot.HUD.StartToHideButtons ();
		// The main menu is pushed only after the HUD hide tweens finish, so the two sets of UI do
		// not overlap.
		yield return StartCoroutine(Utilities.WaitForTweensToComplete(GameRoot.HUD.gameObject));
		// Popping destroys this component, but the coroutine goes on until it returns within this
		// frame.
		GameStateManager.PopGameState ();
		GameStateManager.PushGameState(eGameStateType.MainMenu);
		exiting = false;
	}
	
	/// <summary>
	/// Raises the focus end event.
	/// </summary>
	public override void OnFocusEnd ()
	{
		GameRoot.PausePanel.gameObject.SetActive (false);
		NGUITools.SetActive(howToPlayController.gameObject, false);
		NGUITools.SetActive (howToPlayCompletePanel.gameObject, false);
	}
}
