using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// The server's battle records: a handler per battle type (keyed by the type's number) that
    /// stores and loads the logs, and the kept records per record type.
    /// </summary>
    public class BattleRecordComponent : SingleComponent<BattleRecordComponent>
    {
        public readonly Dictionary<int, IBattleRecordHandler> Handlers = new Dictionary<int, IBattleRecordHandler>();

        public readonly Dictionary<string, BattleRecords> Records = new Dictionary<string, BattleRecords>();
    }
}
