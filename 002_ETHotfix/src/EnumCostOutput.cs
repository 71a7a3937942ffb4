namespace ETHotfix
{
    /// <summary>
    /// Diamond prices of what the plays sell.
    /// </summary>
    public enum EnumCostOutput
    {
        // 竞技场挑战令: the diamonds one bought ladder challenge costs (guessed).
        PayFrame = 50,
    }
}
