/*
 * Serves skill rows by id and falls back to a behaviour component export when the table lacks an
 * id. It also derives string keys and numeric kind codes from ids. GetSkillKey builds a key once
 * per id and caches it under a lock. GetSkill tries the table first and then ExportSkillConfig
 * with that key. The level and awaken overloads compose an id through SkillHelper before that
 * lookup. GetSkillKind classifies a resolved skill.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.High)]
	public class UnitSkillConfigCategory : ACategory<UnitSkillConfig>
	{
		public static UnitSkillConfigCategory Instance;

        Dictionary<int, string> m_Id2String;

        /// <summary>
        /// Creates the key cache before base initialization. GetSkillKey locks on it, and locking a
        /// null reference throws ArgumentNullException.
        /// </summary>
        public override int Initialize()
        {
            if (m_Id2String == null)
            {
                m_Id2String = new Dictionary<int, string>();
            }

            return base.Initialize();
        }

        /// <summary>
        /// Builds a standalone row from DData through Import. The row is not added to the category.
        /// </summary>
        public UnitSkillConfig Create(DData data)
        {
            UnitSkillConfig config = new UnitSkillConfig();
            config.Import(data);
            return config;
        }

        public string GetSkillKey(int skillId)
        {
            // Lookup and insert share one lock, so concurrent callers compute each id's key once.
            lock (m_Id2String)
            {
                if (!m_Id2String.ContainsKey(skillId))
                {
                    string value;
                    // Seven-digit range, e.g. 1100305 gives remainder 5 and key "5_1100305".
                    // 1100395 gives remainder 95, so its key is "HolyItem_1100395".
                    if (skillId >= 1100000 && skillId < 1900100)
                    {
                        int remainder = skillId % 100;
                        if (remainder >= 90)
                        {
                            value = $"HolyItem_{skillId}";
                        }
                        else
                        {
                            value = $"{remainder}_{skillId}";
                        }
                    }
                    else if (skillId >= 11000000 && skillId < 19001000)
                    {
                        // Eight-digit range, e.g. 11003052 / 10 = 1100305, and % 100 = 5, giving
                        // "5_11003052".
                        value = $"{skillId / 10 % 100}_{skillId}";
                    }
                    else
                    {
                        value = skillId.ToString();
                    }
                    m_Id2String[skillId] = value;
                }

                return m_Id2String[skillId];
            }
        }

        public UnitSkillConfig GetSkill(int skillId, int level)
        {
            return GetSkill(SkillHelper.GetSkillId(skillId, level));
        }

        /// <summary>
        /// 获取觉醒技能
        /// </summary>
        public UnitSkillConfig GetAwakenSkill(int skillId)
        {
            // An awaken skill is the level-4 id that SkillHelper composes.
            return GetSkill(SkillHelper.GetSkillId(skillId, 4));
        }

        public UnitSkillConfig GetSkill(int skillId)
        {
            UnitSkillConfig config = Get(skillId);
            // The export fallback runs only when the component exists. Otherwise a missing id
            // returns null.
            if (config == null && SingleComponent<BehaviourComponent>.Instance != null)
            {
                config = SingleComponent<BehaviourComponent>.Instance.ExportSkillConfig(GetSkillKey(skillId), false);
            }
            return config;
        }

        public int GetSkillKind(int skillId)
        {
            UnitSkillConfig config = GetSkill(skillId);
            if (config != null)
            {
                // The release type, or a NormalAtk flag in Other, wins before any id range is
                // checked.
                if (config.SkillReleaseType == SkillReleaseType.NormalAtk || config.Other.QueryBoolean("NormalAtk", false))
                {
                    return 52;
                }
                else if (config.SkillReleaseType == SkillReleaseType.ShapeSkill)
                {
                    return 1;
                }

                int mainId = config.MainID;
                if (mainId >= 1100000)//hero
                {
                    // The last two digits decide: 1 gives 8, then 0, 2, 3 and 4 give 9, and 5 to
                    // 99 give 0.
                    int subId = mainId % 100;
                    if (subId == 1) return 8;
                    if (subId < 5) return 9;

                    return 0;
                }
                // Thresholds run from highest down, so the first match wins. For example, 102500
                // gives 2, 100200 gives 3, and anything below 100101 falls through to 50.
                if (mainId >= 103001) return 4;
                if (mainId >= 102001) return 2;
                if (mainId >= 101101) return 5;
                if (mainId >= 100501) return 7;
                if (mainId >= 100301) return 6;
                if (mainId >= 100101) return 3;
            }

            // Also returned when no config resolves for the id.
            return 50;
        }

        public static string AnalyticsNameKey(int id)
        {
            return $"Skill_{id}";
        }

        public static bool AnalyticsExists(int id)
        {
            // Returns false for every id.
            return false;
        }

        public override Type ConfigType { get { return typeof(UnitSkillConfig); } }

        public override string ConfigFile { get { return "Unit/UnitSkillConfig"; } }

        public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
    }
}
