namespace ETHotfix
{
    /// <summary>
    /// Int codes for the two token kinds: Attack 1 and Move 2.
    /// </summary>
    public static class CampWarTokenType
    {
        public const int Attack = 1;
        public const int Move = 2;
    }
}
