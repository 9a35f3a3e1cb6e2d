/*
 * Drives a high-score screen with local, global and Facebook-friends leaderboards for two game
 * types, Challenge and Insanity. Each leaderboard has its own scrolling grid of cloned score rows.
 * Show fades the screen in, fills the local grid from stored statistics, and restarts coroutines
 * that fetch the global and friends lists from a remote score service through encrypted form
 * posts, retrying after a countdown when a request fails. Fetched rows are cached per leaderboard
 * and game type, and LoadDataIntoScoreLabels copies the cache that matches the current tab
 * selection into the grid rows. The shared isLoadingList flag keeps the global and friends
 * requests from running at the same time, and Update shows loading or error text while the visible
 * list has not loaded.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using SimpleJSON;
using Elsalia.Social;

[AddComponentMenu("GameUI/HighScoreController")]
public class HighScoreController : MonoBehaviour {

    /// <summary>
    /// Seconds of countdown, shown to the player, before a failed global or friends request is sent
    /// again.
    /// </summary>
    private const float cRetryPeriod = 5.0f;

    public enum Direction {
        Down,
        Up,
    }

    private enum LeaderboardType
    {
        Local,
        Global,
        Friends,
        GameCenter,
    }

    /// <summary>
    /// True while Transition_Coroutine is fading; the setup coroutines then leave row alpha to the
    /// fade instead of forcing it to 1.
    /// </summary>
    public bool isTransitioning {get; private set;}

    /// <summary>
    /// Current tab selection. The fetch coroutines compare against these when a response arrives,
    /// so results are only pushed into the grid if the user is still looking at them.
    /// </summary>
    LeaderboardType activeLeaderboard;
    eGameStateType activeGameType;

    public UIGrid localGrid;
    public UIGrid globalGrid;
    public UIGrid friendsGrid;
    public UIGrid gameCenterGrid;
    
    public UIViewport localViewport;
    public UIViewport globalViewport;
    public UIViewport friendsViewport;
    public UIViewport gameCenterViewport;

    public BoxCollider localBoxCollider;
    public BoxCollider globalBoxCollider;
    public BoxCollider friendsBoxCollider;
    public BoxCollider gameCenterBoxCollider;

    public UIButtonMessage localButtonMessage;
    public UIButtonMessage globalButtonMessage;
    public UIButtonMessage friendsButtonMessage;
    public UIButtonMessage gameCenterButtonMessage;
    public UIButtonMessage normalGameTypeButtonMessage;
    public UIButtonMessage insaneGameTypeButtonMessage;


    public UILabel leaderboardTypeLabel;
    public UIWidget leaderboardTypeBG;
    public float leaderboardTypeBGAlpha;

    public UILabel statusLabel;

    public UISprite tabDotLeaderboard;
    public UISprite tabDotGameType;

    public Transform viewportTL;
    public Transform viewportBR;

    /// <summary>
    /// Total rows per grid, counting the Score_01 template that CreateScoreLabels clones from.
    /// </summary>
    public int scoreLabelCount = 25;
    public int clipSoftness;

    public AnimationCurve fadeCurve;
    public float fadeTime = 0.5f;

    /// <summary>
    /// These two flags are true while a request is pending or about to be sent, and Update shows
    /// "Loading" while they are set.
    /// </summary>
    bool continueLoadingGlobal;
    bool continueLoadingFriends;
    /// <summary>
    /// Shared lock between the global and friends coroutines: each waits until it is false, sets it
    /// before posting and clears it when the response arrives.
    /// </summary>
    bool isLoadingList;
    /// <summary>
    /// Guards SetupFriends_Coroutine against a second running instance. It is cleared on enable, on
    /// disable and in ReloadExternalHighScores.
    /// </summary>
    bool beganFriendsDataLoad;

    /// <summary>
    /// Set once a list of that kind has arrived successfully. HasVisibleLeaderboardLoaded uses them
    /// to hide the status label once real content exists.
    /// </summary>
    bool loadedGlobalChallenge;
    bool loadedGlobalInsanity;
    bool loadedFriendsChallenge;
    bool loadedFriendsInsanity;
    bool hasShown;

    /// <summary>
    /// Parsed results, one cache per leaderboard and game type. A fresh response clears and refills
    /// only the cache for the game type that was active when its request was sent.
    /// </summary>
    List<ScoreEntry> globalInsanityScores = new List<ScoreEntry>();
    List<ScoreEntry> globalChallengeScores = new List<ScoreEntry>();
    List<ScoreEntry> friendsInsanityScores = new List<ScoreEntry>();
    List<ScoreEntry> friendsChallengeScores = new List<ScoreEntry>();

    /// <summary>
    /// Captured lazily by RefreshTabs from the global tab label, so the unselected colour matches
    /// whatever the scene defines.
    /// </summary>
    private Color? defaultTabColor = null;

    public Color selectedTabColor = new Color(254f / 255f, 119f / 255f, 0f, 1f);


    /// <summary>
    /// Status messages for each remote leaderboard, written by the coroutines and copied into
    /// statusLabel by Update.
    /// </summary>
    private string globalText = string.Empty;
    private string friendsText = string.Empty;
    private string gameCenterText = string.Empty;
    private UIPanel uiPanelLocal;
    private UIPanel uiPanelGlobal;
    private UIPanel uiPanelFriends;
    private UIPanel uiPanelGameCenter;

    public Transform localViewportTransform;
    public Transform globalViewportTransform;
    public Transform friendsViewportTransform;
    public Transform gameCenterViewportTransform;



#region Happy names
    /// <summary>
    /// Replacement display names for profane usernames. ShowScore indexes this array with a two-bit
    /// hash, so it must hold at least four entries.
    /// </summary>
    private readonly string[] cHappyNames = new string[]{
        "Woolson",
        "Rainbow",
        "Smiles",
        "Unicorn"
    };
#endregion
    /// <summary>
    /// One leaderboard row. fbid is filled only for friends entries and is handed to the row's
    /// profile picture.
    /// </summary>
    struct ScoreEntry
    {
        public string username;
        public int score;
        public string fbid;
    }

    /// <summary>
    /// Builds the full set of rows in the three grids from their Score_01 templates and caches each
    /// grid's clipping panel. It also records the background's authored alpha so fades can scale it
    /// without losing the original value.
    /// </summary>
    void Awake ()
    {
        CreateScoreLabels(localGrid.transform.FindChild("Score_01"));
        CreateScoreLabels(globalGrid.transform.FindChild("Score_01"));
        CreateScoreLabels(friendsGrid.transform.FindChild("Score_01"));

        uiPanelLocal = localGrid.GetComponent<UIPanel>();
        uiPanelGlobal = globalGrid.GetComponent<UIPanel>();
        uiPanelFriends = friendsGrid.GetComponent<UIPanel>();
        uiPanelGameCenter = gameCenterGrid.GetComponent<UIPanel>();

        leaderboardTypeBGAlpha = leaderboardTypeBG.alpha;
    }

    void OnEnable ()
    {
        isLoadingList = false;
        beganFriendsDataLoad = false;
    }

    void OnDisable ()
    {
        isLoadingList = false;
        beganFriendsDataLoad = false;
    }

    /// <summary>
    /// Clones the template row for indices 2 through scoreLabelCount, giving Score_02 up to
    /// Score_25 by default, all inactive until data fills them. The two-digit zero padding makes
    /// name order match rank order for up to 99 rows, which matters because every caller sorts rows
    /// by name.
    /// </summary>
    void CreateScoreLabels(Transform t)
    {
        for (int i=2; i <= scoreLabelCount; ++i)
        {
            GameObject newInstance = Instantiate(t.gameObject) as GameObject;
            // Setting parent keeps the world transform and so would alter the local scale; the
            // clone's scale is saved here and restored after reparenting.
            Vector3 localScale = newInstance.transform.localScale;
            newInstance.transform.parent = t.parent;
            newInstance.transform.localPosition = Vector3.zero;
            newInstance.transform.localScale = localScale;
            newInstance.name = "Score_" + (i < 10 ? "0" + i : i.ToString());
            newInstance.SetActive(false);
        }
    }
    
    /// <summary>
    /// Opens the screen on the local tab with the last played game type, where Easy is mapped to
    /// Challenge, then fades in and starts all loads.
    /// </summary>
    public void Show()
    {
      NGUITools.SetActive (gameObject, true);
      // On the first show only, every global and friends row is hidden so that no empty template
      // rows appear before data arrives.
      if(!hasShown)
      {
        foreach(Transform child in globalGrid.transform)
        {
          child.gameObject.SetActive(false);
        }
        foreach(Transform child in friendsGrid.transform)
        {
          child.gameObject.SetActive(false);
        }
        hasShown = true;
      }
        activeLeaderboard = LeaderboardType.Local;
        activeGameType = (GameRoot.LastGameTypePlayed == eGameStateType.Easy) ? eGameStateType.Challenge : GameRoot.LastGameTypePlayed;

        leaderboardTypeLabel.text = "LOCAL HIGH SCORES";
        UpdateVisibilities ();
        Transition (Direction.Up);
        StartCoroutine (SetupLocal_Coroutine());
        ReloadExternalHighScores();
        RefreshTabs();
    }

    /// <summary>
    /// Clears the loading flags and restarts the three setup coroutines. StopCoroutine with a
    /// string only stops coroutines that were started by the same string, which is why they are
    /// started by name here.
    /// </summary>
    private void ReloadExternalHighScores() 
    {
        // Clearing isLoadingList here releases the lock held by a coroutine that is about to be
        // stopped; otherwise the restarted ones would wait forever.
        isLoadingList = continueLoadingGlobal = continueLoadingFriends = beganFriendsDataLoad = false;
        StopCoroutine ("SetupLocal_Coroutine");
        StartCoroutine ("SetupLocal_Coroutine");
        StopCoroutine ("SetupFriends_Coroutine");
        StartCoroutine ("SetupFriends_Coroutine");
        StopCoroutine ("SetupGlobal_Coroutine");
        StartCoroutine ("SetupGlobal_Coroutine");
    }

    /// <summary>
    /// Fills the local grid from the top "Score" statistics, keeping only entries for the active
    /// difficulty, and then sets up scrolling.
    /// </summary>
    IEnumerator SetupLocal_Coroutine ()
    {
        int difficulty = GameRoot.GetDifficultyIntForGameType(activeGameType);
        var scoreNodes = new List<Transform>();
        foreach (Transform child in localGrid.transform)
        {
          scoreNodes.Add(child);
        }
        scoreNodes = scoreNodes.OrderBy(x => x.name).ToList();

        var results = Community.Active.GetMaximumStatisticInt("Score", scoreNodes.Count);
        int queryIdx, labelIdx;
        // queryIdx walks the results while labelIdx advances only for entries that are kept, so
        // skipped entries leave no gaps in the ranking.
        for (queryIdx = labelIdx = 0; queryIdx < scoreNodes.Count && queryIdx < results.Length; ++queryIdx) 
        {
            // An entry is kept when its difficulty equals the active one. An entry without a
            // difficulty is kept only for Challenge: with Challenge active a null intValue2 makes
            // both sides of the || false, so the entry is shown; with Insanity active the first
            // part is true and null differs from the difficulty, so it is skipped.
            if ((results[queryIdx].statistic.intValue2 != null || activeGameType != eGameStateType.Challenge)
                && results[queryIdx].statistic.intValue2 != difficulty)
            {
                continue;
            }

            ShowScore(scoreNodes[labelIdx], results[queryIdx].user.name, labelIdx, results[queryIdx].statistic.intValue ?? 0);
            scoreNodes[labelIdx].gameObject.SetActive (true);
            ++labelIdx;
        }
        // Rows beyond the last kept entry are hidden so that stale scores from an earlier game
        // type do not remain.
        while (labelIdx < scoreNodes.Count)
        {
            scoreNodes[labelIdx++].gameObject.SetActive (false);
        }

        // Wait a frame for the container to be correct size
        yield return null;

        localViewport.EnforceSize ();

        // And another to let the draggable camera figure it out
        yield return null;

        // Outside a fade, rows are forced fully opaque because Transition may have left them at a
        // lower alpha.
        if (!isTransitioning)
        {
            foreach (Transform t in scoreNodes)
            {
                NGUITools.SetAlphaInChildren(t, 1.0f);
            }
        }

        yield return StartCoroutine(SetupDraggableCamera(localGrid));
    }

    /// <summary>
    /// Loops until one global request succeeds. It waits for connectivity, for any high-score save
    /// in progress and for the shared lock, then posts an encrypted query for the top entries of
    /// the active difficulty.
    /// </summary>
    IEnumerator SetupGlobal_Coroutine ()
    {
        var scoreNodes = new List<Transform>();
        foreach (Transform child in globalGrid.transform)
        {
            scoreNodes.Add(child);
        }
        scoreNodes = scoreNodes.OrderBy(x => x.name).ToList();

        while(true)
        {
            if (!Utilities.IsInternetConnected())
            {
                globalText = "No connection";
                while (!Utilities.IsInternetConnected())
                {
                    yield return null;
                }
            }

            // Set before waiting for the lock so that the status label already reads "Loading"
            // while this request is queued.
            continueLoadingGlobal = true;
            while (GameRoot.isSavingHighScore || isLoadingList)
            {
                yield return null;
            }

            isLoadingList = true;
            // The game type is captured before the request so the response goes into the cache it
            // was asked for, even if the user switches type while waiting.
            var activeGameTypeSnapshot = activeGameType;

            WWWForm form = new WWWForm();

            // The query parameters are sent encrypted in field "s"; the limit equals the number of
            // rows so the response fills the grid exactly.
            string requestPost = "api_key=" + GameRoot.cScoreoidApiKey + "&game_id=" + GameRoot.cScoreoidGameKey + "&response=json&order_by=score&order=desc&limit=" + scoreNodes.Count + "&platform=global&difficulty="
                + GameRoot.GetDifficultyIntForGameType(activeGameType);
            
            form.AddField("game_id", GameRoot.cScoreoidGameKey);
            form.AddField("s", GameRoot.Encrypt(requestPost));

            WWW www = new WWW("https://www.scoreoid.com/api/getScores", form);

            yield return Utilities.WaitForWWW(www, "Global " + Enum.GetName(typeof(eGameStateType), activeGameType));

            // Releases the lock whatever the outcome, so the friends coroutine can proceed.
            isLoadingList = continueLoadingGlobal = false;

            bool hadError = false;

            if (String.IsNullOrEmpty(www.error))
            {
                var encrypted = www.text;
                var uncrypted = GameRoot.Decrypt(encrypted);
                
                JSONNode json = JSON.Parse(uncrypted);
                
                List<ScoreEntry> targetCache = null;
                
                if (activeGameTypeSnapshot == eGameStateType.Challenge)
                {
                    loadedGlobalChallenge = true;
                    targetCache = globalChallengeScores;
                }
                else
                {
                    loadedGlobalInsanity = true;
                    targetCache = globalInsanityScores;
                }
                
                targetCache.Clear();
                
                int i = 0;
                // Only children that have both a Score and a Player object become rows, and other
                // children are ignored. The display name comes from the player's username.
                foreach (var node in json.Childs)
                {
                    if (node["Score"] != null && node["Player"] != null)
                    {
                        var username = (string)node["Player"]["username"];
                        var scoreInt = node["Score"]["score"].AsInt;
                        
                        targetCache.Add(new ScoreEntry(){username = username, score = scoreInt, fbid = string.Empty});
                        ++i;
                    }
                }
                
                // The grid is updated only if the global tab is still shown with the same game
                // type; otherwise the data stays cached until LoadDataIntoScoreLabels is called on
                // a tab change.
                if (activeLeaderboard == LeaderboardType.Global && activeGameType == activeGameTypeSnapshot)
                {
                    LoadDataIntoScoreLabels();
                }
                
                if (!isTransitioning)
                {
                    foreach (Transform t in scoreNodes)
                    {
                        NGUITools.SetAlphaInChildren(t, 1.0f);
                    }
                }
                
                globalText = string.Empty;

                // Success ends the coroutine. A later reload starts a new instance.
                yield break;
            }
            else
            {
                hadError = true;
            }

            string tryAgainNotificationPlural, tryAgainNotificationSingular;
            tryAgainNotificationPlural = "Failed to load high scores,\n trying again in {0} seconds";
            tryAgainNotificationSingular = "Failed to load high scores,\n trying again in {0} second";

            float retryPeriod = cRetryPeriod;

            if (hadError)
            {
                // Countdown message updated every frame, rounding up. With 4.3 seconds left it
                // reads "5 seconds", and from 1.0 down to 0.0 it reads "1 second".
                while ((retryPeriod) > 0.0f)
                {
                    int seconds = Mathf.CeilToInt(retryPeriod);
                    globalText = string.Format(seconds > 1 ? tryAgainNotificationPlural : tryAgainNotificationSingular, seconds);
                    retryPeriod -= Time.deltaTime;
                    yield return null;
                }
            }
            
            globalText = string.Empty;
            
            yield return null;
        }

    }

    /// <summary>
    /// Fetches the best scores of the logged-in Facebook user and their friends, after waiting for
    /// connectivity, for login and for the friends list to load. It retries on request failure.
    /// </summary>
    IEnumerator SetupFriends_Coroutine ()
    {
        if (beganFriendsDataLoad)
        {
            yield break;
        }
        beganFriendsDataLoad = true;

        var scoreNodes = new List<Transform>();
        foreach (Transform child in friendsGrid.transform)
        {
          scoreNodes.Add(child);
        }
        scoreNodes = scoreNodes.OrderBy(x => x.name).ToList();

        while(true)
        {
            if (!Utilities.IsInternetConnected())
            {
                friendsText = "No connection";
                while (!Utilities.IsInternetConnected())
                {
                    yield return null;
                }
            }

            if (!UnitySocial.FB_IsLoggedIn())
            {
                friendsText = "Log in to Facebook to view";
                while (!UnitySocial.FB_IsLoggedIn())
                {
                    yield return null;
                }
            }

            friendsText = "Retrieving friends list";

            // FB_GetFriends is read again after the wait loop, because the value may still be
            // empty or loading at this point.
            string friendStream = UnitySocial.FB_GetFriends();

            while (UnitySocial.FB_IsLoadingData() || String.IsNullOrEmpty(UnitySocial.FB_GetFriends()))
            {
                yield return null;
            }
            friendStream = UnitySocial.FB_GetFriends();

            // Clean it up!
            friendStream = friendStream.Trim(new char[]{',',' '});
            friendStream = UnitySocial.FB_GetUserFBID() + "," + friendStream;

            var friends = friendStream.Split(new char[]{','});

            if (friends.Length == 0 || (friends.Length == 1 && String.IsNullOrEmpty(friends[0])))
            {
                friendsText = "Couldn't locate your friends list!";
                yield break;
            }

            // Each ID is given an "FB" prefix because the usernames are queried in that form;
            // parsing removes the prefix again.
            for (int i=0; i < friends.Length; ++i)
            {
                friends[i] = "FB" + friends[i];
            }
            string friendsCSV = string.Join(",", friends);

            if (Utilities.IsInternetConnected() && UnitySocial.FB_IsLoggedIn ())
            {
                continueLoadingFriends = true;
                // Waits on the shared lock. Unlike the global coroutine, this one does not wait
                // for a high-score save in progress.
                while (isLoadingList)
                {
                    yield return null;
                }

                bool hadError = false;

                do
                {
                    isLoadingList = true;

                    WWWForm form = new WWWForm();

                    // get a copy of the active game type at the time the query starts
                    eGameStateType activeGameTypeSnapshot = activeGameType;

                    string requestPost = "api_key=" + GameRoot.cScoreoidApiKey 
                            + "&game_id=" + GameRoot.cScoreoidGameKey 
                            + "&response=json"
                            + "&order_by=score"
                            + "&order=desc"
                            + "&limit=" + scoreNodes.Count
                            + "&platform=facebook"
                            + "&difficulty=" + GameRoot.GetDifficultyIntForGameType(activeGameType)
                            + "&usernames=" + friendsCSV;

                    form.AddField("game_id", GameRoot.cScoreoidGameKey);
                    form.AddField("s", GameRoot.Encrypt(requestPost));

                    WWW www = new WWW("https://www.scoreoid.com/api/getBestScores", form);

                    yield return Utilities.WaitForWWW(www, "Friends " + Enum.GetName(typeof(eGameStateType), activeGameType));

                    isLoadingList = continueLoadingFriends = false;

                    if (String.IsNullOrEmpty(www.error))
                    {
                        hadError = false;
                        List<ScoreEntry> targetCache = null;

                        if (activeGameTypeSnapshot == eGameStateType.Challenge)
                        {
                            loadedFriendsChallenge = true;
                            targetCache = friendsChallengeScores;
                        }
                        else
                        {
                            loadedFriendsInsanity = true;
                            targetCache = friendsInsanityScores;
                        }

                        targetCache.Clear();

                        var encrypted = www.text;
                        var uncrypted = GameRoot.Decrypt(encrypted);

                        JSONNode json = JSON.Parse(uncrypted);

                        int i = 0;
                        foreach (var node in json.Childs)
                        {
                            if (node["Score"] != null && node["Player"] != null)
                            {
                                // The JSON node's string form includes quotes, so both the "FB"
                                // text and the quotes are removed to leave the bare ID used for
                                // the profile picture. The shown name comes from the score's
                                // leaderboard field, not from the username.
                                string fbID = node["Player"]["username"].ToString().Replace("FB", string.Empty);
                                fbID = fbID.Replace("\"", string.Empty);
                                string username = (string)node["Score"]["leaderboard"];
                                int score = node["Score"]["score"].AsInt;
                                targetCache.Add(new ScoreEntry(){username = username, score = score, fbid = fbID});
                                i++;
                            }
                        }

                        if (activeLeaderboard == LeaderboardType.Friends && activeGameType == activeGameTypeSnapshot)
                        {
                            LoadDataIntoScoreLabels();
                        }

                        if (!isTransitioning)
                        {
                            foreach (Transform t in scoreNodes)
                            {
                                NGUITools.SetAlphaInChildren(t, 1.0f);
                            }
                        }

                        friendsText = string.Empty;

                        // A successful response with no valid rows leaves an invitation message
                        // instead of an empty panel.
                        if (i == 0)
                        {
                            friendsText = "No scores to show!\nTell your friends to play\nColor Sheep!";
                        }
                    }
                    else
                    {
                        hadError = true;
                    }

                    string tryAgainNotificationPlural, tryAgainNotificationSingular;
                    tryAgainNotificationPlural = "Failed to load high scores,\n trying again in {0} seconds";
                    tryAgainNotificationSingular = "Failed to load high scores,\n trying again in {0} second";

                    float retryPeriod = cRetryPeriod;

                    if (hadError)
                    {
                        while ((retryPeriod) > 0.0f)
                        {
                            // The clamp keeps the displayed count at least 1 when the remaining
                            // time is very small.
                            int seconds = Mathf.CeilToInt(Mathf.Clamp(retryPeriod, 0.1f, retryPeriod));
                            friendsText = string.Format(seconds > 1 ? tryAgainNotificationPlural : tryAgainNotificationSingular, seconds);
                            retryPeriod -= Time.deltaTime;
                            yield return null;
                        }

                        friendsText = string.Empty;
                        // After the countdown an extra second passes before the next attempt, with
                        // the message cleared.
                        yield return new WaitForSeconds(1.0f);
                    }
                    else
                    {
                        yield break;
                    }
                }
                while (hadError);
            }

            // Reached only when connectivity or login was lost after the list was built; the outer
            // loop then waits for them again.
            yield return null;
        }

    }

    /// <summary>
    /// Moves the grid's draggable camera so its top edge lines up with the top of the first visible
    /// row. Dragging is turned off when every row already fits inside the view.
    /// </summary>
    IEnumerator SetupDraggableCamera (UIGrid sourceGrid)
    {
        sourceGrid.Reposition();

        // find camera for this panel
        UIDraggableCamera draggableCamera = sourceGrid.transform.parent.GetComponentsInChildren<UIDraggableCamera>(true)[0];

        // find the nodes
        var scoreNodes = new List<Transform>();
        foreach (Transform child in sourceGrid.transform)
        {
            // NGUI's reposition doesn't take into account inactive/active states, so this one is to drive it manually.
            if (child.gameObject.activeInHierarchy)
            {
                scoreNodes.Add(child);
            }
        }
        // Rows are sorted by name so that index 0 is the top rank and the last index is the lowest
        // visible rank.
        scoreNodes = scoreNodes.OrderBy(x => x.name).ToList();

        if (scoreNodes.Count > 0)
        {
            var firstElement = scoreNodes[0];
            var lastElement = scoreNodes[scoreNodes.Count-1];

            draggableCamera.UpdateBounds();

            Bounds wBoundsFirst = new Bounds();

            //IMPORTANT: Need to use CalculateAbsoluteWidgetBounds because the widgets are no longer
            //           direct descendants of UIGrid, so relative bounds won't make sense.
            wBoundsFirst = NGUIMath.CalculateAbsoluteWidgetBounds(firstElement);
            const float wBoundOffset = 0.0f;
            float wBoundYTop = wBoundsFirst.max.y + wBoundOffset;

            float cameraHalfHeight = draggableCamera.camera.orthographicSize;

            // An orthographic camera's orthographicSize is half its view height, so placing the
            // camera centre that far below the first row's top aligns the two top edges. For
            // example, a top at 1.2 with half height 0.5 puts the camera at 0.7.
            draggableCamera.transform.SetY(wBoundYTop - cameraHalfHeight);
            draggableCamera.ConstrainToBounds(true);

            // There should always be a last element, I guess - but just in case..
            if (lastElement != null)
            {
                Bounds wBoundsLast = new Bounds();
                wBoundsLast = NGUIMath.CalculateAbsoluteWidgetBounds(lastElement);

                float wBoundYBottom = wBoundsLast.min.y;
                // If there are less than enough scores to fill the box, disable pulling at all.
                draggableCamera.enabled = (wBoundYBottom < draggableCamera.transform.GetY() - cameraHalfHeight);
            }
        }
        else
        {
            draggableCamera.enabled = false;
        }

        yield break;
    }

    /// <summary>
    /// Writes the one-based rank with the name, and the score with thousands grouping, into the
    /// row's Name and Score labels. For example, index 0 and score 1234567 give "1: name" and
    /// "1,234,567" under a culture that groups with commas.
    /// </summary>
    void ShowScore (Transform root, string name, int index, int score)
    {
        UILabel nameLabel = root.Find("Name").GetComponent<UILabel>();
        UILabel scoreLabel = root.Find("Score").GetComponent<UILabel>();

        // Replace scores with profanity with happy names.
        bool isProfane = Profanity.IsStringProfane(name);
        if (isProfane)
        {
            // Masking the hash with 0x3 gives 0 to 3, so the same profane name maps to the same
            // happy name within a run.
            int srcIndex = name.GetHashCode() & 0x3;
            name = cHappyNames[srcIndex];
        }

        nameLabel.text = (index + 1).ToString() + ": " + name;
        scoreLabel.text = score.ToString ("#,##0");
    }

    /// <summary>
    /// Shared click handler for both tab rows, leaderboard and game type. A button from one row
    /// changes only its own setting.
    /// </summary>
    void OnClickTabButton (GameObject clickedButton)
    {
      LeaderboardType activeLeaderboardSnapshot = activeLeaderboard;
      eGameStateType activeGameTypeSnapshot = activeGameType;

      if (clickedButton.gameObject == localButtonMessage.gameObject)
        {
            leaderboardTypeLabel.text = "LOCAL HIGH SCORES";
            activeLeaderboard = LeaderboardType.Local;
        }
        else if (clickedButton.gameObject == globalButtonMessage.gameObject) 
        {
            leaderboardTypeLabel.text = "GLOBAL HIGH SCORES";
            activeLeaderboard = LeaderboardType.Global;
        }
        else if (clickedButton.gameObject == friendsButtonMessage.gameObject) 
        {
            leaderboardTypeLabel.text = "FRIENDS' HIGH SCORES";
            activeLeaderboard = LeaderboardType.Friends;
        }

        if (clickedButton.gameObject == normalGameTypeButtonMessage.gameObject)
        {
            activeGameType = eGameStateType.Challenge;
        }
        else if (clickedButton.gameObject == insaneGameTypeButtonMessage.gameObject)
        {
            activeGameType = eGameStateType.Insanity;
        }
        
        // Nothing is refreshed when the click reselects the current tab. A game type change also
        // restarts the remote fetches so that the new type is requested.
        if (activeLeaderboardSnapshot != activeLeaderboard || activeGameTypeSnapshot != activeGameType)
        {
            if (activeGameTypeSnapshot != activeGameType)
            {
                ReloadExternalHighScores();
            }
            UpdateVisibilities();
            RefreshTabs();
            LoadDataIntoScoreLabels();
        }
    }

    /// <summary>
    /// Each frame, shows the active leaderboard's status text and moves its panel's clip region
    /// vertically to follow the viewport transform, so that scrolled rows are clipped correctly.
    /// </summary>
    void Update ()
    {
        if (activeLeaderboard == LeaderboardType.Global)
        {
            statusLabel.text = continueLoadingGlobal ? "Loading" : globalText;
            uiPanelGlobal.clipRange = new Vector4(
                uiPanelGlobal.clipRange.x,
                globalViewportTransform.localPosition.y,
                uiPanelGlobal.clipRange.z,
                uiPanelGlobal.clipRange.w);
        }
        else if (activeLeaderboard == LeaderboardType.Friends)
        {
            statusLabel.text = continueLoadingFriends ? "Loading" : friendsText;
            
            uiPanelFriends.clipRange = new Vector4(
                uiPanelFriends.clipRange.x,
                friendsViewportTransform.localPosition.y,
                uiPanelFriends.clipRange.z,
                uiPanelFriends.clipRange.w);
        }
        else if (activeLeaderboard == LeaderboardType.GameCenter)
        {
            statusLabel.text = gameCenterText;
            
            uiPanelGameCenter.clipRange = new Vector4(
                uiPanelGameCenter.clipRange.x,
                gameCenterViewportTransform.localPosition.y,
                uiPanelGameCenter.clipRange.z,
                uiPanelGameCenter.clipRange.w);
        }
        else
        {
            statusLabel.text = string.Empty;
            uiPanelLocal.clipRange = new Vector4(
                uiPanelLocal.clipRange.x,
                localViewportTransform.localPosition.y,
                uiPanelLocal.clipRange.z,
                uiPanelLocal.clipRange.w);
        }

        // Showing a label behind everything like that is 'blocking'
        // so turn it off when there is content.
        var shouldEnabled = !String.IsNullOrEmpty(statusLabel.text) && !HasVisibleLeaderboardLoaded();
        if (shouldEnabled != statusLabel.enabled)
        {
            statusLabel.enabled = shouldEnabled;
        }
    }

    /// <summary>
    /// Makes only the selected leaderboard's viewport and drag collider active. The game center
    /// viewport and collider are always turned off.
    /// </summary>
    void UpdateVisibilities ()
    {
        localViewport.gameObject.SetActive (activeLeaderboard == LeaderboardType.Local);
        localBoxCollider.enabled = activeLeaderboard == LeaderboardType.Local;

        globalViewport.gameObject.SetActive (activeLeaderboard == LeaderboardType.Global);
        globalBoxCollider.enabled = activeLeaderboard == LeaderboardType.Global;

        friendsViewport.gameObject.SetActive (activeLeaderboard == LeaderboardType.Friends);
        friendsBoxCollider.enabled = activeLeaderboard == LeaderboardType.Friends;

        gameCenterViewport.gameObject.SetActive (false);
        gameCenterBoxCollider.enabled = false;
    }

    /// <summary>
    /// Colours the selected tab in each row and the others in the default colour. It then moves
    /// each indicator dot to the selected tab's height.
    /// </summary>
    void RefreshTabs ()
    {
        if (!defaultTabColor.HasValue)
        {
            var defaultColor = globalButtonMessage.GetComponentInChildren<UILabel>().color;
            // Alpha is forced to 1 because the label may be captured in the middle of a fade.
            defaultColor.a = 1f;
            defaultTabColor = defaultColor;
        }

        globalButtonMessage.GetComponentInChildren<UILabel>().color = (activeLeaderboard == LeaderboardType.Global) ? selectedTabColor : defaultTabColor.Value;
        friendsButtonMessage.GetComponentInChildren<UILabel>().color = (activeLeaderboard == LeaderboardType.Friends) ? selectedTabColor : defaultTabColor.Value;
        localButtonMessage.GetComponentInChildren<UILabel>().color = (activeLeaderboard == LeaderboardType.Local) ? selectedTabColor : defaultTabColor.Value;

        normalGameTypeButtonMessage.GetComponentInChildren<UILabel>().color = (activeGameType == eGameStateType.Challenge) ? selectedTabColor : defaultTabColor.Value;
        insaneGameTypeButtonMessage.GetComponentInChildren<UILabel>().color = (activeGameType == eGameStateType.Insanity) ? selectedTabColor : defaultTabColor.Value;
        gameCenterButtonMessage.gameObject.SetActive(false);

        if (tabDotLeaderboard != null)
        {
            float y;
            if (activeLeaderboard == LeaderboardType.Local)
                y = localButtonMessage.transform.GetY();
            else if (activeLeaderboard == LeaderboardType.Global)
                y = globalButtonMessage.transform.GetY();
            else if (activeLeaderboard == LeaderboardType.GameCenter)
                y = gameCenterButtonMessage.transform.GetY();
            else
                y = friendsButtonMessage.transform.GetY();

            tabDotLeaderboard.cachedTransform.SetY(y + .007f);

            tabDotLeaderboard.color = selectedTabColor;
        }

        if (tabDotGameType != null)
        {
            float y = 0;
            if (activeGameType == eGameStateType.Challenge)
                y = normalGameTypeButtonMessage.transform.GetY();
            else if (activeGameType == eGameStateType.Insanity)
                y = insaneGameTypeButtonMessage.transform.GetY();
            
            tabDotGameType.cachedTransform.SetY(y + .007f);
            
            tabDotGameType.color = selectedTabColor;
        }
    }

    ///
    /// fade in/out
    ///
    public void Transition(Direction dir)
    {
        if (gameObject.activeSelf)
        {
            StartCoroutine("Transition_Coroutine", dir);
        }
    }

    /// <summary>
    /// Fades all child widgets over fadeTime. Up evaluates fadeCurve forward from 0 to 1, Down
    /// evaluates it backward, and the background's alpha is scaled by the value saved in Awake.
    /// </summary>
    IEnumerator Transition_Coroutine(Direction dir)
    {
        isTransitioning = true;
        // Starting at minus one frame's delta makes the first frame evaluate the curve at exactly
        // 0 percent.
        float t = -Time.deltaTime;
        while (t < fadeTime)
        {
            t += Time.deltaTime;
            float pct = Mathf.Clamp01(t/fadeTime);
            float opacity = fadeCurve.Evaluate(dir == Direction.Up ? pct : 1.0f - pct);
            NGUITools.SetAlphaInChildren(transform, opacity);
            leaderboardTypeBG.alpha = opacity * leaderboardTypeBGAlpha;
            yield return null;
        }
         
        isTransitioning = false;
    }


    /// <summary>
    /// Tells whether the visible remote list has finished loading. Only Challenge and Insanity have
    /// flags, and any other game type counts as loaded.
    /// </summary>
    bool HasVisibleLeaderboardLoaded()
    {
        switch (activeGameType)
        {
            case eGameStateType.Challenge:
                return (activeLeaderboard == LeaderboardType.Global) ? loadedGlobalChallenge : loadedFriendsChallenge;
            case eGameStateType.Insanity:
                return (activeLeaderboard == LeaderboardType.Global) ? loadedGlobalInsanity : loadedFriendsInsanity;
            default:
                return true;
        }
    }

    /// <summary>
    /// Copies the cache for the current leaderboard and game type into the sorted grid rows. It
    /// hides the unused rows, refits the viewport, and then sets up dragging when there is at least
    /// one entry.
    /// </summary>
    void LoadDataIntoScoreLabels()
    {
        List<ScoreEntry> listToUse = null;
        switch (activeGameType)
        {
            case eGameStateType.Challenge:
                // Any leaderboard other than Global selects the friends caches and grid here.
                listToUse = (activeLeaderboard == LeaderboardType.Global) ? globalChallengeScores : friendsChallengeScores;
                break;
                
            case eGameStateType.Insanity:
                listToUse = (activeLeaderboard == LeaderboardType.Global) ? globalInsanityScores : friendsInsanityScores;
                break;
        }

        UIGrid gridToUse = activeLeaderboard == LeaderboardType.Global ? globalGrid : friendsGrid;

        if (listToUse == null || gridToUse == null) {
            return;
        }

        var scoreNodes = new List<Transform>();
        foreach (Transform child in gridToUse.transform)
        {
          scoreNodes.Add(child);
        }
        scoreNodes = scoreNodes.OrderBy(x => x.name).ToList();
        
        int i = 0;
        for (; i < scoreNodes.Count && i < listToUse.Count; ++i)
        {
            ShowScore (scoreNodes[i], listToUse[i].username, i, listToUse[i].score);

            // Activity is changed only when it differs, so rows that are already in the right
            // state are left alone.
            if (!scoreNodes[i].gameObject.activeSelf)
            {
                scoreNodes[i].gameObject.SetActive (true);
            }

            // Friends rows also carry a profile picture, which gets the entry's Facebook ID.
            if (activeLeaderboard == LeaderboardType.Friends)
            {
                var profilePic = scoreNodes[i].GetComponentInChildren<FBProfilePic>();
                profilePic.SetFBID(listToUse[i].fbid);
            }
        }

        for ( ; i < scoreNodes.Count; ++i)
        {
            if (scoreNodes[i].gameObject.activeSelf)
            {
                scoreNodes[i].gameObject.SetActive (false);
            }
        }

        UIViewport viewportToUse = null;
        if (activeLeaderboard == LeaderboardType.Global)
            viewportToUse = globalViewport;
        else 
            viewportToUse = friendsViewport;

        if (viewportToUse != null)
            viewportToUse.EnforceSize ();

        if (listToUse.Count > 0)
        {
            StartCoroutine(SetupDraggableCamera(gridToUse));
        }
    }

    /// <summary>
    /// Editor-only drawing for each grid: a yellow line across the first visible row's bounds, a
    /// blue line across the last, and a box for the draggable camera's view. The box is green when
    /// the camera object is active and yellow when it is not.
    /// </summary>
    void OnDrawGizmos ()
    {
        var grids = new UIGrid[]{globalGrid, localGrid, friendsGrid, gameCenterGrid};
        foreach(var grid in grids)
        {
            // find camera for this panel
            UIDraggableCamera draggableCamera = grid.transform.parent.GetComponentsInChildren<UIDraggableCamera>(true)[0];
            // find the nodes
            var scoreNodes = new List<Transform>();
            foreach (Transform child in grid.transform)
            {
                // NGUI's reposition doesn't take into account inactive/active states, so this one is to drive it manually.
                if (child.gameObject.activeInHierarchy)
                {
                    scoreNodes.Add(child);
                }
            }
            scoreNodes = scoreNodes.OrderBy(x => x.name).ToList();
            
            if (scoreNodes.Count < 1)
            {
                continue;
            }
            
            var firstElement = scoreNodes[0];
            var lastElement = scoreNodes[scoreNodes.Count-1];
            
            //IMPORTANT: Need to use CalculateAbsoluteWidgetBounds because the widgets are no longer
            //           direct descendants of UIGrid, so relative bounds won't make sense.
            Bounds wBoundsFirst = NGUIMath.CalculateAbsoluteWidgetBounds(firstElement);

            Gizmos.color = Color.yellow;
            Gizmos.DrawLine(wBoundsFirst.min, wBoundsFirst.max);
            
            if (lastElement != null)
            {
                Bounds wBoundsLast = NGUIMath.CalculateAbsoluteWidgetBounds(lastElement);
                Gizmos.color = Color.blue;
                Gizmos.DrawLine(wBoundsLast.min, wBoundsLast.max);
            }
            
            float cameraHalfHeight = draggableCamera.camera.orthographicSize;

            Gizmos.color = draggableCamera.gameObject.activeInHierarchy ? Color.green : Color.yellow;
            // The box width is aspect times the full height, where the full height is twice
            // orthographicSize, and its depth spans the near to far clip planes.
            Gizmos.DrawWireCube(
                draggableCamera.transform.position,
                new Vector3(
                    draggableCamera.camera.aspect * cameraHalfHeight * 2, 
                    cameraHalfHeight * 2, 
                    draggableCamera.camera.far - draggableCamera.camera.near));
        }

        return;
    }
}
