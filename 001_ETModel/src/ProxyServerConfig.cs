/*
 * Declares the proxy-server config category, which publishes itself as Instance after base
 * initialization. It also declares the proxy config, which reports itself as ProxyServer and binds
 * DistServer by selecting with its own Id.
 */
namespace ETModel
{
    public class ProxyServerConfigCategory : AServerConfigCategory<ProxyServerConfig>
    {
        public static ProxyServerConfigCategory Instance;

        public override AppType AppType
        {
            get { return AppType.ProxyServer; }
        }

        public override void Initialize()
        {
            base.Initialize();
            Instance = this;
        }
    }

    public class ProxyServerConfig : AServerConfig
    {
        public override ProxyServerConfig ProxyServer
        {
            get { return this; }
        }

        public override void Bind()
        {
            base.Bind();

            DistServer = DistServerConfigCategory.Instance.Select(Id);
        }
    }
}
