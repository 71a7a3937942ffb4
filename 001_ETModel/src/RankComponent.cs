using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// The ranking boards by type (every IRankHandler class of the loaded assemblies, rebuilt on
    /// load), and who was last horned for a top power rank.
    /// </summary>
    public class RankComponent : SingleComponent<RankComponent>
    {
        public readonly Dictionary<int, IRankHandler> Handlers = new Dictionary<int, IRankHandler>();
        public readonly Dictionary<string, int> DistHornRanks = new Dictionary<string, int>();
        public readonly Dictionary<string, int> ZoneHornRanks = new Dictionary<string, int>();
        public readonly Dictionary<string, long> LastHornTime = new Dictionary<string, long>();

        public void Awake()
        {
            this.Load();
        }

        /// <summary>
        /// One handler a type; two handlers of one type throw.
        /// </summary>
        public void Load()
        {
            this.Handlers.Clear();
            foreach (Type type in Game.EventSystem.GetSubclass(typeof (IRankHandler)))
            {
                IRankHandler handler = (IRankHandler) Activator.CreateInstance(type);
                this.Handlers.Add(handler.Type, handler);
            }
        }
    }
}
