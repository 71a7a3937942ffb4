/*
 * Holds per-player state for a flappy-style theme: daily, total and best scores, join and
 * total-join counters, a buy count and a long seed. Each property maps to one key of the theme
 * store through the Get/Set accessors. The class holds no logic, so callers handle daily resets
 * and best-score updates.
 */
namespace ETModel
{
	public class YummyFlappy : Theme
	{
		public int DailyScore
		{
			get
			{
				return this.GetInt("ds");
			}
			set
			{
				this.SetInt("ds", value);
			}
		}

		public int TotalScore
		{
			get
			{
				return this.GetInt("ts");
			}
			set
			{
				this.SetInt("ts", value);
			}
		}

		public int MaxScore
		{
			get
			{
				return this.GetInt("ms");
			}
			set
			{
				this.SetInt("ms", value);
			}
		}

		public int JoinTimes
		{
			get
			{
				return this.GetInt("jt");
			}
			set
			{
				this.SetInt("jt", value);
			}
		}

		public int JoinTimesAll
		{
			get
			{
				return this.GetInt("jta");
			}
			set
			{
				this.SetInt("jta", value);
			}
		}

		public int BuyTimes
		{
			get
			{
				return this.GetInt("bt");
			}
			set
			{
				this.SetInt("bt", value);
			}
		}

		public long Seed
		{
			get
			{
				return this.GetLong("seed");
			}
			set
			{
				this.SetLong("seed", value);
			}
		}

		public YummyFlappy(DContainer container, string index, DData db)
		  : base(container, index, db)
		{
		}
	}
}
