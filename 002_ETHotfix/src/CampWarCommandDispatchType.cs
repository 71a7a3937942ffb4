namespace ETHotfix
{
    /// <summary>
    /// Int codes for a command dispatch: None 0, Garrison 1, Attack 2.
    /// </summary>
    public static class CampWarCommandDispatchType
    {
        public const int None = 0;
        public const int Garrison = 1;
        public const int Attack = 2;
    }
}
