using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One hero spirit row.
	/// </summary>
	public class HeroSpiritConfig : IConfig
	{
	}
}
