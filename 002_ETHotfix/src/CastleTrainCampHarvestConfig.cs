using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The training camp's harvest (training seat) rows by number; the game side only checks a row exists
	/// (TrainServiceProxy), the area reads its columns.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class CastleTrainCampHarvestConfigCategory : ACategory<CastleTrainCampHarvestConfig>
	{
		public static CastleTrainCampHarvestConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class CastleTrainCampHarvestConfig : IConfig
	{
	}
}
