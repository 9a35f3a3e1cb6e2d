// Stand-in for the Android Facebook bridge class FacebookManager: a local user and friend list from settings.
using System;

public static class FacebookManager
{
    // Settings: GAME_FB_USER (the user's id) and GAME_FB_FRIENDS (friend ids, comma separated).
    static string userId = string.Empty;
    static string friends = string.Empty;
    static bool loggedIn = false;

    static string Setting(string name, string fallback)
    {
        string value = Environment.GetEnvironmentVariable(name);
        return value == null ? fallback : value.Trim();
    }

    static void LoadData()
    {
        userId = Setting("GAME_FB_USER", "1001");
        friends = Setting("GAME_FB_FRIENDS", "1002,1003");
    }

    public static void FB_Init() { LoadData(); }

    public static void FB_LogIn()
    {
        LoadData();
        loggedIn = true;
    }

    public static bool FB_IsLoggedIn() { return loggedIn; }

    // Loading is done at once in FB_Init / FB_LogIn.
    public static bool FB_IsLoadingData() { return false; }

    // Friend ids as "id,id,id"; empty until loaded.
    public static string FB_GetFriends() { return friends; }

    // The user's id as a decimal string; empty while logged out.
    public static string FB_GetUserFBID() { return loggedIn ? userId : string.Empty; }
}
