using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 玩家: the players loaded on this server by ActorId. The work on one player runs one at a time,
    /// in the order asked (Dispatch, on the UserData lock of its ActorId).
    /// </summary>
    public partial class PlayerComponent : SingleComponent<PlayerComponent>
    {
        public readonly Dictionary<long, Player> Players = new Dictionary<long, Player>();

        /// <summary>
        /// Seconds without a heartbeat after which a disconnected player is recycled (the value the
        /// recycle's own example gives).
        /// </summary>
        public int RecyclePeriod = 300;

        public int Count => this.Players.Count;

        /// <summary>
        /// The loads of players by guid: every wait for one player shares one load from Redis.
        /// </summary>
        public ShareTask Task;

        /// <summary>
        /// The push handlers by their Name (every IPushHandler class, rebuilt on load).
        /// </summary>
        public readonly Dictionary<string, IPushHandler> PushHandlers = new Dictionary<string, IPushHandler>();

        /// <summary>
        /// Recycles the players gone inactive.
        /// </summary>
        public Scanner Scanner;

        protected override void OnDisposed()
        {
            this.Scanner?.Dispose();
            this.Scanner = null;
            base.OnDisposed();
        }

        public Player Get(long actorId)
        {
            return this.Players.TryGetValue(actorId, out Player player) ? player : null;
        }

        public Player Get(string guid)
        {
            return this.Get(guid.UID());
        }

        public Player[] GetAll()
        {
            return this.Players.Values.ToArray();
        }

        /// <summary>
        /// Only when it is still the player kept under its ActorId.
        /// </summary>
        public void Remove(Player player)
        {
            if (this.Players.TryGetValue(player.ActorId, out Player exist) && exist == player)
            {
                this.Players.Remove(player.ActorId);
            }
        }

        /// <summary>
        /// Runs the action after the player's earlier ones; one that takes longer than timeout ms
        /// (when given) is logged.
        /// </summary>
        public async ETTask Dispatch(long actorId, Func<ETTask> action, string name, int timeout = 0)
        {
            using (await CoroutineLockComponent.Instance.Wait(CoroutineLockType.UserData, actorId, name))
            {
                Stopwatch watch = Stopwatch.StartNew();
                await action();
                if (timeout > 0 && watch.ElapsedMilliseconds > timeout)
                {
                    Log.Warning($"player {actorId.UID()} {name} took {watch.ElapsedMilliseconds}ms, over {timeout}ms");
                }
            }
        }

        /// <summary>
        /// The action on the player's role, in the player's turn; nothing once the player is gone.
        /// </summary>
        public ETTask Dispatch(Player player, Func<Role, ETTask> action, string name = null, int timeout = 0)
        {
            return this.Dispatch(player.ActorId, async () =>
            {
                if (!player.IsDisposed)
                {
                    await action(player.Role);
                }
            }, name ?? nameof(Dispatch), timeout);
        }

        public ETTask Dispatch(Player player, Action<Role> action, string name = null, int timeout = 0)
        {
            return this.Dispatch(player, role =>
            {
                action(role);
                return ETTask.CompletedTask;
            }, name, timeout);
        }

        public ETTask Dispatch(Player player, DData result, Func<Role, DData, ETTask> action, string name = null, int timeout = 0)
        {
            return this.Dispatch(player, role => action(role, result), name, timeout);
        }

        public ETTask Dispatch(Player player, DData result, Action<Role, DData> action, string name = null, int timeout = 0)
        {
            return this.Dispatch(player, role => action(role, result), name, timeout);
        }
    }
}
