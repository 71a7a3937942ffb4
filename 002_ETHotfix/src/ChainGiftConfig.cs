using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The base of the chain gift tables, which are theme tables. Their rows come in groups (a
	/// mutex chain gift lets the player pick one group).
	/// </summary>
	public class ChainGiftConfigCategory : ThemeConfigCategory
	{
		private readonly Dictionary<int, ChainGiftGroup> m_Groups = new Dictionary<int, ChainGiftGroup>();

		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_Groups.Clear();
			foreach (ThemeConfig config in dict.Values)
			{
				if (!m_Groups.TryGetValue(config.Group, out ChainGiftGroup group))
				{
					group = new ChainGiftGroup();
					m_Groups.Add(config.Group, group);
				}
				group.Configs.Add(config);
			}
		}

		/// <summary>
		/// The rows of a group, or null for a group no row has.
		/// </summary>
		public ChainGiftGroup GetGroup(int group)
		{
			Initialize();
			return m_Groups.TryGetValue(group, out ChainGiftGroup result) ? result : null;
		}
	}

	/// <summary>
	/// The base of the chain gift rows.
	/// </summary>
	public class ChainGiftConfig : ThemeConfig
	{
	}
}
