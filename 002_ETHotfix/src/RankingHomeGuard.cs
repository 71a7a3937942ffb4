/*
 * Permanent ranking of type 24, with only its type and period set.
 */
using System;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 家园守卫排行
	/// </summary>
	public class RankingHomeGuard : ARankHandler {

		public override int Type => 24;
		protected override int Period => TimePeriod.Forever;
	}
}
