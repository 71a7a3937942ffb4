using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// The players' and the server's log records (battle logs, draws, charges...): one handler per
    /// record type, by its Type, rebuilt on each hotfix load.
    /// </summary>
    public class LogRecordComponent : SingleComponent<LogRecordComponent>
    {
        public readonly Dictionary<string, ILogRecordHandler> Handlers = new Dictionary<string, ILogRecordHandler>();
    }
}
