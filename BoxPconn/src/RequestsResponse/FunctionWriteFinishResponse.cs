/*
 * Validates the reply to the function-write-finish command, a 16-byte payload holding the echoed
 * module count, a result word, a slot and a subslot. A count mismatch throws. A nonzero result
 * throws with error text from _iSo15745Profile and the slot-subslot taken from the last two words.
 */
using static GSDPro.PubFile;
using LanguageSetting;
using System;
using System.Linq;

namespace BoxPconn.RequestsResponse
{
    /// <summary>
    /// 功能数据写入完成响应
    /// </summary>
    class FunctionWriteFinishResponse : AIODefResponse
    {
        public override byte Cmd
        {
            get
            {
                return (byte)ApplicationCmd.AppCmdFunctionWriteFinish;
            }
        }

        /// <summary>
        /// 功能数据写入完成响应
        /// </summary>
        /// <param name="moduleCount">主模组数量</param>
        public FunctionWriteFinishResponse(uint moduleCount)
        {
            ModuleCount = moduleCount;
            PacketName = " " + AIOStringInfo.WriteFunctionDataFinish;
        }

        public override byte[] PayloadDatas
        {
            set
            {
                byte[] vLoadData = value;

                byte vSuccessFlg = vLoadData[0];

                if (vLoadData.Count() != 16)
                    throw new Exception(PacketName + string.Format(AIOStringInfo.LoadLengthNotMatch, 16, vLoadData.Count()));

                byte[] vRealLoadData = vLoadData.ToArray();

                // The count at offset 0 must equal the ModuleCount given to the constructor.
                uint vModuleCount = BitConverter.ToUInt32(vRealLoadData, 0);

                if (vModuleCount != ModuleCount)
                    throw new Exception(PacketName + string.Format(AIOStringInfo.ModuleCountNotMatch, ModuleCount, vModuleCount));

                // FunctionResult is assigned before the check, so it holds the failing code after
                // a throw.
                FunctionResult = BitConverter.ToUInt32(vRealLoadData, 4);
                if (FunctionResult != 0)
                {
                    // Uses uppercase hex here, so 26 becomes 0x0000001A. The words at offsets 8
                    // and 12 supply the slot and subslot, shown as slot-subslot in the message.
                    string vErrorSign = "0x" + FunctionResult.ToString("X8");
                    throw new Exception(PacketName + AIOStringInfo.ApplicationLayerErrorCode +
                                                    _iSo15745Profile.GetErrorTextByErrorTypeUInt(FunctionResult, vErrorSign) +
                                                    AIOStringInfo.Slot + BitConverter.ToUInt32(vRealLoadData, 8) + "-" +
                                                    BitConverter.ToUInt32(vRealLoadData, 12));
                }

            }
        }

        public uint ModuleCount { get; set; }

        public uint FunctionResult { get; set; }
    }
}
