using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 骰子地图: the role's dice map: its level and experience, its tile on the map, when its dice
    /// were last balanced, the events it holds on the tiles, the shop goods offered and bought, and
    /// its part in a shared match map (its tile there, the match map's data, its matches by event).
    /// The rules (rolling, events, buffs, shops) are DiceMapInfoExtension's. The field keys are guessed.
    /// </summary>
    public class DiceMapInfo : IRoleObject
    {
        public override string DataKey => RedisConst.KEY_USER_DICEMAP;

        public DiceMapInfo(DDomain domain, DData db) : base(domain, db, true, true) { }

        /// <summary>
        /// The map level (its DiceMapLevelConfig); it rises with CMD_DICEMAP_UPGRADE.
        /// </summary>
        public int Level
        {
            get { return GetInt("p1", 1); }
            set { SetInt("p1", value); }
        }

        /// <summary>
        /// The experience gathered towards the next level.
        /// </summary>
        public int Exp
        {
            get { return GetInt("p2", 0); }
            set { SetInt("p2", value); }
        }

        /// <summary>
        /// The role's tile on its own map (tiles count from 1).
        /// </summary>
        public int PosIndex
        {
            get { return GetInt("p3", 1); }
            set { SetInt("p3", value); }
        }

        /// <summary>
        /// When the dice were last balanced (seconds; a day's start or its noon).
        /// </summary>
        public int BalanceTime
        {
            get { return GetInt("p4", 0); }
            set { SetInt("p4", value); }
        }

        /// <summary>
        /// The events the role holds on the tiles; dropped on a level up.
        /// </summary>
        public DData EventOccupationData
        {
            get { return GetData("p5"); }
            set { SetData("p5", value); }
        }

        /// <summary>
        /// The shop's event ids, by the index the client buys by.
        /// </summary>
        public List<int> ShopList
        {
            get { return GetIntList("p6") ?? new List<int>(); }
            set { Set("p6", value); }
        }

        /// <summary>
        /// The score shop drawn for the day; null until drawn.
        /// </summary>
        public List<int> ScoreShopList
        {
            get { return GetIntList("p7"); }
            set { Set("p7", value); }
        }

        /// <summary>
        /// The shared match map the role plays ("p4": its tiles marked by players); null outside one.
        /// Assigning it again marks a change inside it.
        /// </summary>
        public DData MatchMapData
        {
            get { return GetData("p8"); }
            set { SetData("p8", value); }
        }

        /// <summary>
        /// The role's tile on the match map.
        /// </summary>
        public int MatchPosIndex
        {
            get { return GetInt("p9", 0); }
            set { SetInt("p9", value); }
        }

        /// <summary>
        /// The matches played, by event id as text. Assigning it again marks a change inside it.
        /// </summary>
        public DData MatchTimes
        {
            get { return GetData("p10"); }
            set { SetData("p10", value); }
        }

        /// <summary>
        /// The buff (mystery event) times left, by event id as text; on the match map they are kept apart.
        /// </summary>
        public DData Buffs
        {
            get { return GetData("p11"); }
            set { SetData("p11", value); }
        }

        public DData MatchBuffs
        {
            get { return GetData("p12"); }
            set { SetData("p12", value); }
        }

        /// <summary>
        /// The stops on each upgradable event (barracks, mine, garden site), by event id as text.
        /// </summary>
        public DData EventStopNums
        {
            get { return GetData("p13"); }
            set { SetData("p13", value); }
        }

        /// <summary>
        /// The level of each upgradable event, by event id as text.
        /// </summary>
        public DData EventLevels
        {
            get { return GetData("p14"); }
            set { SetData("p14", value); }
        }

        /// <summary>
        /// The shop goods bought, by their index in ShopList.
        /// </summary>
        public List<int> ShopSaled
        {
            get { return GetIntList("p15") ?? new List<int>(); }
            set { Set("p15", value); }
        }

        /// <summary>
        /// Whether the role is on a match map (guessed: while it has the match map's data).
        /// </summary>
        public bool InMatchMap => this.MatchMapData != null;
    }
}
