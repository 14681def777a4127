/*
 * Plain holder for one module's identity and sizes: slot, module ID, name, hardware and software
 * strings, the Prm, Di, Ai, Do and Ao lengths, and a state word. It has no logic.
 */
using System;

namespace BoxPconn.Model
{
    public class BoxIoInfo
    {
        public byte SlotNum { get; set; }
        public UInt32 ModuleId { get; set; }
        public string DeviceName { get; set; }
        public string HardwareNum { get; set; }
        public string HardwareVersion { get; set; }
        public string SoftwareVersion { get; set; }
        public string SoftwareDate { get; set; }
        public ushort ModulePrmLen;
        public ushort ModuleDiLen { get; set; }
        public ushort ModuleAiLen { get; set; }
        public ushort ModuleDoLen { get; set; }
        public ushort ModuleAoLen { get; set; }
        public ushort ModuleState;
        public BoxIoInfo() { }
    }
}
