/*
 * Dist server configs, reached through a static Instance set on initialization; each config
 * answers itself as its own dist server.
 */
namespace ETModel
{
    /// <summary>
    /// The dist servers.
    /// </summary>
    public class DistServerConfigCategory : AServerConfigCategory<DistServerConfig>
    {
        public static DistServerConfigCategory Instance;

        public override AppType AppType => AppType.Dist;

        public override void Initialize()
        {
            // Instance is published only after base initialization finishes.
            base.Initialize();
            Instance = this;
        }
    }

    public class DistServerConfig : AServerConfig
    {
        public override DistServerConfig DistServer => this;
    }
}
