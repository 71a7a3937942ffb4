using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One play task pool row.
	/// </summary>
	public class PlayTaskPoolConfig : IConfig
	{
	}
}
