/*
 * Defines three plain int codes: Bottom 0, Center 1, Head 2.
 */
namespace ETHotfix
{
    public class UnitPlaceType
    {
        public const int Bottom    = 0;
        public const int Center    = 1;
        public const int Head      = 2;
    }
}
