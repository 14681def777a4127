/*
 * Builds the configuration-data read request. The constructor stores the slot, module and
 * submodule identifiers and a PacketName for messages. The PayloadDatas getter packs those
 * identifiers into a 16-byte payload sent under the configuration-read command.
 */
using System;
using System.Linq;
using System.Text;
using BoxPconn.Tools;
using LanguageSetting;

namespace BoxPconn.RequestsResponse
{
    /// <summary>
    /// 配置数据读取请求（0x05）
    /// </summary>
    public class ConfigsReadRequest : AIODefRequest
    {
        public uint SlotNum;
        public uint ModuleID;
        public uint SubSlotNum;
        public uint SubModuleID;

        public override byte Cmd
        {
            get
            {
                return (byte)ApplicationCmd.AppCmdConfigsRead;
            }
        }

        /// <summary>
        /// 配置数据读取请求（0x05） 构造函数
        /// </summary>
        /// <param name="slotNum">插槽号</param>
        /// <param name="moduleID">模组ID</param>
        /// <param name="subSlotNum">子模块插槽号</param>
        /// <param name="subModuleID">子模块模组ID</param>
        public ConfigsReadRequest(uint slotNum, uint moduleID, uint subSlotNum, uint subModuleID)
        {
            SlotNum = slotNum;
            ModuleID = moduleID;

            SubSlotNum = subSlotNum;
            SubModuleID = subModuleID;

            PacketName = " " + AIOStringInfo.ReadConfigData
                               + AIOStringInfo.Slot + SlotNum + "-" + SubSlotNum;
        }

        public override byte[] PayloadDatas
        {
            get
            {
                // Wire order is slot, subslot, module ID, submodule ID, which is not the
                // constructor's parameter order. Each value is four bytes in host byte order from
                // BitConverter; for example slot 1 and subslot 2 begin with 01 00 00 00 02 00 00
                // 00 on a little-endian host.
                return new byte[] { }
                    .Concat(BitConverter.GetBytes(SlotNum))
                    .Concat(BitConverter.GetBytes(SubSlotNum))
                    .Concat(BitConverter.GetBytes(ModuleID))
                    .Concat(BitConverter.GetBytes(SubModuleID)).ToArray();
            }
        }
    }
}
