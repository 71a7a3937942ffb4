/*
 * An internal cap of 9999 on a compose amount, seen only inside its assembly.
 */
namespace ETHotfix
{
    internal static class ComposeLimit
    {
        //最大数量
        public const int MaxAmount = 9999;
    }
}
