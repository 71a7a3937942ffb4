/*
 * Ten area training-rank handlers share one base that fixes Period at 1, reuses one localized mail
 * title and builds the mail body from the record's rank. Each subclass only pairs a Type from 2002
 * to 2011 with a Service from 11 to 20, and both step up together.
 */
using System;
using ETModel;

namespace ETHotfix
{
	public abstract class AreaRankingTrainChild : AAreaRankHandler
	{
		/// <summary>
		/// Resolved once when the handler is created, so the config, record, date and balance type
		/// given to GetMailBonusTitle never change the title.
		/// </summary>
		protected string m_RankTitle = App.ToLocalize("Mail_AreaTrainRankChildTitle");
		protected override int Period => 1;

		protected override string GetMailBonusTitle(RankConfig config, RankRecord record, long rankDate, int balanceType)
		{
			return m_RankTitle;
		}

		protected override string GetMailBonusContent(RankConfig config, RankRecord record, long rankDate, int balanceType)
		{
			return App.ToLocalize("Mail_AreaTrainRankChildContent", record.Rank);
		}

		public override int BuildSubType(IPlayServiceProxy handler, int subType)
		{
			// Packs the proxy number above the sub type, so No 3 with subType 25 gives 30025. Two
			// pairs stay distinct only while subType is between 0 and 9999.
			return handler.No * 10000 + subType;
		}
	}

	public class AreaRankingTrainChild1 : AreaRankingTrainChild
	{
		public override int Type => 2002;
		protected override int Service => 11;
	}

	public class AreaRankingTrainChild2 : AreaRankingTrainChild
	{
		public override int Type => 2003;
		protected override int Service => 12;
	}

	public class AreaRankingTrainChild3 : AreaRankingTrainChild
	{
		public override int Type => 2004;
		protected override int Service => 13;
	}

	public class AreaRankingTrainChild4 : AreaRankingTrainChild
	{
		public override int Type => 2005;
		protected override int Service => 14;
	}

	public class AreaRankingTrainChild5 : AreaRankingTrainChild
	{
		public override int Type => 2006;
		protected override int Service => 15;
	}

	public class AreaRankingTrainChild6 : AreaRankingTrainChild
	{
		public override int Type => 2007;
		protected override int Service => 16;
	}

	public class AreaRankingTrainChild7 : AreaRankingTrainChild
	{
		public override int Type => 2008;
		protected override int Service => 17;
	}

	public class AreaRankingTrainChild8 : AreaRankingTrainChild
	{
		public override int Type => 2009;
		protected override int Service => 18;
	}

	public class AreaRankingTrainChild9 : AreaRankingTrainChild
	{
		public override int Type => 2010;
		protected override int Service => 19;
	}

	public class AreaRankingTrainChild10 : AreaRankingTrainChild
	{
		public override int Type => 2011;
		protected override int Service => 20;
	}
}
