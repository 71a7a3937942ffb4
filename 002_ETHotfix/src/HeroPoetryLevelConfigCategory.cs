/*
 * Indexes HeroPoetryLevelConfig rows by MaxId and then ChapterId once the table is loaded, and
 * answers progression queries from that index together with each player's HeroPoetryInfo clearance
 * bits and TotalPassLevel. A chapter or hero counts as finished when the last level in its list is
 * cleared. Chapter numbers are taken as running from 1, so the chapter count doubles as the last
 * chapter's number. EndInit publishes the loaded category through Instance, which the level rows
 * also use.
 */
using ETModel;
using System;
using System.Collections.Generic;

namespace ETHotfix
{
	[Config((int)(AppType.ClientH | AppType.ClientM | AppType.Benchmark))]
	public class HeroPoetryLevelConfigCategory : ACategory<HeroPoetryLevelConfig>
	{
		public static HeroPoetryLevelConfigCategory Instance;

		/// <summary>
		/// Outer key MaxId, inner key ChapterId; each list keeps rows in the order dict.Foreach
		/// visits them.
		/// </summary>
		private Dictionary<int, Dictionary<int, List<HeroPoetryLevelConfig>>> m_Dictionary;

		public override Type ConfigType
		{
			get
            {
				return typeof(HeroPoetryLevelConfig);
			}
		}

		public override string ConfigFile
		{
			get
            {
				return "HeroPoetryLevelConfig";
			}
		}

		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_Dictionary = new Dictionary<int, Dictionary<int, List<HeroPoetryLevelConfig>>>();
			dict.Foreach((key, value) =>
			{
				if (!m_Dictionary.ContainsKey(value.MaxId))
				{
					m_Dictionary.Add(value.MaxId, new Dictionary<int, List<HeroPoetryLevelConfig>>());
				}
				Dictionary<int, List<HeroPoetryLevelConfig>> tmp = m_Dictionary[value.MaxId];
				if (!tmp.ContainsKey(value.ChapterId))
				{
					tmp.Add(value.ChapterId, new List<HeroPoetryLevelConfig>());
				}
				tmp[value.ChapterId].Add(value);
			});
		}

		public int GetChapterNum(int id)
		{
			if (m_Dictionary.TryGetValue(id, out Dictionary<int, List<HeroPoetryLevelConfig>> ret))
			{
				return ret.Count;
			}
			return 0;
		}

		/// <summary>
		/// Returns the indexed list itself, so callers share it; an unknown id or chapter yields a
		/// fresh empty list rather than null.
		/// </summary>
		public List<HeroPoetryLevelConfig> GetConfigs(int id, int chapter)
		{
			if (m_Dictionary.TryGetValue(id, out Dictionary<int, List<HeroPoetryLevelConfig>> dic))
			{
				if (dic.TryGetValue(chapter, out List<HeroPoetryLevelConfig> ret))
				{
					return ret;
				}
				return new List<HeroPoetryLevelConfig>();
			}
			return new List<HeroPoetryLevelConfig>();
		}

		/// <summary>
		/// 章节是否解锁
		/// </summary>
		/// <param name="player"></param>
		/// <param name="id"></param>
		/// <param name="chapter"></param>
		/// <returns></returns>
		public bool IsUnlock(Player player, int id, int chapter)
		{
			HeroPoetryChapterConfig chapterConfig = HeroPoetryChapterConfigCategory.Instance.Get(id);
			// UnlockLevel holds one pass-count threshold per chapter, indexed from chapter 1 at
			// position 0; for example a length of 3 locks chapter 4 and above.
			if (chapterConfig == null || chapterConfig.UnlockLevel.Length <= chapter - 1)
			{
				return false;
			}

			if (player.TotalPassLevel < chapterConfig.UnlockLevel[chapter - 1])
			{
				return false;
			}

			if (id == 1)
			{
				if(chapter == 1)
				{
					return true;
				}
				List<HeroPoetryLevelConfig> lst = GetConfigs(id, chapter - 1);
				if (lst.Count == 0)
				{
					return false;
				}
				return player.HeroPoetryInfo.CheckClearanceBit(id, chapter - 1, lst[lst.Count - 1].LevelId);
			}
			else
			{
				//开启英雄的关卡，需要通关上一个英雄最后一章关卡
				int preId = id - 1;
				// The first chapter of any hero after the first needs the final level of the
				// previous hero's final chapter cleared, found as chapter GetChapterNum(preId).
				if (chapter == 1)
				{
					int preChapter = GetChapterNum(preId);
					List<HeroPoetryLevelConfig> lst = GetConfigs(preId, preChapter);
					if (lst.Count == 0)
					{
						return false;
					}
					return player.HeroPoetryInfo.CheckClearanceBit(preId, preChapter, lst[lst.Count - 1].LevelId);
				}

				List<HeroPoetryLevelConfig> lstx = GetConfigs(id, chapter - 1);
				if (lstx.Count == 0)
				{
					return false;
				}

				return player.HeroPoetryInfo.CheckClearanceBit(id, chapter - 1, lstx[lstx.Count - 1].LevelId);
			}
		}

		/// <summary>
		/// 检查英雄章节战斗是否完成
		/// </summary>
		/// <param name="player"></param>
		/// <param name="id"></param>
		/// <param name="chapter"></param>
		/// <returns></returns>
		public bool CheckChapterOver(Player player, int id, int chapter)
		{
			List<HeroPoetryLevelConfig> lst = GetConfigs(id, chapter);
			if (lst.Count == 0)
			{
				return false;
			}
			return player.HeroPoetryInfo.CheckClearanceBit(id, chapter, lst[lst.Count - 1].LevelId);
		}

		public bool CheckHeroBattleOver(Player player, int id)
		{
			int chapter = GetChapterNum(id);
			return CheckChapterOver(player, id, chapter);
		}

		/// <summary>
		/// Returns the lowest hero id from 1 to HeroPoetryChapterConfigCategory's MaxId whose final
		/// chapter is not finished. When all are finished, or MaxId is below 1, it falls back to 1,
		/// whereas GetNewHeroIdEx falls back to MaxId.
		/// </summary>
		public int GetNewHeroId(Player player)
		{
			for (int key = HeroPoetryChapterConfigCategory.Instance.MaxId, i = 1; i <= key; ++i)
			{
				if (!CheckHeroBattleOver(player, i))
				{
					return i;
				}
			}
			return 1;
		}

		public int GetNewHeroIdEx(Player player)
		{
			int key = HeroPoetryChapterConfigCategory.Instance.MaxId;
			for (int i = 1; i <= key; ++i)
			{
				if (!CheckHeroBattleOver(player, i))
				{
					return i;
				}
			}
			return key;
		}

		public bool CheckHeroUnlock(Player player, int id)
		{
			if (id == 1)
            {
				return true;
            }
			int chapter = GetChapterNum(id - 1);
			return CheckChapterOver(player, id - 1, chapter);
		}

		/// <summary>
		/// level is a 1-based position in the chapter's list, not a LevelId; positions outside 1 to
		/// the list size give map 1.
		/// </summary>
		public int GetMap(Player player, int id, int chapter, int level)
		{
			List<HeroPoetryLevelConfig> lst = GetConfigs(id, chapter);
			if (lst == null || level < 1 || level > lst.Count)
            {
				return 1;
            }
			return lst[level - 1].Map;
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}
}
