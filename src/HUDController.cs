/*
 * Drives an in-game heads-up display built on NGUI widgets: it counts the shown score up toward
 * the player's score, shows the multiplier, combo titles and timed notices, tints the reset
 * button, shows one inventory item and slides groups of tweened buttons in and out. UpdateScore
 * only sets a per-second counting speed, and Update applies it each frame until the shown value
 * reaches GameRoot.PlayerMain.Score. Coroutines are started by name, so a repeat call can stop the
 * running copy before it restarts. Start caches the base scale and color that OnEnable and the
 * pulse coroutine later restore, and registers a pause handler that OnDestroy removes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("GameUI/HUDController")]
public class HUDController: MonoBehaviour 
{
	/// <summary>
	/// Seconds a score change takes to count up: UpdateScore divides the gap by it, so with 1 a
	/// jump from 1,000 to 1,500 counts at 500 per second.
	/// </summary>
	public float timeToRackUpScore = 1;

	public UILabel scoreLabel = null;
	public UILabel multiplierLabel = null;
	public UISprite multiplierBG = null;
	
	/// <summary>
	/// Scale factor over time: 1 at 0s, 1.3 at 0.1s, back to 1 at 0.2s; PulseScoreCoroutine
	/// multiplies the label's base scale by it.
	/// </summary>
	public AnimationCurve scorePulseScaleCurve = new AnimationCurve(new Keyframe(0,1), new Keyframe(0.1f,1.3f), new Keyframe(0.2f,1));

	public UILabel comboLabel = null;
	public UIButtonDelegate resetButton = null;
	public MultiplierJuicer streakBackground;
	public MultiplierJuicer multiplierText;
		
	public UILabel notificationLabel = null;
	public UIWidget notificationLabelBG = null;
	float notificationBGAlpha = 0.7f;
	/// <summary>
	/// Raised once per notice; each notice coroutine keeps its own number and compares it to learn
	/// whether a later notice has taken over.
	/// </summary>
	int notificationCount = 0;
	
	public AudioClip multikillClip = null;
	
	UIDoubleImageButton resetDblImgButton = null;
	
	/// <summary>
	/// Kept as a float so small per-frame steps add up; it is floored only when written to the
	/// label.
	/// </summary>
	float scoreToDisplay = 0.0f;
	float scoringSpeed = 0;
	Color scoreLabelDefaultColor;

	/// <summary>
	/// Indexed by kill count minus one and clamped to the last entry, so 8 kills still shows the
	/// final title.
	/// </summary>
	public string[] comboTitles = new string[]
	{
		"Kill", "Double Kill", "Triple Kill", "Quadra Kill!", "Penta Kill!", "Mega Kill!"
	};
	
	Vector3 comboLabelBaseScale = new Vector3();
	
	/// <summary>
	/// -1 means not captured yet; OnEnable can run before Start on first enable, so it restores the
	/// scale only once this is positive.
	/// </summary>
	float scoreBaseScale = -1;
	float scoreBaseLossyScale = -1;

	public List<InventoryButtonController> itemButtons;
	
	public List<Transform> scoreEndPoints;

#region monoBehaviour
	void Start()
	{
		if(comboLabel != null)
		{
			comboLabelBaseScale = comboLabel.transform.localScale;
			comboLabel.enabled = false;
		}
		
		scoreLabelDefaultColor = scoreLabel.color;
				
		resetDblImgButton = resetButton.GetComponent<UIDoubleImageButton>();
					
		NGUITools.SetActive(notificationLabel.transform.parent.gameObject, false);
		notificationLabel.enabled = false;

		scoreBaseScale = scoreLabel.cachedTransform.localScale.x;
		scoreBaseLossyScale = scoreLabel.cachedTransform.lossyScale.x;
		
		// Zero is written straight to the label with no counting, and a multiplier of 1 hides the
		// multiplier label and background.
		UpdateScore(0);
		UpdateMultiplier(1);
		
		GameRoot.PausePanel.OnPauseStateChange += OnPauseStateChange;
	}

	void OnEnable()
	{
		// Paired with the removal in OnDisable so repeated enable cycles leave one handler.
		resetButton.clickDelegate += OnReset;
		
		notificationLabel.enabled = false;
		notificationLabelBG.enabled = false;
		
		ToggleAllGameplayButtons(true);
		
		if(scoreBaseScale > 0)
		{
			// Puts the label back to its base scale in case it was disabled midway through a
			// pulse.
			Utilities.SetUniformLocalScale(scoreLabel.cachedTransform, scoreBaseScale);
		}
	}
	
	public void OnDisable()
	{
		resetButton.clickDelegate -= OnReset;
		
		// The combo routine cannot finish once stopped, so the label is hidden here instead.
		StopCoroutine("ShowComboRoutine");
		
		if(comboLabel)
		{
			comboLabel.enabled = false;
		}
	}
	
	void OnDestroy()
	{
		GameRoot.PausePanel.OnPauseStateChange -= OnPauseStateChange;
	}

#endregion
		
	public void UpdateScore(int score)
	{
		if(scoreLabel)
		{
			// Zero or negative scores are shown at once, with group separators such as 12,345, and
			// the counter jumps to them.
			if(score <= 0)
			{
				scoreLabel.text = score.ToString("#,##0");
				scoreToDisplay = score;
			}
			else
			{
				// The text is not set here; Update counts toward the new score. The speed comes
				// from the gap to the value shown now, so an update midway re-times the remaining
				// count to timeToRackUpScore.
				float scoreGained = Mathf.Abs(score - scoreToDisplay);
				scoringSpeed = scoreGained / timeToRackUpScore;
				
				if(DidScorePassHappyNumber((int)scoreToDisplay, score))
				{
					StopCoroutine("PulseScoreCoroutine");
					StartCoroutine("PulseScoreCoroutine");
				}
				
			}
		}
	}
	
	public void UpdateMultiplier(int multiplier)
	{
		if(multiplierLabel)
		{
			multiplierLabel.text = "x" + multiplier;			
		
			multiplierLabel.enabled = multiplier > 1;
		}
		
		if(multiplierBG)
		{
			multiplierBG.enabled = multiplier > 1;
		}
		
		if(streakBackground)
		{
			streakBackground.UpdateMultiplier(multiplier);
		}
		
		if(multiplierText)
		{
			multiplierText.UpdateMultiplier(multiplier);
		}
	}

	public void ShowNotification(string text)
	{
		ShowNotification(text, 0.5f);
	}
	
	public void ShowNotification(string text, float holdDuration)
	{
		StartCoroutine(ShowNotificationCoroutine(text, holdDuration));
	}
	
	public System.Collections.IEnumerator ShowNotificationCoroutine(string text, float holdDuration)
	{
		// A later notice takes the label over; this one then neither fades nor hides it.
		int notification = ++notificationCount;
		
		// Turning the parent off before on gives it a fresh activation even while an earlier
		// notice is still showing.
		if(notificationLabel.transform.parent.gameObject.activeSelf)
			NGUITools.SetActive(notificationLabel.transform.parent.gameObject, false);
		
		NGUITools.SetActive(notificationLabel.transform.parent.gameObject, true);
		
		notificationLabel.alpha = 1;
		notificationLabelBG.alpha = notificationBGAlpha;
		notificationLabel.text = text;
		notificationLabel.gameObject.SetActive(true);
		notificationLabel.enabled = true;
		notificationLabelBG.enabled = true;
		
		PennerTween bounceTween = notificationLabel.transform.parent.GetComponent<PennerTween>();
		
		// The hold time starts only after the parent's PennerTween stops moving; the parent must
		// carry that component.
		while(bounceTween.isActive)
		{
			yield return null;
		}
		
		yield return new WaitForSeconds(holdDuration);
		
		// Starting one frame back makes the first pass reach pct 0, so the fade begins from full
		// alpha and ends at 0 after 0.15s.
		float t = -Time.deltaTime;
		float duration = 0.15f;
		
		while(t < duration && notification == notificationCount)
		{
			t += Time.deltaTime;
			float pct = Mathf.Clamp01(t / duration);
			notificationLabel.alpha = 1 - pct;
			notificationLabelBG.alpha = (1 - pct ) * notificationBGAlpha;
		
			yield return null;
		}
		
		// Only the newest notice hides the panel, so a superseded one leaves it to its successor.
		if(notification == notificationCount)
			NGUITools.SetActive(notificationLabel.transform.parent.gameObject, false);
		
		yield break;
	}
	
	public void ShowCombo(int perfectKills, Color color)
	{
		if(comboLabel == null)
		{
			return;
		}
		
		// perfectKills is expected to be at least 1 here: 1 picks "Kill", 6 or more pick the last
		// title.
		comboLabel.text = comboTitles[Mathf.Min(comboTitles.Length - 1,perfectKills - 1)];
		comboLabel.color = color;
		
		// Volume grows by 0.07 per kill up to 1.3 times the default; for example 5 kills plays at
		// 0.35 of it. Pitch varies between 0.8 and 1.2.
		NGUITools.PlaySound(multikillClip, GameRoot.DefaultFXVolume * Mathf.Min(1.3f, perfectKills * 0.07f), Random.Range(0.8f, 1.2f));
		
		StopCoroutine("ShowComboRoutine");
		StartCoroutine("ShowComboRoutine");
	}
	
	System.Collections.IEnumerator ShowComboRoutine()
	{		
		comboLabel.transform.localScale = Vector3.zero;
		comboLabel.enabled = true;
		// Pops the label from zero to its cached base scale over 0.2s, holds it for 0.5s, then
		// shrinks it over 0.1s before hiding it.
		TweenScale ts = TweenScale.Begin(comboLabel.gameObject, 0.2f, comboLabelBaseScale);
		while(ts.tweenFactor < 1) { yield return new WaitForEndOfFrame(); }
		
		yield return new WaitForSeconds(0.5f);

		TweenScale.Begin(comboLabel.gameObject, 0.1f, Vector3.zero);
		while(ts.tweenFactor < 1) { yield return new WaitForEndOfFrame(); }
		
		comboLabel.enabled = false;
	}
	
	void OnReset()
	{
		GameRoot.PlayerMain.ResetColorSliders();
	}
	
	public void ToggleAllGameplayButtons(bool state)
	{
		List<MonoBehaviour> toggledButtons = new List<MonoBehaviour>();
		// The true argument includes buttons on inactive children as well.
		toggledButtons.AddRange(GetComponentsInChildren<UIDoubleImageButton>(true));
		toggledButtons.AddRange(GetComponentsInChildren<UIImageButton>(true));
		
		foreach(MonoBehaviour mb in toggledButtons)
		{
			mb.enabled = state;
		}
	}
		
	public void Update()
	{
		if(resetDblImgButton != null && 
			resetDblImgButton.target != null)
		{
			// A black slider color tints the button white at half alpha; any other color is used
			// as is at 0.8 alpha.
			bool isColorBlack = Utilities.ColorNonBlackRGBCount(GameRoot.PlayerMain.SliderColor) == 0;
			
			Color color = isColorBlack ? new Color(1,1,1,1) : GameRoot.PlayerMain.SliderColor;
			color.a = isColorBlack ? 0.5f : 0.8f;
			
			resetDblImgButton.target.color = color;
		}
		
		if(scoreLabel != null)
		{
			if(scoreToDisplay != GameRoot.PlayerMain.Score)
			{
				// The speed is always non-negative, so when the player's score falls below the
				// shown value the next frame overshoots and the clamp snaps it straight down.
				scoreToDisplay += scoringSpeed * Time.deltaTime;
			
				if(scoreToDisplay > GameRoot.PlayerMain.Score)
					scoreToDisplay = GameRoot.PlayerMain.Score;
				
				scoreLabel.text = Mathf.FloorToInt(scoreToDisplay).ToString("#,##0");
			}
		}
	}
	
	public void UpdateItems(Dictionary<ItemType, List<ItemBase>> itemTypeToInventoryMap, bool force = false)
	{
		if(GameRoot.PlayerMain == null)
		{
			return;
		}

		bool didShowItems = false;
		if(gameObject.activeSelf)
		{
			// Enum values are cast from 0 up to their count, and the first type with a non-empty
			// list puts its first item on the first button only; if none qualifies, every button
			// is hidden.
			for(int i = 0; i < System.Enum.GetValues(typeof(ItemType)).Length; ++i)
			{
				ItemType itemType = (ItemType)i;
				if(itemTypeToInventoryMap != null && itemTypeToInventoryMap.ContainsKey(itemType))
				{
					List<ItemBase> itemList = itemTypeToInventoryMap[itemType];
					
					if(itemList.Count > 0 && itemButtons[0] != null)
					{
						NGUITools.SetActive(itemButtons[0].gameObject, true);
					
						// force reassigns the item even when the button already holds it.
						if(itemButtons[0].item != itemList[0] || force)
						{
							itemButtons[0].item = itemList[0];
						}
						
						didShowItems = true;
						break;
					}
				}
			}
		}
				
		if(!didShowItems)
		{
			foreach(InventoryButtonController itemButton in itemButtons)
			{
				if(itemButton != null)
				{
					itemButton.Hide();
				}
			}
		}
	}

	void OnPauseStateChange(bool isPaused)
	{
	}
	
	public void UpdateScoreTextEndPoints()
	{

	}
		
	#region Score Pulse & other helper functions
	
	System.Collections.IEnumerator PulseScoreCoroutine()
	{	
		scoreLabel.color = GameRoot.PlayerMain.SpriteColor;
		// A sprite color whose brightest channel is below 0.3 is swapped for white.
		if(Utilities.ColorMaxRGB(scoreLabel.color) < 0.3f)
		{
			scoreLabel.color = Color.white;
		}
								
		float duration = Utilities.GetDuration(scorePulseScaleCurve);
		float t = 0;
		// Steps every 0.03s, so the default 0.2s curve takes about seven steps before color and
		// scale are restored.
		while(t < duration)
		{
			t = Mathf.Clamp(t, 0, duration);
			Utilities.SetUniformLocalScale(scoreLabel.cachedTransform, scoreBaseScale * scorePulseScaleCurve.Evaluate(t));
			yield return new WaitForSeconds(0.03f);
			t += 0.03f;
		}
		
		scoreLabel.color = scoreLabelDefaultColor;
		
		Utilities.SetUniformLocalScale(scoreLabel.cachedTransform, scoreBaseScale);
		
		yield break;
	}
		
	bool DidScorePassHappyNumber(int oldScore, int newScore)
	{
		// Entering the next round always counts as a pass, whatever the scores.
		if(GameStateManager.IsActive(eGameStateType.NextRound))
		{
			return true;
		}
		
		if(oldScore == newScore || newScore < oldScore ||
		   oldScore < 100) // don't want to show 50 -> 87, since it jumps by large numbers all the time
		{
			return false;
		}
		else
		{
			int oldOrder = Utilities.OrderOfMagnitude(oldScore);
			
			int divide = Utilities.IntPow(10, (uint)(oldOrder - 1));
			
			// A zero divisor counts as a pass instead of dividing by zero. With a divisor of 100,
			// 1,250 to 1,290 stays at 12 and does not pulse, while 1,250 to 1,310 reaches 13 and
			// does.
			if(divide == 0 ||
				(oldScore / divide) != (newScore / divide)) // centered around whether we are in the 10s, 100s,1000s... etc
			{
				return true;
			}
		}
		
		return false;
	}
	
	#endregion
	
	#region tweening
	
	public void StartToHideButtons()
	{
		StartToHideButtons(null);
	}
	
	public void StartToHideButtons(params HUDElement[] exceptions)
	{
		StopCoroutine("HidePlayButtons");
		// A named coroutine takes one argument, so the exceptions go in as a list; null becomes an
		// empty list, which excludes nothing.
		StartCoroutine("HidePlayButtons", exceptions == null ? new List<HUDElement>() : new List<HUDElement>(exceptions));
	}
	
	System.Collections.IEnumerator HidePlayButtons(List<HUDElement> exceptions)
	{
		// Without true this finds tweens on active objects only. Each exception removes tweens
		// whose subtree holds a MultiplierJuicer or InventoryButtonController, that have a child
		// named ResetButton, or that are named ColorButtons.
		List<PennerTween> tweens = new List<PennerTween>(GetComponentsInChildren<PennerTween>());
		
		if(exceptions != null)
		{
			if(exceptions.Contains(HUDElement.Score))
			{
				tweens.RemoveAll(x => x.GetComponentInChildren<MultiplierJuicer>() != null);
			}
			
			if(exceptions.Contains(HUDElement.Item))
			{
				tweens.RemoveAll(x => x.GetComponentInChildren<InventoryButtonController>() != null);
			}
			
			if(exceptions.Contains(HUDElement.Reset))
			{
				tweens.RemoveAll(x => x.transform.FindChild("ResetButton") != null);
			}
			
			if(exceptions.Contains(HUDElement.ColorAndIntensity))
			{			
				tweens.RemoveAll(x => x.transform.name == "ColorButtons");
			}
		}
		
		foreach(var tween in tweens)
		{
			// Reverses only tweens away from their start or still moving, so ones already hidden
			// are left alone.
			if(!tween.isAtStartLocation || tween.isActive)
			{
				tween.ActivateReverse();
			}
		}
				
		bool anyActive = false;
		// Waits at least one frame, then polls every frame until no listed tween is active.
		do
		{
			anyActive = false;
			
			foreach(var tween in tweens)
			{
				if(tween.isActive)
				{
					anyActive = true;
					break;
				}
			}
			
			yield return null;
			
		} while(anyActive);
		
		yield break;
	}
	
	public void StartToShowButtons()
	{
		StartToShowButtons(null);
	}
	
	public void StartToShowButtons(HUDElement[] exceptions)
	{
		StopCoroutine("ShowPlayButtons");
		StartCoroutine("ShowPlayButtons", exceptions == null ? new List<HUDElement>() : new List<HUDElement>(exceptions));
	}
	
	System.Collections.IEnumerator ShowPlayButtons(List<HUDElement> exceptions)
	{
		List<PennerTween> tweens = new List<PennerTween>(GetComponentsInChildren<PennerTween>());
		
		if(exceptions != null)
		{
			if(exceptions.Contains(HUDElement.Score))
			{
				tweens.RemoveAll(x => x.GetComponentInChildren<MultiplierJuicer>() != null);
			}
			
			if(exceptions.Contains(HUDElement.Item))
			{
				tweens.RemoveAll(x => x.GetComponentInChildren<InventoryButtonController>() != null);
			}
			
			if(exceptions.Contains(HUDElement.Reset))
			{
				tweens.RemoveAll(x => x.transform.FindChild("ResetButton") != null);
			}

			if(exceptions.Contains(HUDElement.ColorAndIntensity))
			{			
				tweens.RemoveAll(x => x.transform.name == "ColorButtons");
			}
		}
		
		foreach(var tween in tweens)
		{
			// Every remaining tween runs forward, including ones already in place.
			tween.ActivateForward();
		}
		
		bool anyActive = false;
		do
		{
			anyActive = false;
			foreach(var tween in tweens)
			{
				if(tween.isActive)
				{
					anyActive = true;
					break;
				}
			}
			
			yield return null;
			
		} while(anyActive);
		
		// Buttons are enabled again only after every tween has stopped.
		ToggleAllGameplayButtons(true);
		yield break;
	}
	
	#endregion
}
