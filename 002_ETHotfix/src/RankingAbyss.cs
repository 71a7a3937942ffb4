/*
 * Monthly ranking of type 31 that accepts a score only when it is positive.
 */
using System;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 深渊排行
	/// </summary>
	public class RankingAbyss : ARankHandler {

		public override int Type => 31;
		protected override int Period => TimePeriod.Monthly;

		protected override bool CheckRule(Role role, int subType, long score, long rankDate, long joinTime) {
			return score > 0;
		}
	}
}
