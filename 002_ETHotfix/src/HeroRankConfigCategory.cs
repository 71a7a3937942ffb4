/*
 * Groups HeroRankConfig rows by OpenDay once loaded, then serves the group that applies on a given
 * day; EndInit publishes the category through Instance.
 */
using ETModel;
using System;
using System.Collections.Generic;

namespace ETHotfix
{
    [Config((int)(AppType.ClientH | AppType.ClientM | AppType.Benchmark))]
    public class HeroRankConfigCategory : ACategory<HeroRankConfig>
    {
        public static HeroRankConfigCategory Instance;

        /// <summary>
        /// Each OpenDay value maps to its rows in the order dict.Foreach visits them.
        /// </summary>
        private Dictionary<int, List<HeroRankConfig>> m_OpenDayDict;

        public override Type ConfigType
        {
            get
            {
                return typeof(HeroRankConfig);
            }
        }

        public override string ConfigFile
        {
            get
            {
                return "HeroRankConfig";
            }
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            m_OpenDayDict = new Dictionary<int, List<HeroRankConfig>>();

            dict.Foreach((key, value) =>
            {
                if(m_OpenDayDict.TryGetValue(value.OpenDay, out List<HeroRankConfig> lst))
                {
                    lst.Add(value);
                }
                else
                {
                    lst = new List<HeroRankConfig>();
                    lst.Add(value);
                    m_OpenDayDict.Add(value.OpenDay, lst);
                }
            });
        }

        /// <summary>
        /// Walks groups in dictionary enumeration order, keeping the last one seen before the first
        /// key above day. It therefore returns the group with the largest OpenDay not exceeding day
        /// only when groups were added in ascending OpenDay order. Example with keys added as 1, 3,
        /// 7: day 5 returns the day-3 list, and day 0 returns null.
        /// </summary>
        public List<HeroRankConfig> GetOpenDayList(int day)
        {
            List<HeroRankConfig> ret = null;
            foreach(var kv in m_OpenDayDict)
            {
                if(kv.Key > day)
                {
                    break;
                }
                ret = kv.Value;
            }
            return ret;
        }

        public override void EndInit()
        {
            base.EndInit();
            Instance = this;
        }
    }
}
