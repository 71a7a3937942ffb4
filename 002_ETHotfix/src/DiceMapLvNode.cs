using UnityEngine;

namespace ETHotfix
{
    /// <summary>
    /// One tile of a dice map: its grid position and its event config.
    /// </summary>
    public class DiceMapLvNode
    {
        public int X;
        public int Y;
        public int Config;

        /// <summary>
        /// The tile's type (DiceMapNodeType): its event config's Type.
        /// </summary>
        public int Type => DiceMapRandomEventConfigCategory.Instance?.Get(Config)?.Type ?? 0;

        public Vector2Int Coordinate()
        {
            return new Vector2Int(X, Y);
        }
    }
}
