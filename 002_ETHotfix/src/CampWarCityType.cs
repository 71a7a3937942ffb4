namespace ETHotfix
{
    /// <summary>
    /// Int codes for city kinds: None is 0, and Base through Center run 1 to 5.
    /// </summary>
    public static class CampWarCityType
    {
        public const int None = 0;
        public const int Base = 1;
        public const int Small = 2;
        public const int Medium = 3;
        public const int Large = 4;
        public const int Center = 5;
    }
}
