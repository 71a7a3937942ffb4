/*
 * Collect kinds numbered 1 to 3, so 0, a field's default, has no name.
 */
namespace ETHotfix
{
    public enum CollectType
    {
        Common = 1,
        Limit = 2,
        Special = 3
    }
}
