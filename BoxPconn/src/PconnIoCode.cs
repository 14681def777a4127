/*
 * Driver error codes grouped by high nibble: 0x1x for packet faults, then timeout (0xA0),
 * over-length data (0xB0), ping failure (0xC0), reboot (0xE0) and unknown (0xFF).
 */
using System.ComponentModel;

namespace BoxPconn
{
    /// <summary>
    /// Pconn 驱动返回的错误代码
    /// </summary>
    public enum PconnIoCode
    {
        [Description("Packet body length error")]
        PacketlenErr = 0x10,
        [Description("CRC check error!")]
        PacketCrcErr = 0x11,
        [Description("Packet cmd error!")]
        PacketCmdErr = 0x12,

        [Description("Read datas timeout!")]
        ReadTimeout = 0xa0,
        [Description("Data length out of limit!Device may be rebooting")]
        DataTooLength = 0xb0,
        [Description("Ping failed")]
        PingError = 0xC0,
        [Description("Device is reboot!")]
        ErrDeviceRestart = 0xE0,
        /// <summary>
        /// PconnExceptionCode.ErrUnknow also uses 0xFF, so a raw number alone cannot tell which
        /// enum it came from.
        /// </summary>
        [Description("Unknow Error!")]
        ErrUnknow = 0xFF,
    }
}
