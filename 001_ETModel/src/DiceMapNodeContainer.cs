using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// The role's dice map tiles that hold a state (DiceMapNodeEns), by level and tile.
    /// </summary>
    public class DiceMapNodeContainer : IRoleContainer
    {
        public override string DataKey => RedisConst.KEY_USER_DICEMAP_NODE;

        /// <summary>
        /// The event type of a tile holding a placed guarden (DiceMapNodeType.Guarden).
        /// </summary>
        public const int GuardenType = 19;

        public DiceMapNodeContainer(DDomain domain, DData db) : base(domain, db, true, true)
        {
        }

        protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
        {
            return new DiceMapNodeEns(this, index, entityDB);
        }

        /// <summary>
        /// The tile's state, made empty on first use.
        /// </summary>
        public DiceMapNodeEns GetNode(int level, int index)
        {
            string key = DiceMapNodeEns.GetKey(level, index);
            return this.Query<DiceMapNodeEns>(key) ?? (DiceMapNodeEns)this.New(key, new DData());
        }

        /// <summary>
        /// The guardens placed on the role's map.
        /// </summary>
        public int GuardenNum()
        {
            int num = 0;
            foreach (DEntity entity in this.Values)
            {
                if (((DiceMapNodeEns)entity).RandomEvent == GuardenType)
                {
                    num++;
                }
            }
            return num;
        }

        /// <summary>
        /// On moving to a map level: the tiles of the other levels go (the match map's stay).
        /// Carrying the guardens over onto the new map's tiles is a rule no file shows; it is left out.
        /// </summary>
        public void ResetLevelUp(int level, int guardenNum = 0)
        {
            foreach (DEntity entity in new List<DEntity>(this.Values))
            {
                int nodeLevel = ((DiceMapNodeEns)entity).Level;
                if (nodeLevel != 0 && nodeLevel != level)
                {
                    this.Remove(entity.Index);
                }
            }
        }
    }
}
