namespace ETHotfix
{
    /// <summary>
    /// Unlock kinds named as the analytics (Umeng) events of their features.
    /// </summary>
    public enum UmengId
    {
        // Guessed from the callers.
        DiamondAdventure = 1,
    }
}
