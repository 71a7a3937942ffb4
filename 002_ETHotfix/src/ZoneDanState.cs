/*
 * Phase values for the weekly dan timer, with Null meaning no phase.
 */
namespace ETHotfix
{
    public class ZoneDanState
    {
        public const int Null = 0;
        public const int Begin = 0b0000_0001;
        public const int Finish = 0b0000_0010;
    }
}
