using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class LegionBargainConfigCategory : ACategory<LegionBargainConfig>
	{
		public static LegionBargainConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}

		/// <summary>
		/// The gifts of one legion level, id to weight, for a weighted pick.
		/// </summary>
		public Dictionary<int, int> GetKeysByLevel(int level)
		{
			var keys = new Dictionary<int, int>();
			foreach (var config in Values)
			{
				if (config.Level == level) keys[config.Id] = config.Weight;
			}
			return keys;
		}
	}
}
