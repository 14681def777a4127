// Stand-in: answers the station protocol (TCP 1024 or a serial port) from the Station's state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BoxPconn;
using BoxPconn.Tools;

namespace DeviceStandIn
{
    public class PconnHandler
    {
        private readonly Station station;

        public PconnHandler(Station station)
        {
            this.station = station;
        }

        /// <summary>
        /// Reads one request frame from the stream and writes its reply; false at end of stream,
        /// or when the connection is no longer alive (then a request read gets no reply).
        /// </summary>
        public bool Serve(Stream stream, Func<bool> alive = null)
        {
            byte[] head = ReadExact(stream, 4);
            if (head == null)
            {
                return false;
            }
            byte[] rest = ReadExact(stream, (int)BitConverter.ToUInt32(head, 0));
            if (rest == null)
            {
                return false;
            }
            if (alive != null && !alive())
            {
                return false;
            }
            byte[] reply = HandleFrame(head.Concat(rest).ToArray());
            stream.Write(reply, 0, reply.Length);
            stream.Flush();
            return alive == null || alive();
        }

        private static byte[] ReadExact(Stream stream, int length)
        {
            byte[] buffer = new byte[length];
            int read = 0;
            while (read < length)
            {
                int n = stream.Read(buffer, read, length - read);
                if (n <= 0)
                {
                    return null;
                }
                read += n;
            }
            return buffer;
        }

        /// <summary>
        /// Request: [u32 L][cmd 0 0 0][u32 len][payload][CRC hi lo]; reply:
        /// [u32 L][u32 transport error][u32 error][cmd 0 0 0][u32 len][payload][CRC hi lo].
        /// </summary>
        public byte[] HandleFrame(byte[] frame)
        {
            byte[] body = frame.Take(frame.Length - 2).ToArray();
            byte[] crc = body.CRC16();
            if (frame.Length < 14 || crc[0] != frame[frame.Length - 2] || crc[1] != frame[frame.Length - 1])
            {
                return Frame((uint)PconnExceptionCode.ErrTransportCrc, new byte[0]);
            }
            byte cmd = body[4];
            byte[] payload = body.Skip(12).ToArray();
            if (BitConverter.ToUInt32(body, 8) != payload.Length)
            {
                return Frame(0, App((uint)PconnExceptionCode.ErrAppPkgLen, cmd, new byte[0]));
            }
            uint error = 0;
            byte[] answer;
            lock (station)
            {
                answer = Answer(cmd, payload, ref error);
            }
            return Frame(0, App(error, cmd, error == 0 ? answer : new byte[0]));
        }

        private static byte[] App(uint error, byte cmd, byte[] payload)
        {
            return BitConverter.GetBytes(error).Concat(new byte[] { cmd, 0, 0, 0 })
                .Concat(BitConverter.GetBytes((uint)payload.Length)).Concat(payload).ToArray();
        }

        private static byte[] Frame(uint transportError, byte[] app)
        {
            byte[] head = BitConverter.GetBytes((uint)(4 + app.Length + 2))
                .Concat(BitConverter.GetBytes(transportError)).Concat(app).ToArray();
            return head.Concat(head.CRC16()).ToArray();
        }

        private static uint U(byte[] p, int index)
        {
            return BitConverter.ToUInt32(p, index * 4);
        }

        internal static byte[] Words(params uint[] values)
        {
            return values.SelectMany(BitConverter.GetBytes).ToArray();
        }

        internal static byte[] Text(string text, int length)
        {
            return Encoding.UTF8.GetBytes(text ?? "").MyByteToSpecialLen(length);
        }

        private byte[] Answer(byte cmd, byte[] p, ref uint error)
        {
            int words = p.Length / 4;
            switch (cmd)
            {
                case 0x02 when words >= 2:
                    return BasicInfo(U(p, 0), U(p, 1), ref error);
                case (byte)ApplicationCmd.AppCmdFunctionRead when words >= 2:
                    return FunctionRead(U(p, 0), U(p, 1), ref error);
                case (byte)ApplicationCmd.AppCmdFunctionWriteStart when words >= 1:
                    station.PendingLayout = new Dictionary<uint, StationModule>();
                    station.PendingModuleCount = U(p, 0);
                    return Words((uint)station.Modules.Count);
                case (byte)ApplicationCmd.AppCmdFunctionWrite when p.Length == 124:
                    return FunctionWrite(p);
                case (byte)ApplicationCmd.AppCmdFunctionWriteFinish when words >= 1:
                    return FunctionWriteFinish(U(p, 0));
                case (byte)ApplicationCmd.AppCmdConfigsRead when words >= 4:
                    return ConfigsRead(U(p, 0), U(p, 1), U(p, 2), U(p, 3), ref error);
                case (byte)ApplicationCmd.AppCmdConfigsWrite when words >= 5:
                    return ConfigsWrite(p);
                case (byte)ApplicationCmd.AppCmdConfigsWriteFinish:
                    bool changed = station.ConfigChanged;
                    station.ConfigChanged = false;
                    return Words(0, changed ? 1u : 0u);
                case 0x08 when words >= 12:
                    return ProcessRead(p, ref error);
                case 0x09 when words >= 8:
                    return ProcessWrite(p);
                case (byte)ApplicationCmd.AppCmdDeviceRestart:
                    station.Restart();
                    return Words(0);
                default:
                    error = (uint)PconnExceptionCode.ErrAppPkgLen;
                    return new byte[0];
            }
        }

        /// <summary>
        /// The entry at slot/subslot whose IDs match, or null with the error to send.
        /// </summary>
        private StationEntry Find(uint slot, uint subSlot, uint moduleID, uint subModuleID, ref uint error)
        {
            StationEntry entry = station.FindEntry(slot, subSlot);
            if (entry == null)
            {
                error = (uint)PconnExceptionCode.ErrAppSlotMaxErr;
            }
            else if (station.Modules[(int)slot].ModuleID != moduleID || entry.SubModuleID != subModuleID)
            {
                error = (uint)PconnExceptionCode.ErrAppModuleId;
                entry = null;
            }
            return entry;
        }

        private byte[] BasicInfo(uint slot, uint moduleID, ref uint error)
        {
            if (slot >= station.Modules.Count)
            {
                error = (uint)PconnExceptionCode.ErrAppSlotMaxErr;
                return null;
            }
            StationModule module = station.Modules[(int)slot];
            if (module.ModuleID != moduleID)
            {
                error = (uint)PconnExceptionCode.ErrAppModuleId;
                return null;
            }
            return Words(slot, moduleID).Concat(Text(module.DeviceType, 32)).Concat(Text(module.HardwareNum, 32))
                .Concat(Text(module.HardwareVer, 16)).Concat(Text(module.SoftwareVer, 16))
                .Concat(Text(module.SoftwareDate, 16)).ToArray();
        }

        private byte[] FunctionRead(uint slot, uint subSlot, ref uint error)
        {
            StationEntry entry = station.FindEntry(slot, subSlot);
            if (entry == null)
            {
                error = (uint)PconnExceptionCode.ErrAppSlotMaxErr;
                return null;
            }
            StationModule module = station.Modules[(int)slot];
            return Words((uint)station.Modules.Count, slot, module.ModuleID).Concat(Text(module.Name, 32))
                .Concat(Words((uint)module.Submodules.Count, subSlot, entry.SubModuleID)).Concat(Text(entry.Name, 32))
                .Concat(Words(entry.IB8, entry.IB16, entry.IB32, entry.IB64, entry.OB8, entry.OB16, entry.OB32, entry.OB64,
                    entry.ConfigLength, entry.State)).ToArray();
        }

        /// <summary>
        /// Keeps one entry of the new layout; a slot that does not exist or holds another module
        /// is refused in the module result. The module's entries that are not written stay, those
        /// below the submodule count given.
        /// </summary>
        private byte[] FunctionWrite(byte[] p)
        {
            uint slot = U(p, 1), moduleID = U(p, 2), subSlot = U(p, 12), subModuleID = U(p, 13);
            uint result = 0;
            if (slot >= station.Modules.Count)
            {
                result = (uint)PconnExceptionCode.ErrAppSlotMaxErr;
            }
            else if (station.Modules[(int)slot].ModuleID != moduleID)
            {
                result = (uint)PconnExceptionCode.ErrAppModuleId;
            }
            else if (station.PendingLayout != null)
            {
                StationModule module;
                if (!station.PendingLayout.TryGetValue(slot, out module))
                {
                    station.PendingLayout[slot] = module = new StationModule
                    {
                        Submodules = station.Modules[(int)slot].Submodules.Where(e => e.SubSlot < U(p, 11)).ToList(),
                    };
                }
                module.Name = Encoding.UTF8.GetString(p, 12, 32).TrimEnd('\0');
                module.Submodules.RemoveAll(e => e.SubSlot == subSlot);
                module.Submodules.Add(new StationEntry
                {
                    SubSlot = subSlot,
                    SubModuleID = subModuleID,
                    Name = Encoding.UTF8.GetString(p, 56, 32).TrimEnd('\0'),
                    IB8 = U(p, 22), IB16 = U(p, 23), IB32 = U(p, 24), IB64 = U(p, 25),
                    OB8 = U(p, 26), OB16 = U(p, 27), OB32 = U(p, 28), OB64 = U(p, 29),
                    ConfigLength = U(p, 30),
                    Config = station.FindEntry(slot, subSlot)?.Config,
                });
            }
            return Words(slot, moduleID, result, 0, subSlot, subModuleID, 0);
        }

        /// <summary>
        /// Puts the written layout in force when the count matches the one given at the start.
        /// </summary>
        private byte[] FunctionWriteFinish(uint moduleCount)
        {
            uint result = 0;
            if (station.PendingLayout == null || moduleCount != station.PendingModuleCount)
            {
                result = (uint)PconnExceptionCode.ErrConfigFail;
            }
            else
            {
                foreach (KeyValuePair<uint, StationModule> written in station.PendingLayout)
                {
                    StationModule module = station.Modules[(int)written.Key];
                    written.Value.Submodules.ForEach(e => e.Fit());
                    module.Name = written.Value.Name;
                    module.Submodules = written.Value.Submodules.OrderBy(e => e.SubSlot).ToList();
                }
            }
            station.PendingLayout = null;
            return Words(moduleCount, result, 0, 0);
        }

        private byte[] ConfigsRead(uint slot, uint subSlot, uint moduleID, uint subModuleID, ref uint error)
        {
            StationEntry entry = Find(slot, subSlot, moduleID, subModuleID, ref error);
            if (entry == null)
            {
                return null;
            }
            return Words(slot, subSlot, moduleID, subModuleID, (uint)entry.Config.Length)
                .Concat(entry.Config.MyByteFullToMultipleMin(4)).ToArray();
        }

        private byte[] ConfigsWrite(byte[] p)
        {
            uint error = 0;
            StationEntry entry = Find(U(p, 0), U(p, 1), U(p, 2), U(p, 3), ref error);
            uint length = U(p, 4);
            if (entry != null && (length != entry.ConfigLength || p.Length != 20 + StationEntry.Pad4(length)))
            {
                error = (uint)PconnExceptionCode.ErrAppPrmLen;
            }
            else if (entry != null)
            {
                entry.Config = p.Skip(20).Take((int)length).ToArray();
                station.ConfigChanged = true;
            }
            return p.Take(16).Concat(Words(error)).ToArray();
        }

        private byte[] ProcessRead(byte[] p, ref uint error)
        {
            StationEntry entry = Find(U(p, 0), U(p, 1), U(p, 2), U(p, 3), ref error);
            if (entry == null)
            {
                return null;
            }
            uint[] counts = Enumerable.Range(4, 8).Select(i => U(p, i)).ToArray();
            if (!counts.SequenceEqual(new[] { entry.IB8, entry.IB16, entry.IB32, entry.IB64, entry.OB8, entry.OB16, entry.OB32, entry.OB64 }))
            {
                error = (uint)PconnExceptionCode.ErrAppProcessLen;
                return null;
            }
            return p.Take(16).Concat(Words(entry.State)).Concat(p.Skip(16).Take(32))
                .Concat(entry.Inputs).Concat(entry.Outputs).ToArray();
        }

        private byte[] ProcessWrite(byte[] p)
        {
            uint error = 0;
            StationEntry entry = Find(U(p, 0), U(p, 1), U(p, 2), U(p, 3), ref error);
            byte[] outputs = p.Skip(32).ToArray();
            if (entry != null && (outputs.Length != entry.Outputs.Length ||
                !Enumerable.Range(4, 4).Select(i => U(p, i)).SequenceEqual(new[] { entry.OB8, entry.OB16, entry.OB32, entry.OB64 })))
            {
                error = (uint)PconnExceptionCode.ErrAppProcessLen;
            }
            else if (entry != null)
            {
                entry.Outputs = outputs;
            }
            return p.Take(16).Concat(Words(error)).ToArray();
        }
    }
}
