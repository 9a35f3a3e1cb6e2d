/*
 * Runs the game host against a local services server seeded with scores and checks the
 * leaderboards. A game-over submission appears in rank order with a profane name swapped for one
 * of a set of names. After a Facebook log in, the friends board lists each friend once at their
 * best score. A board that fails while no server runs retries, and fills once the server starts.
 */
using System.Linq;
using Xunit;

namespace Game.Tests
{
    // Leaderboards against the services stand-in.
    public class OnlineTests
    {
        /// <summary>
        /// Puts the steps that lead from the title to the scores screen in front of the test's own
        /// steps.
        /// </summary>
        static string[] ToScores(params string[] then)
        {
            return new[] { "wait 1.5", "click TapScreenButton", "wait 1.5", "click ScoresButton", "wait 2" }.Concat(then).ToArray();
        }

        [Fact]
        public void ScoreSubmittedAtGameOverIsOnTheGlobalBoardBestFirstWithAProfaneNameReplaced()
        {
            using var services = new ServicesRun(ServicesRun.Score("Zed", 500, "global", 2)).Start();
            using var host = new HostRun(services.Url);
            // One shot (key 8 then Space) scores 64, as in PlayTests, and the 25-second wait
            // reaches game over before the name is typed.
            string output = host.Play(HostRun.StartGame("SwatchHard", "wait 3.5", "key Alpha8", "key Space", "wait 25",
                "type NameInput Bastard", "wait 1", "click SubmitButton", "wait 3", "click GlobalButton", "wait 1", "show"));

            string board = HostRun.Screen(output, 0);
            Assert.Contains("GlobalGrid/Score_01/Name: \"1: Zed\"", board);
            Assert.Contains("GlobalGrid/Score_01/Score: \"500\"", board);
            // The typed name is not shown; the entry takes one of these four names instead.
            Assert.Matches("GlobalGrid/Score_02/Name: \"2: (Woolson|Rainbow|Smiles|Unicorn)\"", board);
            Assert.Contains("GlobalGrid/Score_02/Score: \"64\"", board);
        }

        [Fact]
        public void FriendsBoardAfterFacebookLogInListsTheFriendsBestScoresOnly()
        {
            // Bob has two scores and FB2000 is not among the friends. So the board must show Bob
            // once at 900, Ann second, and no third row.
            using var services = new ServicesRun(ServicesRun.Score("FB1002", 900, "facebook", 1, "Bob"), ServicesRun.Score("FB1002", 300, "facebook", 1, "Bob"),
                ServicesRun.Score("FB1003", 500, "facebook", 1, "Ann"), ServicesRun.Score("FB2000", 999, "facebook", 1, "Stranger")).Start();
            using var host = new HostRun(services.Url);
            string output = host.Play(ToScores("click FriendsButton", "wait 1", "show", "click LogInButton", "wait 2", "show"));

            Assert.Contains("StatusLabel: \"Log in to Facebook to view\"", HostRun.Screen(output, 0));
            string board = HostRun.Screen(output, 1);
            Assert.Contains("FriendsGrid/Score_01/Name: \"1: Bob\"", board);
            Assert.Contains("FriendsGrid/Score_01/Score: \"900\"", board);
            Assert.Contains("FriendsGrid/Score_02/Name: \"2: Ann\"", board);
            Assert.DoesNotContain("Score_03", board);
        }

        [Fact]
        public void WithNoServerTheBoardCountsDownAndTheBoardAndPictureLoadOnceTheServerIsUp()
        {
            // Start is not called yet, and the port came from a listener that was closed, so the
            // host's requests fail until services.Start below.
            using var services = new ServicesRun(ServicesRun.Score("Zed", 500, "global", 1));
            using var host = new HostRun(services.Url);
            host.Start();
            foreach (string line in ToScores("click GlobalButton", "click LogInButton", "wait 1")) host.Send(line);
            string failing = host.Send("show");
            string noPicture = host.Send("call UIRoot/PanelFacebook/FacebookRoot/ProfilePic FBProfilePic.get_loaded");
            services.Start();
            // Waits longer than a one-digit countdown, so a retry reaches the server that is now
            // running.
            host.Send("wait 7");
            string board = host.Send("show");
            string picture = host.Send("call UIRoot/PanelFacebook/FacebookRoot/ProfilePic FBProfilePic.get_loaded");

            // The status counts down in single-digit seconds, with or without a plural s.
            Assert.Matches(@"StatusLabel: ""Failed to load high scores,\\n trying again in \d seconds?""", failing);
            Assert.Contains("GlobalGrid/Score_01/Name: \"1: Zed\"", board);
            Assert.DoesNotContain("Failed", board);
            // The profile picture that failed to download is requested again and shown.
            Assert.EndsWith("False\n", noPicture);
            Assert.EndsWith("True\n", picture);
        }
    }
}
