/*
 * Singleton that holds arena data, a chain timer, the previous season's version and a map from
 * string keys to ints for those in battle. Disposal disposes the timer and data, then clears and
 * drops the map before the base cleanup.
 */
using System.Collections.Generic;

namespace ETModel
{
    public class ZoneDestinyArenaComponent : SingleComponent<ZoneDestinyArenaComponent>
    {
        public ZoneDestinyArena Data;
        public ChainTimer Timer;
        public long PreviousSeasonVersion;
        /// <summary>
        /// Each key maps to one int, and setting a key again replaces its value.
        /// </summary>
        public Dictionary<string, int> InBattleDict = new Dictionary<string, int>();

        
        protected override void OnDisposed()
        {
            this.Timer?.Dispose();
            this.Timer = null;
            this.Data?.Dispose();
            this.Data = null;
            this.InBattleDict?.Clear();
            this.InBattleDict = null;
            base.OnDisposed();
        }
    }
}
