// Stand-in: the state of the one station that DeviceStandIn plays (not a real device).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace DeviceStandIn
{
    /// <summary>
    /// A coupler (slot 0) and its modules, read from a station file; what the host writes is kept
    /// here and later reads return it.
    /// </summary>
    public class Station
    {
        public List<StationModule> Modules { get; set; } = new List<StationModule>();

        /// <summary>
        /// Set when configuration data is written, cleared by the next configuration finish.
        /// </summary>
        public bool ConfigChanged { get; set; }

        /// <summary>
        /// Modules written since the last function write start, by slot.
        /// </summary>
        public Dictionary<uint, StationModule> PendingLayout { get; set; }

        public uint PendingModuleCount { get; set; }

        /// <summary>
        /// The network side that the scan reports and ConfigNet writes; model, ID and versions are
        /// the coupler's. MAC as hex bytes, the addresses as dotted text.
        /// </summary>
        public string Alias { get; set; } = "";
        public string Mac { get; set; } = "";
        public string Ip { get; set; } = "0.0.0.0";
        public string Subnet { get; set; } = "0.0.0.0";
        public string Gateway { get; set; } = "0.0.0.0";
        public string Dns { get; set; } = "0.0.0.0";
        public string SpareDns { get; set; } = "0.0.0.0";
        public bool Dhcp { get; set; }

        public static Station Load(string path)
        {
            Station station = JsonSerializer.Deserialize<Station>(File.ReadAllText(path));
            foreach (StationEntry entry in station.Modules.SelectMany(m => m.Submodules))
            {
                entry.Fit();
            }
            return station;
        }

        public StationEntry FindEntry(uint slot, uint subSlot)
        {
            if (slot >= Modules.Count)
            {
                return null;
            }
            return Modules[(int)slot].Submodules.FirstOrDefault(e => e.SubSlot == subSlot);
        }

        /// <summary>
        /// Counts the restarts; a restart drops the TCP connections open before it.
        /// </summary>
        public int Restarts { get; private set; }

        /// <summary>
        /// A restart clears the outputs and the pending writes.
        /// </summary>
        public void Restart()
        {
            Restarts++;
            foreach (StationEntry entry in Modules.SelectMany(m => m.Submodules))
            {
                entry.Outputs = new byte[entry.Outputs.Length];
            }
            PendingLayout = null;
            ConfigChanged = false;
        }
    }

    public class StationModule
    {
        public uint ModuleID { get; set; }
        public string Name { get; set; } = "";
        public string DeviceType { get; set; } = "";
        public string HardwareNum { get; set; } = "";
        public string HardwareVer { get; set; } = "";
        public string SoftwareVer { get; set; } = "";
        public string SoftwareDate { get; set; } = "";

        /// <summary>
        /// Subslot 0 is the module's own entry.
        /// </summary>
        public List<StationEntry> Submodules { get; set; } = new List<StationEntry>();
    }

    public class StationEntry
    {
        public uint SubSlot { get; set; }
        public uint SubModuleID { get; set; }
        public string Name { get; set; } = "";
        public uint IB8 { get; set; }
        public uint IB16 { get; set; }
        public uint IB32 { get; set; }
        public uint IB64 { get; set; }
        public uint OB8 { get; set; }
        public uint OB16 { get; set; }
        public uint OB32 { get; set; }
        public uint OB64 { get; set; }
        public uint ConfigLength { get; set; }
        public uint State { get; set; }
        public byte[] Config { get; set; } = new byte[0];

        /// <summary>
        /// Input and output areas as they go on the wire: the 8 and 16 bit parts padded to 4 bytes.
        /// </summary>
        public byte[] Inputs { get; set; } = new byte[0];
        public byte[] Outputs { get; set; } = new byte[0];

        public static uint AreaLength(uint b8, uint b16, uint b32, uint b64)
        {
            return Pad4(b8) + Pad4(b16 * 2) + b32 * 4 + b64 * 8;
        }

        public static uint Pad4(uint n)
        {
            return (n + 3) / 4 * 4;
        }

        /// <summary>
        /// Sizes the configuration and the IO areas to the lengths, keeping what fits.
        /// </summary>
        public void Fit()
        {
            Config = Resize(Config, ConfigLength);
            Inputs = Resize(Inputs, AreaLength(IB8, IB16, IB32, IB64));
            Outputs = Resize(Outputs, AreaLength(OB8, OB16, OB32, OB64));
        }

        private static byte[] Resize(byte[] data, uint length)
        {
            byte[] result = data ?? new byte[0];
            System.Array.Resize(ref result, (int)length);
            return result;
        }
    }
}
