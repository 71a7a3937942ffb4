namespace ETHotfix
{
    /// <summary>
    /// The special slots of a team beside its heroes (101-106) and chargers (201-202), as the team
    /// uploads name them: army, pioneer (sent as "armor") and guard (sent as "turret").
    /// </summary>
    public static class UnitPosType
    {
        // Guessed from the slots the code copies between teams (301, 302, 304) and the turret slot
        // of GlobalConstant (302).
        public const int Army = 301;
        public const int Guard = 302;
        public const int Pioneer = 304;
    }
}
