/*
 * Keeps the FishConfig rows and, once initialized, groups them by Quality. Instance is set in
 * EndInit. GetRandomFish picks one fish among those that a farm's FishFarmConfig rows list at a
 * given quality.
 */
using ETModel;
using System;
using System.Collections.Generic;

namespace ETHotfix
{
    [ETModel.ConfigAttribute(-1073741568)]
    public class FishConfigCategory : ETModel.ACategory<FishConfig>
    {
        public static FishConfigCategory Instance;
        private Dictionary<int, List<FishConfig>> m_Configs;

        protected override void OnInitialized()
        {
            base.OnInitialized();
            m_Configs = new Dictionary<int, List<FishConfig>>();
            // Within each quality, rows are added in the order dict.Foreach visits them.
            dict.Foreach((int k, FishConfig v) =>
            {
                FishConfig fishConfig = v;
                if (!m_Configs.ContainsKey(fishConfig.Quality))
                    m_Configs[fishConfig.Quality] = new List<FishConfig>();
                m_Configs[fishConfig.Quality].Add(fishConfig);
            });
        }

        /// <summary>
        /// Returns null, not an empty list, for a quality with no fish. Otherwise it returns the
        /// stored list itself.
        /// </summary>
        public List<FishConfig> GetConfig(int quality)
        {
            if (m_Configs.TryGetValue(quality, out var result))
                return result;
            return null;
        }

        /// <summary>
        /// Filters on FishFarmConfig.GetQuality rather than FishConfig.Quality. The farm must list
        /// at least one fish at the quality, or the empty list is indexed. A fish listed twice is
        /// twice as likely to be picked.
        /// </summary>
        public int GetRandomFish(int farm, int quality)
        {
            var group = FishFarmConfigCategory.Instance.GetGroup(farm);
            var fishIds = new List<int>();
            foreach (IntGroupConfig config in group.Configs)
            {
                var fishFarmConfig = config as FishFarmConfig;
                if (fishFarmConfig.GetQuality() == quality)
                {
                    fishIds.Add(fishFarmConfig.Fish);
                }
            }
            return fishIds[RandomX.I.Next(fishIds.Count)];
        }

        public override Type ConfigType => typeof(FishConfig);

        public override string ConfigFile => "Fish/FishConfig";

        public override void EndInit()
        {
            base.EndInit();
            Instance = this;
        }
    }
}
