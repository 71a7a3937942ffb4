/*
 * Loads emblem rows from Emblem/EmblemConfig and publishes the loaded category through the static
 * Instance. Each emblem finds its cost rows in EmblemCostConfigCategory by using its own Id as the
 * cost group.
 */
using ETModel;
using System;
using System.Collections.Generic;

namespace ETHotfix
{
	[Config(-1073741568)]
	public class EmblemConfigCategory : ACategory<EmblemConfig>
	{
		public static EmblemConfigCategory Instance;

		public EmblemConfig GetConfig(int itemId)
		{
			if (itemId >= 100000) {
				// Ids at or above 100000 are first mapped through EmblemEnsExtension.GetMainKey,
				// and the row is looked up under the key it returns.
				return Get(EmblemEnsExtension.GetMainKey(itemId));
			}
			return Get(itemId);
		}

		public override Type ConfigType { get { return typeof(EmblemConfig); } }

        public override string ConfigFile { get { return "Emblem/EmblemConfig"; } }

		public override void EndInit()
		{
			base.EndInit();
			// Instance is assigned only after base.EndInit finishes, so it stays null until
			// loading completes.
			Instance = this;
		}
	}

	public partial class EmblemConfig
	{
		public const int DefaultCommon = 1450;
		public const int DefaultHoly = 1460;

        public List<(int itemId, int count)> GetCost()
		{
            return GetCost(1);
		}

		public EmblemCostConfig GetCostConfig()
		{
			return GetCostConfig(1);
		}

		public List<(int itemId, int count)> GetCost(int amount)
		{
			// GetCostConfig returns null when the group or amount has no row, so the amount passed
			// here must have a matching Mat row.
			var cost = GetCostConfig(amount);
            return cost.CostItems;
		}

        public EmblemCostConfig GetCostConfig(int amount) 
		{
			return EmblemCostConfigCategory.Instance.GetCostConfig(this.Id, amount);
		}

		public int GetMaxMatCount()
		{
			var cost = EmblemCostConfigCategory.Instance.GetGroupConfig(this.Id);
			// A missing cost group yields 0 instead of null.
			return cost == null ? 0 : cost.MaxCount;
		}
	}
}
