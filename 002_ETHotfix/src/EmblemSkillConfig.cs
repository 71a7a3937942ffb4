using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One emblem skill row; EmblemSkillConfigCategory groups them by Group.
	/// </summary>
	public class EmblemSkillConfig : IConfig
	{
	}
}
