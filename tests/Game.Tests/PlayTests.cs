/*
 * Plays short scripted games and checks the HUD line. A kill, a second kill and a miss move score,
 * streak and multiplier. A notification shown over another leaves the later one on screen, and a
 * multiplier label dropped mid-pop settles upright at scale 1. Clearing a round runs the
 * round-complete sequence, and the next round pays its bonus before its button shows.
 */
using Xunit;

namespace Game.Tests
{
    public class PlayTests
    {
        [Fact]
        public void MatchingBeamKillsAndRaisesTheMultiplierWhileAMissBreaksTheStreak()
        {
            using var host = new HostRun();
            // A reset multiplier is the neutral x1, so the first kill still scores.
            string output = host.Play(HostRun.StartGame("SwatchHard",
                "wait 3.5", "show", "call Player Player.ResetMultiplier", "key Alpha8", "key Space", "wait 1.5", "show",
                "key Alpha9", "key Space", "wait 1.5", "show", "key Alpha6", "key Space", "wait 1.5", "show"));

            // Key 8 then Space kills the Dark Blue wolf, and from the reset x1 this gives score
            // 64, streak 1 and x2.
            Assert.Contains("wolf Dark Blue at", HostRun.Screen(output, 0));
            Assert.Contains("camera: (0, -0) size 507", HostRun.Screen(output, 0));
            Assert.Contains("background: War  music: GamePlay", HostRun.Screen(output, 0));
            string afterKill = HostRun.Screen(output, 1);
            Assert.Contains("colour Black  health 1  score 64  kills 2  round 1  streak 1  multiplier x2", afterKill);
            Assert.DoesNotContain("wolf Dark Blue at", afterKill);
            // A second kill with key 9 adds 32 to reach 96, with streak 2 and x3. The miss with
            // key 6 leaves the score at 96 but returns streak 0 and x1.
            Assert.Contains("score 96  kills 3  round 1  streak 2  multiplier x3", HostRun.Screen(output, 2));
            Assert.Contains("score 96  kills 3  round 1  streak 0  multiplier x1", HostRun.Screen(output, 3));
            Assert.DoesNotContain("[Exception]", output);
        }

        [Fact]
        public void ALaterNoticeKeepsItsTimeAndALabelWhoseMultiplierFallsMidPopEndsUprightAtItsOwnSize()
        {
            using var host = new HostRun();
            const string Hud = "call UIRoot/PanelPlay HUDController.", Label = "call UIRoot/PanelPlay/ScoreAnchor/ScoreRoot/MultiplierLabel ";
            // SECOND is shown 0.8 seconds after FIRST and read 0.6 seconds later. The multiplier
            // goes to 2 and back to 1 five frames into its pop, and the label's scale and angles
            // are read a second after that.
            string output = host.Play(HostRun.StartGame("SwatchHard", "wait 3.5",
                Hud + "ShowNotification FIRST", "wait 0.8", Hud + "ShowNotification SECOND", "wait 0.6", "show",
                Hud + "UpdateMultiplier 2", "frames 5", Hud + "UpdateMultiplier 1", "wait 1",
                Label + "TweenScale.get_scale", Label + "UnityEngine.Transform.get_localEulerAngles"));

            Assert.Contains("NotificationLabel: \"SECOND\"", HostRun.Screen(output, 0));
            Assert.Contains("get_scale\n(1.0, 1.0, 1.0)", output);
            Assert.Contains("get_localEulerAngles\n(0.0, 0.0, 0.0)", output);
        }

        [Fact]
        public void ClearingTheEncounterCompletesTheRoundAndTheNextRoundsSequencePaysBeforeItsButton()
        {
            using var host = new HostRun();
            host.Start();
            foreach (string line in HostRun.StartGame("SwatchHard", "wait 3")) host.Send(line);
            string screen = host.ShootUntil("ROUND 1 COMPLETE");

            // While the round-complete sequence runs, the state stack reads Insanity,
            // SwitchBackgrounds, NextRound; after Next Round only Insanity is left and focused.
            Assert.True(screen.Contains("states: Insanity > SwitchBackgrounds > NextRound"), screen);
            screen = host.WaitFor("NextRoundButton/Label");
            Assert.Contains("RoundBonusPointsLabel: \"+", screen);
            host.Send("click NextRoundButton");
            host.Send("wait 4");
            screen = host.Send("show");
            Assert.True(screen.Contains("states: Insanity  (focused: Insanity)"), screen);
            Assert.Contains("round 2", screen);

            // Round 2's sequence starts without round 1's bonus and button, and pays before NEXT ROUND shows.
            screen = host.ShootUntil("ROUND 2 COMPLETE");
            Assert.DoesNotContain("NextRoundButton", screen);
            Assert.DoesNotContain("BonusPointsLabel", screen);
            string next = host.WaitFor("NextRoundButton/Label");
            // The score when round 2 completes is below the score once its button shows, so the
            // bonus is added during the sequence.
            Assert.True(Score(next) > Score(screen), next);
        }

        /// <summary>
        /// Reads the number after two spaces and "score", for example 96 from "  score 96  kills
        /// 3". A screen without it makes int.Parse throw, which fails the test.
        /// </summary>
        static int Score(string screen)
        {
            return int.Parse(System.Text.RegularExpressions.Regex.Match(screen, @"  score (\d+)").Groups[1].Value);
        }
    }
}
