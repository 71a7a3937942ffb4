/*
 * Array-only camera-shake impact whose execution does nothing except report success straight away.
 */
using ETModel;

namespace ETHotfix
{
    public class ShakeCameraImpact : AImpactEffect
    {
        public override bool OnlyArray => true;

        protected override async ETTask<bool> ExecuteArray(BaseBattleField battleField, long releaseID,
            LongArray targets)
        {
            await ETTask.CompletedTask;
            return true;
        }
    }
}
