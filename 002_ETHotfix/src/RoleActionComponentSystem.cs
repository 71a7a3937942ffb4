/*
 * Runs a player's role actions one at a time, in the order they were added. Add queues an action
 * and starts the runner only when none is running. RunAsync empties the queue, dispatching each
 * action through PlayerComponent between BeginAction and EndAction. A failure is logged and the
 * next action still runs.
 */
using System;
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class RoleActionComponentAwakeSystem : AwakeSystem<RoleActionComponent, Player>
    {
        public override void Awake(RoleActionComponent self, Player player)
        {
            self.Player = player;
        }
    }

    public static class RoleActionComponentSystem
    {
        /// <summary>
        /// Queues the action (PlayerExtension.SendAction); it runs in the player's turn as an action
        /// of its own (BeginAction/EndAction), after the ones queued before it. A failing action is
        /// logged.
        /// </summary>
        public static void Add(this RoleActionComponent self, Func<Role, ETTask> action, string actionName)
        {
            self.Actions.Enqueue((action, actionName));
            if (!self.IsRunning)
            {
                self.RunAsync().Coroutine();
            }
        }

        public static void Add(this RoleActionComponent self, Action<Role> action, string actionName)
        {
            // The synchronous action becomes a task that is already complete, so both overloads
            // share one queue and one order.
            self.Add(role =>
            {
                action(role);
                return ETTask.CompletedTask;
            }, actionName);
        }

        static async ETVoid RunAsync(this RoleActionComponent self)
        {
            self.IsRunning = true;
            // The loop stops once the component's InstanceId changes, and IsRunning is then left
            // as it is.
            long instanceId = self.InstanceId;
            while (self.InstanceId == instanceId && self.Actions.Count > 0)
            {
                var (action, name) = self.Actions.Dequeue();
                Player player = self.Player;
                try
                {
                    await SingleComponent<PlayerComponent>.Instance.Dispatch(player, async role =>
                    {
                        player.BeginAction();
                        try
                        {
                            await action(role);
                        }
                        finally
                        {
                            // EndAction runs in finally, so it runs even when the action throws;
                            // the exception then reaches the catch below.
                            await player.EndAction();
                        }
                    }, name);
                }
                catch (Exception e)
                {
                    player.LogError($"{name}: {e}");
                }
            }
            if (self.InstanceId == instanceId)
            {
                self.IsRunning = false;
            }
        }
    }
}
