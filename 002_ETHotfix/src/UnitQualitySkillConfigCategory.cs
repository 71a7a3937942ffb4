/*
 * Indexes the quality skill table by skill index. Each of three maps lists the row Ids, which the
 * lookups treat as qualities, whose Skill, NormalSkill or CommonSkill column names that index.
 * Qualities 0 to 2 use the NormalSkill map; higher qualities use CommonSkill for force Common
 * units and Skill for all other units. The lookups count how many of these qualities a unit has
 * reached for a skill, give the quality needed for a skill level, or give the skill and level
 * upgraded at a quality.
 */
namespace ETHotfix
{
	using ETModel;
	using System;
	using System.Collections.Generic;

	[Config(ETModel.ConfigType.Client)]
	public class UnitQualitySkillConfigCategory: ACategory<UnitQualitySkillConfig>
	{
		public static UnitQualitySkillConfigCategory Instance;

		private List<int> m_Keys;
		private Dictionary<int, List<int>> m_SkillDict;
		private Dictionary<int, List<int>> m_CommonSkillDict;
		private Dictionary<int, List<int>> m_NormalSkillDict;

		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_Keys = new List<int>(dict.Keys);
			m_SkillDict = new Dictionary<int, List<int>>();
			m_CommonSkillDict = new Dictionary<int, List<int>>();
			m_NormalSkillDict = new Dictionary<int, List<int>>();
			for (int i = 0, count = m_Keys.Count; i < count; i++)
			{
				var skillInfo = Get(m_Keys[i]);
				var skill = skillInfo.Skill;
				// A zero or negative column means the row upgrades no skill in that group. Ids are
				// appended in dict key order, and GetSkillLv stops at the first quality in that
				// order that is not yet reached.
				if (skill > 0)
				{
					if (!m_SkillDict.ContainsKey(skill))
					{
						m_SkillDict[skill] = new List<int>();
					}
					m_SkillDict[skill].Add(skillInfo.Id);
				}
				skill = skillInfo.NormalSkill;
				if (skill > 0)
				{
					if (!m_NormalSkillDict.ContainsKey(skill))
					{
						m_NormalSkillDict[skill] = new List<int>();
					}
					m_NormalSkillDict[skill].Add(skillInfo.Id);
				}
				skill = skillInfo.CommonSkill;
				if (skill > 0)
				{
					if (!m_CommonSkillDict.ContainsKey(skill))
					{
						m_CommonSkillDict[skill] = new List<int>();
					}
					m_CommonSkillDict[skill].Add(skillInfo.Id);
				}
			}
		}

		/// <summary>
		/// 获取因品质为由，引起技能升级的次数。
		/// </summary>
		/// <param name="skillIndex"></param>
		/// <param name="quality"></param>
		/// <returns></returns>
		public int GetSkillLv(int skillIndex, int quality, int unitid)
		{
			int skillLv = 0;
			Dictionary<int, List<int>> skillDict;
			if (quality >= 0 && quality <= 2)
			{
				skillDict = m_NormalSkillDict;
			}
			else
			{
				var force = UnitConfigCategory.Instance.Get(unitid).GetUnitForce();
				if (force == UnitForce.Common)
				{
					skillDict = m_CommonSkillDict;
				}
				else
				{
					skillDict = m_SkillDict;
				}
			}
			// Counts the leading list entries whose quality is reached, then adds one when any is
			// reached. Example: list [3, 5] and quality 4 give a count of 1 and a result of 2.
			if (skillDict.TryGetValue(skillIndex, out var list))
			{
				for (int i = 0; i < list.Count; i++)
				{
					var needQuality = list[i];
					if (quality.IsQualitySmaller(needQuality))
					{
						break;
					}
					skillLv++;
				}
			}
			if (skillLv > 0)
			{
				skillLv += 1;
			}
			return skillLv;
		}

		public int GetUpgradeSkillIndex(int unitid, int quality)
		{
			var config = Get(quality);
			if (config != null)
			{
				if (quality >= 0 && quality <= 2)
				{
					// Subtracting one turns the column into a zero-based index; a missing row
					// returns -1.
					return config.NormalSkill - 1;
				}
				var force = UnitConfigCategory.Instance.Get(unitid).GetUnitForce();
				if (force == UnitForce.Common)
				{
					return config.CommonSkill - 1;
				}
				return config.Skill - 1;
			}
			return -1;
		}

		public int GetUpgradeSkillLv(int unitid, int quality)
		{
			var config = Get(quality);
			if (config != null)
			{
				if (quality >= 0 && quality <= 2)
				{
					return config.NormalSkillLv;
				}
				var force = UnitConfigCategory.Instance.Get(unitid).GetUnitForce();
				if (force == UnitForce.Common)
				{
					return config.CommonSkillLv;
				}
				return config.SkillLv;
			}
			return 1;
		}

		public int GetSkillNeedQuality(int skillIndex, int skillLv, int quality, int unitid)
		{
			List<int> listNeed;
			if (quality >= 0 && quality <= 2)
			{
				m_NormalSkillDict.TryGetValue(skillIndex, out listNeed);
			}
			else
			{
				var force = UnitConfigCategory.Instance.Get(unitid).GetUnitForce();
				if (force == UnitForce.Common)
				{
					m_CommonSkillDict.TryGetValue(skillIndex, out listNeed);
				}
				else
				{
					m_SkillDict.TryGetValue(skillIndex, out listNeed);
				}
			}
			// Inverse of GetSkillLv: level 2 maps to the first required quality and level 3 to the
			// second, so a list of n entries serves levels up to n + 1. A missing list returns -1.
			if (listNeed != null && listNeed.Count + 1 >= skillLv)
			{
				return listNeed[skillLv - 2];
			}
			return -1;
		}

		public override Type ConfigType
		{
			get
			{
				return typeof(UnitQualitySkillConfig);
			}
		}

		public override string ConfigFile
		{
			get
			{
				return "Unit/UnitQualitySkillConfig";
			}
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}
}
