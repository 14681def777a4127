/*
 * Validates the reply to a function-data write, which must be 28 bytes read as seven four-byte
 * words. The PayloadDatas setter checks the echoed slot and module ID, then the module result,
 * then the subslot and submodule ID, then the submodule result. The first failing check throws, so
 * a module error is reported before any submodule mismatch.
 */
using static GSDPro.PubFile;
using LanguageSetting;
using System;
using System.Linq;

namespace BoxPconn.RequestsResponse
{
    public class FunctionWriteResponse : AIODefResponse
    {
        /// <summary>
        /// Takes the identifiers sent with the matching FunctionWriteRequest so the setter can
        /// compare the echoed values.
        /// </summary>
        public FunctionWriteResponse(uint slotNum, uint moduleID, uint subModuleCount, uint subSlotNum, uint subModuleID)
        {
            SlotNum = slotNum;
            ModuleID = moduleID;
            SubModuleCount = subModuleCount;
            SubSlotNum = subSlotNum;
            SubModuleID = subModuleID;
            PacketName = " " + AIOStringInfo.WriteFunctionData + AIOStringInfo.Slot + SlotNum + "-" + SubSlotNum;
        }

        public uint SlotNum;
        public uint ModuleID;
        public uint SubModuleCount;

        public uint SubSlotNum;
        public uint SubModuleID;

        public uint ModuleFunctionResult;
        public uint SubModuleFunctionResult;

        public override byte Cmd
        {
            get
            {
                return (byte)ApplicationCmd.AppCmdFunctionWrite;
            }
        }

        public override byte[] PayloadDatas
        {
            set
            {
                byte[] vLoadData = value;
                if (vLoadData.Count() != 28)
                    throw new Exception(PacketName + string.Format(AIOStringInfo.LoadLengthNotMatch, 28, vLoadData.Count()));

                uint vTemp = BitConverter.ToUInt32(vLoadData, 0);
                if (vTemp != SlotNum)
                    throw new Exception(PacketName + string.Format(AIOStringInfo.SlotNumNotMatch, SlotNum, vTemp));

                vTemp = BitConverter.ToUInt32(vLoadData, 4);
                if (vTemp != ModuleID)
                    throw new Exception(PacketName + string.Format(AIOStringInfo.ModuleIDNotMatch, ModuleID, vTemp));

                // Offset 8 is the module's result. A nonzero value throws with ModuleFunctionError
                // and text from GetErrorTextByErrorTypeUInt, the code shown as 0x and eight
                // uppercase hex digits.
                vTemp = BitConverter.ToUInt32(vLoadData, 8);
                if (vTemp != 0)
                {
                    string sm = "0x" + vTemp.ToString("X8");
                    throw new Exception(PacketName + AIOStringInfo.ModuleFunctionError +
                                                  _iSo15745Profile.GetErrorTextByErrorTypeUInt(vTemp, sm));
                }

                // Offset 12 is passed over; the submodule part starts at 16 with the subslot,
                // followed by the submodule ID at 20.
                vTemp = BitConverter.ToUInt32(vLoadData, 16);
                if (vTemp != SubSlotNum)
                    throw new Exception(PacketName + string.Format(AIOStringInfo.SubSlotNumNotMatch, SubSlotNum, vTemp));

                vTemp = BitConverter.ToUInt32(vLoadData, 20);
                if (vTemp != SubModuleID)
                    throw new Exception(PacketName + string.Format(AIOStringInfo.SubModuleIDNotMatch, SubModuleID, vTemp));

                // Offset 24 is the submodule's result, handled like the module result but with
                // SubModuleFunctionError; for example 3 is shown as 0x00000003.
                vTemp = BitConverter.ToUInt32(vLoadData, 24);
                if (vTemp != 0)
                {
                    string sm = "0x" + vTemp.ToString("X8");
                    throw new Exception(PacketName + AIOStringInfo.SubModuleFunctionError +
                                                   _iSo15745Profile.GetErrorTextByErrorTypeUInt(vTemp, sm));
                }
            }
        }
    }
}
