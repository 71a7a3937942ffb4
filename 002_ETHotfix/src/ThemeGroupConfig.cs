/*
 * Collects the theme rows that share one group id into a lookup keyed by row id. Create starts a
 * group from a row: that row becomes Main and supplies Id and Disabled, and it is stored only when
 * its InList flag is set. Every later row passed to Add is stored. Add also records the first
 * stored row, the first non-shop row, and ReservedDayTime, which is the gap in seconds between the
 * durations of Main and that non-shop row.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public class ThemeGroupConfig
    {
        private readonly Dictionary<int, ThemesConfig> m_Datas = new Dictionary<int, ThemesConfig>();

        public int Id { get; private set; }
        
        public bool Disabled { get; private set; }

        public ThemesConfig Main { get; private set; }
        
        public ThemesConfig First { get; private set; }
        
        public ThemesConfig FirstNonShop { get; private set; }

        public int ReservedDayTime { get; private set; }

        public static ThemeGroupConfig Create(ThemesConfig config)
        {
            var tcg = new ThemeGroupConfig()
            {
                Id = config.GroupId,
                Disabled = config.Disable,
                Main = config,
            };
            if (config.InList) tcg.Add(config);
            return tcg;
        }

        /// <summary>
        /// Main must already be set, which Create does before it calls this. Dictionary.Add throws
        /// on a repeated Id. Example: Main.Duration 7 and a first non-shop Duration of 5 give
        /// ReservedDayTime = 2 * SecondsPerDay. Equal durations leave it at 0.
        /// </summary>
        public void Add(ThemesConfig config)
        {
            First ??= config;
            if (FirstNonShop == null && !config.IsShop)
            {
                FirstNonShop = config;
                if (Main.Duration != config.Duration)
                {
                    ReservedDayTime = (Main.Duration - config.Duration) * DateTimeExtend.SecondsPerDay;
                }
            }
            m_Datas.Add(config.Id, config);
        }

        public ThemesConfig GetConfig(int id)
        {
            return m_Datas.GetValue(id);
        }

        public ThemesConfig GetConfigByType(int type)
        {
            // Returns the first row with that ThemeId in dictionary enumeration order, or null
            // when none matches.
            foreach (var c in m_Datas.Values)
            {
                if (c.ThemeId == type)
                    return c;
            }
            return null;
        }

        public IEnumerable<int> GetKeys()
        {
            return m_Datas.Keys;
        }

        public IEnumerable<ThemesConfig> GetValues()
        {
            return m_Datas.Values as IEnumerable<ThemesConfig>;
        }

        public bool Contains(int id)
        {
            return m_Datas.ContainsKey(id);
        }

    }
}
