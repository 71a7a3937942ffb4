using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// The login servers; each serves the game servers of the dists its entry lists (all of them
    /// when it lists none).
    /// </summary>
    public class LoginServerConfigCategory : ADistServerConfigCategory<LoginServerConfig>
    {
        public static LoginServerConfigCategory Instance;

        public override AppType AppType => AppType.Login;

        public override void Initialize()
        {
            base.Initialize();
            Instance = this;
        }
    }

    public partial class LoginServerConfig : ADistServerConfig
    {
        /// <summary>
        /// The game servers it serves, by dist id as text.
        /// </summary>
        public readonly Dictionary<string, GameServerConfig> Servers2 = new Dictionary<string, GameServerConfig>();

        public override LoginServerConfig LoginServer => this;

        public override void Bind()
        {
            base.Bind();
            foreach (GameServerConfig game in GameServerConfigCategory.Instance.Values)
            {
                if (this.Serves(game.DistId))
                {
                    this.Servers2.Add(game.DistIdStr, game);
                }
            }
        }

        /// <summary>
        /// The game server of the dist among those it serves, or null.
        /// </summary>
        public GameServerConfig GetDist(int distId)
        {
            this.Servers2.TryGetValue(distId.ToString(), out GameServerConfig config);
            return config;
        }

        /// <summary>
        /// The game servers of the dists (ids as text) among those it serves.
        /// </summary>
        public IEnumerable<GameServerConfig> EnumerateDists(IEnumerable<string> dists)
        {
            foreach (string dist in dists)
            {
                if (this.Servers2.TryGetValue(dist, out GameServerConfig config))
                {
                    yield return config;
                }
            }
        }
    }
}
