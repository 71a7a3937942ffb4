using ETHotfix;
using ETModel;
using Xunit;

namespace Tests
{
    public class PcoreTests
    {
        [Fact]
        public void CostEquipTakesNothingBeyondTheAmountHeldAndDropsAnEquipSpentToZero()
        {
            DllHelper.RegisterModelAssembly();
            Game.EventSystem.Add("ETHotfix", typeof (ConfigComponentHelper).Assembly);
            ComponentFactory.Create<ConfigComponent>();
            Player player = new Player { Id = "ce".UID(), Guid = "ce" };
            string index = RadixHelper.UID(7L);
            player.Role = new Role(player, new DData(RedisConst.KEY_USER_EQUIP, new DData(index, new DData("ClassId", 3001, "num", 2))));
            EquipContainer equips = player.Role.Equips;

            equips.CostEquip(7L, 3, "test");
            Assert.Equal(2, equips.Get(7L).Amount);
            equips.CostEquip(7L, 2, "test");
            Assert.Null(equips.Get(7L));
        }
    }
}
