/*
 * Plays a timed trap effect: it raises a row of trees across the screen to the right of the
 * player, and for each living enemy that passes CanEntangleEnemy it opens a summoning circle where
 * that enemy will be when the trap springs, holds it in vines, then shatters them. Run activates
 * the object and starts a master coroutine that spawns the trees and vines and launches one
 * staggered coroutine per tree and per vines set. The master coroutine keeps drifting the
 * fireflies until those coroutines have all removed their entries from the shared trees and vines
 * lists, then clears running. With DEBUG set and no enemy spawner, moving dummy wolves stand in
 * for real enemies.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ItemEffectEntanglingRoots : MonoBehaviour {

	/// <summary>
	/// Shared with the tree and vines coroutines, which remove their own entries;
	/// ManageTree_Coroutine also reads every tree's opacity from this list.
	/// </summary>
	private List<exSprite> trees = new List<exSprite>();
	private List<Transform> vines = new List<Transform>();
	
	private EntangleStage stage = EntangleStage.None;
	
	// Prefabs in editor
	public Transform editorWolfPrefab;
	public Transform vinesPrefab;
	public Transform treeShort;
	public Transform treeTall;

	public int treeCount;
	
	public ParticleSystem firefliesParticleSystem;
	public float fireflySpeed;
	
	// Animation curves
	public AnimationCurve summonCircleRotationCurve;
	public AnimationCurve summonCircleOpacityCurve;
	public AnimationCurve summonCircleScaleCurve;
	public float summonCircleRotationRate;
	
	public AnimationCurve vinesOverlayOpacityCurve;
	
	public AnimationCurve treeEnterOpacityCurve, treeExitOpacityCurve;
	public AnimationCurve treeScaleCurve;
	
	// Relevant durations in seconds
	public float timeToAllTreesVisible;
	public float timeToTreeFullOpacity;
	public float timeToTreeFullScale;
	
	public float timeToTrapSpring;
	public float timeSpentEntangled;
	public float timeToBreakVines;
	public float timeToFadeOutTrees;
	public float timeTreeFullOpacity; // Time in seconds to stay in full opacity
	public float timeToSummonCircleFull;
	public float timeToSummonCircleFadeOut;
	public float timeToAllSummonCirclesVisible;
	
	// Sound
	public AudioSource rootsSound;
	
	// Misc
	
	private bool running;
	private bool dummies = false;
	
	// Use this for initialization
	void Awake () {
		running = dummies = false;
		
		// As this is active in the editor and the player can interact with the effect, it is initially
		// turned off and only turned on again after the effect was aided
		if (!DEBUG) {
			gameObject.SetActive(false);
		}
	}
	
	public void Run() {
		if (!gameObject.activeSelf) {
			gameObject.SetActive(true);
		}
		StartCoroutine(Run_Coroutine());
	}
	
	Transform player {
		get {
			if (dummies) {
				var player = GameObject.Find("Player");
				return player.transform;
			} else {
				return GameRoot.PlayerMain.transform;
			}
		}
	}
	
	private IEnumerator Run_Coroutine() {
		running = true;
		// Dummies are used only when DEBUG is set and no enemy spawner exists, so DEBUG alone
		// still entangles real enemies when a spawner is present.
		dummies = DEBUG && GameRoot.EnemySpawnerMain == null;
		debugStopMove = false;
		
		rootsSound.Play();
		
		// Finding all enemies in the screen using our linq query, except in debug mode
		var enemiesVisible = new List<Transform>();
		
		if (!dummies) {
			enemiesVisible = GameRoot.EnemySpawnerMain.living.Cast<Enemy>()
								.Where(e => CanEntangleEnemy(e) && !e.isDead)
								.Select(e => e.transform)
								.ToList();
		} else {
			for(int i = 0; i < 5; ++i) {
				Transform t = Instantiate(editorWolfPrefab) as Transform;
				t.parent = transform;
				enemiesVisible.Add(t);
				
				// Dummy x is picked between a third of the way from the player to the screen's
				// right edge and that edge; player x 100 and width 1000 give a range of 397 to
				// 1000.
				Vector3 spawnPosition = player.transform.position;
				float widthExcess = Screen.width - spawnPosition.x;
				spawnPosition.x = Random.Range(spawnPosition.x + widthExcess*0.33f, Screen.width);
				
				float heightExtent = 60;
				// The vertical offset is scaled by 60 and also shifts z by the offset divided by
				// 120, so an offset of 60 moves z by 0.5 and one of -60 by -0.5.
				float heightDisplace = Utilities.randomValueIncludeNegation * heightExtent;
				spawnPosition.y += heightDisplace;
				// Place behind wolf movement path (Wolves on sides have priority)
				spawnPosition.z += heightDisplace / (heightExtent*2);
				
				t.position = spawnPosition;
			}
		}
		
		// Trees
		Vector3 alignPoint = player.position;
		// Trees split the screen from the player's pixel x to the right edge into treeCount plus
		// one gaps, the first tree one gap in: width 1000, player at 200 and three trees give
		// trees at 400, 600 and 800.
		float pxToDisplay = GameRoot.CameraMain == null ? player.position.x : GameRoot.CameraMain.WorldToScreenPoint(alignPoint).x;
		float screenWidthToDisplay = Screen.width - pxToDisplay;
		float displayExtent = screenWidthToDisplay / (treeCount+1);
		float pxCurrent = pxToDisplay + displayExtent;
		
		float nrmDelay = 0f;
		for(int i = 0; i < treeCount; ++i) {
			Transform randomTreePrefab = Utilities.RandomBool() ? treeShort : treeTall;
			Camera uiCamera = GameRoot.CameraMain != null ? GameRoot.CameraMain : Camera.main;
			Vector3 position = uiCamera.ScreenToWorldPoint(new Vector3(pxCurrent, 0));
			
			float randomOffset = Random.Range(0, EnemySpawner.maxOffsetY*2);
			Vector3 alignedPosition = new Vector3(position.x, alignPoint.y + randomOffset, 90);
			var newTree = Instantiate(randomTreePrefab, alignedPosition, Quaternion.identity) as Transform;
			
			exSprite treeSprite = newTree.GetComponentInChildren<exSprite>();
			if (Utilities.RandomBool()) {
				treeSprite.HFlip();
			}
			trees.Add(treeSprite);
			
			StartCoroutine(ManageTree_Coroutine(nrmDelay, newTree));
			
			pxCurrent += displayExtent;
			// Delays step evenly, so three trees over 1.5 seconds start at 0, 0.5 and 1.
			nrmDelay += timeToAllTreesVisible / treeCount;
		}
		
		// Entangling vines
		nrmDelay = 0f;
		// Sorting left to right by truncated x makes the staggered circles appear in that order.
		enemiesVisible.Sort((x, y) => (int)x.transform.position.x - (int)y.transform.position.x);
		
		foreach(var enemyTransform in enemiesVisible) {
			var newEntanglingVines = Instantiate(vinesPrefab) as Transform;
			newEntanglingVines.parent = transform;
			newEntanglingVines.localPosition = Vector3.zero;
			vines.Add(newEntanglingVines);
			
			float enemySpeed = 0;
			if (dummies) {
				enemySpeed = Random.Range(30f, 100f);
				StartCoroutine(MoveEditorWolf(enemyTransform, enemySpeed));
			} else {
				enemySpeed = enemyTransform.GetComponent<Enemy>().speed;
			}
			
			StartCoroutine(ManageVines_Coroutine(newEntanglingVines, enemyTransform, enemySpeed, nrmDelay));
			
			nrmDelay += timeToAllSummonCirclesVisible / enemiesVisible.Count();
		}
		
		// Fireflies
		var fireflies = alignPoint;
		fireflies.z = 0;
		firefliesParticleSystem.transform.position = fireflies;
		firefliesParticleSystem.Clear();
		firefliesParticleSystem.Play();
		// Fireflies drift at fireflySpeed per second until every tree and vines coroutine has
		// removed its entry, which is what ends the effect.
		while(trees.Count > 0 || vines.Count > 0) {
			Utilities.SetX(firefliesParticleSystem.transform, Utilities.GetX(firefliesParticleSystem.transform) + fireflySpeed * Time.deltaTime);
			yield return null;
		}
		
		if (dummies) {
			// Remove wolves
			foreach(var enemyTransform in enemiesVisible) {
				Destroy(enemyTransform.gameObject);
			}
		}
		
		firefliesParticleSystem.Clear();
		running = false;
	}
	
	private IEnumerator ManageVines_Coroutine(Transform rootObject, Transform enemy, float enemySpeed, float delay)
	{
		/// Components
		// Shatter particles
		var shatterParticleSystem = rootObject.GetComponentInChildren<ParticleSystem>();
		var shatterLocalPosition = shatterParticleSystem.transform.localPosition;
		
		// Summon circles
		var summonCircleTransform = rootObject.Find("SummonCircle");
		var summonCircleSprite = summonCircleTransform.GetComponentInChildren<exSprite>();
		
		// Vines
		var vinesTransform = rootObject.Find("Vines");
		var vinesSprite = vinesTransform.GetComponentInChildren<exSprite>();
		vinesSprite.enabled = false;
		
		// Vines overlay
		var vinesOverlayTransform = rootObject.Find("VinesOverlay");
		var vinesOverlaySprite = vinesOverlayTransform.GetComponentInChildren<exSprite>();
		vinesOverlaySprite.enabled = false;
		
		/// Positioning
		// Vine position
		float xPositionEnemy = enemy.position.x + timeToTrapSpring * -enemySpeed;
		rootObject.position = new Vector3(xPositionEnemy, Utilities.GetY(enemy), Utilities.GetZ(enemy));
		
		// Keep shatter particles in local position
		shatterParticleSystem.transform.localPosition = shatterLocalPosition;
		
		var enemyScript = enemy.GetComponent<Enemy>();
		
		// TIMELINE
		summonCircleSprite.enabled = false;
		// Sigil rotation is a seperate process (should slow down with time)
		StartCoroutine(RotateSummonCircle(summonCircleSprite));
		
		if (delay > 0) {
			yield return new WaitForSeconds(delay);
		}
		
		// CIRCLE GROW
		summonCircleSprite.enabled = true;
		stage = EntangleStage.CircleGrow;
		float t = 0;
		Vector2 startScale = summonCircleSprite.scale;
		while(t < timeToSummonCircleFull) {
			float nrmT = t / timeToSummonCircleFull;
			summonCircleSprite.opacity = summonCircleOpacityCurve.Evaluate(nrmT);
			summonCircleSprite.scale = startScale * summonCircleScaleCurve.Evaluate(nrmT);
			
			yield return null;
			t += Time.deltaTime;
		}
		// Adding the stagger delay makes t the time since this coroutine started, so the trap
		// springs timeToTrapSpring after launch whatever the delay; with delay 0.5, circle time 1
		// and spring time 2, t is 1.5 here and waits 0.5 more.
		t += delay; // Delayed trapping animation add together with the original time worth of the curves
		while(t < timeToTrapSpring) { // Wait before making the trap spring 
			yield return null;
			t += Time.deltaTime;
		}
		
		// TRAP
		vinesSprite.enabled = true;
		vinesSprite.spanim.PlayDefault();
		GameRoot.CameraShake.Begin();
		
		// In dummy mode this one flag halts every dummy wolf, and the first vines set to break
		// releases them all.
		if (dummies) {
			debugStopMove = true;
		} else {
			enemyScript.entangled = true;
		}
		
		stage = EntangleStage.Entrap;
		// t restarts at the spring and is not reset before the entangled wait, so
		// timeSpentEntangled counts from the spring and includes the circle fade-out.
		t = 0;
		while(t < timeToSummonCircleFadeOut) {
			float nrmT = t / timeToSummonCircleFadeOut;
			summonCircleSprite.opacity = summonCircleOpacityCurve.Evaluate(1f - nrmT);
			yield return null;
			t += Time.deltaTime;
		}
		
		// ENTANGLEMENT & BREAKING
		while(t < timeSpentEntangled && (enemyScript != null && !enemyScript.isDead || dummies)) {
			yield return null;
			t += Time.deltaTime;
		}
		
		// BREAKING
		vinesOverlaySprite.enabled = true;
		vinesOverlaySprite.opacity = 0f;
		stage = EntangleStage.Breaking;
		
		// Start breaking by animating the outer vines, keep this if the player died in the meantime (for polish)
		t = 0;
		// The overlay fade runs only while a living Enemy component is present, so for a dead
		// enemy the vines shatter right away.
		while(t < timeToBreakVines && enemyScript != null && !enemyScript.isDead) {
			float nrmT = t / timeToBreakVines;
			vinesOverlaySprite.opacity = vinesOverlayOpacityCurve.Evaluate(nrmT);
			yield return null;
			t += Time.deltaTime;
		}
		shatterParticleSystem.Play(); // Shatter time!
		if (dummies) {
			debugStopMove = false;
		} else if (enemy != null) { // Free from entanglement
			enemyScript.entangled = false;
		}
		
		vinesSprite.enabled = false;
		vinesOverlaySprite.enabled = false;
		
		// Clean-up and Destroy when all particles of the shatter are gone
		yield return null; 	// For some reason the particle system needs one frame after calling stop() (otherwise it already
							// registers having zero particles).
		shatterParticleSystem.Stop();
		while(shatterParticleSystem.particleCount > 0) {
			yield return null;
		}
		
		// Removing the entry only after the last shatter particle is gone keeps the master loop,
		// and so the fireflies and running flag, alive until then.
		vines.Remove(rootObject);
		Destroy(rootObject.gameObject);
	}
	
	/// <summary>
	/// Spins the circle until its sprite is destroyed along with the vines root. The per-frame turn
	/// is the rotation curve at elapsed time over timeToSummonCircleFull times
	/// summonCircleRotationRate, not scaled by frame time, so a curve value of 0.5 with rate 4
	/// turns 2 degrees each frame.
	/// </summary>
	private IEnumerator RotateSummonCircle(exSprite summonCircleSprite)
	{
		float t = 0f;
		
		while(summonCircleSprite != null) {
			float nrmT = t / timeToSummonCircleFull;
			
			Vector3 newRotation = summonCircleSprite.transform.localRotation.eulerAngles;
			newRotation.z = newRotation.z + summonCircleRotationCurve.Evaluate(nrmT) * summonCircleRotationRate;
			summonCircleSprite.transform.rotation = Quaternion.Euler(newRotation);
			
			summonCircleSprite.ForceUpdateMesh(summonCircleSprite.meshFilter.mesh);
			
			yield return null;
			t += Time.deltaTime;
		}
	}
	
	private IEnumerator ManageTree_Coroutine(float delay, Transform rootObject)
	{
		// Tree
		var treeSprite = rootObject.GetComponentInChildren<exSprite>();
		treeSprite.enabled = false;
		
		if (delay > 0) {
			yield return new WaitForSeconds(delay);
		}
		
		GameRoot.CameraShake.Begin();
		
		treeSprite.enabled = true;
		
		float t = 0;
		// The grow phase lasts the longer of the two durations so both curves play out; opacity is
		// then set to the enter curve's end value.
		float totalTime = Mathf.Max(timeToTreeFullOpacity, timeToTreeFullScale);
		while(t < totalTime) {
			float nrmScaleT = t / timeToTreeFullScale;
			float nrmOpacityT = t / timeToTreeFullOpacity;
			Utilities.SetLocalScaleY(treeSprite.transform, treeScaleCurve.Evaluate(nrmScaleT));
			treeSprite.opacity = treeEnterOpacityCurve.Evaluate(nrmOpacityT);
			yield return null;
			t += Time.deltaTime;
		}
		treeSprite.opacity = treeEnterOpacityCurve.Evaluate(1f);

		// Wait until all trees are in full opacity, then reset timer
		bool allTreesInFullOpacity = false;
		// Each tree waits here until every tree in the shared list has opacity 1, so all trees
		// begin the full-opacity hold and the fade-out together.
		while(!allTreesInFullOpacity) {
			allTreesInFullOpacity = true;
			foreach(var tree in trees) {
				if (tree.opacity < 1f) {
					allTreesInFullOpacity = false;
					break;
				}
			}
			if (!allTreesInFullOpacity) {
				yield return null;
			}
		}
		t = 0;
		while(t < timeTreeFullOpacity) {
			yield return null;
			t += Time.deltaTime;
		}

		t = 0;
		totalTime = timeToFadeOutTrees;
		while(t < totalTime) {
			float nrmT = t / timeToFadeOutTrees;
			treeSprite.opacity = treeExitOpacityCurve.Evaluate(nrmT);
			yield return null;
			t += Time.deltaTime;
		}
		trees.Remove(treeSprite);
		Destroy(rootObject.gameObject);
	}
	
	public bool IsRunning() {
		return running;
	}
	
	public static bool CanEntangleEnemy(Enemy e) {
		return e != null && !e.IsOffscreen() && !e.IsJumper;
	}
	
	/// <summary>
	/// Moves a dummy wolf left at speed units per second until it is destroyed, pausing while
	/// debugStopMove is set.
	/// </summary>
	private IEnumerator MoveEditorWolf(Transform t, float speed) { // *Bad Pun*
		while(t != null) {
			while(debugStopMove) {
				yield return null;
			}
			
			if (t != null) {
				Utilities.SetX(t, Utilities.GetX(t) - speed * Time.deltaTime);
				yield return null;
			}
		}
	}
	
	private bool debugStopMove;
	
	public bool DEBUG;
	
	private enum EntangleStage {
		None,
		CircleGrow,
		Entrap,
		Breaking
	}
}
