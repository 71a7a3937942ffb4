using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// The game server's cache of role figures by guid: its own players' and those loaded from the
    /// zone and area servers, with the guids those servers listen to and the changes waiting to be
    /// pushed to them.
    /// </summary>
    public class FigureComponent : SingleComponent<FigureComponent>
    {
        /// <summary>
        /// The loads from the zone and area servers that readers wait on, by guid.
        /// </summary>
        public ShareTask Task;

        /// <summary>
        /// Runs the periodic push of changes and eviction of stale area figures.
        /// </summary>
        public Scanner Scanner;

        public Dictionary<string, DData> Datas = new Dictionary<string, DData>();

        /// <summary>
        /// The guids loaded from the zone servers.
        /// </summary>
        public HashSet<string> ZoneDatas = new HashSet<string>();

        /// <summary>
        /// The guids loaded from the area servers, with the time (seconds) they were loaded.
        /// </summary>
        public Dictionary<string, int> AreaDatas = new Dictionary<string, int>();

        public HashSet<string> Sync2Zone = new HashSet<string>();

        public HashSet<string> Sync2Area = new HashSet<string>();

        public HashSet<string> Sync2ZoneDirty = new HashSet<string>();

        public HashSet<string> Sync2AreaDirty = new HashSet<string>();
    }
}
