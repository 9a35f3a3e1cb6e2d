/*
 * Drives the host program through scripts and checks three debug features from the printed
 * screens: the cheat key that speeds up time, the four-finger debug panel, and pushing and popping
 * the ArcadeComplete state. Each test reads game times and label texts from the output of its show
 * commands.
 */
using Xunit;

namespace Game.Tests
{
    public class DebugTests
    {
        /// <summary>
        /// Subtracting two of these gives the game time that passed over the wait between the two
        /// show commands.
        /// </summary>
        static float Time(string output, int show)
        {
            return HostRun.Time(HostRun.Screen(output, show));
        }

        [Fact]
        public void CheatKeyRunsTimeFasterOnceTheCheatManagerIsEnabled()
        {
            using var host = new HostRun();
            string output = host.Play("key M", "show", "wait 1", "show",
                "set CheatManager CheatManager.enabled true", "key M", "show", "wait 1", "show");

            // Before the cheat manager is enabled, key M changes nothing and a wait of 1 adds one
            // second of game time. Afterwards the same wait adds three seconds. Both checks are
            // rounded to one decimal place.
            Assert.Equal(1, Time(output, 1) - Time(output, 0), 1);
            Assert.Equal(3, Time(output, 3) - Time(output, 2), 1);
        }

        [Fact]
        public void FourFingersOnTheRightHalfShowTheSpawnerInfo()
        {
            using var host = new HostRun();
            // The four touches arrive together in one command, and the second screen comes half a
            // second later.
            string output = host.Play(HostRun.StartGame("SwatchHard", "wait 2", "show",
                "touches 600 300 700 300 800 300 900 300", "wait 0.5", "show"));

            Assert.DoesNotContain("PanelDebug/EncounterLabel", HostRun.Screen(output, 0));
            Assert.Contains("PanelDebug/FPSLabel: \" 60.00\"", HostRun.Screen(output, 1));
            Assert.Contains("PanelDebug/EncounterLabel: \"InsanityRamp1 : Loop round number = 0", HostRun.Screen(output, 1));
            Assert.Contains("PanelDebug/SpeedLabel: \"Playtime spd factor = ", HostRun.Screen(output, 1));
        }

        [Fact]
        public void ArcadeCompletePushedShowsItsPanelAndPausesUntilPopped()
        {
            using var host = new HostRun();
            string output = host.Play("wait 1", "call GameStateManager.PushGameState ArcadeComplete", "show", "wait 1", "show",
                "call GameStateManager.PopGameState", "wait 1", "show");

            string pushed = HostRun.Screen(output, 0);
            Assert.Contains("states: Title > ArcadeComplete  (focused: ArcadeComplete)", pushed);
            Assert.Contains("PanelArcadeComplete/KillsLabel: \"Kills: 0\"", pushed);
            // Equal times across a wait of 1 show that game time stands still while ArcadeComplete
            // is pushed. After the pop, more than 0.9 seconds pass in the next wait.
            Assert.Equal(Time(output, 0), Time(output, 1));
            Assert.Contains("states: Title  (focused: Title)", HostRun.Screen(output, 2));
            Assert.DoesNotContain("PanelArcadeComplete", HostRun.Screen(output, 2));
            Assert.True(Time(output, 2) > Time(output, 1) + 0.9f);
        }
    }
}
