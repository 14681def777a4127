/*
 * Builds the request that starts a function-data write under the function-write-start command. Its
 * payload is the main module count as one four-byte word, and PacketName names the write-start
 * step.
 */
using System;
using System.Linq;
using System.Text;
using LanguageSetting;

namespace BoxPconn.RequestsResponse
{
    public class FunctionWriteStarRequest : AIODefRequest
    {
        /// <summary>
        /// 功能数据写入开始请求
        /// </summary>
        /// <param name="moduleCount">主模组数量</param>
        public FunctionWriteStarRequest(uint moduleCount)
        {
            ModuleCount = moduleCount;
            PacketName = " " + AIOStringInfo.WriteFunctionDataStart;
        }

        public override byte Cmd
        {
            get
            {
                return (byte)ApplicationCmd.AppCmdFunctionWriteStart;
            }
        }

        public override byte[] PayloadDatas
        {
            get
            {
                // Four bytes in host byte order, so a count of 2 gives 02 00 00 00 on a
                // little-endian host.
                return BitConverter.GetBytes(ModuleCount).ToArray();
            }
        }

        public uint ModuleCount { get; set; }
    }
}
