/*
 * Adds debug-build-only touch gestures and on-screen readouts for tuning enemy difficulty. Update
 * clears PlayerPrefs while three touches are down, resets achievements while five are down, and
 * uses a four-finger tap to toggle either the text labels or a round slider, depending on screen
 * side. While shown, the labels are refreshed each frame from the main enemy spawner. OnGUI draws
 * the slider and pushes its rounded value into the spawner's debugStartRoundNumber.
 */
using UnityEngine;
using NGUI = NGUITools ;

public class DifficultyInfoDebug : MonoBehaviour
{
	public UILabel encounterLabel;
	public UILabel speedLabel;
	public UILabel spawnLabel;
	public EnemySpawner spawner;

	/// <summary>
	/// Backing field for showInfo; the property setter keeps the three labels' enabled state in
	/// step with it.
	/// </summary>
	private bool	mShowInfo;
	private bool    showSlider;
	private bool	canTriggerDebug;
	/// <summary>
	/// Raw slider value, kept as a float between 0 and 20 and rounded only when shown or sent to
	/// the spawner.
	/// </summary>
	private float	newEncounterStart;

	bool showInfo
	{
		get { return mShowInfo; }
		set
		{
			if (encounterLabel != null && encounterLabel.enabled != value) encounterLabel.enabled = value;
			if (speedLabel != null && speedLabel.enabled != value) speedLabel.enabled = value;
			if (spawnLabel != null && spawnLabel.enabled != value) spawnLabel.enabled = value;
			mShowInfo = value;
		}
	}

	void	Awake()
	{
		// Removes the component outside debug builds, so none of the gestures below can run there.
		if (Debug.isDebugBuild == false) Destroy(this);
	}

	void Start ()
	{
		spawner = GameRoot.EnemySpawnerMain;
		showInfo = showSlider = false;
		newEncounterStart = 0;
	}

	void	Update ()
	{
		if (Input.touchCount == 5) UnitySocial.ResetAchievements();

		if (Input.touchCount == 3)
		{
			PlayerPrefs.DeleteAll();
			PlayerPrefs.Save();
		}

		//We masure canTriggerDebug to prevent multiple calls (1 call inadevent)

		if (canTriggerDebug == false && Input.touchCount < 4)
			canTriggerDebug = true;

		//4 finger touch trigers debug menu on/off
		//when all 4 touches are on the left half of the screen we toggle the slider
		//when all 4 touches are on the right half of the screen we toggle text fields


		if (Input.touchCount == 4 && canTriggerDebug == true)
		{
			// Both flags start true and are ANDed per touch. For example, on an 800-pixel-wide
			// screen, touches at x=100 and x=300 fall below 400, so only allOnLeft stays true.
			// Touches on both sides toggle nothing.
			bool allOnLeft = true;
			bool allOnRight = true;

			foreach(Touch t in Input.touches)
			{
				allOnLeft &= t.position.x < Screen.width * 0.5f;
				allOnRight &= t.position.x >= Screen.width * 0.5f;
			}
			if (allOnRight) showInfo = !showInfo;
			if (allOnLeft) showSlider = !showSlider;

			// Holding four fingers toggles once; the latch rearms only after fewer than four
			// touches are down.
			canTriggerDebug = false;
		}

		// Labels are left as they are while hidden or when no spawner exists.
		if (spawner == null || showInfo == false) return;

		if (spawner.currentEncounter != null)
		{
			encounterLabel.text = spawner.currentEncounter.name + " : " +
					"Loop round number = " + spawner.LoopingRoundNumber+ " : " +
					"Norm t = " + spawner.GetPlayTimeNormT();
		}

		if (spawner.currentEncounter != null && spawner.currentWave != null)
		{
			// Modified speed multiplies the base by the factor, e.g. 2 × 1.5 = 3, while spawn
			// frequency is divided, e.g. 4 / 2 = 2.
			speedLabel.text = "Playtime spd factor = " + spawner.GetPlayTimeSpeedFactor() + " : " +
					"Base spd = " + spawner.currentWave.baseSpeed + " : " +
					"Modified spd = " + (spawner.currentWave.baseSpeed * spawner.GetPlayTimeSpeedFactor());
			
			spawnLabel.text = "Playtime spawn factor = " + spawner.GetPlayTimeSpawnFactor() + " : " +
					"Base spwn = " + spawner.currentWave.randomizedData.spawnFrequency + " : " +
					"Modified spwn = " + (spawner.currentWave.randomizedData.spawnFrequency / spawner.GetPlayTimeSpawnFactor());
		}
	}


	void	OnGUI()
	{
		if (showSlider == true)
		{
			Rect pos = new Rect(20, Screen.height-50, Screen.width/2, 40);
			Rect posLabel = pos;
			posLabel.y -= 30;
			GUI.Label(posLabel, Mathf.RoundToInt(newEncounterStart).ToString());
			newEncounterStart = GUI.HorizontalSlider(new Rect(20, Screen.height-50, Screen.width/2, 40), newEncounterStart, 0, 20);
			int newValue = Mathf.RoundToInt(newEncounterStart);
			// The spawner's field is written only when the rounded value changes.
			if (GameRoot.EnemySpawnerMain != null && newValue != GameRoot.EnemySpawnerMain.debugStartRoundNumber)
				GameRoot.EnemySpawnerMain.debugStartRoundNumber = newValue;
		}
	}
}
