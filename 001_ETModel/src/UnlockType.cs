namespace ETModel
{
    /// <summary>
    /// What opens a feature or posts a mail (UnlockConfig, MailConfig unlock type). The numbers are guessed, but for
    /// those the callers name literally: a main-line win re-checks 5, 4 and 3 (CMD_BALANCE_GAME: the map's chapter,
    /// passed levels and reached levels, which is which guessed from UnlockHelper.CheckUnlock's order) and a dice map
    /// upgrade 25 (CMD_DICEMAP_UPGRADE).
    /// </summary>
    public enum UnlockType
    {
        None = 0,
        AdActivity = 1,
        AdventureLv = 2,
        ArtifactChip = 10,
        BookIndex = 28,
        Chip = 24,
        CollectionSite = 6,
        DemigodUnitAll = 7,
        Develop = 8,
        Diamond = 9,
        DiceMapLv = 25,
        EquipResonance = 11,
        Gem = 12,
        GloryJourney = 13,
        GoblinBox = 14,
        GodFallShop = 15,
        Gold = 16,
        Gun = 17,
        HeroQuality = 18,
        HeroStar = 19,
        HolyResonance = 20,
        LadderGrade = 21,
        LegionBossTimes = 22,
        Level = 23,
        MapChapter = 5,
        MapLevel = 3,
        MaxCollectionStar = 26,
        MaxHeroLevel = 27,
        PassLevel = 4,
        PictureScore = 29,
        Puppet = 30,
        RaceShop = 31,
        RaceTower = 32,
        Resonance = 33,
        ResonanceGrade = 34,
        ResonanceMax = 35,
        ResonanceStage = 36,
        Scheme = 37,
        ServerDay = 38,
        SlotUnlock = 39,
        SpiritUnit = 40,
        ThemeHeroPreview = 41,
        Tower = 42,
        UnitDisplace = 43,
        UnlockArkLab = 44,
        UnlockDailyTask = 45,
        UnlockLevelUpTask = 46,
        UnlockQuality1 = 47,
        ZoneCupShop = 48,
        CampWar = 49, // guessed: the camp war menu opened on joining (CampWarServiceProxy, as UnlockMenu.CampWar)
        迷宫 = 69, // guessed (the maze, CMD_MAZE_START; FunctionType.Maze), after the other guessed unlock ids (60-68: FunctionUnlockId, FunctionType, UnLockType, FuncOpenLimit, BuildType)
    }
}
