/*
 * On world entry, brings the role's DailyBossInfo up to the current round through Sync.
 */
using ETModel;

namespace ETHotfix
{
    [AsyncEvent]
    public class EnterWorld_DailyBoss : AAsyncEvent<AsyncEvent.EnterWorld>
    {
        protected override async ETTask Run(AsyncEvent.EnterWorld arg)
        {
            SingleComponent<DailyBossComponent>.Instance.Sync(arg.Role);
            await ETTask.CompletedTask;
        }
    }
}
