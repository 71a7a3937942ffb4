namespace ETHotfix
{
    /// <summary>
    /// The variant of a "last" passive trigger; a skill without one reads 0, so the variants start at 1. Their order is a guess.
    /// </summary>
    public enum RefSubTriggerType
    {
        LockTargets = 1,
        LockTargetHitedPos = 2,
        CureDamage = 3,
    }
}
