/*
 * Finds free loopback TCP or UDP ports by binding port 0, reading the port the system chose, and
 * releasing it.
 */
using System.Net;
using System.Net.Sockets;

namespace Client.Tests
{
    internal static class Ports
    {
        public static int FreeTcp()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static int FreeUdp()
        {
            using (var client = new UdpClient(0))
                return ((IPEndPoint)client.Client.LocalEndPoint).Port;
        }
    }
}
