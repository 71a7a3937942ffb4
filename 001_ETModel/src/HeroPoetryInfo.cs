namespace ETModel
{
    /// <summary>
    /// 英雄诗篇: the story levels cleared, the day (chapter) rewards and hero rewards taken and the
    /// shop goods bought, as flags. A story (id) has days (chapters), a day has levels.
    /// </summary>
    public class HeroPoetryInfo : IRoleObject
    {
        // The keys, and the room a story gets for its days and a day for its levels, are guessed:
        // no file shows them.
        private const int ChapterSpan = 32;
        private const int LevelSpan = 32;

        private static readonly BitFlagValue s_Clearance = new BitFlagValue("cl", 1);
        private static readonly BitFlagValue s_ChapterReward = new BitFlagValue("cr", 1);
        private static readonly BitFlagValue s_HeroReward = new BitFlagValue("hr", 1);
        private static readonly BitFlagValue s_Shop = new BitFlagValue("sh", 1);

        public override string DataKey => RedisConst.KEY_USER_HEROPOETRY;

        public HeroPoetryInfo(DDomain domain, DData db) : base(domain, db, true, true)
        {
        }

        private static int ChapterIndex(int id, int chapter) => id * ChapterSpan + chapter;

        private static int LevelIndex(int id, int chapter, int level) => ChapterIndex(id, chapter) * LevelSpan + level;

        public bool CheckClearanceBit(int id, int chapter, int level) => s_Clearance.Check(this, LevelIndex(id, chapter, level));

        public void SetClearanceBit(int id, int chapter, int level, bool flag = true) => s_Clearance.Set(this, LevelIndex(id, chapter, level), flag);

        public bool CheckChapterRewardBit(int id, int chapter) => s_ChapterReward.Check(this, ChapterIndex(id, chapter));

        public void SetChapterRewardBit(int id, int chapter, bool flag = true) => s_ChapterReward.Set(this, ChapterIndex(id, chapter), flag);

        public bool CheckHeroRewardBit(int id) => s_HeroReward.Check(this, id);

        public void SetHeroRewardBit(int id, bool flag = true) => s_HeroReward.Set(this, id, flag);

        public bool CheckShopBit(int id) => s_Shop.Check(this, id);

        public void SetShopBit(int id, bool flag) => s_Shop.Set(this, id, flag);
    }
}
