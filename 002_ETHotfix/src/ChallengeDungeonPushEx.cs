/*
 * Handles challenge dungeon thanks. A push handler queues the received thanks onto the player's
 * action queue, while the acknowledgement handler applies directly to the role. On entering the
 * world, thanks are synced first and then pending ones dispatched, and every heartbeat dispatches
 * again.
 */
using System;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 接收他人对自己的贡品感谢。
    /// </summary>
    public class ChallengeDungeonThanksPush : IPushHandler
    {
        public override string Name { get; } = "ChallengeDungeonThanksPush";

        public override async ETTask Run(Role role, DData args)
        {
            // The thanks payload is applied through the player's SendAction under this handler's
            // Name, not inline.
            role.Player.SendAction(current => current.ReceiveChallengeThanks(args), Name);
            await ETTask.CompletedTask;
        }
    }

    /// <summary>
    /// 贡品感谢的推送回执处理器。
    /// </summary>
    public class ChallengeDungeonThanksAck : IPushHandler
    {
        public override string Name { get; } = "ChallengeDungeonThanksAck";

        public override async ETTask Run(Role role, DData args)
        {
            role.AcknowledgeChallengeThanks(args);
            await ETTask.CompletedTask;
        }
    }

    /// <summary>
    /// 登录后，补发积压的贡品感谢统计。
    /// </summary>
    [AsyncEvent]
    public class EnterWorld_ChallengeDungeonThanks : AAsyncEvent<AsyncEvent.EnterWorld>
    {
        protected override async ETTask Run(AsyncEvent.EnterWorld arg)
        {
            arg.Role.SyncChallengeThanks();
            // Sync runs before dispatch, so anything dispatched reflects the freshly synced
            // counts.
            await arg.Role.DispatchChallengeThanks();
        }
    }

    /// <summary>
    /// 心跳周期内，检查贡品感谢计数是否需要主动补发。
    /// </summary>
    [AsyncEvent]
    public class HeartBeat_ChallengeDungeonThanks : AAsyncEvent<AsyncEvent.HeartBeat>
    {
        protected override async ETTask Run(AsyncEvent.HeartBeat arg)
        {
            await arg.Player.Role.DispatchChallengeThanks();
        }
    }
}
