/*
 * Loads the camp war city table and publishes itself as the shared Instance after initialisation.
 */
using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class CampWarCityConfigCategory : ACategory<CampWarCityConfig>
	{
		public static CampWarCityConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}
}
