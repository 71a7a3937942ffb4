/*
 * Int codes for a location state: None 0, Guard 1, Stay 2.
 */
namespace ETHotfix
{
    public static class CampWarLocationType
    {
        public const int None = 0;
        public const int Guard = 1;
        public const int Stay = 2;
    }
}
