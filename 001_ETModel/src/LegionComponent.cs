using System;
using System.Collections.Generic;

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
            base.OnDisposed();
        }
    }
}
