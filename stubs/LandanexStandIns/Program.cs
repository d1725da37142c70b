// Starts the Landanex stand-ins on 127.0.0.1 until Enter is pressed (or the process is stopped):
//   device [DONGLE_PORT]               a TV on port 9898 and a dongle on DONGLE_PORT (default 8090)
//   service PORT DEVICES_JSON          the device-list service, serving the devices in DEVICES_JSON
using System;
using System.Threading;

namespace Landanex.StandIns
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length >= 1 && args[0] == "device")
            {
                var donglePort = args.Length > 1 ? int.Parse(args[1]) : 8090;
                using (new DeviceStandIn(DeviceStandIn.TvPort))
                using (new DeviceStandIn(donglePort))
                {
                    Console.WriteLine($"TV on 127.0.0.1:{DeviceStandIn.TvPort}, dongle on 127.0.0.1:{donglePort}");
                    Wait();
                }
                return 0;
            }
            if (args.Length >= 3 && args[0] == "service")
            {
                using (new DeviceListService(int.Parse(args[1]), args[2]))
                {
                    Console.WriteLine($"device-list service on 127.0.0.1:{args[1]}, devices from {args[2]}");
                    Wait();
                }
                return 0;
            }
            Console.Error.WriteLine("usage: device [DONGLE_PORT] | service PORT DEVICES_JSON");
            return 2;
        }

        private static void Wait()
        {
            if (Console.IsInputRedirected)
            {
                Thread.Sleep(Timeout.Infinite);
            }
            Console.ReadLine();
        }
    }
}
