using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// A table whose rows are grouped by their Group column, in table order.
	/// </summary>
	public class IntGroupConfigCategory : ACategory<IntGroupConfig>
	{
		protected Dictionary<int, GroupConfig> m_Groups = new Dictionary<int, GroupConfig>();

		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_Groups = new Dictionary<int, GroupConfig>();
			foreach (IntGroupConfig config in dict.Values)
			{
				if (!m_Groups.TryGetValue(config.Group, out GroupConfig group))
				{
					group = new GroupConfig(config.Group);
					m_Groups.Add(config.Group, group);
				}

				group.Configs.Add(config);
			}
		}

		/// <summary>
		/// Null for a group no row has.
		/// </summary>
		public GroupConfig GetGroup(int group)
		{
			return m_Groups.TryGetValue(group, out GroupConfig result) ? result : null;
		}
	}

	/// <summary>
	/// The rows of one group.
	/// </summary>
	public class GroupConfig
	{
		public int Id { get; }
		public List<IntGroupConfig> Configs { get; } = new List<IntGroupConfig>();
		public int Count => Configs.Count;

		public GroupConfig(int id)
		{
			Id = id;
		}
	}

	/// <summary>
	/// A row of a grouped table; the row class reads Group in its Initialize.
	/// </summary>
	public class IntGroupConfig : IConfig
	{
		public virtual int Group { get; protected set; }
	}
}
