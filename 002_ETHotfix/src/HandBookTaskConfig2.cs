/*
 * Groups the second kind of hand-book task rows by their Group value, so GetConfigs can return
 * every row in a group; EndInit publishes the category as Instance. Each row reads Group, Type,
 * Cond and Arg lazily through Initialize, resolves its task pool entry on first use, and reports
 * completion by comparing a role's progress with Cond.
 */
using ETModel;
using System.Collections.Generic;

namespace ETHotfix
{
    [Config]
    public class HandBookTaskConfig2Category : ACategory<HandBookTaskConfig2>
    {
        /// <summary>
        /// Rows per Group, in the base dictionary's enumeration order.
        /// </summary>
        private Dictionary<int, List<HandBookTaskConfig2>> m_AllDatas;

        protected override void OnInitialized()
        {
            base.OnInitialized();

            m_AllDatas = new Dictionary<int, List<HandBookTaskConfig2>>();
            // Reading value.Group triggers each row's Initialize before the row is indexed.
            dict.Foreach((key, value) =>
            {
                if (!m_AllDatas.ContainsKey(value.Group))
                {
                    m_AllDatas.Add(value.Group, new List<HandBookTaskConfig2>());
                }
                m_AllDatas[value.Group].Add(value);
            });
        }

        /// <summary>
        /// Returns the stored list itself, so a caller that changes it also changes the index; an
        /// unknown group gives null.
        /// </summary>
        public List<HandBookTaskConfig2> GetConfigs(int group)
        {
            if (m_AllDatas.TryGetValue(group, out var configs)) return configs;
            else return null;
        }


        public override System.Type ConfigType { get { return typeof(HandBookTaskConfig2); } }
        public override string ConfigFile { get { return "HandBookTaskConfig2"; } }
        public static HandBookTaskConfig2Category Instance;
        public override void EndInit()
        {
            base.EndInit();
            Instance = this;
        }
    }

    public class HandBookTaskConfig2 : IConfig
    {
        /// <summary>
        /// Cached lookup of the task pool entry for this row's Type; a null result is not cached
        /// and is looked up again.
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
        /// Complete once the role's progress for Type and Arg reaches Cond; for example, Cond 3
        /// with progress 4 is true.
        /// </summary>
        public bool IsComplete(Role role)
        {
            int prog = role.GetTaskProg(Type, Arg);
            return prog >= Cond;
        }
        protected int m_Group;
        public int Group
        {
            get
            {
                this.Initialize();
                return this.m_Group;
            }
            protected set
            {
                this.m_Group = value;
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

        public HandBookTaskConfig2()
        {
            // This row type reads no bonus columns, and the base flag is set to match.
            m_HasBonus = false;
        }

        /// <summary>
        /// Runs once; the setters write the fields directly, so the getters' Initialize calls do
        /// not recurse while the columns are read.
        /// </summary>
        public override bool Initialize()
        {
            if (m_Initialized) return false;
            this.Group = this.QueryInt("Group");
            this.Type = this.QueryInt("Type");
            this.Cond = this.QueryInt("Cond");
            this.Arg = this.QueryInt("Arg");
            return base.Initialize();
        }
    }
}
