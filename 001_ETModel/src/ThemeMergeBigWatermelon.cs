/*
 * Holds per-player state for a merge game theme: buy, join and total-join counters, three score
 * tracks each with daily, total and best values, a long seed, and run fields for a level and for
 * the use and purchase counts of two props. Each property maps to one short key in the theme
 * store. The class holds no logic, so callers decide when run fields are cleared and when scores
 * roll up into totals and bests.
 */
namespace ETModel
{
	public class ThemeMergeBigWatermelon : Theme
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
		/// The same ds/ts/ms layout per numbered track as the other three-track themes; the tracks
		/// are kept independent.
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

		/// <summary>
		/// This key and the four prop keys below hold the state of one run. Nothing in this class
		/// resets them between runs.
		/// </summary>
		public int RunLevel
		{
			get
			{
				return GetInt("rlv");
			}
			set
			{
				SetInt("rlv", value);
			}
		}

		public int RunShakePropTimes
		{
			get
			{
				return GetInt("rspt");
			}
			set
			{
				SetInt("rspt", value);
			}
		}

		public int RunBuoyancyPropTimes
		{
			get
			{
				return GetInt("rbpt");
			}
			set
			{
				SetInt("rbpt", value);
			}
		}

		/// <summary>
		/// Purchase counts (rspb, rbpb) are kept apart from the use counts (rspt, rbpt), and this
		/// class does not derive one from the other.
		/// </summary>
		public int RunShakePropBuyTimes
		{
			get
			{
				return GetInt("rspb");
			}
			set
			{
				SetInt("rspb", value);
			}
		}

		public int RunBuoyancyPropBuyTimes
		{
			get
			{
				return GetInt("rbpb");
			}
			set
			{
				SetInt("rbpb", value);
			}
		}

		public ThemeMergeBigWatermelon(DContainer container, string index, DData db)
		  : base(container, index, db)
		{
		}
	}
}
