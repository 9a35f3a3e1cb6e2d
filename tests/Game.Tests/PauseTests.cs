/*
 * Checks the pause panel. Continue hides its buttons and lets game time run again, and Main Menu
 * returns to the main-menu state. A mute set there is kept by a second session. A time-scale
 * request ends cleanly after its requester is destroyed.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PauseTests
    {
        const string Continue = "UIRoot/PanelPause/PausedRoot/ContinueButton";

        [Fact]
        public void ContinueHidesThePausedButtonsAndTimeRunsAgain()
        {
            using var host = new HostRun();
            // The screen before the pause and the paused one a second later show the same time, so
            // the clock stands still while paused. After Continue the time moves on, and a second
            // Continue click finds the button inactive.
            string output = host.Play(HostRun.StartGame("SwatchMedium", "wait 3", "show", "click PauseButton", "wait 1", "show",
                "click " + Continue, "wait 1.5", "show", "click " + Continue));

            Assert.DoesNotContain("CONTINUE", HostRun.Screen(output, 0));
            string paused = HostRun.Screen(output, 1);
            Assert.Contains("PausedRoot/ContinueButton/Label: \"CONTINUE\"", paused);
            Assert.Equal(HostRun.Time(HostRun.Screen(output, 0)), HostRun.Time(paused));
            string resumed = HostRun.Screen(output, 2);
            Assert.DoesNotContain("CONTINUE", resumed);
            Assert.NotEqual(HostRun.Time(paused), HostRun.Time(resumed));
            Assert.Contains(Continue + " is not active", output);
        }

        [Fact]
        public void MainMenuFromThePauseLeavesTheGame()
        {
            using var host = new HostRun();
            string screen = host.Play(HostRun.StartGame("SwatchMedium", "wait 3", "click PauseButton", "wait 1",
                "click UIRoot/PanelPause/PausedRoot/MainMenuButton", "wait 3", "show"));

            Assert.Contains("states: MainMenu  (focused: MainMenu)", screen);
            Assert.Contains("PlayButton/Label: \"PLAY\"", screen);
            Assert.DoesNotContain("MAIN MENU", screen);
        }

        [Fact]
        public void MuteFromThePauseIsRememberedByANewHost()
        {
            using var host = new HostRun();
            string first = host.Play(HostRun.StartGame("SwatchMedium", "wait 3", "click PauseButton", "wait 1", "click VolumeButton", "show"));
            // The second Play starts again from the title on the same host, so the sound setting
            // must outlast the first session.
            string second = host.Play("wait 1.5", "click TapScreenButton", "wait 1.5", "show");

            Assert.Contains("sound: off", HostRun.Screen(first, 0));
            Assert.Contains("states: MainMenu", second);
            Assert.Contains("sound: off", second);
        }

        [Fact]
        public void EndingASlowdownWhoseRequesterIsDestroyedBringsBackFullSpeed()
        {
            PlayerLoop.Reset();
            var requester = new GameObject("Slowdown");
            var request = TimeManager.RequestTimeScale(0.5f, requester);
            Assert.Equal(0.5f, Time.timeScale);

            Object.Destroy(requester);
            // Destroy takes effect at the end of a frame, so one frame runs first; the request is
            // then ended with its requester already gone.
            PlayerLoop.RunFrame();
            TimeManager.EndTimeRequest(request);
            Assert.Equal(1f, Time.timeScale);
        }
    }
}
