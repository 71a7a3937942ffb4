using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One unit skill row.
	/// </summary>
	public class UnitSkillConfig : IConfig
	{
	}
}
