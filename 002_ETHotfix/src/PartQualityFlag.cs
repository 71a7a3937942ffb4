namespace ETHotfix
{
    /// <summary>
    /// Part qualities as bits (one bit per Quality number), for refreshes that name several.
    /// </summary>
    [System.Flags]
    public enum PartQualityFlag : long
    {
        // Guessed: the bit of each quality's number.
        Orange = 1L << (int)Quality.Orange,
        Red = 1L << (int)Quality.Red,
    }
}
