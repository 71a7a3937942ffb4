/*
 * Exposes the role's collection stele, exploration, secret map, glory journey and maze data on the
 * player. Each property reads Role on every call and needs it set.
 */
namespace ETModel
{
    public partial class Player
    {
        public CollectionStele CollectionStele => this.Role.CollectionStele;

        /// <summary>
        /// ExploreInfo reads the role's member named Explore.
        /// </summary>
        public ExploreInfo ExploreInfo => this.Role.Explore;

        public SecretMapInfo SecretMapInfo => this.Role.SecretMapInfo;

        public SecretMapNodeContainer SecretMapNodeContainer => this.Role.SecretMapNodeContainer;

        public SecretMapAssignContainer SecretMapAssignContainer => this.Role.SecretMapAssignContainer;

        public GloryJourneyNodeContainer GloryJourneyNodeContainer => this.Role.GloryJourneyNodeContainer;

        public MazeNodeContainer MazeNodeContainer => this.Role.MazeNodeContainer;
    }
}
