using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One system mail row.
	/// </summary>
	public class MailConfig : IConfig
	{
	}
}
