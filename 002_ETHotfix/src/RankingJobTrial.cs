/*
 * Five permanent trial rankings, types 37 to 41: one overall list and four class lists. Each sets
 * only its Type and the Forever period, so its keys take the form rank_{Type}_{subType} with no
 * date.
 */
using System;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 职业试炼总榜
	/// </summary>
	public class RankingJobTrialAll : ARankHandler {

		public override int Type => 37;
		protected override int Period => TimePeriod.Forever;
	}

	/// <summary>
	/// 近战系试炼排行
	/// </summary>
	public class RankingJobTrial1 : ARankHandler {

		public override int Type => 38;
		protected override int Period => TimePeriod.Forever;
	}

	/// <summary>
	/// 远程系试炼排行
	/// </summary>
	public class RankingJobTrial2 : ARankHandler {

		public override int Type => 39;
		protected override int Period => TimePeriod.Forever;
	}

	/// <summary>
	/// 辅助系试炼排行
	/// </summary>
	public class RankingJobTrial3 : ARankHandler {

		public override int Type => 40;
		protected override int Period => TimePeriod.Forever;
	}

	/// <summary>
	/// 妖灵系试炼排行
	/// </summary>
	public class RankingJobTrial4 : ARankHandler {

		public override int Type => 41;
		protected override int Period => TimePeriod.Forever;
	}
}
