/*
 * Builds the role's collection stele, exploration, engram forge items, secret map, glory journey,
 * maze and gift pack objects from the role's data. Role.Import calls ImportPdata after the player,
 * core, wdata, cyclea and cycleb parts, and before pcore and worldplay.
 */
namespace ETModel
{
    /// <summary>
    /// The role's objects of the player data types (pdata part).
    /// </summary>
    public partial class Role
    {
        public CollectionStele CollectionStele { get; private set; }

        public ExploreInfo Explore { get; private set; }

        public EngramForgeItemContainer EngramForgeItems { get; private set; }

        public SecretMapInfo SecretMapInfo { get; private set; }

        public SecretMapNodeContainer SecretMapNodeContainer { get; private set; }

        public SecretMapAssignContainer SecretMapAssignContainer { get; private set; }

        public GloryJourneyNodeContainer GloryJourneyNodeContainer { get; private set; }

        public MazeNodeContainer MazeNodeContainer { get; private set; }

        public GiftPackContainer GiftPacks { get; private set; }

        /// <summary>
        /// This body-less declaration and the implementation just below form one partial method. C#
        /// allows both in the same file, and the call in Role.Import binds to the body.
        /// </summary>
        partial void ImportPdata(DData data);

        partial void ImportPdata(DData data)
        {
            // Each object is given the whole data bag and is registered through AddDObject for a
            // single object or AddDContainer for a container. The private-set property keeps the
            // object that call returns.
            this.CollectionStele = this.AddDObject(new CollectionStele(this, data));
            this.Explore = this.AddDObject(new ExploreInfo(this, data));
            this.EngramForgeItems = this.AddDContainer(new EngramForgeItemContainer(this, data));
            this.SecretMapInfo = this.AddDObject(new SecretMapInfo(this, data));
            this.SecretMapNodeContainer = this.AddDContainer(new SecretMapNodeContainer(this, data));
            this.SecretMapAssignContainer = this.AddDContainer(new SecretMapAssignContainer(this, data));
            this.GloryJourneyNodeContainer = this.AddDContainer(new GloryJourneyNodeContainer(this, data));
            this.MazeNodeContainer = this.AddDContainer(new MazeNodeContainer(this, data));
            this.GiftPacks = this.AddDContainer(new GiftPackContainer(this, data));
        }
    }
}
