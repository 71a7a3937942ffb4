namespace ETHotfix
{
    /// <summary>
    /// Record types (see RecordKey) by what they count.
    /// </summary>
    public static class RecordType
    {
        // From the numbered calls: RoleSystem gives each first hero 1507 (its default quality: the
        // picture's quality) and 1509 (1: its picture level), and 1501 per GlobalAttrRequire (as
        // GlobalAttrRequire says); the hook level counts the race tower passed under 1516 per race.
        // The rest are guessed, after the other record types.
        public const int GlobalAttr = 1501;
        public const int PictureToQuality = 1507;
        public const int PictureUnlockLevel = 1509;
        public const int RaceTower = 1516;
        // ZodiacHelper's: resets of a job's zodiac (by job) and the highest zodiac layer; numbers guessed.
        public const int ZodiacReset = 1820;
        public const int MaxZodiacCurLayer = 1821;
        public const int MailReceive = 1800;
        public const int RaceTowerFloorNum = 1801;
        public const int RaceTowerEveryWeAttackNum = 1802;
        public const int ShapeDrawMin = 1803;
        public const int MaxQuality = 1804;
        public const int MaxLevel = 1805;
        public const int TowerProgress = 1806;
        public const int LegionBossChallengeTimes = 1807;
        public const int MaxCollectionStar = 1808;
        public const int HaveUnitIds = 1809;
        public const int ChangerPictureToQuality = 1810;
        // The units a tutorial gave, by unit id (CMD_UNIT_GET; the number is guessed).
        public const int Unit = 1811;
        // Guessed: one record per claimed hand-book task reward row (HandBookTaskConfig); kept apart
        // from the run above.
        public const int HandBookTaskReword = 1830;
        // Guessed, after RecordId's: the relic draws (their count, and the loops of accumulated
        // rewards finished), and the fish whose diamond bonus and fishing tasks whose bonus were taken.
        public const int RelicDrawCount = 1850;
        public const int RelicDrawAccuTimes = 1851;
        public const int FishingDiamondBonus = 1852;
        public const int FishingTaskBonus = 1853;
        // Guessed, clear of RoleRecordType's 1860-1875: one record per legion boss fight that did damage (LegionSystem's boss balance).
        public const int LegionBossDamage = 1886;
        // Guessed, clear of the records above and RoleRecordType's (1860-1875): the tutorial steps done (by step), the name change taken,
        // the monsters' found rewards and hand-book rewards taken (by id), the day's gold present
        // refreshes and buys (by tier), and the main line's draw-card task.
        public const int Tutorial = 1890;
        public const int NameChange = 1891;
        public const int RecordOfFoundMonsterReward = 1892;
        public const int HandBook2RewardMask = 1893;
        public const int GoldPresentReTimes = 1894;
        public const int GoldPresentBuyTimes0 = 1895;
        public const int GoldPresentBuyTimes1 = 1896;
        public const int GoldPresentBuyTimes2 = 1897;
        public const int MainLine_DrawCardComp = 1898;
        // The world tree's level, as the task progress the client refreshes (CMD_WORLD_TREE_UP); guessed.
        public const int WorldTreeLevel = 1899;
        // Guessed, for the GM pages and repairs: the last resonance dust row paid by RepairHive, the
        // shapes raised to each star (by star), each hero's level (by unit id), and the three
        // special draws' once-only flags (after the records above, clear of RoleRecordType's 1860-1875).
        public const int Repair = 1900;
        public const int UpShapeStar = 1901;
        public const int UnitLostProgAttack = 1902;
        public const int DrawSoulStoneRecord = 1903;
        public const int DrawSoulSoulRecord = 1904;
        public const int DrawLeavingSoulRecord = 1905;
        // The heroes the atlas shows as got: the units the role has had (HaveUnitIds, a guess).
        public const int HeroAtlas = HaveUnitIds;
        // Guessed, after the records above: the resonance level-ups (their count and the highest level) and
        // the last unit biography whose reward was taken.
        public const int ResonateUnitLevel = 1906;
        public const int ResonateUnitLevelMax = 1907;
        public const int UnitBiography = 1908;
    }
}
