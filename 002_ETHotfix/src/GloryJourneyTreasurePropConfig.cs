using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The glory journey treasure levels' weights by difficulty (the row's Id): Props[i] weighs level
	/// i + 1.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class GloryJourneyTreasurePropConfigCategory : ACategory<GloryJourneyTreasurePropConfig>
	{
		public static GloryJourneyTreasurePropConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class GloryJourneyTreasurePropConfig : IConfig
	{
		protected int[] m_Props;

		public int[] Props { get { Initialize(); return m_Props; } protected set { m_Props = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Props = QueryIntArrayS("Props");
			return base.Initialize();
		}
	}
}
