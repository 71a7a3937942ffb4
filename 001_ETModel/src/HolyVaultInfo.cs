/*
 * Holds a role's holy-vault progress as typed properties over one data record stored under
 * "holyvault". Each property reads or writes a single short key ("p1" to "p12") through the
 * inherited GetInt/SetInt. Achievement bits go through one static BitFlagValue that every instance
 * shares, and each call passes in this object.
 */
namespace ETModel
{
	public class HolyVaultInfo : IRoleObject
    {
		/// <summary>
		/// Static and readonly, so one descriptor serves all instances; the bits themselves live in
		/// whichever object is passed to Set or Check.
		/// </summary>
		private static readonly BitFlagValue s_Achieve = new BitFlagValue("0a", 1);

        public override string DataKey
        {
            get { return "holyvault"; }
        }

        public HolyVaultInfo(DDomain domain, DData db) : base(domain, db, true, true) { }

		//难度
        public int Difficulty
        {
            // Reads with a fallback of 1, so a fresh record starts at difficulty 1; Level and
            // DrawLevel do the same.
            get { return GetInt("p1", 1); }
            set { SetInt("p1", value); }
        }

		//章节
		public int Level
		{
			get { return GetInt("p2", 1); }
			set { SetInt("p2", value); }
		}

		//总星数
		public int TotalStar
		{
			// Computed, not stored: the sum of the three star keys, e.g. 4 + 6 + 2 gives 12, and
			// it has no setter.
			get { return Star1 + Star2 + Star3; }
		}

		//总星数1
		public int Star1
		{
			get { return GetInt("p3", 0); }
			set { SetInt("p3", value); }
		}

		//总星数2
		public int Star2
		{
			get { return GetInt("p4", 0); }
			set { SetInt("p4", value); }
		}

		//总星数3
		public int Star3
		{
			get { return GetInt("p5", 0); }
			set { SetInt("p5", value); }
		}

		//宝箱领取
		public int StarReward
		{
			get { return GetInt("p6", 0); }
			set { SetInt("p6", value); }
		}

		//免费摇奖
		public int FreeDrawTimes
		{
			get { return GetInt("p7", 0); }
			set { SetInt("p7", value); }
		}

		//钻石摇奖
		public int BuyDrawTimes
		{
			get { return GetInt("p8", 0); }
			set { SetInt("p8", value); }
		}

		//上次摇奖
		public int LastDrawId
		{
			get { return GetInt("p9", 0); }
			set { SetInt("p9", value); }
		}

		//摇奖等级
		public int DrawLevel
		{
			get { return GetInt("p10", 1); }
			set { SetInt("p10", value); }
		}

		//解锁时间
		public int UnlockTime
		{
			get { return GetInt("p11", 0); }
			set { SetInt("p11", value); }
		}
		//绯月结界
		public int DrawGuard
		{
			get { return GetInt("p12", 0); }
			set { SetInt("p12", value); }
		}

		//设置成就
		public void SetAchieve(int no, bool flag = true)
		{
			// flag defaults to true; pass false to clear the bit numbered no.
			s_Achieve.Set(this, no, flag);
		}
		//读取成就
		public bool CheckAchieve(int no)
		{
			return s_Achieve.Check(this, no);
		}
    }
}
