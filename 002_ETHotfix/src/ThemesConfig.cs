/*
 * Adds behaviour to a theme row. It links the row to its group and to its ThemePoolConfig entry,
 * and falls back to that pool entry whenever the row leaves a field unset, such as config names,
 * name, description, items or step. The other members answer whether the theme is enabled at a
 * given time and whether it is held back by zone days, server-open days or role conditions. They
 * also compute when each step of a running theme starts. The group and pool lookups need
 * ThemesConfigCategory.Instance and ThemePoolConfigCategory.Instance to be set.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using ETModel;

namespace ETHotfix
{
    public partial class ThemesConfig : IConfig
    {
        public const int None = 0;

        /// <summary>
        /// Caches the pool entry for ThemeId the first time Theme is read. A null result is looked
        /// up again on the next read, because ??= assigns only when the field is null.
        /// </summary>
        private ThemePoolConfig m_ThemeConfig;

        /// <summary>
        /// Not cached: each read looks the group up again through the category's Instance.
        /// </summary>
        public ThemeGroupConfig Group => ThemesConfigCategory.Instance.GetGroup(GroupId);

        public ThemePoolConfig Theme => m_ThemeConfig ??= ThemePoolConfigCategory.Instance.Get(ThemeId);

        /// <summary>
        /// True when the pool entry's Entity string contains "Shop" anywhere, compared
        /// case-sensitively. ThemeGroupConfig uses this to skip shop rows when it chooses
        /// FirstNonShop.
        /// </summary>
        public bool IsShop => GetEntityType().Contains("Shop");

        /// <summary>
        /// Like most members here, this reads through Theme without a null check, so a ThemeId with
        /// no pool entry throws.
        /// </summary>
        public int RankType => Theme.RankType;

        /// <summary>
        /// Disable takes precedence over the time window. A bound of 0 or less is ignored.
        /// Otherwise the window runs from ServerLower inclusive to ServerUpper exclusive, so with
        /// bounds 100 and 200 a time of 150 is enabled, while 99 and 200 are not.
        /// </summary>
        public bool IsEnable(long time)
        {
            if (Disable) return false;
            if (ServerLower > 0 && time < ServerLower) return false;
            if (ServerUpper > 0 && time >= ServerUpper) return false;
            return true;
        }

        /// <summary>
        /// ZoneDays comes only from the pool entry; the row has no column that overrides it.
        /// </summary>
        public int GetZoneDayLimit()
        {
            return Theme.ZoneDays;
        }

        /// <summary>
        /// True while the theme is still held back: the ZoneDays limit is positive and fewer zone
        /// days have passed than that limit. A limit of 0 never holds the theme back. The time
        /// argument is passed to GetZoneLastDays unchanged.
        /// </summary>
        public bool IsZoneDayLimit(ZoneWorldProfile profile, long time = -1)
        {
            var s = GetZoneDayLimit();
            return s > 0 && profile.GetZoneLastDays(time) < s;
        }

        public int GetDistDayLimit()
        {
            return Theme.DistDays;
        }

        /// <summary>
        /// Counts the server-open day as day 1 and compares day starts rather than raw times. The
        /// theme is held back while that count is below DistDays. Example: with DistDays 3 and the
        /// server opened on day D, a time on D+2 gives day 3, which is not held back, while D+1
        /// gives day 2, which is. An OpenTime of 0, or a time before the open day, counts as held
        /// back. A negative time means now.
        /// </summary>
        public bool IsDistDayLimit(GameWorldProfile profile, long time = -1)
        {
            var s = GetDistDayLimit();
            if (s <= 0) return false;
            var t = profile.OpenTime;
            if (t == 0) return true;
            time = DateMgr.Game.GetDayStartTime(time < 0 ? DateMgr.Game.Now : time);
            t = DateMgr.Game.GetDayStartTime(t);
            if (time < t) return true;
            var day = (int) ((time - t) / DateTimeExtend.SecondsPerDay) + 1;
            return day < s;
        }

        /// <summary>
        /// The row's own Config name takes precedence, and the pool entry's name is used only when
        /// the row's is null. If both are null, a warning is logged and null is returned before
        /// ConfigComponent is asked for the category.
        /// </summary>
        public ThemeConfigCategory GetCategory()
        {
            var config = Config ?? Theme.Config;
            if (config == null)
            {
                Log.Warning($"ThemeConfig配置为空，检查是否配置或者重写: {this}");
                return null;
            }

            return SingleComponent<ConfigComponent>.Instance.GetCategory<ThemeConfigCategory>(config);
        }

        /// <summary>
        /// Uses the same row-then-pool fallback as GetCategory, but with no null check or warning
        /// before the config name goes to ConfigComponent.
        /// </summary>
        public ThemeTaskConfigCategory GetTaskCategory()
        {
            var config = Task ?? Theme.Task;
            return SingleComponent<ConfigComponent>.Instance.GetCategory<ThemeTaskConfigCategory>(config);
        }

        /// <summary>
        /// Config2, Config3 and Config4 follow the same row-then-pool fallback. T only decides
        /// which category type is requested from ConfigComponent.
        /// </summary>
        public T GetCategory2<T>() where T: ACategory
        {
            var config = Config2 ?? Theme.Config2;
            return SingleComponent<ConfigComponent>.Instance.GetCategory<T>(config);
        }

        public T GetCategory3<T>() where T: ACategory
        {
            var config = Config3 ?? Theme.Config3;
            return SingleComponent<ConfigComponent>.Instance.GetCategory<T>(config);
        }

        public T GetCategory4<T>() where T: ACategory
        {
            var config = Config4 ?? Theme.Config4;
            return SingleComponent<ConfigComponent>.Instance.GetCategory<T>(config);
        }

        /// <summary>
        /// The Entity and Handler names come only from the pool entry.
        /// </summary>
        public string GetEntityType()
        {
            return Theme.Entity;
        }

        public string GetHandlerType()
        {
            return Theme.Handler;
        }

        /// <summary>
        /// Name falls back to the pool only when it is null, while GetDesc also falls back when the
        /// row's Desc is empty.
        /// </summary>
        public string GetName()
        {
            return Name ?? Theme.Name;
        }

        public string GetDesc()
        {
            if (!string.IsNullOrEmpty(Desc)) return Desc;
            return Theme.Desc;
        }

        /// <summary>
        /// Uses the row's item list when it has at least one entry, and the pool entry's list
        /// otherwise.
        /// </summary>
        public int[] GetItems()
        {
            if (m_Items.Length == 0) return Theme.Items;
            return m_Items;
        }

        /// <summary>
        /// Throws IndexOutOfRangeException when the resolved list is empty. GetCostItem is the
        /// variant that returns 0 for a null or empty list instead.
        /// </summary>
        public int GetItem()
        {
            var items = GetItems();
            return items[0];
        }

        public int GetCostItem()
        {
            var items = GetItems();
            if (items == null || items.Length == 0) return 0;
            return items[0];
        }

        /// <summary>
        /// The resolved list needs at least two items, or the indexing throws.
        /// </summary>
        public int GetItem2()
        {
            var items = GetItems();
            return items[1];
        }

        /// <summary>
        /// Indexes the resolved list directly, so index must be within its bounds.
        /// </summary>
        public int GetItem(int index)
        {
            var items = GetItems();
            return items[index];
        }

        [Conditional("UNITY_EDITOR")]
        void ValidateItems(int[] items, int index)
        {
        }

        /// <summary>
        /// ServerLimit is checked against the role's server day first, so with ServerLimit 7 a role
        /// on day 6 stays locked whatever its conditions. After that, both condition pairs must
        /// pass through ActivityUnlock.
        /// </summary>
        public bool IsUnlock(Role role)
        {
            if (ServerLimit > 0 && role.Daily.ServerDay < ServerLimit) return false;
            return ActivityUnlock.IsUnlock(role, CondType, CondValue) && ActivityUnlock.IsUnlock(role, CondType2, CondValue2);
        }

        /// <summary>
        /// A null ChargeItem means there is no product; it returns null without consulting
        /// ChargeConfigCategory.
        /// </summary>
        public ChargeConfig GetProduct()
        {
            if (ChargeItem == null) return null;
            return ChargeConfigCategory.Instance.GetProduct(ChargeItem);
        }

        // MAIL
        public static string GetMailWeekCard(string name, int day)
        {
            // Fills the Mail_WeekCardContent localization key with the card name and the day
            // count.
            return Mail.Localize("Mail_WeekCardContent", name, day);
        }

        /// <summary>
        /// A positive Step on the row overrides the pool entry's step length.
        /// </summary>
        public int GetStep()
        {
            if (Step > 0) return Step;
            return Theme.Step;
        }

        /// <summary>
        /// Chooses the unit with the same Step &gt; 0 test as GetStep. The row's StepUnit therefore
        /// applies only together with the row's own Step, and is never paired with the pool's step
        /// length.
        /// </summary>
        public TimeUnitType GetStepUnit()
        {
            if (Step > 0) return StepUnit;
            return Theme.StepUnit;
        }

        /// <summary>
        /// refTime活动开始时间
        /// step 当前step
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public long GetStepTime(long refTime, int step)
        {
            // Passes step * GetStep() to GetOffsetTime as the offset count. For example, step 2
            // with a step length of 3 gives an offset of 6 units of GetStepUnit(), and step 0
            // gives an offset of 0.
            return DateMgr.Game.GetOffsetTime(refTime, step * GetStep(), GetStepUnit());
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public long GetStepTime(Theme theme)
        {
            return GetStepTime(theme.StartTime, theme.Step);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public long GetNextStepTime(Theme theme)
        {
            return GetStepTime(theme.StartTime, theme.Step + 1);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public long GetStepEndTime(Theme theme)
        {
            // GetNextStepTime and this method both compute the time for step theme.Step + 1, so
            // the current step ends exactly when the next one begins.
            return GetStepTime(theme.StartTime, theme.Step + 1);
        }

        /// <summary>
        /// Each column property follows this pattern: the getter runs Initialize before it returns
        /// the backing field, so the first read of any column loads them all. The setters are
        /// protected so that Initialize can fill them.
        /// </summary>
        protected int m_GroupId;
        public int GroupId
        {
            get
            {
                Initialize();
                return this.m_GroupId;
            }
            protected set { this.m_GroupId = value; }
        }

        protected int m_ThemeId;
        public int ThemeId
        {
            get
            {
                Initialize();
                return this.m_ThemeId;
            }
            protected set { this.m_ThemeId = value; }
        }

        protected string m_Name;
        public string Name
        {
            get
            {
                Initialize();
                return this.m_Name;
            }
            protected set { this.m_Name = value; }
        }

        protected string m_Desc;
        public string Desc
        {
            get
            {
                Initialize();
                return this.m_Desc;
            }
            protected set { this.m_Desc = value; }
        }

        protected string[] m_Tips;
        public string[] Tips
        {
            get
            {
                Initialize();
                return this.m_Tips;
            }
            protected set { this.m_Tips = value; }
        }

        protected bool m_InList;
        public bool InList
        {
            get
            {
                Initialize();
                return this.m_InList;
            }
            protected set { this.m_InList = value; }
        }

        protected bool m_Disable;
        public bool Disable
        {
            get
            {
                Initialize();
                return this.m_Disable;
            }
            protected set { this.m_Disable = value; }
        }

        protected string m_GiftType;
        public string GiftType
        {
            get
            {
                Initialize();
                return this.m_GiftType;
            }
            protected set { this.m_GiftType = value; }
        }

        protected string m_ChargeItem;
        public string ChargeItem
        {
            get
            {
                Initialize();
                return this.m_ChargeItem;
            }
            protected set { this.m_ChargeItem = value; }
        }

        protected int m_Card;
        public int Card
        {
            get
            {
                Initialize();
                return this.m_Card;
            }
            protected set { this.m_Card = value; }
        }

        protected int m_RefConfig;
        public int RefConfig
        {
            get
            {
                Initialize();
                return this.m_RefConfig;
            }
            protected set { this.m_RefConfig = value; }
        }

        protected string m_Config;
        public string Config
        {
            get
            {
                Initialize();
                return this.m_Config;
            }
            protected set { this.m_Config = value; }
        }

        protected string m_Task;
        public string Task
        {
            get
            {
                Initialize();
                return this.m_Task;
            }
            protected set { this.m_Task = value; }
        }

        protected string m_Config2;
        public string Config2
        {
            get
            {
                Initialize();
                return this.m_Config2;
            }
            protected set { this.m_Config2 = value; }
        }

        protected string m_Config3;
        public string Config3
        {
            get
            {
                Initialize();
                return this.m_Config3;
            }
            protected set { this.m_Config3 = value; }
        }

        protected string m_Config4;
        public string Config4
        {
            get
            {
                Initialize();
                return this.m_Config4;
            }
            protected set { this.m_Config4 = value; }
        }

        protected int m_CondType;
        public int CondType
        {
            get
            {
                Initialize();
                return this.m_CondType;
            }
            protected set { this.m_CondType = value; }
        }

        protected int m_CondValue;
        public int CondValue
        {
            get
            {
                Initialize();
                return this.m_CondValue;
            }
            protected set { this.m_CondValue = value; }
        }

        protected int m_CondType2;
        public int CondType2
        {
            get
            {
                Initialize();
                return this.m_CondType2;
            }
            protected set { this.m_CondType2 = value; }
        }

        protected int m_CondValue2;
        public int CondValue2
        {
            get
            {
                Initialize();
                return this.m_CondValue2;
            }
            protected set { this.m_CondValue2 = value; }
        }

        protected bool m_Mutex;
        public bool Mutex
        {
            get
            {
                Initialize();
                return this.m_Mutex;
            }
            protected set { this.m_Mutex = value; }
        }

        protected int m_AheadTime;
        public int AheadTime
        {
            get
            {
                Initialize();
                return this.m_AheadTime;
            }
            protected set { this.m_AheadTime = value; }
        }

        /// <summary>
        /// ServerLower and ServerUpper are compared with a time in IsEnable, and a value of 0 turns
        /// that bound off.
        /// </summary>
        protected int m_ServerLower;
        public int ServerLower
        {
            get
            {
                Initialize();
                return this.m_ServerLower;
            }
            protected set { this.m_ServerLower = value; }
        }

        protected int m_ServerUpper;
        public int ServerUpper
        {
            get
            {
                Initialize();
                return this.m_ServerUpper;
            }
            protected set { this.m_ServerUpper = value; }
        }

        /// <summary>
        /// Compared with role.Daily.ServerDay in IsUnlock; a value of 0 turns the check off.
        /// </summary>
        protected int m_ServerLimit;
        public int ServerLimit
        {
            get
            {
                Initialize();
                return this.m_ServerLimit;
            }
            protected set { this.m_ServerLimit = value; }
        }

        protected int m_OpenType;
        public int OpenType
        {
            get
            {
                Initialize();
                return this.m_OpenType;
            }
            protected set { this.m_OpenType = value; }
        }

        protected int m_OpenDelay;
        public int OpenDelay
        {
            get
            {
                Initialize();
                return this.m_OpenDelay;
            }
            protected set { this.m_OpenDelay = value; }
        }

        protected int m_StartTime;
        public int StartTime
        {
            get
            {
                Initialize();
                return this.m_StartTime;
            }
            protected set { this.m_StartTime = value; }
        }

        protected int m_EndTime;
        public int EndTime
        {
            get
            {
                Initialize();
                return this.m_EndTime;
            }
            protected set { this.m_EndTime = value; }
        }

        protected int m_Duration;
        public int Duration
        {
            get
            {
                Initialize();
                return this.m_Duration;
            }
            protected set { this.m_Duration = value; }
        }

        protected TimeUnitType m_DurationUnit;
        public TimeUnitType DurationUnit
        {
            get
            {
                Initialize();
                return this.m_DurationUnit;
            }
            protected set { this.m_DurationUnit = value; }
        }

        /// <summary>
        /// A value of 0 or less leaves both the step length and the step unit to the pool entry;
        /// see GetStep.
        /// </summary>
        protected int m_Step;
        public int Step
        {
            get
            {
                Initialize();
                return this.m_Step;
            }
            protected set { this.m_Step = value; }
        }

        protected TimeUnitType m_StepUnit;
        public TimeUnitType StepUnit
        {
            get
            {
                Initialize();
                return this.m_StepUnit;
            }
            protected set { this.m_StepUnit = value; }
        }

        protected int m_Interval;
        public int Interval
        {
            get
            {
                Initialize();
                return this.m_Interval;
            }
            protected set { this.m_Interval = value; }
        }

        protected TimeUnitType m_IntervalUnit;
        public TimeUnitType IntervalUnit
        {
            get
            {
                Initialize();
                return this.m_IntervalUnit;
            }
            protected set { this.m_IntervalUnit = value; }
        }

        protected int m_Loops;
        public int Loops
        {
            get
            {
                Initialize();
                return this.m_Loops;
            }
            protected set { this.m_Loops = value; }
        }

        /// <summary>
        /// A positive value registers this row under that item in the score index of
        /// ThemesConfigCategory.
        /// </summary>
        protected int m_ScoreItem;
        public int ScoreItem
        {
            get
            {
                Initialize();
                return this.m_ScoreItem;
            }
            protected set { this.m_ScoreItem = value; }
        }

        /// <summary>
        /// When this list is empty, GetItems uses the pool entry's items instead.
        /// ThemesConfigCategory also reads Items from the first row of each group to build its item
        /// indexes.
        /// </summary>
        protected int[] m_Items;
        public int[] Items
        {
            get
            {
                Initialize();
                return this.m_Items;
            }
            protected set { this.m_Items = value; }
        }

        protected int[] m_ShowAdd;
        public int[] ShowAdd
        {
            get
            {
                Initialize();
                return this.m_ShowAdd;
            }
            protected set { this.m_ShowAdd = value; }
        }

        protected bool m_NoDiamond;
        public bool NoDiamond
        {
            get
            {
                Initialize();
                return this.m_NoDiamond;
            }
            protected set { this.m_NoDiamond = value; }
        }

        protected string m_JumpType;

        public string JumpType
        {
            get
            {
                Initialize();
                return this.m_JumpType;
            }
            protected set { this.m_JumpType = value; }
        }

        protected int m_ShowIcon;

        public int ShowIcon
        {
            get
            {
                Initialize();
                return this.m_ShowIcon;
            }
            protected set { this.m_ShowIcon = value; }
        }

        protected int m_ShowBg;

        public int ShowBg
        {
            get
            {
                Initialize();
                return this.m_ShowBg;
            }
            protected set { this.m_ShowBg = value; }
        }

        protected int m_EnableTime;

        public int EnableTime
        {
            get
            {
                Initialize();
                return this.m_EnableTime;
            }
            protected set { this.m_EnableTime = value; }
        }

        protected int m_DisableTime;

        public int DisableTime
        {
            get
            {
                Initialize();
                return this.m_DisableTime;
            }
            protected set { this.m_DisableTime = value; }
        }

        public ThemesConfig()
        {
            m_HasBonus = false;
        }

        /// <summary>
        /// Returns false at once when the row is already initialized. Otherwise it reads every
        /// column in order, parsing the three time units as TimeUnitType enums and Tips, Items and
        /// ShowAdd as arrays, and lets base.Initialize produce the result.
        /// </summary>
        public override bool Initialize()
        {
            if (m_Initialized)
            {
                return false;
            }

            GroupId = QueryInt("GroupId");
            ThemeId = QueryInt("ThemeId");
            Name = QueryString("Name");
            Desc = QueryString("Desc");
            Tips = QueryStringArrayS("Tips");
            InList = QueryBoolean("InList");
            Disable = QueryBoolean("Disable");
            GiftType = QueryString("GiftType");
            ChargeItem = QueryString("ChargeItem");
            Card = QueryInt("Card");
            RefConfig = QueryInt("RefConfig");
            Config = QueryString("Config");
            Task = QueryString("Task");
            Config2 = QueryString("Config2");
            Config3 = QueryString("Config3");
            Config4 = QueryString("Config4");
            CondType = QueryInt("CondType");
            CondValue = QueryInt("CondValue");
            CondType2 = QueryInt("CondType2");
            CondValue2 = QueryInt("CondValue2");
            Mutex = QueryBoolean("Mutex");
            AheadTime = QueryInt("AheadTime");
            ServerLower = QueryInt("ServerLower");
            ServerUpper = QueryInt("ServerUpper");
            ServerLimit = QueryInt("ServerLimit");
            OpenType = QueryInt("OpenType");
            OpenDelay = QueryInt("OpenDelay");
            StartTime = QueryInt("StartTime");
            EndTime = QueryInt("EndTime");
            Duration = QueryInt("Duration");
            DurationUnit = QueryEnum<TimeUnitType>("DurationUnit");
            Step = QueryInt("Step");
            StepUnit = QueryEnum<TimeUnitType>("StepUnit");
            Interval = QueryInt("Interval");
            IntervalUnit = QueryEnum<TimeUnitType>("IntervalUnit");
            Loops = QueryInt("Loops");
            ScoreItem = QueryInt("ScoreItem");
            Items = QueryIntArrayS("Items");
            ShowAdd = QueryIntArrayS("ShowAdd");
            NoDiamond = QueryBoolean("NoDiamond");
            JumpType = QueryString("JumpType");
            ShowIcon = QueryInt("ShowIcon");
            ShowBg = QueryInt("ShowBg");
            EnableTime = QueryInt("EnableTime");
            DisableTime = QueryInt("DisableTime");

            return base.Initialize();
        }
    }
}
