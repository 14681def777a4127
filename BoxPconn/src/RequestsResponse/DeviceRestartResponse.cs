/*
 * Parses the reply to the restart command. The payload must be a single four-byte result word, and
 * any nonzero result throws with error text from _iSo15745Profile.
 */
using static GSDPro.PubFile;
using LanguageSetting;
using System;
using System.Linq;

namespace BoxPconn.RequestsResponse
{
    /// <summary>
    /// 设备重启响应（0x0B）
    /// </summary>
    public class DeviceRestartResponse : AIODefResponse
    {
        public uint Result;

        public override byte Cmd
        {
            get
            {
                return (byte)ApplicationCmd.AppCmdDeviceRestart;
            }
        }

        /// <summary>
        /// 设备重启响应（0x0B） 构造函数
        /// </summary>
        public DeviceRestartResponse()
        {
            PacketName = " " + AIOStringInfo.ReStart;
        }

        public override byte[] PayloadDatas
        {
            set
            {
                byte[] vLoadData = value;
                // Any length other than four bytes throws before the result is read.
                if (vLoadData.Count() != 4)
                    throw new Exception(PacketName + string.Format(AIOStringInfo.LoadLengthNotMatch, "4", vLoadData.Count()));

                Result = BitConverter.ToUInt32(vLoadData, 0);
                // Result keeps the device's code even when this throws. The code is written as 0x
                // with eight lowercase hex digits, so 26 becomes 0x0000001a.
                if (Result != 0)
                {
                    string sm = "0x" + Result.ToString("x8");
                    throw new Exception(PacketName + AIOStringInfo.ApplicationLoadLayerErrorCode +
                                                _iSo15745Profile.GetErrorTextByErrorTypeUInt(Result, sm));
                }
            }
        }
    }
}
