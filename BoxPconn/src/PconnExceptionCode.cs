/*
 * Unsigned Pconn error codes, each with a readable text in its Description attribute. The values
 * form groups: replies from a module to the main board (0x01 and 0xE1–0xF3), transport-layer
 * faults starting at 32, and application-layer faults counting up from 64. 0x60 and 0xFF stand
 * outside these runs.
 */
using System.ComponentModel;

namespace BoxPconn
{
    /// <summary>
    /// Pconn exception codes
    /// </summary>
    public enum PconnExceptionCode : uint
    {
        [Description("None error")]
        ErrNone = 0,
        /// <summary>
        /// 0x01 reports a successful parameter write and is a separate value from ErrNone (0).
        /// </summary>
        [Description("配置参数设置成功")]
        ErrConfigSucceed = 0x01,
        [Description("配置参数设置失败")]
        ErrConfigFail = 0xE1,
        [Description("配置端格式失败")]
        ErrSetFormat = 0xE2,
        [Description("模块收到主板的 数据长度出错")]
        ErrLen = 0xF1,
        [Description("模块收到主板的命令错误")]
        ErrCmd = 0xF2,
        [Description("模块收到主板的数据校验错误")]
        ErrVerify = 0xF3,

        //Pconn 通讯异常代码

        [Description("P传输层数据长度错误")]
        ErrTransportPkgLen = 32,
        /// <summary>
        /// 32 and 33 are decimal, so they equal 0x20 and 0x21.
        /// </summary>
        [Description("传输层CRC错误")]
        ErrTransportCrc = 33,

        //Pconn 应用层异常代码
        [Description("应用层数据长度不匹配")]
        ErrAppPkgLen = 64,
        /// <summary>
        /// Each later code adds an offset to ErrAppPkgLen, so this one is 64 + 1 = 65 (0x41).
        /// </summary>
        [Description("上位机发送请求指令中，插槽号超过最大槽位数")]
        ErrAppSlotMaxErr = ErrAppPkgLen + 1,
        [Description("上位机发送的请求指令中，插槽的模块ID号与实际ID号不匹配")]
        ErrAppModuleId = ErrAppPkgLen + 2,
        [Description("上位机配置模块参数时，下发的模块配置参数长度不匹配")]
        ErrAppPrmLen = ErrAppPkgLen + 3,
        [Description("在线写入过程数据时，下发的输出数据长度与模块的实际长度不匹配")]
        ErrAppProcessLen = ErrAppPkgLen + 4,
        [Description("上位机搜索指令，应用层数据区长度不匹配")]
        ErrAppSearchPayloadLen = ErrAppPkgLen + 5,
        [Description("上位机读参数指令，应用层数据区长度不匹配")]
        ErrAppReadPrmPayloadLen = ErrAppPkgLen + 6,
        [Description("上位机写参数指令，应用层数据区长度不匹配")]
        ErrAppWritePrmPayloadLen = ErrAppPkgLen + 7,
        [Description("上位机读数据指令，应用层数据区长度不匹配")]
        ErrAppReadProPayloadLen = ErrAppPkgLen + 8,
        [Description("上位机写数据指令，应用层数据区长度不匹配")]
        ErrAppWriteProPayloadLen = ErrAppPkgLen + 9,
        /// <summary>
        /// 64 + 0xA = 74 (0x4A) is the last offset code and sits below the separate 0x60 (96)
        /// entry.
        /// </summary>
        [Description("上位机复位指令，应用层数据区长度不匹配")]
        ErrAppRestartPayloadLen = ErrAppPkgLen + 0xA,
        [Description("计算地址时，映射地址超过适配器的过程数据最大范围")]
        ErrAppOverMaxProLen = 0x60,

        [Description("未知错误")]
        ErrUnknow = 0xFF
    }
}
