/*
 * Describes one team lineup: power, shape, name, favour, link target and lock flag, plus slot and
 * skill-appoint sub-bags stored as nested data. The three dictionaries and LinkedList are plain
 * fields that no data key backs. The team number comes from parsing the index.
 */
using System.Collections.Generic;

namespace ETModel
{
    // 阵容
    public class TeamEns : IRoleEntity
    {
        public Dictionary<long, int> IID2Slot = new Dictionary<long, int>();
        public Dictionary<int, long> ID2Unit = new Dictionary<int, long>();
        public Dictionary<int, long> IID2Appoint = new Dictionary<int, long>();
        /// <summary>
        /// A regex character class that matches a single 's' or 'l'.
        /// </summary>
        public const string FilteratePattern = "[sl]";   // 阵容编号示例:l0、s1
        public int No { get; protected set; }
        public long Power { get { return GetLong("p", 0); } set { SetLong("p", value); } }
        public int Shape { get { return GetInt("s", 0); } set { SetInt("s", value); } }
        public string Name { get { return GetString("n", null); } set { SetString("n", value); } }
        public long Favour { get { return GetLong("v", 0); } set { SetLong("v", value); } }
        public DData Slots { get { return GetData("l"); } set { SetData("l", value); } }
        public DData SkillAppoint { get { return GetData("sa"); } set { SetData("sa", value); } }
        public int LinkTeam { get { return GetInt("lk", 0); } set { SetInt("lk", value); } }
        public bool Lock { get { return GetBoolean("k", false); } set { SetBoolean("k", value); } }

        /// <summary>
        /// The true argument to Obsolete turns any reference to these two properties into a compile
        /// error rather than a warning.
        /// </summary>
        [System.Obsolete("该字段已废弃，通过RoleTeamConfig配置表进行配置", true)]
        public int UpperHero { get { return GetInt("p1", 0); } set { SetInt("p1", value); } }
        [System.Obsolete("该字段已废弃，通过RoleTeamConfig配置表进行配置", true)]
        public List<int> ShareHeroTeamNos { get { return GetIntList("p2"); } set { Set("p2", value); } }

        public HashSet<int> LinkedList;
        public static readonly BitFlagValue ReinforcementsSet = new BitFlagValue("0a", 1);   // 布阵增援位置

        /// <summary>
        /// Same effect as the four-argument constructor with isDirty set to true.
        /// </summary>
        public TeamEns(DContainer container, string index, DData db) : base(container, index, db, true)
        {
        }

        public TeamEns(DContainer container, string index, DData db, bool isDirty)
            : base(container, index, db, isDirty)
        {
        }

        protected override void OnCreated()
        {
            // Index must be a plain integer; int.Parse throws FormatException otherwise.
            No = int.Parse(Index);
        }
    }
}
