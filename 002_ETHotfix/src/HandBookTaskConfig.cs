/*
 * Loads hand-book task rows and indexes them by DataId, so callers can fetch one row by DataId and
 * Type, list the rows a player may see, and check a role's reward records against those rows.
 * OnInitialized walks the base dictionary once and builds two indexes keyed by DataId: the rows
 * themselves and their Type values. EndInit then publishes the category as the static Instance.
 * Each row fills its fields lazily through Initialize the first time a property is read.
 * GetRewords filters rows through TaskPoolConfigCategory, and IsComplete and GetCompleteNum test
 * each filtered row's Id against the role's HandBookTaskReword records.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    [Config]
    public class HandBookTaskConfigCategory : ACategory<HandBookTaskConfig>
    {
        /// <summary>
        /// Rows per DataId, kept in the base dictionary's enumeration order; GetConfig relies on
        /// that order when two rows share a Type.
        /// </summary>
        private Dictionary<int, List<HandBookTaskConfig>> m_AllDatas;
        /// <summary>
        /// Type values per DataId, with duplicates kept; only IsTaskConform reads this index.
        /// </summary>
        private Dictionary<int, List<int>> m_AllDTyps;

        protected override void OnInitialized()
        {
            base.OnInitialized();

            m_AllDatas = new Dictionary<int, List<HandBookTaskConfig>>();
            m_AllDTyps = new Dictionary<int, List<int>>();
            // Both indexes exist before the walk starts, and reading value.DataId here makes each
            // row run its Initialize.
            dict.Foreach((key, value) =>
            {
                if (!m_AllDatas.ContainsKey(value.DataId))
                {
                    m_AllDatas.Add(value.DataId, new List<HandBookTaskConfig>());
                }
                m_AllDatas[value.DataId].Add(value);

                if (!m_AllDTyps.ContainsKey(value.DataId))
                {
                    m_AllDTyps.Add(value.DataId, new List<int>());
                }
                m_AllDTyps[value.DataId].Add(value.Type);
            });
        }

        public HandBookTaskConfig GetConfig(int dataId, int type)
        {
            // Returns null when the category has not been initialized yet, or when no row has this
            // DataId.
            if (m_AllDatas == null || !m_AllDatas.ContainsKey(dataId)) return null;
            var datas = m_AllDatas[dataId];
            for (int i = 0; i < datas.Count; ++i)
            {
                var config = datas[i];
                // The first row in list order with a matching Type wins; any later row with the
                // same Type is never returned.
                if (config.Type == type) return config;
            }
            return null;
        }

        /// <summary>
        /// Builds a new list on each call and leaves the index untouched; returns null for an
        /// unknown DataId and an empty list when every row is hidden.
        /// </summary>
        public List<HandBookTaskConfig> GetRewords(Player player, int dataId)
        {
            if (!m_AllDatas.ContainsKey(dataId)) return null;
            var list = m_AllDatas[dataId];
            var newList = new List<HandBookTaskConfig>();
            for (int i = 0; i < list.Count; ++i)
            {
                var item = list[i];
                // Visibility is decided per row from its Type alone, using the player passed in.
                if (!TaskPoolConfigCategory.Instance.HideInReview(player, item.Type))
                {
                    newList.Add(item);
                }
            }

            return newList;
        }

        /// <summary>
        /// taskId is matched against the rows' Type values, so here a task id means a row's Type.
        /// </summary>
        public bool IsTaskConform(int dataId, int taskId)
        {
            if (!m_AllDTyps.ContainsKey(dataId)) return false;
            else return m_AllDTyps[dataId].Contains(taskId);
        }

        /// <summary>
        /// Every visible row must have a reward record; for example, two of three recorded gives
        /// false. An unknown DataId gives false, but an empty list, when all rows are hidden, gives
        /// true.
        /// </summary>
        public bool IsComplete(Role role, int dataId)
        {
            var rewords = GetRewords(role.Player, dataId);
            if (rewords == null) return false;
            foreach (var reword in rewords)
            {
                if (!role.HasRecord((int)RecordType.HandBookTaskReword, reword.Id)) return false;
            }
            return true;
        }

        /// <summary>
        /// Counts recorded rewards among the visible rows only, so it can be lower than the number
        /// of rows for that DataId; an unknown DataId gives 0.
        /// </summary>
        public int GetCompleteNum(int dataId, Role role)
        {
            int num = 0;
            var rewords = GetRewords(role.Player, dataId);
            if (rewords != null)
            {
                foreach (var reword in rewords)
                {
                    if (role.HasRecord((int)RecordType.HandBookTaskReword, reword.Id)) num++;
                }
            }
            return num;
        }

        public override System.Type ConfigType { get { return typeof(HandBookTaskConfig); } }
        public override string ConfigFile { get { return "HandBookTaskConfig"; } }
        public static HandBookTaskConfigCategory Instance;
        /// <summary>
        /// Instance is set only after base initialization finishes, so code using Instance sees a
        /// fully built category.
        /// </summary>
        public override void EndInit()
        {
            base.EndInit();
            Instance = this;
        }
    }

    public class HandBookTaskConfig : IConfig
    {
        /// <summary>
        /// Filled from TaskPoolConfigCategory on the first Task read; if that lookup returns null,
        /// the next read looks it up again.
        /// </summary>
        private TaskPoolConfig m_Task;
        public TaskPoolConfig Task
        {
            get
            {
                if (m_Task == null) m_Task = TaskPoolConfigCategory.Instance.Get(this.Type);
                return m_Task;
            }
        }

        /// <summary>
        /// Asks the role for its progress on this row's Type and Arg. With Cond 5, a progress of 5
        /// or more counts as complete.
        /// </summary>
        public bool IsComplete(Role role)
        {
            int prog = role.GetTaskProg(Type, Arg);
            return prog >= Cond;
        }
        protected int m_DataId;
        public int DataId
        {
            get
            {
                this.Initialize();
                return this.m_DataId;
            }
            protected set
            {
                this.m_DataId = value;
            }
        }

        protected int m_Type;
        public int Type
        {
            get
            {
                this.Initialize();
                return this.m_Type;
            }
            protected set
            {
                this.m_Type = value;
            }
        }

        protected int m_Cond;
        public int Cond
        {
            get
            {
                this.Initialize();
                return this.m_Cond;
            }
            protected set
            {
                this.m_Cond = value;
            }
        }

        protected int m_Arg;
        public int Arg
        {
            get
            {
                this.Initialize();
                return this.m_Arg;
            }
            protected set
            {
                this.m_Arg = value;
            }
        }

        protected ItemType m_BonusType1;
        public ItemType BonusType1
        {
            get
            {
                this.Initialize();
                return this.m_BonusType1;
            }
            protected set
            {
                this.m_BonusType1 = value;
            }
        }


        protected int m_BonusNum1;
        public int BonusNum1
        {
            get
            {
                this.Initialize();
                return this.m_BonusNum1;
            }
            protected set
            {
                this.m_BonusNum1 = value;
            }
        }

        protected int m_BonusId1;
        public int BonusId1
        {
            get
            {
                this.Initialize();
                return this.m_BonusId1;
            }
            protected set
            {
                this.m_BonusId1 = value;
            }
        }



        /// <summary>
        /// Sets the base flag m_HasBonus to true; HandBookTaskConfig2 and HeroBoostGiftUnitConfig
        /// set it to false.
        /// </summary>
        public HandBookTaskConfig()
        {
            m_HasBonus = true;
        }

        /// <summary>
        /// After the first run, the m_Initialized check returns false at once. The assignments use
        /// the protected setters, which never call Initialize, so reading the columns does not
        /// re-enter this method; base.Initialize runs last and its result is returned.
        /// </summary>
        public override bool Initialize()
        {
            if (m_Initialized) return false;
            this.DataId = this.QueryInt("DataId");
            this.Type = this.QueryInt("Type");
            this.Cond = this.QueryInt("Cond");
            this.Arg = this.QueryInt("Arg");

            this.BonusType1 = this.QueryEnum<ItemType>("BonusType1");
            this.BonusNum1 = this.QueryInt("BonusNum1");
            this.BonusId1 = QueryInt("BonusId1");

            return base.Initialize();
        }
    }
}
