/*
 * Int codes for a city buff target: attacker 1, defender 2.
 */
namespace ETHotfix
{
    public static class CampWarCityBuffTargetType
    {
        public const int Attacker = 1;
        public const int Defender = 2;
    }
}
