/*
 * Pure decision helpers with no shared state. One works out whether a hero-sourced control effect
 * is resisted by a marker count and how that count changes; the other decides whether a crit is
 * dispatched.
 */
namespace ETHotfix
{
    public struct HeroControlResistOnceDecision
    {
        public bool ShouldResist;
        public bool ConsumeMarker;
        public bool DecrementMarker;
        public int RemainingCount;
        public bool PublishEvent;
    }

    public static class HeroControlResistOnceContract
    {
        public static HeroControlResistOnceDecision Evaluate(bool isControl, bool isHeroSource, bool hasActiveMarker)
        {
            return Evaluate(isControl, isHeroSource, hasActiveMarker ? 1 : 0);
        }

        public static HeroControlResistOnceDecision Evaluate(bool isControl, bool isHeroSource, int markerCount)
        {
            var shouldResist = isControl && isHeroSource && markerCount > 0;
            // When resisting, a count of 9999 or more neither consumes nor decrements. For
            // example, a count of 3 gives RemainingCount 2; a count of 1 sets ConsumeMarker and
            // leaves RemainingCount at 1; a count of 0 never resists.
            var isInfiniteMarker = markerCount >= 9999;
            return new HeroControlResistOnceDecision
            {
                ShouldResist    = shouldResist,
                ConsumeMarker   = shouldResist && markerCount <= 1,
                DecrementMarker = shouldResist && markerCount > 1 && !isInfiniteMarker,
                RemainingCount  = (shouldResist && markerCount > 1 && !isInfiniteMarker) ? markerCount - 1 : markerCount,
                PublishEvent    = shouldResist,
            };
        }
    }

    public static class CritedTriggerContract
    {
        public static bool ShouldDispatch(bool isCrit, int actualDamage)
        {
            // A crit with 0 damage dispatches nothing.
            return isCrit && actualDamage > 0;
        }
    }
}
