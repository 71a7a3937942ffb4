/*
 * Plain int codes 0 to 2 for a buff's source: Releaser, FirstTarget or FirstCacheTarget.
 */
namespace ETHotfix
{
    public static class BuffFromType
    {
        public const int Releaser = 0;
        public const int FirstTarget = 1;
        public const int FirstCacheTarget = 2;
    }
}
