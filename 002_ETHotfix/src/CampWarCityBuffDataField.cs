/*
 * Holds the string key "cwBuff", named for camp war city buff ids.
 */
namespace ETHotfix
{
    public static class CampWarCityBuffDataField
    {
        public const string BuffIds = "cwBuff";
    }
}
