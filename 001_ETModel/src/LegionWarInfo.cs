namespace ETModel
{
	/// <summary>
	/// 军团战: a legion's own legion war data, under KEY_LEGION_BATTLE_INFO (the field keys are guessed):
	/// the day's score and settlement, its bye and misses, the robots' power, the mop-up level, and
	/// the wins the box rewards count.
	/// </summary>
	public class LegionWarInfo : ILegionObject
	{
		public override string DataKey => RedisConst.KEY_LEGION_BATTLE_INFO;

		public LegionWarInfo(DDomain domain, DData db) : base(domain, db)
		{
		}

		/// <summary>当日战绩</summary>
		public int Score
		{
			get { return GetInt("p1", 0); }
			set { SetInt("p1", value); }
		}

		public void AddScore(int score)
		{
			Score += score;
		}

		/// <summary>当日已结算</summary>
		public bool IsBalance
		{
			get { return GetBoolean("p2", false); }
			set { SetBoolean("p2", value); }
		}

		/// <summary>
		/// The day's settlement time; 0 while the legion is not in the war.
		/// </summary>
		public long BalanceTime
		{
			get { return GetLong("p3", 0); }
			set { SetLong("p3", value); }
		}

		/// <summary>结算宝箱的领取记录 (by box index)</summary>
		public DData BalanceReward
		{
			get { return GetData("p4"); }
			set { Set("p4", value); }
		}

		/// <summary>当日轮空</summary>
		public bool Bye
		{
			get { return GetBoolean("p5", false); }
			set { SetBoolean("p5", value); }
		}

		/// <summary>连续未参战次数</summary>
		public int MissTimes
		{
			get { return GetInt("p6", 0); }
			set { SetInt("p6", value); }
		}

		/// <summary>机器人据点战力</summary>
		public long RobotPower
		{
			get { return GetLong("p7", 0); }
			set { SetLong("p7", value); }
		}

		/// <summary>扫荡等级</summary>
		public int MopUpLevel
		{
			get { return GetInt("p8", 0); }
			set { SetInt("p8", value); }
		}

		/// <summary>胜利次数</summary>
		public int WinTimes
		{
			get { return GetInt("p9", 0); }
			set { SetInt("p9", value); }
		}

		/// <summary>上一场是否获胜</summary>
		public bool LastWin
		{
			get { return GetBoolean("p10", false); }
			set { SetBoolean("p10", value); }
		}

		/// <summary>
		/// The settlement box opens once the day's war is settled, until the next day's matching
		/// clears the settlement time.
		/// </summary>
		public bool HasBalanceBox()
		{
			long time = BalanceTime;
			return time > 0 && DateMgr.Game.Now >= time;
		}
	}
}
