namespace ETHotfix
{
    /// <summary>
    /// The records the unit commands keep (Role.GetRecord/SetRecord/AddRecord/SetMaxRecord), by their
    /// names. No file reads them under another name, so the numbers are guessed: they follow RecordType's
    /// (1800 to 1841) in a range of their own.
    /// </summary>
    public static class RoleRecordType
    {
        // The highest level a hero reached, by its unit id.
        public const int RoleHeroLevel = 1860;
        // The highest quality linked to a unit, a guard or a charger, by its unit id.
        public const int UNIT_LINK_QUALITY = 1861;
        public const int GUARD_LINK_QUALITY = 1862;
        public const int CHARGER_LINK_QUALITY = 1863;
        // Level-ups of each kind of card (ALL: how many; MAX: the highest level reached).
        public const int HERO_CARD_LEVEL_UP_ALL = 1864;
        public const int HERO_CARD_LEVEL_UP_MAX = 1865;
        public const int HERO_I_CARD_LEVEL_UP_MAX = 1866;
        public const int HERO_II_CARD_LEVEL_UP_MAX = 1867;
        public const int ARMY_CARD_LEVEL_UP_ALL = 1868;
        public const int ARMY_CARD_LEVEL_UP_MAX = 1869;
        public const int CASTLE_CARD_LEVEL_UP_ALL = 1870;
        public const int CASTLE_CARD_LEVEL_UP_MAX = 1871;
        public const int SUB_CARD_LEVEL_UP_ALL = 1872;
        public const int SUB_CARD_LEVEL_UP_MAX = 1873;
        public const int TOTEM_CARD_LEVEL_UP_ALL = 1874;
        public const int TOTEM_CARD_LEVEL_UP_MAX = 1875;
    }
}
