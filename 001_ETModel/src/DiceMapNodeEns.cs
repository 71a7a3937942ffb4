namespace ETModel
{
    /// <summary>
    /// 骰子地图节点: the state of one tile of the role's dice map (level 0 is the shared match map),
    /// kept under the index level * 1000 + tile (guessed from the callers: maps have fewer than 1000 tiles).
    /// </summary>
    public class DiceMapNodeEns : IRoleEntity
    {
        public int Level => int.Parse(this.Index) / 1000;

        public int NodeIndex => int.Parse(this.Index) % 1000;

        /// <summary>
        /// Whether the tile's event is finished.
        /// </summary>
        public bool IsDone => GetBoolean("d", false);

        public void SetDone(bool isDone)
        {
            SetBoolean("d", isDone);
        }

        /// <summary>
        /// The mystery event waiting on the tile (DiceMapConst.AGAIN_EVENT_ID: the next roll is free); 0 for none.
        /// </summary>
        public int MysteryType
        {
            get { return GetInt("m", 0); }
            set { SetInt("m", value); }
        }

        /// <summary>
        /// The event type a random tile (type 99) rolled; 0 for none.
        /// </summary>
        public int RandomEvent
        {
            get { return GetInt("r", 0); }
            set { SetInt("r", value); }
        }

        /// <summary>
        /// The event (DiceMapRandomEventType) the tile holds on the match map.
        /// </summary>
        public int MatchEventType
        {
            get { return GetInt("me", 0); }
            set { SetInt("me", value); }
        }

        public DiceMapNodeEns(DContainer container, string index, DData db)
            : base(container, index, db, true)
        {
        }

        public static string GetKey(int level, int index)
        {
            return (level * 1000 + index).ToString();
        }
    }
}
