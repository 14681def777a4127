/*
 * Turns the two raw data structures read from an online module into display strings and numbers
 * for a view. Numeric lengths, slot numbers and state pass straight through. IDs are shown as hex,
 * and byte-array text fields are decoded. A zero ID or a null array gives the localized
 * ResEndDevice.Line_Message6 text instead.
 */
using RenveLix.LSResourceProvider;
using BoxPconn.Model;
using BoxPconn.Tools;
using System;
using System.Text;

namespace RenveLix.ViewModel
{
    public class OnlineModuleInfo
    {
        private BladeIOFunctionDataStruct bladeIOFunctionData;
        private BladeIOBasicInfoDataStruct bladeIOBasicInfoData;

        public OnlineModuleInfo(
            BladeIOFunctionDataStruct BladeIOFunctionData,
            BladeIOBasicInfoDataStruct BladeIOBasicInfoData)
        {
            this.bladeIOFunctionData = BladeIOFunctionData;
            this.bladeIOBasicInfoData = BladeIOBasicInfoData;
        }

        public uint SlotNum { get { return bladeIOFunctionData.SlotNum; } }

        public string ModuleID
        {
            get
            {
                // A zero ID shows the placeholder text; otherwise the ID is written as at least
                // four uppercase hex digits, e.g. 26 gives "0x001A" and 0x12345 gives "0x12345".
                if (bladeIOFunctionData.ModuleID == 0)
                    return ResEndDevice.Line_Message6;
                else
                    return "0x" + bladeIOFunctionData.ModuleID.ToString("X4");
            }
        }

        public string DeviceName
        {
            get
            {
                // The bytes are decoded as UTF-8 and every NUL character is removed, so a
                // zero-padded buffer such as 'A','B',0,0 gives "AB".
                if (bladeIOFunctionData.DeviceName != null)
                    return Encoding.UTF8.GetString(bladeIOFunctionData.DeviceName).Replace("\0", "");
                else
                    return ResEndDevice.Line_Message6;
            }
        }

        public uint SubSlotNum { get { return bladeIOFunctionData.SubSlotNum; } }

        public string SubModuleID
        {
            get
            {
                if (bladeIOFunctionData.SubModuleID == 0)
                    return ResEndDevice.Line_Message6;
                else
                    return "0x" + bladeIOFunctionData.SubModuleID.ToString("X4");
            }
        }

        public string SubDeviceName
        {
            get
            {
                if (bladeIOFunctionData.SubDeviceName != null)
                    return Encoding.UTF8.GetString(bladeIOFunctionData.SubDeviceName).Replace("\0", "");
                else
                    return ResEndDevice.Line_Message6;
            }
        }

        public uint ModuleIB8Len { get { return bladeIOFunctionData.ModuleIB8Len; } }

        public uint ModuleIB16Len { get { return bladeIOFunctionData.ModuleIB16Len; } }

        public uint ModuleIB32Len { get { return bladeIOFunctionData.ModuleIB32Len; } }

        public uint ModuleIB64Len { get { return bladeIOFunctionData.ModuleIB64Len; } }

        public uint ModuleOB8Len { get { return bladeIOFunctionData.ModuleOB8Len; } }

        public uint ModuleOB16Len { get { return bladeIOFunctionData.ModuleOB16Len; } }

        public uint ModuleOB32Len { get { return bladeIOFunctionData.ModuleOB32Len; } }

        public uint ModuleOB64Len { get { return bladeIOFunctionData.ModuleOB64Len; } }

        /// <summary>
        /// Maps the struct's ModuleParameterLen field.
        /// </summary>
        public uint ModulePrmLen { get { return bladeIOFunctionData.ModuleParameterLen; } }

        /// <summary>
        /// Reads SubModuleState, not a module-level state field.
        /// </summary>
        public uint ModuleState { get { return bladeIOFunctionData.SubModuleState; } }

        /// <summary>
        /// Passes DeviceType directly to ByteToolsHelper.GetString, without the null check that the
        /// fields below apply.
        /// </summary>
        public string DeviceType { get { return ByteToolsHelper.GetString(bladeIOBasicInfoData.DeviceType); } }

        public string HardwareNum
        {
            get
            {
                if (bladeIOBasicInfoData.HardwareNum != null)
                    return ByteToolsHelper.GetString(bladeIOBasicInfoData.HardwareNum);
                else
                    return ResEndDevice.Line_Message6;
            }
        }

        public string HardwareVersion
        {
            get
            {
                if (bladeIOBasicInfoData.HardwareVer != null)
                    return ByteToolsHelper.GetString(bladeIOBasicInfoData.HardwareVer);
                else
                    return ResEndDevice.Line_Message6;
            }
        }

        public string SoftwareVersion
        {
            get
            {
                if (bladeIOBasicInfoData.SoftwareVer != null)
                    return ByteToolsHelper.GetString(bladeIOBasicInfoData.SoftwareVer);
                else
                    return ResEndDevice.Line_Message6;
            }
        }

        public string SoftwareDate
        {
            get
            {
                // Reads the struct field named SoftwareData.
                if (bladeIOBasicInfoData.SoftwareData != null)
                    return ByteToolsHelper.GetString(bladeIOBasicInfoData.SoftwareData);
                else
                    return ResEndDevice.Line_Message6;
            }
        }
    }
}
