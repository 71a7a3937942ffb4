namespace ETHotfix
{
    /// <summary>
    /// Why an item is given; Activity_Pass passes it as the class id of its extra Bux bonus
    /// (numbers guessed from that caller).
    /// </summary>
    public enum ItemReason
    {
        None = 0,
        Compensate = 1,
    }
}
