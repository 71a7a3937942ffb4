using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The glory journey matches by difficulty * 10 + column (the row's Id): the power band of the
	/// opponents, in percent of the player's (Start to End).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class GloryJourneyMatchConfigCategory : ACategory<GloryJourneyMatchConfig>
	{
		public static GloryJourneyMatchConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class GloryJourneyMatchConfig : IConfig
	{
		protected int m_Start;
		protected int m_End;

		// 百分比
		public int Start { get { Initialize(); return m_Start; } protected set { m_Start = value; } }
		// 百分比
		public int End { get { Initialize(); return m_End; } protected set { m_End = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Start = QueryInt("Start");
			End = QueryInt("End");
			return base.Initialize();
		}
	}
}
