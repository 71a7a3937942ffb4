using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The glory journey treasures by difficulty (the row's Id) and their rewards (the bonus columns).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class GloryJourneyTreasureConfigCategory : ACategory<GloryJourneyTreasureConfig>
	{
		public static GloryJourneyTreasureConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class GloryJourneyTreasureConfig : IConfig
	{
	}
}
