/*
 * Fallback response with no payload parsing. Cmd reports the last byte passed to ValidCommand or
 * SetCMD, and it is zero until one of them runs.
 */
using LanguageSetting;

namespace BoxPconn.RequestsResponse
{
    /// <summary>
    /// 无解析项默认回复
    /// </summary>
    public class DefaultResponse : AIODefResponse
    {
        byte tempCmd;

        public DefaultResponse()
        { }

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
        /// Never rejects a command; storing vCmd makes this response take on whatever command it is
        /// checked against.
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
