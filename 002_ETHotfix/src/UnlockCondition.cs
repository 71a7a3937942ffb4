using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// What the unlock code is asked about: the unlock types that re-check the unlocks waiting on
    /// them (UnlockHelper.DoUnlock), the unlock kinds of features (Role.IsUnlock), the team slot
    /// of the Qiming unit (Role.IsSlotUnlock) and the highest kind (Max).
    /// </summary>
    public static class UnlockCondition
    {
        // Unlock types: ReachQuality is UnlockType.HeroQuality; the others have no UnlockType and are guessed after it.
        public const int ReachQuality = (int)UnlockType.HeroQuality;
        public const int ReachVipLevel = 49;
        public const int ReachRelic = 50;
        public const int OnLogin = 51;

        // Unlock kinds: the resonance ones are those of UnlockKind; the others are guessed.
        public const int UnlockResonance = UnlockKind.Resonance;
        public const int CanResonateMax = UnlockKind.ResonanceMax;
        public const int UnlockShape = 52;
        public const int TeamPresetEquipSwap = 53;
        public const int Max = 128;

        // The team slot left free between 302 and 304 in GlobalConstant.TrialTowerSingleSlot (guessed).
        public const int UnlockQimingSlot = 303;
    }
}
