using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 主线关卡: level counts of the main-line chapters, read from ChapterConfig (a chapter's
	/// PreLevelNum levels come before it, it holds LevelNum). A chapter without a row counts 0.
	/// </summary>
	public class LevelHelper : SingleComponent<LevelHelper>
	{
		/// <summary>
		/// 本章关卡数
		/// </summary>
		public int GetLevelNum(int chapter)
		{
			return ChapterConfigCategory.Instance.Get(chapter)?.LevelNum ?? 0;
		}

		/// <summary>
		/// 之前章节的关卡总数
		/// </summary>
		public int GetPreLevelCount(int chapter)
		{
			return ChapterConfigCategory.Instance.Get(chapter)?.PreLevelNum ?? 0;
		}

		/// <summary>
		/// 到本章末的关卡总数
		/// </summary>
		public int GetTotalLevelCount(int chapter)
		{
			ChapterConfig config = ChapterConfigCategory.Instance.Get(chapter);
			return config == null ? 0 : config.PreLevelNum + config.LevelNum;
		}

		/// <summary>
		/// The count of levels up to the chapter's level. isCurrent: level is the one the role
		/// fights now (Profile.BattleLevel, passed only below it, see IsPassLevel), so it is not
		/// counted; the flag's meaning is read from its callers (RepairHive passes the profile's
		/// level with true, the SoulStone check a level to have passed with false).
		/// </summary>
		public int GetTotalLevelCount(int chapter, int level, bool isCurrent)
		{
			return this.GetPreLevelCount(chapter) + (isCurrent ? level - 1 : level);
		}
	}
}
