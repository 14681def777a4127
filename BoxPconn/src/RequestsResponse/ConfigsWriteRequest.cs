/*
 * Builds the configuration-write request. The constructor stores the slot, subslot, module and
 * submodule IDs together with the configuration bytes. The PayloadDatas getter lays these out as
 * five four-byte header words followed by the data.
 */
using BoxPconn.Tools;
using LanguageSetting;
using System;
using System.Linq;
using System.Text;

namespace BoxPconn.RequestsResponse
{
    /// <summary>
    /// 配置写入请求（0x06）
    /// </summary>
    public class ConfigsWriteRequest : AIODefRequest
    {
        public uint SlotNum;
        public uint ModuleID;
        public uint SubSlotNum;
        public uint SubModuleID;

        public byte[] ConfigDatas = new byte[0];

        /// <summary>
        /// 配置写入请求（0x06） 构造函数
        /// </summary>
        /// <param name="slotNum">插槽号</param>
        /// <param name="subSlotNum">子模块插槽号</param>
        /// <param name="moduleID">模组ID</param>
        /// <param name="subModuleID">子模块模组ID</param>
        /// <param name="configDatas">配置数据</param>
        public ConfigsWriteRequest(uint slotNum, uint subSlotNum, uint moduleID, uint subModuleID, byte[] configDatas)
        {
            // Parameters arrive as slot, subslot, module ID, submodule ID, an order that differs
            // from ConfigsReadRequest's constructor. All are uint, so swapped arguments still
            // compile.
            SlotNum = slotNum;
            ModuleID = moduleID;

            SubSlotNum = subSlotNum;
            SubModuleID = subModuleID;

            ConfigDatas = configDatas;

            PacketName = " " + AIOStringInfo.WriteConfigData
                 + AIOStringInfo.Slot + SlotNum + "-" + SubSlotNum;
        }

        public override byte[] PayloadDatas
        {
            get
            {
                // The header is slot, subslot, module ID and submodule ID, then the count of
                // ConfigDatas as given. The data itself passes through MyByteFullToMultipleMin
                // with 4, so the length word and the number of bytes sent can differ. A null
                // ConfigDatas throws here.
                return new byte[] { }
                .Concat(BitConverter.GetBytes(SlotNum))
                .Concat(BitConverter.GetBytes(SubSlotNum))
                .Concat(BitConverter.GetBytes(ModuleID))
                .Concat(BitConverter.GetBytes(SubModuleID))
                .Concat(BitConverter.GetBytes((uint)ConfigDatas.Count()))
                .Concat(ByteToolsHelper.MyByteFullToMultipleMin(ConfigDatas, 4)).ToArray();
            }
        }

        public override byte Cmd
        {
            get
            {
                return ((byte)ApplicationCmd.AppCmdConfigsWrite);
            }
        }
    }
}
