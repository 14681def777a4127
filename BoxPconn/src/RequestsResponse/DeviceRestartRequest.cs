/*
 * Device restart request: it sends the restart command with an empty payload and sets a PacketName
 * naming the restart.
 */
using LanguageSetting;

namespace BoxPconn.RequestsResponse
{
    /// <summary>
    /// 设备重启请求（0x0B）
    /// </summary>
    public class DeviceRestartRequest : AIODefRequest
    {
        public DeviceRestartRequest()
        {
            PacketName = " " + AIOStringInfo.ReStart;
        }

        public override byte[] PayloadDatas
        {
            get { return new byte[0]; }
        }

        public override byte Cmd
        {
            get
            {
                return (byte)ApplicationCmd.AppCmdDeviceRestart;
            }
        }
    }
}
