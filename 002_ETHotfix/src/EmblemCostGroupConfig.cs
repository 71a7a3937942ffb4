/*
 * Collects the cost rows of one group keyed by Mat and tracks the largest Mat seen in MaxCount,
 * giving the highest amount that has a row.
 */
using System.Collections.Generic;

namespace ETHotfix
{
	public class EmblemCostGroupConfig
	{
		public int MaxCount;
		public Dictionary<int, EmblemCostConfig> Configs;

		public static EmblemCostGroupConfig Create(EmblemCostConfig cfg)
		{
			var ret = new EmblemCostGroupConfig();
			ret.Configs = new Dictionary<int, EmblemCostConfig>();
			ret.AddConfig(cfg);
			return ret;
		}

		public void AddConfig(EmblemCostConfig cfg)
		{
			// A duplicate Mat makes Dictionary.Add throw. MaxCount starts at 0, so a Mat of 0 or
			// below never raises it.
			this.Configs.Add(cfg.Mat, cfg);
			if (cfg.Mat > MaxCount) MaxCount = cfg.Mat;
		}

		public EmblemCostConfig GetConfig(int amount)
		{
			EmblemCostConfig ret;
			if (this.Configs.TryGetValue(amount, out ret)) {
				return ret;
			}
			return null;
		}
	}
	
}
