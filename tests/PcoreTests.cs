/*
 * Two tests call game logic directly, with no network. Each registers the model and hotfix
 * assemblies, creates ConfigComponent and builds a Player whose Role comes from DData. Then it
 * calls an equip cost or a refresh-address command and checks the role.
 */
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
            // The equip with id 7 is stored under the key RadixHelper.UID(7L), with 2 held.
            string index = RadixHelper.UID(7L);
            player.Role = new Role(player, new DData(RedisConst.KEY_USER_EQUIP, new DData(index, new DData("ClassId", 3001, "num", 2))));
            EquipContainer equips = player.Role.Equips;

            // Asking for 3 when 2 are held takes nothing, so 2 remain. Spending exactly 2 removes
            // the equip, and Get then returns null.
            equips.CostEquip(7L, 3, "test");
            Assert.Equal(2, equips.Get(7L).Amount);
            equips.CostEquip(7L, 2, "test");
            Assert.Null(equips.Get(7L));
        }

        [Fact]
        public void RefreshAddressKeepsTheClientsIpAndAddressOnTheProfile()
        {
            DllHelper.RegisterModelAssembly();
            Game.EventSystem.Add("ETHotfix", typeof (ConfigComponentHelper).Assembly);
            ComponentFactory.Create<ConfigComponent>();
            Player player = new Player { Id = "ra".UID(), Guid = "ra" };
            player.Role = new Role(player, new DData());
            CMD_REFRESH_ADDRESS command = new CMD_REFRESH_ADDRESS();

            ETTask<DData> task = command.ProcessCommand(player, new DData("ip", "10.0.0.7", "address", "Osaka"));
            // The command completes synchronously, so no update loop is needed.
            Assert.True(task.IsCompleted);
            Assert.Equal(MSGID.REFRESH_ADDRESS, command.GetMsgID());
            Assert.Equal("10.0.0.7", player.Role.Profile.Ip);
            Assert.Equal("Osaka", player.Role.Profile.Address);
        }
    }
}
