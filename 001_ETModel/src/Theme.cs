/*
 * Defines the per-role state of every themed event on one abstract base, which turns its integer
 * index into the event id. The base keeps common fields under short keys: start and end times,
 * step, daily loops, VIP flags, three progress counters with both int and long views, and per-id
 * shop counts packed into one fragment key. Flags and fragments are static descriptors that each
 * name a key and take a second argument. s_EmallValue shows how they are used: the shared
 * descriptor is passed this entity on each call. Most subclasses only add a type. The others pick
 * a different ProgFragValue, override a progress getter or add keys of their own.
 */
namespace ETModel
{
    // 收集模式
    public abstract class Theme : IRoleEntity
    {
        /// <summary>
        /// Each of these flags uses its own key, "0b" to "0g", so the bonus, VIP, task, progress
        /// and free values do not share storage.
        /// </summary>
        public static readonly BitFlagValue32 BonusFlag = new BitFlagValue32("0b", 1);
        public static readonly BitFlagValue32 VipBonusFlag = new BitFlagValue32("0c", 1);

        public static readonly BitFlagValue32 TaskBonusFlag = new BitFlagValue32("0d", 1);
        public static readonly BitFlagValue32 TaskVipBonusFlag = new BitFlagValue32("0e", 1);

        public static readonly FragmentValue32 TaskProgValue = new FragmentValue32("0f", 10);
        public static readonly BitFlagValue32 FreeBonusFlag = new BitFlagValue32("0g", 1);
        /// <summary>
        /// Backs GetEmall, SetEmall, AddEmall and SubEmall: key "0z" holds one counter per id. Each
        /// call passes this entity, so every theme keeps its own counts.
        /// </summary>
        protected static readonly FragmentValue s_EmallValue = new FragmentValue("0z", 5);

        public int ID { get; protected set; }
        public long StartTime { get { return GetLong("st", 0); } set { SetLong("st", value); } }
        public long EndTime { get { return GetLong("et", 0); } set { SetLong("et", value); } }
        public int Step { get { return GetInt("sc", 0); } set { SetInt("sc", value); } }
        /// <summary>每日循环次数</summary>
        public int Loops { get { return GetInt("lp", 0); } set { SetInt("lp", value); } }

        public bool IsVip { get { return GetBoolean("vip", false); } set { SetBoolean("vip", value); } }
        public int GroupVip { get { return GetInt("gvip", 0); } set { SetInt("gvip", value); } }
        public bool IsBuyVip { get { return GetBoolean("vip0", false); } set { SetBoolean("vip0", value); } }
        public int BuyGroupVip { get { return GetInt("vip1", 0); } set { SetInt("vip1", value); } }

        public bool NewFlag { get { return GetBoolean("n", false); } set { CompareSetBoolean("n", value, false); } }

        public int TaskStep { get { return GetInt("tc", 0); } set { SetInt("tc", value); } }

        /// <summary>
        /// All five progress fragments share key "0a" and differ only in their second argument; a
        /// theme uses one of them at a time through ProgFragValue.
        /// </summary>
        protected static readonly FragmentValue32 s_ProgValue2 = new FragmentValue32("0a", 2);
        protected static readonly FragmentValue32 s_ProgValue4 = new FragmentValue32("0a", 4);
        protected static readonly FragmentValue32 s_ProgValue6 = new FragmentValue32("0a", 6);
        protected static readonly FragmentValue32 s_ProgValue8 = new FragmentValue32("0a", 8);
        protected static readonly FragmentValue32 s_ProgValue16 = new FragmentValue32("0a", 16);
        /// <summary>
        /// Defaults to s_ProgValue2 in the Theme constructor. ThemeGift and ThemeMixed switch it to
        /// s_ProgValue6 and ThemeShop to s_ProgValue8, and their subclasses inherit that choice.
        /// </summary>
        public FragmentValue32 ProgFragValue;
        /// <summary>
        /// ProgValue and LongProgValue are int and long views of the same "pv" key. ProgValue2 and
        /// LongProgValue2 share "pv2", and ProgValue3 and LongProgValue3 share "pv3".
        /// </summary>
        public virtual int ProgValue
        {
            get { return GetInt("pv", 0); }
            set { SetInt("pv", value); }
        }

        public virtual int ProgValue2
        {
            get { return GetInt("pv2", 0); }
            set { SetInt("pv2", value); }
        }

        public virtual int ProgValue3 { get { return GetInt("pv3", 0); } set { SetInt("pv3", value); } }

        /// <summary>
        /// Follows the virtual ProgValue2, so overrides change the rank score too: ThemeDaysCharged
        /// ranks with a fallback of 1, and ThemeWishDraw2 ranks by Domain.DrawInfo.GuardWishTimes.
        /// </summary>
        public virtual int RankScore
        {
            get { return ProgValue2; }
        }

        public virtual long LongProgValue
        {
            get { return GetLong("pv", 0); }
            set { SetLong("pv", value); }
        }

        public virtual long LongProgValue2
        {
            get { return GetLong("pv2", 0); }
            set { SetLong("pv2", value); }
        }

        public virtual long LongProgValue3
        {
            get { return GetLong("pv3", 0); }
            set { SetLong("pv3", value); }
        }

        public virtual int ShareProgValue
        {
            get { return GetInt("sv", 0); }
            set { SetInt("sv", value); }
        }

        /// <summary>
        /// One more than Step, so step 0 reports 1.
        /// </summary>
        public virtual int StepDays
        {
            get { return Step + 1; }
        }

        /// <summary>
        /// Reading this property can write. If the stored "pl1" is below ProgValue, it is first
        /// raised to ProgValue, so the result is the higher of the two. Example: stored 5 with
        /// ProgValue 8 saves and returns 8; stored 10 with ProgValue 8 returns 10. ProgLong2 and
        /// ProgLong3 do the same against ProgValue2 and ProgValue3.
        /// </summary>
        public virtual long ProgLong1
        {
            get
            {
                if (GetLong("pl1", 0) < ProgValue)
                    SetLong("pl1", ProgValue);
                return GetLong("pl1", 0);
            }
            set { SetLong("pl1", value); }
        }

        public virtual long ProgLong2
        {
            get
            {
                // Uses the virtual ProgValue2. With ThemeDaysCharged's fallback of 1, a missing
                // "pl2" is lifted to 1 on its first read.
                if (GetLong("pl2", 0) < ProgValue2)
                    SetLong("pl2", ProgValue2);
                return GetLong("pl2", 0);
            }
            set { SetLong("pl2", value); }
        }

        public virtual long ProgLong3
        {
            get
            {
                if (GetLong("pl3", 0) < ProgValue3)
                    SetLong("pl3", ProgValue3);
                return GetLong("pl3", 0);
            }
            set { SetLong("pl3", value); }
        }

        /// <summary>
        /// Every theme is created dirty. Subclass constructors run after this one, so their
        /// ProgFragValue assignment replaces the default.
        /// </summary>
        public Theme(DContainer container, string index, DData db) : base(container, index, db, true)
        {
            ProgFragValue = s_ProgValue2;
        }

        protected override void OnCreated()
        {
            // Parses the raw index field; a non-numeric index throws FormatException.
            ID = int.Parse(m_Index);
        }

        public int GetEmall(int id)
        {
            return s_EmallValue.Get(this, id);
        }

        public void SetEmall(int id, int times)
        {
            s_EmallValue.Set(this, id, times);
        }

        public void AddEmall(int id, int times = 1)
        {
            s_EmallValue.Add(this, id, times);
        }

        public void SubEmall(int id, int times = 1)
        {
            s_EmallValue.Sub(this, id, times);
        }
    }

    // 通用
    public class ThemeCommon : Theme
    {
        public ThemeCommon(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 协议奖励
    public class ThemeRewardable : Theme, IPlayRewardable
    {
        public ThemeRewardable(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 时光影吧
    public class ThemeTimeMemory : ThemeRewardable
    {
        public ThemeTimeMemory(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 主题活动：登录天
    public class ThemeMain : Theme
    {
        /// <summary>
        /// Key "0k" is given a different meaning by ThemeMain, ThemePresent, ThemeTohnoTower,
        /// ThemeDisplay, ThemeWishDraw, ThemeKuroshioJoy and ThemeKuroshio. Each class keeps to its
        /// own descriptor, but a second "0k" descriptor on any one class would land in the same
        /// key.
        /// </summary>
        public static readonly BitFlagValue32 PackFlag = new BitFlagValue32("0k", 1);

        /// <summary>
        /// ThemeHeroDraw also uses "p1", for FreeDraw; the classes are separate, so the key has a
        /// different meaning on each.
        /// </summary>
        public bool IsLossPaid { get { return GetBoolean("p1", false); } set { SetBoolean("p1", value); } }
        public ThemeMain(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 周卡（特权）
    public class ThemeWeekCard : Theme, IShopPurchasable
    {
        public ThemeWeekCard(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 累充（充值金额累积）
    public class ThemeCharged : ThemeRewardable
    {
        public ThemeCharged(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 每日首充
    public class ThemeDailyCharged : ThemeCharged
    {
        public ThemeDailyCharged(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 连续充值
    public class ThemeDaysCharged : ThemeCharged
    {
        /// <summary>
        /// Only the fallback changes: with no "pv2" stored the value reads 1 instead of 0, which
        /// also feeds RankScore and ProgLong2.
        /// </summary>
        public override int ProgValue2
        {
            get { return GetInt("pv2", 1); }
            set { SetInt("pv2", value); }
        }

        public ThemeDaysCharged(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 礼包（国宝优惠）
    public class ThemeGift : Theme, IShopPurchasable
    {
        public ThemeGift(DContainer container, string index, DData db) : base(container, index, db)
        {
            // Replaces the base s_ProgValue2. ThemeGiftTask, ThemeGiftDailyTask, ThemeHeroDraw and
            // every draw theme under it inherit s_ProgValue6.
            ProgFragValue = s_ProgValue6;
        }
    }

    // 活动礼包（新手礼包）
    public class ThemeGiftTask : ThemeGift
    {
        public ThemeGiftTask(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 活动礼包-每日任务
    public class ThemeGiftDailyTask : ThemeGiftTask
    {
        public ThemeGiftDailyTask(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 主题活动-商店（斗魂商店）
    public class ThemeShop : Theme, IShopExchangeable
    {
        public ThemeShop(DContainer container, string index, DData db) : base(container, index, db)
        {
            // s_ProgValue8 also applies to ThemePlayShop, ThemeShopGroup, ThemeShopLevel and
            // ThemeShopAutoLevel.
            ProgFragValue = s_ProgValue8;
        }
    }

    // 玩法兑换（摇钱商店）
    public class ThemePlayShop : ThemeShop
    {
        public ThemePlayShop(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 自选商店
    public class ThemeShopGroup : ThemeShop
    {
        public ThemeShopGroup(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 等级礼包
    public class ThemeShopLevel : ThemeShop
    {
        public ThemeShopLevel(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 自动刷新领取
    public class ThemeShopAutoLevel : ThemeShopLevel
    {
        public ThemeShopAutoLevel(DContainer container, string index, DData db)
            : base(container, index, db)
        {
        }
    }


    // 任务活动（新手冲级）
    public class ThemeTask : Theme
    {
        public ThemeTask(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 英雄任务(青鸟跃迁)
    public class ThemeHomoTask: Theme
    {
        public ThemeHomoTask(DContainer container, string index, DData db)
            : base(container, index, db)
        {
        }
    }

    // 月卡
    public class ThemeVip: ThemeRewardable, IShopPurchasable
    {
        public ThemeVip(DContainer container, string index, DData db)
            : base(container, index, db)
        {
        }

    }

    // 每日登录
    public class ThemeVipLogin : ThemeVip
    {
        /// <summary>
        /// The getter counts days from the stored "pv" to Domain.Daily.Day inclusive, while the
        /// setter writes the raw value, so a value written differs from the value read back.
        /// Example: day 10 with stored 7 gives 10-7+1 = 4; stored 12 gives max(0, -2)+1 = 1.
        /// </summary>
        public override int ProgValue
        {
            get { return System.Math.Max(0, Domain.Daily.Day - GetInt("pv", 0)) + 1; }
            set { SetInt("pv", value); }
        }

        public ThemeVipLogin(DContainer container, string index, DData db)
            : base(container, index, db)
        {
        }
    }

    // 副卡
    public class ThemeVipLogin2 : ThemeVipLogin
    {
        /// <summary>
        /// Same formula as ThemeVipLogin's getter.
        /// </summary>
        public override int ProgValue
        {
            get { return System.Math.Max(0, Domain.Daily.Day - GetInt("pv", 0)) + 1; }
            set { SetInt("pv", value); }
        }

        public ThemeVipLogin2(DContainer container, string index, DData db)
            : base(container, index, db)
        {
        }
    }

    // 伏笔回收(赠礼)
    public class ThemePresent : ThemeRewardable
    {
        public static FragmentValue32 BonusItemValue = new FragmentValue32("0k", 16);
        public ThemePresent(DContainer container, string index, DData db)
            : base(container, index, db)
        {
        }
    }

    // 末世塔
    public class ThemeTohnoTower : Theme
    {
        public static FragmentValue32 StarFlagValue = new FragmentValue32("0k", 3);
        public const int MaxStar = 3;
        public const int MaxDailyBattle = 10;
        public ThemeTohnoTower(DContainer container, string index, DData db)
            : base(container, index, db)
        {
        }
    }

    // 七日冲刺
    public class ThemeRush : ThemeRewardable
    {
        public ThemeRush(DContainer container, string index, DData db)
            : base(container, index, db)
        {
        }
    }

    // 七日签到
    public class ThemeSign : ThemeRewardable
    {
        /// <summary>
        /// Same day count as ThemeVipLogin: a stored "pv" of 7 reads 4 on day 10, and a stored
        /// value ahead of the day still reads 1.
        /// </summary>
        public override int ProgValue
        {
            get { return System.Math.Max(0, Domain.Daily.Day - GetInt("pv", 0)) + 1; }
            set { SetInt("pv", value); }
        }

        public ThemeSign(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 祽子解签
    public class ThemeDivinationSign : ThemeSign
    {
        public ThemeDivinationSign(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 总计算
    public class ThemeMixed : ThemeRewardable, IShopPurchasable
    {
        public ThemeMixed(DContainer container, string index, DData db) : base(container, index, db)
        {
            // Sets s_ProgValue6 like ThemeGift; ThemeHeroGrade, ThemeShapeForge and
            // ThemeThroneForge inherit it.
            ProgFragValue = s_ProgValue6;
        }
    }

    // 武魂觉醒
    public class ThemeHeroGrade : ThemeMixed
    {
        public ThemeHeroGrade(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 风暴锻造
    public class ThemeShapeForge : ThemeMixed
    {
        public ThemeShapeForge(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 王座锻造
    public class ThemeThroneForge : ThemeMixed
    {
        public ThemeThroneForge(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 国服武魂召唤
    public class ThemeHeroDraw : ThemeGift
    {
        /// <summary>
        /// Draw counters live in keys "p1" to "p7" and "d", and every wish, shape and throne draw
        /// theme below inherits them.
        /// </summary>
        public bool FreeDraw { get { return GetBoolean("p1", false); } set { SetBoolean("p1", value); } }

        public int LeftDrawTimes { get { return GetInt("p2", 0); } set { SetInt("p2", value); } }

        public int DailyDrawTimes { get { return GetInt("p3", 0); } set { SetInt("p3", value); } }

        public int LastHeroGuardTimes { get { return GetInt("p4", 0); } set { SetInt("p4", value); } }

        public int VipDrawTimes { get { return GetInt("p5", 0); } set { SetInt("p5", value); } }

        public int TenGuardProp { get { return GetInt("p6", 0); } set { SetInt("p6", value); } }
        public int NextGuardTimes { get { return GetInt("p7", 0); } set { SetInt("p7", value); } }
        public int Days { get { return GetInt("d", 0); } set { SetInt("d", value); } }
        /// <summary>
        /// Derives from ThemeGift, so ProgFragValue is s_ProgValue6 here and in every draw theme
        /// that inherits from this class.
        /// </summary>
        public ThemeHeroDraw(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 武魂玩法
    public class ThemeHeroPlay : ThemeRewardable
    {
        public ThemeHeroPlay(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 开服展示
    public class ThemeDisplay: ThemeRewardable
    {
        public static readonly BitFlagValue32 FinishFlag = new BitFlagValue32("0k", 1);

        public ThemeDisplay(DContainer container, string index, DData db) :
            base(container, index, db)
        {

        }
    }

    public class ThemeTrain : ThemeRewardable
    {
        public ThemeTrain(DContainer container, string index, DData db) :
            base(container, index, db)
        {

        }
    }

    // 免费武魂
    public class ThemeFreeHero: Theme
    {
        public ThemeFreeHero(DContainer container, string index, DData db) :
            base(container, index, db)
        {

        }
    }

    // 每日幻魔
    public class ThemeDailyBoss : Theme
    {
        public ThemeDailyBoss(DContainer container, string index, DData db) :
            base(container, index, db)
        {

        }
    }

    // 世界BOSS
    public class ThemeBoss : ThemeGroupTask
    {
        public long BossDamage { get { return GetLong("p1", 0); } set { SetLong("p1", value); } }                // 每日伤害
        public int BossStep { get { return GetInt("p2", 0); } set { SetInt("p2", value); } }                // 发奖气泡
        public int BattleUse { get { return GetInt("p3", 0); } set { SetInt("p3", value); } }                // 已使用挑战次数
        public int BattleBuy { get { return GetInt("p4", 0); } set { SetInt("p4", value); } }                   // 购买挑战次数
        public long AccuDamage { get { return GetLong("p5", 0); } set { SetLong("p5", value); } }        // 累计伤害
        public long ServerDamage { get { return GetLong("p6", 0); } set { SetLong("p6", value); } }	// 全服总伤害
        public long TargetDamage { get { return GetLong("p7", 0); } set { SetLong("p7", value); } }       // 百分比奖励目标总伤害量
        public long ServerTime { get { return GetLong("p8", 0); } set { SetLong("p8", value); } }       // 开启时间
        public int ReceiveStep { get { return GetInt("p9", 0); } set { SetInt("p9", value); } }       // 领取气泡

        /// <summary>
        /// Returns true where ThemeGroupTask returns false; ThemeBoss is the only class here that
        /// overrides it.
        /// </summary>
        public override bool NoResetGroupTask { get { return true; } }
        public ThemeBoss(DContainer container, string index, DData db) :
            base(container, index, db)
        {

        }
    }

    // 排位赛
    public class ThemeRank : Theme
    {
        public ThemeRank(DContainer container, string index, DData db) :
            base(container, index, db)
        {

        }
    }

    // 国服许愿召唤
    public class ThemeWishDraw : ThemeHeroDraw
    {
        /// <summary>
        /// Adds a fragment on "0k" and a flag on "0L". ThemeWishDraw2, ThemeWishDraw3,
        /// ThemeShpaeDraw and ThemeThroneDraw all inherit both.
        /// </summary>
        public static FragmentValue32 DrawTimesValue = new FragmentValue32("0k", 8);
        public static readonly BitFlagValue32 FirstItemGuardValue = new BitFlagValue32("0L", 1);
        public ThemeWishDraw(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 新版本国服许愿召唤
    public class ThemeWishDraw2 : ThemeWishDraw
    {
        /// <summary>
        /// Reads and writes Domain.DrawInfo.GuardWishTimes instead of "pv2", so RankScore and
        /// ProgLong2 follow that value. LongProgValue2 still reads "pv2".
        /// </summary>
        public override int ProgValue2
        {
            get { return Domain.DrawInfo.GuardWishTimes; }
            set { Domain.DrawInfo.GuardWishTimes = value; }
        }
        public ThemeWishDraw2(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 国服许愿召唤
    public class ThemeWishDraw3 : ThemeWishDraw
    {
        public ThemeWishDraw3(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }


    // 国服风暴召唤
    public class ThemeShpaeDraw : ThemeWishDraw
    {
        public ThemeShpaeDraw(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 国服王座召唤
    public class ThemeThroneDraw : ThemeWishDraw
    {
        public ThemeThroneDraw(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 双幸福大海 - 每天抽卡次数
    public class ThemeKuroshioJoy : Theme
    {
        public static readonly BitFlagValue32 DailyValue = new BitFlagValue32("0k", 1);
        public ThemeKuroshioJoy(DContainer container, string index, DData db) :
            base(container, index, db)
        {

        }
    }

    // 双幸福大海
    public class ThemeKuroshio : Theme
    {
        public static readonly BitFlagValue32 DailyValue = new BitFlagValue32("0k", 1);
        public ThemeKuroshio(DContainer container, string index, DData db) :
            base(container, index, db)
        {

        }
    }


    // 分配
    public class ThemeAssign : Theme
    {
        /// <summary>
        /// Balance fields use "bt" and "bv", and the two int arrays use "p2" and "p3";
        /// CarnivalDisplay inherits all four.
        /// </summary>
        public long BalanceTime { get { return GetLong("bt", 0); } set { SetLong("bt", value); } }
        public int BalanceValue { get { return GetInt("bv", 0); } set { SetInt("bv", value); } }
        public int[] Normal { get { return GetIntArray("p2"); } set { Set("p2", value); } }
        public int[] Thrones { get { return GetIntArray("p3"); } set { Set("p3", value); } }
        public ThemeAssign(DContainer container, string index, DData db) :
            base(container, index, db)
        {

        }
    }

    // 周年互动
    public class CarnivalDisplay : ThemeAssign
    {
        public CarnivalDisplay(DContainer container, string index, DData db) :
            base(container, index, db)
        {

        }
    }

    public class ThemeGroupTask : Theme
    {
        /// <summary>
        /// False here and in ThemeDrawTask and CarnivalDraw; only ThemeBoss overrides it to true.
        /// </summary>
        public virtual bool NoResetGroupTask { get { return false; } }
        public ThemeGroupTask(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    public class ThemeDrawTask : ThemeGroupTask
    {
        public ThemeDrawTask(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    // 周年抽奖(每日&累计任务)
    public class CarnivalDraw : ThemeDrawTask
    {
        public CarnivalDraw(DContainer container, string index, DData db) :
            base(container, index, db)
        {

        }
    }
}
