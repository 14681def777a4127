// Stand-in: plays one station until it is stopped (not a real device).
using System;
using System.Threading;

namespace DeviceStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: DeviceStandIn <station file> <address> [<serial port path>]");
                return 2;
            }
            using (StandIn standIn = new StandIn(args[0], args[1], args.Length > 2 ? args[2] : null))
            {
                Console.WriteLine("Station with {0} modules on {1}:{2}{3}", standIn.Station.Modules.Count, args[1],
                    StandIn.PconnPort, args.Length > 2 ? " and " + args[2] : "");
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
