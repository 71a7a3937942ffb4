// The HTTP listener the stand-in servers share (BillingServer, DataPlatform compile this file each): not a stand-in itself.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

internal static class StandInListener
{
    /// <summary>Listens on 127.0.0.1 (port 0 picks a free one) and hands each request to serve; answers its address.</summary>
    public static string Start(int port, Action<HttpListenerContext> serve)
    {
        if (port == 0)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint) probe.LocalEndpoint).Port;
            probe.Stop();
        }
        string address = $"http://127.0.0.1:{port}";
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(address + "/");
        listener.Start();
        _ = Task.Run(async () =>
        {
            while (true)
            {
                serve(await listener.GetContextAsync());
            }
        });
        return address;
    }
}
