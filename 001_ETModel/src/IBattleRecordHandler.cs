namespace ETModel
{
    /// <summary>
    /// Stores the battle logs of one battle type: loads and saves them with the others (each adds
    /// its work to one MultiTask), files a new log under a group and gives its id back, and reads
    /// logs again. Type is the number of its battle type, which the handler is found by.
    /// </summary>
    public interface IBattleRecordHandler
    {
        int Type { get; }

        void Init(MultiTask task);

        void Save(MultiTask task);

        void Clear(MultiTask task);

        string Insert(string guid, int group, DData data, long power);

        DData LoadRecords(int group);

        ETTask<byte[]> QueryAsync(long owner, string id, bool byPower);
    }
}
