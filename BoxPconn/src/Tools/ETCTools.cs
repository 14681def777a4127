/*
 * Reflection and WMI helpers. One reads an enum member's Description attribute; the others list a
 * property of every instance of a WMI class and pick a serial port number out of device names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace BoxPconn.Tools
{
    public static class EnumHelper
    {
        public static String GetEnumDescription(this Enum enumValue)
        {
            String value = enumValue.ToString();
            System.ComponentModel.DescriptionAttribute[] objs = enumValue.GetType().GetField(value).GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false) as System.ComponentModel.DescriptionAttribute[];
            if (objs == null || objs.Length == 0)    //当枚举值没有定义DescriptionAttribute特性时，直接返回枚举值的描述
                return value;
            return objs[0].Description;
        }

    }

    public static class HardwareHelper
    {
        public static Int32 GetComNum()
        {
            Int32 r = -1;

            // A null from the query, which GetHarewareInfo returns on any failure, is treated as
            // no devices.
            foreach (var item in GetHarewareInfo(HardwareEnum.Win32_PnPEntity, "Name") ?? new String[0])
            {
                // Only names of at least 23 characters that contain the fixed marker are parsed;
                // if several match, the last one wins, and -1 means none matched.
                if (item.Length >= 23)
                {
                    if (item.Contains("CH340"))
                    {
                        // For a name ending in "(COM7)", index1 points at the M, so the substring
                        // starts at the 7 and runs up to the closing parenthesis, giving 7.
                        int index1 = item.IndexOf("(") + 3;
                        int index2 = item.IndexOf(")");
                        r = Convert.ToInt32(item.Substring(index1 + 1, index2 - index1 - 1));
                    }
                }

            }
            return r;
        }

        public static String[] GetTest(HardwareEnum hardwareEnum)
        {
            return GetHarewareInfo(hardwareEnum, "Name");
        }

        private static String[] GetHarewareInfo(HardwareEnum hardType, string propKey)
        {
            List<string> strs = new List<string>();
            try
            {
                // The WQL query selects all instances of the class named by the enum value;
                // entries whose property is null are left out.
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from " + hardType))
                {
                    var hardInfos = searcher.Get();
                    foreach (var hardInfo in hardInfos)
                    {
                        if (hardInfo.Properties[propKey].Value != null)
                        {
                            String str = hardInfo.Properties[propKey].Value.ToString();
                            strs.Add(str);
                        }
                    }

                }
                return strs.ToArray();

            }
            catch
            {
                return null;
            }
            finally
            {
                strs = null;
            }
        }

    }
}
