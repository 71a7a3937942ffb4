using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace ETModel
{
    /// <summary>
    /// 军团管理: the legions kept by this server by guid, and the legion log handlers by type
    /// (every ILegionLogHandler class of the loaded assemblies, rebuilt on load).
    /// </summary>
    public class LegionComponent : SingleComponent<LegionComponent>
    {
        public readonly Dictionary<string, Legion> Legions = new Dictionary<string, Legion>();

        public readonly Dictionary<string, ILegionLogHandler> LogHandlers = new Dictionary<string, ILegionLogHandler>();

        /// <summary>
        /// The legions changed since the last frame, saved and sent on by the late update.
        /// </summary>
        public readonly Dictionary<string, Legion> Dirties = new Dictionary<string, Legion>();

        /// <summary>
        /// The copies of the zone's legions of other servers, by guid.
        /// </summary>
        public readonly Dictionary<string, LegionReplica> Replicas = new Dictionary<string, LegionReplica>();

        /// <summary>
        /// The shared loading of the replicas.
        /// </summary>
        public ShareTask Task;

        /// <summary>
        /// From this time on the server's legions join the zone (cross-server play).
        /// </summary>
        public long JoinZoneTime;

        /// <summary>
        /// Runs the action after the legion's earlier ones (on the UserData lock of its ActorId); one
        /// that takes longer than timeout ms (when given) is logged.
        /// </summary>
        public async ETTask Dispatch(long actorId, Func<ETTask> action, string name, int timeout = 0)
        {
            using (await CoroutineLockComponent.Instance.Wait(CoroutineLockType.UserData, actorId, name))
            {
                Stopwatch watch = Stopwatch.StartNew();
                await action();
                if (timeout > 0 && watch.ElapsedMilliseconds > timeout)
                {
                    Log.Warning($"legion {actorId.UID()} {name} took {watch.ElapsedMilliseconds}ms, over {timeout}ms");
                }
            }
        }

        /// <summary>
        /// One handler a type; two handlers of one type throw.
        /// </summary>
        public void Load()
        {
            foreach (ILegionLogHandler handler in this.LogHandlers.Values)
            {
                handler.Dispose();
            }

            this.LogHandlers.Clear();
            foreach (Type type in Game.EventSystem.GetSubclass(typeof (ILegionLogHandler)))
            {
                ILegionLogHandler handler = (ILegionLogHandler) Activator.CreateInstance(type);
                this.LogHandlers.Add(handler.Type, handler);
            }
        }

        protected override void OnDisposed()
        {
            foreach (ILegionLogHandler handler in this.LogHandlers.Values)
            {
                handler.Dispose();
            }

            this.LogHandlers.Clear();
            this.Legions.Clear();
            this.Dirties.Clear();
            this.Replicas.Clear();
            base.OnDisposed();
        }
    }
}
