using Xunit;

namespace Game.Tests
{
    public class ItemTests
    {
        [Fact]
        public void ADroppedShieldTappedAndUsedFromTheInventoryTakesTheNextBite()
        {
            using var host = new HostRun();
            host.Start();
            foreach (string line in HostRun.StartGame("SwatchHard", "wait 3")) host.Send(line);
            host.ShootUntil("ROUND 1 COMPLETE");
            host.WaitFor("NextRoundButton/Label");
            host.Send("click NextRoundButton");
            host.Send("wait 4");
            host.ShootUntil("ROUND 2 COMPLETE");
            host.WaitFor("NextRoundButton/Label");
            host.Send("click NextRoundButton");
            host.Send("wait 4");
            string drop = host.ShootUntil("item ItemShield", 10);

            host.Send("tapat Shield");
            host.Send("wait 0.5");
            string held = host.Send("show");
            Assert.True(held.Contains("inventory [Shield x1]"), drop + held);
            host.Send("click InventoryButton");
            host.Send("wait 0.5");
            string shielded = host.Send("show");
            Assert.Contains("item none (shielded)  inventory []", shielded);
            host.Send("wait 4");
            string bitten = host.Send("show");
            Assert.Contains("health 1", bitten);
            Assert.DoesNotContain("shielded", bitten);
        }
    }
}
