/*
 * Parses the configuration-data read reply. The constructor records the expected slot, subslot,
 * module ID, submodule ID and data length. The PayloadDatas setter checks a 20-byte header against
 * them and only then copies the configuration bytes into ConfigDatas. Every failed check throws,
 * with PacketName leading the message.
 */
using System;
using System.Linq;
using BoxPconn.Tools;
using LanguageSetting;

namespace BoxPconn.RequestsResponse
{
    /// <summary>
    /// 配置数据读取响应(0x05)
    /// </summary>
    public class ConfigsReadResponse : AIODefResponse
    {
        /// <summary>
        /// 配置数据读取响应(0x05) 构造函数
        /// </summary>
        /// <param name="slotNum">插槽号</param>
        /// <param name="moduleID">模组ID</param>
        /// <param name="subSlotNum">子模块插槽号</param>
        /// <param name="subModuleID">子模块模组ID</param>
        /// <param name="configDataLength">配置数据长度</param>
        public ConfigsReadResponse(uint slotNum, uint moduleID, uint subSlotNum, uint subModuleID, uint configDataLength)
        {
            SlotNum = slotNum;
            ModuleID = moduleID;

            SubSlotNum = subSlotNum;
            SubModuleID = subModuleID;

            ConfigDataLength = configDataLength;

            PacketName = " " + AIOStringInfo.ReadConfigData
                               + AIOStringInfo.Slot + SlotNum + "-" + SubSlotNum;
        }

        public uint SlotNum;
        public uint ModuleID;

        public uint SubSlotNum;
        public uint SubModuleID;

        public uint ConfigDataLength;

        /// <summary>
        /// Stays empty until a payload passes every check in the PayloadDatas setter.
        /// </summary>
        public byte[] ConfigDatas = new byte[0];

        public override byte Cmd
        {
            get
            {
                return (byte)ApplicationCmd.AppCmdConfigsRead;
            }
        }

        public override byte[] PayloadDatas
        {
            set
            {
                byte[] vLoadData = value;
                // The full 20-byte header of five four-byte words must be present, so the reads up
                // to offset 16 stay in range.
                if (vLoadData.Count() < 20)
                    throw new Exception(PacketName + string.Format(AIOStringInfo.ApplicationLayerLengthLow, vLoadData.Count(), 20));

                // The expected total is the header plus the length word at offset 16 after
                // MyUInt32ToMinMul(4). This uses the length the payload reports, which is only
                // compared with ConfigDataLength further down.
                uint vTempLen = 20 + BitConverter.ToUInt32(vLoadData, 16).MyUInt32ToMinMul(4);

                if (vLoadData.Count() != vTempLen)
                    throw new Exception(PacketName + string.Format(AIOStringInfo.LoadLengthNotMatch, vTempLen, vLoadData.Count()));

                // Header words are checked in wire order: slot at 0, subslot at 4, module ID at 8,
                // submodule ID at 12.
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

                // The reported length must equal the length the caller expected. The copy that
                // follows then takes exactly ConfigDataLength bytes after the header, so any bytes
                // beyond that are left out of ConfigDatas.
                if (vTemp != ConfigDataLength)
                    throw new Exception(PacketName + string.Format(AIOStringInfo.ConfigDataLengthInconsistent, ConfigDataLength, vTemp));

                //偏移量
                ConfigDatas = vLoadData.Skip(20).Take((int)ConfigDataLength).ToArray();
            }
        }
    }
}
