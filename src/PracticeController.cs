/*
 * Runs the practice screen. On the first Start it builds a grid of color swatches from the color
 * map. Every Start then marks each swatch locked or unlocked and starts a loop that keeps spawning
 * dummy wolves. The loop sends one dummy per round plus extras as the streak grows, and a round
 * ends when the main spawner has no active enemies. Clicking an unlocked swatch sets the dummy's
 * color, moves the selection sprite, updates the color-sum target and resets the streak. Disabling
 * kills every dummy and turns the HUD score widgets back on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("GameUI/PracticeController")]
public class PracticeController: MonoBehaviour 
{
	public GameObject colorSwatchTemplate;
	public UISprite selectionSprite;

	public AnimationCurve scaleCurve;
	public float scaleTime;
	public float scaleFactor;

	public Dummy dummy { get; private set; }

	public ColorSumController colorSumController;
	public UILabel explanationLabel;
	public HowToPlayController howToPlayController;

	private int streak = 0;

	private List<Dummy> extraDummies = new List<Dummy>();
	private List<ColorMap.ColorPair> unlockedColorPairs = new List<ColorMap.ColorPair>();
	private List<GameObject> swatches = new List<GameObject>();
	
	/// <summary>
	/// Names missing from this list get index -1 in the sort and come first.
	/// </summary>
	private List<string> desiredOrder = new List<string>
	{
		"Pastel Purple",
		"Pastel Blue",
		"Orange",
		"White",
		"Cyan",
		"Yellow",
		"Magenta",
		"Blue",
		"Green",
		"Red",
		"Salmon",
		"Light Blue",
		"Light Pink",
		"Gray",
		"Dark Cyan",
		"Dark Yellow",
		"Dark Magenta",
		"Dark Blue",
		"Dark Green",
		"Dark Red"
	};

	/// <summary>
	/// These colors are never locked, whether learned or not.
	/// </summary>
	private List<string> autoUnlockedColors = new List<string>
	{
		"Red",
		"Green",
		"Blue",
		"Magenta",
		"Yellow",
		"Cyan",
		"Dark Red",
		"Dark Green",
		"Dark Blue"
	};

	private UIGrid grid;
	private EnemySpawner spawner;
	private Color dummyColor;
	private bool isTogglingGridVisibility = false;
	/// <summary>
	/// Guards the one-time swatch building, so a later Start only reruns Init.
	/// </summary>
	private bool initialized = false;

	void Awake()
	{
		initialized = false;
		if(GameStateManager.GetFocusedGameStateType() != eGameStateType.Practice)
		{
			// Deactivated outside practice, so Start and the spawn loop don't run there.
			gameObject.SetActive(false);
		}
	}

	public void Start()
	{
		if(!initialized)
		{
		int i = 0;
		// The pairs are copied so sorting doesn't reorder the color map itself.
		List<ColorMap.ColorPair> sortedPairs = new List<ColorMap.ColorPair>(GameRoot.ColorMapping.colorPairs.ToArray());
		sortedPairs.Sort((x, y) => {
			// Pairs sort by their position in desiredOrder, so Orange (2) comes before Red (9).
			return desiredOrder.IndexOf(x.name).CompareTo(desiredOrder.IndexOf(y.name));
		});

		foreach(ColorMap.ColorPair cp in sortedPairs)
		{
			// Black-input pairs get no swatch, and i counts only swatches made, so names run
			// ColorSwatch_00, ColorSwatch_01 and on without gaps.
			if(cp.input == Color.black)
			{
				continue;
			}

			GameObject swatchObject = Utilities.InstantiateGameObject(colorSwatchTemplate, colorSwatchTemplate.transform.parent);
			swatchObject.name = "ColorSwatch_" + i.ToString("00");
			swatches.Add(swatchObject);
			UISprite swatchSprite = swatchObject.transform.Find("Swatch").GetComponentInChildren<UISprite>();
			swatchSprite.color = cp.RenderColor;

			UIButtonMessage[] buttonMessages = swatchObject.GetComponentsInChildren<UIButtonMessage>();
			foreach(UIButtonMessage bm in buttonMessages)
			{
				// Every button on a swatch sends OnClickSwatch to this controller with the clicked
				// object.
				bm.target = gameObject;
				bm.functionName = "OnClickSwatch";
			}
			i++;
		}

		UISprite colorSwatchSprite = colorSwatchTemplate.GetComponentInChildren<UISprite>();
		grid = GetComponentInChildren<UIGrid>();
		grid.sorted = true;
		// Cells are 10% larger than the template sprite's scale, e.g. 60 becomes 66.
		grid.cellWidth = colorSwatchSprite.transform.localScale.x * 1.1f;
		grid.cellHeight = colorSwatchSprite.transform.localScale.y * 1.1f;

		// Destroy only takes effect later in the frame, so the template is unparented first to
		// keep it out of the Reposition below.
		colorSwatchTemplate.transform.parent = null;
		Destroy(colorSwatchTemplate.gameObject);

		grid.Reposition();

		spawner = GameObject.FindObjectOfType(typeof(EnemySpawner)) as EnemySpawner;
		Achievements.MarkComplete("LoadedPractice");
			initialized = true;
		}
		Init();
	}

	private void Init()
	{
		unlockedColorPairs.Clear();
		foreach(GameObject go in swatches)
		{ 
			Transform lockTransform = go.transform.Find("Locked");
			Transform swatchTransform = go.transform.Find("Swatch");
			// Each swatch's pair is found again from its render color; a swatch with no match
			// keeps its current look.
			ColorMap.ColorPair pair = GameRoot.ColorMapping.FindColorPairByRenderColor(swatchTransform.GetComponent<UISprite>().color);
			if(pair != null)
			{
				// A swatch is locked unless its color is auto-unlocked or learned; only unlocked
				// pairs feed the random extra colors.
				bool isLocked = !autoUnlockedColors.Contains(pair.name) && !GameRoot.HasLearnedColor(pair.name);
				lockTransform.gameObject.SetActive(isLocked);
				swatchTransform.gameObject.SetActive(!isLocked);

				if(!isLocked)
				{
					unlockedColorPairs.Add(pair);
				}
			}
		}

		ToggleScore(false);

		// Stopping by name first keeps a single spawn loop when Init runs again.
		StopCoroutine("SpawnPracticeDummy");
		StartCoroutine("SpawnPracticeDummy");
		// The starting color comes from GameRoot.killerColor and is applied one frame later.
		StartCoroutine(SetSelectedColorNextFrame(GameRoot.killerColor));
	}

	void OnDisable()
	{
		StopCoroutine("SpawnPracticeDummy");
		// Init hid the score widgets, so they are shown again on leaving.
		ToggleScore(true);

		if(dummy != null)
		{
			dummy.Kill();
		}

		foreach(Dummy d in extraDummies)
		{
			if(d != null)
			{
				d.Kill();
			}
		}

		extraDummies.Clear();

		streak = 0;
		dummy = null;
	}

	private void ToggleScore(bool state)
	{
		// The HUD root is taken as the parent of the first MultiplierJuicer, inactive ones
		// included, so at least one must exist.
		Transform hud = GameRoot.HUD.GetComponentsInChildren<MultiplierJuicer>(true)[0].transform.parent;
		foreach(var widget in hud.GetComponentsInChildren<UIWidget>(true))
		{
			widget.enabled = state;
		}
	}

	private void ToggleGrid()
	{
		// While a toggle is in progress, further calls do nothing until the next frame.
		if(!isTogglingGridVisibility)
		{
			StartCoroutine("ToggleGrid_Coroutine");
		}
	}

	private IEnumerator ToggleGrid_Coroutine()
	{
		isTogglingGridVisibility = true;
        grid.gameObject.SetActive(!grid.gameObject.activeSelf);
		yield return null;
		isTogglingGridVisibility = false;
	}
	
	private IEnumerator SpawnPracticeDummy()
	{
		// only run while in practice mode; the coroutine is stopped when this controller is disabled
		if(GameStateManager.GetFocusedGameStateType() != eGameStateType.Practice)
		{
			yield break;
		}

		while(true)
		{
			// just wait until we do have an enemy spawner
			while(spawner == null)
			{
				yield return null;
			}

			// if our dummy is destroyed, that means it hit the player
			if(dummy == null)
			{
				// increase health to make it look like it comes in slower
				dummy = spawner.SpawnDummyWolf(0.5f, dummyColor);

				// Streak 0 sends just the main dummy, 1 adds one extra, 2 or more adds two.
				if(streak == 1)
				{
					extraDummies.Add(spawner.SpawnDummyWolf(1f, GetRandomDummyColor()));
				}
				else if(streak > 1)
				{
					extraDummies.Add(spawner.SpawnDummyWolf(1f, GetRandomDummyColor()));
					extraDummies.Add(spawner.SpawnDummyWolf(0f, GetRandomDummyColor()));
				}
			}

			// wait until the wolf is dead before repopulating
			while(GameRoot.EnemySpawnerMain.ActiveEnemyCount > 0)
			{
				yield return null;
			}

			// Once no enemies remain the extras are dropped from the list, and the streak grows by
			// one per round.
			extraDummies.Clear();
			streak++;
			yield return null;
		}
	}

	private Color GetRandomDummyColor()
	{
		if(unlockedColorPairs.Count > 0)
		{
			// Random.Range with ints excludes the upper bound, so any unlocked pair can be picked;
			// black is returned when none is unlocked.
			return unlockedColorPairs[Random.Range(0, unlockedColorPairs.Count)].input;
		}
		else
		{
			return Color.black;
		}
	}

	private void OnClickSwatch(GameObject go)
	{
		// Clicks from objects that Start didn't build are ignored.
		if(!swatches.Contains(go))
		{
			return;
		}

		UISprite sprite = go.transform.FindChild("Swatch").GetComponent<UISprite>();

		ColorMap.ColorPair cp = GameRoot.ColorMapping.FindColorPairByRenderColor(sprite.color);

		// Clicking the color already on the dummy does nothing.
		if(cp != null && dummyColor != cp.input)
		{
			bool isLocked = !autoUnlockedColors.Contains(cp.name) && !GameRoot.HasLearnedColor(cp.name);
			if(isLocked)
			{
				// show locked state in the explanation label
				explanationLabel.text = "NOT YET UNLOCKED!";
				explanationLabel.color = Color.gray;
			}
			else
			{
				if(dummy != null)
				{
					// The scale is reset to 1 before the pop animation starts.
					dummy.transform.localScale = Vector3.one;
					StartCoroutine(PopSign_Coroutine());
				}
				else
				{
					// else we spawn a wolf
					dummy = spawner.SpawnDummyWolf(0.5f, dummyColor);
				}

				// A dummy spawned just above still has the old color; SetSelectedColor then sets
				// its TrueColor to the new one.
				SetSelectedColor(cp, go);

				foreach(Dummy d in extraDummies)
				{
					if(d != null)
					{
						d.Kill();
					}
				}

				// Extras are killed and the streak reset, so the next round starts with a single
				// dummy.
				extraDummies.Clear();
				streak = 0;
				explanationLabel.text = cp.name.ToUpper();
				explanationLabel.color = howToPlayController.GetTextColorForColorPairByName(cp.name, cp.RenderColor);
			}
		}
	}

	private void SetSelectedColor(Color c)
	{
		// The color is tried first as an input color, then as a render color; if neither matches,
		// the selection stays as it was.
		ColorMap.ColorPair cp = GameRoot.ColorMapping.FindColorPairByInputColor(c);

		if(cp == null)
		{
			cp = GameRoot.ColorMapping.FindColorPairByRenderColor(c);

			if(cp == null)
			{
				return;
			}
		}

		SetSelectedColor(cp);
	}

	private void SetSelectedColor(ColorMap.ColorPair cp, GameObject swatchGO = null)
	{
		dummyColor = cp.input;
		if(dummy != null)
		{
			dummy.TrueColor = dummyColor;
		}

		colorSumController.SetTargetColor(cp);

		// With no swatch given, the first swatch whose sprite color equals the pair's render color
		// is used; if none matches, the selection sprite stays put.
		if(swatchGO == null)
		{
			foreach(GameObject go in swatches)
			{
				UISprite sprite = go.transform.FindChild("Swatch").GetComponent<UISprite>();

				if(sprite != null && sprite.color == cp.RenderColor)
				{
					swatchGO = go;
					break;
				}
			}
		}

		if(swatchGO != null)
		{
			selectionSprite.transform.position = swatchGO.transform.position;
		}
	}
	
	private IEnumerator SetSelectedColorNextFrame(Color c)
	{
		yield return null;
		SetSelectedColor(c);
	}
	
    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape leaves practice the same way as the back button.
            OnClickBack(null);
        }
    }

	public void OnClickBack(GameObject go)
	{
		StartCoroutine(WaitForTweenAndExit_Coroutine());
	}
	
	private IEnumerator WaitForTweenAndExit_Coroutine()
	{
		GameRoot.HUD.StartToHideButtons();
		yield return Utilities.WaitForTweensToComplete(GameRoot.HUD.gameObject);
		// After the HUD buttons are hidden, the main menu is pushed and this screen turns itself
		// off, which runs OnDisable and clears the dummies.
		GameStateManager.PopAndPushGameState(eGameStateType.MainMenu);
		gameObject.SetActive(false);
	}
	
	private IEnumerator PopSign_Coroutine()
	{
		// Starting at minus one frame's time makes the first step evaluate the curve at 0; t is
		// clamped, so the last step evaluates it at exactly 1 and the loop ends.
		float t = -Time.deltaTime;
		while(t < scaleTime)
		{
			t += Time.deltaTime;
			t = Mathf.Clamp(t, 0f, scaleTime);

			float val = scaleCurve.Evaluate(t / scaleTime) * scaleFactor;

			if(dummy != null)
			{
				dummy.transform.localScale = Vector3.one * val;
			}
			else
			{
				// The pop stops if the dummy is gone.
				yield break;
			}

			yield return null;
		}
	}
}
