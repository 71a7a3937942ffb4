/*
 * Holds per-player state for a synthesis theme: buy, join and total-join counters, three score
 * tracks each with daily, total and best values, and a long seed. Each property reads and writes
 * one short key in the theme store. The class holds no logic, so callers decide resets, totals and
 * best-score updates.
 */
namespace ETModel
{
	public class YummySynthesis : Theme
	{
		public int BuyTimes
		{
			get
			{
				return GetInt("bt");
			}
			set
			{
				SetInt("bt", value);
			}
		}

		public int JoinTimes
		{
			get
			{
				return GetInt("jt");
			}
			set
			{
				SetInt("jt", value);
			}
		}

		public int JoinTimesAll
		{
			get
			{
				return GetInt("jta");
			}
			set
			{
				SetInt("jta", value);
			}
		}

		/// <summary>
		/// Each numbered track has its own daily (ds), total (ts) and max (ms) key, for example
		/// ds1/ts1/ms1. This class does not keep a track's values consistent or relate one track to
		/// another.
		/// </summary>
		public int DailyScore1
		{
			get
			{
				return GetInt("ds1");
			}
			set
			{
				SetInt("ds1", value);
			}
		}

		public int DailyScore2
		{
			get
			{
				return GetInt("ds2");
			}
			set
			{
				SetInt("ds2", value);
			}
		}

		public int DailyScore3
		{
			get
			{
				return GetInt("ds3");
			}
			set
			{
				SetInt("ds3", value);
			}
		}

		public int TotalScore1
		{
			get
			{
				return GetInt("ts1");
			}
			set
			{
				SetInt("ts1", value);
			}
		}

		public int TotalScore2
		{
			get
			{
				return GetInt("ts2");
			}
			set
			{
				SetInt("ts2", value);
			}
		}

		public int TotalScore3
		{
			get
			{
				return GetInt("ts3");
			}
			set
			{
				SetInt("ts3", value);
			}
		}

		public int MaxScore1
		{
			get
			{
				return GetInt("ms1");
			}
			set
			{
				SetInt("ms1", value);
			}
		}

		public int MaxScore2
		{
			get
			{
				return GetInt("ms2");
			}
			set
			{
				SetInt("ms2", value);
			}
		}

		public int MaxScore3
		{
			get
			{
				return GetInt("ms3");
			}
			set
			{
				SetInt("ms3", value);
			}
		}

		public long Seed
		{
			get
			{
				return GetLong("seed");
			}
			set
			{
				SetLong("seed", value);
			}
		}

		public YummySynthesis(DContainer container, string index, DData db)
		  : base(container, index, db)
		{
		}
	}
}
