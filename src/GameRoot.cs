/*
 * Scene root that finds the scene's cameras, UI root, HUD, player, enemy spawner and music in
 * Awake and republishes them through static properties, so other code reaches them through
 * GameRoot alone. It also records learned colors in PlayerPrefs, posts encrypted high scores to an
 * online leaderboard from a coroutine, and reports which game mode is running by asking
 * GameStateManager. Because of ExecuteInEditMode, Awake also runs in the editor, so play-only work
 * is guarded by Application.isPlaying. Each Awake overwrites the statics, so the last GameRoot to
 * wake supplies them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Text; 
using System.IO;
using Elsalia.Social;

[ExecuteInEditMode]
public class GameRoot : MonoBehaviour {

    // scoreoid
    public static string cScoreoidApiKey = "YOUR_SCOREOID_API_KEY";
    public static string cScoreoidGameKey = "YOUR_SCOREOID_GAME_ID";
    /// <summary>
    /// Encrypt and Decrypt use these bytes as both key and IV; DES takes an 8-byte key, so this
    /// must be 8 ASCII characters.
    /// </summary>
    public static byte[] cScoreoidEncryptionKey = Encoding.ASCII.GetBytes("YOUR_KEY");

    public static float DefaultFXVolume = 1.0f;
    /// <summary>
    /// Target volume that MusicManager fades newly played music up to.
    /// </summary>
    public static float DefaultMusicVolume = 0.15f;

    public static readonly string cHasCompletedTutorial = "HasDoneTutorial";
    public static readonly string cStartedGame = "HasStartedGame";
    public static Color killerColor = Color.red;

    public static List<string> colorDiscoveryTutorial = new List<string>() {
        "Red",
        "Green",
        "Blue",
        "Dark Red",
        "Dark Green",
        "Dark Blue",
        "Yellow",
        "Cyan",
        "Magenta",
        "Dark Yellow",
        "Dark Cyan",
        "Dark Magenta",
        "Black",
        "Gray",
        "White",
        "Orange",
        "Pastel Blue",
        "Pastel Purple",
        "Light Blue",
        "Light Pink",
        "Salmon",
    };

    //_____________________________
    // Game Settings

    #region Static Properties
    
    public static Camera CameraMain { get { return cameraMain; } }
    public static CameraShake CameraShake { get { return cameraShake; } }
    public static UICamera UICameraMain { get { return uiCameraMain; } }
    public static UIRoot UIRootMain { get { return uiRootMain; } }
    public static BackgroundManager BackgroundManager { get { return backgroundManager; } }
    public static CreatureManager CreatureManager { get { return creatureManager; } }
    public static GameObject DynamicUI { get { return staticDynamicUI; } }

    /// <summary>
    /// DefaultValue assigns nothing; the auto-property starts false anyway and is true only while
    /// SaveHighScore_Coroutine runs.
    /// </summary>
    [DefaultValue(false)]
    public static bool isSavingHighScore { get; private set; }

    public static HUDController HUD { get { return hudController; } }
    public static PauseController PausePanel {
        get {
            // attempt to get it if we dont have it
            if(pauseController == null) {
                // Searches inactive children too and caches the first match. If none exists, the
                // field stays null and the search repeats on the next read. This needs UIRootMain
                // to have been found.
                PauseController[] panels = uiRootMain.GetComponentsInChildren<PauseController>(true);
                if(panels.Length > 0) {
                    pauseController = panels[0];
                }
            }

            return pauseController;
        }
    }
    /// <summary>
    /// Reads ColorMap.Instance, the most recently constructed ColorMap, not the colorMapping field
    /// below.
    /// </summary>
    public static ColorMap ColorMapping { get { return ColorMap.Instance; } }
    public static Player PlayerMain { get { return playerMain; } }
    public static EnemySpawner EnemySpawnerMain { get { return enemySpawnerMain; } }
    public static MusicManager Music { get { return musicManager; } }

    /// <summary>
    /// Reset to Challenge in every Awake; its value decides the difficulty number sent with high
    /// scores.
    /// </summary>
    public static eGameStateType LastGameTypePlayed { get; set; }
    #endregion //Static Properties

    #region Member Variables

    private static Camera cameraMain;
    private static CameraShake cameraShake;
    private static UICamera uiCameraMain;
    private static UIRoot uiRootMain;
    private static BackgroundManager backgroundManager;
    private static CreatureManager creatureManager;

    // dynamic ui
    public GameObject dynamicUI;
    private static GameObject staticDynamicUI;
    private static HUDController hudController;
    private static PauseController pauseController;

    public ColorMap colorMapping;
    private static Player playerMain;
    private static EnemySpawner enemySpawnerMain;
    private static MusicManager musicManager;

    #endregion //Member Variables

    #region Singleton

    protected static GameRoot instance = null;
    public static GameRoot Instance {
        get {
            return instance;
        }
    }

    #endregion //Singleton

    #region MonoBehaviour

	void Awake() {
		// -1 asks for the platform's default frame rate.
		Application.targetFrameRate = -1; //this doesn't seem to take?
        // Seeds Unity's random generator with the seconds field of the current time, a value from
        // 0 to 59.
        UnityEngine.Random.seed = System.DateTime.Now.Second;

        instance = this;
        
		GameObject mainCameraObject = GameObject.FindGameObjectWithTag("MainCamera");
		// Without a MainCamera-tagged object, cameraMain keeps whatever it held before.
		if(mainCameraObject != null)
			cameraMain = mainCameraObject.camera;

        cameraShake = FindObjectOfType(typeof(CameraShake)) as CameraShake;

        uiCameraMain = FindObjectOfType(typeof(UICamera)) as UICamera;

        uiRootMain = FindObjectOfType(typeof(UIRoot)) as UIRoot;

        if(Application.isPlaying) {
			// The static survives scene loads, so the search runs only when no live HUD is held.
			// It includes inactive children and needs a UIRoot in the scene.
			if(hudController == null) {
				HUDController[] hudControllers = uiRootMain.GetComponentsInChildren<HUDController>(true);
				if(hudControllers != null && hudControllers.Length > 0) {
					hudController = hudControllers[0];
				}
			}

			if(hudController == null) {
				Debug.Log("HUDController component was not found in this scene.");
			}
		}

        playerMain = FindObjectOfType(typeof(Player)) as Player;

        enemySpawnerMain = FindObjectOfType(typeof(EnemySpawner)) as EnemySpawner;

        staticDynamicUI = dynamicUI;

        musicManager = FindObjectOfType(typeof(MusicManager)) as MusicManager;
        if(musicManager == null) {
            Debug.LogError("MusicManager object was not found in this scene.");
        }

        // BackgroundManager and CreatureManager must sit on the same GameObject as GameRoot,
        // unlike the other objects, which are found anywhere in the scene.
        backgroundManager = GetComponent<BackgroundManager>();
        if(backgroundManager == null) {
            Debug.LogError("BackgroundManager object not found in the scene.");
        }

        creatureManager = GetComponent<CreatureManager>();
        if(creatureManager == null) {
            Debug.LogError("CreatureManager object not found in the scene");
        }

        LastGameTypePlayed = eGameStateType.Challenge;

        if(Application.isPlaying) {
			// Community data is loaded here and written back in OnApplicationQuit.
			Community.Load();

            StartCoroutine(AttemptFacebookInit_Coroutine());
		}

        // A Muted pref of 1 silences all audio; a missing pref reads as 0, which leaves the volume
        // at 1.
        AudioListener.volume = (PlayerPrefs.GetInt("Muted") == 1) ? 0.0f : 1.0f;

        Transform debugPanel = Utilities.FindInChildren(UIRootMain.transform, "PanelDebug");
        if(debugPanel != null) {
            // The debug panel is shown only in debug builds and hidden otherwise.
            NGUITools.SetActive(debugPanel.gameObject, Debug.isDebugBuild);
        }
    }
    
    void Start() {
        UnitySocial.InitializeUnitySocial();
    }

    #region Real Delta Time

    private static float lastRealTime;
    /// <summary>
    /// Real time since GameRoot's last LateUpdate, unaffected by Time.timeScale. Read during
    /// Update, it is the real time since the previous frame's LateUpdate, even while the game is
    /// paused at scale 0. Read after this LateUpdate, it is near zero.
    /// </summary>
    public static float RealDeltaTime {
        get { return Time.realtimeSinceStartup - lastRealTime; }
    }

    void LateUpdate() {
        lastRealTime = Time.realtimeSinceStartup;
    }

    #endregion //Real Delta Time

    void OnApplicationQuit() {
		Community.Write();
	}

    #endregion //MonoBehaviour

    #region Static Member Functions

    #region Color Documentation

    /// <summary>
    /// Sets a HasSeenColor+name flag for each index inside colorPairs and ignores the others. It
    /// saves PlayerPrefs once after the loop, then re-evaluates achievements. Pairs that share a
    /// name share one flag.
    /// </summary>
    public static void RecordLearnedColors(List<int> learnedColorIndices) {
        if(learnedColorIndices == null)
            return;

        foreach(int idx in learnedColorIndices) {
            if(idx >= 0 && idx < ColorMapping.colorPairs.Count) {
                string colorName = ColorMapping.colorPairs[idx].name;
                PlayerPrefs.SetInt("HasSeenColor" + colorName, 1);
            }
        }

        PlayerPrefs.Save();

        Achievements.Evaluate();
    }

	public static bool HasLearnedColor(string name) {
        // Flags are stored as 1; a missing key reads 0, so unseen colors report false.
        return PlayerPrefs.GetInt("HasSeenColor" + name, 0) == 1; //default 0
	}

    public static bool HasLearnedAllColors() {
        // An empty color list counts as all learned.
        foreach(ColorMap.ColorPair cp in ColorMapping.colorPairs) {
            if(!HasLearnedColor(cp.name))
                return false;
        }

        return true;
    }

    public static void SaveHighScore(string name) {
        // Needs a GameRoot to have run Awake, since the coroutine is hosted on instance.
        instance.StartCoroutine(SaveHighScore_Coroutine(name));
    }

    static IEnumerator SaveHighScore_Coroutine(string name) {
        isSavingHighScore = true;

        // A score of 0 or less posts nothing and clears isSavingHighScore straight away.
        // Otherwise, when logged in, a Facebook-tagged score is posted first, then the global
        // score, and each post is waited on in turn.
        if(PlayerMain.Score > 0) {
            // A null or empty name is sent as is; other names are URL-escaped.
            string escapedName = string.IsNullOrEmpty(name) ? name : WWW.EscapeURL(name);

            WWWForm globalForm = new WWWForm();
            // The whole query string is encrypted and sent as field s, and game_id is also sent in
            // plain text. Difficulty comes from LastGameTypePlayed, not the mode currently active.
            string globalPost = "api_key=" + cScoreoidApiKey +
                    "&game_id=" + cScoreoidGameKey +
                    "&response=json" + "&username=" + escapedName +
                    "&score=" + PlayerMain.Score + "&platform=global" +
                    "&leaderboard=" + escapedName +
                    "&difficulty=" + GetDifficultyIntForCurrentGameType();
            globalForm.AddField("game_id", cScoreoidGameKey);

            if(UnitySocial.FB_IsLoggedIn()) {
                // When logged in, the global post also carries the Facebook id, prefixed FB, in
                // its email field.
                globalPost += "&email=FB" + UnitySocial.FB_GetUserFBID().ToString();

                WWWForm facebookForm = new WWWForm();
                string facebookPost = "api_key=" + cScoreoidApiKey +
                        "&game_id=" + cScoreoidGameKey +
                        "&response=json" + "&username=FB" + UnitySocial.FB_GetUserFBID().ToString() +
                        "&score=" + PlayerMain.Score + "&platform=facebook" +
                        "&leaderboard=" + escapedName +
                        "&difficulty=" + GetDifficultyIntForCurrentGameType();
                facebookForm.AddField("game_id", cScoreoidGameKey);
                facebookForm.AddField("s", Encrypt(facebookPost));

                yield return Utilities.WaitForWWW(new WWW("https://www.scoreoid.com/api/createScore", facebookForm), string.Empty);
            }

            globalForm.AddField("s", Encrypt(globalPost));

            yield return Utilities.WaitForWWW(new WWW("https://www.scoreoid.com/api/createScore", globalForm), string.Empty);
        }

        isSavingHighScore = false;
    }

    static IEnumerator AttemptFacebookInit_Coroutine() {
        // Polls every frame until there is a connection and the focused state is neither Title nor
        // None. It then initializes Facebook and keeps polling until a non-empty friends string
        // arrives.
        while(!Utilities.IsInternetConnected() ||
            GameStateManager.GetFocusedGameStateType() == eGameStateType.Title ||
            GameStateManager.GetFocusedGameStateType() == eGameStateType.None) {
            yield return null;
        }

        UnitySocial.FB_Init();

        while(string.IsNullOrEmpty(UnitySocial.FB_GetFriends())) {
            yield return null;
        }
    }

    public static string GetScoreReportString() {
        return "Kills " + PlayerMain.Kills + " - Round " + PlayerMain.FurthestRound.ToString() + " - Longest Streak " + PlayerMain.BestStreak.ToString();
    }

    /// <summary>
    /// Looks only at the focused state, whereas IsRealGameActive accepts any active play mode.
    /// </summary>
    public static bool IsRealGameFocused() {
        eGameStateType gsType = GameStateManager.GetFocusedGameStateType();
        return (gsType == eGameStateType.Challenge || gsType == eGameStateType.Insanity || gsType == eGameStateType.Easy);
    }

    public static bool IsRealGameActive() {
        return (GameStateManager.IsActive(eGameStateType.Challenge) 
                || GameStateManager.IsActive(eGameStateType.Insanity)
                || GameStateManager.IsActive(eGameStateType.Easy));
    }

    public static eGameStateType GetGameType() {
        if(!IsRealGameActive())
            return eGameStateType.None;

        // Checks Easy before Insanity; Challenge is the fallback once some play mode is known to
        // be active.
        if(GameStateManager.IsActive(eGameStateType.Easy))
            return eGameStateType.Easy;

        if(GameStateManager.IsActive(eGameStateType.Insanity))
            return eGameStateType.Insanity;

        return eGameStateType.Challenge;
    }

    public static int GetDifficultyIntForCurrentGameType() {
        return GetDifficultyIntForGameType(LastGameTypePlayed);
    }

    public static int GetDifficultyIntForGameType(eGameStateType type) {
        // Challenge gives 1, and every other type, Easy included, gives 2.
        return ((type == eGameStateType.Challenge) ? 1 : 2);
    }

    public static string GetLeaderboardNameForGameType(eGameStateType type) {
        // Challenge uses highscores, and every other type uses highscores_insane.
        return ((type == eGameStateType.Challenge) ? "highscores" : "highscores_insane");
    }

    public static ColorMap.ColorPair GetRandomUnlockedColorPair() {
        // The filter is lazy, so Any, Count and ElementAt each re-read PlayerPrefs. With three
        // learned colors, an index from 0 to 2 is drawn uniformly. The result is null when no
        // color is learned.
        var colorPairs = ColorMapping.colorPairs.Where((cp) => HasLearnedColor(cp.name));
        if(colorPairs != null && colorPairs.Any()) {
            return colorPairs.ElementAt(UnityEngine.Random.Range(0, colorPairs.Count()));
        }
        return null;
    }

    public static float GetScoreDifficultyModifier() {
        // Insanity scales scores by 1.6 and Easy by 0.5; Challenge and no active mode scale by 1.
        eGameStateType type = GetGameType();
        switch(type) {
            case eGameStateType.Challenge:      return 1.0f;
            case eGameStateType.Insanity:       return 1.6f;
            case eGameStateType.Easy:           return 0.5f;
            default:                            return 1.0f;
        }
    }

    #endregion //Color Documentation

    #region Scoreoid ecnryption functions
    public static string Encrypt(string uncryptedString) {
        // Null or empty input gives an empty string rather than an encrypted block.
        if(string.IsNullOrEmpty(uncryptedString)) {
            return string.Empty;
        }
        DESCryptoServiceProvider desProvider = new DESCryptoServiceProvider();
        desProvider.Mode = CipherMode.CBC;
        desProvider.Padding = PaddingMode.PKCS7;
        MemoryStream memoryStream = new MemoryStream();
        // Uses DES in CBC mode with PKCS7 padding, with the same bytes serving as key and IV;
        // StreamWriter writes UTF-8 by default.
        CryptoStream cryptoStream = new CryptoStream(memoryStream, desProvider.CreateEncryptor(cScoreoidEncryptionKey, cScoreoidEncryptionKey), CryptoStreamMode.Write);
        StreamWriter writer = new StreamWriter(cryptoStream);
        writer.Write(uncryptedString);
        writer.Flush();
        // FlushFinalBlock appends the padding; without it, the last block would be lost.
        cryptoStream.FlushFinalBlock();
        writer.Flush();
        // GetBuffer may be longer than the data written, so only Length bytes are Base64-encoded.
        return System.Convert.ToBase64String(memoryStream.GetBuffer(), 0, (int)memoryStream.Length);
    }

    public static string Decrypt(string cryptedString) {
        if(string.IsNullOrEmpty(cryptedString)) {
            return string.Empty;
        }
        DESCryptoServiceProvider desProvider = new DESCryptoServiceProvider();
        desProvider.Mode = CipherMode.CBC;
        desProvider.Padding = PaddingMode.PKCS7;

        // Reverses Encrypt: it decodes the Base64, then decrypts with DES using the same key and
        // IV. Input that is not valid Base64 throws.
        MemoryStream memoryStream = new MemoryStream(System.Convert.FromBase64String(cryptedString));
        CryptoStream cryptoStream = new CryptoStream(memoryStream, desProvider.CreateDecryptor(cScoreoidEncryptionKey, cScoreoidEncryptionKey), CryptoStreamMode.Read);
        StreamReader reader = new StreamReader(cryptoStream);
        return reader.ReadToEnd();
    }

    #endregion //Scoreoid Encryption Functions

    #endregion //Static Member Functions
}
