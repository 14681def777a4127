/*
 * Parses the reply to the configuration-write-finish command, which must be eight bytes: a result
 * word and a reset word. A nonzero result throws with error text looked up through
 * _iSo15745Profile. Otherwise NeedReset is set from the second word.
 */
using static GSDPro.PubFile;
using LanguageSetting;
using System;
using System.Linq;

namespace BoxPconn.RequestsResponse
{
    /// <summary>
    /// 配置写入配置数据完成响应（0x07）
    /// </summary>
    public class ConfigsWriteFinishResponse : AIODefResponse
    {
        public uint Result;
        public bool NeedReset;

        public override byte Cmd
        {
            get
            {
                return (byte)ApplicationCmd.AppCmdConfigsWriteFinish;
            }
        }

        /// <summary>
        /// 配置写入配置数据完成响应（0x07） 构造函数
        /// </summary>
        public ConfigsWriteFinishResponse()
        {
            PacketName = " " + AIOStringInfo.WriteConfigDataFinish;
        }

        public override byte[] PayloadDatas
        {
            set
            {
                byte[] vLoadData = value;

                if (vLoadData.Count() != 8)
                    throw new Exception(PacketName + string.Format(AIOStringInfo.LoadLengthNotMatch, "8", vLoadData.Count()));

                Result = BitConverter.ToUInt32(vLoadData, 0);

                // Result is stored before this check, so it keeps the failing code even when this
                // throws, and NeedReset is then left unchanged.
                if (Result != 0)
                {
                    string sm = "0x" + Result.ToString("x8");
                    throw new Exception(PacketName + AIOStringInfo.ApplicationLoadLayerErrorCode +
                                                _iSo15745Profile.GetErrorTextByErrorTypeUInt(Result, sm));
                }

                uint vNeedReset = BitConverter.ToUInt32(vLoadData, 4);
                // Any nonzero word means a reset is needed, not only 1.
                NeedReset = (vNeedReset == 0) ? false : true;
            }
        }
    }
}
