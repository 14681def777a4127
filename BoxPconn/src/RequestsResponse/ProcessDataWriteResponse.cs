/*
 * Parses the reply to command 9. The payload must be exactly 20 bytes: slot, subslot, module ID,
 * submodule ID and a state word, each 4 bytes. The IDs are checked against the values passed to
 * the constructor, and a nonzero state throws with its hex value. So if the setter returns without
 * throwing, the reply matched and ModuleState is 0.
 */
using System;
using System.Linq;

namespace BoxPconn.RequestsResponse
{
    public class ProcessDataWriteResponse : AIODefResponse
    {
        public UInt32 SlotNum;
        public UInt32 SubSlotNum;
        public UInt32 ModuleID;
        public UInt32 SubModuleID;
        public UInt32 ModuleState { get; set; }
        public ProcessDataWriteResponse(UInt32 slotNum, UInt32 subSlotNum, UInt32 moduleID, UInt32 subModuleID)
        {
            SlotNum = slotNum;
            SubSlotNum = subSlotNum;
            ModuleID = moduleID;
            SubModuleID = subModuleID;
        }
        public override byte Cmd
        {
            get { return 9; }
        }
        public override byte[] PayloadDatas
        {
            set
            {
                UInt32 replayLen = 20; 
                var payloadData = value;
                if ((UInt32)payloadData.Count() != replayLen)
                {
                    throw new Exception(PacketName + string.Format(LanguageSetting.AIOStringInfo.LoadLengthNotMatch, replayLen.ToString(), payloadData.Count().ToString()));
                }
                // Only the byte at offset 0, and then offset 4, is compared with the slot and
                // subslot numbers.
                if (payloadData[0] != SlotNum)
                {
                    throw new Exception(PacketName + string.Format(LanguageSetting.AIOStringInfo.SlotNumNotMatch, SlotNum.ToString(), payloadData[0].ToString()));
                }
                if (payloadData[4] != SubSlotNum)
                {
                    throw new Exception(PacketName + string.Format(LanguageSetting.AIOStringInfo.SubSlotNumNotMatch, SubSlotNum.ToString(), payloadData[4].ToString()));
                }
                // Module and submodule IDs are compared as full UInt32 values at offsets 8 and 12.
                if (BitConverter.ToUInt32(payloadData, 8) != ModuleID)
                {
                    throw new Exception(PacketName + string.Format(LanguageSetting.AIOStringInfo.ModuleIDNotMatch, "0x" + ModuleID.ToString("X8"), "0x" + BitConverter.ToUInt32(payloadData, 8).ToString("X8")));
                }
                if (BitConverter.ToUInt32(payloadData, 12) != SubModuleID)
                {
                    throw new Exception(PacketName + string.Format(LanguageSetting.AIOStringInfo.SubModuleIDNotMatch, SubModuleID.ToString("X8"), BitConverter.ToUInt32(payloadData, 12).ToString("X8")));
                }
                // The state at offset 16 is stored before the check; bytes 01 00 00 00 on
                // little-endian give 1 and the message "0x00000001".
                ModuleState = BitConverter.ToUInt32(payloadData, 16);
                if (ModuleState > 0)
                {
                    throw new Exception(PacketName + LanguageSetting.AIOStringInfo.ModuleAlarmCode + " 0x" + ModuleState.ToString("X8"));
                }
            }
        }
    }
}
