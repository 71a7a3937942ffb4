/*
 * Holds one role's state in one operational activity, with each subclass being one kind of
 * activity. Every property reads or writes one short key of the entity's data through GetInt,
 * GetLong or GetBoolean and their setters, and returns the given default (0 or false) until
 * written. OnCreated parses the ID from the entity's index. Progress per number goes through
 * ProgFragValue, which the constructor points at the two-wide layout. Subclasses add only keys of
 * their own or a HasBasicBonus flag; the bare ones differ from the base by type alone.
 */
namespace ETModel
{
    // 运营活动（角色的一条活动数据，键为活动ID）
    public abstract class Activity : IRoleEntity
    {
        /// <summary>
        /// 活动操作的错误码
        /// </summary>
        public static class Message
        {
            public const string Expired = "Activity_Expired";
            public const string Bonused = "Activity_Bonused";
            public const string AllBonused = "Activity_AllBonused";
            public const string NoBonus = "Activity_NoBonus";
            public const string NotFinish = "Activity_NotFinish";
        }

        /// <summary>
        /// Each claim flag is kept under a key of its own ("0b", "0c", "0d", "0e", "0s"), apart
        /// from the "0a" progress key.
        /// </summary>
        public static readonly BitFlagValue32 BonusFlag = new BitFlagValue32("0b", 1);
        public static readonly BitFlagValue32 VipBonusFlag = new BitFlagValue32("0c", 1);
        public static readonly BitFlagValue32 TaskBonusFlag = new BitFlagValue32("0d", 1);
        public static readonly BitFlagValue32 TaskVipBonusFlag = new BitFlagValue32("0e", 1);
        public static readonly BitFlagValue32 ShareTaskBonusFlag = new BitFlagValue32("0s", 1);

        /// <summary>
        /// Progress per number, packed under key "0a"; the width is chosen by the subclass (default 2).
        /// </summary>
        protected static readonly FragmentValue32 s_ProgValue2 = new FragmentValue32("0a", 2);
        /// <summary>
        /// Same key "0a" as s_ProgValue2 but with a width of 8; whichever of the two an activity
        /// uses decides how the numbers under "0a" are read.
        /// </summary>
        protected static readonly FragmentValue32 s_ProgValue8 = new FragmentValue32("0a", 8);
        /// <summary>
        /// Set to s_ProgValue2 by the constructor; it is public and writable, so the layout can be
        /// swapped after construction, and ActivityGroupVip.InVip reads through it.
        /// </summary>
        public FragmentValue32 ProgFragValue;

        /// <summary>
        /// Set from the index in OnCreated, not read from the entity's data.
        /// </summary>
        public int ID { get; protected set; }
        /// <summary>
        /// The string key this activity is stored under in its container; ID is its int form.
        /// </summary>
        public string Index => m_Index;
        /// <summary>
        /// Both read 0 until first set.
        /// </summary>
        public long StartTime { get { return GetLong("st", 0); } set { SetLong("st", value); } }
        public long EndTime { get { return GetLong("et", 0); } set { SetLong("et", value); } }
        /// <summary>上次结算（重置）时间</summary>
        public long BalanceTime { get { return GetLong("bt", 0); } set { SetLong("bt", value); } }
        public int Step { get { return GetInt("sc", 0); } set { SetInt("sc", value); } }
        /// <summary>循环次数</summary>
        public int Loops { get { return GetInt("lp", 0); } set { SetInt("lp", value); } }
        /// <summary>本轮循环使用的配置轮次</summary>
        public int LoopsType { get { return GetInt("lt", 0); } set { SetInt("lt", value); } }
        /// <summary>
        /// A single progress number under "pv", separate from the per-number values packed under
        /// "0a" that ProgFragValue reads.
        /// </summary>
        public int ProgValue { get { return GetInt("pv", 0); } set { SetInt("pv", value); } }
        /// <summary>
        /// IsVip and IsBuyVip use separate keys ("vip", "vip0"), so one can be true while the other
        /// is false.
        /// </summary>
        public bool IsVip { get { return GetBoolean("vip", false); } set { SetBoolean("vip", value); } }
        public bool IsBuyVip { get { return GetBoolean("vip0", false); } set { SetBoolean("vip0", value); } }

        /// <summary>
        /// Every subclass forwards its arguments unchanged, so all kinds start with the two-wide
        /// progress layout.
        /// </summary>
        public Activity(DContainer container, string index, DData db) : base(container, index, db, true)
        {
            ProgFragValue = s_ProgValue2;
        }

        /// <summary>
        /// For example, index "1203" gives ID 1203, which matches ActivityContainer.Get(1203)
        /// looking up 1203.ToString().
        /// </summary>
        protected override void OnCreated()
        {
            // The index must parse as an int, or creation throws.
            ID = int.Parse(m_Index);
        }
    }

    // 通用
    public class ActivityCommon : Activity
    {
        /// <summary>
        /// Adds nothing to the base; it is a kind that needs only the shared keys.
        /// </summary>
        public ActivityCommon(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 登录
    public class ActivityLogin : Activity
    {
        public ActivityLogin(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 卡（月卡/特权卡）
    public class ActivityCard : Activity
    {
        public ActivityCard(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 每日充值
    public class ActivityDailyCharge : Activity
    {
        public ActivityDailyCharge(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 首充
    public class ActivityFirstCharge : Activity
    {
        /// <summary>
        /// The role's day count on which the group was charged (0: not yet).
        /// </summary>
        public int GetChargeDay(int group) { return GetInt("cd" + group, 0); }
        /// <summary>
        /// Writes key "cd" plus the group number, so group 2 goes to "cd2"; writing 0 makes
        /// GetChargeDay report the group as not charged again.
        /// </summary>
        public void SetChargeDay(int group, int day) { SetInt("cd" + group, day); }

        public ActivityFirstCharge(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 首充（日服）
    public class ActivityFirstChargeJp : Activity
    {
        /// <summary>
        /// Uses the same "cd" plus group keys as ActivityFirstCharge, but on this kind's own
        /// entity.
        /// </summary>
        public int GetChargeDay(int group) { return GetInt("cd" + group, 0); }
        public void SetChargeDay(int group, int day) { SetInt("cd" + group, day); }
        /// <summary>
        /// Both read 0 until set.
        /// </summary>
        public int SelectedDressId { get { return GetInt("dr", 0); } set { SetInt("dr", value); } }
        public int SkinRewardMode { get { return GetInt("sm", 0); } set { SetInt("sm", value); } }

        public ActivityFirstChargeJp(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 每日签到
    public class ActivityDailySign : Activity
    {
        /// <summary>累计签到次数</summary>
        public int Times { get { return GetInt("tm", 0); } set { SetInt("tm", value); } }
        /// <summary>今日签到次数</summary>
        public int DailyTimes { get { return GetInt("dt", 0); } set { SetInt("dt", value); } }
        /// <summary>补签次数</summary>
        public int MissTimes { get { return GetInt("mt", 0); } set { SetInt("mt", value); } }

        /// <summary>
        /// Its counters use "tm", "dt" and "mt", none of which clash with the base keys.
        /// </summary>
        public ActivityDailySign(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 推广（通行证/补给）
    public class ActivityPromotio : Activity
    {
        /// <summary>不买特权也可领取的基础奖励</summary>
        public virtual bool HasBasicBonus => true;
        /// <summary>购买特权后自动领取已达成的特权奖励</summary>
        public bool AutoVipBonus { get { return GetBoolean("av", false); } set { SetBoolean("av", value); } }

        /// <summary>
        /// HasBasicBonus is virtual and true here; ActivitySupply and ActivityPass inherit it and
        /// AutoVipBonus unchanged.
        /// </summary>
        public ActivityPromotio(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 分组特权
    public class ActivityGroupVip : Activity
    {
        /// <summary>
        /// Declared anew: Activity has no HasBasicBonus, so ActivityPromotio, ActivityGroupVip and
        /// ActivityFund each have their own, and a caller needs the concrete type to read it. InVip
        /// is true for group 3 once the number 3 under "0a" is above 0.
        /// </summary>
        public virtual bool HasBasicBonus => true;
        /// <summary>
        /// A group's privilege is bought as item number = group, which adds to that number's progress.
        /// </summary>
        public bool InVip(int group) { return ProgFragValue.Get(this, group) > 0; }

        public ActivityGroupVip(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 补给
    public class ActivitySupply : ActivityPromotio
    {
        /// <summary>
        /// Adds nothing to ActivityPromotio.
        /// </summary>
        public ActivitySupply(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 基金
    public class ActivityFund : Activity
    {
        /// <summary>
        /// Its own HasBasicBonus, separate from ActivityPromotio's; a subclass can override it to
        /// return false.
        /// </summary>
        public virtual bool HasBasicBonus => true;

        public ActivityFund(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 遗迹商店
    public class ActivityRemnantShop : Activity
    {
        /// <summary>
        /// Only the base keys.
        /// </summary>
        public ActivityRemnantShop(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 钻石月卡
    public class ActivityDiamondMonthlyCard : Activity
    {
        /// <summary>本期充值累计（达到后激活）</summary>
        public long RechargeAmount { get { return GetLong("ra", 0); } set { SetLong("ra", value); } }
        /// <summary>
        /// Key "ia", stored apart from RechargeAmount; the property does not look at the amount, so
        /// it reads false until written.
        /// </summary>
        public bool IsActivation { get { return GetBoolean("ia", false); } set { SetBoolean("ia", value); } }
        /// <summary>今日是否已领取</summary>
        public bool IsReceive { get { return GetBoolean("ir", false); } set { SetBoolean("ir", value); } }
        /// <summary>
        /// Key "rc", a count kept apart from the daily IsReceive flag.
        /// </summary>
        public int ReceiveCount { get { return GetInt("rc", 0); } set { SetInt("rc", value); } }
        /// <summary>激活当天的开始时间</summary>
        public long StartDay { get { return GetLong("sd", 0); } set { SetLong("sd", value); } }
        /// <summary>最后一天的开始时间</summary>
        public long TheLastDay { get { return GetLong("ld", 0); } set { SetLong("ld", value); } }

        /// <summary>
        /// ActivityDiamondMonthlyCardPlus uses the same key names, but each entity reads the DData
        /// it was built with, so the two cards keep separate values.
        /// </summary>
        public ActivityDiamondMonthlyCard(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 钻石月卡（高级）
    public class ActivityDiamondMonthlyCardPlus : Activity
    {
        /// <summary>本期充值累计（达到后激活）</summary>
        public long RechargeAmount { get { return GetLong("ra", 0); } set { SetLong("ra", value); } }
        /// <summary>
        /// Same key "ia" as the plain card, read from this entity's own data.
        /// </summary>
        public bool IsActivation { get { return GetBoolean("ia", false); } set { SetBoolean("ia", value); } }
        /// <summary>今日是否已领取</summary>
        public bool IsReceive { get { return GetBoolean("ir", false); } set { SetBoolean("ir", value); } }
        public int ReceiveCount { get { return GetInt("rc", 0); } set { SetInt("rc", value); } }
        /// <summary>激活当天的开始时间</summary>
        public long StartDay { get { return GetLong("sd", 0); } set { SetLong("sd", value); } }
        /// <summary>最后一天的开始时间</summary>
        public long TheLastDay { get { return GetLong("ld", 0); } set { SetLong("ld", value); } }

        public ActivityDiamondMonthlyCardPlus(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 通行证
    public class ActivityPass : ActivityPromotio
    {
        /// <summary>
        /// Inherits HasBasicBonus and AutoVipBonus from ActivityPromotio.
        /// </summary>
        public ActivityPass(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 特权卡
    public class ActivityVipCard : Activity
    {
        /// <summary>
        /// Only the base keys; as a type of its own it can be built by name through
        /// ActivityComponent.Constructors, whose constructors take (container, index, entityDB)
        /// like this one.
        /// </summary>
        public ActivityVipCard(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 周末活动
    public class ActivityWeekend : Activity
    {
        /// <summary>
        /// Only the base keys.
        /// </summary>
        public ActivityWeekend(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 广告奖励
    public class ActivityAds : Activity
    {
        public ActivityAds(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 加群奖励
    public class ActivityQQGroup : Activity
    {
        /// <summary>
        /// Only the base keys.
        /// </summary>
        public ActivityQQGroup(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 累计充值
    public class ActivityYMCharge : Activity
    {
        public ActivityYMCharge(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 礼包
    public class ActivityGift : Activity
    {
        /// <summary>
        /// Only the base keys.
        /// </summary>
        public ActivityGift(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 新手礼包
    public class ActivityNoviceGift : Activity
    {
        public ActivityNoviceGift(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 阶梯礼包
    public class ActivityGiftStep : Activity
    {
        public ActivityGiftStep(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 活动商店
    public class ActivityShop : Activity
    {
        /// <summary>
        /// Only the base keys.
        /// </summary>
        public ActivityShop(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 遗迹每日充值
    public class ActivityRemnantDaily : ActivityDailyCharge
    {
        /// <summary>
        /// Derives from ActivityDailyCharge, not Activity directly, so a check for
        /// ActivityDailyCharge also matches it.
        /// </summary>
        public ActivityRemnantDaily(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 遗迹礼包
    public class ActivityRemnantGift : Activity
    {
        public ActivityRemnantGift(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 遗迹探索
    public class ActivityRemnantExplore : Activity
    {
        /// <summary>
        /// Only the base keys, like the other remnant kinds except ActivityRemnantDaily.
        /// </summary>
        public ActivityRemnantExplore(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }
}
