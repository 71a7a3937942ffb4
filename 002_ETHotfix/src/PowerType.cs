namespace ETHotfix
{
    /// <summary>
    /// What a power refresh (ClientEx.RefreshPowers) is about.
    /// </summary>
    public enum PowerType
    {
        // Guessed from the callers.
        Vip = 1,
        Part = 2,
        Dress = 3,
        Title = 4,
    }
}
