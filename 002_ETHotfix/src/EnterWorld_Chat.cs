/*
 * On world entry, pushes each chat channel's history to the role, then runs the rank component's
 * world entry for that role.
 */
using ETModel;

namespace ETHotfix
{
    [AsyncEvent]
    public class EnterWorld_Chat : AAsyncEvent<AsyncEvent.EnterWorld>
    {
        protected override async ETTask Run(AsyncEvent.EnterWorld arg)
        {
            //聊天信息可能有回退，所以这里单独发送聊天信息
            SingleComponent<ChatComponent>.Instance.Sync(arg.Role);

            SingleComponent<RankComponent>.Instance.EnterWorld(arg.Role);

            await ETTask.CompletedTask;
        }
    }
}
