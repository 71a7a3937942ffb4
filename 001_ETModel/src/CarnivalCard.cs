/*
 * Keeps the state of a carnival card group task: level, over and play times, score and streak
 * counters, daily, total and best scores, and join and buy counts. It also packs a score and an
 * elapsed time into one int for ranking. BuildScore and ParseScore undo each other for inputs
 * within their limits.
 */
namespace ETModel
{
	public class CarnivalCard : ThemeGroupTask
	{
		public const int MAX_LEVEL = 3;
		/// <summary>
		/// 0xfffff is 20 bits. After the 11-bit shift in BuildScore the packed value stays below
		/// 2^31, so it remains a positive int.
		/// </summary>
		public const int MAX_SCORE = 0xfffff;
		/// <summary>
		/// 1800 fits in the 11 low bits, whose maximum is 2047, that hold the time part.
		/// </summary>
		public const int MAX_TIME = 1800;
		public static readonly FragmentValue32 CardValue = new FragmentValue32("0k", 8);
		public static readonly BitFlagValue32 CardFlag = new BitFlagValue32("0m", 1);
		public static readonly FragmentValue DailyCardNum = new FragmentValue("0n", 20);
		public static readonly FragmentValue TotalCardNum = new FragmentValue("0p", 20);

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

		public int Level
		{
			get
			{
				return this.GetInt("lv");
			}
			set
			{
				this.SetInt("lv", value);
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

		public int SerialTimes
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

		public int MaxSerialTimes
		{
			get
			{
				return this.GetInt("p3");
			}
			set
			{
				this.SetInt("p3", value);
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

		public int MaxLevelJoinTimes
		{
			get
			{
				return this.GetInt("mljt");
			}
			set
			{
				this.SetInt("mljt", value);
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

		public CarnivalCard(DContainer container, string index, DData db)
		  : base(container, index, db)
		{
		}

		/// <summary>
		/// Puts the clamped score in the high bits and 1800 minus the clamped time in the low 11
		/// bits. A higher score therefore ranks above, and at equal score a shorter time gives a
		/// larger value. Only upper limits are applied. Example: score 500 and time 100 give 500 *
		/// 2048 + 1700 = 1025700.
		/// </summary>
		public static int BuildScore(int score, int time)
		{
			if (score > MAX_SCORE)
				score = MAX_SCORE;
			if (time > MAX_TIME)
				time = MAX_TIME;
			return (score << 11) + (MAX_TIME - time);
		}

		/// <summary>
		/// Undoes BuildScore. The long is cast to int, the low 11 bits are read as 1800 minus time,
		/// and the rest is shifted down. Example: 1025700 has low bits 1700, so time is 100 and
		/// score is 500.
		/// </summary>
		public static (int, int) ParseScore(long value)
		{
			var score = (int)value;
			var time = MAX_TIME - (score & ((1 << 11) - 1));
			return (score >> 11, time);
		}
	}
}
