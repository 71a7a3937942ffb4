/*
 * Permanent ranking of type 10 scored by the profile's CollectValue. Each member also carries the
 * integer array under figure key "af" as Payloads.
 */
using System;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 收集战榜
	/// </summary>
	public class RankingCollect : ARankHandler {

		public override int Type => 10;
		protected override int Period => TimePeriod.Forever;

		protected override long GetUnlockScore(Role role) {
			return role.Profile.CollectValue;
		}

		protected override void Resolve(RankMember member, DData figure) {
			base.Resolve(member, figure);
			member.Payloads = figure.QueryIntArray("af", false);
		}
	}
}
