/*
 * Permanent ranking of type 7 scored by the role's MaxPower. Each member also carries the integer
 * array under figure key "re" as Payloads.
 */
using System;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 指挥官战力排行
	/// </summary>
	public class RankingPower : ARankHandler {

		public override int Type => 7;

		protected override int Period => TimePeriod.Forever;

		protected override long GetUnlockScore(Role role) {
			return role.MaxPower;
		}

		protected override void Resolve(RankMember member, DData figure) {
			base.Resolve(member, figure);
			member.Payloads = figure.QueryIntArray("re", false);
		}

	}
}
