using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One row of the hero draw odds (its columns show in no file yet).
	/// </summary>
	public class DrawUnitPropConfig : IConfig
	{
	}
}
