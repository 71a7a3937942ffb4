/*
 * Checks two role commands end to end. Each test registers the Model assembly and the Hotfix
 * assembly, creates a CommandComponent, and looks a command up by its operator code. It then runs
 * that command against a bare player and role, and asserts on the role's profile.
 */
using ETHotfix;
using ETModel;
using Xunit;

namespace Tests
{
    public class PplayTests
    {
        [Fact]
        public void TheRefreshAddressCommandKeepsTheClientsIpAndAddressOnTheProfile()
        {
            DllHelper.RegisterModelAssembly();
            Game.EventSystem.Add("ETHotfix", typeof (CommandComponent).Assembly);
            CommandComponent commands = ComponentFactory.Create<CommandComponent>();
            // Id and Guid come from the same per-test string ("addr1", "tac1"), so each test works
            // on its own player.
            Player player = new Player { Id = "addr1".UID(), Guid = "addr1" };
            // The role starts from an empty DData, so any profile value checked afterwards was set
            // by the command.
            player.Role = new Role(player, new DData());
            RoleCommand command = null;
            Assert.True(commands.TryGetValue(OperatorCode.CMD_REFRESH_ADDRESS, ref command));

            // Arguments are passed as alternating key/value pairs: "ip" then its value, "address"
            // then its value.
            DData result = command.Execute(player, OperatorCode.CMD_REFRESH_ADDRESS, new DData("ip", "10.0.0.7", "address", "Lyon")).GetResult();
            Assert.True(ErrType.IsSuccess(result));
            Assert.Equal("10.0.0.7", player.Role.Profile.Ip);
            Assert.Equal("Lyon", player.Role.Profile.Address);
            // The component is disposed at the end, so the next test creates its own.
            commands.Dispose();
        }

        [Fact]
        public void TheFightAutoCommandSetsTheProfilesTactics()
        {
            DllHelper.RegisterModelAssembly();
            Game.EventSystem.Add("ETHotfix", typeof (CommandComponent).Assembly);
            CommandComponent commands = ComponentFactory.Create<CommandComponent>();
            Player player = new Player { Id = "tac1".UID(), Guid = "tac1" };
            player.Role = new Role(player, new DData());
            RoleCommand command = null;
            Assert.True(commands.TryGetValue(OperatorCode.CMD_SETFIGHTAUTO, ref command));

            DData args = new DData();
            // "types" and "values" are parallel lists: index 0 pairs type 2 with true, which
            // GetTactics(2) reads back below.
            args.Set("types", new System.Collections.Generic.List<int> { 2 });
            args.Set("values", new System.Collections.Generic.List<bool> { true });
            DData result = command.Execute(player, OperatorCode.CMD_SETFIGHTAUTO, args).GetResult();
            Assert.True(ErrType.IsSuccess(result));
            Assert.True(player.Role.Profile.GetTactics(2));
            commands.Dispose();
        }
    }
}
