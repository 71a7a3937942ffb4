using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace ETModel
{
    /// <summary>
    /// The black and white lists of IPs and accounts and the chat bans (kept in the Admin db),
    /// the white IPs of the config (Cluster/WhiteIPs) and this host's own addresses.
    /// </summary>
    public class WhiteListComponent : SingleComponent<WhiteListComponent>
    {
        public readonly Dictionary<IPAddress, BlackIp> BlackIps = new Dictionary<IPAddress, BlackIp>();

        public readonly Dictionary<IPAddress, WhiteIp> WhiteIps = new Dictionary<IPAddress, WhiteIp>();

        public readonly Dictionary<string, BlackUser> BlackUsers = new Dictionary<string, BlackUser>();

        public readonly Dictionary<string, WhiteUser> WhiteUsers = new Dictionary<string, WhiteUser>();

        public readonly Dictionary<string, BlackChat> BlackChats = new Dictionary<string, BlackChat>();

        /// <summary>
        /// The white IPs of the config file.
        /// </summary>
        public readonly HashSet<IPAddress> LocalWhiteIps = new HashSet<IPAddress>();

        /// <summary>
        /// The addresses of this host, loopback included.
        /// </summary>
        public readonly HashSet<IPAddress> LocalIps = new HashSet<IPAddress>();

        public void LoadLocalIPs()
        {
            this.LocalIps.Clear();
            this.LocalIps.Add(IPAddress.Loopback);
            this.LocalIps.Add(IPAddress.IPv6Loopback);
            try
            {
                foreach (IPAddress address in Dns.GetHostAddresses(Dns.GetHostName()))
                {
                    this.LocalIps.Add(address);
                }
            }
            catch (SocketException e)
            {
                Log.Error(e);
            }
        }
    }
}
