/*
 * Extends Theme with scoring and attempt counters. It keeps daily, total and max scores and join,
 * buy and total times as ints, a seed and a max rank score as longs, and a cached DData block
 * under p3. The number getters default to 0, and the class adds no logic beyond key access.
 */
namespace ETModel
{
	/// <summary>
	/// 折子纸鸢
	/// </summary>
	public class PaperKite : Theme
	{
		public int DailyScore
		{
			get { return GetInt("ds", 0); }
			set { SetInt("ds", value); }
		}

		public int TotalScore
		{
			get { return GetInt("ts", 0); }
			set { SetInt("ts", value); }
		}

		public int MaxScore
		{
			get { return GetInt("ms", 0); }
			set { SetInt("ms", value); }
		}

		public int JoinTimes
		{
			get { return GetInt("jt", 0); }
			set { SetInt("jt", value); }
		}

		public int BuyTimes
		{
			get { return GetInt("bt", 0); }
			set { SetInt("bt", value); }
		}

		public long Seed
		{
			get { return GetLong("seed", 0); }
			set { SetLong("seed", value); }
		}

		public long MaxRankScore
		{
			get { return GetLong("p1", 0); }
			set { SetLong("p1", value); }
		}

		public int TotalTimes
		{
			get { return GetInt("p2", 0); }
			set { SetInt("p2", value); }
		}

		public DData Cache
		{
			get { return GetData("p3"); }
			set { SetData("p3", value); }
		}

		public PaperKite(DContainer container, string index, DData db)
			: base(container, index, db)
		{
		}
	}
}
