namespace ETHotfix
{
    /// <summary>
    /// Feature card (FeatureCardConfig) ids by name.
    /// </summary>
    public enum FeatureCardType
    {
        // Guessed from the callers.
        NoviceCard = 1,
    }
}
