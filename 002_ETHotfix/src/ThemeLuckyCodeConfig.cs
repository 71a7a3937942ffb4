/*
 * Builds the lucky code timer and turns a period's code numbers into display strings. CreateTimer
 * lays out one period per day from startTime: a prepare node and an exchange node at the day's
 * start, then a balance node and a display node. GetTable shuffles the ten digits (Fisher–Yates)
 * with a RandomX obtained for the given time. Format then spells a code with that table.
 */
using System.Text;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 幸运码（一元抽奖）的计时器与号码显示：活动每天为一期，期初准备（其时间定本期密表）并开启兑换，
	/// 期末前结算抽奖，再展示结果发奖（ThemeLuckyCodeState）；兑换得到的号码是本期从 1 起的序号，
	/// 显示时按本期密表写成定长的字符
	/// </summary>
	public static class ThemeLuckyCodeConfig
	{
		/// <summary>
		/// 每期开启兑换的时长（guessed: no file shows it）
		/// </summary>
		public const int ExchangeTime = 22 * 3600;

		/// <summary>
		/// 结算后展示结果、发奖的延迟（guessed）
		/// </summary>
		public const int DisplayDelay = 3600;

		/// <summary>
		/// 号码显示的位数（guessed）
		/// </summary>
		public const int CodeLength = 8;

		private const string Alphabet = "0123456789";

		public static ChainTimer CreateTimer(ThemesConfig config, long startTime)
		{
			var timer = ChainTimer.Create("ThemeLuckyCode").SetTime(startTime).ConfigSkipNode(true);
			// Example: Duration 3 gives stages 1 to 3 at offsets 0, 86400 and 172800 s; stage 2
			// balances at 86400 + 79200 = 165600 and displays at 169200.
			for (int stage = 1; stage <= config.Duration; stage++)
			{
				long begin = (stage - 1) * 86400L;
				int prepare = ThemeLuckyCodeState.GetPrepareState(stage);
				timer.AddNode(begin, prepare);
				// Each step is ORed into the stage bits, so GetStage still reads the period and
				// GetState reads the step.
				timer.AddNode(begin, prepare | ThemeLuckyCodeState.Exchange);
				timer.AddNode(begin + ExchangeTime, prepare | ThemeLuckyCodeState.Balance);
				timer.AddNode(begin + ExchangeTime + DisplayDelay, prepare | ThemeLuckyCodeState.Display);
			}
			return timer;
		}

		/// <summary>
		/// 本期密表：按时间定序打乱的数字
		/// </summary>
		public static char[] GetTable(long time)
		{
			char[] table = Alphabet.ToCharArray();
			using (RandomX random = RandomX.Get(time))
			{
				for (int i = table.Length - 1; i > 0; i--)
				{
					int j = random.Next(i + 1);
					(table[i], table[j]) = (table[j], table[i]);
				}
			}
			return table;
		}

		/// <summary>
		/// 号码的显示：定长，每位数字按密表替换
		/// </summary>
		public static string Format(char[] ciphertext, int code)
		{
			var builder = new StringBuilder(CodeLength);
			int radix = ciphertext.Length;
			for (int i = 0; i < CodeLength; i++)
			{
				// Each pass takes the lowest base-radix digit and prepends its table symbol. Code
				// 42 with 10 symbols gives six table[0], then table[4], table[2]. Digits beyond
				// CodeLength places are dropped.
				builder.Insert(0, ciphertext[code % radix]);
				code /= radix;
			}
			return builder.ToString();
		}
	}
}
