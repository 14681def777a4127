using System;
using System.Runtime.InteropServices;

namespace BoxPconn.Model
{
    /// <summary>
    /// 上下游设备之间的IO信息
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct BoxIOInfoStruct
    {
        /// <summary>
        /// 插槽号
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public byte SlotNum;
        /// <summary>
        /// 模块的ID号
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint ModuleID;
        /// <summary>
        /// 模块的名称
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public char[] DeviceName;
        /// <summary>
        /// 产品硬件号
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public char[] HardwareNum;
        /// <summary>
        /// 硬件版本号
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public char[] HardwareVersion;
        /// <summary>
        /// 软件版本号
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public char[] SoftwareVersion;
        /// <summary>
        /// 软件发布日期
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public char[] SoftwareDate;
        /// <summary>
        /// 模块的输入标准通道个数
        /// </summary>
        [MarshalAs(UnmanagedType.U2)]
        public UInt16 ModuleDILen;
        /// <summary>
        /// 模块的输入模拟量通道个数
        /// </summary>
        [MarshalAs(UnmanagedType.U2)]
        public UInt16 ModuleAILen;
        /// <summary>
        /// 模块的输出标准通道个数
        /// </summary>
        [MarshalAs(UnmanagedType.U2)]
        public UInt16 ModuleDOLen;
        /// <summary>
        /// 模块的输出模拟量通道个数
        /// </summary>
        [MarshalAs(UnmanagedType.U2)]
        public UInt16 ModuleAOLen;
        /// <summary>
        /// 模块的参数长度
        /// </summary>
        [MarshalAs(UnmanagedType.U2)]
        public UInt16 ModulePrmLen;
        /// <summary>
        /// 模块的参数配置状态
        /// </summary>
        [MarshalAs(UnmanagedType.U2)]
        public UInt16 ModuleState;
    }

    /// <summary>
    /// 上下游设备之间的IO信息
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct BladeIOBasicInfoDataStruct
    {
        /// <summary>
        /// Blade 插槽号
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint SlotNum;
        /// <summary>
        /// Blade 模块的ID号
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint ModuleID;
        /// <summary>
        /// 器件类型
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public char[] DeviceType;
        /// <summary>
        /// Blade 器件硬件生产号
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public char[] HardwareNum;
        /// <summary>
        /// Blade 器件硬件版本号
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public char[] HardwareVer;
        /// <summary>
        /// Blade 器件软件版本号
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public char[] SoftwareVer;
        /// <summary>
        /// Blade 器件软件发布日期
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public char[] SoftwareData;
    }
    /// <summary>
    /// With Pack = 1 this is exactly 128 bytes. ModuleCount, SlotNum and ModuleID take offsets 0 to
    /// 11, DeviceName starts at 12, the three sub-module uints at 44, and SubDeviceName at 56. The
    /// input lengths (8, 16, 32 and 64 bit) sit at 88 to 100 and the output lengths at 104 to 116.
    /// ModuleParameterLen is at 120 and SubModuleState at 124. Every field is a four-byte value or
    /// a 32-byte array, so the packing moves nothing here; inserting a narrower field would. The
    /// names are byte[] rather than char[], so their size does not depend on the CharSet setting,
    /// and turning them into text is up to the caller. When marshalling out, both arrays must hold
    /// exactly 32 elements. With the default one-byte chars, BoxIOInfoStruct is 129 bytes with
    /// ModuleID at offset 1, and BladeIOBasicInfoDataStruct is 120 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct BladeIOFunctionDataStruct
    {
        /// <summary>
        /// 模块数
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint ModuleCount;
        /// <summary>
        /// 插槽号
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint SlotNum;
        /// <summary>
        /// 模块的ID号
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint ModuleID;
        /// <summary>
        /// 模块名称
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] DeviceName;
        /// <summary>
        /// 子模块数
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint SubmoduleCount;
        /// <summary>
        /// 子模块插槽号
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint SubSlotNum;
        /// <summary>
        /// 子模块ID号
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint SubModuleID;
        /// <summary>
        /// 子模块型号
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] SubDeviceName;
        /// <summary>
        /// 模块8位输入数据长度
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint ModuleIB8Len;
        /// <summary>
        /// 模块16位输入数据长度
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint ModuleIB16Len;
        /// <summary>
        /// 模块32位输入数据长度
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint ModuleIB32Len;
        /// <summary>
        /// 模块64位输入数据长度
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint ModuleIB64Len;

        /// <summary>
        /// 模块8位输出数据长度
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint ModuleOB8Len;
        /// <summary>
        /// 模块16位输出数据长度
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint ModuleOB16Len;
        /// <summary>
        /// 模块32位输出数据长度
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint ModuleOB32Len;
        /// <summary>
        /// 模块64位输出数据长度
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint ModuleOB64Len;
        /// <summary>
        /// 模块配置参数长度
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint ModuleParameterLen;
        /// <summary>
        /// 子模块参数配置状态
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint SubModuleState;
    }
}
