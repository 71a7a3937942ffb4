using ETModel;
using System.Collections.Generic;

namespace ETHotfix
{
	/// <summary>
	/// Holds the pool rows of one group in insertion order and draws one at random, weighting each
	/// row by its Weight.
	/// </summary>
	public class EmblemPoolGroupConfig
	{
		public List<EmblemPoolConfig> Configs;

		public static EmblemPoolGroupConfig Create(EmblemPoolConfig config) {
			var ret = new EmblemPoolGroupConfig();
			ret.Configs = new List<EmblemPoolConfig>() { config };
			return ret;
		}

		public void AddConfig(EmblemPoolConfig config) {
			Configs.Add(config);
		}

		public EmblemPoolConfig GetRandomConfig(RandomX random)
		{
			// The lambda ignores its second argument, so only cfg.Weight sets each row's odds.
			return random.Select(Configs, (cfg, weight) => cfg.Weight);
		}
	}
}
