// Stand-in for the Unity engine's Social API: a plain local platform with the game's configured achievements, whose progress and scores live in a file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface IAchievement
    {
        string id { get; set; }
        double percentCompleted { get; set; }
        bool completed { get; }
        void ReportProgress(Action<bool> callback);
    }

    public interface IScore
    {
        string leaderboardID { get; }
        long value { get; }
    }

    public interface ILeaderboard
    {
        string id { get; set; }
        IScore[] scores { get; }
        void LoadScores(Action<bool> callback);
    }

    // The local platform's saved data.
    internal class LocalPlatformData
    {
        public Dictionary<string, double> Achievements { get; set; } = new Dictionary<string, double>();
        public List<KeyValuePair<string, long>> Scores { get; set; } = new List<KeyValuePair<string, long>>();

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "Social.json"); } }

        internal static LocalPlatformData Load()
        {
            return File.Exists(FilePath) ? JsonSerializer.Deserialize<LocalPlatformData>(File.ReadAllText(FilePath)) : new LocalPlatformData();
        }

        internal void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(this)); }

        static string[] configured;

        // The achievement ids set up for the game on the platform: SocialPlatform.json beside the build, read once.
        internal static string[] ConfiguredAchievements()
        {
            if (configured != null) return configured;
            string path = Path.Combine(AppContext.BaseDirectory, "SocialPlatform.json");
            return configured = File.Exists(path) ? JsonSerializer.Deserialize<string[]>(File.ReadAllText(path)) : new string[0];
        }

        // Each configured achievement at its progress (0 when none).
        internal IAchievement[] AchievementList()
        {
            return ConfiguredAchievements().Select(id => (IAchievement)new Achievement(id, Achievements.TryGetValue(id, out double p) ? p : 0)).ToArray();
        }
    }

    internal class LocalUser : ILocalUser
    {
        public bool authenticated { get; private set; }
        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            callback(true);
        }
    }

    internal class LocalScore : IScore
    {
        public string leaderboardID { get; set; }
        public long value { get; set; }
    }

    internal class LocalLeaderboard : ILeaderboard
    {
        public string id { get; set; }
        public IScore[] scores { get; private set; } = new IScore[0];
        public void LoadScores(Action<bool> callback)
        {
            scores = LocalPlatformData.Load().Scores.Where(s => s.Key == id).OrderByDescending(s => s.Value)
                .Select(s => (IScore)new LocalScore { leaderboardID = s.Key, value = s.Value }).ToArray();
            callback(true);
        }
    }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    public class Achievement : IAchievement
    {
        public Achievement(string id, double percentCompleted) { this.id = id; this.percentCompleted = percentCompleted; }
        public string id { get; set; }
        public double percentCompleted { get; set; }
        public bool completed { get { return percentCompleted >= 100.0; } }

        public void ReportProgress(Action<bool> callback) { Social.ReportProgress(id, percentCompleted, callback); }
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    public static class GameCenterPlatform
    {
        /// <summary>
        /// This clears the progress saved in the local Social.json instead of resetting
        /// achievements on Game Center.
        /// </summary>
        public static void ResetAllAchievements(Action<bool> callback)
        {
            var data = LocalPlatformData.Load();
            data.Achievements.Clear();
            data.Save();
            callback(true);
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        static readonly LocalUser user = new LocalUser();

        public static ILocalUser localUser { get { return user; } }

        public static void LoadAchievements(Action<IAchievement[]> callback)
        {
            callback(LocalPlatformData.Load().AchievementList());
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            // The platform takes progress only for the achievements set up for the game.
            if (!LocalPlatformData.ConfiguredAchievements().Contains(achievementID)) { if (callback != null) callback(false); return; }
            var data = LocalPlatformData.Load();
            data.Achievements.TryGetValue(achievementID, out double before);
            data.Achievements[achievementID] = Math.Max(before, progress);
            data.Save();
            if (callback != null) callback(true);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            var data = LocalPlatformData.Load();
            data.Scores.Add(new KeyValuePair<string, long>(board, score));
            data.Save();
            if (callback != null) callback(true);
        }

        public static ILeaderboard CreateLeaderboard() { return new LocalLeaderboard(); }

        public static void ShowAchievementsUI()
        {
            // This prints each configured achievement with its percent instead of showing Unity's
            // achievements view.
            foreach (var a in LocalPlatformData.Load().AchievementList()) Console.WriteLine("[Achievement] " + a.id + " " + a.percentCompleted + "%");
        }

        public static void ShowLeaderboardUI()
        {
            // This prints every saved score from all leaderboards together, highest first, instead
            // of showing a leaderboard view.
            foreach (var s in LocalPlatformData.Load().Scores.OrderByDescending(s => s.Value)) Console.WriteLine("[Leaderboard] " + s.Key + " " + s.Value);
        }
    }
}
