using System.Net;
using System.Net.Sockets;

namespace Tests
{
    static class Platform
    {
        /// <summary>The platform stand-in on a free port of this machine, with these accounts beside its users.txt.</summary>
        public static PlatformServer.Platform Start(out string url, params string[] accounts)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var platform = new PlatformServer.Platform(port, accounts);
            platform.Start();
            url = "http://127.0.0.1:" + port;
            return platform;
        }
    }
}
