using ETModel;

namespace ETHotfix
{
    public static partial class MazeInfoExtension
    {
        /// <summary>
        /// Whether the node lies next to the one the run stands on. No file shows the board's paths
        /// (MazeInfoExtension.Board), so nodes are taken in their numbered order and a node is next to
        /// the ones numbered one off it (a guess).
        /// </summary>
        public static bool CheckAdjacent(this MazeInfo self, int id)
        {
            return System.Math.Abs(id - self.InNode) == 1;
        }
    }
}
