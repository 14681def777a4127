/*
 * Builds the request that ends a function-data write. Its payload is only the main module count as
 * one four-byte word, which FunctionWriteFinishResponse expects echoed back.
 */
using System;
using System.Linq;
using System.Text;
using LanguageSetting;

namespace BoxPconn.RequestsResponse
{
    /// <summary>
    /// 功能数据写入完成请求
    /// </summary>
    class FunctionWriteFinishRequest : AIODefRequest
    {
        public override byte Cmd
        {
            get
            {
                return (byte)ApplicationCmd.AppCmdFunctionWriteFinish;
            }
        }

        /// <summary>
        /// Four matches the single uint ModuleCount that makes up the payload.
        /// </summary>
        public uint LoadDataLength = 0x4;

        /// <summary>
        /// 功能数据写入完成请求
        /// </summary>
        /// <param name="moduleCount">主模组数量</param>
        public FunctionWriteFinishRequest(uint moduleCount)
        {
            ModuleCount = moduleCount;
            PacketName = " " + AIOStringInfo.WriteFunctionDataFinish;
        }

        public override byte[] PayloadDatas
        {
            get
            {
                return BitConverter.GetBytes(ModuleCount).ToArray();
            }
        }

        public uint ModuleCount { get; set; }
    }
}
