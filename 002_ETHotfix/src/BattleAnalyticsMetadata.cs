/*
 * Builds display text and parent skill ids for battle analytics. Localized returns the key itself
 * unless it is empty, and UnitName joins heading and name with a dot, falling back to "单位#id".
 * Skill ids are normalised by repeatedly applying MainSkillStep, at most four times.
 */
using ETModel;
using MongoDB.Bson;

namespace ETHotfix
{
    public static class BattleAnalyticsMetadata
    {
        public static bool HasTranslation(string key)
        {
            return false;
        }

        public static string Localized(string key, string fallback)
        {
            return string.IsNullOrEmpty(key) ? fallback : key;
        }

        public static string UnitName(int id)
        {
            UnitConfig unit = UnitConfigCategory.AnalyticsConfig(id);
            // Unknown units and units with both texts empty share this fallback.
            if (unit == null) return $"单位#{id}";
            string heading = Localized(unit.AnalyticsHeading, "");
            string name = Localized(unit.AnalyticsName, "");
            if (string.IsNullOrEmpty(heading))
            {
                return string.IsNullOrEmpty(name) ? $"单位#{id}" : name;
            }
            if (string.IsNullOrEmpty(name))
            {
                return heading;
            }
            return $"{heading}·{name}";
        }

        /// <summary>
        /// Maps a skill id one step towards its main skill, with 0 for no parent. 12345678 gives
        /// 1234567. 1234567 gives 1234506, and 1234597 gives 1234590. 9123456 gives 9123401. 950000
        /// gives 9500001.
        /// </summary>
        public static int MainSkillStep(int id)
        {
            if (id >= 10000000)
            {
                return id / 10;
            }
            if (id >= 1000000)
            {
                if (id < 1100000)
                {
                    return id / 10;
                }
                int mod = id / 10 % 10;
                int baseId = id / 100 * 100;
                // A zero tens digit means the id already sits on a base and has no parent.
                if (mod == 0)
                {
                    return 0;
                }
                if (id >= 9000000)
                {
                    return baseId + 1;
                }
                return mod == 9 ? baseId + 90 : baseId + mod;
            }
            if (id >= 900000)
            {
                return id / 10 * 100 + 1;
            }
            return 0;
        }

        public static int LinkedLevelSkill(int id)
        {
            // Only ids from 1100000 up to below 9000000 can link; 1234567 gives (1234500 + 6) * 10
            // + 7 = 12345067.
            if (id < 1100000 || id >= 9000000)
            {
                return 0;
            }
            int mod = id / 10 % 10;
            int level = id % 10;
            return mod != 0 && mod != 9 && level != 0
                ? (id / 100 * 100 + mod) * 10 + level
                : 0;
        }

        public static int MainSkillByRule(int id)
        {
            int current = id;
            // The cap of four bounds the walk. 12345678 goes to 1234567 and then 1234506, which
            // steps to 0, so it stops at 1234506.
            for (int i = 0; i < 4; i++)
            {
                int next = MainSkillStep(current);
                if (next <= 0 || next == current)
                {
                    break;
                }
                current = next;
            }
            return current;
        }
    }
}
