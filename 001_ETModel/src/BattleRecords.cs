using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// The kept records of one record type, per group, and the groups changed since the last save.
    /// </summary>
    public class BattleRecords
    {
        public readonly Dictionary<int, List<BattleRecord>> Datas = new Dictionary<int, List<BattleRecord>>();

        public readonly HashSet<int> Dirties = new HashSet<int>();
    }
}
