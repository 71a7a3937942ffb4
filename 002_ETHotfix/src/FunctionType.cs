using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Unlock config ids (Role.IsUnlock, UnlockHelper.DoUnlock) of features, by feature.
    /// </summary>
    public static class FunctionType
    {
        public const int GloryJourney = (int)UnlockType.GloryJourney;
        public const int Race = (int)UnlockType.RaceTower;
        public const int ZoneCup = (int)UnlockType.ZoneCupShop;
        public const int GodFall = (int)UnlockType.GodFallShop;
        // Guessed from the caller, after FunctionUnlockId's.
        public const int Picture_Active_Unlock = 62;
        // Guessed from the legion's checks (joining, and creating one).
        public const int Legion = 67;
        public const int LegionCreate = 68;
    }
}
