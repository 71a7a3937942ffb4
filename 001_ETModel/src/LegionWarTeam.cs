namespace ETModel
{
	/// <summary>
	/// 军团战参赛队伍: one legion in a day's legion war, kept under the legion's guid. Its first fields
	/// come from what the war system builds for it (name, icon, dist, level, p1 成员数, p2 战力,
	/// p3 总活跃, p4 三日活跃); the keys of the fields set during the war (p5 to p8) are guessed.
	/// </summary>
	public class LegionWarTeam : DEntity
	{
		public LegionWarTeam(DContainer container, string index, DData db, bool isDirty)
			: base(container, index, db, isDirty)
		{
		}

		/// <summary>
		/// The legion's guid (the container index).
		/// </summary>
		public string Guid => m_Index;

		public string Name => GetString("name");

		public int Level => GetInt("level", 0);

		public int MemberCount => GetInt("p1", 0);

		public long Power => GetLong("p2", 0);

		public long Active => GetLong("p3", 0);

		public long ThreeDayActive => GetLong("p4", 0);

		/// <summary>
		/// 对手军团 (empty for a bye)
		/// </summary>
		public string Enemy
		{
			get { return GetString("p5", string.Empty); }
			set { SetString("p5", value); }
		}

		/// <summary>
		/// 当日战绩分
		/// </summary>
		public int Score
		{
			get { return GetInt("p6", 0); }
			set { SetInt("p6", value); }
		}

		/// <summary>
		/// 匹配积分 (x10000)
		/// </summary>
		public int MatchScore
		{
			get { return GetInt("p7", 0); }
			set { SetInt("p7", value); }
		}

		/// <summary>
		/// When the score last rose.
		/// </summary>
		public long ScoreTime
		{
			get { return GetLong("p8", 0); }
			set { SetLong("p8", value); }
		}

		public void AddScore(int score, long time)
		{
			Score += score;
			ScoreTime = time;
		}
	}
}
