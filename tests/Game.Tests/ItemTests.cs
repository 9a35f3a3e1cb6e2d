using Xunit;

namespace Game.Tests
{
    public class ItemTests
    {
        [Fact]
        public void ADroppedWandTappedAndUsedFromTheInventoryKillsAndKeepsItsChargesIntoTheNextRound()
        {
            using var host = new HostRun { Seed = "5" };
            host.Start();
            foreach (string line in HostRun.StartGame("SwatchHard", "wait 3")) host.Send(line);
            foreach (string round in new[] { "ROUND 1 COMPLETE", "ROUND 2 COMPLETE" })
            {
                host.ShootUntil(round);
                host.Send("wait 10");
                host.Send("click NextRoundButton");
                host.Send("wait 4");
            }
            Assert.Contains("item ItemMagicWand at screen", host.ShootUntil("item ItemMagicWand", 10));

            host.Send("tapat MagicWand");
            host.Send("wait 0.5");
            Assert.Contains("kills 13  round 3  streak 12  multiplier x10  item none  inventory [MagicWand x1]", host.Send("show"));
            host.Send("click InventoryButton");
            host.Send("wait 4");
            string used = host.Send("show");
            Assert.Contains("kills 18  round 3", used);
            // The burst's kill texts share the one end point: the first holds it, the rest are dropped.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(used, "KillText"));
            Assert.Contains("InventoryButton/CountLabel: \"x2\"", used);

            // A wand with charges left outlasts the round's end, in the inventory and on the HUD, and still works.
            host.ShootUntil("ROUND 3 COMPLETE");
            host.WaitFor("NextRoundButton/Label");
            host.Send("click NextRoundButton");
            host.Send("wait 4");
            Assert.Contains("inventory [MagicWand x1]", host.Send("show"));
            host.Send("click InventoryButton");
            host.Send("wait 1");
            Assert.Contains("InventoryButton/CountLabel: \"x1\"", host.Send("show"));
        }
    }
}
