/*
 * Does nothing for a target array: it completes at once and returns true.
 */
using ETModel;

namespace ETHotfix
{
    public class MuzzleImpact : AImpactEffect
    {
        public override bool OnlyArray => true;
        protected override async ETTask<bool> ExecuteArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            await ETTask.CompletedTask;
            return true;
        }
    }
}
