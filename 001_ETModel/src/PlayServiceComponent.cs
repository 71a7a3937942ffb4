using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// The game server's play services: proxy types by service, proxies by config id (Proxys) and
    /// by service (Handlers), service states by id, and the area training timer.
    /// </summary>
    public class PlayServiceComponent : SingleComponent<PlayServiceComponent>
    {
        public Dictionary<int, Type> ProxyTypes = new Dictionary<int, Type>();
        public Dictionary<int, IPlayService> Services = new Dictionary<int, IPlayService>();
        public Dictionary<int, IPlayServiceProxy> Proxys = new Dictionary<int, IPlayServiceProxy>();
        public Dictionary<int, IPlayServiceProxy> Handlers = new Dictionary<int, IPlayServiceProxy>();
        public ChainTimer AreaTrainTimer;
    }
}
