namespace ETHotfix
{
    /// <summary>
    /// What pushes a gift pack (GiftPackComponentSystem.TryPush's type).
    /// </summary>
    public static class ConditionTriggerType
    {
        // Guessed, clear of the numbered calls (3: castle level): the fortress artisan's level.
        public const int ArtisanLevel = 30;
    }
}
