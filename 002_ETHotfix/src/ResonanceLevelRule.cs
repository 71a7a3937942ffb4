/*
 * Rules for resonance levels: how many energy injections a level needs, how the level cap grows
 * with hero star levels, and when an upgraded level is frozen at that cap. The counts and bonus
 * table come from UnitGrowFactorConfigCategory and CommonConfig.ResonanceUnitQualityLv.
 */
using System;
using System.Collections.Generic;

namespace ETHotfix
{
    public static class ResonanceLevelRule
    {
        public static int GetRequiredEnergyTimes(int level)
        {
            return UnitGrowFactorConfigCategory.Instance.GetLevelGroupCount(level);
        }

        /// <summary>
        /// The number of injections is one less than the required times. For example, 3 required
        /// times means 2 injections, never fewer than 0.
        /// </summary>
        public static int GetEnergyInjectTimes(int requiredTimes)
        {
            return Math.Max(0, requiredTimes - 1);
        }

        public static bool IsEnergyComplete(int injectedTimes, int requiredTimes)
        {
            // Uses the same off-by-one: with 3 required, 2 injections complete it. A required
            // count of 0 is never complete.
            return requiredTimes > 0 && injectedTimes + 1 >= requiredTimes;
        }

        /// <summary>
        /// Star 11 maps to table index 0, and stars beyond the table's end use its last entry.
        /// Stars below 11, or an empty table, give 0.
        /// </summary>
        public static int GetStarBonus(int star)
        {
            int tier = star - 11;
            if (tier < 0 || CommonConfig.ResonanceUnitQualityLv.Length == 0)
            {
                return 0;
            }

            tier = Math.Min(tier, CommonConfig.ResonanceUnitQualityLv.Length - 1);
            return CommonConfig.ResonanceUnitQualityLv[tier];
        }

        /// <summary>
        /// Keeps only each unit's highest star, so a unit listed twice adds its bonus once. The
        /// base is 350 plus the bonuses, capped at 905. Null input gives 350.
        /// </summary>
        public static int CalculateLevelLimit(IEnumerable<KeyValuePair<int, int>> heroStars)
        {
            Dictionary<int, int> starByUnit = new Dictionary<int, int>();
            if (heroStars != null)
            {
                foreach (KeyValuePair<int, int> kv in heroStars)
                {
                    int star;
                    if (!starByUnit.TryGetValue(kv.Key, out star) || kv.Value > star)
                    {
                        starByUnit[kv.Key] = kv.Value;
                    }
                }
            }

            int result = 350;
            foreach (int star in starByUnit.Values)
            {
                result += GetStarBonus(star);
            }

            return Math.Min(905, result);
        }

        /// <summary>
        /// A limit of 0 or less means there is no cap. At the cap, any pending step counts as
        /// frozen: level 500 with limit 500 and step 2 is frozen, so GetEffectiveLevelStep returns
        /// 0.
        /// </summary>
        public static bool IsFrozen(int upgradedLevel, int limitLevel, int upgradedLevelStep = 0)
        {
            return limitLevel > 0 &&
                (upgradedLevel > limitLevel ||
                (upgradedLevel == limitLevel && upgradedLevelStep > 0));
        }

        public static int GetEffectiveLevel(int upgradedLevel, int limitLevel)
        {
            if (limitLevel <= 0)
            {
                return upgradedLevel;
            }

            return Math.Min(upgradedLevel, limitLevel);
        }

        public static int GetEffectiveLevelStep(int upgradedLevel, int limitLevel, int upgradedLevelStep)
        {
            return IsFrozen(upgradedLevel, limitLevel, upgradedLevelStep) ? 0 : upgradedLevelStep;
        }
    }
}
