using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 军团: the saved whole of a legion under its guid, built from the legion's data (each
    /// object under its DataKey).
    /// </summary>
    public class Legion : DDomain
    {
        private readonly Dictionary<string, long> logRecordVersions = new Dictionary<string, long>();

        public string Guid => base.Name;

        public new string Name => this.Profile.Name;

        /// <summary>
        /// Whether this is the legion itself, kept by its home server (not a copy of it).
        /// </summary>
        public virtual bool IsMaster => true;

        public LegionProfile Profile { get; private set; }

        public LegionMembers Members { get; private set; }

        public LegionPoints Points { get; private set; }

        public LegionRedPackets RedPackets { get; private set; }

        public LegionBoss Boss { get; private set; }

        public LegionCupInfo CupInfo { get; private set; }

        public LegionDailyData Daily { get; private set; }

        public LegionBargainInfo BargainInfo { get; private set; }

        public Legion(string guid, DData data, bool isDirty) : base(guid)
        {
            this.Load(data);
        }

        protected override void Import(DData data)
        {
            this.Profile = this.AddDObject(new LegionProfile(this, data));
            this.Members = this.AddDContainer(new LegionMembers(this, data, false));
            this.Points = this.AddDContainer(new LegionPoints(this, data, false));
            this.RedPackets = this.AddDContainer(new LegionRedPackets(this, data, false));
            this.Boss = this.AddDObject(new LegionBoss(this, data));
            this.CupInfo = this.AddDObject(new LegionCupInfo(this, data));
            this.Daily = this.AddDObject(new LegionDailyData(this, data));
            this.BargainInfo = this.AddDObject(new LegionBargainInfo(this, data));
        }

        /// <summary>
        /// The version of the legion's log of the type that this server last saw (0 for none).
        /// </summary>
        public long GetLogRecordVersion(string type)
        {
            return this.logRecordVersions.TryGetValue(type, out long version) ? version : 0;
        }

        public void SetLogRecordVersion(string type, long version)
        {
            this.logRecordVersions[type] = version;
        }
    }
}
