/*
 * Weekly legion ranking of type 20, with only its type and period set.
 */
using System;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 要塞战排行
	/// </summary>
	public class RankingLegionWar : ALegionRank {

		public override int Type => 20;

		protected override int Period => TimePeriod.Weekly;
	}
}
