/*
 * Checks that the maze hospital command, given a node id, moves the role onto that node and
 * changes that node's state.
 */
using ETHotfix;
using ETModel;
using Xunit;

namespace Tests
{
    public class CampwarTests
    {
        [Fact]
        public void TheMazeHospitalCommandMovesTheRoleOntoTheHospitalNode()
        {
            DllHelper.RegisterModelAssembly();
            Player player = new Player { Id = "mh".UID(), Guid = "mh" };
            player.Role = new Role(player, new DData());
            player.MazeInfo.RefreshTime = DateMgr.Game.GetDayStartTime();
            // Node 5 exists before the command runs; the asserts then read it back through
            // GetNode(5) and expect state 1.
            player.MazeNodeContainer.New("5", new DData { { "t", 4 }, { "s", 0 } });

            ETTask<DData> task = new CMD_MAZE_HOSPITAL_TO_POINT().ProcessCommand(player, new DData("id", 5));

            Assert.True(ErrType.IsSuccess(task.GetResult()));
            Assert.Equal(5, player.MazeInfo.InNode);
            Assert.Equal(1, player.MazeNodeContainer.GetNode(5).NodeState);
        }
    }
}
