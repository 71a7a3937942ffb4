using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class CampWarCityBuffConfigCategory : ACategory<CampWarCityBuffConfig>
	{
		public static CampWarCityBuffConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}

		/// <summary>
		/// Guessed from the callers: battles read the table only when it holds a garrison buff and
		/// a surrounded buff.
		/// </summary>
		public bool IsBattleConfigValid => FindIds(CampWarCityBuffType.Garrison).Count > 0 && FindIds(CampWarCityBuffType.Surrounded).Count > 0;

		/// <summary>
		/// The garrison buffs of an owned city, with the surrounded buffs added when every
		/// neighbour is held by another faction (guessed from the buff types' names).
		/// </summary>
		public int[] GetBattleBuffIds(bool surrounded)
		{
			var ids = FindIds(CampWarCityBuffType.Garrison);
			if (surrounded) ids.AddRange(FindIds(CampWarCityBuffType.Surrounded));
			return ids.ToArray();
		}

		private System.Collections.Generic.List<int> FindIds(int buffType)
		{
			var ids = new System.Collections.Generic.List<int>();
			foreach (var config in Values)
			{
				if (config.BuffType == buffType) ids.Add(config.Id);
			}
			return ids;
		}
	}
}
