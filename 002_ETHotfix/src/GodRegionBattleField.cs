/*
 * Same battle as castle peak, reported under the god region type.
 */
using ETModel;

namespace ETHotfix
{
    public class GodRegionBattleField : CastlePeakBattleField
    {
        public override BattleType BattleType => BattleType.GodRegion;
    }
}
