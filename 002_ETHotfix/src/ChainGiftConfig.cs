using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The base of the chain gift tables, which are theme tables.
	/// </summary>
	public class ChainGiftConfigCategory : ThemeConfigCategory
	{
	}

	/// <summary>
	/// The base of the chain gift rows.
	/// </summary>
	public class ChainGiftConfig : ThemeConfig
	{
	}
}
