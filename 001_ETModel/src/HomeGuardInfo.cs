/*
 * Stores a role's home-guard progress under "homeguard": scalar counters, sub-records for saved
 * lineup, unit levels and equipment, and a long random seed. Per-chapter reward flags are packed
 * into one static BitFlagValue by folding chapter and index into a single number.
 */
namespace ETModel
{
    public class HomeGuardInfo : IRoleObject
    {
        public override string DataKey
        {
            get { return "homeguard"; }
        }

		//难度
        public int Level
        {
            get { return GetInt("p1", 0); }
            set { SetInt("p1", value); }
        }

		//章节
		public int EndlessLevel
		{
			get { return GetInt("p2", 0); }
			set { SetInt("p2", value); }
		}

		//作战次数
		public int BattleNum
		{
			get { return GetInt("p3", 0); }
			set { SetInt("p3", value); }
		}

		//保存阵容
		public DData Slots
		{
			get { return GetData("p4"); }
			set { SetData("p4", value); }
		}

		//单位等级
		public DData UnitLevel
		{
			get { return GetData("p5"); }
			set { SetData("p5", value); }
		}

		//单位装备
		public DData Equip
		{
			get { return GetData("p6"); }
			set { SetData("p6", value); }
		}

		//随机种子
		public long RandomSeed
		{
			get { return GetLong("p7", 0); }
			set { SetLong("p7", value); }
		}

		//援助等级
		public int AssistLevel
		{
			get { return GetInt("p8", 0); }
			set { SetInt("p8", value); }
		}

		/// <summary>
		/// 无尽关卡奖励领取情况
		/// </summary>
		public int EndlessReward
		{
			// No fallback argument here, unlike the other getters, so an unset value is whatever
			// GetInt's own default gives.
			get => GetInt("p10");
			set => SetInt("p10", value);
		}




		private static readonly BitFlagValue s_RewardtBitFlags = new BitFlagValue("0a", 1);
		/// <summary>
		/// 关卡奖励领取情况
		/// </summary>
		public bool CheckReward(int chapter, int index)
        {
			// Flag number is chapter * 10 + index, e.g. chapter 3, index 2 gives 32; index must
			// stay 0–9, since chapter 2, index 12 also gives 32.
			return s_RewardtBitFlags.Check(this, chapter * 10 + index);
		}
		/// <summary>
		/// 设置关卡奖励领取情况
		/// </summary>
		public void SetReward(int chapter, int index, bool flag)
        {
			// Uses the same numbering as CheckReward, so both must get matching chapter and index.
			s_RewardtBitFlags.Set(this, chapter * 10 + index, flag);
		}


		public HomeGuardInfo(DDomain domain, DData db) : base(domain, db, true, true) { }
    }
}
