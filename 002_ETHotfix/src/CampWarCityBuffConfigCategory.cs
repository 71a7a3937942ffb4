using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class CampWarCityBuffConfigCategory : ACategory<CampWarCityBuffConfig>
	{
		public static CampWarCityBuffConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}
}
