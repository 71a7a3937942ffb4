namespace ETHotfix
{
    /// <summary>
    /// The class ids of the materials the commands take as cost (ItemConstId's).
    /// </summary>
    public enum MatConsume
    {
        Diamond = ItemConstId.Diamond,
    }
}
