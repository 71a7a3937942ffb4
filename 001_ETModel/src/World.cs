namespace ETModel
{
    /// <summary>
    /// A server's world data: its profiles (Game: opening time, trial tower, area training...).
    /// </summary>
    public class World : DDomain
    {
        public GameWorldProfile Game { get; private set; }

        public World() : base(nameof(World))
        {
            this.Load(null);
        }

        protected override void Import(DData data)
        {
            this.Game = this.AddDObject(new GameWorldProfile(this, data));
        }
    }
}
