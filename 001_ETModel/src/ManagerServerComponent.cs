using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// The manager's view of the servers it manages (ServerCfg by AppId text), kept up by pinging
    /// them on its Scanner and by the dist entries of the Dist redis.
    /// </summary>
    public class ManagerServerComponent : SingleComponent<ManagerServerComponent>
    {
        public readonly Dictionary<string, ServerCfg> Servers = new Dictionary<string, ServerCfg>();

        public Scanner Scanner;

        protected override void OnDisposed()
        {
            this.Scanner?.Dispose();
            this.Scanner = null;
            this.Servers.Clear();
            base.OnDisposed();
        }
    }
}
