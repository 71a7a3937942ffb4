namespace ETModel
{
    /// <summary>
    /// 记录: a role's counters (each under its RecordKey key) and status flags (one per record
    /// type). RecordInfo keeps them for good, DailyRecordInfo and WeeklyRecordInfo for a day and a
    /// week.
    /// </summary>
    public abstract class ARecordInfo : IRoleObject
    {
        /// <summary>
        /// The status flags by record type (the key is guessed).
        /// </summary>
        public static readonly BitFlagValue StatusFlags = new BitFlagValue(encode: "st", length: 1);

        protected ARecordInfo(DDomain domain, DData db) : base(domain, db, true, true)
        {
        }

        public bool Contains(string key)
        {
            return this.ContainsKey(key);
        }

        public bool CheckStatus(int type)
        {
            return StatusFlags.Check(this, type);
        }

        public void SetStatus(int type, bool flag)
        {
            StatusFlags.Set(this, type, flag);
        }
    }

    public class RecordInfo : ARecordInfo
    {
        public override string DataKey => RedisConst.KEY_USER_RECORD;

        public RecordInfo(DDomain domain, DData db) : base(domain, db)
        {
        }
    }

    public class DailyRecordInfo : ARecordInfo
    {
        public override string DataKey => RedisConst.KEY_USER_DAILY_RECORD;

        public DailyRecordInfo(DDomain domain, DData db) : base(domain, db)
        {
        }
    }

    public class WeeklyRecordInfo : ARecordInfo
    {
        public override string DataKey => RedisConst.KEY_USER_WEEKLY_RECORD;

        public WeeklyRecordInfo(DDomain domain, DData db) : base(domain, db)
        {
        }
    }
}
