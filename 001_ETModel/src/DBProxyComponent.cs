using System.Collections.Generic;
using System.Net;

namespace ETModel
{
    /// <summary>
    /// Sends the Mongo calls of the other servers to the DB server at Address. Each call waits in
    /// Tasks under its Cookie until the DB server answers.
    /// </summary>
    public class DBProxyComponent : SingleComponent<DBProxyComponent>
    {
        public IPEndPoint Address;
        public long Cookie;
        public readonly Dictionary<long, ETTask> Tasks = new Dictionary<long, ETTask>();
    }
}
