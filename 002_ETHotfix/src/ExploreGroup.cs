/*
 * Collects the explore settings that share one group id. The entry with chapter 0 is the fallback,
 * and entries with other chapters override it for that chapter. Lookups hide an entry until the
 * caller reaches its unlock chapter and level. Create copies only Id and Disable from the config
 * it gets, so that config must still be passed to Add to take part in lookups.
 */
using ETModel;

namespace ETHotfix
{
    public class ExploreGroup
    {
        public int Id { get; private set; }
        public bool Disable { get; private set; }
        private ExploreConfig m_Config;
        private System.Collections.Generic.Dictionary<int, ExploreConfig> m_Chapters;

        public ExploreConfig Config => m_Config;

        public static ExploreGroup Create(ExploreConfig config)
        {
            var group = new ExploreGroup();
            group.Id = config.Group;
            group.Disable = config.Disable;
            return group;
        }

        /// <summary>
        /// Disabled entries are dropped. A later chapter-0 entry replaces an earlier one. A
        /// repeated nonzero chapter makes Dictionary.Add throw ArgumentException.
        /// </summary>
        public void Add(ExploreConfig config)
        {
            if (config.Disable)
                return;
            if (config.Chapter == 0)
            {
                m_Config = config;
                return;
            }
            if (m_Chapters == null)
                m_Chapters = new System.Collections.Generic.Dictionary<int, ExploreConfig>();
            m_Chapters.Add(config.Chapter, config);
        }

        public ExploreConfig GetConfig(int chapter, int level)
        {
            // If the per-chapter lookup yields null, or no chapter entries were ever added, the
            // chapter-0 entry is used.
            ExploreConfig value = m_Chapters?.GetValue(chapter) ?? m_Config;
            if (value != null)
            {
                // Example with UnlockChapter 3 and UnlockLevel 5: chapter 2 gives null; chapter 3
                // at level 4 gives null; chapter 3 at level 5 gives the config; chapter 4 at any
                // level gives the config.
                if (chapter < value.UnlockChapter)
                    value = null;
                else if (level < value.UnlockLevel && chapter == value.UnlockChapter)
                    value = null;
            }
            return value;
        }

        /// <summary>
        /// Unlike the overload above, UnlockLevel is ignored, so on the unlock chapter itself the
        /// config is returned at any level.
        /// </summary>
        public ExploreConfig GetConfig(int chapter)
        {
            ExploreConfig value = m_Chapters?.GetValue(chapter) ?? m_Config;
            if (value != null && chapter < value.UnlockChapter)
                value = null;
            return value;
        }
    }
}
