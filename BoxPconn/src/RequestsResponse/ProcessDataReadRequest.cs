/*
 * Builds the command 8 request that reads one module's process data. Its payload is twelve UInt32
 * fields, 4 bytes each in the machine's byte order, for 48 bytes in all. The constructor copies
 * every value and labels the packet with slot and subslot. ProcessDataReadResponse takes the same
 * lengths to compute the size of the reply it expects.
 */
using System;
using System.Linq;

namespace BoxPconn.RequestsResponse
{
    public class ProcessDataReadRequest : AIODefRequest
    {
        public UInt32 SlotNum;
        public UInt32 SubSlotNum;
        public UInt32 ModuleID;
        public UInt32 SubModuleID;
        public UInt32 ModuleIB8Len;
        public UInt32 ModuleIB16Len;
        public UInt32 ModuleIB32Len;
        public UInt32 ModuleIB64Len;
        public UInt32 ModuleOB8Len;
        public UInt32 ModuleOB16Len;
        public UInt32 ModuleOB32Len;
        public UInt32 ModuleOB64Len;
        public override byte Cmd
        {
            get { return 8; }
        }
        public override byte[] PayloadDatas
        {
            get
            {
                // Field order is the wire order: slot, subslot, module ID, submodule ID, then the
                // input lengths for 8, 16, 32 and 64 bits, then the output lengths. For example,
                // SlotNum 2 becomes 02 00 00 00 on little-endian.
                return new byte[0]
                    .Concat(BitConverter.GetBytes(SlotNum))
                    .Concat(BitConverter.GetBytes(SubSlotNum))
                    .Concat(BitConverter.GetBytes(ModuleID))
                    .Concat(BitConverter.GetBytes(SubModuleID))
                    .Concat(BitConverter.GetBytes(ModuleIB8Len))
                    .Concat(BitConverter.GetBytes(ModuleIB16Len))
                    .Concat(BitConverter.GetBytes(ModuleIB32Len))
                    .Concat(BitConverter.GetBytes(ModuleIB64Len))
                    .Concat(BitConverter.GetBytes(ModuleOB8Len))
                    .Concat(BitConverter.GetBytes(ModuleOB16Len))
                    .Concat(BitConverter.GetBytes(ModuleOB32Len))
                    .Concat(BitConverter.GetBytes(ModuleOB64Len))
                    .ToArray();
            }
        }
        public ProcessDataReadRequest(UInt32 slotNum, UInt32 subSlotNum, UInt32 moduleID, UInt32 subModuleID, UInt32 moduleIB8Len, UInt32 moduleIB16Len, UInt32 moduleIB32Len, UInt32 moduleIB64Len, UInt32 moduleOB8Len, UInt32 moduleOB16Len, UInt32 moduleOB32Len, UInt32 moduleOB64Len)
        {
            SlotNum = slotNum;
            SubSlotNum = subSlotNum;
            ModuleID = moduleID;
            SubModuleID = subModuleID;
            ModuleIB8Len = moduleIB8Len;
            ModuleIB16Len = moduleIB16Len;
            ModuleIB32Len = moduleIB32Len;
            ModuleIB64Len = moduleIB64Len;
            ModuleOB8Len = moduleOB8Len;
            ModuleOB16Len = moduleOB16Len;
            ModuleOB32Len = moduleOB32Len;
            ModuleOB64Len = moduleOB64Len;
            // With slot 2 and subslot 1 the label ends in "2-1".
            PacketName = " " + LanguageSetting.AIOStringInfo.ReadProcessData + LanguageSetting.AIOStringInfo.Slot + SlotNum.ToString() + "-" + SubSlotNum.ToString();
        }
    }
}
