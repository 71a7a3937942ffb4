/*
 * Does no work: it completes at once and reports success for any target.
 */
using ETModel;

namespace ETHotfix
{
    // 打击特效
    public class HitEffectImpact : AImpactEffect
    {
        protected override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            await ETTask.CompletedTask;
            return true;
        }
    }
}
