using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The castle peak region rewards by region (the row's Id) as bonus columns.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class CastlePeakRegionRewardConfigCategory : ACategory<CastlePeakRegionRewardConfig>
	{
		public static CastlePeakRegionRewardConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class CastlePeakRegionRewardConfig : IConfig
	{	}
}
