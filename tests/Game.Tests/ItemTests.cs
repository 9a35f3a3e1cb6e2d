/*
 * Plays the game through a scripted host to check items and their effects. A magic wand dropped in
 * round 3 is tapped into the inventory, used, and carried into the next round with a charge left.
 * A rainbow beam started again while still running ends at the stretch it began with. A gust of
 * wind ends once its practice-dummy target is shot. Each test sends commands, reads back the text
 * the host prints, and asserts on exact labels and counts.
 */
using System.Linq;
using Xunit;

namespace Game.Tests
{
    public class ItemTests
    {
        [Fact]
        public void ADroppedWandTappedAndUsedFromTheInventoryKillsAndKeepsItsChargesIntoTheNextRound()
        {
            // The exact kill, streak and multiplier counts asserted below belong to the run this
            // seed gives.
            using var host = new HostRun { Seed = "5" };
            host.Start();
            foreach (string line in HostRun.StartGame("SwatchHard", "wait 3")) host.Send(line);
            // Clears rounds 1 and 2 the same way, so the wand search below happens in round 3.
            foreach (string round in new[] { "ROUND 1 COMPLETE", "ROUND 2 COMPLETE" })
            {
                host.ShootUntil(round);
                host.Send("wait 10");
                host.Send("click NextRoundButton");
                host.Send("wait 4");
            }
            Assert.Contains("item ItemMagicWand at screen", host.ShootUntil("item ItemMagicWand", 10));

            // Tapping moves the dropped wand into the inventory before it is used, so the HUD then
            // shows no item on screen and one wand held.
            host.Send("tapat MagicWand");
            host.Send("wait 0.5");
            Assert.Contains("kills 13  round 3  streak 12  multiplier x10  item none  inventory [MagicWand x1]", host.Send("show"));
            // Using the wand raises kills from 13 to 18, which is five kills in one burst, and the
            // inventory count label then reads x2.
            host.Send("click InventoryButton");
            host.Send("wait 4");
            string used = host.Send("show");
            Assert.Contains("kills 18  round 3", used);
            // The burst's kill texts share the one end point: the first holds it, the rest are dropped.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(used, "KillText"));
            Assert.Contains("InventoryButton/CountLabel: \"x2\"", used);

            // A wand with charges left outlasts the round's end, in the inventory and on the HUD, and still works.
            host.ShootUntil("ROUND 3 COMPLETE");
            // The next-round button shows only at the end of the round-complete sequence, so the
            // click waits for its label.
            host.WaitFor("NextRoundButton/Label");
            host.Send("click NextRoundButton");
            host.Send("wait 4");
            Assert.Contains("inventory [MagicWand x1]", host.Send("show"));
            // A second use lowers the count label from x2 to x1.
            host.Send("click InventoryButton");
            host.Send("wait 1");
            Assert.Contains("InventoryButton/CountLabel: \"x1\"", host.Send("show"));
        }

        [Fact]
        public void ARainbowBeamRunAgainPartWayEndsWithTheBeamItStartedFrom()
        {
            using var host = new HostRun();
            const string scale = "call Player/RainbowBeamEffect/InnerBeamStretch exSprite.get_scale";
            const string run = "call Player/RainbowBeamEffect ItemEffectRainbowBeam.Run";
            // The beam runs once, runs again one second later while still going, and is then given
            // eight seconds to end; its inner stretch scale is read before the first run and after
            // the end.
            string output = host.Play(HostRun.StartGame("SwatchHard", "wait 3.5", scale, run, "wait 1", run, "wait 8", scale));

            // Each reply follows its echoed command, so splitting on the echo, skipping the text
            // before the first echo and keeping each piece's first line gives the two scale values
            // in order.
            string[] scales = output.Split("> " + scale + "\n").Skip(1).Select(s => s.Split('\n')[0]).ToArray();
            Assert.Equal(scales[0], scales[1]);
            Assert.DoesNotContain("[Exception]", output);
        }

        [Fact]
        public void AGustEndsWhenAPracticeDummyIsShotBeforeTheWaveReachesIt()
        {
            using var host = new HostRun();
            // A Gust of Wind item is spawned by hand and tapped into the inventory. Keys 3 and 9
            // are pressed before the gust is used and Space fires after it. The two show screens
            // fall just before the use and five seconds after it.
            string output = host.Play("wait 1.5", "touches 100 300 200 300 300 300 400 300", "guislide 3", "click TapScreenButton",
                "wait 1.5", "click PlayButton", "wait 2", "click SwatchMedium", "wait 3",
                "call EnemySpawner EnemySpawner.SpawnItem GustOfWind null", "wait 1.5", "tapat GustOfWind", "wait 0.5",
                "key Alpha3", "key Alpha9", "show", "click InventoryButton", "key Space", "wait 5", "show",
                "call GustOfWind ItemGustOfWind.get_WasUsed");

            // The first screen still has the Magenta dummy at 37%, and the second has none left.
            Assert.Contains("wolf Magenta at 37% dummy", HostRun.Screen(output, 0));
            Assert.DoesNotContain("Magenta", HostRun.Screen(output, 1));
            // The used gust is gone; only the prefab of that name answers.
            Assert.Contains("get_WasUsed\nFalse", output);
        }
    }
}
