// Stand-in for Plugin.Connectivity: a real check of this machine's network and of a host's reachability.
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    public interface IConnectivity
    {
        bool IsConnected { get; }
        Task<bool> IsRemoteReachable(string host, int port = 80, int msTimeout = 5000);
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static IConnectivity Current { get; } = new NetworkConnectivity();

        sealed class NetworkConnectivity : IConnectivity
        {
            /// <summary>An interface is up (loopback counts: the API replacement runs on this machine).</summary>
            public bool IsConnected => NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up
                || n.NetworkInterfaceType == NetworkInterfaceType.Loopback);

            /// <summary>A TCP connection to host:port opens within the timeout.</summary>
            public async Task<bool> IsRemoteReachable(string host, int port = 80, int msTimeout = 5000)
            {
                try
                {
                    using (var client = new TcpClient())
                    {
                        var connect = client.ConnectAsync(host, port);
                        return await Task.WhenAny(connect, Task.Delay(msTimeout)) == connect && client.Connected;
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
    }
}
