/*
 * Permanent ranking of type 11 whose unlock score comes from the role's GetPictureScore.
 */
using System;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 图鉴榜
	/// </summary>
	public class RankingAtlas : ARankHandler {

		public override int Type => 11;
		protected override int Period => TimePeriod.Forever;

		protected override long GetUnlockScore(Role role) {
			return role.GetPictureScore();
		}
	}
}
