/*
 * Exposes an AreaDefaultService as the provider of an area play-service proxy, resolving that
 * service once when the proxy initializes.
 */
using ETModel;
using MongoDB.Bson.Serialization.Attributes;

namespace ETHotfix
{
    [PlayServiceProxy(AppType.Area, 1)]
    /// <summary>
    /// 业务级别的Proxy父类
    /// Proxy类在reload中不会释放，要注意数据的刷新
    /// </summary>
    public class AreaDefaultServiceProxy : AreaPlayServiceProxy
    {
        protected AreaDefaultService self;
        public override IPlayService Provider => self;

        protected override void OnInitialized()
        {
            // Looked up by this proxy's Id on the area play-service component singleton; Provider
            // returns null until this runs.
            self = PlayServiceSystem.GetOrNewService<AreaDefaultService>(SingleComponent<AreaPlayServiceComponent>.Instance, Id);
        }

    }
}
