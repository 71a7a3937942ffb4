namespace ETHotfix
{
    /// <summary>
    /// The camp war's factions: a city of faction 0 or less is neutral, and the four factions are
    /// numbered A to D from 1 (guessed from the loop over them).
    /// </summary>
    public enum CampWarFactionType
    {
        None = 0,
        A = 1,
        D = 4,
    }
}
