/*
 * Permanent hero-power rankings, with one subclass per race. Each subclass pairs a ranking Type
 * with the Race that GetRankHeroPower reads for the unlock score. Resolve also stores, as Payload,
 * the figure integer under the key FigureType.GetRaceHerosStr returns for that race.
 */
using System;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 指挥官战力排行
	/// </summary>
	public abstract class ARankingHero : ARankHandler {

		protected override int Period => TimePeriod.Forever;
		protected abstract int Race { get; }

		protected ARankingHero() {
			
		}

		protected override long GetUnlockScore(Role role) {
			return role.SerProfile.GetRankHeroPower(Race);
		}

		protected override void Resolve(RankMember member, DData figure) {
			base.Resolve(member, figure);
			// A missing race key yields 0.
			member.Payload = figure.QueryInt(FigureType.GetRaceHerosStr(Race), 0);
		}
	}

	/// <summary>
	/// 暗夜战力排行榜
	/// </summary>
	public class RankingHero1 : ARankingHero {

		public override int Type => 1;

		protected override int Race => 1;
	}

	/// <summary>
	/// 奥法战力排行榜
	/// </summary>
	public class RankingHero2 : ARankingHero {

		public override int Type => 2;

		protected override int Race => 2;
	}

	/// <summary>
	/// 圣教军战力排行榜
	/// </summary>
	public class RankingHero3 : ARankingHero {

		public override int Type => 3;

		protected override int Race => 3;
	}

	/// <summary>
	/// 血族战力排行榜
	/// </summary>
	public class RankingHero4 : ARankingHero {

		public override int Type => 4;

		protected override int Race => 4;
	}

	/// <summary>
	/// 魔能战力排行榜
	/// </summary>
	public class RankingHero5 : ARankingHero {

		public override int Type => 5;

		protected override int Race => 5;
	}

	/// <summary>
	/// 夜幕战力排行榜
	/// </summary>
	public class RankingHero6 : ARankingHero {

		public override int Type => 6;

		protected override int Race => 6;
	}

	/// <summary>
	/// 新丛林战力排行榜
	/// </summary>
	public class RankingHero7 : ARankingHero {

		/// <summary>
		/// Type and Race differ here: type 42 reads race 31.
		/// </summary>
		public override int Type => 42;

		protected override int Race => 31;
	}
}
