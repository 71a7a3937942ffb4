using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// A role's lode (mine): its levels' rows.
	/// </summary>
	public static partial class LodeEnsExtension
	{
		/// <summary>
		/// The row of a level of this lode (its challenge battle and win rewards), or null past the
		/// last level.
		/// </summary>
		public static LodeLevelConfig GetLodeConfig(this LodeEns self, int level)
		{
			return LodeLevelConfigCategory.Instance.GetConfig(self.ID, level);
		}

		/// <summary>
		/// Whether the lode's next level can be challenged: false past the last level; config is
		/// that level's row (the one the lode battle fights, as BattleArgs_Lode takes it).
		/// </summary>
		public static bool CheckChallenge(this LodeEns self, out LodeLevelConfig config)
		{
			config = self.GetLodeConfig(self.Level + 1);
			return config != null;
		}
	}
}
