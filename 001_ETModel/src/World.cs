namespace ETModel
{
    /// <summary>
    /// A server's world data: its profiles (Game: opening time, trial tower, area training...; Charge: server-wide activity charges; Misc: registers, first-charge version).
    /// </summary>
    public class World : DDomain
    {
        public GameWorldProfile Game { get; private set; }
        public GameChargeProfile Charge { get; private set; }
        public GameMiscProfile Misc { get; private set; }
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
            this.Misc = this.AddDObject(new GameMiscProfile(this, data));
            this.Zone = this.AddDObject(new ZoneWorldProfile(this, data));
        }
    }
}
