/*
 * Drives the tutorial's on-screen guidance. UpdateText compares the player's current mixed color
 * with a target color pair and picks one mode: reset tutorial, item tutorial, firing or resetting,
 * reset-needed, matched, or mixing. It then pulses the matching buttons and highlights, shows
 * swipe arrows and builds the prompt text. SetExplanation places the color-name and explanation
 * panels by the active game state, and it starts a short scale bump when what is shown changes.
 * UpdateText and ResetState do nothing until Start has built the button wrappers from GameRoot.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class ColorPairToTextRemap{
	public string name;
	public Color textColor;
}

[AddComponentMenu("GameUI/HowToPlayController")]
public class HowToPlayController : MonoBehaviour
{
	public UILabel explanationLabel;
	public UILabel newColorLabel;
	public UILabel newColorPromptLabel;
	public UISprite colorSwatch;
	public Transform colorSwatchRoot;
	/// <summary>
	/// Starts true, so the first assignment of false is the first one that toggles the roots.
	/// </summary>
	private bool _showText = true;
	
	public Transform swatchPosGame, swatchPosTutorial, colorNamePosGame, colorNamePosTutorial, explanationPosOneVisible, explanationPosTwoVisible, explanationPosPractice;
	
	public GameObject instructionsRoot;
	public GameObject explanationRoot;
	public GameObject newColorRoot;
	public ColorSumController colorSumController;
	
	private ColorMap.ColorPair lastColorDisplayed;
	
	private TweenScale tweenScale;

	/// <summary>
	/// UpdateText replaces __CompColorHex, __CompColorName and __ValueName when exactly one
	/// component must be pressed; bracketed hex spans are label color markup closed by [-].
	/// </summary>
	public string colorPrompt = "HOLD [__CompColorHex]__CompColorName[-] and [AAAAAA]__ValueName[-]";
	public string resetPrompt = "Whoops, TAP the top left corner of the screen to reset Woolson's color back to [AAAAAA]BLACK[-].";
	private string resetExplanationPrompt = "If you've mixed in colors you don't want,\nyou can PRESS RESET to return to [AAAAAA]BLACK[-]";
	public string firePrompt = "TAP on Woolson to fire!";
	private string itemsDropPrompt = "Defeated enemies will sometimes drop\nITEMS you can TAP to collect!";
	private string itemsUsePrompt = "TAP the ITEM to use it!";
	
	public UISprite SwipeArrowL;
	public UISprite SwipeArrowYellow;
	public UISprite SwipeArrowCyan;
	public UISprite SwipeArrowMagenta;
	public UISprite RedHighlight;
	public UISprite GreenHighlight;
	public UISprite BlueHighlight;
	public UISprite HalfHighlight;
	public UISprite FullHighlight;
	private List<UISprite> tutorialSprites = new List<UISprite>();

	
	/// <summary>
	/// While any of these tweens is active, UpdateText disables every tutorial sprite.
	/// </summary>
	public List<PennerTween> tweensToRespect = new List<PennerTween>();
	
	/// <summary>
	/// Index order follows color components (0 red, 1 green, 2 blue); value buttons are 0 half and
	/// 1 full. All arrays are filled in Start.
	/// </summary>
	private ObjectTween[] componentButtons = new ObjectTween[3];
	private ObjectTween[] valueButtons = new ObjectTween[2];
	private ObjectTween[] resetButtons = new ObjectTween[1];

	private ObjectTween[] colorButtonHighlights = new ObjectTween[3];
	private ObjectTween[] valueButtonHighlights = new ObjectTween[2];

	
	private ObjectTween[] itemButton = new ObjectTween[1];
	
	/// <summary>
	/// Pairs a GameObject with the TweenScale that pulses it; pulse stays null until
	/// StartButtonPulse first runs on it.
	/// </summary>
	private class ObjectTween
	{
		public GameObject targetObject;
		public TweenScale pulse;
		public ObjectTween(GameObject target)
		{
			this.targetObject = target;
		}
	}

	/// <summary>
	/// Guards UpdateText and ResetState until Start has filled the wrapper arrays.
	/// </summary>
	private bool hasStarted = false;
	
	private bool _resetTutorial = false;
	private bool _itemTutorial = false;

	public bool showText
	{
		get{return _showText;}
		// Acts only on a change of value, and null roots are skipped.
		set
		{
			if(_showText != value)
			{
				_showText = value;
				
				if(explanationRoot != null)
					explanationRoot.SetActive(_showText);
				if(newColorRoot != null)
					newColorRoot.SetActive(_showText);
			}
		}
	}
	
	public bool resetTutorial
	{
		get{return _resetTutorial;}
		set{_resetTutorial = value;}
	}
	
	public bool itemTutorial
	{
		get{return _itemTutorial;}
		set{_itemTutorial = value;}
	}
	
	void Awake()
	{
		// Deactivates this object at load when the focused game state is not HowToPlay.
		if(GameStateManager.GetFocusedGameStateType() != eGameStateType.HowToPlay)
			NGUITools.SetActive(gameObject, false);
		
		// Any [000000] markup in these prompts is swapped for [AAAAAA].
		resetPrompt = resetPrompt.Replace("[000000]", "[AAAAAA]");
		resetExplanationPrompt = resetExplanationPrompt.Replace("[000000]", "[AAAAAA]");
		
		tutorialSprites.Add(SwipeArrowL);
		tutorialSprites.Add(SwipeArrowCyan);
		tutorialSprites.Add(SwipeArrowMagenta);
		tutorialSprites.Add(SwipeArrowYellow);
		
		tutorialSprites.Add(RedHighlight);
		tutorialSprites.Add(GreenHighlight);
		tutorialSprites.Add(BlueHighlight);
						
		tutorialSprites.Add(HalfHighlight);
		tutorialSprites.Add(FullHighlight);
		
		// Sprites start disabled; the mixing path of UpdateText re-enables them at its end unless
		// a respected tween is running.
		foreach(UISprite sprite in tutorialSprites)
			sprite.enabled = false;
			
		SwipeArrowL.gameObject.SetActive(false);
		SwipeArrowCyan.gameObject.SetActive(false);
		SwipeArrowYellow.gameObject.SetActive(false);
		SwipeArrowMagenta.gameObject.SetActive(false);
	}
	
	void Start()
	{
		// Reads the player's buttons and the HUD from GameRoot, so those must exist by the time
		// Start runs.
		componentButtons[0] = new ObjectTween(GameRoot.PlayerMain.ButtonR.gameObject);
		componentButtons[1] = new ObjectTween(GameRoot.PlayerMain.ButtonG.gameObject);
		componentButtons[2] = new ObjectTween(GameRoot.PlayerMain.ButtonB.gameObject);

		valueButtons[0] = new ObjectTween(GameRoot.PlayerMain.ButtonHalf.gameObject);
		valueButtons[1] = new ObjectTween(GameRoot.PlayerMain.ButtonFull.gameObject);

		resetButtons[0] = new ObjectTween(GameRoot.HUD.resetButton.gameObject);
		
		colorButtonHighlights[0] = new ObjectTween(RedHighlight.gameObject);
		colorButtonHighlights[1] = new ObjectTween(GreenHighlight.gameObject);
		colorButtonHighlights[2] = new ObjectTween(BlueHighlight.gameObject);
		
		valueButtonHighlights[0] = new ObjectTween(HalfHighlight.gameObject);
		valueButtonHighlights[1] = new ObjectTween(FullHighlight.gameObject);

		itemButton[0] = new ObjectTween(GameRoot.HUD.itemButtons[0].gameObject);

		HideSwipeArrows();
		
		hasStarted = true;
	}
	
	/// <summary>
	/// Branches are checked in order and each early branch returns, so the reset and item tutorials
	/// take priority over every other mode.
	/// </summary>
	public void UpdateText(Player player, ColorMap.ColorPair expectedColorPair)
	{
		if(!hasStarted)
			return;
		
		if(resetTutorial)
		{
			HideSwipeArrows();
			ResetButtonPulses(colorButtonHighlights, true);
			ResetButtonPulses(valueButtonHighlights, true);

			// In the reset tutorial, a match shows the fire prompt and stops the reset pulse;
			// otherwise the reset button keeps pulsing with the reset explanation.
			if(Utilities.ColorEqualityRGB(player.TrueColor, expectedColorPair.input))
			{
				ShowFirePrompt(Color.white, expectedColorPair.input);
				ResetButtonPulse(resetButtons[0]);
			}
			else
			{
				ShowResetExplanationPrompt();
				StartButtonPulse(resetButtons[0]);
			}
			
			return;
		}
		else if(itemTutorial)
		{
			HideSwipeArrows();
			ResetButtonPulses(false);

			return;
		}
		else if(player.beam.isEnabled || player.IsResettingColor)
		{
			HideSwipeArrows();
			ResetButtonPulses(false);
			
			ShowNothing();
			return;
		}
		else if(Utilities.ColorPositiveMixRGBCount(player.TrueColor, expectedColorPair.input) < 3)
		{
			HideSwipeArrows();
			ResetButtonPulses(true);
			
			ShowResetPrompt();
			return;
		}
		else if(Utilities.ColorEqualityRGB(player.TrueColor, expectedColorPair.input))
		{
			HideSwipeArrows();
			ResetButtonPulses(false);
			
			ShowFirePrompt(Color.white, expectedColorPair.input);
			return;
		}
		
		// Mixing path: the first component the target uses that differs from the player becomes
		// the one named, and its value sets valueComponent. Example: target (1,1,0), player
		// (0,0,0). Red is found and pulses, and valueComponent becomes 1. Green has the same
		// target value, so it is counted too, giving two swipe directions with buttonsUsed
		// {true,true,false}.
		Color diffColor = player.TrueColor;
		string componentName = string.Empty;
		string hexOfComponent = string.Empty;
		string valueName = string.Empty;
		float valueComponent = 0;
		string allColorsToUse = string.Empty;
		string useSwipeString = string.Empty;
		bool hasFoundOne = false;
		int numberOfSwipeDirs = 0;
		int numberOfSwipeDirsDone = 0;
		bool[] buttonsUsed = new bool[3];
		for(int i = 0; i < 3; i++)
		{
			bool buttonNeedsPulse = true;
			// Components the target does not use keep buttonNeedsPulse, so their button stops and
			// their highlight hides below.
			if(expectedColorPair.input[i] > 0)
			{
				bool shouldTightlyFilter = false;
				
				if(!hasFoundOne && expectedColorPair.input[i] != diffColor[i])
				{
					componentName = ColorMap.componentNames[i];
					hexOfComponent = ColorMap.componentHexes[i];
					valueComponent = expectedColorPair.input[i];
					hasFoundOne = shouldTightlyFilter = true;
				}
				
				if(shouldTightlyFilter)
				{
					buttonNeedsPulse = false;
					StartButtonPulse(componentButtons[i]);
					StartButtonPulse(colorButtonHighlights[i]);
				}
				
				// A later component is counted when its target value equals the chosen one; a
				// counted component that already matches the player is written with the default
				// "-" color tag.
				if(hasFoundOne && expectedColorPair.input[i] == valueComponent && (!shouldTightlyFilter || player.TrueColor[i] != valueComponent))
				{
					numberOfSwipeDirsDone++;
					buttonsUsed[i] = true;
					useSwipeString += (!shouldTightlyFilter ? " " : string.Empty) + "[" + (expectedColorPair.input[i] != diffColor[i] ? ColorMap.componentHexes[i] : "-") + "]" + ColorMap.componentNames[i] + "[-]";
				}
				
				allColorsToUse += (numberOfSwipeDirs > 0 ? " + " : string.Empty) + "[" + (expectedColorPair.input[i] != diffColor[i] ? ColorMap.componentHexes[i] : "-") + "]" + (expectedColorPair.input[i] > 0.7f ? ColorMap.fullString : ColorMap.halfString) + " " + ColorMap.componentNames[i] + "[-]";
				
				numberOfSwipeDirs++;
			}
			
			if(buttonNeedsPulse)
			{
				ResetButtonPulse(componentButtons[i]);
				ResetButtonPulse(colorButtonHighlights[i], true);
			}
		}
		
		//toggle buttons
		int enableIndex = 0;
		// A value above 0.7 selects the full button (index 1), otherwise the half button (index
		// 0); the other one stops and its highlight hides. If no used component differs,
		// valueComponent stays 0, so half is chosen and no swipe direction is counted.
		int toggleIndex = 1;
		if(valueComponent > 0.7f)
		{
			valueName = ColorMap.fullString;
			enableIndex = 1;
			toggleIndex = 0;
		}
		else
		{
			valueName = ColorMap.halfString;
		}
		
		ResetButtonPulse(valueButtons[toggleIndex]);
		ResetButtonPulse(valueButtonHighlights[toggleIndex], true);

		StartButtonPulse(valueButtons[enableIndex]);
		StartButtonPulse(valueButtonHighlights[enableIndex]);
		
		ResetButtonPulses(resetButtons);
		
		string colorName = expectedColorPair.name.ToUpper();
		string expectedColorHex = Utilities.ColorToRGBHex(expectedColorPair.RenderColor);
		
		allColorsToUse += " = [" + expectedColorHex + "]" + colorName + "[-]\n";
		
		string prompt = string.Empty;
		// With exactly one counted component the colorPrompt template is used and arrows hide;
		// otherwise the hold-and-swipe text is built, the matching arrow shows and the color
		// highlights hide.
		if(numberOfSwipeDirsDone == 1)
		{
			prompt = colorPrompt.Replace("__CompColorHex", hexOfComponent);
			prompt = prompt.Replace("__CompColorName", componentName);
			prompt = prompt.Replace("__FinalColorHex", expectedColorHex);
			prompt = prompt.Replace("__FinalColorName", colorName);
			prompt = prompt.Replace("__ValueName", valueName);
			
			HideSwipeArrows();
		}
		else
		{
			prompt = "[EEEEEE]HOLD [AAAAAA]" + valueName + "[-] and SWIPE over " + useSwipeString;
			
			ToggleSwipeArrows(buttonsUsed);
			ResetButtonPulses(colorButtonHighlights, true);
		}
		
		SetExplanation(expectedColorPair, prompt);
		
		// Any active respected tween suppresses every tutorial sprite for this call.
		bool shouldDisable = false;
		foreach(PennerTween tween in tweensToRespect)
		{
			if(tween != null && tween.isActive)
			{
				shouldDisable = true;
				break;
			}
		}
		foreach(UISprite sprite in tutorialSprites)
			sprite.enabled = !shouldDisable;
	}
	
	/// <summary>
	/// Reuses the last shown color pair, so the color-name panel stays up during the reset prompt.
	/// </summary>
	public void ShowResetPrompt()
	{
		SetExplanation(lastColorDisplayed, resetPrompt);
	}

	public void ShowResetExplanationPrompt()
	{
		SetExplanation(null, resetExplanationPrompt);
	}
	
	public void ShowItemDropPrompt()
	{
		SetExplanation(null, itemsDropPrompt);
	}
	
	public void ShowItemUsePrompt()
	{
		SetExplanation(null, itemsUsePrompt);
	}
	
	/// <summary>
	/// fireColor only fills a __FinalColorHex placeholder in firePrompt; a black target adds a
	/// lead-in sentence and passes no color pair, hiding the name panel.
	/// </summary>
	public void ShowFirePrompt(Color fireColor, Color expectedColor)
	{
		string whatToFire = string.Empty;
		
		if(expectedColor == Color.black)
		{
			whatToFire = "By default Woolson is [AAAAAA]BLACK[-]. Just " + firePrompt.Replace("__FinalColorHex", Utilities.ColorToRGBHex(fireColor));
		}
		else
		{
			whatToFire = firePrompt.Replace("__FinalColorHex", Utilities.ColorToRGBHex(fireColor));
		}

		ColorMap.ColorPair expectedColorPair = GameRoot.ColorMapping.FindColorPairByInputColor(expectedColor);
		SetExplanation((expectedColor == Color.black) ? null : expectedColorPair, whatToFire);
	}
	
	public void ShowNothing()
	{
		SetExplanation(null, string.Empty);
	}
	
	/// <summary>
	/// Shows or hides the color-name panel and the explanation, positions them by game state, then
	/// bumps the UI when anything visible differs from before the call.
	/// </summary>
	private void SetExplanation(ColorMap.ColorPair colorToDisplay, string explanation)
	{
		bool isTutorial = GameStateManager.IsActive(eGameStateType.HowToPlay);
		bool isPractice = GameStateManager.IsActive(eGameStateType.Practice);
		bool isEasyMode = GameStateManager.IsActive(eGameStateType.Easy);
		
		// Snapshot taken before any change so the end of the method can detect what changed.
		bool isNewColorRootActiveFirstFrame = newColorRoot.gameObject.activeInHierarchy;
		bool isExplanationRootActiveFirstFrame = explanationRoot.gameObject.activeInHierarchy;
		string firstFrameExplanationLabelText = explanationLabel.text;

		// Practice never shows the name panel. In easy mode the panel is filled only while dummies
		// are active; with none active, the panel is left as it was.
		if(colorToDisplay != null && !isPractice)
		{
			if(!isEasyMode || GameRoot.EnemySpawnerMain.ActiveDummiesCount > 0)
			{
				newColorRoot.SetActive(true);
				
				newColorLabel.text = colorToDisplay.name.ToUpper();
				// The label takes the specialTextColors entry if the name is listed, else the
				// render color, with alpha forced to 1.
				Color textColor = GetTextColorForColorPairByName(colorToDisplay.name, colorToDisplay.RenderColor);
				textColor.a = 1;
				newColorLabel.color = textColor;
				newColorLabel.transform.position = isTutorial ? colorNamePosTutorial.position : colorNamePosGame.position;
				if(colorSumController != null)
				{
					colorSumController.SetTargetColor(colorToDisplay);
				}
					
				if(colorSwatch != null)
				{
					colorSwatch.color = colorToDisplay.RenderColor;
					colorSwatchRoot.position = isTutorial ? swatchPosTutorial.position : swatchPosGame.position;
				}
				
				if(newColorPromptLabel != null)
					newColorPromptLabel.text = isTutorial ? "MAKE WOOLSON" : "NEW COLOR!";
			}	
		}
		else
		{
			newColorRoot.SetActive(false);
		}
		
		if(!string.IsNullOrEmpty(explanation))
		{
			explanationRoot.gameObject.SetActive(true);
			explanationLabel.text = explanation;
		}
		else
		{
			explanationRoot.gameObject.SetActive(false);
		}
			
		// Practice has its own slot. Otherwise a visible explanation without the name panel uses
		// the one-visible slot, and every other case uses the two-visible slot.
		if(isPractice)
		{
			explanationRoot.transform.position = explanationPosPractice.position;
		}
		else if(!isPractice && explanationRoot.activeInHierarchy && !newColorRoot.gameObject.activeInHierarchy)
		{
			explanationRoot.transform.position = explanationPosOneVisible.position;
		}
		else
		{
			explanationRoot.transform.position = explanationPosTwoVisible.position;
		}
		
		if(lastColorDisplayed != colorToDisplay ||
				isNewColorRootActiveFirstFrame != newColorRoot.gameObject.activeInHierarchy ||
				isExplanationRootActiveFirstFrame != explanationRoot.gameObject.activeInHierarchy ||
				firstFrameExplanationLabelText != explanationLabel.text)
		{
			// Only the explanation bumps when just its text changed while color and visibility
			// stayed the same; any other change bumps the whole instructions root.
			bool labelTextChanged = firstFrameExplanationLabelText != explanationLabel.text && lastColorDisplayed == colorToDisplay && isExplanationRootActiveFirstFrame == explanationRoot.gameObject.activeInHierarchy;
			// Coroutines cannot start on an inactive object, so while inactive only
			// lastColorDisplayed is updated.
			if(gameObject.activeInHierarchy)
			{
				if(tweenScale != null)
				{
					tweenScale.enabled = false;
					Destroy(tweenScale);
				}
				
				// Scales return to 1 before restarting, so an interrupted bump does not leave them
				// enlarged.
				explanationRoot.transform.localScale = Vector3.one;
				instructionsRoot.transform.localScale = Vector3.one;
				
				StopCoroutine("Scale");
				StartCoroutine("Scale", (labelTextChanged) ? explanationRoot : instructionsRoot);
			}
			
		}
		
		lastColorDisplayed = colorToDisplay;
	}
	
	/// <summary>
	/// Waits for the target's other tweens, then scales it to 1.1 over 0.1 s and back to 1 over 0.1
	/// s, destroying the tween afterwards.
	/// </summary>
	private IEnumerator Scale(GameObject targetGO)
	{
		yield return StartCoroutine(Utilities.WaitForTweensToComplete(targetGO));

		targetGO.transform.localScale = Vector3.one;
		if(tweenScale != null)
			Destroy(tweenScale);

		tweenScale = TweenScale.Begin(targetGO, 0.1f, new Vector3(1.1f, 1.1f, 1.1f));
		tweenScale.method = UITweener.Method.EaseInOut;
		
		// Polls each frame until the tween disables itself on finishing or is destroyed by
		// SetExplanation or OnDisable.
		while(tweenScale != null && tweenScale.enabled)
			yield return null;

		tweenScale = TweenScale.Begin(targetGO, 0.1f, Vector3.one);
		tweenScale.method = UITweener.Method.EaseInOut;

		while(tweenScale != null && tweenScale.enabled)
			yield return null;
		
		if(tweenScale != null)
			Destroy(tweenScale);
		
	}
	
	void OnEnable()
	{
		explanationRoot.transform.localScale = Vector3.one;
		instructionsRoot.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Stops every button pulse, including the item button, and hides the highlights; the reset
	/// button pulses only when asked.
	/// </summary>
	void ResetButtonPulses(bool pulseResetButton)
	{
		ResetButtonPulses(componentButtons);
		ResetButtonPulses(valueButtons);
		ResetButtonPulses(colorButtonHighlights, true);
		ResetButtonPulses(valueButtonHighlights, true);
		ResetButtonPulse(itemButton[0]);
		
		if(pulseResetButton)
			StartButtonPulses(resetButtons);
		else
			ResetButtonPulses(resetButtons);
		
	}
	
	void ResetButtonPulses(ObjectTween[] tweens)
	{
		ResetButtonPulses(tweens, false);
	}
	
	void ResetButtonPulses(ObjectTween[] tweens, bool hide)
	{
		foreach(ObjectTween tween in tweens)
			ResetButtonPulse(tween, hide);
	}
	
	void ResetButtonPulse(ObjectTween bt)
	{
		ResetButtonPulse(bt, false);
	}
	
	/// <summary>
	/// Stops a running pulse; with hide it also deactivates the target, which is how highlights
	/// disappear.
	/// </summary>
	void ResetButtonPulse(ObjectTween bt, bool hide)
	{
		if(bt.pulse != null && bt.pulse.enabled)
		{
			bt.pulse.Reset(0);
			bt.pulse.enabled = false;
		}
		
		if(hide)
		{
			if(bt != null)
			{
				if(bt.targetObject != null)
				{
					if(bt.targetObject.activeSelf)
						bt.targetObject.SetActive(false);
				}
			}
		}
	}
	
	void StartButtonPulses(ObjectTween[] tweens)
	{
		foreach(ObjectTween tween in tweens)
			StartButtonPulse(tween);
	}

	/// <summary>
	/// The first call creates a ping-pong TweenScale. Its target comes from Utilities.scaled with
	/// 0.75 for names containing Highlight (over 0.9 s) or 1.1 for buttons (over 0.15 s). Later
	/// calls replay the existing tween, and the target is always reactivated.
	/// </summary>
	void StartButtonPulse(ObjectTween bt)
	{
		if(bt.pulse == null)
		{
			if(bt.targetObject.name.Contains("Highlight"))
			{
				bt.pulse = TweenScale.Begin(bt.targetObject, 0.9f, Utilities.scaled(new Vector3(0.75f, 0.75f, 0.75f), bt.targetObject.transform.localScale));
				bt.pulse.style = UITweener.Style.PingPong;
				bt.pulse.method = UITweener.Method.EaseInOut;
			}
			else
			{
				bt.pulse = TweenScale.Begin(bt.targetObject, 0.15f, Utilities.scaled(new Vector3(1.1f, 1.1f, 1.1f), bt.targetObject.transform.localScale));
				bt.pulse.style = UITweener.Style.PingPong;
				bt.pulse.method = UITweener.Method.EaseInOut;
			}
		}
		else if(!bt.pulse.enabled)
		{
			bt.pulse.Play(true);
		}
		
		if(!bt.targetObject.activeSelf)
			bt.targetObject.SetActive(true);
	}
	
	/// <summary>
	/// All three components show the center arrow SwipeArrowL; red+green shows yellow, red+blue
	/// magenta, green+blue cyan. A single component or none shows no arrow, and SetActive runs only
	/// on a change.
	/// </summary>
	private void ToggleSwipeArrows(bool[] buttonsUsed)
	{
		bool enableCenter = false;
		bool enableYellow = false;
		bool enableCyan = false;
		bool enableMagenta = false;

		if(buttonsUsed[0] && buttonsUsed[1] && buttonsUsed[2])
		{
			enableCenter = true;
		}
		else if(buttonsUsed[0] && buttonsUsed[1])
		{
			enableYellow = true;
		}
		else if(buttonsUsed[0] && buttonsUsed[2])
		{
			enableMagenta = true;
		}
		else if(buttonsUsed[1] && buttonsUsed[2])
		{
			enableCyan = true;
		}

		if(enableCenter != SwipeArrowL.gameObject.activeSelf)
		{
			SwipeArrowL.gameObject.SetActive(enableCenter);
		}
		
		if(enableCyan != SwipeArrowCyan.gameObject.activeSelf)
		{
			SwipeArrowCyan.gameObject.SetActive(enableCyan);
		}
		
		if(enableMagenta != SwipeArrowMagenta.gameObject.activeSelf)
		{
			SwipeArrowMagenta.gameObject.SetActive(enableMagenta);
		}
		
		if(enableYellow != SwipeArrowYellow.gameObject.activeSelf)
		{
			SwipeArrowYellow.gameObject.SetActive(enableYellow);
		}
	}
	
	private void HideSwipeArrows()
	{
		HideSwipeArrows(null);
	}
	
	/// <summary>
	/// exceptSprite lets one arrow stay visible; the no-argument overload passes null, so all
	/// arrows hide.
	/// </summary>
	private void HideSwipeArrows(UISprite exceptSprite)
	{
		if(SwipeArrowL.gameObject.activeSelf && SwipeArrowL != exceptSprite)
			SwipeArrowL.gameObject.SetActive(false);
		
		if(SwipeArrowYellow.gameObject.activeSelf && SwipeArrowYellow != exceptSprite)
			SwipeArrowYellow.gameObject.SetActive(false);
		
		if(SwipeArrowCyan.gameObject.activeSelf && SwipeArrowCyan != exceptSprite)
			SwipeArrowCyan.gameObject.SetActive(false);
	
		if(SwipeArrowMagenta.gameObject.activeSelf && SwipeArrowMagenta != exceptSprite)
			SwipeArrowMagenta.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Clears pulses and both tutorial flags and restores text visibility; does nothing before
	/// Start.
	/// </summary>
	public void ResetState()
	{
		if(!hasStarted)
			return;
		
		ResetButtonPulses(false);

		showText = true;
		resetTutorial = false;
		itemTutorial = false;
	}
	
	/// <summary>
	/// Also calls ResetState, so re-enabling starts from normal mixing guidance.
	/// </summary>
	void OnDisable()
	{
		StopCoroutine("Scale");
		if(tweenScale != null)
			Destroy(tweenScale);
		explanationRoot.transform.localScale = Vector3.one;
		instructionsRoot.transform.localScale = Vector3.one;
		ResetState();
	}
	
	public List<ColorPairToTextRemap> specialTextColors = new List<ColorPairToTextRemap>();
	/// <summary>
	/// The first entry whose name matches exactly wins, with its alpha forced to 1. An unmatched
	/// name returns sourceColor unchanged.
	/// </summary>
	public Color GetTextColorForColorPairByName(string name, Color sourceColor )
	{
		var remaps = from ColorPairToTextRemap remap in specialTextColors
					where remap.name == name
					select remap;
		var firstRemap = remaps.FirstOrDefault();
		if(firstRemap != null)
		{
			Color finalColor = firstRemap.textColor;
			finalColor.a = 1;
			return finalColor;
		}
		else
		{
			return sourceColor;
		}
	}
}
