/*
 * Seeds the services with 370 scores and drives the score migration through host calls. It checks
 * how many scores and Facebook-linked scores are grabbed and which page the grab stops on. A
 * second run with an earlier cutoff must read every score.
 */
using System;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    public class MigrationTests
    {
        [Fact]
        public void MigrationReadsPagesNewestFirstAndStopsAtTheFirstScoreOlderThanTheDay()
        {
            var day = new DateTime(2024, 6, 1, 0, 0, 0, DateTimeKind.Utc);
            // Score i is dated i hours before the day when i is below 360, and a year earlier
            // otherwise. Every third score carries an email starting FB; within range that is 0,
            // 3, ..., 357, which gives the 120 Facebook scores.
            using var services = new ServicesRun(Enumerable.Range(0, 370).Select(i => ServicesRun.Score("P" + i, i, "global", 1,
                date: i < 360 ? day.AddHours(-i) : day.AddYears(-1), email: i % 3 == 0 ? "FB" + i : "")).ToArray()).Start();
            using var host = new HostRun(services.Url);
            string output = host.Play("call GameRoot ScoreMigration.InitPlaytomic", "call GameRoot ScoreMigration.MigrateScoresAfter 1 1 2024", "wait 5",
                "call GameRoot ScoreMigration.get_IsGrabbingScores", "call GameRoot ScoreMigration.get_CurrentPage",
                "call GameRoot ScoreMigration.get_ScoresGrabbed", "call GameRoot ScoreMigration.get_FacebookScoresGrabbed", "call GameRoot ScoreMigration.get_ScoreListing",
                "call GameRoot ScoreMigration.MigrateScoresAfter 1 1 2020", "wait 5", "call GameRoot ScoreMigration.get_IsGrabbingScores", "call GameRoot ScoreMigration.get_ScoresGrabbed");

            Assert.Contains("get_IsGrabbingScores\nFalse\n", output);
            Assert.Contains("get_CurrentPage\n3\n", output);
            // Only the 360 scores inside the cutoff are counted, and the first older one ends the
            // grab on page 3.
            Assert.Contains("get_ScoresGrabbed\n360\n", output);
            Assert.Contains("get_FacebookScoresGrabbed\n120\n", output);
            // The last listing holds P350 to P359, each line an index and then the name and score.
            // Names with an email get FB: and the email in front, and P359 is the last line.
            Assert.Contains("get_ScoreListing\n0,P350,350\n1 FB:351,P351,351\n", output);
            Assert.Contains("9,P359,359\n\n> call GameRoot ScoreMigration.MigrateScoresAfter 1 1 2020", output);
            // Every score is newer than 2020: the empty page past the oldest one ends the grab.
            Assert.EndsWith("get_IsGrabbingScores\nFalse\n> call GameRoot ScoreMigration.get_ScoresGrabbed\n370\nHost ended.\n", output);
        }
    }
}
