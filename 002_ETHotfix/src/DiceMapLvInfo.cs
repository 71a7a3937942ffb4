using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 骰子地图布局 (DiceMap/Dice_{key}): the tiles of one map by index, each with its grid position
    /// and the event config it holds. The tiles make a ring: moving past MaxIndex starts again.
    /// </summary>
    public class DiceMapLvInfo
    {
        // By the tile's index as text: the layout file's keys (its JSON reader takes text keys only).
        public Dictionary<string, DiceMapLvNode> Nodes = new Dictionary<string, DiceMapLvNode>();

        /// <summary>
        /// The highest tile index.
        /// </summary>
        public int MaxIndex
        {
            get
            {
                int max = 0;
                foreach (string key in Nodes.Keys)
                {
                    int index = int.Parse(key);
                    if (index > max)
                    {
                        max = index;
                    }
                }
                return max;
            }
        }

        public DiceMapLvNode GetNode(int index)
        {
            return Nodes.TryGetValue(index.ToString(), out DiceMapLvNode node) ? node : null;
        }

        /// <summary>
        /// The layout a level plays on: its config's map (guessed from the callers: levels name
        /// the map they use), or the level itself when it has no config.
        /// </summary>
        public static int GetKey(int level)
        {
            DiceMapLevelConfig config = DiceMapLevelConfigCategory.Instance?.Get(level);
            return config != null && config.Map > 0 ? config.Map : level;
        }
    }
}
