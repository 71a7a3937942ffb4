/*
 * Keeps a role's job-trial state under "jobtrial": a battle count and refresh time, then four
 * trials that each have a level and a box value on consecutive keys. Trial 1 uses "p3"/"p4" and
 * trial 4 uses "p9"/"p10", followed by two reissue counters. All values are plain ints defaulting
 * to 0, read and written straight through GetInt/SetInt with no checks.
 */
namespace ETModel
{
    public class JobTrialInfo : IRoleObject
    {
        public override string DataKey
        {
            get { return "jobtrial"; }
        }

		//次数
        public int BattleCount
        {
            get { return GetInt("p1", 0); }
            set { SetInt("p1", value); }
        }

		//刷新时间
		public int RefreshTime
		{
			get { return GetInt("p2", 0); }
			set { SetInt("p2", value); }
		}
		
		/// <summary>
		/// 试炼1
		/// </summary>
		public int JobLevel1
		{
			get { return GetInt("p3", 0); }
			set { SetInt("p3", value); }
		}

		/// <summary>
		/// Pairs with JobLevel1 on the next key; every trial keeps this level-then-box key order.
		/// </summary>
		public int Box1
		{
			get { return GetInt("p4", 0); }
			set { SetInt("p4", value); }
		}
		/// <summary>
		/// 试炼2
		/// </summary>
		public int JobLevel2
		{
			get { return GetInt("p5", 0); }
			set { SetInt("p5", value); }
		}

		public int Box2
		{
			get { return GetInt("p6", 0); }
			set { SetInt("p6", value); }
		}
		/// <summary>
		/// 试炼3
		/// </summary>
		public int JobLevel3
		{
			get { return GetInt("p7", 0); }
			set { SetInt("p7", value); }
		}

		public int Box3
		{
			get { return GetInt("p8", 0); }
			set { SetInt("p8", value); }
		}
		/// <summary>
		/// 试炼4
		/// </summary>
		public int JobLevel4
		{
			get { return GetInt("p9", 0); }
			set { SetInt("p9", value); }
		}

		public int Box4
		{
			get { return GetInt("p10", 0); }
			set { SetInt("p10", value); }
		}
		/// <summary>
		/// 问题反馈补发
		/// </summary>
		public int Reissue
		{
			// "p11" and "p12" come right after the four trial pairs, so a further trial would need
			// keys beyond these.
			get { return GetInt("p11", 0); }
			set { SetInt("p11", value); }
		}
		/// <summary>
		/// 问题反馈补发次数
		/// </summary>
		public int ReissueNum
		{
			get { return GetInt("p12", 0); }
			set { SetInt("p12", value); }
		}







		public JobTrialInfo(DDomain domain, DData db) : base(domain, db, true, true) { }
    }
}
