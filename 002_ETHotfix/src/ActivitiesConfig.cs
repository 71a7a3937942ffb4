/*
 * Loads the activity table and answers lookups over it. ActivitiesConfigCategory waits until the
 * base loader has filled dict, then builds four indexes in OnInitialized: gift type to activity
 * id, item class id to activity id, the ids that carry a charge item, and the rows flagged for a
 * tip. It publishes itself as Instance in EndInit. Each ActivitiesConfig row reads its columns
 * lazily: every property getter calls Initialize, which fills the backing fields from the Query*
 * readers. Rows also find their sub-activity, task and share-task categories by name through the
 * ConfigComponent singleton.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ETModel;

namespace ETHotfix
{
    [Config]
    public class ActivitiesConfigCategory : ACategory<ActivitiesConfig>
    {
        /// <summary>
        /// Maps both the primary GiftType and every entry of GiftTypes to the owning activity id.
        /// Dictionary.Add throws on a repeated key, so any gift type may appear only once across
        /// the whole table.
        /// </summary>
        Dictionary<string, int> m_Gift2ID;
        /// <summary>
        /// Ids of activities whose ChargeItem column is non-empty; CanUpgrade is just a membership
        /// test on this set.
        /// </summary>
        HashSet<int> m_UpgradeSet;
        /// <summary>
        /// Item class id to activity id, filled only for rows with Item &gt; 0. Two rows sharing
        /// the same Item make Add throw during initialization.
        /// </summary>
        Dictionary<int, int> m_Item2ID;
        /// <summary>
        /// Rows with NeedTip set, kept in the order dict enumerated them; GetTipConfig scans in
        /// this order and returns the first match.
        /// </summary>
        List<ActivitiesConfig> m_NeedTipList;

        //0为非，否则活动ID
        public int GetIDByGiftType(string gift) => m_Gift2ID.TryGetValue(gift, out int id) ? id : 0;

        /// <summary>
        /// Yields null instead of throwing when Get gives back no row for id.
        /// </summary>
        public string GetGiftType(int id) => Get(id)?.GiftType;

        public bool CanUpgrade(int id) => m_UpgradeSet.Contains(id);

        /// <summary>
        /// A live view over the gift index keys, so it lists primary and upgrade gift types alike.
        /// </summary>
        public IEnumerable<string> GetGiftTypes() => m_Gift2ID.Keys;

        public bool ContainsItem(int classId) => m_Item2ID.ContainsKey(classId);

        /// <summary>
        /// Goes through the GetValue extension on the item index rather than TryGetValue.
        /// </summary>
        public int GetIDByItem(int classId) => m_Item2ID.GetValue(classId);

        /// <summary>
        /// Picks the first tip row whose unlock condition fits a newly passed level. A CondType
        /// other than the two handled cases falls out of the switch and the loop moves on. Returns
        /// null when nothing matches or no row needs a tip.
        /// </summary>
        public ActivitiesConfig GetTipConfig(int newPassLevel, int totalCheckLevel = 0)
        {
            foreach (var config in m_NeedTipList)
            {
                int checkLevel;
                switch (config.CondType)
                {
                    case ActivitiesCondType.PassLevel:
                        // A PassLevel row matches when its required level is at or above the new
                        // level. For example, newPassLevel 12 matches CondValue 12 or 30 but not
                        // 11.
                        if (config.CondValue >= newPassLevel) return config;
                        break;
                    case ActivitiesCondType.PassExtraLevel:
                        checkLevel = LevelHelper.Instance.GetPreLevelCount(config.CondValue);//额外关卡首位数
                        // Example: newPassLevel 10 with totalCheckLevel 3 accepts checkLevel 10
                        // through 13. With the default 0, only a checkLevel of exactly 10 passes.
                        if (checkLevel < newPassLevel || checkLevel - newPassLevel > totalCheckLevel) continue;//区间范围:[newPassLevel, newPassLevel + totalCheckLevel]
                        return config;
                }
            }

            return null;
        }

        //没通关前端禁止弹窗
        public bool NoUnlockPop(int id) => Get(id)?.NoUnlockPop != false;

        /// <summary>
        /// Runs after the base class has loaded dict and allocates fresh collections, so every
        /// index is rebuilt from scratch here.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();

            m_Item2ID = new Dictionary<int, int>();
            m_Gift2ID = new Dictionary<string, int>();
            m_UpgradeSet = new HashSet<int>();
            m_NeedTipList = new List<ActivitiesConfig>();
            // Each row feeds every index it qualifies for; the checks below are independent of one
            // another.
            foreach (var config in dict)
            {
                int id = config.Key;
                string type = config.Value.GiftType;
                // A row with no primary gift type is reachable by gift only through its GiftTypes
                // entries, if it has any.
                if (!string.IsNullOrEmpty(type))
                {
                    m_Gift2ID.Add(type, id);
                }

                if (config.Value.Item > 0)
                {
                    m_Item2ID.Add(config.Value.Item, id);
                }

                var gifts = config.Value.GiftTypes;
                if (gifts != null)
                {
                    foreach(var gift in gifts)
                    {
                        // Upgrade gift types point at the same activity id as the primary one, so
                        // GetIDByGiftType resolves either. A gift type repeated within or across
                        // rows throws here.
                        m_Gift2ID.Add(gift, id);
                    }
                }

                string chargeItem = config.Value.ChargeItem;
                if (!string.IsNullOrEmpty(chargeItem))
                {
                    m_UpgradeSet.Add(id);
                }

                // NeedTip rows are appended in enumeration order, which fixes the scan order of
                // GetTipConfig.
                if (config.Value.NeedTip)
                {
                    m_NeedTipList.Add(config.Value);
                }
            }
        }

        /// <summary>
        /// Assigned only in EndInit after base.EndInit returns, so it stays null until loading has
        /// finished.
        /// </summary>
        public static ActivitiesConfigCategory Instance;
        public override System.Type ConfigType => typeof(ActivitiesConfig);
        public override string ConfigFile => "Activity/ActivitiesConfig";
        public override void EndInit()
        {
            base.EndInit();
            Instance = this;
        }
    }

    /// <summary>
    /// One activity row. The string constants are mail localization keys. The int constants under
    /// the view-type heading are also compared with Id, as IsUnlock does with Ads. Property values
    /// come from Initialize the first time any of them is read.
    /// </summary>
    public class ActivitiesConfig : IConfig
    {
        /// <summary>
        /// Computed rather than stored: true when the ShareTask column is non-empty, which is when
        /// GetShareTaskCategory has a name to look up.
        /// </summary>
        public bool HasShareTask { get => !string.IsNullOrEmpty(ShareTask); }

        public const int None = 0;

        //Named Key for Mail
        public const string Mail_ActivityTitle = "Mail_ActivityTitle";
        public const string Mail_ActivityTitleD = "Mail_ActivityTitleD";
        public const string Mail_ActivityContent = "Mail_ActivityContent";
        public const string Mail_ActivityRank = "Mail_ActivityRank";
        public const string Mail_ActivityOverflow = "Mail_ActivityOverflow";
        public const string Mail_ItemExpiredTitle = "Mail_ItemExpiredTitle";
        public const string Mail_ItemExpiredContent = "Mail_ItemExpiredContent";

        //Named Key for view type
        public const int Charge = 1;
        public const int VipCard = 2;
        public const int Daily = 3;
        public const int Weekly = 4;
        public const int PassTrial = 5;
        public const int PassFight = 6;
        public const int Monthly = 7;
        public const int FreeDraw = 8;
        public const int FeatureCard = 9;
        public const int SevenLogin = 10;
        public const int FirstCharge = 11;
        public const int Emall = 12;
        public const int Ads = 13;
        public const int DailySign = 14;
        public const int Adventure = 15;
        public const int PowerSprint = 16;
        public const int GrowSprint = 17;
        public const int NoviceGift = 18;
        public const int FundTower = 19;
        public const int FundChapter = 20;
        public const int WeChat = 21;
        public const int TapSign = 22;
        public const int Shape = 23;
        public const int Hero = 24;
        public const int Weekend = 25;
        public const int DailyCharge = 26;
        public const int SupplyNormal = 27;
        public const int SupplySuper = 28;
        public const int GiftGrow = 29;
        public const int QQGroup = 30;
        public const int RemnantExplore = 31;
        public const int RemnantGift = 32;
        public const int RemnantShop = 33;
        public const int RemnantShow = 34;
        public const int RemnantDaily = 35;
        public const int RemnantPresent = 36;
        public const int GloryJourney = 37;
        public const int NewJump = 38;
        public const int DressShop = 39;
        public const int DailyChargeShop1 = 40;
        public const int DailyChargeShop2 = 41;
        public const int DailyChargeShop3 = 42;
        public const int DiamondMonthlyCard = 43;
        public const int FundFishing = 44;
        public const int FundTitle = 45;
        public const int FishGift = 46;
        public const int DevelopSpecialOffer = 47;
        public const int ChallengeDungeon = 48;
        public const int StrategyStation = 49;
        public const int Maze = 50;
        public const int Discord = 51;
        public const int FaceBookSign = 52;
        public const int HeroSpirit = 53;
        public const int VoucherCharge = 54;
        public const int YMCharge = 55;
        public const int EngramForgeGift = 56;
        public const int FreeLoginGift = 57;
        public const int DiamondMonthlyCardPlus = 58;
        public const int FirstChargeJp = 59;
        public const int DroneGift = 60;
        public const int PartEx = 61;

        public const int Review = 999;

        /// <summary>
        /// Backing fields for the properties below. Initialize writes them through the protected
        /// setters, which do not trigger the lazy load.
        /// </summary>
        protected bool m_Disable;
        protected string m_Name;
        protected int m_Card;
        protected string m_GiftType;
        protected string m_ChargeItem;
        protected string m_Config;
        protected string m_Task;
        protected string m_ShareTask;
        protected string m_ClientEntity;
        protected string m_Entity;
        protected string m_Handler;
        protected int m_ViewType;
        protected int m_ViewValue;
        protected int m_CondType;
        protected int m_CondValue;
        protected int m_OpenType;
        protected int m_OpenDelay;
        protected int m_StartTime;
        protected int m_EndTime;
        protected int m_Duration;
        protected TimeUnitType m_DurationUnit;
        protected int m_Step;
        protected TimeUnitType m_StepUnit;
        protected int m_Interval;
        protected TimeUnitType m_IntervalUnit;
        protected int m_Loops;
        protected int m_Item;
        protected string[] m_GiftTypes;
        protected string[] m_ChargeItems;
        protected bool m_NeedTip;
        protected int m_FreeDiamond;
        protected bool m_NoUnlockPop;

        /// <summary>
        /// These helpers look up the mail keys above through Mail.Localize and pass name as the
        /// argument in every case except GetMailExpiredTitle.
        /// </summary>
        public static string GetMailTitle(string name) =>
            Mail.Localize(Mail_ActivityTitle, name);
        public static string GetMailDailyTitle(string name) =>
            Mail.Localize(Mail_ActivityTitle, name);
        public static string GetMailContent(string name) =>
            Mail.Localize(Mail_ActivityContent, name);
        public static string GetMailOverflow(string name) =>
            Mail.Localize(Mail_ActivityOverflow, name);
        public static string GetMailExpiredTitle(string name) =>
            Mail.Localize(Mail_ItemExpiredTitle);
        public static string GetMailExpiredContent(string name) =>
            Mail.Localize(Mail_ItemExpiredContent, name);

        /// <summary>
        /// The Ads activity has an extra gate: the role must also hold the AdActivity unlock before
        /// the generic CondType/CondValue check in ActivityUnlock runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)] 
        public bool IsUnlock(Role role)
        {
            if (Id == Ads && !role.IsUnlock(UnlockType.AdActivity))
                return false;

            return ActivityUnlock.IsUnlock(role, CondType, CondValue);
        }

        /// <summary>
        /// Returns one fixed localization key whatever condition actually failed.
        /// </summary>
        public string GetUnlockError()
        {
            return "Activity_Locked";
        }

        /// <summary>
        /// Index 0, or any non-positive value, means the primary GiftType; index n &gt; 0 means
        /// GiftTypes[n - 1], so 2 gives GiftTypes[1]. GetChargeItem(int) uses the same numbering,
        /// and GetGiftTypeIndex inverts it.
        /// </summary>
        public string GetGiftType(int index)
        {
            if (index > 0)
                return GiftTypes[index - 1];
            return GiftType;
        }

        public string GetChargeItem(int index = 0)
        {
            if(index > 0)
                return ChargeItems[index - 1];
            return ChargeItem;
        }

        /// <summary>
        /// ChargeItems runs parallel to GiftTypes: the charge item for GiftTypes[i] is
        /// ChargeItems[i]. Array.IndexOf throws on a null array, so GiftTypes must be present
        /// whenever giftType is not the primary. A gift type found in neither place returns null.
        /// </summary>
        public string GetChargeItem(string giftType)
        {
            if (GiftType == giftType)
                return ChargeItem;

            int index = Array.IndexOf(GiftTypes, giftType);
            if (index >= 0)
                return ChargeItems[index];
            return null;
        }

        /// <summary>
        /// Inverse of GetGiftType(int): the primary gives 0 and GiftTypes[i] gives i + 1. An absent
        /// gift type makes IndexOf return -1, so it also yields 0.
        /// </summary>
        public int GetGiftTypeIndex(string giftType)
        {
            if (GiftType == giftType)
                return 0;

            int index = Array.IndexOf(GiftTypes, giftType);
            return index + 1;
        }

        /// <summary>
        /// Fetches the category whose name is stored in the Config column. GetTaskCategory and
        /// GetShareTaskCategory do the same with the Task and ShareTask columns.
        /// </summary>
        public ActivityConfigCategory GetCategory()
        {
            return ConfigComponentHelper.GetCategory<ActivityConfigCategory>(SingleComponent<ConfigComponent>.Instance, Config);
        }

        public ActivityTaskConfigCategory GetTaskCategory()
        {
            return ConfigComponentHelper.GetCategory<ActivityTaskConfigCategory>(SingleComponent<ConfigComponent>.Instance, Task);
        }

        public ActivityTaskConfigCategory GetShareTaskCategory()
        {
            return ConfigComponentHelper.GetCategory<ActivityTaskConfigCategory>(SingleComponent<ConfigComponent>.Instance, ShareTask);
        }

        /// <summary>
        /// Every getter calls Initialize first, so reading any property loads all columns of the
        /// row in one go.
        /// </summary>
        public bool Disable { get { Initialize(); return m_Disable; } protected set => m_Disable = value; }
        public string Name { get { Initialize(); return m_Name; } protected set => m_Name = value; }
        public int Card { get { Initialize(); return m_Card; } protected set => m_Card = value; }
        public string GiftType { get { Initialize(); return m_GiftType; } protected set => m_GiftType = value; }
        public string ChargeItem { get { Initialize(); return m_ChargeItem; } protected set => m_ChargeItem = value; }
        public string Config { get { Initialize(); return m_Config; } protected set => m_Config = value; }
        public string Task { get { Initialize(); return m_Task; } protected set => m_Task = value; }
        public string ShareTask { get { Initialize(); return m_ShareTask; } protected set => m_ShareTask = value; }
        public string ClientEntity { get { Initialize(); return m_ClientEntity; } protected set => m_ClientEntity = value; }
        public string Entity { get { Initialize(); return m_Entity; } protected set => m_Entity = value; }
        public string Handler { get { Initialize(); return m_Handler; } protected set => m_Handler = value; }
        public int ViewType { get { Initialize(); return m_ViewType; } protected set => m_ViewType = value; }
        public int ViewValue { get { Initialize(); return m_ViewValue; } protected set => m_ViewValue = value; }
        public int CondType { get { Initialize(); return m_CondType; } protected set => m_CondType = value; }
        public int CondValue { get { Initialize(); return m_CondValue; } protected set => m_CondValue = value; }
        public int OpenType { get { Initialize(); return m_OpenType; } protected set => m_OpenType = value; }
        public int OpenDelay { get { Initialize(); return m_OpenDelay; } protected set => m_OpenDelay = value; }
        public int StartTime { get { Initialize(); return m_StartTime; } protected set => m_StartTime = value; }
        public int EndTime { get { Initialize(); return m_EndTime; } protected set => m_EndTime = value; }
        public int Duration { get { Initialize(); return m_Duration; } protected set => m_Duration = value; }
        public TimeUnitType DurationUnit { get { Initialize(); return m_DurationUnit; } protected set => m_DurationUnit = value; }
        public int Step { get { Initialize(); return m_Step; } protected set => m_Step = value; }
        public TimeUnitType StepUnit { get { Initialize(); return m_StepUnit; } protected set => m_StepUnit = value; }
        public int Interval { get { Initialize(); return m_Interval; } protected set => m_Interval = value; }
        public TimeUnitType IntervalUnit { get { Initialize(); return m_IntervalUnit; } protected set => m_IntervalUnit = value; }
        public int Loops { get { Initialize(); return m_Loops; } protected set => m_Loops = value; }
        public int Item { get { Initialize(); return m_Item; } protected set => m_Item = value; }
        public string[] GiftTypes { get { Initialize(); return m_GiftTypes; } protected set => m_GiftTypes = value; }
        public string[] ChargeItems { get { Initialize(); return m_ChargeItems; } protected set => m_ChargeItems = value; }
        public bool NeedTip { get { Initialize(); return m_NeedTip; } protected set => m_NeedTip = value; }
        public int FreeDiamond { get { Initialize(); return m_FreeDiamond; } protected set => m_FreeDiamond = value; }
        public bool NoUnlockPop { get { Initialize(); return m_NoUnlockPop; } protected set => m_NoUnlockPop = value; }

        /// <summary>
        /// Activity rows start with the inherited m_HasBonus switched off.
        /// </summary>
        public ActivitiesConfig()
        {
            m_HasBonus = false;
        }
        /// <summary>
        /// Returns false straight away once m_Initialized is set. Otherwise it fills every backing
        /// field from its named column and returns whatever the base Initialize returns. Only
        /// setters are used here, so the lazy getters do not re-enter this method.
        /// </summary>
        public override bool Initialize()
        {
            if (m_Initialized)
                return false;
            Disable = QueryBoolean("Disable");//是否禁用
            Name = QueryString("Name");//活动名称
            Card = QueryInt("Card");//活动类型，控制数据展示
            GiftType = QueryString("GiftType");//礼包ID
            ChargeItem = QueryString("ChargeItem");//礼包充值标识
            Config = QueryString("Config");//活动包含子活动类型
            Task = QueryString("Task");//任务
            ShareTask = QueryString("ShareTask");//跨天分享任务
            ClientEntity = QueryString("ClientEntity");//实体逻辑
            Entity = QueryString("Entity");//实体逻辑
            Handler = QueryString("Handler");//服务器逻辑
            ViewType = QueryInt("ViewType");//服务器视图类型（后台使用）
            ViewValue = QueryInt("ViewValue");//服务器视图数据
            CondType = QueryInt("CondType");//解锁类型
            CondValue = QueryInt("CondValue");//解锁数据
            OpenType = QueryInt("OpenType");//服务器开启类型；0 = 无活动; 1 = 限时活动(开服或运营固定时间段开启); 2 = 初始开启（开服或运营开启后就是持续性活动活动）; 3 = 玩家触发(需进入后手动触发活动); 4 = 定时开启（每天某个固定时间段开启）；
            OpenDelay = QueryInt("OpenDelay");//生成活动延后(s)
            StartTime = QueryInt("StartTime");//开始时间 限时活动填0为开服时间 yyyMMdd
            EndTime = QueryInt("EndTime");//结束时间 yyyMMdd
            Duration = QueryInt("Duration");//一次性活动持续时间
            DurationUnit = QueryEnum<TimeUnitType>("DurationUnit");
            Step = QueryInt("Step");//阶段性活动循环阶段
            StepUnit = QueryEnum<TimeUnitType>("StepUnit");
            Interval = QueryInt("Interval");//每个阶段间隔时长
            IntervalUnit = QueryEnum<TimeUnitType>("IntervalUnit");
            Loops = QueryInt("Loops");//循环次数
            Item = QueryInt("Item");
            // GiftTypes and ChargeItems come from the same array reader and are indexed in
            // parallel by GetChargeItem(string).
            GiftTypes = QueryStringArrayS("GiftTypes");//[升级而来]极速获得礼包
            ChargeItems = QueryStringArrayS("ChargeItems");//[升级而来]ChargeItem
            NeedTip = QueryBoolean("NeedTip");
            FreeDiamond = QueryInt("FreeDiamond");
            NoUnlockPop = QueryBoolean("NoUnlockPop");
            return base.Initialize();
        }
    }
}
