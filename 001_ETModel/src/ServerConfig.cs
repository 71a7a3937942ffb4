namespace ETModel
{
    /// <summary>
    /// Every server as a plain config, whatever its roles.
    /// </summary>
    public class ServerConfigCategory : AServerConfigCategory<ServerConfig>
    {
        public override AppType AppType => AppType.AllServer;
    }

    public class ServerConfig : AServerConfig
    {
    }
}
