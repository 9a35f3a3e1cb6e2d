/*
 * Static bridge to the platform's social services. Facebook calls go through an Android Java class
 * created by FB_Init, and every Facebook query answers false, empty or 0 while that class is
 * missing. Profile pictures are cached by Facebook id, with a null entry marking a download in
 * progress. Achievements live in a local dictionary keyed by id, which authentication fills
 * through LoadAchievements and progress reports update. Score loading and submission are
 * coroutines that poll each frame until the platform callback fires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;


public static class UnitySocial
{
    static IScore[] scores;
    static AndroidJavaClass csFacebookClass = null;
    static Dictionary<string, Texture2D> loadedProfilePictures = new Dictionary<string, Texture2D>();
  
  	#region Facebook stuff
  
  	public static void FB_Init()
    {
        // A failed class lookup is swallowed, leaving csFacebookClass null so later Facebook calls
        // fall back to their defaults.
        try
        {
            csFacebookClass = new AndroidJavaClass("com.FenmeVia.ColorSheep.FacebookManager");
        }
        catch (Exception)
        {
        }
        
        // The Java-side FB_Init runs only when the class resolved to a real JNI handle.
        if (csFacebookClass != null && csFacebookClass.GetRawClass() != IntPtr.Zero)
        {
            csFacebookClass.CallStatic("FB_Init");
        }
    }
	
	public static string FB_GetFriends()
	{
		return csFacebookClass != null ? csFacebookClass.CallStatic<string>("FB_GetFriends") : string.Empty;
	}
	
	public static ulong FB_GetUserFBID()
	{
        ulong fbid = 0;

        // Being logged out and an id that does not parse as a ulong both give 0.
        if (FB_IsLoggedIn() && ulong.TryParse(csFacebookClass.CallStatic<string>("FB_GetUserFBID"), out fbid))
        {
            return fbid;
        }
        
        return 0;
	}
	
	public static void FB_LogIn()
    {
        // Log-in creates the Java class on demand when FB_Init has not run or has failed.
        if (csFacebookClass == null || csFacebookClass.GetRawClass() == IntPtr.Zero)
        {
            FB_Init();
        }
        
        if (csFacebookClass != null && csFacebookClass.GetRawClass() != IntPtr.Zero)
        {
			csFacebookClass.CallStatic("FB_LogIn");
        }
    }
	
	public static bool FB_IsLoggedIn()
	{
		return csFacebookClass != null ? csFacebookClass.CallStatic<bool>("FB_IsLoggedIn") : false;
	}
	
	public static bool FB_IsLoadingData()
	{
		return csFacebookClass != null ? csFacebookClass.CallStatic<bool>("FB_IsLoadingData") : false;
	}
	
	public static void FB_LoadProfilePic(string fbid, int size)
    {
        // The download runs on GameRoot.UIRootMain, not on the caller.
        GameRoot.UIRootMain.StartCoroutine(FB_LoadProfilePic_Coroutine(fbid, size));
	}

    static IEnumerator FB_LoadProfilePic_Coroutine(string fbid, int size)
    {
        if (!loadedProfilePictures.ContainsKey(fbid))
        {
            // Add it first, if it doesn't exist yet. This is to prevent double loading pictures that are in progress.
            loadedProfilePictures.Add(fbid, null);

            string url = "https://graph.facebook.com/" + fbid + "/picture?width=" + size + "&height=" + size;
            WWW w = new WWW(url);
            yield return w;

            // Success stores the texture. An error removes the entry, so FB_IsProfilePicRequested
            // turns false and a later call downloads the picture again.
            if (string.IsNullOrEmpty(w.error))
            {
                loadedProfilePictures[fbid] = w.texture;
            }
            else
            {
                loadedProfilePictures.Remove(fbid);
            }
        }
    }

    public static Texture2D FB_GetProfilePicture(string fbid)
    {
        // Returns null both while a download is pending and when the id was never requested or
        // failed; FB_IsProfilePicRequested tells those cases apart.
        if (loadedProfilePictures.ContainsKey(fbid))
        {
            return loadedProfilePictures[fbid];
        }

        return null;
    }

    public static bool FB_IsProfilePicRequested(string fbid)
    {
        // True from the request until a failed download removes the entry.
        return loadedProfilePictures.ContainsKey(fbid);
    }

    #endregion
    
    #region Achievements

    static Dictionary<string, IAchievement> achievements = new Dictionary<string, IAchievement>();
    static bool receivedLoadedAchievementsAtLeastOnce = false;

    // Call this once to setup the UnitySocial to intialze all of its parts and perform all of the necessary setup to
    // work with the Unity social stuff.
    public static void InitializeUnitySocial()
    {
        // Authentication is requested only when the user is not already signed in; on success
        // ProcessAuthentication loads the achievements.
        if (!IsUserAuthenticated())
        {
            Social.localUser.Authenticate(ProcessAuthentication);
        }
    }

    public static void ShowAchievementsUI()
    {
        if (IsUserAuthenticated())
        {
            Social.ShowAchievementsUI();
        }
    }

    public static void ShowLeaderboardsUI(eGameStateType gameType)
    {
        if (IsUserAuthenticated())
        {
            Social.ShowLeaderboardUI();
        }
    }

    // Starts the process to update the pct completion for an achievement
    public static bool AddAchievementProgress(string id, float pctToAdd)
    {
        return ReportAchievementProgress(id, pctToAdd);
    }

	public static void ResetAchievements()
	{
		UnityEngine.SocialPlatforms.GameCenter.GameCenterPlatform.ResetAllAchievements(ResetAchievementsHandler);
	}

    public static void LoadAchievements()
    {
        Social.LoadAchievements(ProcessLoadedAchievements);
    }

    public static bool IsAchievementComplete(string achievementID)
    {
        // An id with no stored entry counts as incomplete, as does one whose stored object is not
        // yet completed.
        foreach (IAchievement achivement in achievements.Values)
        {
            if (achivement.id == achievementID && achivement.completed)
            {
                return true;
            }
        }

        return false;
    }
    #endregion

    #region Leaderboards/Scores
    public static IEnumerator UnitySocial_LoadScores()
    {
        // returned flips inside the LoadScores callback and the loop yields one frame at a time
        // until then; requested keeps a second leaderboard from being created.
        bool returned = false;
        bool requested = false;
        while (!returned)
        {
            if (!requested)
            {
                ILeaderboard leaderboard = Social.CreateLeaderboard();
                leaderboard.id = "highscores";
                requested = true;
                leaderboard.LoadScores(result =>
                {
                    returned = true;
                    // A failed load leaves the previous scores array in place, which is null
                    // before any success.
                    if (result)
                        scores = leaderboard.scores;
                });
            }
            yield return null;
        }
        yield break;
    }

    public static IScore[] UnitySocial_GetScores()
    {
        return scores;
    }

    public static void SubmitHighScore(int score, eGameStateType gameType)
    {
        GameRoot.UIRootMain.StartCoroutine(SubmitHighScore_Coroutine(score, gameType));
    }
  
	static IEnumerator SubmitHighScore_Coroutine(int score, eGameStateType gameType)
    {
        bool succeeded = false;
        bool requested = false;
        // Keeps reporting until the platform says yes or the user is no longer authenticated. For
        // example, a failed first report sets requested back to false, and the next frame reports
        // again.
        while (!succeeded && IsUserAuthenticated())
        {
            if (!requested)
            {
                requested = true;
                Social.ReportScore(score, GameRoot.GetLeaderboardNameForGameType(gameType),
                                   result =>
                {
                    succeeded = result;
                    requested = false;
                });
            }
            yield return null;
        }
    }
    #endregion

    #region Helper Methods

    static void ProcessAuthentication(bool success)
    {
        if (success)
        {
            LoadAchievements();
        }
    }

    public static bool IsUserAuthenticated()
    {
        if (Social.localUser.authenticated)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    // This method attempts to report the percentage completion and returns true if this successful. False
    // indicates an issue and the credit should not be given for this achievement
    static bool ReportAchievementProgress(string id, float progress)
    {
        // When not authenticated this returns false. An already-complete id, or any id before
        // achievements first load, returns true without reporting. An id with no stored entry is
        // added locally with this progress and returns false without reporting. A stored one gets
        // its percentCompleted set and is reported.
        if (IsUserAuthenticated())
        {
            if (!IsAchievementComplete(id) && receivedLoadedAchievementsAtLeastOnce)
            {
                bool achievementLoaded = false;
                IAchievement achievement = null;

                if (achievements.ContainsKey(id))
                {
                    achievement = achievements[id];
                    achievement.percentCompleted = progress;
                    achievementLoaded = true;
                }
                else
                {
                    achievements.Add(id, new Achievement(id, progress));
                    achievementLoaded = false;
                }

                bool success = false;

                if (!achievementLoaded)
                {
                    success = false;
                }
                else
                {
                    achievement.ReportProgress(result => success = result);
                }

                return success;
            }

            return true;
        }
        return false;
    }

	static void ResetAchievementsHandler(bool status)
	{
		// On a successful reset the local cache is emptied before reloading, so
		// ProcessLoadedAchievements cannot merge old progress back in.
		if (status)
		{
			achievements.Clear();
			LoadAchievements();
		}
	}

    // Callback once achievements have finished loading
    static void ProcessLoadedAchievements(IAchievement[] inAchievements)
    {
        // Set even for an empty result, and this is what lets ReportAchievementProgress start
        // reporting.
        receivedLoadedAchievementsAtLeastOnce = true;

        if (inAchievements.Length != 0)
        {
            foreach (IAchievement achievement in inAchievements)
            {
                if (achievement == null)
                {
                    continue;
                }

                if (achievements.ContainsKey(achievement.id))
                {
                    // If the progress returned is less than the local, keep the local. We can't check for "complete" because it's
                    // always set to false from the Google Play API.
                    IAchievement localAchievement = achievements[achievement.id];
                    // The loaded object replaces the local one in the dictionary; only its
                    // progress may be raised to the local value.
                    achievements[achievement.id] = achievement;
                    if (localAchievement.percentCompleted > achievement.percentCompleted)
                    {
                        achievement.percentCompleted = localAchievement.percentCompleted;
                    }
                }
                else
                {
                    achievements.Add(achievement.id, achievement);
                }
            }
        }
    }

    static IAchievement GetAchievement(string achievementID)
    {
        // A linear search by id over the values; since every key equals its achievement's id, it
        // finds the same entry a key lookup would.
        foreach (IAchievement achievement in achievements.Values)
        {
            if (achievement.id == achievementID)
            {
                return achievement;
            }
        }

        return null;
    }
    #endregion
}
