namespace ETHotfix
{
    /// <summary>
    /// Groups a battle field refreshes on the player's camp (breakthrough, theme boss). The numbers are a guess, clear of the other group ids.
    /// </summary>
    public enum RefreshAttrType
    {
        Breakthrough = 221,
        ThemeBoss = 222,
    }
}
