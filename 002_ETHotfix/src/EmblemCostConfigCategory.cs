/*
 * Loads emblem cost rows and regroups them after loading. Each row goes into an
 * EmblemCostGroupConfig chosen by its Group, and inside that group it is keyed by its Mat value. A
 * lookup takes a group and an amount and returns the row whose Mat equals the amount, or null.
 * EmblemCostConfig turns its numbered ItemIdN/ItemNumN columns into a list of (item id, count)
 * pairs once it is initialized.
 */
using ETModel;
using System;
using System.Collections.Generic;

namespace ETHotfix
{
	[Config(-1073741568)]
	public class EmblemCostConfigCategory : ACategory<EmblemCostConfig>
	{
		public const int MaxMat = 5;
		private Dictionary<int, EmblemCostGroupConfig> m_Configs;
		public static EmblemCostConfigCategory Instance;

		protected override void OnInitialized()
		{
			base.OnInitialized();
			// The map is rebuilt from scratch on every initialization, after base.OnInitialized
			// has filled dict.
			this.m_Configs = new Dictionary<int, EmblemCostGroupConfig>();
			this.dict.Foreach(key =>
			{
				var cfg = this.dict[key];
				if (this.m_Configs.ContainsKey(cfg.Group))
				{
					// Rows sharing a Group land in the same group object. A second row with the
					// same Group and Mat makes Dictionary.Add throw.
					this.m_Configs[cfg.Group].AddConfig(cfg);
				}
				else
				{
					this.m_Configs.Add(cfg.Group, EmblemCostGroupConfig.Create(cfg));
				}
			});
		}

		public EmblemCostConfig GetCostConfig(int group)
		{
			// Amount defaults to 1, so GetCostConfig(7) equals GetCostConfig(7, 1).
			return GetCostConfig(group, 1);
		}
		public EmblemCostConfig GetCostConfig(int group, int amount)
		{
			EmblemCostGroupConfig cost;
			if (this.m_Configs.TryGetValue(group, out cost))
			{
				return cost.GetConfig(amount);
			}
			// An unknown group gives null, and an unknown amount in a known group also gives null
			// through EmblemCostGroupConfig.GetConfig.
			return null;
		}

		public EmblemCostGroupConfig GetGroupConfig(int group)
		{
			EmblemCostGroupConfig cost;
			if (this.m_Configs.TryGetValue(group, out cost)) {
				return cost;
			}
			return null;
		}

		public override Type ConfigType { get { return typeof(EmblemCostConfig); } }

        public override string ConfigFile { get { return "Emblem/EmblemCostConfig"; } }

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public partial class EmblemCostConfig
	{
		public List<(int, int)> CostItems;

		protected override void OnInitialized()
		{
			base.OnInitialized();

			// Uses the default column prefixes, so ItemId1/ItemNum1, ItemId2/ItemNum2 and so on
			// are read until an ItemNum column is missing.
			CostItems = BuildMultiCost(DB, "ItemId", "ItemNum");
		}

		public static List<(int, int)> BuildMultiCost(DData data, string kclassId = "ItemId", string kamount = "ItemNum")
		{
			List<(int, int)> ret = new List<(int, int)>();
			int tag = 0;
			while (true)
			{
				// tag is raised at the top of the loop, so continue still moves on to the next
				// index instead of retrying the same one.
				tag++;
				string id = kamount + tag;
				// The first missing ItemNumN ends the scan, so columns after a gap in the
				// numbering are never read. Example: ItemNum1=2, ItemId1=1001, ItemNum2=0 and no
				// ItemNum3 give [(1001, 2)] plus one logged error.
				if(!data.ContainsKey(id))
				{
					break;
				}
				int amount = data.QueryInt(id);
				if(amount <= 0)
				{
					Log.Error($"消耗数量必须大于0：【{data}】");
					continue;
				}
				int classId = data.QueryInt(kclassId + tag);
				if (classId <= 0)
				{
					Log.Error($"消耗物品ID不能为空：【{data}】");
					continue;
				}
				// Pairs are stored as (item id, amount), the same order as the (itemId, count)
				// list that EmblemConfig.GetCost returns.
				ret.Add((classId, amount));
			}
			return ret;
		}
	}
}
