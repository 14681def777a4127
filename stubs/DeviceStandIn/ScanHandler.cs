// Stand-in: answers the network scan and its per-device commands (UDP 8967 and 64321), and RenveLix's
// module search (UDP 1024), from the Station's state (not a real device).
using System;
using System.Linq;
using System.Net;
using BoxPconn.Tools;

namespace DeviceStandIn
{
    public class ScanHandler
    {
        /// <summary>
        /// The scan ports of JaltaRix's dialog, and 1024 where RenveLix's search dialog sends its module
        /// search.
        /// </summary>
        public static readonly int[] Ports = { 8967, 64321, 1024 };

        /// <summary>
        /// RenveLix's module search (ScanModuleViewModel): 05 00 07 00 00 and its CRC; answered with
        /// the scan reply.
        /// </summary>
        public static readonly byte[] ModuleSearch = new byte[] { 5, 0, 7, 0, 0 }.Concat(new byte[] { 5, 0, 7, 0, 0 }.CRC16()).ToArray();

        public const uint Scan = 0x671A, ConfigNet = 0x671B, Light = 0x671C, Reset = 0x671D;

        /// <summary>
        /// The protocol version the stand-in speaks, as it goes on the wire.
        /// </summary>
        private static readonly byte[] Version = { 0, 0, 0, 1 };

        private readonly Station station;

        public ScanHandler(Station station)
        {
            this.station = station;
        }

        /// <summary>
        /// Request: [u32 L][u32 cmd][u32 len][version][payload][CRC hi lo]; reply:
        /// [u32 L][u32 transport error][u32 error][u32 cmd][u32 len][version][payload][CRC hi lo].
        /// Null when the datagram gets no answer: a broken frame, an unknown command, or a
        /// per-device command (payload starting with a MAC) for another station.
        /// </summary>
        public byte[] HandleFrame(byte[] frame)
        {
            if (frame.SequenceEqual(ModuleSearch))
            {
                lock (station)
                {
                    return Reply(Scan, Info(station.Mac.HexStringToByteArray()));
                }
            }
            if (frame.Length < 18 || BitConverter.ToUInt32(frame, 0) != frame.Length - 4 ||
                BitConverter.ToUInt32(frame, 8) != frame.Length - 14 ||
                !frame.Skip(frame.Length - 2).SequenceEqual(frame.Take(frame.Length - 2).ToArray().CRC16()))
            {
                return null;
            }
            uint cmd = BitConverter.ToUInt32(frame, 4);
            byte[] p = frame.Skip(16).Take(frame.Length - 18).ToArray();
            lock (station)
            {
                byte[] mac = station.Mac.HexStringToByteArray();
                if (cmd == Scan)
                {
                    return Reply(cmd, Info(mac));
                }
                if (p.Length < 6 || !p.Take(6).SequenceEqual(mac))
                {
                    return null;
                }
                switch (cmd)
                {
                    case Light:
                        return Reply(cmd, mac);
                    case Reset:
                        station.Restart();
                        return Reply(cmd, mac);
                    case ConfigNet when p.Length == 30:
                        station.Ip = Address(p, 6);
                        station.Subnet = Address(p, 10);
                        station.Gateway = Address(p, 14);
                        station.Dns = Address(p, 18);
                        station.SpareDns = Address(p, 22);
                        station.Dhcp = p[26] == 1;
                        return Reply(cmd, mac.Concat(PconnHandler.Words(0)).ToArray());
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// The scan reply's 146 bytes after the version: model, ID, alias and versions of the
        /// coupler, then MAC, IP, subnet, gateway, DNS, spare DNS and DHCP.
        /// </summary>
        private byte[] Info(byte[] mac)
        {
            StationModule coupler = station.Modules[0];
            return PconnHandler.Text(coupler.DeviceType, 32).Concat(PconnHandler.Words(coupler.ModuleID))
                .Concat(PconnHandler.Text(station.Alias, 32)).Concat(PconnHandler.Text(coupler.HardwareVer, 16))
                .Concat(PconnHandler.Text(coupler.SoftwareVer, 16)).Concat(PconnHandler.Text(coupler.SoftwareDate, 16))
                .Concat(mac)
                .Concat(new[] { station.Ip, station.Subnet, station.Gateway, station.Dns, station.SpareDns }
                    .SelectMany(a => IPAddress.Parse(a).GetAddressBytes()))
                .Concat(PconnHandler.Words(station.Dhcp ? 1u : 0u)).ToArray();
        }

        private static string Address(byte[] p, int index)
        {
            return new IPAddress(p.Skip(index).Take(4).ToArray()).ToString();
        }

        private static byte[] Reply(uint cmd, byte[] payload)
        {
            byte[] body = Version.Concat(payload).ToArray();
            byte[] head = PconnHandler.Words((uint)(18 + body.Length), 0, 0, cmd, (uint)body.Length).Concat(body).ToArray();
            return head.Concat(head.CRC16()).ToArray();
        }
    }
}
