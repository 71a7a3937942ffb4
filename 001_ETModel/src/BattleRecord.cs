namespace ETModel
{
    /// <summary>
    /// One kept battle: the log's id, the player's guid, when and with what power it was fought.
    /// Client caches what the client was last sent.
    /// </summary>
    public class BattleRecord
    {
        public string ID;
        public string Guid;
        public long Time;
        public long Power;
        public DData Client;

        public static BattleRecord Create(string id, string guid, long time, long power)
        {
            return new BattleRecord { ID = id, Guid = guid, Time = time, Power = power };
        }

        public static BattleRecord Restore(DData data)
        {
            return Create(data.QueryString("id"), data.QueryString("guid"), data.QueryLong("time"), data.QueryLong("power"));
        }

        public DData Export()
        {
            DData data = new DData();
            data.Set("id", ID);
            data.Set("guid", Guid);
            data.Set("time", Time);
            data.Set("power", Power);
            return data;
        }
    }
}
