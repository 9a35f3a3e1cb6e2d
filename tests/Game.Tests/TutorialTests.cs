/*
 * Walks the tutorial and practice modes. The tutorial runs through reset, an item tap and its use
 * to a completion panel, whose Play starts a game with a zero score. Practice refuses a locked
 * swatch and gives an unlocked swatch's dummy, which that colour's mix kills. A new swatch takes
 * the extra dummy away.
 */
using Xunit;

namespace Game.Tests
{
    public class TutorialTests
    {
        [Fact]
        public void TheTutorialRunsToItsCompletionPanelAndTheNextGameShowsItsScore()
        {
            using var host = new HostRun();
            host.Start();
            foreach (string line in new[] { "wait 1.5", "click TapScreenButton", "wait 1.5", "click TutorialButton", "wait 3" }) host.Send(line);
            // Shoots until a Black wolf appears, and expects the reset prompt on that screen.
            Assert.Contains("PRESS RESET", host.ShootUntil("Black at", 12));
            host.Send("click ResetButton");
            host.Send("key Space");
            host.Send("wait 2");
            Assert.Contains("ITEMS you can TAP", host.Send("show"));
            host.Send("tapat Lightning");
            host.Send("wait 0.5");
            host.Send("click InventoryButton");
            host.Send("wait 3");
            string complete = host.Send("show");
            Assert.Contains("PanelHowToPlayComplete/PlayButton/Label: \"PLAY\"", complete);
            // No wolf line is left once the completion panel shows.
            Assert.DoesNotContain(" at ", complete);

            host.Send("click UIRoot/PanelHowToPlayComplete/PlayButton");
            host.Send("wait 4");
            string game = host.Send("show");
            Assert.Contains("states: Challenge  (focused: Challenge)", game);
            Assert.Contains("ScoreAnchor/ScoreRoot/ScoreLabel: \"0\"", game);
        }

        [Fact]
        public void PracticeGivesAnUnlockedSwatchsDummyThatItsMixKillsRefusesALockedOneAndANewSwatchRemovesTheExtraDummy()
        {
            using var host = new HostRun();
            string output = host.Play("wait 1.5", "click TapScreenButton", "wait 1.5", "click PracticeButton", "wait 3",
                "click ColorSwatch_00", "show", "click ColorSwatch_04", "wait 1", "show", "key Alpha6", "key Alpha9", "key Space", "show",
                "wait 2", "show", "click ColorSwatch_05", "show");

            // Swatch 00 is locked. Swatch 04 shows Cyan with a Cyan dummy, which keys 6 and 9 and
            // then Space kill.
            Assert.Contains("PanelPractice/ExplanationLabel: \"NOT YET UNLOCKED!\"", HostRun.Screen(output, 0));
            Assert.Contains("PanelPractice/ExplanationLabel: \"CYAN\"", HostRun.Screen(output, 1));
            Assert.Contains("wolf Cyan at", HostRun.Screen(output, 1));
            Assert.DoesNotContain("wolf", HostRun.Screen(output, 2));
            // After a kill the dummy comes back with an extra one, which a new swatch removes.
            Assert.Equal(2, HostRun.Screen(output, 3).Split("  wolf ").Length - 1);
            // Swatch 05 brings the count back to one wolf, its own Yellow dummy.
            Assert.Equal(1, HostRun.Screen(output, 4).Split("  wolf ").Length - 1);
            Assert.Contains("wolf Yellow at", HostRun.Screen(output, 4));
            Assert.DoesNotContain("[Exception]", output);
        }
    }
}
