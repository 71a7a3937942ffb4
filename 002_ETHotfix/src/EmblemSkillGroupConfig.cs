/*
 * Holds the skill rows of one group as a list in insertion order. Create seeds the list with the
 * first row, and AddConfig appends the rest.
 */
using ETModel;
using System.Collections.Generic;

namespace ETHotfix
{
	public class EmblemSkillGroupConfig
	{
		public List<EmblemSkillConfig> Configs;

		public static EmblemSkillGroupConfig Create(EmblemSkillConfig config) {
			var ret = new EmblemSkillGroupConfig();
			ret.Configs = new List<EmblemSkillConfig>() { config };
			return ret;
		}

		public void AddConfig(EmblemSkillConfig config) {
			Configs.Add(config);
		}
	}
}
