/*
 * Extends ThemeRewardable with a retroactive day count under p1 and an IsAdd flag under p2. It
 * also adds two shared bit-flag descriptors with encode strings "0k" and "0l", each of length 1.
 */
namespace ETModel
{
	public class ThemeNewSpringSign : ThemeRewardable
	{
		/// <summary>
		/// 累积补签天数
		/// </summary>
		public int Retroactive
		{
			get { return GetInt("p1", 0); }
			set { SetInt("p1", value); }
		}

		/// <summary>
		/// 是否直接购买整个活动
		/// </summary>
		public bool IsAdd
		{
			get { return GetBoolean("p2", false); }
			set { SetBoolean("p2", value); }
		}

		public ThemeNewSpringSign(DContainer container, string index, DData db) 
			: base(container, index, db)
		{
		}

		/// <summary>
		/// 每日代价天数标志
		/// </summary>
		public static readonly BitFlagValue32 DailyValue = new BitFlagValue32("0k", 1);
		public static readonly BitFlagValue32 StepValue = new BitFlagValue32("0l", 1);
	}
}
