/*
 * Plays whole games through the host and checks the game-over screens. On hard, entering a name
 * puts the score on the local board and writes it to the community file and the player prefs. On
 * easy, the game ends on its own panel, whose play-again button offers the tutorial only after a
 * game without points.
 */
using System.IO;
using Xunit;

namespace Game.Tests
{
    public class GameOverTests
    {
        [Fact]
        public void NameEntrySavesTheScoreToTheLocalBoard()
        {
            using var host = new HostRun();
            // HostRun runs with seed 1 by default, so the script plays out the same way each time.
            // Alpha8 and Space fire one half-blue shot, and then 25 seconds pass before the name
            // entry.
            string output = host.Play(HostRun.StartGame("SwatchHard",
                "wait 3.5", "key Alpha8", "key Space", "wait 25", "show",
                "type NameInput Eve", "wait 1", "click SubmitButton", "wait 3", "show", "click ChallengeButton", "wait 1", "show",
                "key Escape", "key Escape", "wait 6", "show"));

            string entry = HostRun.Screen(output, 0);
            Assert.Contains("states: Insanity > GameOver", entry);
            Assert.Contains("ScoreLabel: \"You got 64 points!\"", entry);
            Assert.Contains("ReportLabel: \"Kills 2 - Round 0 - Longest Streak 1\"", entry);
            string board = HostRun.Screen(output, 1);
            Assert.Contains("LocalGrid/Score_01/Name: \"1: Eve\"", board);
            Assert.Contains("LocalGrid/Score_01/Score: \"64\"", board);
            // The third screen, reached through ChallengeButton, shows no Score_01 row.
            Assert.DoesNotContain("Score_01", HostRun.Screen(output, 2));
            // Escape pressed twice on the list plays again once.
            Assert.Contains("states: Insanity  (focused: Insanity)", HostRun.Screen(output, 3));
            // The saved files live in this run's own DataDir, so finding the name there shows it
            // came from this game.
            Assert.Contains("Eve", File.ReadAllText(Path.Combine(host.DataDir, "Community.xml")));
            Assert.Contains("\"LastEnteredName\":\"Eve\"", File.ReadAllText(Path.Combine(host.DataDir, "PlayerPrefs.json")));
        }

        [Fact]
        public void EasyModeEndsOnItsOwnPanelWhereOnlyAGameWithoutPointsOffersTheTutorial()
        {
            using var host = new HostRun();
            // The first easy game waits 40 seconds without firing. The second fires one full-red
            // shot with Alpha3 and Space before waiting.
            string output = host.Play(HostRun.StartGame("SwatchEasy", "wait 40", "show",
                "click UIRoot/PanelGameOverEasy/ButtonRoot/MainMenuButton", "wait 3", "click PlayButton", "wait 2", "click SwatchEasy",
                "wait 3", "key Alpha3", "key Space", "wait 40", "show"));

            string screen = HostRun.Screen(output, 0);
            Assert.Contains("states: Easy > GameOver", screen);
            Assert.Contains("PanelGameOverEasy", screen);
            Assert.Contains("Good try!", screen);
            Assert.Contains("PlayAgainButton/Label: \"TUTORIAL\"", screen);
            Assert.DoesNotContain("PanelNameEntry", screen);
            string again = HostRun.Screen(output, 1);
            Assert.Contains("You got 5 points!", again);
            // Scoring five points in the second game turns the button back to PLAY AGAIN.
            Assert.Contains("PlayAgainButton/Label: \"PLAY AGAIN\"", again);
        }
    }
}
