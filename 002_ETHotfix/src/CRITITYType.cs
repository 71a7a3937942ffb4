namespace ETHotfix
{
    /// <summary>
    /// How a hit counts for criticals; NoCritity never crits. The numbers are a guess.
    /// </summary>
    public enum CRITITYType
    {
        NoCritity = 1,
    }
}
