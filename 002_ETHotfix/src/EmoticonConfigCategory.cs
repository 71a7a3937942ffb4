/*
 * Loads emoticon rows and decides which ids a player may see, send or obtain from a dress.
 * Visibility comes from EmoticonConfig.IsAvailable, sending also needs IsUnlocked, and dress
 * packages match rows through GetUnlockDress. Disabled rows are left out of the Group map built
 * after loading.
 */
using ETModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ETHotfix
{
    [Config(-1073741568)]
	public class EmoticonConfigCategory : ACategory<EmoticonConfig>
	{
		protected Dictionary<int, List<int>> m_Groups;
		public static EmoticonConfigCategory Instance;

		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_Groups = new Dictionary<int, List<int>>();
			foreach (var cfg in dict.Values)
			{
				if (cfg.Disable) continue;
				m_Groups.Add(cfg.Group, cfg.Id);
			}
		}

		public List<int> GetGroup(int group)
		{
			if (group == 0)
				return dict.Keys.ToList();
			return m_Groups.Get(group);
		}

		public List<int> GetVisibleGroup(int group, Player player)
		{
			var ret = new List<int>();
			foreach (var cfg in dict.Values)
			{
				// Group 0 matches every group, and the matching ids are sorted ascending before
				// they are returned.
				if (group == 0 || cfg.Group == group)
				{
					if (cfg.IsAvailable(player))
					{
						ret.Add(cfg.Id);
					}
				}
			}
			ret.Sort();
			return ret;
		}

		public List<int> GetDressPackage(int dressId)
		{
			var ret = new List<int>();
			foreach (var cfg in dict.Values)
			{
				var dress = cfg.GetUnlockDress();
				// Only enabled rows whose unlock resolves to the requested dress id are kept.
				if (!cfg.Disable && dress != null && dress.Id == dressId)
				{
					ret.Add(cfg.Id);
				}
			}
			ret.Sort();
			return ret;
		}

		public bool CanSend(int id, Player player)
		{
			var cfg = Get(id);
			// Evaluation stops at a missing row, before IsAvailable is called on it.
			return cfg != null && cfg.IsAvailable(player) && cfg.IsUnlocked(player);
		}

		public override Type ConfigType { get { return typeof(EmoticonConfig); } }

        public override string ConfigFile { get { return "EmoticonConfig"; } }

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}
}
