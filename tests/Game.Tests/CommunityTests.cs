/*
 * Checks the Community user registry and its best-score query. CreateOrGetUser reports true only
 * when it makes a new user. GetMaximumStatisticInt ranks entries from all users, highest first,
 * and cuts the list to the count asked for.
 */
using System.Linq;
using Elsalia.Social;
using Xunit;

namespace Game.Tests
{
    public class CommunityTests
    {
        [Fact]
        public void BestScoresComeFirstAcrossUsersAndAreCut()
        {
            var community = new Community();
            User ann = null, bob = null;
            community.CreateOrGetUser("Ann", ref ann);
            community.CreateOrGetUser("Bob", ref bob);
            ann.AddStatistic("Score", 950, 1);
            ann.AddStatistic("Score", 920, 1);
            bob.AddStatistic("Score", 900, 2);
            bob.AddStatistic("Kills", 7);

            var results = community.GetMaximumStatisticInt("Score", 2);

            // Both of Ann's scores, 950 and 920, beat Bob's 900, so the top two are hers. With a
            // limit of 10, all three Score entries come back and the Kills entry is left out.
            Assert.Equal(new[] { "Ann", "Ann" }, results.Select(r => r.user.name));
            Assert.Equal(3, community.GetMaximumStatisticInt("Score", 10).Length);
        }

        [Fact]
        public void AnExistingNameGivesBackItsUser()
        {
            var community = new Community();
            User first = null, again = null;
            Assert.True(community.CreateOrGetUser("Ann", ref first));
            Assert.False(community.CreateOrGetUser("Ann", ref again));
            Assert.Same(first, again);
            Assert.Same(community, Community.Active);
        }
    }
}
