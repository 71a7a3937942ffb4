using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The maze's run and its storeys' nodes. No file shows the board the client draws, so its
    /// layout here is a guess built from what the node commands count: each storey holds six
    /// boxes (CMD_MAZE_REWORD_POINT ends the storey at the sixth), six empty nodes for its six
    /// battles (CMD_MAZE_NULL_POINT meets them there), one pub (three pets a storey), one secret
    /// shop, one hospital and one relic node, numbered from 1 in an order drawn from the run's
    /// seed; the storey 3 boss comes as node 11 after the storey (CMD_MAZE_STOREY_REWARD).
    /// </summary>
    public static partial class MazeInfoExtension
    {
        // Guessed node type numbers beside the named ones: empty 0, box 3, hospital 4 (as the
        // node commands check them).
        private static readonly int[] s_StoreyNodes =
        {
            3, 3, 3, 3, 3, 3, 0, 0, 0, 0, 0, 0,
            (int)MazeNodeType.Pub, (int)MazeNodeType.SecretShop, 4, (int)MazeNodeType.Remains
        };

        /// <summary>
        /// A new run from the day's start: a new seed, the first storey laid out, the run's
        /// progress, relics, rewards and teams cleared.
        /// </summary>
        public static async ETTask RefreshData(this MazeInfo self, Player player)
        {
            self.RefreshDataEx(player);
            self.RefreshNodes();
            await ETTask.CompletedTask;
        }

        /// <summary>
        /// The run's data started again (without laying out a storey), as CMD_MAZE_ASSISTANT does
        /// before it credits the whole run.
        /// </summary>
        public static void RefreshDataEx(this MazeInfo self, Player player)
        {
            MatchTeamComponent.Instance.Remove(self.BaseTeamIndex);
            self.BaseTeamIndex = null;
            self.RandomSeed = IdGenerater.GenerateId();
            self.RefreshTime = DateMgr.Game.GetDayStartTime();
            self.MaxPower = player.MaxPower;
            self.InStorey = 1;
            self.InNode = 0;
            self.IsWin = false;
            self.EnemyData = null;
            self.PlayerData = new DData();
            self.DieData = new DData();
            self.NoBattleData = new DData();
            self.RewardData = new DData();
            self.Remains = new List<int>();
            self.WinCureRemains = new List<int>();
            self.BattleBuffCount = 0;
            self.SetBoolean("p28", false);
            self.ClearBoxRecord();
        }

        /// <summary>
        /// Lays out the storey the run is on (InStorey) and starts its counters again.
        /// </summary>
        public static void RefreshNodes(this MazeInfo self)
        {
            MazeNodeContainer nodes = self.Domain.MazeNodeContainer;
            nodes.Clear();
            List<int> types = new List<int>(s_StoreyNodes);
            types.SortRandom(new RandomX(self.RandomSeed + self.InStorey));
            for (int i = 0; i < types.Count; ++i)
            {
                nodes.New((i + 1).ToString(), new DData() { { "t", types[i] }, { "s", (int)MazeNodeState.Default } });
            }

            self.InNode = 0;
            self.BattleCount1 = 0;
            self.BattleCount2 = 0;
            self.BoxCount = 0;
            // As CMD_MAZE_NULL_POINT starts its odds again after a battle.
            self.BattleProb = 3;
        }

        /// <summary>
        /// A node may be clicked unless a battle met on the current node is still to be fought.
        /// No file shows which nodes lie next to which, so the board's paths are not checked.
        /// </summary>
        public static bool CheckCanClick(this MazeInfo self, int id)
        {
            MazeNodeEns current = self.Domain.MazeNodeContainer.GetNode(self.InNode);
            if (current == null || current.Index == id.ToString())
            {
                return true;
            }

            bool battle = current.NodeType == (int)MazeNodeType.Battle || current.NodeType == (int)MazeNodeType.Boss;
            return !(battle && current.NodeState == (int)MazeNodeState.Active);
        }

        /// <summary>
        /// The level of the next battle met on the storey: a storey's six battles are normal (1)
        /// and elite (2) as CMD_MAZE_ASSISTANT counts them (storey 1: six normal; 2: four and two;
        /// 3: two and four), the normal ones first.
        /// </summary>
        public static int GetBattleLevel(this MazeInfo self)
        {
            int normal = self.InStorey <= 1 ? 6 : self.InStorey == 2 ? 4 : 2;
            return self.BattleCount1 < normal ? 1 : 2;
        }
    }
}
