namespace ETHotfix
{
    /// <summary>
    /// Extra messages (Player.AddExtraMessage) of the red points.
    /// </summary>
    public static class RedPointType
    {
        // A system's red point (sent with its SystemType); guessed after S2C's numbers.
        public const int System = 54;
    }
}
