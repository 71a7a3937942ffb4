using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The legion cup by win streak (the row's Id; streaks past MaxId use the last row): the percent
	/// cut (Attr) the streaking side gets.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class LegionCupWinTimesAttrConfigCategory : ACategory<LegionCupWinTimesAttrConfig>
	{
		public static LegionCupWinTimesAttrConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class LegionCupWinTimesAttrConfig : IConfig
	{
		protected Fix64 m_Attr;

		// 百分比
		public Fix64 Attr { get { Initialize(); return m_Attr; } protected set { m_Attr = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Attr = QueryFix64("Attr");
			return base.Initialize();
		}
	}
}
