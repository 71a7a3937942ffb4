using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One emblem pool row; EmblemPoolConfigCategory groups them by Group.
	/// </summary>
	public class EmblemPoolConfig : IConfig
	{
	}
}
