/*
 * Validates the reply to a configuration write. The constructor records the identifiers that were
 * sent. The PayloadDatas setter requires exactly 20 bytes, checks the echoed slot, subslot, module
 * and submodule IDs in that order, then checks the error word. Any mismatch or nonzero error word
 * throws, with PacketName at the start of the message.
 */
using static GSDPro.PubFile;
using LanguageSetting;
using System;
using System.Linq;

namespace BoxPconn.RequestsResponse
{
    /// <summary>
    /// 配置写入响应(0x06)
    /// </summary>
    public class ConfigsWriteResponse : AIODefResponse
    {
        /// <summary>
        /// 配置写入响应(0x06) 构造函数
        /// </summary>
        /// <param name="slotNum">插槽号</param>
        /// <param name="moduleID">模组ID</param>
        /// <param name="subSlotNum">子模块插槽号</param>
        /// <param name="subModuleID">子模块模组ID</param>
        public ConfigsWriteResponse(uint slotNum, uint subSlotNum, uint moduleID, uint subModuleID)
        {
            // Parameter order is slot, subslot, module ID, submodule ID, the same as
            // ConfigsWriteRequest, so the same values can be passed to both.
            SlotNum = slotNum;
            ModuleID = moduleID;

            SubSlotNum = subSlotNum;
            SubModuleID = subModuleID;

            PacketName = " " + AIOStringInfo.WriteConfigData
                     + AIOStringInfo.Slot + SlotNum + "-" + SubSlotNum;
        }
        public uint SlotNum;
        public uint ModuleID;

        public uint SubSlotNum;
        public uint SubModuleID;

        public uint LoadErrCode;

        public override byte Cmd
        {
            get
            {
                return (byte)ApplicationCmd.AppCmdConfigsWrite;
            }
        }

        public override byte[] PayloadDatas
        {
            set
            {
                byte[] vLoadData = value;
                if (vLoadData.Count() != 20)
                    throw new Exception(PacketName + string.Format(AIOStringInfo.LoadLengthNotMatch, "20", vLoadData.Count()));

                // Each check reads one four-byte word, at offsets 0, 4, 8 and 12, in host byte
                // order through BitConverter.
                uint vTemp = BitConverter.ToUInt32(vLoadData, 0);
                if (vTemp != SlotNum)
                    throw new Exception(PacketName + string.Format(AIOStringInfo.SlotNumNotMatch, SlotNum, vTemp));

                vTemp = BitConverter.ToUInt32(vLoadData, 4);
                if (vTemp != SubSlotNum)
                    throw new Exception(PacketName + string.Format(AIOStringInfo.SubSlotNumNotMatch, SubSlotNum, vTemp));

                vTemp = BitConverter.ToUInt32(vLoadData, 8);
                if (vTemp != ModuleID)
                    throw new Exception(PacketName + string.Format(AIOStringInfo.ModuleIDNotMatch, ModuleID, vTemp));

                vTemp = BitConverter.ToUInt32(vLoadData, 12);
                if (vTemp != SubModuleID)
                    throw new Exception(PacketName + string.Format(AIOStringInfo.SubModuleIDNotMatch, SubModuleID, vTemp));

                vTemp = BitConverter.ToUInt32(vLoadData, 16);
                // The word at offset 16 is the device's error code, and zero means success. Any
                // other value is written as 0x plus eight lowercase hex digits (5 becomes
                // 0x00000005) and passed to GetErrorTextByErrorTypeUInt to build the message.
                if (vTemp != 0)
                {
                    string sm = "0x" + vTemp.ToString("x8");
                    throw new Exception(PacketName + AIOStringInfo.ApplicationLoadLayerErrorCode +
                                                _iSo15745Profile.GetErrorTextByErrorTypeUInt(vTemp, sm));
                }
            }
        }
    }
}
