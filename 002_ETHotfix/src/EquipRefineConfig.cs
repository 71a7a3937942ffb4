using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One equipment refine row.
	/// </summary>
	public class EquipRefineConfig : IConfig
	{
	}
}
