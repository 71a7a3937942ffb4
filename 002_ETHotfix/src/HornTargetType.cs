namespace ETHotfix
{
    /// <summary>
    /// Who a draw horn goes to: the drawer alone or the whole dist.
    /// </summary>
    public enum HornTargetType
    {
        // Guessed from the callers.
        None = 0,
        Self = 1,
        Dist = 2,
    }
}
