namespace ETHotfix
{
    /// <summary>
    /// Items of unit awakening.
    /// </summary>
    public enum AwakenExp
    {
        // The dust item, as ItemConstId.Dust.
        Item = ItemConstId.Dust,
    }
}
