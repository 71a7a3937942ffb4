namespace ETHotfix
{
    /// <summary>
    /// Which way a logged holding changed (LogUtil): gained or spent. Numbers guessed from the callers.
    /// </summary>
    public enum ChangeType
    {
        Cost = 1,
    }
}
