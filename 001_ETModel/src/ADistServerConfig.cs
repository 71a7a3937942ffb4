using System.Linq;

namespace ETModel
{
    /// <summary>
    /// The servers of a role that each serve the game servers of the dists their entry lists
    /// ("Dists"; all of them when it lists none).
    /// </summary>
    public abstract class ADistServerConfigCategory<T> : AServerConfigCategory<T> where T : ADistServerConfig, new()
    {
        /// <summary>
        /// The server of the game server's dist; for any other server the first one.
        /// </summary>
        public T Find(AServerConfig config)
        {
            if (config is GameServerConfig game)
            {
                return this.m_Values.FirstOrDefault(server => server.Serves(game.DistId));
            }

            return this.Default;
        }
    }

    public abstract class ADistServerConfig : AServerConfig
    {
        private int[] dists;

        protected override void OnInitialized()
        {
            this.dists = this.Entry["Dists"]?.ToObject<int[]>();
        }

        public bool Serves(int distId)
        {
            return this.dists == null || this.dists.Contains(distId);
        }
    }
}
