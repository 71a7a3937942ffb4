/*
 * When a role leaves the world, its started hook battles are finished.
 */
using ETModel;
using System;
using MongoDB.Bson;

namespace ETHotfix
{
    [AsyncEvent]
    public class LeaveWorld_HookBattle: AAsyncEvent<AsyncEvent.LeaveWorld>
    {
        protected override async ETTask Run(AsyncEvent.LeaveWorld arg)
        {
            var role = arg.Role;
            // A null role or null container gives a null task, so nothing is awaited.
            var task = role?.HookBattles?.FinishAllHookBattle();
            if (task != null)
                await task;
            await ETTask.CompletedTask;
        }
    }
}
