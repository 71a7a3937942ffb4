using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The rest of LevelHelper: a chapter's level rows as its towers read them (the race tower's
	/// chapters are LevelType.RaceTower + 1000 per race), and the main line's explore gold.
	/// </summary>
	public partial class LevelHelper
	{
		/// <summary>
		/// The chapter has no such level: every level before it is done.
		/// </summary>
		public bool IsFinishLv(int chapter, int level)
		{
			return this.GetLevel(chapter, level) == null;
		}

		/// <summary>
		/// The level's row, whose Gold, Diamond, UnitExp and bonus items it rewards; null for none.
		/// </summary>
		public LevelConfig GetLevelBouns(LevelType chapter, int level)
		{
			return this.GetLevel((int)chapter, level);
		}

		/// <summary>
		/// The gold one explore tick yields at the main-line chapter and level (the explore table's
		/// gold row).
		/// </summary>
		public int GetExploreGold(int chapter, int level)
		{
			return ExploreConfigCategory.Instance.GetConfig((int)ExploreConfig.ProductType.Gold)?.GetProduct(chapter, level) ?? 0;
		}
	}
}
