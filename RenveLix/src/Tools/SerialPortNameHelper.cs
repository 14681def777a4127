/*
 * Collects serial port names through a WMI query. Every instance of the class named by the
 * HardwareEnum value is listed, and the chosen property of each instance is kept when its text
 * contains "COM".
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Management;
using BoxPconn.Tools;
using System.Runtime.CompilerServices;

namespace RenveLix.Tools
{
    /// <summary>
    /// 輔助判別連接埠名稱
    /// </summary>
    public class SerialPortNameHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string[] MulGetHardwareInfo(HardwareEnum hardType, string propKey)
        {
            List<string> _collection = new List<string>();
            try
            {
                // The enum value's name is appended to the query text, so it has to match a WMI
                // class name.
                using (var searcher = new ManagementObjectSearcher("select * from " + hardType))
                {
                    var hardInfos = searcher.Get();
                    foreach (var hardInfo in hardInfos)
                    {
                        // A missing property or a failed read on one instance skips only that
                        // instance.
                        try
                        {
                            string name = hardInfo.Properties[propKey].Value?.ToString();
                            // The whole property text is kept, so a value such as "USB Serial
                            // Device (COM3)" comes back as it is, not just "COM3".
                            if (name != null && name.Contains("COM"))
                                _collection.Add(name);
                        }
                        catch
                        {
                        }
                    }
                    searcher.Dispose();
                }
                return _collection.ToArray();
            }
            catch
            {
                // If the query itself fails, the method returns null rather than an empty array,
                // so callers must check for null.
                return default(string[]);
            }
            finally
            {
                _collection = null;
            }
        }
    }
}
