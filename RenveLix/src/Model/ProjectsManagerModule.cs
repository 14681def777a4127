/*
 * Keeps the connection settings for an AIODevice: the interface choice, the serial port name and
 * the IP address. Each accepted value is pushed into the device's ComStream as it is set, and
 * change notifications are raised for a property grid. OpenPort and ClosePort open and close the
 * device with those settings. ReadAllFunctionDataAsync runs in a background task: it opens the
 * port if needed, reads one function record for every module and submodule, and disposes the
 * device afterwards whether the read succeeded or threw. The settings must therefore be in place
 * before a read.
 */
using BoxPconn;
using BoxPconn.Model;
using CommonServiceLocator;
using GalaSoft.MvvmLight;
using LanguageSetting;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace RenveLix.Model
{
    public class ProjectsManagerModule : ObservableObject
    {
        private string _portName;
        private string _ipAddress;
        private string _selectInterface;
        /// <summary>
        /// Created once in the constructor and shared by every setter and by the port methods. No
        /// other line assigns it, so after Dispose the same disposed instance is still the one
        /// used.
        /// </summary>
        private AIODevice AIODevice;
        /// <summary>
        /// Fetches the logger from the factory on every access rather than caching it.
        /// </summary>
        private ILog Logger { get { return LoggerFactory.GetLogger(); } }
        
        public ProjectsManagerModule()
        {
            // Assigned to the field directly, so the setter's ComStream.InterfaceIsSerialPort
            // update does not run here.
            _selectInterface = LanguageSetting.AIOStringInfo.SerialPort; 
            // The device must exist before the next two assignments, because the IPAddress and
            // PortName setters write into AIODevice.ComStream.
            AIODevice = new AIODevice();
            IPAddress = "192.168.3.39";
            PortName = "COM1";
        }

        [PropertyOrder(1)]
        [DisplayName("UploadPortSelect")]
        public string SelectInterface
        {
            get
            {
                return _selectInterface;
            }
            set
            {
                _selectInterface = value;
                RaisePropertyChanged(() => SelectInterface);
                // Serial mode is chosen only when the text equals the localized serial-port string
                // exactly. Any other value, including null, puts ComStream in non-serial mode.
                AIODevice.ComStream.InterfaceIsSerialPort = _selectInterface == LanguageSetting.AIOStringInfo.SerialPort;
            }
        }

        [DisplayName("Commboard_COM")]
        [PropertyOrder(2)]
        public string PortName
        {
            get
            {
                return _portName;
            }
            set
            {
                if (value == null)//null時會讀取到NULL所以直接return
                    return;
                string portNames = value.ToUpper();
                // Validation works on an upper-cased copy, so "com3" passes, yet the original
                // casing is what gets stored and sent to ComStream. A value shorter than four
                // characters, or one without the COM prefix, is rejected at once.
                if (portNames.Length < 4 || !portNames.StartsWith("COM"))
                {
                    throw new Exception("格式錯誤"); 
                }

                try
                {
                    // The text after COM must parse as a byte, so COM0 to COM255 pass. COM256 or
                    // COM3A fails and, through the outer catch, surfaces as the same format
                    // exception.
                    string num = portNames.Substring(3);
                    try
                    {
                        byte numbyte = byte.Parse(num);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
                catch
                {
                    throw new Exception("格式錯誤");
                }
                // Only reached once the name has passed both checks, so a rejected name leaves the
                // previous port name and ComStream untouched.
                _portName = value;
                RaisePropertyChanged(() => PortName);
                AIODevice.ComStream.PortName = value;
            }
        }


        [Browsable(false)]
        public bool IsOpened
        {
            get
            {
                return  AIODevice.IsOpened;
            }
        }

        #region 連線            

        /// <summary>
        /// 開啟Port
        /// </summary>
        public void OpenPort()
        {

            // The non-short-circuit & means IsOpened is read even in network mode. Only an
            // already-open serial port returns early; in network mode AIODevice.OpenPort is called
            // again on every call.
            if (SelectInterface == LanguageSetting.AIOStringInfo.SerialPort & IsOpened)
            {
                return;//不用重複開啟
            }
            AIODevice.OpenPort(PortName, IPAddress, SelectInterface == LanguageSetting.AIOStringInfo.SerialPort);
        }

        /// <summary>
        /// 關閉Port
        /// </summary>
        public void ClosePort()
        {
            // Closing a device that is not open does nothing.
            if (IsOpened == false)
            {
                return;
            }
            AIODevice.ClosePort();
        }

        /// <summary>
        /// 清除連線物件、物陣列（使用完ModuleList後要清除）
        /// </summary>
        public void Dispose()
        {
            // Also called by ReadAllFunctionDataAsync at the end of every read, on both the
            // success and the failure path.
            AIODevice.Dispose();
        }

        [PropertyOrder(3)]
        [DisplayName("Commboard_IP")]
        public string IPAddress
        {
            get 
            {
                return _ipAddress;
            }
            set
            {
                if (value == null)//null時會讀取到NULL所以直接return
                    return;
                Regex r = new Regex(@"^(?:(?:25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.){3}(?:25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)$");
                // An empty value, or one that is not four dotted numbers from 0 to 255, is
                // silently ignored and the previous address stays. Unlike PortName, no exception
                // is thrown. Leading zeros such as 010 still match.
                if (value != "" && r.IsMatch(value))
                {
                    _ipAddress = value;
                    RaisePropertyChanged(() => IPAddress);
                    AIODevice.ComStream.DeviceIP = value;
                }

            }
        }

        #endregion

        /// <summary>
        /// 異步執行內建函式讀取功能碼
        /// </summary>
        /// <returns></returns>
        public Task<List<List<BladeIOFunctionDataStruct>>> ReadAllFunctionDataAsync()
        {
            // The whole open-read-dispose sequence runs inside a task from Task.Factory.StartNew.
            // Exceptions therefore reach the caller only when the returned task is awaited or its
            // result is read.
            return Task<List<List<BladeIOFunctionDataStruct>>>.Factory.StartNew(() =>
            {
                try
                {
                    if (!IsOpened)
                    {
                        OpenPort();
                    }

                    List<List<BladeIOFunctionDataStruct>> result = ReadAllFunctionData();
                    // Disposing on both paths releases the device after every read. The catch
                    // branch disposes and then rethrows the original exception.
                    Dispose();
                    return result;
                }
                catch (Exception)
                {
                    Dispose();
                    throw;
                }
            });
        }

        /// <summary>
        /// 執行內建函式讀取功能碼
        /// </summary>
        /// <returns></returns>
        private List<List<BladeIOFunctionDataStruct>> ReadAllFunctionData()
        {
            List<List<BladeIOFunctionDataStruct>> functionList = new List<List<BladeIOFunctionDataStruct>>();
            List<BladeIOFunctionDataStruct> itemFunctionList = new List<BladeIOFunctionDataStruct>();
            BladeIOFunctionDataStruct tempFunctionInfo = new BladeIOFunctionDataStruct();

            try
            {
                // When the device is not open, the result is an empty outer list rather than an
                // error.
                if (AIODevice.IsOpened)
                {
                    // Both counts start at 1 so that entry (0,0) is always read first, because the
                    // real counts are only known from that reply.
                    uint mCnt = 1;
                    // Example: if (0,0) reports ModuleCount 3 and SubmoduleCount 2, module 0
                    // yields two records, and modules 1 and 2 each take their submodule count from
                    // their own s=0 record. A count of 0 still leaves the one record already read,
                    // because the loop has already made that pass.
                    for (uint m = 0; m < mCnt; m++)
                    {
                        itemFunctionList = new List<BladeIOFunctionDataStruct>();
                        uint sCnt = 1;
                        for (uint s = 0; s < sCnt; s++)
                        {
                            tempFunctionInfo = AIODevice.GetModuleFunctionInfo(m, s);
                            if (m == 0 & s == 0)    //根模組可取得主模組數量及子模組至少數量
                                mCnt = tempFunctionInfo.ModuleCount;
                            if (s == 0) //子模組數跟主模組數一樣
                                sCnt = tempFunctionInfo.SubmoduleCount;
                            itemFunctionList.Add(tempFunctionInfo);
                        }
                        functionList.Add(itemFunctionList);
                    }
                    return functionList;
                }
                else
                {
                    return functionList;
                }

            }
            catch (Exception ex)
            {
                // Errors are logged and passed on to the caller, so a partial read is not returned
                // as a full one.
                Logger.Error(String.Format(LanguageSetting.AIOStringInfo.UploadModuleFunctionData, ""), ex.Message);
                throw;
            }

        }

    }
}
