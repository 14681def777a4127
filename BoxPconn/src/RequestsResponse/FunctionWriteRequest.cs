/*
 * Builds the request that writes one module's function data. The constructor takes the module
 * count, the module's slot, ID and user name, and its submodule's count, slot, ID and user name.
 * It also takes eight input and output length values and a configuration length. The PayloadDatas
 * getter concatenates all of these in a fixed order under the function-write command, and
 * FunctionWriteResponse checks the echoed slot, module ID, subslot and submodule ID.
 */
using System;
using System.Linq;
using System.Text;
using LanguageSetting;

namespace BoxPconn.RequestsResponse
{
    public class FunctionWriteRequest : AIODefRequest
    {
        public uint ModuleCount;
        public uint SlotNum;
        public uint ModuleID;
        public uint SubModuleCount;

        public uint SubSlotNum;
        public uint SubModuleID;

        /// <summary>
        /// Input lengths per data width (8, 16, 32 and 64 bits) come first, then the matching
        /// output lengths, and the payload is written in this order.
        /// </summary>
        public uint ModuleIB8Len;
        public uint ModuleIB16Len;
        public uint ModuleIB32Len;
        public uint ModuleIB64Len;

        public uint ModuleOB8Len;
        public uint ModuleOB16Len;
        public uint ModuleOB32Len;
        public uint ModuleOB64Len;

        public uint ConfigDataLength;

        /// <summary>
        /// These 32-byte arrays are replaced by whatever the constructor receives, so the number of
        /// name bytes sent is the length of the caller's arrays. The getter adds no padding or
        /// trimming.
        /// </summary>
        public byte[] ModuleUserName = new byte[32];
        public byte[] SubModuleUserName = new byte[32];

        /// <summary>
        /// 模块功能数据写入请求
        /// </summary>
        /// <param name="moduleCount">总的主模块数量。</param>
        /// <param name="slotNum">模块的插槽号。</param>
        /// <param name="moduleID">模块ID。</param>
        /// <param name="moduleUserName">模块用户可读名。</param>
        /// <param name="subModuleCount">此模块包含的总的子模块的数量。</param>
        /// <param name="subSlotNum">子模块的插槽号。</param>
        /// <param name="subModuleID">子模块ID。</param>
        /// <param name="subModuleUserName">子模块用户可读名。</param>
        /// <param name="moduleIB8Len">模块输入8位数据偏移长度。</param>
        /// <param name="moduleIB16Len">模块输入16位数据偏移长度。</param>
        /// <param name="moduleIB32Len">模块输入32位数据偏移长度。</param>
        /// <param name="moduleIB64Len">模块输入64位数据偏移长度。</param>
        /// <param name="moduleOB8Len">模块输出8位数据偏移长度。</param>
        /// <param name="moduleOB16Len">模块输出16位数据偏移长度。</param>
        /// <param name="moduleOB32Len">模块输出32位数据偏移长度。</param>
        /// <param name="moduleOB64Len">模块输出64位数据偏移长度。</param>
        /// <param name="configDataLength">模块配置数据偏移长度。</param>
        public FunctionWriteRequest(uint moduleCount,
                                    uint slotNum, uint moduleID, byte[] moduleUserName,
                                    uint subModuleCount, uint subSlotNum, uint subModuleID, byte[] subModuleUserName,
                                    uint moduleIB8Len, uint moduleIB16Len, uint moduleIB32Len, uint moduleIB64Len,
                                    uint moduleOB8Len, uint moduleOB16Len, uint moduleOB32Len, uint moduleOB64Len,
                                    uint configDataLength)
        {
            // Values are stored exactly as given, with no range or length checks.
            ModuleCount = moduleCount;

            SlotNum = slotNum;
            ModuleID = moduleID;
            ModuleUserName = moduleUserName;

            SubModuleCount = subModuleCount;
            SubSlotNum = subSlotNum;
            SubModuleID = subModuleID;
            SubModuleUserName = subModuleUserName;

            ModuleIB8Len = moduleIB8Len;
            ModuleIB16Len = moduleIB16Len;
            ModuleIB32Len = moduleIB32Len;
            ModuleIB64Len = moduleIB64Len;

            ModuleOB8Len = moduleOB8Len;
            ModuleOB16Len = moduleOB16Len;
            ModuleOB32Len = moduleOB32Len;
            ModuleOB64Len = moduleOB64Len;

            ConfigDataLength = configDataLength;

            PacketName = " " + AIOStringInfo.WriteFunctionData
                             + AIOStringInfo.Slot + SlotNum + "-" + SubSlotNum;
        }

        public override byte[] PayloadDatas
        {
            get
            {
                // Layout is module count, slot, module ID, module name, submodule count, subslot,
                // submodule ID, submodule name, IB8 to IB64, OB8 to OB64, then configuration
                // length. Each number is four bytes in host byte order. With two 32-byte names
                // that is 12 + 32 + 12 + 32 + 36 = 124 bytes. A null name array throws from
                // Concat.
                return new byte[] { }
                       .Concat(BitConverter.GetBytes(ModuleCount))
                       .Concat(BitConverter.GetBytes(SlotNum))
                       .Concat(BitConverter.GetBytes(ModuleID))
                       .Concat(ModuleUserName)
                       .Concat(BitConverter.GetBytes(SubModuleCount))
                       .Concat(BitConverter.GetBytes(SubSlotNum))
                       .Concat(BitConverter.GetBytes(SubModuleID))
                       .Concat(SubModuleUserName)
                       .Concat(BitConverter.GetBytes(ModuleIB8Len))
                       .Concat(BitConverter.GetBytes(ModuleIB16Len))
                       .Concat(BitConverter.GetBytes(ModuleIB32Len))
                       .Concat(BitConverter.GetBytes(ModuleIB64Len))
                       .Concat(BitConverter.GetBytes(ModuleOB8Len))
                       .Concat(BitConverter.GetBytes(ModuleOB16Len))
                       .Concat(BitConverter.GetBytes(ModuleOB32Len))
                       .Concat(BitConverter.GetBytes(ModuleOB64Len))
                       .Concat(BitConverter.GetBytes(ConfigDataLength)).ToArray();
            }
        }

        public override byte Cmd
        {
            get
            {
                return (byte)ApplicationCmd.AppCmdFunctionWrite;
            }
        }
    }
}
