/*
 * Drives the device scan dialog. The scan command disables the button, runs a background task that
 * binds a UdpClient to the chosen local IP, sends one prebuilt scan command to BroadcastAddress on
 * port 8967 and then 64321, and collects every reply that passes both checks of
 * ScanDeviceUpLoadPacket as a ScanInfo. Progress and errors travel back through an IProgress into
 * NewLogDataItem, which updates the status line and the capped log list. The view pushes the grid
 * selection in through GetSelectScanInfoItems, and the OK, Cancel and update commands act on that
 * selection.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GSDPro;
using LanguageSetting;
using JaltaRix.View;
using BoxPconn.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace JaltaRix.ViewModel
{
    public class ScanDeviceViewModel : ViewModelBase 
    {
        public ScanDeviceViewModel()
        {

            // The scan bytes are finished here, after the field initialisers of ScanCommandBytes
            // and ProtocolVision have run: ProtocolVision is added through MyContat, then a CRC16
            // of all bytes so far is appended, so the CRC must be the last step.
            ScanCommand = new RelayCommand(DoScanCommandAsync);

            //扫描命令
            ScanCommandBytes = ScanCommandBytes.MyContat(ProtocolVision);
            ScanCommandBytes = ScanCommandBytes.Concat(CRC.CRC16(ScanCommandBytes)).ToArray();
        }


        #region 定义

        private bool _isCh;
        /// <summary>
        /// 语言
        /// </summary>
        public bool isCh
        {
            get { return _isCh; }
            set {
                _isCh = value;
                // Setting isCh is the only place that creates DeviceUpLoadPacket, so it must be
                // set before a scan; otherwise each reply fails inside the per-packet catch of
                // OnScan.
                DeviceUpLoadPacket = new ScanDeviceUpLoadPacket();
            }
        }
        /// <summary>
        /// 关闭对话框
        /// </summary>
        private bool? dialogResult;
        /// <summary>
        /// 关闭对话框
        /// </summary>
        public bool? DialogResult
        {
            get { return dialogResult; }
            set
            {
                dialogResult = value;
                // Raises the change notification for the view to observe; OKCommand sets true and
                // CancelCommand sets false.
                RaisePropertyChanged("DialogResult");
            }
        }
        /// <summary>
        /// 日志文件
        /// </summary>
        private ObservableCollection<LogDataItem> logs = new ObservableCollection<LogDataItem>();
        /// <summary>
        /// 日志文件 供UI访问
        /// </summary>
        public ObservableCollection<LogDataItem> Logs
        {
            get { return logs; }
        }
        public void AddLog(string message, LogType type)
        {
            // Trims the oldest entry only when there are more than 500, so once full the list
            // holds 501: at 501 entries one is removed and one added.
            if (logs.Count > 500)
            {
                logs.RemoveAt(0);
            }
            // Each entry is prefixed with the local time, formatted with a 12-hour hour field and
            // milliseconds.
            logs.Add(new LogDataItem { Message = DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss fff   ")+message, Logtype = type });

        }
        /// <summary>
        /// 给日志传值
        /// </summary>
        public LogDataItem NewLogDataItem
        {
            set
            {
                // Write-only entry point for progress reports: updates the status line and appends
                // to the log in one step.
                StatuMessage = value.Message;
                AddLog(value.Message, value.Logtype);
            }
        }
        /// <summary>
        /// 状态栏信息
        /// </summary>
        private string statuMessage;
        /// <summary>
        /// 状态栏信息
        /// </summary>
        public string StatuMessage
        {
            get { return statuMessage; }
            set
            {
                statuMessage = value;
                RaisePropertyChanged("StatuMessage");
            }
        }
        /// <summary>
        /// Appended to the scan command in the constructor.
        /// </summary>
        public readonly byte[] ProtocolVision = new byte[] { 0x00, 0x00, 0x00, 0x01 };
        /// <summary>
        /// 本地IP地址
        /// </summary>
        private string localIP = "0.0.0.0";

        /// <summary>
        /// 本地IP地址
        /// </summary>
        public string LocalIP
        {
            get { return localIP; }
            set
            {
                localIP = value;
                RaisePropertyChanged("LocalIP");
            }
        }

        public string SearchDevice
        {
            get { return AIOStringInfo.Searching; }
        }

        public string OK
        {
            get { return AIOStringInfo.Upload; }
        }
        public string Cancel
        {
            get { return AIOStringInfo.Cancel; }
        }
        public string Update
        {
            get { return AIOStringInfo.Update; }
        }
        public string NetWorkCard
        {
            get { return AIOStringInfo.NetworkCard; }
        }
        public string State
        {
            get { return AIOStringInfo.State; }
        }
        private bool enableButton = true;

        public bool EnableButton
        {
            get { return enableButton; }
            set
            {
                enableButton = value;
                RaisePropertyChanged("EnableButton");
            }
        }
        private ObservableCollection<ScanInfo> scanInfos = new ObservableCollection<ScanInfo>();
        /// <summary>
        /// UI显示数据集合
        /// </summary>
        public ObservableCollection<ScanInfo> ScanInfos
        {
            get { return scanInfos; }
            set
            {
                scanInfos = value;
            }
        }
        public RelayCommand ScanCommand { get; set; }
        private byte[] ScanCommandBytes 
            = new byte[] { 0x0E, 0x00, 0x00, 0x00, 0x1A, 0x67, 0x00, 0x00, 0x04, 0x00, 0x00, 0x00 };
        /// <summary>
        /// Replaced at the start of each OnScan and overwritten by every Receive with the replying
        /// device's address.
        /// </summary>
        private IPEndPoint _endpoint = new IPEndPoint(IPAddress.Parse(BroadcastAddress), 8967);
        /// <summary>
        /// Where the scan and the per-device commands go: the broadcast address, or a loopback
        /// address where a station stand-in answers.
        /// </summary>
        public static string BroadcastAddress { get; set; } = "255.255.255.255";
        /// <summary>
        /// Created per scan in OnScanCommandAsync and used by OnScan on the same background task.
        /// </summary>
        private UdpClient _client;
        public RelayCommand OKCommand
        {
            get
            {
            
                // Each read of the property builds a new command; it sets DialogResult only when
                // at least one device is selected, otherwise it logs a warning.
                return new RelayCommand(() =>
                {
                    if ((SelectScanInfoItems?.Count > 0))
                    {
                        DialogResult = true;
                    }
                    else
                    {
                        NewLogDataItem = new LogDataItem() { Logtype = LogType.warning, Message = AIOStringInfo.PleaseSelectModule };
                    }
                });
            }
        }
        public RelayCommand CancelCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    DialogResult = false;
                });
            }
        }
        public RelayCommand UpdataCommand
        {
            get
            {

                return new RelayCommand(() =>
                {
                    if ((SelectScanInfoItems?.Count > 0))
                    {
                        foreach (ScanInfo si in SelectScanInfoItems)
                        {
                            // Sends one message per selected device carrying its IPString,
                            // delivered through the default Messenger to recipients registered for
                            // the "ShowUpdata" token.
                            Messenger.Default.Send(si.IPString, "ShowUpdata");
                        }
                    }  
                    else
                    {
                        NewLogDataItem = new LogDataItem() { Logtype = LogType.warning, Message = AIOStringInfo.PleaseSelectModule };
                    }
                });
            }

        }
        private ScanInfo selectScanInfoItem;

        public ScanInfo SelectScanInfoItem
        {
            get { return selectScanInfoItem; }
            set { selectScanInfoItem = value;
                RaisePropertyChanged("SelectScanInfoItem");
            }
        }
        private List<ScanInfo> selectScanInfoItems = new List<ScanInfo>();

        public List<ScanInfo> SelectScanInfoItems
        {
            get { return selectScanInfoItems; }
            set { selectScanInfoItems = value; }
        }
        /// <summary>
        /// 获取选择设备列表
        /// </summary>
        /// <param name="items"></param>
        public void GetSelectScanInfoItems(IList items)
        {
            // Replaces the list on each call, so it mirrors the grid's latest selection rather
            // than accumulating earlier ones.
            SelectScanInfoItems = new List<ScanInfo>();
            foreach (var item in items)//items 为指向数据源的引用 并非克隆copy副本，改变内容会直接修改数据源，==如果是使用数据绑定的SelectedItems属性，则不需要这一步，因为它已经是雷同于这样的操作结果了==
            {
                ScanInfo scanInfo = item as ScanInfo;
                SelectScanInfoItems.Add(scanInfo);
            }
        }

        #endregion
        #region 搜索

        private async void DoScanCommandAsync()
        {
            try
            {
                // The button stays disabled for the whole scan and is re-enabled in finally even
                // if the scan throws; any exception is swallowed.
                EnableButton = false;
                ScanInfos.Clear();
                // Progress is created here so its ProgressChanged handler runs on the context
                // captured at creation, normally the UI thread, letting reports from the
                // background task update bound properties.
                Progress<LogDataItem> pc = new Progress<LogDataItem>();
                pc.ProgressChanged += (s, statuMessage) => { NewLogDataItem = statuMessage; };
                // Results are gathered on the background task and only added to ScanInfos after
                // the await resumes.
                foreach (ScanInfo scanInfo in await OnScanCommandAsync(pc))
                {
                    ScanInfos.Add(scanInfo);
                }
           
            }
            catch (Exception)
            {
     
            }
            finally
            {
                EnableButton = true;
            }
        }
        /// <summary>
        /// 异步搜索设备
        /// </summary>
        /// <returns></returns>
        public Task<ObservableCollection<ScanInfo>> OnScanCommandAsync(IProgress<LogDataItem> ProcessState)
        {
            // 进度信息上报

            return Task<ObservableCollection<ScanInfo>>.Factory.StartNew(() =>
            {

          
            ObservableCollection<ScanInfo> infos = new ObservableCollection<ScanInfo>();

                try
            {
                // Without a selected local IP no socket is opened; the task ends with an empty
                // list and a warning.
                if(LocalIP == null|| LocalIP == "0.0.0.0")
                {
                    ProcessState.Report(new LogDataItem() { Logtype = LogType.warning, Message = AIOStringInfo.PleaseSelectNetworkCard });
                    return infos;
                }
           
                    ProcessState.Report(new LogDataItem() { Logtype = LogType.message, Message = LocalIP });
                        ProcessState.Report(new LogDataItem() { Logtype = LogType.message, Message = AIOStringInfo.Executing });
                        try
                        {
                            // Port 0 lets the system pick a free local port on the chosen address;
                            // a bind failure is rethrown with the CheckNetwork text and reported
                            // as an error by the outer catch.
                            _client = new UdpClient(new IPEndPoint(IPAddress.Parse(localIP), 0));
                        }
                        catch
                        {
                            throw new Exception(AIOStringInfo.CheckNetwork);
                        }
                        int count = 0;
                        // Both port scans add to the same list and count, so the final message
                        // reports the total over both ports.
                        OnScan(infos, ref count, 8967, ProcessState);
                    //多个端口扫描
                    OnScan(infos, ref count, 64321, ProcessState);
                        if (count != 0)
                        {
                            ProcessState.Report(new LogDataItem() { Logtype = LogType.message, Message = string.Format(AIOStringInfo.SearchFinish, count) });
                        }
                        else
                        {
                            ProcessState.Report(new LogDataItem() { Logtype = LogType.message, Message = AIOStringInfo.SearchNoDevice });
                        }
                        _client.Close();
                        return infos;
            }
            catch (Exception e)
            {
                // Every failure in the task becomes an error log entry, and whatever was found
                // before it is still returned.
                ProcessState.Report(new LogDataItem() { Logtype = LogType.error, Message = e.Message});
                return infos;
            }

        });
        }
        private void OnProgressChanged(object s, LogDataItem statuMessage)
        {
            NewLogDataItem = statuMessage;
        }
        /// <summary>
        /// 扫描设备事件
        /// </summary>
        public void OnScan(ObservableCollection<ScanInfo> infos, ref int count, int Port, IProgress<LogDataItem> ProcessState)
        {


            //使用指定端口
            _endpoint = new IPEndPoint(IPAddress.Parse(BroadcastAddress), Port);
            // ReceiveTimeout bounds each Receive call; the loops below only call Receive after
            // Available reports data.
            _client.Client.ReceiveTimeout = 3000;
            //发送搜索命令
            _client.Send(ScanCommandBytes, ScanCommandBytes.Length, _endpoint);

            // Polls Available in a busy loop for up to 1500 ms for the first reply; if none
            // arrives, data stays null and no device is found on this port.
            DateTime startTime = DateTime.Now;
            TimeSpan ts = DateTime.Now - startTime;
            //最多等待1500毫秒
            while (ts.TotalMilliseconds < 1500 && _client.Available == 0)
            {
                ts = DateTime.Now - startTime;
            }
            
            byte[] data = null;
            if (_client.Available > 0)
            {
                data = _client.Receive(ref _endpoint);
            }
            while (data != null)
            {
                try
                {
                    DataErrorType err;
                    // Each reply is checked as a response to command 0x671A; replies failing the
                    // transport check are dropped without a log entry, while application-header
                    // failures are logged.
                    err = DeviceUpLoadPacket.DataBasicCheck(data, 0x671A, AIOStringInfo.Search);

                    if (err.Basic == DataErrorBasicType.DataRight)
                    {
                        err = DeviceUpLoadPacket.AppLayerHeaderCheck();
                        if (err.Basic != DataErrorBasicType.DataRight)
                        {

                            ProcessState.Report(new LogDataItem() { Logtype = LogType.error, Message = err.ErrorCode });
                        }
                        else
                        {
                            ScanInfo info = new ScanInfo(this);
                            // Port records which of the two scanned ports this device answered on.
                            info.Port = Port;
                            try
                            {
                                // If assigning Datas throws, the device is neither added nor
                                // counted and the error is logged.
                                info.Datas = data;
              
                                infos.Add(info);
                                count++;
                            }
                            catch (Exception e)
                            {
                                ProcessState.Report(new LogDataItem() { Logtype = LogType.error, Message = e.Message });
                            }
                        }
                    }
                    // After each reply, waits up to 500 ms for the next; the loop ends at the
                    // first 500 ms window with nothing pending.
                    data = null;
                     startTime = DateTime.Now;
                     ts = DateTime.Now - startTime;
                    //最多等待500毫秒
                    while (ts.TotalMilliseconds < 500 && _client.Available == 0)
                    {
                        ts = DateTime.Now - startTime;
                    }
                    if (_client.Available > 0)
                    {
                        data = _client.Receive(ref _endpoint);
                    }

                }
                catch (Exception e)
                {
                    // On an exception the same 500 ms wait follows, so one bad reply does not end
                    // the scan of this port.
                    ProcessState.Report(new LogDataItem() { Logtype = LogType.error, Message = e.Message });
                    data = null;
                    startTime = DateTime.Now;
                    ts = DateTime.Now - startTime;
                    //最多等待500毫秒
                    while (ts.TotalMilliseconds < 500 && _client.Available == 0)
                    {
                        ts = DateTime.Now - startTime;
                    }
                    if (_client.Available > 0)
                    {
                        data = _client.Receive(ref _endpoint);
                    }
                }
            }


        }

        /// <summary>
        /// Shared by every reply; its stored state is overwritten by each DataBasicCheck, so
        /// replies are checked one at a time.
        /// </summary>
        private ScanDeviceUpLoadPacket DeviceUpLoadPacket;

        #endregion
    }
}
