namespace ETModel
{
    /// <summary>
    /// A server's world data: its profiles (Game: opening time, trial tower, area training...; Charge: server-wide activity charges).
    /// </summary>
    public class World : DDomain
    {
        public GameWorldProfile Game { get; private set; }
        public GameChargeProfile Charge { get; private set; }
        /// <summary>
        /// The zone's own profile as its cross server syncs it to its dists (ZoneWorldSystem.SyncToReomte).
        /// </summary>
        public ZoneWorldProfile Zone { get; private set; }

        public World() : base(nameof(World))
        {
            this.Load(null);
        }

        protected override void Import(DData data)
        {
            this.Game = this.AddDObject(new GameWorldProfile(this, data));
            this.Charge = this.AddDObject(new GameChargeProfile(this, data));
            this.Zone = this.AddDObject(new ZoneWorldProfile(this, data));
        }
    }
}
