/*
 * Builds lookup tables over HeroSpiritConfig rows once loaded, skipping disabled rows and skill
 * rows. The tables map item id to the rows that need it and chapter to its summed GetMaxAchieve,
 * and they also record the highest chapter seen and the union of attribute names from Attrs and
 * StarAttrs. Skill rows are instead found by id, chapter times 1000 plus their number, through
 * GetSkill; EndInit publishes the category through Instance.
 */
using ETModel;
using System;
using System.Collections.Generic;

namespace ETHotfix
{
	[Config((int)(AppType.ClientH | AppType.ClientM | AppType.Benchmark))]
	public class HeroSpiritConfigCategory : ACategory<HeroSpiritConfig>
	{
		public static HeroSpiritConfigCategory Instance;
		private Dictionary<int, int> m_MaxChapterAchieve;
		private Dictionary<int, List<HeroSpiritConfig>> m_ItemConfigs;
		public int MaxChapter
		{
			get;
			private set;
		}
		public List<string> AttrsList
		{
			get;
			private set;
		}
		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_ItemConfigs = new Dictionary<int, List<HeroSpiritConfig>>();
			m_MaxChapterAchieve = new Dictionary<int, int>();
			// Starts at 1, so with no eligible rows MaxChapter is still 1.
			MaxChapter = 1;
			HashSet<string> attrSet = new HashSet<string>();
			AttrsList = new List<string>();
			dict.Foreach((key, value) =>
			{
				if(value.Disable || value.IsSkill())
				{
					return false;
				}
				int[] lst = value.Needs;
				int chapter = value.Chapter;
				for (int i = 0; i < lst.Length; ++i)
				{
					int itemId = lst[i];
					if (!m_ItemConfigs.ContainsKey(itemId))
					{
						m_ItemConfigs[itemId] = new List<HeroSpiritConfig>();
					}
					// A row whose Needs lists the same item twice is added to that item's list
					// twice.
					m_ItemConfigs[itemId].Add(value);
				}
				//处理章节成就总值
				if (!m_MaxChapterAchieve.ContainsKey(chapter))
				{
					m_MaxChapterAchieve[chapter] = 0;
				}
				m_MaxChapterAchieve[chapter] += value.GetMaxAchieve();
				if(MaxChapter < chapter)
                {
					MaxChapter = chapter;
                }

				//英魂属性
				foreach(string attr in value.Attrs.Keys)
                {
					attrSet.Add(attr);
                }
				foreach (string attr in value.StarAttrs.Keys)
				{
					attrSet.Add(attr);
				}
				return false;
			});
			// AttrsList holds each name once, in the set's enumeration order.
			AttrsList.AddRange(attrSet);
		}

		/// <summary>
		/// Returns null, not an empty list, for an item no eligible row needs.
		/// </summary>
		public List<HeroSpiritConfig> GetConfigsByItemId(int itemId)
		{
			if(m_ItemConfigs.TryGetValue(itemId, out List<HeroSpiritConfig> lst))
			{
				return lst;
			}
			return null;
		}

		/// <summary>
		/// Scans every row on each call and returns a new list; skill rows are included only when
		/// containSkill is true, and disabled rows never.
		/// </summary>
		public List<HeroSpiritConfig> GetConfigsByChapter(int chapter, bool containSkill = false)
		{
			List<HeroSpiritConfig> lst = new List<HeroSpiritConfig>();
			dict.Foreach((key, value) =>
			{
				if (value.Disable || value.Chapter != chapter)
				{
					return false;
				}
				if(!containSkill && value.IsSkill())
                {
					return false;
                }
				lst.Add(value);
				return false;
			});
			return lst;
		}

		/// <summary>
		/// 通过技能号获取英魂配置
		/// </summary>
		/// <param name="skill"></param>
		/// <returns></returns>
		public HeroSpiritConfig GetConfigBySkill(int skill)
        {
			//十位==章节，个位==技能序号
			int cfgid = (skill % 100 / 10) * 1000 + (skill % 10);
            // Example: skill 1234 keeps digits 3 and 4 and looks up id 3004; digits above the tens
            // are ignored, and unlike GetSkill the row is not checked for Disable or IsSkill.
            return Get(cfgid);
        }

		/// <summary>
		/// 获取章节最大成就总数
		/// </summary>
		/// <param name="chapter"></param>
		/// <returns></returns>
		public int GetMaxAchieveByChapter(int chapter)
		{
			if(m_MaxChapterAchieve.TryGetValue(chapter, out int ret))
			{
				return ret;
			}
			return 0;
		}

		/// <summary>
		/// 获取英魂碎片数
		/// </summary>
		/// <param name="quality"></param>
		/// <returns></returns>
		public int GetHeroSpiritCompNum(int quality)
		{
			int[] props = CommonConfig.HeroSpiritCompNum;
			// quality indexes CommonConfig.HeroSpiritCompNum directly; a quality past its end
			// gives 99.
			if(props.Length > quality)
            {
				return props[quality];
            }
			return 99;
		}


		//技能相关

		public static List<string> AttrsFilterList = new List<string>()
		{
			"DrawWish",
			"SummonerToDamage",
			"MageToDamage",
			"ArcherToDamage",
			"SupplyToDamage",
			"SummonerFromReduce",
			"MageFromReduce",
			"ArcherFromReduce",
			"SupplyFromReduce",
			"FinalDamageEx",
			"FinalDamageReduceEx",
			"HeroHp",
			"HeroAtk",
			"HeroDefend",
		};

		/// <summary>
		/// Returns null when the id is missing, disabled or not a skill row.
		/// </summary>
		public HeroSpiritConfig GetSkill(int chapter, int no)
		{
			int skill_id = chapter * 1000 + no;
			var config = Get(skill_id);

			if (config == null || config.Disable || !config.IsSkill())
			{
				return null;
			}
			else
				return config;
		}
		public List<HeroSpiritConfig> GetSkillList(int chapter)
		{
			var skill_list = new List<HeroSpiritConfig>();
			int max_skill_count = 2;//每章最大技能数量
			for (int i = 0; i < max_skill_count; i++)
			{
				var skill = GetSkill(chapter, i + 1);
				if (skill != null)
					skill_list.Add(skill);
			}
			return skill_list;
		}

		public List<HeroSpiritConfig> GetAllSkillList()
		{
			var skill_list = new List<HeroSpiritConfig>();
			int max_skill_count = 2;//每章最大技能数量
			// MaxChapter counts only non-skill rows, so skills in a chapter beyond it are not
			// collected; within each chapter only numbers 1 and 2 are tried.
			for (int chapter = 1; chapter <= MaxChapter; chapter++)
			{
				for (int i = 0; i < max_skill_count; i++)
				{
					var skill = GetSkill(chapter, i + 1);
					if (skill != null)
						skill_list.Add(skill);
				}
			}

			return skill_list;
		}

		public string GetAttrByIndex(int index)
		{
			// index maps into the static AttrsFilterList; out-of-range indexes give an empty
			// string.
			if (AttrsFilterList != null && index >= 0 && index < AttrsFilterList.Count)
				return AttrsFilterList[index];

			return string.Empty;
		}

		public override Type ConfigType
		{
			get
			{
				return typeof(HeroSpiritConfig);
			}
		}

		public override string ConfigFile
		{
			get
			{
				return "HeroSpiritConfig";
			}
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}
}
