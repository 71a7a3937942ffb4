using ETModel;

namespace ETHotfix
{
	public static partial class ThemeExtension
	{
		/// <summary>
		/// A surprise theme's (ice snow, spring outing) bonus for an action done amount times: one draw
		/// per time, at most maxTimes, from the theme's prize pool (keyed by the theme id, as DoDraw's
		/// default pool). Written from its callers; one draw per time is a guess.
		/// </summary>
		public static BonusInfos GetSurpriseBonus(this Theme self, int maxTimes, int amount)
		{
			BonusInfos bonus = new BonusInfos();
			var propConfig = self.GetConfig().GetCategory3<ThemeDrawPropConfigCategory>();
			if (propConfig == null)
			{
				return bonus;
			}

			var configs = propConfig.GetConfigs(self.ID);
			var result = RandomX.I.SelectMulti(propConfig.GetWeights(self.ID), System.Math.Min(amount, maxTimes));
			if (result != null)
			{
				foreach (var kv in result)
				{
					bonus.AddToClass(configs[kv.Key].ItemId, kv.Value * configs[kv.Key].Num);
				}
			}

			return bonus;
		}
	}
}
