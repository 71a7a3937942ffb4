using System.Collections.Generic;

namespace ETHotfix
{
	/// <summary>
	/// The rows of one chain gift group, in table order.
	/// </summary>
	public class ChainGiftGroup
	{
		public List<ThemeConfig> Configs { get; } = new List<ThemeConfig>();
		public int Count => Configs.Count;
	}
}
