/*
 * Checks the game-platform hooks through the host. Entering practice earns an achievement that the
 * achievements view reports at 100%. A reset drops it to 0% and removes it from Social.json. A
 * game over submits its score of 64 to the insane leaderboard.
 */
using System.IO;
using Xunit;

namespace Game.Tests
{
    // Achievements and scores on the device's game platform (Social.json in the data folder).
    public class PlatformTests
    {
        [Fact]
        public void AnAchievementEarnedInPlayReachesAFreshPlatformAndResetClearsIt()
        {
            using var host = new HostRun();
            string output = host.Play("wait 1.5", "click TapScreenButton", "wait 1.5", "click PracticeButton", "wait 3",
                "call UnitySocial.ShowAchievementsUI", "call UnitySocial.ResetAchievements", "call UnitySocial.ShowAchievementsUI");

            // Text before the reset command holds the first achievements view, and text after it
            // holds the second.
            string[] parts = output.Split("> call UnitySocial.ResetAchievements");
            Assert.Contains("[Achievement] LoadedPractice 100%", parts[0]);
            Assert.Contains("[Achievement] LoadedPractice 0%", parts[1]);
            Assert.DoesNotContain("LoadedPractice", File.ReadAllText(Path.Combine(host.DataDir, "Social.json")));
        }

        [Fact]
        public void GameOverSubmitsThePlatformHighScore()
        {
            using var host = new HostRun();
            string output = host.Play(HostRun.StartGame("SwatchHard", "wait 3.5", "key Alpha8", "key Space", "wait 25",
                "type NameInput Eve", "wait 1", "click SubmitMainMenuButton", "wait 3", "call UnitySocial.ShowLeaderboardsUI Insanity"));

            Assert.Contains("[Leaderboard] highscores_insane 64", output);
        }
    }
}
