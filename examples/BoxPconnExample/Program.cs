using System;
using System.Text;
using BoxPconn;
using BoxPconn.Model;
using BoxPconn.Tools;

namespace BoxPconnExample
{
    /// <summary>
    /// Lists a station's slots, then reads and writes the configuration and the outputs of the
    /// first module that has outputs.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string ip = args.Length > 0 ? args[0] : "127.0.0.1";
            AIODevice device = new AIODevice();
            try
            {
                // An empty port name with false as the serial flag asks for the network connection
                // to the given IP.
                device.OpenPort("", ip, false);
                BladeIOFunctionDataStruct target = default(BladeIOFunctionDataStruct);
                // The bound starts at 1 so slot 0 is always read; slot 0's ModuleCount then sets
                // it, e.g. ModuleCount 4 reads slots 0 to 3.
                uint moduleCount = 1;
                for (uint slot = 0; slot < moduleCount; slot++)
                {
                    BladeIOFunctionDataStruct function = device.GetModuleFunctionInfo(slot, 0);
                    moduleCount = slot == 0 ? function.ModuleCount : moduleCount;
                    BladeIOBasicInfoDataStruct info = device.GetModuleBasicInfo(slot, function.ModuleID);
                    Console.WriteLine("slot {0}: {1} ID 0x{2:X8}, {3} entries, inputs {4}/{5}/{6}/{7}, outputs {8}/{9}/{10}/{11}, config {12} bytes",
                        slot, Name(function.DeviceName), function.ModuleID, function.SubmoduleCount,
                        function.ModuleIB8Len, function.ModuleIB16Len, function.ModuleIB32Len, function.ModuleIB64Len,
                        function.ModuleOB8Len, function.ModuleOB16Len, function.ModuleOB32Len, function.ModuleOB64Len,
                        function.ModuleParameterLen);
                    Console.WriteLine("        {0}, hardware {1} {2}, software {3} of {4}",
                        info.DeviceType.GetString(), info.HardwareNum.GetString(), info.HardwareVer.GetString(),
                        info.SoftwareVer.GetString(), info.SoftwareData.GetString());
                    // target stays default with ModuleID 0 until a match, so a zero ID doubles as
                    // "not found" below.
                    if (target.ModuleID == 0 && function.ModuleOB8Len > 0)
                    {
                        target = function;
                    }
                }
                if (target.ModuleID == 0)
                {
                    Console.WriteLine("No module with outputs.");
                    return 0;
                }

                uint slotNum = target.SlotNum;
                // Only subslot 0's configuration is read, ModuleParameterLen bytes long.
                byte[] config = device.GetConfigsDatas(slotNum, target.ModuleID, 0, target.SubModuleID, target.ModuleParameterLen);
                Console.WriteLine("slot {0} config read: {1}", slotNum, config.ByteArrayToHexString(" "));
                for (int i = 0; i < config.Length; i++)
                {
                    // The byte cast wraps the sum, e.g. 0xF5 + 0x11 gives 0x06, so each write
                    // differs from what was read.
                    config[i] = (byte)(config[i] + 0x11);
                }
                // This call takes the slot as a byte and the subslot before the module ID, in a
                // different order from GetConfigsDatas.
                device.SetConfigsDatas((byte)slotNum, 0, target.ModuleID, target.SubModuleID, config);
                Console.WriteLine("slot {0} config written: {1}, restart needed: {2}", slotNum, config.ByteArrayToHexString(" "), device.WriteConfigFinish());
                Console.WriteLine("slot {0} config read back: {1}", slotNum,
                    device.GetConfigsDatas(slotNum, target.ModuleID, 0, target.SubModuleID, target.ModuleParameterLen).ByteArrayToHexString(" "));

                // target was chosen with ModuleOB8Len > 0, so the buffer has at least one byte and
                // index 0 can be set.
                byte[] outputs = new byte[target.ModuleOB8Len].MyByteFullToMultipleMin(4);
                outputs[0] = 0x5A;
                // Only the 8-bit output count is given; the 16, 32 and 64-bit counts are passed as
                // 0.
                device.WriteProcessDatas(slotNum, 0, target.ModuleID, target.SubModuleID, target.ModuleOB8Len, 0, 0, 0, outputs);
                // Input counts are 0 and only the 8-bit output count is asked for, so only the
                // outputs just written come back.
                ProcessData data = device.ReadProcessDatas((byte)slotNum, 0, target.ModuleID, target.SubModuleID,
                    0, 0, 0, 0, target.ModuleOB8Len, 0, 0, 0);
                Console.WriteLine("slot {0} outputs written: {1}, read back: {2}", slotNum,
                    outputs.ByteArrayToHexString(" "), data.OutputDatas.ByteArrayToHexString(" "));
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                return 1;
            }
            finally
            {
                device.Dispose();
            }
        }

        private static string Name(byte[] name)
        {
            // The name is a fixed-length field, so trailing NUL padding is trimmed after decoding.
            return Encoding.UTF8.GetString(name).TrimEnd('\0');
        }
    }
}
