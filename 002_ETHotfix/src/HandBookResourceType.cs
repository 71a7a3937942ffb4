namespace ETHotfix
{
    /// <summary>
    /// Kinds of the hand book rewards (HandBookDataConfig RewordType2).
    /// </summary>
    public enum HandBookResourceType
    {
        // Guessed from the callers.
        Box = 1,
    }
}
