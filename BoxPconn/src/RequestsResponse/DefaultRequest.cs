/*
 * Fallback request with no parsing of its own: its command byte is whatever was last given to
 * ValidCommand or SetCMD, so it can stand for any command.
 */
using LanguageSetting;

namespace BoxPconn.RequestsResponse
{
    /// <summary>
    /// 无解析项默认请求
    /// </summary>
    public class DefaultRequest : AIODefRequest
    {
        byte tempCmd;
        /// <summary>
        /// 响应报文命令
        /// </summary>
        public override byte Cmd
        {
            get
            {
                return tempCmd;
            }
        }

        /// <summary>
        /// Accepts every command byte and remembers it, so Cmd reports back the command just
        /// validated.
        /// </summary>
        protected override bool ValidCommand(byte vCmd)
        {
            tempCmd = vCmd;
            return true;
        }

        public void SetCMD(byte cmd)
        {
            tempCmd = cmd;
        }

    }
}
