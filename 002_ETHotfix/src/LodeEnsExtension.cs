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
	}
}
