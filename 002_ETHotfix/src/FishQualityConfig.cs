/*
 * Maps each fish quality row to a diamond price and a bonus item with its count, reading the
 * columns lazily on first property access; EndInit publishes the loaded category through the
 * static Instance.
 */
using System;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// What a fish of each quality is worth: its diamond price and its bonus item, by quality (Id).
	/// </summary>
	[Config(-1073741568)]
	public class FishQualityConfigCategory : ACategory<FishQualityConfig>
	{
		public static FishQualityConfigCategory Instance;

		public override string ConfigFile => "Fish/FishQualityConfig";

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class FishQualityConfig : IConfig
	{
		protected int m_Diamond;
		protected int m_BonusItem;
		protected int m_BonusNum;

		public int Diamond { get { Initialize(); return m_Diamond; } protected set => m_Diamond = value; }
		public int BonusItem { get { Initialize(); return m_BonusItem; } protected set => m_BonusItem = value; }
		public int BonusNum { get { Initialize(); return m_BonusNum; } protected set => m_BonusNum = value; }

		public override bool Initialize()
		{
			// Each getter calls Initialize first, so the first read of any property fills all
			// three fields; once m_Initialized is set, later calls stop here and return false.
			if (m_Initialized) return false;
			Diamond = QueryInt("Diamond");
			BonusItem = QueryInt("BonusItem");
			BonusNum = QueryInt("BonusNum");
			return base.Initialize();
		}
	}
}
