/*
 * Holds the rules of the hero drill activity. It maps a theme's activity id to its config and
 * collects a hero's ordered items. It lists a group's heroes, keeping only those whose item set is
 * valid, and checks a stored snapshot field by field against the current configs. Progress lives
 * on the Theme as flags whose keys Key builds from start time, loop count, hero and suffix. Mask
 * turns item flags into bits, which IsComplete compares with the full mask. Available gates the
 * activity, and SkinTrial and IsSkinTrialCondition link theme skins to drill heroes.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public static class HeroDrillRules
    {
        /// <summary>
        /// A hero needs 5 or 6 items, so a completion mask uses at most 6 bits.
        /// </summary>
        public const int MinItemCount = 5;
        public const int MaxItemCount = 6;
        /// <summary>
        /// This field holds a Key string rather than a boolean; Opened compares against it.
        /// </summary>
        public const string OpenedField = "hd_open";

        public static HeroDrillActivityConfig Mapping(int activityId)
        {
            return HeroDrillActivityConfigCategory.Instance.Get(activityId);
        }

        /// <summary>
        /// Scans every item row on each call, so callers that loop over heroes repeat this scan.
        /// </summary>
        public static List<HeroDrillItemConfig> Items(int hero)
        {
            var result = new List<HeroDrillItemConfig>();
            foreach (HeroDrillItemConfig config in HeroDrillItemConfigCategory.Instance.Values)
            {
                if (config.Hero == hero) result.Add(config);
            }
            result.Sort(delegate(HeroDrillItemConfig a, HeroDrillItemConfig b) { return a.Order.CompareTo(b.Order); });
            // A count outside 5..6 rejects the whole hero, not just the extra items.
            if (result.Count < MinItemCount || result.Count > MaxItemCount) return null;
            for (int i = 0; i < result.Count; i++)
            {
                string error; var item = result[i];
                // After sorting, Order must run 1..n with no gaps; for example, orders 1,2,3,5,6
                // fail at index 3. Any invalid item makes the hero return null.
                if (item.Order != i + 1 ||
                    item.SelfLevel <= 0 || item.EnemyLevel <= 0 || item.HolyLevel < 0 || item.Map <= 0 || item.Duration <= 0 || item.Duration > 120 ||
                    string.IsNullOrEmpty(item.Name) || string.IsNullOrEmpty(item.Desc) || string.IsNullOrEmpty(item.Icon) ||
                    !HeroDrillPresentationRules.Validate(item, out error)) return null;
            }
            return result;
        }

        public static List<HeroDrillHeroConfig> Heroes(int group)
        {
            var result = new List<HeroDrillHeroConfig>();
            foreach (HeroDrillHeroConfig config in HeroDrillHeroConfigCategory.Instance.Values)
            {
                // HeroId must exist as a unit, while items are looked up by the drill hero's own
                // Id.
                if (config.Group == group && UnitConfigCategory.Instance.Contains(config.HeroId) && Items(config.Id) != null) result.Add(config);
            }
            // Sorts by Sort and breaks ties by Id, so the order is deterministic; MatchesContent
            // compares heroes position by position.
            result.Sort(delegate(HeroDrillHeroConfig a, HeroDrillHeroConfig b)
            {
                int value = a.Sort.CompareTo(b.Sort);
                return value == 0 ? a.Id.CompareTo(b.Id) : value;
            });
            return result;
        }

        /// <summary>
        /// The snapshot must list the same heroes and items as the current configs, in the same
        /// order; an empty hero list always fails.
        /// </summary>
        public static bool MatchesContent(int group, DData snapshot)
        {
            if (snapshot == null) return false;
            List<DData> rawHeroes = snapshot.QueryList<DData>("heroes", false);
            List<HeroDrillHeroConfig> heroes = Heroes(group);
            if (rawHeroes == null || heroes.Count == 0 || rawHeroes.Count != heroes.Count) return false;
            for (int i = 0; i < heroes.Count; i++)
            {
                HeroDrillHeroConfig hero = heroes[i]; DData rawHero = rawHeroes[i];
                if (rawHero == null || rawHero.QueryInt("Id", 0) != hero.Id || rawHero.QueryInt("HeroId", 0) != hero.HeroId ||
                    rawHero.QueryInt("Group", 0) != hero.Group || rawHero.QueryInt("Sort", 0) != hero.Sort ||
                    rawHero.QueryInt("BonusId1", 0) != hero.BonusId1 || rawHero.QueryInt("BonusNum1", 0) != hero.BonusNum1) return false;
                List<DData> rawItems = rawHero.QueryList<DData>("items", false);
                List<HeroDrillItemConfig> items = Items(hero.Id);
                // mask must lie within 0..2^n-1; for example, 5 items allow 0..31.
                if (items == null || rawItems == null || rawItems.Count != items.Count || rawHero.QueryInt("mask", 0) < 0 || rawHero.QueryInt("mask", 0) > (1 << items.Count) - 1) return false;
                for (int j = 0; j < items.Count; j++)
                {
                    HeroDrillItemConfig item = items[j]; DData rawItem = rawItems[j];
                    // Every stored item field, including both rule arrays, must equal the current
                    // config; Name, Desc and Icon are compared by string value.
                    if (rawItem == null || rawItem.QueryInt("Id", 0) != item.Id || rawItem.QueryInt("Hero", 0) != hero.Id ||
                        rawItem.QueryInt("Order", 0) != item.Order || rawItem.QueryInt("SelfLevel", 0) != item.SelfLevel ||
                        rawItem.QueryInt("EnemyLevel", 0) != item.EnemyLevel || rawItem.QueryInt("Map", 0) != item.Map ||
                        rawItem.QueryInt("Seed", 0) != item.Seed || rawItem.QueryInt("Duration", 0) != item.Duration ||
                        rawItem.QueryInt("HolyLevel", 0) != item.HolyLevel || rawItem.QueryInt("PlaybackStartTime", 0) != item.PlaybackStartTime || rawItem.QueryString("Name", null) != item.Name || rawItem.QueryString("Desc", null) != item.Desc ||
                        rawItem.QueryString("Icon", null) != item.Icon || !HeroDrillPresentationRules.SameRules(item.SelfRules, rawItem.QueryDataArray("SelfRules", false)) || !HeroDrillPresentationRules.SameRules(item.EnemyRules, rawItem.QueryDataArray("EnemyRules", false))) return false;
                }
            }
            return true;
        }

        /// <summary>
        /// For example, 6 items give 63 and 5 give 31; a hero whose items fail validation gives 0.
        /// </summary>
        public static int GetCompleteMask(int hero)
        {
            List<HeroDrillItemConfig> items = Items(hero);
            return items == null ? 0 : (1 << items.Count) - 1;
        }

        public static bool IsComplete(int hero, int mask)
        {
            int complete = GetCompleteMask(hero);
            // The complete > 0 test stops an invalid hero, with mask 0, from counting as complete.
            return complete > 0 && mask == complete;
        }

        public static bool Available(Theme theme)
        {
            HeroDrillActivityConfig mapping = theme == null ? null : Mapping(theme.ID);
            // Requires a ThemeDisplay that is opening, a mapping that is enabled, and at least one
            // valid hero in the mapped group.
            return theme is ThemeDisplay && theme.IsOpening() && mapping != null && mapping.Enabled && Heroes(mapping.Group).Count > 0;
        }

        /// <summary>
        /// For example, Loops 2, hero 7 and suffix "r" give "hd_&lt;StartTime&gt;_2_7_r", so each
        /// start time and loop gets its own flags.
        /// </summary>
        public static string Key(Theme theme, int hero, string suffix)
        {
            return "hd_" + theme.StartTime + "_" + theme.Loops + "_" + hero + "_" + suffix;
        }

        public static bool Opened(Theme theme)
        {
            // Either the OpenedField string equals the current hero-0 opened key, or a boolean
            // flag is stored under that key; a value saved for another start time or loop does not
            // match.
            return theme != null && (theme.GetString(OpenedField, null) == Key(theme, 0, "opened") || theme.GetBoolean(Key(theme, 0, "opened"), false));
        }

        public static int Mask(Theme theme, int hero)
        {
            int mask = 0;
            List<HeroDrillItemConfig> items = Items(hero);
            if (items == null) return mask;
            foreach (HeroDrillItemConfig item in items)
            {
                // An item with Order k sets bit k-1; for example, Order 3 adds 4. Each item's flag
                // is keyed by "w" plus its Id.
                if (theme.GetBoolean(Key(theme, hero, "w" + item.Id), false)) mask |= 1 << (item.Order - 1);
            }
            return mask;
        }

        public static bool Claimed(Theme theme, int hero)
        {
            // The reward flag for a hero is stored under suffix "r".
            return theme.GetBoolean(Key(theme, hero, "r"), false);
        }

        public static ThemeDisplayBaseConfig SkinTrial(ThemeDisplay theme, int dress)
        {
            // Mapping(theme.ID) cannot be null past this point, because Available already required
            // it.
            if (dress <= 0 || !Available(theme)) return null;
            List<HeroDrillHeroConfig> heroes = Heroes(Mapping(theme.ID).Group);
            // Returns the first skin in category order with this Dress that has a chapter with
            // positive Self, Enemy and Map, and whose UnitId is one of the group's valid drill
            // heroes.
            foreach (ThemeConfig config in ThemeExtension.GetCategory(theme).Values)
            {
                ThemeDisplayBaseConfig skin = config as ThemeDisplayBaseConfig;
                if (skin == null || skin.Dress != dress) continue;
                var chapter = ThemeExtension.GetConfig(theme).GetCategory2<ThemeDisplayBaseChapterConfigCategory>()?.GetConfig(skin.Cond) as ThemeDisplayBaseChapterConfig;
                if (chapter == null || chapter.Self <= 0 || chapter.Enemy <= 0 || chapter.Map <= 0) continue;
                foreach (HeroDrillHeroConfig hero in heroes) if (hero.HeroId == skin.UnitId) return skin;
            }
            return null;
        }

        /// <summary>
        /// True only when some skin with this Cond is the very object SkinTrial returns for its
        /// Dress; an earlier skin with the same Dress takes precedence.
        /// </summary>
        public static bool IsSkinTrialCondition(ThemeDisplay theme, int cond)
        {
            if (!Available(theme)) return false;
            foreach (ThemeConfig config in ThemeExtension.GetCategory(theme).Values)
            {
                ThemeDisplayBaseConfig skin = config as ThemeDisplayBaseConfig;
                if (skin != null && skin.Cond == cond && SkinTrial(theme, skin.Dress) == skin) return true;
            }
            return false;
        }
    }
}
