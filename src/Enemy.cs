/*
 * Runs one wolf enemy: its speed, walking toward the player, biting, knockback, stacked extra
 * colors that can be shot off one by one, and a timed death that fades out. BeginMove rolls a
 * random base speed and starts Move. Move walks left until the enemy is within attack range, then
 * hands off to Attack, which plays a single bite and damages the player. Kill zeroes health, stops
 * every coroutine and runs DeathCoroutine. That coroutine reuses Knockback_Coroutine to play the
 * death animation, fades sprite and shadow, and then destroys the object. SetTarget must be called
 * before moving, because both speed and Move read the player.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Enemy : Entity {
	public float fadeOutTime = 0.66f;
	public GameObject bloodPrefab;
	public GameObject bonePrefab;
	public GameObject enemyDataPrefab;
	public AudioSource biteSource;
	public AudioSource deathSource;
	public AudioSource bigWolfSound;
	public AudioSource jumperSound;

	public float bigWolfSoundTimeLimit = 5.0f; //prevent big wolf sounds playing over/next to each other too often
	/// <summary>
	/// Static, so it is shared by all enemies: a big wolf sound from any instance throttles every
	/// other instance that asks for limiting.
	/// </summary>
	static float timeOfLastBigWolfSound = 0;

	Transform playerTransform;
	Transform selfTransform;
	Player player;
	BloodEffect bloodEffect;
	Health health;
	exSprite shadowSprite;
	float shadowY;
	
	private EnemyData _enemyData;
	private EnemyData enemyData { get { return _enemyData; } set { _enemyData = value; } }
	/// <summary>
	/// Kill sets health to exactly zero, so any killed enemy reads as dead here.
	/// </summary>
	public bool isDead { get { return health.number <= 0; } }
	public float minSpeed { get; set; }
	public float maxSpeed { get; set; }
	public float speedFactor { get; set; }
	private float baseSpeed;
	public float speed {
		get {
			var pctDist = GetDistanceToPlayerPctPlayArea();
			// In Easy mode, wolves nearer than the Max fraction of the play area slow down.
			// Example with min 0.2, max 0.6 and factor 0.5 at pctDist 0.4: gtMin is 0.2,
			// pctSlowdown is 1 - 0.2/0.4 = 0.5, factor is 0.25, so speed is 75% of normal. At or
			// below min, gtMin clamps to 0 and the full factor applies.
			if (GameStateManager.IsActive(eGameStateType.Easy)
				&& pctDist < tweaks.easyModePctDistanceSlowdownMax) {
				// 0.0 to 1.0, start when pct less than min, end when 0.0 (and probably beyond)
				float gtMin = Mathf.Clamp01(pctDist - tweaks.easyModePctDistanceSlowdownMin);
				// flip it so closest distance fully effects the speed factor
				float pctSlowdown = 1.0f - gtMin / (tweaks.easyModePctDistanceSlowdownMax - tweaks.easyModePctDistanceSlowdownMin);

				var factor = Mathf.Lerp(
					0.0f, //no slow
					tweaks.easyModePctDistanceSpeedFactor,//full slow down
					pctSlowdown);
				
				return (baseSpeed * speedFactor) * (1 - factor);
			}

			// Outside Easy mode, or farther than the slowdown range, speed is just baseSpeed times
			// speedFactor.
			return (baseSpeed * speedFactor);
		}
	}
	bool isJumper;
	public bool IsJumper { get { return isJumper; } }
	public bool isMegaWolf { get; set; }

	private float deathWait = 0;
	public float timeScale { get; set; }
	/// <summary>
	/// Frame time scaled by this enemy's timeScale; Move and ChangeColorTo advance by it, while
	/// Knockback_Coroutine uses plain Time.deltaTime.
	/// </summary>
	float deltaTime { get { return Time.deltaTime * timeScale; } }

	bool _entangled = false;

	public bool entangled {
		get {
			return _entangled;
		}
		set {
			// The assignment is ignored unless the value changes and spriteAnimation exists; while
			// entangled, the sprite animation component is disabled.
			if (_entangled != value && spriteAnimation != null)
			{
				_entangled = value;
				spriteAnimation.enabled = !_entangled;
			}
		}
	}
	
	public static float colorPctMin = 0.9f;
	public static float colorPctMax = 0.9f;
	
	public enum eDeathType
	{
		Normal,
		Lightning,
		Shield,
	}

	eDeathType deathType;

	public eDeathType GetDeathType() 
	{
		return this.deathType;
	}
	
	public AnimationCurve normalKnockbackCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
	/// <summary>
	/// Knockback_Coroutine adds Evaluate(t) times the multiplier to the starting X; this curve
	/// holds the enemy in place until its 0.5 key, then pushes it to 1.
	/// </summary>
	public AnimationCurve lightningKnockbackCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 0), new Keyframe(1, 1));

	ColorSheepTweakables tweaks;
	
	List<Color> extraColors = new List<Color>();
	/// <summary>
	/// -1 means no extra color has been shown yet; ShootOffTopColor increments before indexing, so
	/// the first shot uses extraColors[0].
	/// </summary>
	int extraColorIndex = -1;

	bool _canBite = true;
	public bool canBite { 
		get{ return _canBite;}
		set{ _canBite = value;}
	}
	
	protected override void Awake() {
		base.Awake();
	
	 	tweaks = ColorSheepTweakables.Instance;
		
		selfTransform = transform;
		health = GetComponent<Health>();
		shadowSprite = Utilities.FindInChildren(transform, "Shadow").GetComponent<exSprite>();
		speedFactor = 1f;
		
		// Each enemy gets its own EnemyData instance, parented to it so it goes away with the
		// enemy; Move reads attackRange from it.
		var go = Instantiate(enemyDataPrefab) as GameObject;
		enemyData = go.GetComponent<EnemyData>();
		go.transform.parent = transform;
		
		if (bigWolfSound)
		{
			bigWolfSound.volume = 0.2f;
		}
		if (jumperSound)
		{
			jumperSound.volume = 0.2f;
		}
	}
	
	public virtual void BeginMove() {
		BeginMove(false);
	}
	
	public virtual void BeginMove(bool jumpIn) {
		isJumper = jumpIn;
		// Update keeps the shadow at this captured height every frame while the body moves.
		shadowY = Utilities.GetY(shadowSprite.transform);
		
		// Example: a roll of 2.0 with extra colors becomes 1.2, and as a jumper 0.9. BeginMove
		// runs again after each knockback, so the speed is re-rolled. Move is started by name so
		// StopCoroutine("Move") can stop it.
		if (health.number >= 0) {
			baseSpeed = Random.Range(minSpeed, maxSpeed);
			baseSpeed *= (extraColors.Count > 0) ? 0.6f : 1;
			baseSpeed *= (IsJumper) ? 0.75f : 1;
			StartCoroutine("Move");
		}
	}
	
	public void SetTarget(Player inPlayer) {
		player = inPlayer;
		playerTransform = player.transform;
	}
	
	public void SetDeathWait(float seconds) {
		deathWait = seconds;
	}
	
	public void AddExtraColor(Color c) {
		// Growth shrinks with each color added: on a normal wolf the first color scales by 1.3,
		// the second by 1.15, the third by 1.1. Mega wolves use 0.15 instead of 0.3.
		sprite.transform.localScale *= 1 + ((isMegaWolf) ? 0.15f : 0.3f) / (extraColors.Count + 1);
		extraColors.Add(c);
	}
	
	public bool HasNextColor() {
		// True while at least one extra color is still unshot.
		return extraColorIndex + 1 < extraColors.Count;
	}

	public int GetNumberOfExtraColors() {
		return extraColors.Count;
	}

	public bool Kill(eDeathType byDeathType = eDeathType.Normal) {
		// An enemy that is already dead returns false, so a second death coroutine is never
		// started.
		if (health.number <= 0) {
			return false;
		}
		
		deathType = byDeathType;
		health.number = 0;
	
		if (health.number <= 0) {
			// Ends Move, Attack and any running knockback or color change before the death
			// sequence begins.
			StopAllCoroutines();
			StartCoroutine("DeathCoroutine");
			return true;
		}

		return false;
	}
	
	public void ShootOffTopColor() {
		//spawn 2 blood effects for shotoff
		SpawnBloodAndBones(true);
		SpawnBloodAndBones(true);
		
		extraColorIndex++;
		// Callers must check HasNextColor first; an index past the end of extraColors throws
		// ArgumentOutOfRangeException.
		StartCoroutine(ChangeColorTo(extraColors[extraColorIndex]));
		spriteAnimation.Play("ColorShotOff");
	}
	
	protected void SpawnBloodAndBones() {
		SpawnBloodAndBones(false);
	}
	
	protected void SpawnBloodAndBones(bool onlyBlood) {
		if (bloodPrefab != null) {
			GameObject blood = Instantiate(bloodPrefab, (onlyBlood ? GetBloodShotOffPoint() : GetBloodSpatterPoint()), bloodPrefab.transform.rotation) as GameObject;
			bloodEffect = blood.GetComponent<BloodEffect>();
			bloodEffect.SetColor(SpriteColor);
		}
		
		if (bonePrefab != null && !onlyBlood) {
			Instantiate(bonePrefab, GetBloodSpatterPoint(), bonePrefab.transform.rotation);
		}
	}
	
	//NOTE
	//this is a hack until sound managers are back online
	public void PlaySoundForSpawn(bool isJumper, bool limitBigWolfSounds = false)
	{
		// When limiting, the big wolf sound plays only if the limit has passed; with a limit of 5
		// and the last sound at 12, it is allowed again from 17. Otherwise a jumper falls back to
		// its own sound.
		var shouldPlayBigWolf = (limitBigWolfSounds == false) || (Time.time - timeOfLastBigWolfSound >= bigWolfSoundTimeLimit);
		
		if (shouldPlayBigWolf && HasNextColor() && bigWolfSound != null) {
			bigWolfSound.Play();
			timeOfLastBigWolfSound = Time.time;
		} else if (isJumper && jumperSound != null) {
			jumperSound.Play();
		}
	}

	protected virtual IEnumerator DeathCoroutine() {
		// Death effects start after the delay given to SetDeathWait, which is zero by default.
		yield return new WaitForSeconds(deathWait);
		SpawnBloodAndBones();
		
		deathSource.pitch = Random.Range(0.8f, 1.2f);
		deathSource.Play();
		var shadowSpriteStartOpacity = shadowSprite.color.a;
		
		// Health is zero here, so the knockback plays Death or DeathByLightning and does not
		// restart Move. It is not awaited, so it runs alongside the fade.
		StartCoroutine(Knockback_Coroutine(1.0f));
		
		// StartCoroutine runs Knockback_Coroutine up to its first yield, so the death animation is
		// already current when it is read here.
		exSpriteAnimState animState = spriteAnimation.GetCurrentAnimation();
		while (spriteAnimation.IsPlaying(animState.clip.name)) {
			yield return null;
			
			// Alpha is the remaining time divided by fadeOutTime; with 0.66 and 0.33 seconds left,
			// the sprite is at 0.5 and the shadow at half its starting alpha.
			if (animState.length - animState.time < fadeOutTime) {
				float t = Mathf.Max(0, animState.length - animState.time);
				Color color = sprite.color;
				color.a = t / fadeOutTime;
				sprite.color = color;

				color = shadowSprite.color;
				color.a = shadowSpriteStartOpacity * (t / fadeOutTime); //NOTE this is hacked, but I don't have enough time to fix it right (the ball shadow is permanently .5 alpha)
				shadowSprite.color = color;
			}
		}

		if (isMegaWolf) {
			Achievements.MarkComplete("DefeatedMegaWolf");
		}
		Destroy(gameObject);
	}
	
	public void Knockback() {
		Knockback(1);
	}
	
	public void Knockback(float multiplier) {
		// No knockback for dead enemies or during a jump-in.
		if (health.number > 0 && !isJumper) {
			StartCoroutine(Knockback_Coroutine(multiplier));
		}
	}
	
	IEnumerator Knockback_Coroutine(float multiplier) {
		
		// Stopping by name works because Move and Attack were started by their names.
		StopCoroutine("Move");
		StopCoroutine("Attack");
		string deathAnim = deathType == eDeathType.Lightning ? "DeathByLightning" : "Death";
		string animName = (health.number <= 0) ? deathAnim : "Knockback";
		if (spriteAnimation != null) {
			spriteAnimation.Play(animName);
		}
		
		AnimationCurve knockbackCurve = normalKnockbackCurve;
		if (deathType == eDeathType.Lightning) {
			knockbackCurve = lightningKnockbackCurve;
		}
		
		float startX = selfTransform.position.x;
		float t = 0;
		float duration = Utilities.GetDuration(knockbackCurve);
		while (t < duration) {
			t = Mathf.Clamp(t, 0, duration);
			Utilities.SetX(selfTransform, startX + knockbackCurve.Evaluate(t) * multiplier);
			yield return null;
			t += Time.deltaTime;
		}
		
		// A surviving enemy resumes walking through BeginMove(), which clears isJumper and
		// re-rolls its speed.
		if (!isDead) {
			BeginMove();
		}
	}
	
	IEnumerator Move() {
		if (!isJumper) {
			spriteAnimation.Play("Walk");
		}
		else {
			spriteAnimation.Play("Jump");
			animationCached.Play("WolfJumpIn");
			// Waits until the jump-in clip stops or reaches 95% of its length.
			while (animationCached.IsPlaying("WolfJumpIn") && animationCached["WolfJumpIn"].normalizedTime < 0.95f) {
				yield return new WaitForEndOfFrame();
			}
			
			spriteAnimation.Play("Land");
			while (spriteAnimation.IsPlaying("Land")) {
				yield return new WaitForEndOfFrame();
			}
			isJumper = false;
			
	    	// Moves the root to where the jump left the sprite, then zeroes the sprite's offset so
	    	// walking continues from there.
	    	transform.position = sprite.transform.position;
	    	sprite.transform.localPosition = Vector3.zero;
		}
		
		while (true) {
			yield return null;
			
			if (!entangled) {
				// Example: speed 2, timeScale 1 and a 0.02 s frame move the enemy 0.04 units left.
				transform.position += new Vector3(-1, 0, 0) * speed * deltaTime;
				if (spriteAnimation.GetCurrentAnimation() == null) {
					spriteAnimation.Play("Walk");
				}
				
				// Only horizontal distance counts; once in range, Attack takes over and the walk
				// loop ends.
				if (Mathf.Abs(playerTransform.position.x - selfTransform.position.x) < enemyData.attackRange) {
					StartCoroutine("Attack");
					break;
				}
			}
			else {
				if (!spriteAnimation.IsPlaying("Stuck"))
				{
					spriteAnimation.Play("Stuck");	
				}
			}
		}
	}
	
	public bool IsBiting {
		get {
			return spriteAnimation != null && spriteAnimation.IsPlaying("Bite");
		}
	}
	
	IEnumerator Attack() {
		while (true){
			// The bite waits while canBite is false. Damage is applied only if biting is still
			// allowed when the animation ends, and the loop always exits after one bite.
			while (!_canBite)
			{
				yield return null;
			}

			spriteAnimation.Play("Bite");
			biteSource.pitch = Random.Range(0.8f, 1.2f);
			biteSource.Play();
			while (spriteAnimation.IsPlaying("Bite")) {
				yield return null;
			}
			
			if (_canBite)
			{
				player.TakeDamage(this);
			}
			
			break;
		}
	}
	
	IEnumerator ChangeColorTo(Color trueColor) {
		// Color.Lerp and Vector3.Lerp clamp, so the color finishes at t 0.2 and the shrink at t
		// 0.1. TrueColor is only assigned after a full second of scaled time.
		Color finalSpriteColor = ColorMap.Instance.GetRenderColor(trueColor);
		Color currentSpriteColor = SpriteColor;
		Vector3 startScale = sprite.transform.localScale;
		Vector3 finalScale = sprite.transform.localScale * ((isMegaWolf) ? 0.9875f : 0.97f);
		float t = 0;
		while (t < 1) {
			t += deltaTime;
			SpriteColor = Color.Lerp(currentSpriteColor, finalSpriteColor, t * 5);
			sprite.transform.localScale = Vector3.Lerp(startScale, finalScale, t * 10);
			yield return new WaitForEndOfFrame();
		}
		TrueColor = trueColor;
	}
	
	protected virtual void Update() {
		UpdateShadowY();
	}
	
	protected void UpdateShadowY() {
		if (shadowSprite != null) {
			Utilities.SetY(shadowSprite.transform, shadowY);
		}
	}
	
	Vector3 GetBloodShotOffPoint() {
		// Shot-off blood appears left of center, high on the body, and one unit nearer on z.
		return transform.position + new Vector3(-sprite.renderer.bounds.extents.x * 0.5f, sprite.renderer.bounds.extents.y * 1.2f, -1);
	}
	
	Vector3 GetBloodSpatterPoint() {
		return transform.position + new Vector3(sprite.renderer.bounds.extents.x * 0.5f, sprite.renderer.bounds.extents.y * 1.4f, -0);
	}
	
	public static float GetColorMatchPercent(Color a, Color b) {
		
		// Example: (1,0,0) against (0.9,0.1,0) gives a sum of 0.2 and a max of 0.1, so final is (1
		// - 0.2/3) × 0.9 ≈ 0.84. Scores at or above colorPctMax snap to 1.
		float colorPct = ((Mathf.Abs(a.r - b.r) + Mathf.Abs(a.g - b.g) + Mathf.Abs(a.b - b.b)));
		float singleColorPct = Mathf.Max(Mathf.Abs(a.r - b.r), Mathf.Abs(a.g - b.g), Mathf.Abs(a.b - b.b));
		
		float final = (1.0f - colorPct / 3.0f) * (1.0f - singleColorPct);
		if (final >= Enemy.colorPctMax) 
		{
			final = 1.0f;
		}
		return final;
	}
	
	public static float CalculateDamageFrom(Color beam, Color wolfColor) {
		float damage = Enemy.GetColorMatchPercent(beam, wolfColor);
		
		// With both thresholds at 0.9, damage comes out as either 0 or 1; the 0.84 example yields
		// 0.
		if (damage < colorPctMin) {
			damage = 0.0f;
		}
		return damage;
	}
	
	void OnDestroy() {
		if (bloodEffect != null) {
			Destroy(bloodEffect.gameObject);
		}
	}
	
    public bool IsOffscreen()
    {
        // Offscreen means the sprite's left edge is at or past the right screen edge; with no
        // sprite or camera, the enemy counts as offscreen.
        if (sprite == null || Camera.main == null) return true;

        Vector3 checkPosition = sprite.transform.position;
        checkPosition.x -= sprite.width * sprite.scale.x * 0.5f;//check left side of the sprite

        Vector3 pos = Camera.main.WorldToScreenPoint(checkPosition);
        return pos.x >= Screen.width;
    }
    public bool IsMostlyOnScreen()
    {
        if (sprite == null) return false;

        Vector3 checkPosition = sprite.transform.position;
		// Compares the sprite's center, not its edge, against the right screen edge.
		return Camera.main.WorldToScreenPoint(checkPosition).x <= Screen.width;
    }
	
	public float GetDistanceToPlayerPctPlayArea() {
		
		//the play area is mostly the right half of the screen to infinity
		//find percent distance to this
		var posPlayer = GameRoot.CameraMain.WorldToScreenPoint(this.player.transform.position);
		var posSelf = GameRoot.CameraMain.WorldToScreenPoint(transform.position);
		
		var delta = Mathf.Abs(posPlayer.x - posSelf.x);
		// Example: player at 200 px on a 1000 px screen and wolf at 600 px gives 400 / 800 = 0.5.
		var max = (Screen.width - posPlayer.x);
		
		// Ratio of the wolf's horizontal screen distance from the player to the screen width right
		// of the player; values above 1 are possible when the wolf is beyond the right edge.
		return delta / max;
	}
}
