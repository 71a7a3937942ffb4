namespace ETHotfix
{
    /// <summary>
    /// Int codes for the two city buff kinds: Garrison 1 and Surrounded 2.
    /// </summary>
    public static class CampWarCityBuffType
    {
        public const int Garrison = 1;
        public const int Surrounded = 2;
    }
}
