/*
 * Holds a role's personal legion data under "leg": membership, boss challenge counters and damage,
 * aid requests, legion war wins, a seasonal shop, and daily red-packet and shop fields. Plain
 * values use short string keys through the typed accessors. Per-number flags and counters go
 * through nine static BitFlagValue32 and FragmentValue32 descriptors on keys "0a" to "0i". Each
 * group of methods wraps one descriptor: Set/Check for flags, Add/Get/Sub/Reset for counters, and
 * FirstFalse for the next unset flag.
 */
using System;

namespace ETModel
{
    /// <summary>
    /// 行会仓库个人数据
    /// </summary>
    public class LegionInfo : IRoleObject
    {
		/// <summary>
		/// Each descriptor has its own key, so resetting one group never touches another; a new
		/// group needs a key not used here.
		/// </summary>
		private static readonly BitFlagValue32 s_LegionBossDamageAchieve = new BitFlagValue32("0a", 1);
		/// <summary>
		/// Counter descriptor: one int per type number, raised by AddDonateTimes and cleared by
		/// ResetDonateTimes.
		/// </summary>
		private static readonly FragmentValue32 s_DonateTimes = new FragmentValue32("0b", 10);
		private static readonly BitFlagValue32 s_LegionAidWeeklyAchieve = new BitFlagValue32("0c", 1);
		private static readonly FragmentValue32 s_WildRoarShop = new FragmentValue32("0d", 10);
		private static readonly BitFlagValue32 s_LegionWarSelfAchieve = new BitFlagValue32("0e", 1);
		private static readonly BitFlagValue32 s_LegionWarLegionAchieve = new BitFlagValue32("0f", 1);
		private static readonly BitFlagValue32 s_LegionBossBalance = new BitFlagValue32("0g", 1);
		private static readonly BitFlagValue32 s_LegionBossKill = new BitFlagValue32("0h", 1);

		private static readonly FragmentValue32 s_RedPackTaskTimes = new FragmentValue32("0i", 5);

		public override string DataKey
        {
            get { return "leg"; }
        }

        public LegionInfo(DDomain domain, DData db) : base(domain, db, true, true) { }

        /// <summary>
        /// 是否加入行会
        /// </summary>
        public bool IsJoin
        {
            // Derived, not stored: true only when Guid is neither null nor empty, so setting Guid
            // to null or "" marks the role as outside any legion.
            get { return !string.IsNullOrEmpty(Guid); }
        }

        /// <summary>
        /// 加入的行会Guid
        /// </summary>
        public string Guid
        {
            // Null when no legion id has been stored.
            get { return GetString("id", null); }
            set { SetString("id", value); }
        }

        /// <summary>
        /// 退出时间
        /// </summary>
        public long QuitTime
        {
            // Stored on its own key, so clearing Guid leaves the quit time in place.
            get { return GetLong("qt", 0); }
            set { SetLong("qt", value); }
        }

        /// <summary>
        /// 行会试炼BOSS挑战难度
        /// </summary>
        public int LegionBossDifficulty
        {
            get { return GetInt("p1", 0); }
            set { SetInt("p1", value); }
        }

        /// <summary>
        /// 行会BOSS总伤害
        /// </summary>
        public long LegionBossDamage
		{
			// Running total on "lbd", kept apart from the single best record on "lbmd"; callers
			// must update each one themselves.
			get { return GetLong("lbd", 0); }
			set { SetLong("lbd", value); }
		}

		/// <summary>
		/// 行会BOSS伤害最大记录
		/// </summary>
		public long LegionBossMaxDamage
        {
            get { return GetLong("lbmd", 0); }
            set { SetLong("lbmd", value); }
        }

        /// <summary>
        /// 行会BOSS今日剩余次数
        /// </summary>
        public int LegionBossTimes
        {
            get { return GetInt("p2", 0); }
            set { SetInt("p2", value); }
        }

        /// <summary>
        /// 行会BOSS今日购买次数
        /// </summary>
        public int LegionBossBuyTimes
        {
            get { return GetInt("p3", 0); }
            set { SetInt("p3", value); }
        }

        /// <summary>
        /// 请求协助次数-免费
        /// </summary>
        public int FreeAidTimes
        {
            get { return GetInt("fat", 0); }
            set { SetInt("fat", value); }
        }

        /// <summary>
        /// 请求协助次数-钻石
        /// </summary>
        public int DiamondAidTimes
        {
            get { return GetInt("dat", 0); }
            set { SetInt("dat", value); }
        }

        /// <summary>
        /// 每周协助获胜次数
        /// </summary>
        public int WeeklyAidTimes
		{
            get { return GetInt("wat", 0); }
            set { SetInt("wat", value); }
        }

        /// <summary>
        /// 协助信息
        /// </summary>
        public DData AidInfo
        {
            get { return GetData("ai"); }
            set { SetData("ai", value); }
        }

        /// <summary>
        /// 协助聊天时间
        /// </summary>
        public long AidChatTime
        {
            get { return GetLong("act", 0); }
            set { SetLong("act", value); }
        }


        /// <summary>
        ///行会战胜利次数
        /// </summary>
        public int LegionWarWinTimes
		{
			get { return GetInt("lwwt", 0); }
			set { SetInt("lwwt", value); }
		}

		/// <summary>
		/// 万圣荒魂使用记录
		/// </summary>
		public DData WildRoarItems
		{
			get { return GetData("wri"); }
			set { SetData("wri", value); }
		}

		/// <summary>
		/// 万圣奖励记录
		/// </summary>
		public int WildRoarRewardStage
		{
			get { return GetInt("wrrs", 0); }
			set { SetInt("wrrs", value); }
		}

		/// <summary>
		/// 玩家判定分数
		/// </summary>
		public long WildRoarPlayerScoreD
		{
			get { return GetLong("wrpsd", 0); }
			set { SetLong("wrpsd", value); }
		}

		/// <summary>
		/// 玩家是否使用道具
		/// </summary>
		public bool WildRoarPlayerUseItem
		{
			get { return GetBoolean("wrpui", false); }
			set { SetBoolean("wrpui", value); }
		}

		public int DailyRedPacketCount
        {
			// No fallback argument, so an unset value comes from GetInt's own default; the daily
			// shop booleans on "p6" and "p7" do the same with GetBoolean.
			get { return GetInt("p4"); }
			set { SetInt("p4", value); }
        }

		public int DailyRedPacketDiamond
		{
			get { return GetInt("p5"); }
			set { SetInt("p5", value); }
		}

		public bool DailyShopBargain
        {
			get { return GetBoolean("p6"); }
			set { SetBoolean("p6", value); }
        }

		public bool DailyShopBuy
		{
			get { return GetBoolean("p7"); }
			set { SetBoolean("p7", value); }
		}



		/// <summary>
		/// 行会BOSS伤害目标奖励
		/// </summary>
		public void SetDamageAchieve(int no, bool flag = true)
		{
			// flag defaults to true; pass false to clear bit no. The aid, war, boss balance and
			// boss kill Set methods work the same way on their own descriptors.
			s_LegionBossDamageAchieve.Set(this, no, flag);
		}
		public bool CheckDamageAchieve(int no)
		{
			return s_LegionBossDamageAchieve.Check(this, no);
		}

		/// <summary>
		/// 行会捐献次数-物资
		/// </summary>
		public void AddDonateTimes(int type)
		{
			// Adds exactly 1 to the counter for type on every call.
			s_DonateTimes.Add(this, type, 1);
		}
		public int GetDonateTimes(int type)
		{
			return s_DonateTimes.Get(this, type);
		}
		public void ResetDonateTimes(int maxNo)
		{
			// Passes maxNo straight to Reset on the donation counters; the aid, shop and
			// red-packet Reset methods do likewise on theirs.
			s_DonateTimes.Reset(this, maxNo);
		}

		/// <summary>
		/// 行会协助每周目标奖励
		/// </summary>
		public void SetAidAchieve(int no, bool flag = true)
		{
			s_LegionAidWeeklyAchieve.Set(this, no, flag);
		}
		public bool CheckAidAchieve(int no)
		{
			return s_LegionAidWeeklyAchieve.Check(this, no);
		}
		public void ResetAidAchieve(int maxNo)
		{
			s_LegionAidWeeklyAchieve.Reset(this, maxNo);
		}

		/// <summary>
		/// 行会战个人目标奖励
		/// </summary>
		public int FirstWarSelfAchieve(int maxNo)
		{
			// Returns FirstFalse on the self-achieve flags with maxNo and a third argument of 1;
			// FirstWarLegionAchieve does the same on the legion-side flags.
			return s_LegionWarSelfAchieve.FirstFalse(this, maxNo, 1);
		}
		public void SetWarSelfAchieve(int no, bool flag = true)
		{
			s_LegionWarSelfAchieve.Set(this, no, flag);
		}
		public bool CheckWarSelfAchieve(int no)
		{
			return s_LegionWarSelfAchieve.Check(this, no);
		}
		public int FirstWarLegionAchieve(int maxNo)
		{
			return s_LegionWarLegionAchieve.FirstFalse(this, maxNo, 1);
		}
		public void SetWarLegionAchieve(int no, bool flag = true)
		{
			s_LegionWarLegionAchieve.Set(this, no, flag);
		}
		public bool CheckWarLegionAchieve(int no)
		{
			return s_LegionWarLegionAchieve.Check(this, no);
		}

		/// <summary>
		/// 行会跨服宠物BOSS奖励领取
		/// </summary>
		public void SetBossBalance(int no, bool flag = true)
		{
			s_LegionBossBalance.Set(this, no, flag);
		}
		public bool CheckBossBalance(int no)
		{
			return s_LegionBossBalance.Check(this, no);
		}

		/// <summary>
		/// 行会跨服宠物BOSS击杀奖励领取
		/// </summary>
		public void SetBossKill(int no, bool flag = true)
		{
			s_LegionBossKill.Set(this, no, flag);
		}
		public bool CheckBossKill(int no)
		{
			return s_LegionBossKill.Check(this, no);
		}

		/// <summary>
		/// 万圣宠物购买道具
		/// </summary>
		public void BuyWildRoarShop(int id, int num)
		{
			// Adds num rather than 1, so one call records a multi-item purchase of that id.
			s_WildRoarShop.Add(this, id, num);
		}
		public int GetWildRoarShop(int id)
		{
			return s_WildRoarShop.Get(this, id);
		}
		public void ResetWildRoarShop(int maxNo)
		{
			s_WildRoarShop.Reset(this, maxNo);
		}


		public void AddRedPackTaskTimes(int type, int num = 1)
		{
			// num defaults to 1.
			s_RedPackTaskTimes.Add(this, type, num);
		}
		public int GetRedPackTaskTimes(int type)
		{
			return s_RedPackTaskTimes.Get(this, type);
		}
		public int SubRedPackTaskTimes(int type)
		{
			// Takes 1 from the counter for type and passes back whatever Sub returns.
			return s_RedPackTaskTimes.Sub(this, type, 1);
		}
		public void ResetRedPackTaskTimes(int maxNo)
		{
			s_RedPackTaskTimes.Reset(this, maxNo);
		}
	}
}
