using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The glory journey rewards by number (the row's Id) as bonus columns.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class GloryJourneyRewardConfigCategory : ACategory<GloryJourneyRewardConfig>
	{
		public static GloryJourneyRewardConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class GloryJourneyRewardConfig : IConfig
	{
	}
}
