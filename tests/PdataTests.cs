/*
 * Checks how a role's DrawInfo counts toward its diamond draw guard: the first guard count, how a
 * reset places the next guard from the running total, and when the check fires.
 */
using ETHotfix;
using ETModel;
using Xunit;

namespace Tests
{
    public class PdataTests
    {
        [Fact]
        public void TheDiamondDrawGuaranteeAfterTheFirstOneIsTheTotalPlusTheSecondInterval()
        {
            DllHelper.RegisterModelAssembly();
            Game.EventSystem.Add("ETHotfix", typeof (ConfigComponentHelper).Assembly);
            ComponentFactory.Create<ConfigComponent>();
            Player player = new Player { Id = "dg".UID(), Guid = "dg" };
            player.Role = new Role(player, new DData());
            DrawInfo info = player.Role.DrawInfo;

            Assert.Equal(10, info.GetDiamondGuardTimes());
            info.DiamondTotalTimes = 40;
            info.ResetDiamondGuardTimes();
            // From a total of 40 the next guard is 65, which is 25 further on; adding 25 reaches
            // it, and the next reset moves the guard 30 further, to 95.
            Assert.Equal(65, info.DiamondNextGuardTimes);
            Assert.False(info.CheckDiamondGuard());
            info.AddDiamondTotalTimes(25);
            Assert.True(info.CheckDiamondGuard());
            info.ResetDiamondGuardTimes();
            Assert.Equal(95, info.DiamondNextGuardTimes);
        }
    }
}
