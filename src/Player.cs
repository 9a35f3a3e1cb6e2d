/*
 * Runs the player character, whose color is set by three RGB sliders. Each frame Update picks a
 * sprite animation from the beam, health, win and enemy-distance state, and turns touch, keyboard
 * and on-screen buttons into slider values. It then sets the true color from the slider tint, the
 * held beam color or a fade to black. RecordKill and RecordBeam update one shared ScoreState and
 * push it to the HUD. TakeDamage uses up a shield or lowers health, and a finished Death animation
 * pushes a game-over state. Items picked up by touch fill a per-type inventory that the HUD
 * mirrors.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Player : Entity 
{
	public Beam 		beam;
	public exSprite 	shadow;
	public exSprite		reliefPuffSprite;
	public exSprite		explosionSprite0, explosionSprite1, explosionSprite2;
	public exSprite 	ringSprite0, ringSprite1, ringSprite2;
	/// <summary>
	/// Length in seconds of each ring's grow-and-fade in ManageRing_Coroutine; both ring curves are
	/// sampled at elapsed time divided by this value.
	/// </summary>
	public float			ringExplodeTime;
	/// <summary>
	/// The ring scale curve output times this factor is added to the ring's original scale, so a
	/// curve value of 1 with factor 2 turns a (1,1) ring into (3,3).
	/// </summary>
	public float			ringScaleFactor;
	public GameObject 	killTextPrefab;

	public float					enemyDangerDistancePctChallenge;
	public float					enemyDangerDistancePctInsanity;
	/// <summary>
	/// Distance threshold, as a fraction of the play area. Insanity uses the Insanity field and
	/// every other game type uses the Challenge field. RecordKill compares it with a killed enemy's
	/// distance, and Update passes it to the spawner's closeness test.
	/// </summary>
	private float enemyDangerDistance
	{ get { return( GameRoot.GetGameType() == eGameStateType.Insanity ? enemyDangerDistancePctInsanity : enemyDangerDistancePctChallenge ); } }

	public exSprite					colorChangeRing;
	public AnimationCurve			colorChangeRingScaleCurve;
	public AnimationCurve			colorChangeRingOpacityCurve;
	/// <summary>
	/// Peak ring scale; UpdateColorChangeEffect multiplies it by the scale curve sampled over
	/// colorChangeRingScaleTime seconds.
	/// </summary>
	public float					colorChangeRingMaxScale;
	public float					colorChangeRingScaleTime;
	public ParticleSystem			colorParticles;

	public AnimationCurve			woolsonDeathCurve;
	public AnimationCurve			ringScaleCurve;
	public AnimationCurve			ringOpacityCurve;
	public ParticleSystem 			deathSparkles;
	public ParticleSystem			deathLines;
	public ParticleSystem			deathRainbow;

	/// <summary>
	/// The slider values form the RGB tint the player takes on. Keys and the Half/Full buttons in
	/// this class set each one to 0, 0.5 or 1.
	/// </summary>
	public	UISlider		SliderR, SliderG, SliderB;
	public	UIDoubleImageButton 	ButtonR, ButtonG, ButtonB, ButtonHalf, ButtonFull;

	public Color SliderColor
	{ get { return( sliderTint ); } }

	/// <summary>
	/// True color captured by RecordBeam; while the beam stays on and the slider tint is all black,
	/// Update keeps this color rather than black.
	/// </summary>
	private Color 			beamHoldColor;
	private Color			sliderTint; 
	/// <summary>
	/// Reset to -1 each Update, meaning no Half/Full button is held; otherwise 0.5 or 1, written
	/// into every pressed color slider.
	/// </summary>
	private float			activeValue;

	public AudioSource		winClip;
	public AudioSource		scaredClip;
	public AudioSource 		deathClip;
	public AudioSource		relievedClip;
	public AudioSource		colorChangeSource;

	/// <summary>
	/// True while ReturnToBlack_Coroutine is running; slider-driven color updates and color-change
	/// effects are held back until it ends.
	/// </summary>
	private bool	returnToBlack;
	/// <summary>
	/// Beam state at the end of the previous Update, also forced true by RecordBeam, so Update can
	/// detect the frame the beam goes off.
	/// </summary>
	private bool	wasBeamActive;
	public float returnToBlackPeriod = 0.1f;
	/// <summary>
	/// True during the fade to black, and also while the beam was on or recorded as of the last
	/// Update.
	/// </summary>
	public bool	IsResettingColor 
	{ get 
		{ return( ( returnToBlack == true ) 
					|| ( wasBeamActive == true ) ); } 
	}

	/// <summary>
	/// Set by RecordKill when an enemy dies inside the danger distance; Update consumes it to play
	/// Relieved once.
	/// </summary>
	private bool pendingRelievedState = false;
	/// <summary>
	/// Set by DoWinAnimation and cleared by Reset; makes Update start WinIntro once the beam is off
	/// and Relieved has finished.
	/// </summary>
	private bool persistInWinState = false;

	/// <summary>
	/// Absorbs exactly one hit in TakeDamage, which clears it and kills nearby enemies instead of
	/// losing health.
	/// </summary>
	public bool IsShielded { get; set; }
	private bool _invincible = false;
	/// <summary>
	/// While true, Update will not start the Death animation even at zero health.
	/// </summary>
	public bool IsFadingIn { get; private set; }

	public Health	health;

	/// <summary>
	/// Seconds between queued texts shown by PostScoreText.
	/// </summary>
	public float	scoreTextPostRate = 0.15f;
	public int		perfectKillPts = 10;
	/// <summary>
	/// Number of consecutive killing beams per multiplier step; RecordBeam divides by it, so it
	/// must not be zero.
	/// </summary>
	public int		perfectBeamsPerStreakIncrement = 1;
	public int		streakMultiplierCap = 10;
	public int		roundMultiplierCap;
	/// <summary>
	/// Each round after the first adds this fraction of the base kill score, counting at most
	/// roundMultiplierCap rounds.
	/// </summary>
	public float	perRoundBonusFactor = 0.2f;

	/// <summary>
	/// Groups every per-run scoring counter, so a full Reset can replace them all with one fresh
	/// instance.
	/// </summary>
	class ScoreState
	{
		public int			bestStreakCount = 0;
		public int			streakCount = 0;
		public int			streakMultiplier = 1;
		public int			totalKills = 0;
		public int			totalPerfectKills = 0;
		public int			beamsFired = 0;
		public int			furthestRound = 0;
		/// <summary>
		/// Cleared by a beam that kills and hits nothing; RecordCompletedRound sets it again.
		/// </summary>
		public bool			perfectRound = true;
		public ObfuInt		score = (ObfuInt)0;
	}
	ScoreState	scoreState = new ScoreState();

	public int Score 
	{ get { return( (int)(scoreState.score) ); } }

	public int Kills 
	{ get { return( scoreState.totalKills ); } }

	public int BestStreak 
	{ get { return( scoreState.bestStreakCount ); } }

	public int FurthestRound 
	{ get { return( scoreState.furthestRound ); } }

	public bool PerfectRoundSoFar 
	{ get { return( scoreState.perfectRound ); } }

	/// <summary>
	/// Starts at 20. Hard kills in RecordBeam raise it, while misses and enemies getting close
	/// lower it. A full Reset restores 20.
	/// </summary>
	private float 	skillEstimation = 20.0f;
	public float SkillFactor 
	{ get { return( 0.0f ); } }

	/// <summary>
	/// While this is true, Update returns early whenever a touch or the left mouse button is held.
	/// The first frame with no such input clears it, and Reset sets it again.
	/// </summary>
	bool waitingForNoTouches = true;																// kludge to prevent starting the game with a touch/click used to push start button.. need better workaround

	/// <summary>
	/// AddItemToInventory empties every list before adding, so at most one item is held at a time;
	/// emptied lists stay in the map under their type.
	/// </summary>
	private Dictionary<ItemType, List<ItemBase>> itemTypeToInventoryMap = new Dictionary<ItemType, List<ItemBase>>();
	private ItemBase _activeItem = null;
	public ItemBase activeItem 
	{ 
		get 
		{ return( _activeItem ); }
		
		// Setting the item refreshes the HUD from the inventory map, so assigning null also
		// updates the display.
		set 
		{ 
			_activeItem = value;

			//- refresh the HUD's item display
			if ( GameRoot.HUD ) 
			{ GameRoot.HUD.UpdateItems( itemTypeToInventoryMap, false ); }
		}
	}

	public ItemEffectPocketwatch 	pocketwatchEffect;
	public ItemEffectGustOfWind		gustOfWindEffect;
	public ItemEffectEntanglingRoots	entanglingRootsEffect;
	public ItemEffectShield			shieldEffect;
	public ItemEffectRainbowBeam	rainbowBeamEffect;

	/// <summary>
	/// CreateInfoText enqueues and PostScoreText removes one entry per scoreTextPostRate seconds,
	/// so a burst of kills shows texts one after another.
	/// </summary>
	private Queue<ScoreTextData> scoresToDisplay = new Queue<ScoreTextData>();
	struct ScoreTextData
	{
		public string text;
		public Color color;
		public float duration;
		/// <summary>
		/// Null leaves the text's spawn position unset, which is what the short CreateInfoText
		/// overload passes.
		/// </summary>
		public Vector3? position;
	}

	/// <summary>
	/// Vertical stretch at the midpoint of a gradient effect. maxScale copies the starting scale
	/// with y multiplied by this, so a starting y of 1 peaks at 1.5.
	/// </summary>
	public float maxScaleFactor = 1.5f;
	Vector3 startingScale;
	Vector3 maxScale;

	private GradientEffect gradient;

	/// <summary>
	/// No change notice goes out while fading to black. Otherwise, a real change to a non-black
	/// true color restarts the ring effect. A color with no pair in the color mapping also marks
	/// DiscoverNonColor, unless the rainbow beam item is active.
	/// </summary>
	protected override void InvokeOnColorChanged(Color previousSpriteColor, Color newSpriteColor, Color previousTrueColor, Color trueColor) {
		if (returnToBlack == false) {
						base.InvokeOnColorChanged (previousSpriteColor, newSpriteColor, previousTrueColor, trueColor);
						if (previousTrueColor != trueColor && trueColor != Color.black) {
								// Stopping first makes the ring restart from the start of its
								// curves rather than two copies animating at once; the string form
								// is what lets StopCoroutine find it by name.
								StopCoroutine ("UpdateColorChangeEffect");
								StartCoroutine ("UpdateColorChangeEffect");
								if (GameRoot.ColorMapping.FindColorPairByInputColor (trueColor) == null) {
										if (GameRoot.PlayerMain.activeItem == null || GameRoot.PlayerMain.activeItem.itemType != ItemType.RainbowBeam) {
												Achievements.MarkComplete ("DiscoverNonColor");
										}
								}
						}
				}
	}

	/// <summary>
	/// Shows the ring in the current sprite color, restarts the particles in the new true color,
	/// and then grows and fades the ring by sampling both curves at elapsed over total time. At the
	/// end it hides the ring.
	/// </summary>
	IEnumerator UpdateColorChangeEffect() {
		colorChangeRing.enabled = true;
		float t = 0.0f;
		colorChangeRing.color = SpriteColor;
		colorParticles.Clear (); 
		colorParticles.Play ();
		colorParticles.startColor = this.trueColor;
		while (t < colorChangeRingScaleTime) {
			t += Time.deltaTime;
			float scale = colorChangeRingMaxScale * colorChangeRingScaleCurve.Evaluate (t / colorChangeRingScaleTime);
			colorChangeRing.scale = new Vector2 (scale, scale);
			colorChangeRing.opacity = colorChangeRingOpacityCurve.Evaluate (t / colorChangeRingScaleTime);
			yield return null;
		}
		colorChangeRing.enabled = false;
	}

	protected override void Awake() 
	{
		base.Awake();
		colorChangeRing.enabled = false;
		gradient = GetComponent<GradientEffect>();
		health = GetComponent<Health>();
		reliefPuffSprite.enabled = false;

		// Kept for LateUpdate, which moves between these two scales while a gradient effect runs.
		startingScale = this.transform.localScale;
		maxScale = new Vector3( startingScale.x,
							  startingScale.y * maxScaleFactor,
							  startingScale.z );

		// OnAnimStopped chains WinIntro into Win and turns a finished Death into the game-over
		// state.
		spriteAnimation.OnStopped += OnAnimStopped;
		OnColorChanged += OnColorChange;

		//- enable all the item pickup effects. kludge: There's something wrong in insanity mode where 
		//- they're turning up disabled for some reason.
		if ( pocketwatchEffect.gameObject.activeSelf == false ) 
		{ pocketwatchEffect.gameObject.SetActive( true ); }

		if ( gustOfWindEffect.gameObject.activeSelf == false ) 
		{ gustOfWindEffect.gameObject.SetActive( true ); }
		
		if ( entanglingRootsEffect.gameObject.activeSelf == false ) 
		{ entanglingRootsEffect.gameObject.SetActive( true ); }
		
		if ( shieldEffect.gameObject.activeSelf == false ) 
		{ shieldEffect.gameObject.SetActive( true ); }

		if ( rainbowBeamEffect.gameObject.activeSelf == false )
		{ rainbowBeamEffect.gameObject.SetActive( true ); }
		
		// Runs for the object's whole lifetime, so queued texts are drained from the first frame
		// on.
		StartCoroutine( PostScoreText() );
	}

	/// <summary>
	/// With resetScore false, a new round keeps the score, streak, shield and inventory. With true,
	/// those are cleared too and the skill estimate goes back to 20.
	/// </summary>
	public void Reset( bool resetScore ) 
	{
		enabled = true;
		this.transform.exSetEnabledInChildren( true ); 
		shadow.enabled = true;

		//- disable all the explosion animations
		explosionSprite0.enabled = false;
		explosionSprite1.enabled = false;
		explosionSprite2.enabled = false;

		//- remove the current item, if any
		if ( activeItem != null ) 
		{ 
			// A shield item, and an item with uses left (a wand with charges), survives a round
			// reset. Only a full reset with resetScore removes it.
			if ( ( activeItem.itemType != ItemType.Shield && activeItem.WasUsed ) || resetScore == true ) 
			{
				Destroy( activeItem.gameObject ); 
				activeItem = null;
			}
		}

		//- shielding goes if we're doing a complete reset
		if ( resetScore == true ) 
		{ 
			IsShielded = false; 
			ClearInventory();  
		}

		// The last enemy that dealt a fatal hit, cleared so a later game over does not report a
		// stale one.
		killer = null;

		FadeController.ResetPositions();

		if ( resetScore ) 
		{ 
			skillEstimation = 20.0f;
			scoreState = new ScoreState();
		}
		
		// The HUD is only refreshed when it exists and is active in the hierarchy.
		if ( GameRoot.HUD != null && GameRoot.HUD.gameObject.activeInHierarchy == true ) 
		{ 
			GameRoot.HUD.UpdateScore( (int)(scoreState.score) ); 
			GameRoot.HUD.UpdateMultiplier( scoreState.streakMultiplier );
			GameRoot.HUD.UpdateItems( itemTypeToInventoryMap, true );
		}

		beam.SetEnabled( false, Color.white );
		persistInWinState = false;
		pendingRelievedState = false;
		waitingForNoTouches = true;

		this.health 				= GetComponent<Health>();									//- sort of annoying, but OK for now
		// Health goes back to its default, which also re-enables beam firing and Update's Death
		// check.
		this.health.number 	= this.health.defaultNumber;
		this.spriteAnimation.Play("Idle");
		
		// Zeroed sliders give a black tint, so the next Update sets the player to black.
		SliderR.sliderValue = 0.0f;
		SliderG.sliderValue = 0.0f;
		SliderB.sliderValue = 0.0f;
		ButtonR.IsPressed = false;
		ButtonG.IsPressed = false;
		ButtonB.IsPressed = false;
		ButtonHalf.IsPressed = false;
		ButtonFull.IsPressed = false;
	}
	
	public void Reset()
	{
		// Full reset, the same as Reset(true).
		Reset( true );
	}

	public void ResetColorSliders()
	{
		SliderR.sliderValue = 0.0f;
		SliderG.sliderValue = 0.0f;
		SliderB.sliderValue = 0.0f;
	}

	/// <summary>
	/// Only the value changes; the HUD keeps the old multiplier until RefreshMultiplier or
	/// RecordBeam pushes it.
	/// </summary>
	public void ResetMultiplier()
	{
		scoreState.streakMultiplier = 1;
	}

	public void RecordKill( Enemy enemy, int totalPeerPerfects )
	{
		// Dummy enemies score nothing and do not count as kills.
		if ( enemy is Dummy ) 
		{ return; }

		scoreState.totalKills += 1;

		int scoreDelta = 0;

		// Base score, e.g. perfectKillPts 10, one extra color and 2 peer perfects give 10 * 3 * 2
		// = 60. The round bonus below then adds 60 * (0.2 * 3) = 36 in round 4 with a cap of 3 or
		// more, for 96 in all.
		scoreDelta += perfectKillPts * ( 1 + enemy.GetNumberOfExtraColors() * 2 ) * totalPeerPerfects;
		
		scoreDelta += (int)( scoreDelta * ( perRoundBonusFactor * Mathf.Min( roundMultiplierCap, GameRoot.EnemySpawnerMain.roundNumber - 1 ) ) ); 

		scoreState.totalPerfectKills += 1;
			
		// The streak multiplier applies after the round bonus. ResetMultiplier sets it back to 1.
		scoreDelta *= scoreState.streakMultiplier;
		// The difficulty modifier applies only to the stored score, so the shown "+" text is the
		// amount before it; e.g. 96 with multiplier 3 shows +288.
		scoreState.score += Mathf.RoundToInt( scoreDelta * GameRoot.GetScoreDifficultyModifier() );
		
		GameRoot.HUD.UpdateScore( (int)(scoreState.score) );

		string text = "+" + scoreDelta;
		CreateInfoText( text, enemy.TrueColor );

		//- did we save the world?
		float pctDist = enemy.GetDistanceToPlayerPctPlayArea();
		// Update plays the queued Relieved animation once the Scared condition no longer holds.
		if ( pendingRelievedState == false && pctDist <= enemyDangerDistance ) 
		{ pendingRelievedState = true; }
	}

	public void SetScoreDirectly( int scoreDelta )
	{
		// Adds the delta, scaled by the difficulty modifier, to the current score rather than
		// replacing it.
		scoreState.score += Mathf.RoundToInt( scoreDelta * GameRoot.GetScoreDifficultyModifier() );
		GameRoot.HUD.UpdateScore( (int)(scoreState.score) );
	}

	/// <summary>
	/// Always counts the beam, captures its color and zeroes the sliders. Streak and skill changes
	/// happen only when doStreakAdjustment is true.
	/// </summary>
	public void RecordBeam( List<Enemy> killedEnemiesList, bool doStreakAdjustment, bool hitSomething )
	{
		int numKilled = killedEnemiesList.Count;

		scoreState.beamsFired += 1;

		if ( doStreakAdjustment == true ) 
		{
			if ( numKilled > 0 ) 
			{
				int previousStreakMultiplier = scoreState.streakMultiplier;

				scoreState.streakCount += 1;
				// e.g. with one beam per step and a cap of 10, a streak of 4 gives min(10, 5) = 5;
				// with two beams per step, a streak of 3 gives 1 + 1 = 2.
				scoreState.streakMultiplier = Mathf.Min( streakMultiplierCap, 1 + scoreState.streakCount / perfectBeamsPerStreakIncrement );
					
				// Comparing with the previous value marks the achievement only on the beam that
				// first reaches the cap, not on later beams at the cap.
				if ( scoreState.streakMultiplier != previousStreakMultiplier 
						&& scoreState.streakMultiplier >= streakMultiplierCap  ) 
				{ Achievements.MarkComplete( "MaxMultiplier" ); }
					
				if ( scoreState.streakCount > scoreState.bestStreakCount ) 
				{ scoreState.bestStreakCount = scoreState.streakCount; }

				if ( numKilled > 1 ) 
				{ 
					GameRoot.HUD.ShowCombo( numKilled, this.TrueColor ); 
					Achievements.EvaluateBeamKills( numKilled );
				}
					
				//- skill adjust
				if ( numKilled == 1 
						&& killedEnemiesList[ 0 ].IsMostlyOnScreen() == false ) 
				{ skillEstimation += 7.0f; }
				else if ( numKilled == 1 && GameRoot.EnemySpawnerMain.ActiveEnemyCount < 5 ) 
				{
					if ( GameRoot.CameraMain.WorldToViewportPoint( killedEnemiesList[ 0 ].transform.position ).x > 0.75f ) 
					{ skillEstimation += 2.0f * Mathf.Max( 1, 5 - GameRoot.EnemySpawnerMain.roundNumber ); }
				}		
			}
			else if ( hitSomething == false ) 
			{ 
				skillEstimation *= 0.6f; 
				scoreState.perfectRound	= false;
				scoreState.streakCount = 0;
				scoreState.streakMultiplier = 1;
			}
			
			RefreshMultiplier();
		}
		
		// Zeroing the sliders makes the tint black and forcing wasBeamActive lets Update start the
		// fade to black as soon as the beam goes off.
		this.beamHoldColor = this.TrueColor;
    	wasBeamActive = true;
    	ResetColorSliders();
	}

	public void RecordCompletedRound( int roundComplete ) 
	{
		scoreState.perfectRound 				= true;
		// Overwritten each time rather than kept as a maximum.
		scoreState.furthestRound = roundComplete;
	}

	public void RefreshMultiplier() 
	{
		GameRoot.HUD.UpdateMultiplier( scoreState.streakMultiplier );
	}

	public void FireBeam()
	{
		// A beam fires only with health left and time running, and only in the real game,
		// HowToPlay or Practice.
		eGameStateType gameType = GameStateManager.GetFocusedGameStateType();

		if ( health.number > 0 && TimeManager.Paused == false )																			// Kludge: Checking for > 0 avoids issue where other inputs are triggering beam during death anim
		{
			if ( GameRoot.IsRealGameFocused() == true || gameType == eGameStateType.HowToPlay || gameType == eGameStateType.Practice ) 
			{
				// A fade to black already under way is cut short by snapping to black, so the beam
				// reads the sprite color after that snap.
				if ( returnToBlack == true ) 
				{
					StopCoroutine( "ReturnToBlack_Coroutine" );
					this.TrueColor = Color.black;
					returnToBlack = false;
				}
				
				beam.SetEnabled( true, SpriteColor );
			}
		}
	}


	public void Update() 
	{
		// Animation priority: rainbow item, then win, death, beam, scared, relieved, and finally
		// idle; only the first matching branch runs each frame.
		if ( activeItem != null && activeItem.itemType == ItemType.RainbowBeam ) 
		{ if ( spriteAnimation.IsPlaying( "RainbowBeam" ) == false ) { spriteAnimation.Play( "RainbowBeam" ); } }
		else
		{
			//- manage animations
			if ( beam.isEnabled == false
						&& ( ( persistInWinState == true && spriteAnimation.IsPlaying( "Relieved" ) == false )
							|| ( GameStateManager.GetFocusedGameStateType() == eGameStateType.HowToPlay
									&& GameStateManager.GetActiveGameState<GameStateHowToPlay>().IsSpawningDone() == true ) ) ) 
			{
				// WinIntro starts once; OnAnimStopped then switches to Win, so neither is
				// restarted here.
				if ( spriteAnimation.IsPlaying( "WinIntro" ) == false && spriteAnimation.IsPlaying( "Win" ) == false ) 
				{ 
					spriteAnimation.Play( "WinIntro" ); 
					winClip.pitch = Random.Range( 0.8f, 1.2f );
					winClip.Play();
				}
			}
			else if ( health.number <= 0 
						&& IsFadingIn == false 
						&& GameRoot.IsRealGameFocused() == true ) 
			{ 
				if ( spriteAnimation.IsPlaying( "Death" ) == false )
				{ 
					GameRoot.EnemySpawnerMain.AbortCoroutines();			// NOTE: placed this here rather than in player death because it might be better placed here 
					spriteAnimation.Play( "Death" ); 
					deathClip.pitch = Random.Range( 0.8f, 1.2f );
					deathClip.Play();
				}
			}
			else if ( beam.isEnabled == true ) 
			{ 
				if ( spriteAnimation.IsPlaying( "Beam" ) == false ) 
				{ spriteAnimation.Play( "Beam" ); }
			}
			else if ( GameRoot.EnemySpawnerMain.ActiveDummiesCount <= 0
						&& GameRoot.EnemySpawnerMain.IsAnyEnemyCloserThan( enemyDangerDistance ) == true ) 
			{ 
				if ( spriteAnimation.IsPlaying( "Scared" ) == false ) 
				{ 
					// Only when Scared begins and no item is held: before round 5 the skill
					// estimate is multiplied by 0.7 (20 becomes 14); later 6 is subtracted,
					// clamped to 0..100.
					if ( activeItem == null ) 
					{ skillEstimation = GameRoot.EnemySpawnerMain.roundNumber < 5 ? skillEstimation * 0.7f : Mathf.Clamp( skillEstimation - 6.0f, 0.0f, 100.0f ); }

					spriteAnimation.Play( "Scared" ); 
					scaredClip.pitch = Random.Range( 0.8f, 1.2f );
					scaredClip.Play();
				}
			}
			else if ( pendingRelievedState == true ) 
			{ 
				spriteAnimation.Play( "Relieved" );
				pendingRelievedState = false;

				// The puff and sound wait for the Relieved animation to move past its first frame.
				StartCoroutine( WaitFrameForPuff() );
			}
			else if ( spriteAnimation.IsPlaying( "Relieved" ) == false 
						&& spriteAnimation.IsPlaying( "Idle" ) == false
						&& spriteAnimation.IsPlaying( "Beam" ) == false
						&& spriteAnimation.IsPlaying( "WinIntro" ) == false )
			{ spriteAnimation.Play( "Idle" ); }
		}

		//- update for controls
		if ( waitingForNoTouches ) 
		{ 
			// Returning here skips input, the color update and the wasBeamActive update for this
			// frame as well.
			if ( Input.touchCount > 0 || Input.GetMouseButton( 0 ) == true ) 
			{ return; }
		}
		waitingForNoTouches = false;

		//- check inputs
		if ( TimeManager.Paused == false && Input.touchCount > 0 ) 
		{
			Touch touch = Input.GetTouch( 0 );

			if ( touch.phase == TouchPhase.Began ) 
			{	
				Touch theTouch = Input.GetTouch( 0 );
				Vector3 wp = theTouch.position;
				Ray ray = GameRoot.CameraMain.ScreenPointToRay( wp );
				
				RaycastHit[] hits = Physics.RaycastAll( ray, Mathf.Infinity, ( 1 << ( LayerMask.NameToLayer( "Pickups" ) ) ) );
				if ( hits.Length > 0 ) 
				{
					// RaycastAll does not sort its hits by distance, so this is simply the first
					// entry returned.
					Transform hitTransform = hits[ 0 ].transform;
					ItemBase item = Utilities.FindComponentInAncestors<ItemBase>( hitTransform );

					// Gathered items are skipped, so touching one already taken does nothing.
					if ( item != null && item.gathered == false ) 
					{ this.AddItemToInventory( item ); }
				}
			}
		}

		if ( GameRoot.IsRealGameFocused() == true || GameStateManager.GetFocusedGameStateType() == eGameStateType.HowToPlay || GameStateManager.GetFocusedGameStateType() == eGameStateType.Practice ) 
		{
			if ( Input.GetKeyDown( KeyCode.Keypad0 ) || Input.GetKeyDown( KeyCode.Space ) || Input.GetKeyDown( KeyCode.KeypadEnter ) ) 
			{ this.FireBeam(); }

			// Keypad columns 1/4/7, 2/5/8 and 3/6/9 and number keys 1-3, 4-6 and 7-9 set red,
			// green and blue to 0, 0.5 and 1 in that order.
			if ( Input.GetKeyDown( KeyCode.Keypad1 ) || Input.GetKeyDown( KeyCode.Alpha1  ) ) 
			{ this.SliderR.sliderValue = 0.0f; }
			if ( Input.GetKeyDown( KeyCode.Keypad4 ) || Input.GetKeyDown( KeyCode.Alpha2  ) ) 
			{ this.SliderR.sliderValue = 0.5f; }
			if ( Input.GetKeyDown( KeyCode.Keypad7 ) || Input.GetKeyDown( KeyCode.Alpha3  ) ) 
			{ this.SliderR.sliderValue = 1.0f; }
			
			if ( Input.GetKeyDown( KeyCode.Keypad2 ) || Input.GetKeyDown( KeyCode.Alpha4  ) ) 
			{ this.SliderG.sliderValue = 0.0f; }
			if ( Input.GetKeyDown( KeyCode.Keypad5 ) || Input.GetKeyDown( KeyCode.Alpha5  ) ) 
			{ this.SliderG.sliderValue = 0.5f; }
			if ( Input.GetKeyDown( KeyCode.Keypad8 ) || Input.GetKeyDown( KeyCode.Alpha6  ) ) 
			{ this.SliderG.sliderValue = 1.0f; }
			
			if ( Input.GetKeyDown( KeyCode.Keypad3 ) || Input.GetKeyDown( KeyCode.Alpha7  ) ) 
			{ this.SliderB.sliderValue = 0.0f; }
			if ( Input.GetKeyDown( KeyCode.Keypad6 ) || Input.GetKeyDown( KeyCode.Alpha8 ) ) 
			{ this.SliderB.sliderValue = 0.5f; }
			if ( Input.GetKeyDown( KeyCode.Keypad9 ) || Input.GetKeyDown( KeyCode.Alpha9 ) ) 
			{ this.SliderB.sliderValue = 1.0f; }
			
			activeValue = -1.0f;
			bool anyColor = ButtonR.IsPressed || ButtonG.IsPressed || ButtonB.IsPressed;
			bool anyScale = ButtonHalf.IsPressed || ButtonFull.IsPressed;
			
			// HowToPlay shows all buttons fully. With only a color held, the scale buttons dim to
			// 0.8; with only a scale held, the color buttons do. With none or both, all dim to
			// 0.5.
			if ( GameStateManager.GetFocusedGameStateType() == eGameStateType.HowToPlay ) 
			{
				ButtonHalf.Alpha = ButtonR.Alpha = ButtonG.Alpha = ButtonB.Alpha = ButtonFull.Alpha = 1.0f;
			}
			else if ( anyColor == true && anyScale == false ) 
			{
				ButtonHalf.Alpha = ButtonFull.Alpha = 0.8f;
			}
			else if ( anyColor == false && anyScale == true ) 
			{
				ButtonR.Alpha = ButtonG.Alpha = ButtonB.Alpha = 0.8f;
			}
			else 
			{
				ButtonR.Alpha = ButtonG.Alpha = ButtonB.Alpha = ButtonFull.Alpha = ButtonHalf.Alpha = 0.5f;
			}
			
			// Full is checked after Half, so holding both gives 1.
			if ( ButtonHalf.IsPressed ) 
			{ activeValue = 0.5f; }
			if ( ButtonFull.IsPressed ) 
			{ activeValue = 1.0f; }
			
			// e.g. holding R and Full sets the red slider to 1 every frame both stay pressed.
			if ( activeValue >= 0.0f ) 
			{
				if ( ButtonR.IsPressed ) 
				{ this.SliderR.sliderValue = activeValue; }
				if ( ButtonG.IsPressed ) 
				{ this.SliderG.sliderValue = activeValue; }
				if ( ButtonB.IsPressed ) 
				{ this.SliderB.sliderValue = activeValue; }
			}
		}
		
		// Rebuilt every frame from the sliders, including outside the play states.
		this.sliderTint = new Color( SliderR.sliderValue, SliderG.sliderValue, SliderB.sliderValue );
		
		//- initiate return to black?
		if ( wasBeamActive == true && beam.isEnabled == false && this.TrueColor != sliderTint ) 
		{ 
			returnToBlack = true;
			StartCoroutine( "ReturnToBlack_Coroutine", this.TrueColor );
		}				
		else if ( returnToBlack == false ) 
		{ 
			// While the beam is on and the tint is all black (after RecordBeam zeroed the
			// sliders), the held beam color is kept; the rainbow item leaves the color alone.
			if ( activeItem == null 
					|| activeItem.itemType != ItemType.RainbowBeam ) 
			{ this.TrueColor = ( beam.isEnabled == true && Utilities.ColorNonBlackRGBCount( sliderTint ) == 0 ) ? this.beamHoldColor : sliderTint; }
		}

		wasBeamActive = beam.isEnabled;
	}

	IEnumerator WaitFrameForPuff() 
	{
		// Waits until the player's current sprite animation has moved past frame 0.
		while ( this.sprite.spanim.GetCurFrameIndex() <= 0 ) { yield return null; }

		relievedClip.pitch = Random.Range( 0.8f, 1.2f );
		relievedClip.Play();
		reliefPuffSprite.enabled = true;
		reliefPuffSprite.GetComponent<exSpriteAnimation>().Play( "sheepPuff" );
	}

	void OnColorChange( Color previousSpriteColor, Color newSpriteColor, Color previousTrueColor, Color trueColor ) {
		// Plays the change sound, pitch randomized between 0.8 and 1.2, only when
		// Utilities.ColorNonBlackRGBCount returns more than zero for the new true color.
		if (Utilities.ColorNonBlackRGBCount (trueColor) > 0) {
			colorChangeSource.pitch = Random.Range (0.8f, 1.2f);
			colorChangeSource.Play ();
		}
	}

	/// <summary>
	/// Started by name so FireBeam can stop it. It blends from the start color to the render color
	/// of black, e.g. halfway at 0.05 s of a 0.1 s period, then sets exactly black and clears the
	/// flag.
	/// </summary>
	IEnumerator ReturnToBlack_Coroutine( Color startColor ) 
	{
		float t = 0.0f;
		Color finalSpriteColor = ColorMap.Instance.GetRenderColor( Color.black );
		while ( t < returnToBlackPeriod ) 
		{
			t += Time.deltaTime;
			this.TrueColor = Color.Lerp( startColor, finalSpriteColor, t / returnToBlackPeriod );
			yield return null;
		}

		this.TrueColor = Color.black;
		returnToBlack = false;
		yield return null;
	}

	void LateUpdate() 
	{
		if ( gradient.running ) 
		{
			if (activeItem == null 
					|| activeItem.itemType != ItemType.RainbowBeam) 
			{
				// Maps progress to a rise and fall: 0 and 1 give the starting scale, 0.5 gives
				// maxScale, and 0.7 uses 0.3. Once the gradient stops, the scale stays where it
				// was last set.
				float pctToUse = gradient.percentComplete;
				if ( gradient.percentComplete > 0.5f ) 
				{ pctToUse = 1.0f - gradient.percentComplete; }
			
				Vector3 setScale = Vector3.Slerp( startingScale, maxScale, pctToUse );
				transform.localScale = setScale;
			}
		}
	}

	Vector3 GetMuzzlePoint() 
	{
		// Right edge of the collider bounds, half the half-height (a quarter of full height) above
		// the transform position.
		return( this.transform.position + new Vector3( collider.bounds.extents.x, collider.bounds.extents.y * 0.5f, 0.0f ) );
	}

	public void TakeDamage( Enemy attacker ) 
	{
		bool wasShielded = IsShielded;
		// A shield is used up and kills every living enemy within 0.6 of the player's distance to
		// the right screen edge, measured horizontally either way. For example, width 1000 with
		// the player at x 200 reaches 480 pixels.
		if ( wasShielded == true ) 
		{
			IsShielded = false;

			//- if a puff of damage, kill enemies within horizontal reach of you
			Vector3 tScreenPos = GameRoot.CameraMain.WorldToScreenPoint( this.transform.position );
			float screenXDist = 0.6f * (Screen.width - tScreenPos.x);
			
			List<Enemy> enemies = new List<Enemy>();
			for ( int index = 0; index < GameRoot.EnemySpawnerMain.living.Count; index++ ) 
			{
				Enemy enemyUnderTest = GameRoot.EnemySpawnerMain.living[ index ];

				Vector3 eScreenPos = GameRoot.CameraMain.WorldToScreenPoint( enemyUnderTest.transform.position );
				
				float screenDistX = Mathf.Abs( tScreenPos.x - eScreenPos.x );
				if ( screenDistX > screenXDist ) { continue; }
				
				enemies.Add( enemyUnderTest );
			}

			GameRoot.EnemySpawnerMain.KillEnemies( enemies, Enemy.eDeathType.Shield );
		} 
		else 
		{
			// Health never goes below zero. Only the hit that takes it from positive to zero turns
			// off the beam and records the killer for the game-over screen.
			int lastNum = health.number;
			if ( health.number > 0 ) 
			{ health.number -= 1; }
			
			if ( lastNum > 0 && health.number <= 0 ) 
			{ 
				beam.SetEnabled( false, Color.black );
				killer = attacker;
			}
		}
	}

	public void DoWinAnimation()
	{
		persistInWinState = true;

		GameRoot.HUD.UpdateItems( itemTypeToInventoryMap, false );
	}

	public void DoExplosion()
	{
		// Scripted death sequence, which ends by showing the game-over UI of the active
		// GameStateGameOver.
		StartCoroutine( DoExplosion_Coroutine() );
	}

	IEnumerator DoExplosion_Coroutine() 
	{
		// Waits one frame before the sequence starts.
		yield return null;

		GameRoot.Music.StopCategory( MusicManager.eCategory.GamePlay );

		Vector3 startPosition = this.transform.position;
		Vector2 startScale = sprite.scale;
		//- move infront of the fade
		FadeController fade = (FadeController)FindObjectOfType( typeof( FadeController ) );
		// Pulled 5 units toward the camera past the fade so the player stays visible while the
		// screen fades out over 0.25 s.
		this.transform.SetZ( fade.transform.position.z + -5.0f );
		fade.Fade( 1.0f, 0.25f ); 
		while ( fade.isFading == true ) { yield return null; }

		//- move to center of the screen
		Vector3 wStart = this.transform.position;
		// Screen center with the sprite's half-height taken off the y coordinate, converted to
		// world space at the current depth.
		Vector3 wCenter = Camera.main.ScreenToWorldPoint( new Vector3( Screen.width / 2, Screen.height / 2 - sprite.height / 2.0f, this.transform.GetZ() ) );
		float minShakeMagnitude = 0.0f;
		float maxShakeMagnitude = 20.0f;
		float shakeMagnitude = minShakeMagnitude;
		float slideTime = 0.5f;
		float t = 0.0f;
		float startScaleFactor = Mathf.Max( sprite.scale.x, sprite.scale.y );
		// This local hides the field of the same name; the sprite grows from its largest current
		// axis to 2.5 during the slide.
		float maxScaleFactor = 2.5f;
		while ( t < slideTime ) 
		{
			float pct = this.woolsonDeathCurve.Evaluate( t / slideTime );

			shakeMagnitude = Mathf.Lerp( minShakeMagnitude, maxShakeMagnitude, pct );

			Vector3 newPosition = Vector3.Lerp( wStart, wCenter, pct );
			// Horizontal shake grows from 0 to 20 along the curve, applied as magnitude times
			// Utilities.randomValueIncludeNegation each frame.
			newPosition += new Vector3( shakeMagnitude * Utilities.randomValueIncludeNegation, 0.0f, 0.0f );
			this.transform.position = newPosition;

			//- get a little beefier
			float scaleVal = Mathf.Lerp( startScaleFactor, maxScaleFactor, pct );
			this.sprite.scale = new Vector2( scaleVal, scaleVal );

			t += Time.deltaTime;
			yield return null;
		}

		t = 0.0f;
		float shakeTime = 0.33f;
		float startShakeMagnitude = shakeMagnitude;
		// The second phase shakes in place with the magnitude rising by 40 over 0.33 s, then snaps
		// back before hiding the player.
		float endShakeMagnitude = shakeMagnitude + 40.0f;
		Vector3 originalPosition = this.transform.position;
		while ( t < shakeTime ) 
		{
			float pct = this.woolsonDeathCurve.Evaluate( t / shakeTime );
			
			shakeMagnitude = Mathf.Lerp( startShakeMagnitude, endShakeMagnitude, pct );
			
			Vector3 newPosition = originalPosition + new Vector3( shakeMagnitude * Utilities.randomValueIncludeNegation, 0.0f, 0.0f );
			this.transform.position = newPosition;
			
			t += Time.deltaTime;
			yield return null;
		}
		this.transform.position = originalPosition;
		this.transform.exSetEnabledInChildren( false );
		shadow.enabled = false;

		deathSparkles.Clear();
		deathLines.Clear();
		deathRainbow.Clear();
		// The loop below moves the explosion sprites in world space, so their local positions are
		// saved and restored after all explosions finish.
		Vector3 originalPosition0 = explosionSprite0.transform.localPosition;
		Vector3 originalPosition1 = explosionSprite1.transform.localPosition;
		Vector3 originalPosition2 = explosionSprite2.transform.localPosition;
		for ( int i = 0; i < 3; i++ ) 
		{
			exSprite explosionSprite = null;
			exSprite ringSprite = null;

			switch( i ) 
			{
			case 0:
				explosionSprite = explosionSprite0;
				explosionSprite.transform.position = this.transform.position + new Vector3( -100.0f, 100.0f, -3.0f );
				ringSprite = ringSprite0;
				break;
			case 1:
				explosionSprite = explosionSprite1;
				explosionSprite.transform.position = this.transform.position + new Vector3( 100.0f, 100.0f, -3.0f );
				ringSprite = ringSprite1;
				break;
			case 2:
				explosionSprite = explosionSprite2;
				explosionSprite.transform.position = this.transform.position + new Vector3( 0.0f, -100.0f, -3.0f );
				ringSprite = ringSprite2;
				break;
			}
			
			StartCoroutine( ManageRing_Coroutine( ringSprite ) );
			
			explosionSprite.enabled = true;
			explosionSprite.spanim.Play( "explosion" );

			AudioSource explosionAudio = explosionSprite.GetComponentInChildren<AudioSource>();
			if ( explosionAudio != null ) 
			{ explosionAudio.Play(); }

			// The three particle systems are moved to each explosion in turn and replayed, one
			// burst per explosion.
			deathSparkles.transform.position 
				= deathRainbow.transform.position
				= deathLines.transform.position
				= explosionSprite.transform.position;

			deathSparkles.Play();
			deathLines.Play();
			deathRainbow.Play();

			// Explosions are staggered by 0.15 to 0.3 s.
			yield return new WaitForSeconds( Random.Range( 0.15f, 0.3f ) );
		}

		while ( explosionSprite0.spanim.IsPlaying( "explosion" ) == true 
				|| explosionSprite1.spanim.IsPlaying( "explosion" ) == true 
				|| explosionSprite2.spanim.IsPlaying( "explosion" ) == true ) 
		{ yield return null; }

		fade.Fade( 0.8f, 0.2f, true );

		explosionSprite0.transform.localPosition = originalPosition0;
		explosionSprite1.transform.localPosition = originalPosition1;
		explosionSprite2.transform.localPosition = originalPosition2;

		// Scale and position go back to their pre-sequence values, so a later reset starts from
		// the usual pose.
		this.sprite.scale = startScale;
		this.transform.position = startPosition;

		GameRoot.Music.PlayCategory( MusicManager.eCategory.Death );

		GameStateGameOver	gameOver = GameStateManager.GetActiveGameState<GameStateGameOver>();
		gameOver.ShowUI();

		yield break;
	}

	IEnumerator ManageRing_Coroutine( exSprite ringSprite ) 
	{
		Vector2 originalScale = ringSprite.scale;
		
		ringSprite.enabled = true;
		// Starting at minus one frame makes the first sample land at 0; the loop runs while t <=
		// time, so the last sample may lie a little past 1.
		float t = -Time.deltaTime;
		while ( t <= this.ringExplodeTime ) 
		{
			t += Time.deltaTime;

			ringSprite.opacity = this.ringOpacityCurve.Evaluate( t / this.ringExplodeTime );

			float scale = this.ringScaleCurve.Evaluate( t / this.ringExplodeTime );
			ringSprite.scale = originalScale + new Vector2( scale * this.ringScaleFactor, scale * this.ringScaleFactor );
			
			yield return null;
		}
		ringSprite.scale = originalScale;
		ringSprite.opacity = 1.0f;
		
		ringSprite.enabled = false;
		
		yield break;
	}

	IEnumerator PostScoreText() {
		// Runs forever, showing at most one text per scoreTextPostRate seconds.
		while ( true ) 
		{
			if ( scoresToDisplay.Count > 0 ) 
			{
				ScoreTextData data = scoresToDisplay.Dequeue();
				GameObject go = Instantiate( killTextPrefab, GameRoot.DynamicUI.transform.position, Quaternion.identity ) as GameObject;
				PerfectMatchText matchText = go.GetComponentInChildren< PerfectMatchText >();
				// The text is only set up when the instantiated prefab has an enabled
				// PerfectMatchText in its children.
				if ( matchText != null && matchText.enabled == true ) 
				{
					matchText.color = data.color;
					matchText.text = data.text;
					matchText.tweenDuration = data.duration;
					matchText.spawnPosition = data.position;
					matchText.Go();
				}
			}
			
			yield return new WaitForSeconds( scoreTextPostRate );
		}
	}

	public void CreateInfoText( string inText, Color inColor )
	{ CreateInfoText( null, inText, inColor, 0.25f ); }
	
	public void CreateInfoText( Vector3? inGameWorldPos, string inText, Color inColor, float inDuration ) 
	{ scoresToDisplay.Enqueue( new ScoreTextData() { text = inText, color = inColor, duration = inDuration, position = inGameWorldPos } ); }

	void OnAnimStopped( exSpriteAnimation spriteAnim, string name ) 
	{
		// WinIntro flows into Win. A finished Death pushes a game-over state carrying the killer
		// and disables this component, which stops Update.
		if ( name == "WinIntro" ) 
		{ spriteAnimation.Play( "Win" );}
		else if ( name == "Death" ) 
		{ 
			List<GameStateBase> changes = new List<GameStateBase>();
			GameStateGameOver gameOver = GameStateManager.Instance.gameObject.AddComponent<GameStateGameOver>();
			gameOver.SetKiller( killer );
			changes.Add( gameOver );
			GameStateManager.PushGameStateList( changes );
			
			this.enabled = false;
		} 
	}

	/// <summary>
	/// Set by TakeDamage on the fatal hit and cleared by Reset.
	/// </summary>
	Enemy killer;

	public void AddItemToInventory( ItemBase item )
	{ 
		// Any held items are destroyed first, so picking up a new item replaces the old one.
		ClearInventory();

		List<ItemBase> inventory = null;
		if ( itemTypeToInventoryMap.ContainsKey( item.itemType ) ) 
		{ inventory = itemTypeToInventoryMap[ item.itemType ]; }
		else 
		{
			inventory = new List<ItemBase>();
			itemTypeToInventoryMap.Add( item.itemType, inventory );
		}

		//- we don't want to smack the player in the gut while they're trying to swipe for MOAH beam
		if ( item.GetComponentInChildren<Collider>() != null ) 
		{ item.GetComponentInChildren<Collider>().enabled = false; }
		
		inventory.Add( item );
		// Marking it gathered stops the touch handling in Update from adding it twice.
		item.gathered = true;

		GameRoot.HUD.UpdateItems( itemTypeToInventoryMap, false );
	}

	public void ClearInventory()
	{
		// Destroys every held item's object but keeps the emptied lists in the map under their
		// keys.
		foreach ( List<ItemBase> inventory in itemTypeToInventoryMap.Values ) 
		{ 
			foreach ( ItemBase item in inventory ) 
			{
				if ( item != null ) 
				{ Destroy( item.gameObject ); }
			}

			inventory.Clear();
		}

		if ( ItemBase.itemCountLabel != null ) 
		{ ItemBase.itemCountLabel.enabled = false; }

		if ( GameRoot.HUD != null ) 
		{ GameRoot.HUD.UpdateItems( itemTypeToInventoryMap, false ); }
	}

	public void RemoveItemFromInventory( ItemType type )
	{
		// Only the first item of that type leaves the list; its game object is not destroyed here.
		ItemBase item = GetFirstItemOfType( type );
		if ( item != null ) 
		{
			List<ItemBase> inventory = itemTypeToInventoryMap[ type ];
			inventory.Remove( item );

			GameRoot.HUD.UpdateItems( itemTypeToInventoryMap, false );
		}
	}

	ItemBase GetFirstItemOfType( ItemType type ) 
	{
		if ( itemTypeToInventoryMap.ContainsKey( type ) ) 
		{
			List<ItemBase> inventory = itemTypeToInventoryMap[ type ];
			if ( inventory.Count > 0 ) 
			{ return( inventory[ 0 ] ); }
		}

		return( null );
	}

	public int GetItemCount( ItemType type )
	{
		if ( itemTypeToInventoryMap.ContainsKey( type ) ) 
		{
			List<ItemBase> inventory = itemTypeToInventoryMap[ type ];
			// Counts the entries in that type's list whose own itemType matches.
			return( ( from item in inventory where ( item.itemType == type ) select item ).Count() );
		}
		
		return( 0 );
	}

	public bool HasAnyItem() 
	{
		// Checks every value of ItemType, returning at the first with a nonzero count.
		foreach ( ItemType type in System.Enum.GetValues( typeof(ItemType) ) ) 
		{ if ( GetItemCount( type ) > 0 ) { return( true ); } }
		
		return( false );
	}

	public void FadeIn()
	{ StartCoroutine( FadeIn_Coroutine() ); }
	
	IEnumerator FadeIn_Coroutine()
	{
		// Update skips the Death animation while this is set.
		IsFadingIn = true;
		if ( sprite.enabled == false ) 
		{ sprite.enabled = true; }
		
		if ( shadow.enabled == false ) 
		{ shadow.enabled = true; }

		spriteAnimation.Play( "Idle" );

		float shadowStartOpacity = shadow.opacity;
		// Starting at minus one frame makes the first frame fully transparent. Over 0.33 s the
		// sprite fades to 1 and the shadow back to its opacity at the start.
		float t = -Time.deltaTime;
		while ( t < 0.33f ) 
		{
			float pct = Mathf.Clamp01( ( t / 0.33f ) );
			sprite.opacity = pct;
			shadow.opacity = shadowStartOpacity * pct;

			t += Time.deltaTime;
			yield return null;
		}
		sprite.opacity = 1.0f;
		shadow.opacity = shadowStartOpacity;
		IsFadingIn = false;
	}
}
