/*
 * Holds one device found by the scan page and sends it light, network-configuration and restart
 * commands as UDP broadcasts. A 172-byte scan reply given to Datas is CRC-checked, checked against
 * the scan page's protocol version, and sliced into byte fields and display strings. The byte
 * fields (MAC, IP, Subnet, Getway, both DNS fields and the DHCP flag) are reused to build outgoing
 * packets, and the editable string properties parse user text back into those byte fields. Each
 * command handler runs its socket work on a worker task and sends status items back to the scan
 * page's log through a Progress object. Datas must be set before any command runs, because every
 * packet includes the stored MAC.
 */
using BoxPconn.Tools;
using GalaSoft.MvvmLight.Command;
using NorverioTools;
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace JaltaRix.ViewModel
{
    /// <summary>
    /// 设备扫描页面中设备信息扫描类
    /// </summary>
    public class ScanInfo
    {
        /// <summary>
        /// 名字
        /// </summary>
        private string deviceName;
        /// <summary>
        /// 通讯协议版本
        /// </summary>
        private string protocolVer;
        /// <summary>
        /// 设备ID
        /// </summary>
        private string deviceID;
        /// <summary>
        /// 设备别名
        /// </summary>
        private string deviceAliasName;
        /// <summary>
        /// 硬件版本号
        /// </summary>
        private string hardWareVersionString;
        /// <summary>
        /// 软件版本号
        /// </summary>
        private string softWareVersionString;
        /// <summary>
        ///出厂日期
        /// </summary>
        private string softWareDate;
        /// <summary>
        /// 设备MAC
        /// </summary>
        private string mACString;
        /// <summary>
        /// 设备IP
        /// </summary>      
        private string iPString;
        /// <summary>
        /// 设备子网掩码
        /// </summary>
        private string subnetString;
        /// <summary>
        /// 设备GetWay
        /// </summary>
        private string getwayString;
        /// <summary>
        /// 设备DNSServerIP
        /// </summary>
        private string dNSServerIPString;
        /// <summary>
        /// 设备DNSServerIP_Spare
        /// </summary>
        private string dNSServerIP_SpareString;
        /// <summary>
        /// 设备Enable_DHCP
        /// </summary>
        private bool enable_DHCP;
        /// <summary>
        /// 设备mac
        /// </summary>
        private byte[] mAC;
        /// <summary>
        ///设备ip
        /// </summary>
        private byte[] iP;

        /// <summary>
        /// 设备网关
        /// </summary>
        private byte[] getway;

        /// <summary>
        /// 设备子网掩码
        /// </summary>
        private byte[] subnet;

        /// <summary>
        /// 设备DNSServerIP
        /// </summary>
        private byte[] dNSServerIP;

        /// <summary>
        /// 设备DNSServerIP_Spare
        /// </summary>
        private byte[] dNSServerIP_Spare;

        /// <summary>
        /// 设备扫描页面对象
        /// </summary>
        private ScanDeviceViewModel _scanModuleViewModel;

        /// <summary>
        /// 上传数据包检查对象
        /// </summary>
        private ScanDeviceUpLoadPacket DeviceUpLoadPacket;

        /// <summary>
        /// 协议版本
        /// </summary>
        private string Ver
        {
            // Reverses the protocol bytes taken from the scan page before formatting them. Datas
            // reverses reply bytes 20 to 23 in the same way, so the two strings are built from the
            // same byte order and can be compared directly.
            get { return BytesToolsHelper.MyVerToString(ProtocolVision.Reverse().ToArray()); }
        }

        /// <summary>
        /// 协议版本
        /// </summary>
        private byte[] ProtocolVision = new byte[0];

        /// <summary>
        /// 亮灯按钮的显示内容
        /// </summary>
        public string Lighting_View
        {
            // Reads the localized caption on every get, so the text comes from whatever
            // LanguageSetting holds at that moment.
            get { return (LanguageSetting.AIOStringInfo.Lighting); }
        }

        /// <summary>
        /// 下载页面按钮按钮显示内容
        /// </summary>
        public string Download_View
        {
            // The same Download text is passed to DataBasicCheck when the network-configuration
            // reply is checked.
            get { return (LanguageSetting.AIOStringInfo.Download); }
        }

        /// <summary>
        /// 重启按钮按钮的显示内容
        /// </summary>
        public string Restar_View
        {
            // The same ReStart text is passed to DataBasicCheck when the restart reply is checked.
            get { return (LanguageSetting.AIOStringInfo.ReStart); }
        }

        /// <summary>
        /// 亮灯命令
        /// </summary>
        public RelayCommand LightCommand { get; set; }

        /// <summary>
        /// 配置网络命令
        /// </summary>
        public RelayCommand ConfigNetCommand { get; set; }

        /// <summary>
        /// 重启命令
        /// </summary>
        public RelayCommand ResetCommand { get; set; }

        //------------------------------------------------------------命令  结束-------------------------------------

        public int Port = 8967;

        /// <summary>
        /// UDP客户端
        /// </summary>
        private UdpClient _client = new UdpClient(new IPEndPoint(IPAddress.Any, 0));

        /// <summary>
        /// 广播地址
        /// </summary>
        private IPEndPoint _endpoint = new IPEndPoint(IPAddress.Parse(ScanDeviceViewModel.BroadcastAddress), 8967);


        /// <summary>
        /// 亮灯命令
        /// </summary>
        private byte[] LightCommandBytesHeard = new byte[] { 0x14, 0x00, 0x00, 0x00, 0x1c, 0x67, 0x00, 0x00, 0x0a, 0x00, 0x00, 0x00 };


        /// <summary>
        /// 亮灯命令
        /// </summary>
        private byte[] LightCommandBytes = new byte[0];

        /// <summary>
        /// 配置网络
        /// </summary>
        private byte[] ConfigNettCommandBytesHeard = new byte[] { 0x2c,0x00,0x00,0x00, 0x1B, 0x67,0x00,0x00, 0x22,0x00,0x00,0x00  };

        /// <summary>
        /// 配置网络
        /// </summary>
        private byte[] ConfigNettCommandBytes = new byte[0];

        /// <summary>
        /// 重启
        /// </summary>
        private byte[] ResetBytesHeard = new byte[] {  0x14,0x00,0x00,0x00, 0x1D, 0x67,0x00,0x00, 0x0A,0x00,0x00,0x00 };

        /// <summary>
        /// 重启
        /// </summary>
        private byte[] ResetBytes = new byte[0];

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="scanModuleViewModel">设备扫描页面对象</param>
        public ScanInfo(ScanDeviceViewModel scanModuleViewModel)
        {
            //初始化命令
            this.LightCommand = new RelayCommand(DoOnLightCommand, false);
            // In MvvmLight the false argument is keepTargetAlive, so each command refers to its
            // handler weakly instead of keeping this object alive by itself.
            this.ConfigNetCommand = new RelayCommand(DoOnConfigNetCommand, false);
            this.ResetCommand = new RelayCommand(DoOnResetCommand, false);
            //----------end

            this._scanModuleViewModel = scanModuleViewModel;
            // All three commands share this one checker. Each command calls DataBasicCheck and
            // then the argument-less AppLayerHeaderCheck on it, so that pair of calls has to stay
            // in that order.
            this.DeviceUpLoadPacket = new ScanDeviceUpLoadPacket();
                //协议版本初始化
                this.ProtocolVision = scanModuleViewModel.ProtocolVision;

            // Each 12-byte header is joined once with the protocol version bytes in the order the
            // scan page holds them, without the reversal used by Ver. Every packet then starts
            // with this combined header.
            this.LightCommandBytesHeard = this.LightCommandBytesHeard.MyContat(this.ProtocolVision);
            this.ConfigNettCommandBytesHeard = this.ConfigNettCommandBytesHeard.MyContat(this.ProtocolVision);
            this.ResetBytesHeard = this.ResetBytesHeard.MyContat(this.ProtocolVision);
            //---------end
        }

        /// <summary>
        /// 设备ID
        /// </summary>
        public byte[] DeviceID
        {
            // Write-only; the formatted result is read through DeviceIDString.
            set
            {
                // Reads the four bytes as an unsigned integer in the machine's byte order and
                // prints eight hex digits. On a little-endian machine, bytes 78 56 34 12 give
                // "0x12345678". An array shorter than four bytes makes BitConverter throw.
                this.deviceID = "0x" + System.BitConverter.ToUInt32(value, 0).ToString("X8");
            }
        }

        /// <summary>
        ///设备Alias name
        /// </summary>
        public byte[] DeviceAliasName
        {
            set
            {
                // Decodes the 32-byte field as UTF-8 and removes every NUL character, so the zero
                // padding after the name disappears. NULs inside the text are removed as well.
                this.deviceAliasName = Encoding.UTF8.GetString(value).Replace("\0", "");
            }
        }

        /// <summary>
        /// 软件版本生成日期
        /// </summary>
        public byte[] SoftWareDate
        {
            set
            {
                // Uses the same UTF-8 decode and NUL removal as the other text fields. The 16-byte
                // date is kept as text and is never parsed into a date.
                this.softWareDate = System.Text.Encoding.UTF8.GetString(value).Replace("\0", "");
            }
        }

        /// <summary>
        /// 设备MAC地址
        /// </summary>
        public byte[] MAC
        {
            get { return this.mAC; }
            set
            {
                // Keeps the raw bytes for outgoing packets and the formatted text for display.
                // Every command appends mAC to its packet and compares it with bytes 24 to 29 of
                // the reply.
                this.mAC = value;
                this.mACString = BytesToolsHelper.MyMACToString(value);
            }
        }

        /// <summary>
        ///设备硬件版本
        /// </summary>
        public byte[] HardWareVersion
        {
            set
            {
                // Removes NUL padding from the 16-byte hardware version field read out of the scan
                // reply.
                this.hardWareVersionString = System.Text.Encoding.UTF8.GetString(value).Replace("\0", "");
            }
        }

        /// <summary>
        /// 设备软件版本
        /// </summary>
        public byte[] SoftWareVersion
        {
            set
            {
                // Removes NUL padding from the 16-byte software version field, which is handled
                // the same way as the hardware version.
                this.softWareVersionString = System.Text.Encoding.UTF8.GetString(value).Replace("\0", "");
            }
        }

        /// <summary>
        ///设备名字
        /// </summary>
        public byte[] DeviceName
        {
            set
            {
                // Datas fills this from reply bytes 24 to 55, and NameString shows the result.
                this.deviceName = System.Text.Encoding.UTF8.GetString(value).Replace("\0", "");
            }
        }

        /// <summary>
        /// 通讯协议版本
        /// </summary>
        public byte[] ProtocolVer
        {
            set
            {
                // Stores only the formatted string. Datas compares it with Ver as soon as it has
                // been set.
                this.protocolVer = BytesToolsHelper.MyVerToString(value);
            }

        }


        /// <summary>
        /// 设备IPde字节信息
        /// </summary>
        public byte[] IP 
        {
            get
            {
                return this.iP;
            }
            set
            {
                this.iP = value;
                // Formats the address with the same MyVerToString helper used for versions. The
                // IPString setter parses text back with MyStringToVersion, so the two helpers have
                // to agree on the text format.
                this.iPString = BytesToolsHelper.MyVerToString(value);
            }
        }

        /// <summary>
        /// 设备Getway的字节信息
        /// </summary>
        public byte[] Getway
        {
            get
            {
                return this.getway;
            }
            set
            {
                this.getway = value;
                // Keeps the gateway bytes for the configuration packet and the formatted text for
                // GetwayString.
                this.getwayString = BytesToolsHelper.MyVerToString(value);
            }

        }


        /// <summary>
        /// 设备子网掩码
        /// </summary>
        public byte[] Subnet
        {
            get
            {
                return  this.subnet;
            }
            set
            {
                this.subnet=value;
                // Keeps the subnet bytes for the configuration packet and the text for
                // SubnetString, formatted with the same helper as IP.
                this.subnetString = BytesToolsHelper.MyVerToString(value);
            }

        }
        /// <summary>
        /// 设备DNSServerIP
        /// </summary>
        public byte[] DNSServerIP
        {
            get
            {
                return this.dNSServerIP;
            }
            set
            {
                this.dNSServerIP = value;
                // Keeps the primary DNS bytes, which are packed after the gateway in the
                // configuration packet.
                this.dNSServerIPString = BytesToolsHelper.MyVerToString(value);
            }

        }

        /// <summary>
        /// DNSServerIP_Spare
        /// </summary>
        public byte[] DNSServerIP_Spare
        {
            get
            {
                return this.dNSServerIP_Spare;
            }
            set
            {
                this.dNSServerIP_Spare = value;
                // Keeps the spare DNS bytes, the last address field packed before the DHCP bytes.
                this.dNSServerIP_SpareString = BytesToolsHelper.MyVerToString(value);
            }

        }

        /// <summary>
        /// DHCP
        /// </summary>
        public byte[] Enable_DHCPBytes
        {
            get
            {
                // Always returns four bytes with the flag in the first one: true gives 01 00 00 00
                // and false gives 00 00 00 00. These bytes are the last field before the CRC in
                // the configuration packet.
                return new byte[] { (byte)(Enable_DHCP?1:0), 0,0,0};
            }
        }

        /// <summary>
        /// 设备ID,用于显示
        /// </summary>
        public string DeviceIDString
        {
            get
            {
                return this.deviceID;
            }
        }

        /// <summary>
        /// 设备自定义名字
        /// </summary>
        public string DeviceAliasNameString
        {
            get
            {
                return this.deviceAliasName;
            }
        }

        /// <summary>
        /// 软件日期
        /// </summary>
        public string SoftWareDateString
        {
            get
            {
                return this.softWareDate;
            }
        }

        /// <summary>
        /// 自定义名字,用于显示
        /// </summary>
        public string NameString
        {
            get
            {
                // The name shown here is the text from bytes 24 to 55 of the scan reply, which
                // Datas reads as the device model.
                return this.deviceName;
            }
        }

        /// <summary>
        ///协议版本
        /// </summary>
        public string ProtocolVerString
        {
            get
            {
                return protocolVer;
            }
        }

        /// <summary>
        /// MAC,用于显示
        /// </summary>
        public string MACString
        {
            get
            {
                return this.mACString;
            }
        }

        /// <summary>
        /// 硬件版本
        /// </summary>
        public string HardWareVersionString
        {
            get
            {
                return this.hardWareVersionString;
            }
        }

        /// <summary>
        /// 软件版本
        /// </summary>
        public string SoftWareVersionString
        {
            get
            {
                return this.softWareVersionString;
            }
        }


        /// <summary>
        /// 配置临时IP地址
        /// </summary>
        public string IPString
        {
            get
            {
                return iPString;
            }
            set
            {
                try
                {
                    // Parses first and stores the text only afterwards. If MyStringToVersion
                    // throws, neither iP nor iPString changes, and the exception goes to the scan
                    // page log instead of reaching the binding.
                    iP = BytesToolsHelper.MyStringToVersion(value);
                    iPString = value;
                }
                catch(Exception E)
                {
                    this._scanModuleViewModel.NewLogDataItem = new LogDataItem{ Logtype=LogType.error,Message=E.ToString()};
                }
                
            }
        }


        /// <summary>
        /// 配置子网掩码
        /// </summary>
        public string SubnetString
        {
            get
            {
                return subnetString;
            }
            set
            {
                try
                {
                    // Uses the same parse-then-store rule as IPString: text that cannot be parsed
                    // leaves the old subnet bytes and text in place.
                    subnet = BytesToolsHelper.MyStringToVersion(value);
                    subnetString = value;
                }
                catch( Exception E)
                {
                    this._scanModuleViewModel.NewLogDataItem = new LogDataItem { Logtype = LogType.error, Message = E.ToString() };
                }
               
            }

        }

        /// <summary>
        /// 配置网关
        /// </summary>
        public string GetwayString
        {
            get
            {
                return getwayString;
            }
            set
            {
                try
                {
                    // Text that cannot be parsed leaves getway and getwayString unchanged, so the
                    // next configuration packet still carries the old gateway.
                    getway = BytesToolsHelper.MyStringToVersion(value);
                    getwayString = value;
                }
                catch (Exception E)
                {
                    this._scanModuleViewModel.NewLogDataItem = new LogDataItem { Logtype = LogType.error, Message = E.ToString() };
                }
                
            }

        }

        /// <summary>
        /// 配置DNSServerIP
        /// </summary>
        public string DNSServerIPString
        {
            get
            {
                return dNSServerIPString;
            }
            set
            {
                try
                {
                    // If parsing fails, the primary DNS keeps its previous bytes and text, and the
                    // exception text is logged.
                    dNSServerIP = BytesToolsHelper.MyStringToVersion(value);
                    dNSServerIPString = value;
                }
                catch(Exception E)
                {
                    this._scanModuleViewModel.NewLogDataItem = new LogDataItem { Logtype = LogType.error, Message = E.ToString() };
                }
               
            }

        }

        /// <summary>
        /// 配置DNSServerIP_Spare
        /// </summary>
        public string DNSServerIP_SpareString
        {
            get
            {
                return dNSServerIP_SpareString;
            }
            set
            {
                try
                {
                    // If parsing fails, the spare DNS keeps its previous bytes and text, and the
                    // exception text is logged.
                    dNSServerIP_Spare = BytesToolsHelper.MyStringToVersion(value);
                    dNSServerIP_SpareString = value;
                }
                catch(Exception E)
                {
                    this._scanModuleViewModel.NewLogDataItem = new LogDataItem { Logtype = LogType.error, Message = E.ToString() };
                }
                
            }

        }

        /// <summary>
        /// DHCP
        /// </summary>
        public bool Enable_DHCP
        {
            get
            {
                return enable_DHCP;
            }
            set
            {
                // A plain field write. Enable_DHCPBytes reads this value when the configuration
                // packet is built.
                enable_DHCP = value;
            }
        }




        /// <summary>
        /// 设备数据标
        /// </summary>
        public byte[] Datas
        {
            set
            {
                byte[] values = value;
                
                // Only a 172-byte reply is accepted. Any other length throws before a single field
                // is touched, so the previous values stay in place.
                if (values.Length != 172)
                {
                    throw new Exception(string.Format(LanguageSetting.AIOStringInfo.ErrDataLength, 172.ToString(), value.Length.ToString()));
                }

                //数据CRC检查
                byte[] crc = CRC.CRC16(BytesToolsHelper.MyByteTakeSpecial(values, 0, 170));
                // Computes CRC16 over bytes 0 to 169 and compares it with bytes 170 and 171 as
                // received. On a mismatch, both the received and the computed bytes go into the
                // error text.
                if (!BytesToolsHelper.ByteEquals(crc, BytesToolsHelper.MyByteTakeSpecial(values, 170, 2)))
                {
                    throw new Exception(string.Format(LanguageSetting.AIOStringInfo.CRCError, values[170], values[171], crc[0], crc[1]));
                }

                //通讯版本
                this.ProtocolVer = BytesToolsHelper.MyByteTakeSpecial(values, 20, 4).Reverse().ToArray();
                // The reply's version (bytes 20 to 23, reversed and formatted) must equal Ver.
                // Otherwise this throws after ProtocolVer has already been overwritten but before
                // any later field changes.
                if (ProtocolVerString != Ver)
                {
                    throw new Exception(string.Format(LanguageSetting.AIOStringInfo.ProtocolVersionNotMatch, ProtocolVerString, Ver));
                }

                //设备型号
                this.DeviceName = BytesToolsHelper.MyByteTakeSpecial(values, 24, 32);

                //设备ID
                this.DeviceID = BytesToolsHelper.MyByteTakeSpecial(values, 56, 4);

                //自定义名字
                this.DeviceAliasName = BytesToolsHelper.MyByteTakeSpecial(values, 60, 32);

                //硬件版本
                this.HardWareVersion = BytesToolsHelper.MyByteTakeSpecial(values, 92, 16);

                //软件版本
                this.SoftWareVersion = BytesToolsHelper.MyByteTakeSpecial(values, 108, 16);

                //软件版本生成日期
                this.SoftWareDate = BytesToolsHelper.MyByteTakeSpecial(values, 124, 16);

                //MAC
                this.MAC = BytesToolsHelper.MyByteTakeSpecial(values, 140, 6);

                //IP
                this.IP = BytesToolsHelper.MyByteTakeSpecial(values, 146, 4);

                //Subnet
                this.Subnet = BytesToolsHelper.MyByteTakeSpecial(values, 150, 4);

                //Getway
                this.Getway = BytesToolsHelper.MyByteTakeSpecial(values, 154, 4);

                //DNSServerIP
                this.DNSServerIP = BytesToolsHelper.MyByteTakeSpecial(values, 158, 4);

                //DNSServerIP_Spare
                this.DNSServerIP_Spare = BytesToolsHelper.MyByteTakeSpecial(values, 162, 4);

                //DHCP
                if (values[166] == 0x01)
                {
                    // Only the exact byte 0x01 at offset 166 turns DHCP on. Any other value, such
                    // as 0x02 or 0xFF, turns it off.
                    this.Enable_DHCP = true;
                }
                else
                {
                    this.Enable_DHCP = false;
                }
            }
        }


        /// <summary>
        /// Declared async void so it can serve as a RelayCommand action. The Progress object is
        /// created here on the calling thread, so when the command is invoked from the UI, the
        /// ProgressChanged handler runs on the UI thread and not on the worker task.
        /// </summary>
        private async void DoOnLightCommand()
        {
            //路由事件
            Progress<LogDataItem> statuMessage = new Progress<LogDataItem>();
            // Forwards every status item to the scan page's NewLogDataItem property.
            statuMessage.ProgressChanged += (s, message) =>
            {
                this._scanModuleViewModel.NewLogDataItem = message;
            };
            //-----------end

            await OnLightCommandAsync(statuMessage);
        }

        /// <summary>
        /// 亮灯命令
        /// </summary>
        /// <returns></returns>
        private Task OnLightCommandAsync(IProgress<LogDataItem> ProcessState)
        {
            // Runs the blocking send and receive on a thread-pool task. Every exception is caught
            // inside the task and reported, so the awaited task completes without faulting.
            Task task = Task.Factory.StartNew(() =>
              {
                  try
                  {
                      ProcessState.Report(new LogDataItem { Logtype = LogType.message, Message = LanguageSetting.AIOStringInfo.Executing });
                      //构造报文
                      {
                          // The packet is rebuilt from empty on every press, so bytes from an
                          // earlier run are never reused.
                          this.LightCommandBytes = new byte[0];


                          this.LightCommandBytes = this.LightCommandBytes.Concat(LightCommandBytesHeard).ToArray();

                          // The MAC comes from the last Datas call. If Datas was never set, mAC is
                          // null, Concat throws, and the catch below reports the exception.
                          this.LightCommandBytes = this.LightCommandBytes.Concat(mAC).ToArray();

                          // The CRC16 of the header and MAC is appended last, so a packet is
                          // header, MAC, then CRC.
                          this.LightCommandBytes = this.LightCommandBytes.Concat(CRC.CRC16(this.LightCommandBytes)).ToArray();
                      }


                      //发送
                      {
                          // Creates a fresh client bound to the scan page's local IP on an
                          // ephemeral port, so the broadcast leaves through that interface and the
                          // reply arrives on this socket.
                          _client = new UdpClient(new IPEndPoint(IPAddress.Parse(_scanModuleViewModel.LocalIP), 0));
                          // The endpoint is rebuilt on each run because Receive(ref _endpoint)
                          // below overwrites it with the address of the device that replied.
                          _endpoint = new IPEndPoint(IPAddress.Parse(ScanDeviceViewModel.BroadcastAddress), this.Port);

                          // Sent to the broadcast address, so any device that hears it gets the
                          // packet. The reply is matched to this device later by its MAC bytes.
                          this._client.Send(this.LightCommandBytes, this.LightCommandBytes.Length, this._endpoint);
                      }
                      #region 接收
                      {
                          // Receive is only called after Available reports queued data, so this
                          // 3000 ms timeout is just a ceiling for that one call. The waiting
                          // itself is done by the 1500 ms loop below.
                          this._client.Client.ReceiveTimeout = 3000;

                          DateTime now = DateTime.Now;
                          TimeSpan timeOfDay;
                          DataErrorType dataErrorType = new DataErrorType { Basic = DataErrorBasicType.DataRight };
                          byte[] datas = new byte[0];
                          while (true)
                          {
                              // Each pass opens a new 1500 ms window and polls Available until a
                              // datagram is queued or the window ends.
                              now = DateTime.Now;
                              timeOfDay = DateTime.Now - now;
                              while (timeOfDay.TotalMilliseconds < 1500 && this._client.Available == 0)
                              {
                                  timeOfDay = DateTime.Now - now;
                              }

                              datas = new byte[0];
                              // If nothing arrived within the window, the search ends and
                              // dataErrorType keeps the result of the last datagram that was
                              // checked.
                              if ( _client.Available <= 0)
                              {
                                  break;
                              }
                              //提取数据
                              datas = this._client.Receive(ref _endpoint);

                              //数据基础检查
                              dataErrorType = DeviceUpLoadPacket.DataBasicCheck(datas, 26396, LanguageSetting.AIOStringInfo.Lighting);
                              // A datagram that fails the basic check is skipped, and the loop
                              // waits up to another 1500 ms for the next one, so stray broadcast
                              // traffic does not end the wait.
                              if (dataErrorType.Basic == DataErrorBasicType.DataRight)
                              {
                                  break;
                              }
                          }

                          //数据检查
                          if (dataErrorType.Basic != DataErrorBasicType.DataRight)
                          {
                              // Every exit path closes the client before returning, since the next
                              // command creates a new one.
                              ProcessState.Report(new LogDataItem { Logtype = LogType.error, Message = LanguageSetting.AIOStringInfo.NoResponse } );
                              _client.Close();
                              return;
                          }

                          //应用层头数据检查
                          dataErrorType = DeviceUpLoadPacket.AppLayerHeaderCheck();
                          // AppLayerHeaderCheck is given no packet, so it comes after the
                          // DataBasicCheck call that accepted the datagram on the same
                          // DeviceUpLoadPacket.
                          if (dataErrorType.Basic != DataErrorBasicType.DataRight)
                          {
                              ProcessState.Report(new LogDataItem { Logtype = LogType.error, Message = dataErrorType.ErrorCode });
                              _client.Close();
                              return;
                          }
                          //数据长度检查
                          if (datas.Length != 32)
                          {
                              // A light reply must be exactly 32 bytes. The MAC check below reads
                              // bytes 24 to 29 of it.
                              ProcessState.Report(new LogDataItem { Logtype = LogType.error, Message =string.Format(LanguageSetting.AIOStringInfo.DataLengtcNotMatchNotMatch,"32",datas.Length.ToString())  });
                              _client.Close();
                              return;
                          }

                          //计算的MAC和目标mac是否一致
                          if (!mAC.ByteEquals(datas.MyByteTakeSpecial(24, 6)))
                          {
                              // The reply carries a different MAC, meaning another device
                              // answered. The received MAC is shown in brackets in the log.
                              ProcessState.Report(new LogDataItem { Logtype = LogType.error, Message = LanguageSetting.AIOStringInfo.LightFail + LanguageSetting.AIOStringInfo.MACError + "(" + datas.MyByteTakeSpecial(24, 6).MyMACToString() + ")" });
                              _client.Close();
                              return;
                          }

                          // A success item is reported only after the length and MAC checks have
                          // both passed.
                          ProcessState.Report(new LogDataItem { Logtype = LogType.message, Message = LanguageSetting.AIOStringInfo.LightSuccess });

                          _client.Close();
                      }
                      #endregion
                  }
                  catch(Exception E)
                  {
                      // Errors from LocalIP parsing, socket calls or packet building all end here
                      // and are logged as error items with the full exception text.
                      ProcessState.Report(new LogDataItem { Logtype = LogType.error, Message = E.ToString() });
                  }

              });

            // StartNew has already started the task, so the caller only awaits it.
            return task;
        }

        /// <summary>
        /// Routes status items the same way as DoOnLightCommand, then awaits the configuration
        /// task.
        /// </summary>
        async private void DoOnConfigNetCommand()
        {
            //路由事件
            Progress<LogDataItem> statuMessage = new Progress<LogDataItem>();
            statuMessage.ProgressChanged += (s, message) =>
            {
                // Each status item reported by the worker is set on the scan page's log property.
                this._scanModuleViewModel.NewLogDataItem = message;
            };
            //-----------end
            await OnConfigNetCommandAsync(statuMessage);
        }


        /// <summary>
        /// 配置网络命令
        /// </summary>
        /// <returns></returns>
        private Task OnConfigNetCommandAsync(IProgress<LogDataItem> ProcessState)
        {
            // Runs on a thread-pool task like the light command, but the packet also carries the
            // network settings.
            Task task = Task.Factory.StartNew(() =>
            {
                try
                {
                    ProcessState.Report(new LogDataItem { Logtype = LogType.message, Message = LanguageSetting.AIOStringInfo.Executing });
                    //构造报文
                    {
                        // Starts from an empty array on every run, so the packet always reflects
                        // the byte fields as they are now.
                        this.ConfigNettCommandBytes = new byte[0];

                        this.ConfigNettCommandBytes = this.ConfigNettCommandBytes.Concat(ConfigNettCommandBytesHeard).ToArray();

                        this.ConfigNettCommandBytes = this.ConfigNettCommandBytes.Concat(mAC).ToArray();

                        // These lines set the field order on the wire: IP, Subnet, Getway,
                        // DNSServerIP, DNSServerIP_Spare, then DHCP. Reordering them changes the
                        // packet. Each field holds whatever Datas or the string setters stored
                        // last.
                        this.ConfigNettCommandBytes = this.ConfigNettCommandBytes.Concat(IP).ToArray();
                        this.ConfigNettCommandBytes = this.ConfigNettCommandBytes.Concat(Subnet).ToArray();
                        this.ConfigNettCommandBytes = this.ConfigNettCommandBytes.Concat(Getway).ToArray();
                        this.ConfigNettCommandBytes = this.ConfigNettCommandBytes.Concat(DNSServerIP).ToArray();
                        this.ConfigNettCommandBytes = this.ConfigNettCommandBytes.Concat(DNSServerIP_Spare).ToArray();
                        // Adds the four DHCP bytes from Enable_DHCPBytes, which is the last data
                        // field before the CRC.
                        this.ConfigNettCommandBytes = this.ConfigNettCommandBytes.Concat(Enable_DHCPBytes).ToArray();         
                        // The CRC16 covers everything before it, from the header through the DHCP
                        // bytes.
                        this.ConfigNettCommandBytes = this.ConfigNettCommandBytes.Concat(CRC.CRC16(this.ConfigNettCommandBytes)).ToArray();
                    }


                    //发送
                    {
                        // A new client on the scan page's local IP, replacing the one from any
                        // earlier command.
                        _client = new UdpClient(new IPEndPoint(IPAddress.Parse(_scanModuleViewModel.LocalIP), 0));
                        // Rebuilt because the Receive call below overwrites _endpoint with the
                        // sender's address.
                        _endpoint = new IPEndPoint(IPAddress.Parse(ScanDeviceViewModel.BroadcastAddress), this.Port);

                        // Broadcasts the configuration. Whether it applies to this device is
                        // decided by the device, and the reply is checked below by MAC and result
                        // code.
                        this._client.Send(this.ConfigNettCommandBytes, this.ConfigNettCommandBytes.Length, this._endpoint);
                    }
                    #region 接收
                    {
                        // Caps the single Receive call. The 1500 ms polling loop below decides how
                        // long to wait.
                        this._client.Client.ReceiveTimeout = 3000;

                        DateTime now = DateTime.Now;
                        TimeSpan timeOfDay;
                        DataErrorType dataErrorType = new DataErrorType { Basic = DataErrorBasicType.DataRight };
                        byte[] datas = new byte[0];
                        while (true)
                        {
                            now = DateTime.Now;
                            timeOfDay = DateTime.Now - now;
                            // Polls until a datagram is queued or 1500 ms have passed since this
                            // pass began.
                            while (timeOfDay.TotalMilliseconds < 1500 && this._client.Available == 0)
                            {
                                timeOfDay = DateTime.Now - now;
                            }

                            datas = new byte[0];
                            // No datagram arrived in this window, so the search stops.
                            if (_client.Available <= 0)
                            {
                                break;
                            }
                            //提取数据
                            datas = this._client.Receive(ref _endpoint);

                            //数据基础检查
                            dataErrorType = DeviceUpLoadPacket.DataBasicCheck(datas, 26395, LanguageSetting.AIOStringInfo.Download);
                            // Stops at the first datagram that passes the basic check; any other
                            // datagram is dropped and the wait starts over.
                            if (dataErrorType.Basic == DataErrorBasicType.DataRight)
                            {
                                break;
                            }
                        }

                        //数据检查
                        if (dataErrorType.Basic != DataErrorBasicType.DataRight)
                        {
                            // Logs NoResponse when the basic check on the last received datagram
                            // did not pass.
                            ProcessState.Report(new LogDataItem { Logtype = LogType.error, Message = LanguageSetting.AIOStringInfo.NoResponse });
                            _client.Close();
                            return;
                        }

                        //应用层头数据检查
                        dataErrorType = DeviceUpLoadPacket.AppLayerHeaderCheck();
                        // Checks the application-layer header on the same checker that just
                        // accepted the datagram.
                        if (dataErrorType.Basic != DataErrorBasicType.DataRight)
                        {
                            ProcessState.Report(new LogDataItem { Logtype = LogType.error, Message = dataErrorType.ErrorCode });
                            _client.Close();
                            return;
                        }

                        //数据长度检查
                        if (datas.Length != 36)
                        {
                            // A configuration reply must be exactly 36 bytes, four more than the
                            // light and restart replies, because it also holds the result code
                            // read at offset 30.
                            ProcessState.Report(new LogDataItem { Logtype = LogType.error, Message = string.Format(LanguageSetting.AIOStringInfo.DataLengtcNotMatchNotMatch, "36", datas.Length.ToString()) }) ;
                            _client.Close();
                            return;
                        }

                        //计算的MAC和目标mac是否一致
                        if (!mAC.ByteEquals(datas.MyByteTakeSpecial(24, 6)))
                        {
                            // A reply from another MAC is reported with that MAC in brackets, and
                            // the configuration is treated as failed.
                            ProcessState.Report(new LogDataItem { Logtype = LogType.error, Message = LanguageSetting.AIOStringInfo.ConfigNetFail + LanguageSetting.AIOStringInfo.MACError + "(" + datas.MyByteTakeSpecial(24, 6).MyMACToString() + ")" });
                            _client.Close();
                            return;
                        }

                        //检查配置结果
                        if (BitConverter.ToUInt32(datas, 30) != 0)
                        {

                            // Any non-zero value in bytes 30 to 33 means failure. For display, the
                            // four bytes are reversed before conversion, so on a little-endian
                            // machine bytes 01 00 00 00 fail the check and are shown as
                            // 0x01000000.
                            ProcessState.Report(new LogDataItem { Logtype = LogType.error, Message = LanguageSetting.AIOStringInfo.ConfigNetFail + "0x" + BitConverter.ToUInt32(datas.MyByteTakeSpecial(30, 4).Reverse().ToArray(), 0).ToString("X8") });
                            _client.Close();
                            return;
                        }
                        else
                        {
                            // Success is reported only when the result code is zero and both the
                            // length and MAC checks have passed.
                            ProcessState.Report(new LogDataItem { Logtype = LogType.message, Message = LanguageSetting.AIOStringInfo.ConfigNetSuccess });
                        }
                        _client.Close();

                    }
                    #endregion

                }
                catch (Exception E)
                {
                    // Any exception from building, sending or checking ends here and is logged
                    // with the full exception text.
                    ProcessState.Report(new LogDataItem { Logtype = LogType.message, Message = E.ToString() });
                }

            });

            return task;
        }


        /// <summary>
        /// Routes status items to the scan page and awaits the restart task, the same way as the
        /// other two commands.
        /// </summary>
        async private void DoOnResetCommand()
        {
            //路由事件
            Progress<LogDataItem> statuMessage = new Progress<LogDataItem>();
            statuMessage.ProgressChanged += (s, message) =>
            {
                // Every reported item replaces the scan page's NewLogDataItem.
                this._scanModuleViewModel.NewLogDataItem = message;
            };
            //-----------end

            await OnResetCommandAsync(statuMessage);
        }

        /// <summary>
        ///重启命令
        /// </summary>
        /// <returns></returns>
        private Task OnResetCommandAsync(IProgress<LogDataItem> ProcessState)
        {
            // Follows the same send-and-wait pattern as the light command, using the restart
            // header instead.
            Task task = Task.Factory.StartNew(() =>
            {
                try
                {
                    ProcessState.Report(new LogDataItem { Logtype = LogType.message, Message = LanguageSetting.AIOStringInfo.Executing });
                    //构造报文
                    {
                        // The packet is rebuilt from empty on each press, then made from header,
                        // MAC and CRC.
                        this.ResetBytes = new byte[0];


                        this.ResetBytes = this.ResetBytes.Concat(this.ResetBytesHeard).ToArray();

                        this.ResetBytes = this.ResetBytes.Concat(mAC).ToArray();

                        // The CRC16 of the header and MAC is appended last, as in the light
                        // packet.
                        this.ResetBytes = this.ResetBytes.Concat(CRC.CRC16(this.ResetBytes)).ToArray();
                    }


                    //发送
                    {
                        // Creates a new client bound to the local IP on an ephemeral port for this
                        // command's broadcast and its reply.
                        _client = new UdpClient(new IPEndPoint(IPAddress.Parse(_scanModuleViewModel.LocalIP), 0));
                        // Rebuilt because an earlier Receive may have replaced _endpoint with a
                        // device address.
                        _endpoint = new IPEndPoint(IPAddress.Parse(ScanDeviceViewModel.BroadcastAddress), this.Port);

                        // The restart request goes to every listening device, and only the reply's
                        // MAC ties it to this one.
                        this._client.Send(this.ResetBytes, this.ResetBytes.Length, this._endpoint);
                    }
                    #region 接收
                    {
                        // Caps the one blocking Receive call that happens after data is known to
                        // be queued.
                        this._client.Client.ReceiveTimeout = 3000;

                        DateTime now = DateTime.Now;
                        TimeSpan timeOfDay;
                        DataErrorType dataErrorType = new DataErrorType { Basic = DataErrorBasicType.DataRight };
                        byte[] datas = new byte[0];
                        while (true)
                        {
                            now = DateTime.Now;
                            timeOfDay = DateTime.Now - now;
                            // Polls until a datagram is queued or 1500 ms have passed in this
                            // pass.
                            while (timeOfDay.TotalMilliseconds < 1500 && this._client.Available == 0)
                            {
                                timeOfDay = DateTime.Now - now;
                            }

                            datas = new byte[0];
                            // Ends the search when the window closes with nothing queued.
                            if (_client.Available <= 0)
                            {
                                break;
                            }
                            //提取数据
                            datas = this._client.Receive(ref _endpoint);

                            //数据基础检查
                            dataErrorType = DeviceUpLoadPacket.DataBasicCheck(datas, 26397, LanguageSetting.AIOStringInfo.ReStart);
                            // Accepts the first datagram that passes the basic check for the
                            // restart reply; anything else is skipped.
                            if (dataErrorType.Basic == DataErrorBasicType.DataRight)
                            {
                                break;
                            }
                        }

                        //数据检查
                        if (dataErrorType.Basic != DataErrorBasicType.DataRight)
                        {
                            // Logs NoResponse when the last datagram checked did not pass the
                            // basic check.
                            ProcessState.Report(new LogDataItem { Logtype = LogType.error, Message = LanguageSetting.AIOStringInfo.NoResponse });
                            _client.Close();
                            return;
                        }

                        //应用层头数据检查
                        dataErrorType = DeviceUpLoadPacket.AppLayerHeaderCheck();
                        // The header check must follow the basic check on the same
                        // DeviceUpLoadPacket.
                        if (dataErrorType.Basic != DataErrorBasicType.DataRight)
                        {
                            ProcessState.Report(new LogDataItem { Logtype = LogType.error, Message = dataErrorType.ErrorCode });
                            _client.Close();
                            return;
                        }

                        //数据长度检查
                        if (datas.Length != 32)
                        {
                            // A restart reply must be exactly 32 bytes, the same as a light reply.
                            ProcessState.Report(new LogDataItem { Logtype = LogType.error, Message = string.Format(LanguageSetting.AIOStringInfo.DataLengtcNotMatchNotMatch, "32", datas.Length.ToString()) });
                            _client.Close();
                            return;
                        }

                        //计算的MAC和目标mac是否一致
                        if (!mAC.ByteEquals(datas.MyByteTakeSpecial(24, 6)))
                        {
                            // Another device answered, so its MAC is logged and the restart is
                            // reported as failed.
                            ProcessState.Report(new LogDataItem { Logtype = LogType.error, Message = LanguageSetting.AIOStringInfo.RestartFail + LanguageSetting.AIOStringInfo.MACError + "(" + datas.MyByteTakeSpecial(24, 6).MyMACToString() + ")" });
                            _client.Close();
                            return;
                        }

                        // Success means only that this device's 32-byte acknowledgement arrived.
                        // Nothing here waits for the device to come back up.
                        ProcessState.Report(new LogDataItem { Logtype = LogType.message, Message = LanguageSetting.AIOStringInfo.RestartSuccess });

                        _client.Close();

                    }
                    #endregion
                }
                catch (Exception E)
                {
                    // Any exception is logged as an error item, and the task still completes
                    // normally.
                    ProcessState.Report(new LogDataItem { Logtype = LogType.error, Message = E.ToString() });
                }

            });

            // The task has already started, and DoOnResetCommand awaits it.
            return task;
        }

    }
}
