using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The holy items (圣物), one row per unit (Id is the unit's id), with each unit's level rows
    /// (HolyItemAttrConfig: the cost of reaching the level, its skill and attribute values).
    /// </summary>
    [Config(-1073741568)]
    public class HolyItemConfigCategory : ACategory<HolyItemConfig>
    {
        public static HolyItemConfigCategory Instance;

        protected Dictionary<int, Dictionary<int, HolyItemAttrConfig>> m_Levels;

        public override System.Type ConfigType { get { return typeof(HolyItemConfig); } }
        public override string ConfigFile { get { return "HolyItem/HolyItemConfig"; } }

        /// <summary>
        /// A unit's level rows come from its own table, Id being the level (0: the activation).
        /// The file name is guessed: HolyItemAttrConfig has no unit or level column.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();
            m_Levels = new Dictionary<int, Dictionary<int, HolyItemAttrConfig>>();
            foreach (var config in dict.Values)
            {
                var levels = new Dictionary<int, HolyItemAttrConfig>();
                DData[] datas = ConfigHelper.GetDatas($"HolyItem/HolyItemAttrConfig_{config.Id}");
                if (datas != null)
                {
                    foreach (DData data in datas)
                    {
                        var attr = new HolyItemAttrConfig();
                        attr.Import(data);
                        levels[attr.Id] = attr;
                    }
                }
                m_Levels[config.Id] = levels;
            }
        }

        protected HolyItemAttrConfig GetLevelConfig(int unitId, int level)
        {
            Initialize();
            if (m_Levels.TryGetValue(unitId, out var levels) && levels.TryGetValue(level, out var config))
                return config;
            return null;
        }

        /// <summary>
        /// 0 for a unit without holy item.
        /// </summary>
        public int GetHolyItemMaxLevelForUnit(int unitId)
        {
            return Get(unitId)?.MaxLevel ?? 0;
        }

        /// <summary>
        /// The items and counts reaching the level costs (level 0: activating it); nulls without a
        /// row.
        /// </summary>
        public (int[], int[]) GetUpgradeItemAndCount(int unitId, int level)
        {
            var config = GetLevelConfig(unitId, level);
            return config == null ? (null, null) : (config.UpgradeItem, config.UpgradeItemCount);
        }

        /// <summary>
        /// As GetUpgradeItemAndCount, but empty arrays without a row.
        /// </summary>
        public (int[], int[]) GetUpgradeItemAndCountForLevel(int unitId, int level)
        {
            var (items, counts) = GetUpgradeItemAndCount(unitId, level);
            return (items ?? System.Array.Empty<int>(), counts ?? System.Array.Empty<int>());
        }

        /// <summary>
        /// What a holy item of the level gives back: all that activating it and reaching each
        /// level up to this one cost, summed per item.
        /// </summary>
        public Dictionary<int, int> GetRollbackHolyReward(int level, int unitId)
        {
            var result = new Dictionary<int, int>();
            for (int i = 0; i <= level; i++)
            {
                var (items, counts) = GetUpgradeItemAndCountForLevel(unitId, i);
                for (int j = 0; j < items.Length && j < counts.Length; j++)
                {
                    if (items[j] > 0 && counts[j] > 0)
                        result.AddValue(items[j], counts[j]);
                }
            }
            return result;
        }

        /// <summary>
        /// The skill of the level, null without a row.
        /// </summary>
        public string GetSkillForLevel(int unitId, int level)
        {
            return GetLevelConfig(unitId, level)?.Skill;
        }

        /// <summary>
        /// The attributes of the level: the unit's base then stage attribute names, paired with
        /// the level's base then stage values. Nulls without a row.
        /// </summary>
        public (string[], float[]) GetAllAttrForLevel(int unitId, int level)
        {
            var config = Get(unitId);
            var levelConfig = GetLevelConfig(unitId, level);
            if (config == null || levelConfig == null)
                return (null, null);

            var keys = new List<string>();
            var values = new List<float>();
            Append(config.HolyItemBaseAttr, levelConfig.BaseAttr, keys, values);
            Append(config.HolyItemStageAttr, levelConfig.StageAttr, keys, values);
            return (keys.ToArray(), values.ToArray());
        }

        private static void Append(string[] names, float[] attrValues, List<string> keys, List<float> values)
        {
            for (int i = 0; i < names.Length && i < attrValues.Length; i++)
            {
                keys.Add(names[i]);
                values.Add(attrValues[i]);
            }
        }

        public override void EndInit()
        {
            base.EndInit();
            Instance = this;
        }
    }
}
