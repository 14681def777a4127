/*
 * Builds the command 9 request that writes one module's outputs. Its payload is eight UInt32
 * fields (slot, subslot, module ID, submodule ID and the four output lengths), 32 bytes in the
 * machine's byte order, followed by OutputData unchanged. OutputData is not checked against the
 * lengths, so the caller supplies the data already in the device's layout.
 */
using System;
using System.Linq;

namespace BoxPconn.RequestsResponse
{
    public class ProcessDataWriteRequest : AIODefRequest
    {
        public UInt32 SlotNum;
        public UInt32 SubSlotNum;
        public UInt32 ModuleID;
        public UInt32 SubModuleID;
        public UInt32 ModuleOB8Len ;
        public UInt32 ModuleOB16Len;
        public UInt32 ModuleOB32Len;
        public UInt32 ModuleOB64Len;
        public ProcessDataWriteRequest(UInt32 slotNum, UInt32 subSlotNum, UInt32 moduleID, UInt32 subModuleID, UInt32 moduleOB8Len, UInt32 moduleOB16Len, UInt32 moduleOB32Len, UInt32 moduleOB64Len, byte[] outputData)
        {
            SlotNum = slotNum;
            SubSlotNum = subSlotNum;
            ModuleID = moduleID;
            SubModuleID = subModuleID;
            ModuleOB8Len = moduleOB8Len;
            ModuleOB16Len = moduleOB16Len;
            ModuleOB32Len = moduleOB32Len;
            ModuleOB64Len = moduleOB64Len;
            OutputData = outputData;
            PacketName = " "+LanguageSetting.AIOStringInfo.WriteProcessData + LanguageSetting.AIOStringInfo.Slot + SlotNum.ToString() + "-" + SubSlotNum.ToString();
        }
        public override byte Cmd
        {
            get { return 9; }
        }
        public override byte[] PayloadDatas
        {
            get
            {
                // With 3 output bytes the payload is 32 + 3 = 35 bytes. A null OutputData makes
                // Concat throw ArgumentNullException when this property is read.
                return new byte[0]
                    .Concat(BitConverter.GetBytes(SlotNum))
                    .Concat(BitConverter.GetBytes(SubSlotNum))
                    .Concat(BitConverter.GetBytes(ModuleID))
                    .Concat(BitConverter.GetBytes(SubModuleID))
                    .Concat(BitConverter.GetBytes(ModuleOB8Len))
                    .Concat(BitConverter.GetBytes(ModuleOB16Len))
                    .Concat(BitConverter.GetBytes(ModuleOB32Len))
                    .Concat(BitConverter.GetBytes(ModuleOB64Len))
                    .Concat(OutputData)
                    .ToArray();
            }
        }

        public byte[] OutputData { get; set; }
    }
}
