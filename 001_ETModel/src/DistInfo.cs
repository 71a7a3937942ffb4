namespace ETModel
{
    /// <summary>
    /// 区服信息: what the login server keeps of one dist, stored in the Dist redis (App.LOGIN_DIST)
    /// under its id as "s" state, "r" registers, "l" limit, "d" disabled and "p" its place in the
    /// dist list (the "p" key is guessed).
    /// </summary>
    public class DistInfo
    {
        public int DistId { get; private set; }

        /// <summary>
        /// The dist id as text: its field in the Dist redis and its key in an account's roles.
        /// </summary>
        public string Index { get; private set; }

        /// <summary>
        /// Taken from the dist's game server config.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The open time its game server reports, in seconds.
        /// </summary>
        public int OpenTime { get; set; }

        private int state;
        private int registers;
        private int reserved;
        private int limit = int.MaxValue;
        private bool disable;
        private int priority;
        private bool syncable;

        public int State
        {
            get => this.state;
            set { this.state = value; this.SetDirty(); }
        }

        /// <summary>
        /// The most accounts the dist takes; no limit until one is stored.
        /// </summary>
        public int Limit => this.limit;

        public bool Disable => this.disable;

        /// <summary>
        /// The dist's place in the sorted dist list (the admins' SetDistPriority).
        /// </summary>
        public int Priority => this.priority;

        public bool IsDirty { get; private set; }

        /// <summary>
        /// How many changes were made since the last Export.
        /// </summary>
        public int DirtyTimes { get; private set; }

        /// <summary>
        /// The group of a dist and its number within the group, from its game server config; (0, 0)
        /// for a dist without one.
        /// </summary>
        public static (int, int) ParseGroup(int distId)
        {
            GameServerConfig config = GameServerConfigCategory.Instance?.GetDist(distId);
            return config == null ? (0, 0) : (config.Group, config.GroupNo);
        }

        public static DistInfo Create(string distId)
        {
            return new DistInfo { DistId = int.Parse(distId), Index = distId };
        }

        public static DistInfo Restore(string distId, DData data)
        {
            DistInfo dist = Create(distId);
            dist.Refresh(data);
            return dist;
        }

        /// <summary>
        /// Takes what the Dist redis holds of the dist; the name stays.
        /// </summary>
        public void Refresh(DData data)
        {
            this.state = data.QueryInt("s", this.state);
            this.registers = data.QueryInt("r", this.registers);
            this.limit = data.QueryInt("l", this.limit);
            this.disable = data.QueryBoolean("d");
            this.priority = data.QueryInt("p", this.priority);
        }

        /// <summary>
        /// The registered accounts, with the registrations under way.
        /// </summary>
        public int GetRegister()
        {
            return this.registers + this.reserved;
        }

        public void SetRegister(int count)
        {
            this.registers = count;
            this.SetDirty();
        }

        public void AddRegister(int count)
        {
            this.reserved += count;
        }

        public void SubRegister(int count)
        {
            this.reserved -= count;
        }

        public void SetDisable(bool disable)
        {
            this.disable = disable;
            this.SetDirty();
        }

        public void SetLimit(int limit)
        {
            this.limit = limit;
            this.SetDirty();
        }

        public void SetPriority(int priority)
        {
            this.priority = priority;
            this.SetDirty();
        }

        public bool IsSyncable()
        {
            return this.syncable;
        }

        /// <summary>
        /// Called once the dist is restored, so that no half-read dist is saved over the redis.
        /// </summary>
        public void SetSyncable()
        {
            this.syncable = true;
        }

        /// <summary>
        /// The dist's entry for the Dist redis; the dist is clean after it.
        /// </summary>
        public DData Export()
        {
            this.IsDirty = false;
            this.DirtyTimes = 0;
            return new DData("s", this.state, "r", this.registers, "l", this.limit, "d", this.disable, "p", this.priority);
        }

        private void SetDirty()
        {
            this.IsDirty = true;
            ++this.DirtyTimes;
        }
    }
}
