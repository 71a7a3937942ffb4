using ETModel;

namespace ETHotfix
{
    public static class TohnoLevelConfigCategoryExtension
    {
        /// <summary>
        /// A Tohno level is open once the level before it has a star: the one before it in its
        /// chapter (SubId - 1), or, for a chapter's first level, the last level (12, as
        /// TohnoInfoExtension counts a chapter) of the chapter before. The first chapter's first level
        /// is always open. Guessed from the star records; no file shows the rule.
        /// </summary>
        public static bool IsUnlock(this TohnoLevelConfigCategory self, Player player, TohnoLevelConfig config)
        {
            if (config.SubId > 1)
            {
                return player.TohnoInfo.GetTohnoStarByLevel(config.Chapter, config.SubId - 1) > 0;
            }
            if (self.GetLevel(config.Chapter - 1).Count == 0)
            {
                return true;
            }
            return player.TohnoInfo.GetTohnoStarByLevel(config.Chapter - 1, 12) > 0;
        }
    }
}
