using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 主线关卡: level counts of the main-line chapters, read from ChapterConfig (a chapter's
	/// PreLevelNum levels come before it, it holds LevelNum). A chapter without a row counts 0.
	/// </summary>
	public partial class LevelHelper : SingleComponent<LevelHelper>
	{
		/// <summary>
		/// 主线最大章节: the highest chapter of ChapterConfig, 0 for none.
		/// </summary>
		public int MaxBattleChapter
		{
			get
			{
				int max = 0;
				foreach (int chapter in ChapterConfigCategory.Instance.GetKeys())
				{
					if (chapter > max)
						max = chapter;
				}
				return max;
			}
		}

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
		public int GetTotalLevelCount(int chapter, int level, bool isCurrent = true) // the hook battles call it for the profile's current level, as RepairHive passes true
		{
			return this.GetPreLevelCount(chapter) + (isCurrent ? level - 1 : level);
		}

		// A level's key: chapter * LevelKeyBase + level (guessed from the callers: chapters such as
		// 50000 or 56000 + 1000 * (race - 1), levels below 1000 such as difficulty * 100 + level).
		private const int LevelKeyBase = 1000;

		public static int GetKeyChapter(int key)
		{
			return key / LevelKeyBase;
		}

		public static int GetKeyLevel(int key)
		{
			return key % LevelKeyBase;
		}

		/// <summary>
		/// The key of the chapter's level: the LevelConfig id, and the seed of the level's random spawns.
		/// </summary>
		public int GetLevelKey(int chapter, int level)
		{
			return chapter * LevelKeyBase + level;
		}

		/// <summary>
		/// The chapter of a level key, with the level within it.
		/// </summary>
		public int GetLevelChapter(int key, out int level)
		{
			level = GetKeyLevel(key);
			return GetKeyChapter(key);
		}

		public LevelConfig GetLevel(int chapter, int level)
		{
			return LevelConfigCategory.Instance.Get(this.GetLevelKey(chapter, level));
		}

		/// <summary>
		/// One enemy entry of the chapter's levels (LevelConfig.Detail holds their ids).
		/// </summary>
		public LevelDetailConfig GetDetail(int chapter, int detailId)
		{
			return LevelDetailConfigCategory.Instance.Get(detailId);
		}

		/// <summary>
		/// The kind of enemy of the level (an EnemyType); Normal when the level has no row.
		/// </summary>
		public int GetBattleEnemyType(int chapter, int level)
		{
			return this.GetLevel(chapter, level)?.EnemyType ?? (int)EnemyType.Normal;
		}

		public bool IsBossLv(int chapter, int level)
		{
			return this.GetBattleEnemyType(chapter, level) == (int)EnemyType.Boss;
		}

		/// <summary>
		/// The chapter's last level.
		/// </summary>
		public bool IsLastLv(int chapter, int level)
		{
			return level >= this.GetLevelNum(chapter);
		}
	}
}
