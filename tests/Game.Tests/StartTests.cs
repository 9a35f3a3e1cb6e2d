/*
 * Drives the opening screens. A tap on the title leads to the main menu, and Play leads to the
 * difficulty picker. A click too soon after Play is ignored. Escape steps back from the picker to
 * the main menu, then the title, and then quits.
 */
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void TapOnTheTitleOpensTheMainMenuWhoseButtonsRespond()
        {
            using var host = new HostRun();
            string output = host.Play("wait 1.5", "click TapScreenButton", "wait 1.5", "show", "click PlayButton", "wait 2", "show");

            Assert.Contains("states: MainMenu  (focused: MainMenu)", HostRun.Screen(output, 0));
            Assert.Contains("camera: (-335, 60) size 227", HostRun.Screen(output, 0));
            Assert.Contains("PanelMainMenu/ButtonRoot/PlayButton/Label: \"PLAY\"", HostRun.Screen(output, 0));
            Assert.Contains("states: ChallengeOptions", HostRun.Screen(output, 1));
            Assert.Contains("SwatchHard/Label: \"INSANITY\"", HostRun.Screen(output, 1));
        }

        [Fact]
        public void PickerIgnoresEarlyClicksAndEscapeWalksBackToQuit()
        {
            using var host = new HostRun();
            // SwatchHard is clicked only 0.4 seconds after Play, and the picker is still focused
            // two seconds later.
            string output = host.Play("wait 1.5", "key Return", "wait 1.5", "click PlayButton", "wait 0.4", "click SwatchHard", "wait 2", "show",
                "key Escape", "wait 1.5", "show", "key Escape", "wait 1.5", "show", "key Escape", "show");

            Assert.Contains("states: ChallengeOptions  (focused: ChallengeOptions)", HostRun.Screen(output, 0));
            Assert.Contains("states: MainMenu  (focused: MainMenu)", HostRun.Screen(output, 1));
            Assert.Contains("states: Title  (focused: Title)", HostRun.Screen(output, 2));
            Assert.Contains("Application quit.", output);
            // Four show commands are sent but only three are echoed, so the one after the quit is
            // not run.
            Assert.Equal(3, output.Split("> show").Length - 1);
        }
    }
}
