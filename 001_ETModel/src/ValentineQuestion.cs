/*
 * Keeps group-task state for a question theme: over and play times, a score, the current question
 * index, a balanced flag, daily, total and best scores, and join and buy counters. It also
 * declares static fragment and bit-flag values over keys 0k, 0m and 0n. Each property maps to one
 * key, and the class holds no logic.
 */
namespace ETModel
{
	public class ValentineQuestion : ThemeGroupTask
	{
		public static readonly FragmentValue QuestionValue = new FragmentValue("0k", 8);
		public static readonly BitFlagValue32 QuestionFlag = new BitFlagValue32("0m", 1);
		public static readonly FragmentValue32 RandomList = new FragmentValue32("0n", 3);

		/// <summary>
		/// OverTime and PlayTime are longs under ot and pt, the same keys CarnivalCard uses.
		/// </summary>
		public long OverTime
		{
			get
			{
				return this.GetLong("ot");
			}
			set
			{
				this.SetLong("ot", value);
			}
		}

		public long PlayTime
		{
			get
			{
				return this.GetLong("pt");
			}
			set
			{
				this.SetLong("pt", value);
			}
		}

		public int Score
		{
			get
			{
				return this.GetInt("p1");
			}
			set
			{
				this.SetInt("p1", value);
			}
		}

		/// <summary>
		/// Stored under p2 next to Score under p1. This class never advances it or checks it
		/// against any bound.
		/// </summary>
		public int QuestionIndex
		{
			get
			{
				return this.GetInt("p2");
			}
			set
			{
				this.SetInt("p2", value);
			}
		}

		/// <summary>
		/// A boolean under p3, read and written through GetBoolean/SetBoolean rather than the int
		/// accessors.
		/// </summary>
		public bool IsBalanced
		{
			get
			{
				return this.GetBoolean("p3");
			}
			set
			{
				this.SetBoolean("p3", value);
			}
		}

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

		public ValentineQuestion(DContainer container, string index, DData db)
		  : base(container, index, db)
		{
		}
	}
}
