/*
 * Request that closes a configuration write: it carries an empty payload under the
 * configuration-write-finish command and sets PacketName for messages.
 */
using LanguageSetting;

namespace BoxPconn.RequestsResponse
{
    /// <summary>
    /// 设备写入配置数据完完成请求（0x07）
    /// </summary>
    public class ConfigsWriteFinishRequest : AIODefRequest
    {
        public ConfigsWriteFinishRequest()
        {
            PacketName = " " + AIOStringInfo.WriteConfigDataFinish;
        }

        public override byte[] PayloadDatas
        {
            get { return new byte[0]; }
        }

        public override byte Cmd
        {
            get
            {
                return (byte)ApplicationCmd.AppCmdConfigsWriteFinish;
            }
        }
    }
}
