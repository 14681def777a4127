/*
 * Discovers devices on the local network by UDP broadcast and hands the one the user picks to a
 * linked search view model. The constructor builds a fixed scan request with a CRC16 appended. The
 * scan command sends that request from the chosen local address to the broadcast address on port
 * 1024 and gathers the replies that arrive within its wait windows into ScanInfos. OKCommand
 * passes the selected reply's address to SearchModuleViewModel, starts its search and closes the
 * dialog, while CancelCommand only closes it.
 */
using BoxPconn.Tools;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using JaltaRix.ViewModel;
using LanguageSetting;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows;

namespace RenveLix.ViewModel
{
    public class ScanModuleViewModel : ViewModelBase
    {
        #region Constructor

        public ScanModuleViewModel()
        {
            localIP = "0.0.0.0";
            scanInfos = new ObservableCollection<ScanInfo>();
            _endpoint = new IPEndPoint(IPAddress.Parse(ScanDeviceViewModel.BroadcastAddress), 1024);
            ScanCommandBytes = new byte[] { (byte)0x05, (byte)0x00, (byte)0x07, (byte)0x00, (byte)0x00 };
            ScanCommand = new RelayCommand(OnScanCommand);

            // The checksum bytes for the five-byte request are appended, so the frame sent is the
            // payload followed by its CRC16.
            ScanCommandBytes = (new List<byte>(ScanCommandBytes).Concat(CRC.CRC16(ScanCommandBytes))).ToArray();
        }

        #endregion Constructor

        #region Property

        private SearchModuleViewModel _searchModuleViewModel;
        private bool? dialogResult;

        public bool? DialogResult
        {
            get { return dialogResult; }
            set
            {
                dialogResult = value;
                RaisePropertyChanged("DialogResult");
            }
        }

        /// <summary>
        /// Must be assigned before OKCommand runs, because the command dereferences it without a
        /// null check.
        /// </summary>
        public SearchModuleViewModel searchModuleViewModel
        {
            get { return _searchModuleViewModel; }
            set
            {
                _searchModuleViewModel = value;
            }
        }

        private string statuMessage;
        private ObservableCollection<ScanInfo> scanInfos;

        public ObservableCollection<ScanInfo> ScanInfos
        {
            get { return scanInfos; }
            set { scanInfos = value; }
        }

        private ScanInfo selectScanInfoItem;

        public ScanInfo SelectScanInfoItem
        {
            get { return selectScanInfoItem; }
            set
            {
                selectScanInfoItem = value;
                RaisePropertyChanged("SelectScanInfoItem");
            }
        }

        private string localIP;

        public string LocalIP
        {
            get { return localIP; }
            set
            {
                localIP = value;
                RaisePropertyChanged("LocalIP");
            }
        }

        #endregion Property



        /// <summary>
        /// 状态消息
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
        /// 搜索按钮
        /// </summary>
        public RelayCommand ScanCommand { get; set; }
        /// <summary>
        /// Each read of this property builds a new RelayCommand.
        /// </summary>
        public RelayCommand OKCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (SelectScanInfoItem != null)
                    {
                        // The address and Ethernet interface are set before OnSearchCommand so
                        // that the search targets the chosen device.
                        _searchModuleViewModel.DeviceIP = SelectScanInfoItem.IPString;
                        _searchModuleViewModel.SelectInterface = AIOStringInfo.Ethernet;

                        _searchModuleViewModel.OnSearchCommand();

                        DialogResult = true;

                    }
                    else
                        StatuMessage = AIOStringInfo.PleaseSelectModule;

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
        UdpClient _client;
        IPEndPoint _endpoint;

        byte[] ScanCommandBytes;

        void OnScanCommand()
        {
            // Receive(ref _endpoint) overwrites the endpoint with the sender's address, so it is
            // reset to broadcast before every scan.
            _endpoint = new IPEndPoint(IPAddress.Parse(ScanDeviceViewModel.BroadcastAddress), 1024);
            try
            {
                if (LocalIP == null)
                {
                    StatuMessage = AIOStringInfo.SelectCard;
                    return;
                }
                StatuMessage = AIOStringInfo.DoIt;
                // Port 0 lets the system choose a free port, and replies come back to that port.
                _client = new UdpClient(new IPEndPoint(IPAddress.Parse(localIP), 0));
                // This timeout only limits a blocking Receive; here Receive is called only after
                // Available reports data.
                _client.Client.ReceiveTimeout = 3000;
                if (ScanInfos != null)
                    ScanInfos.Clear();

                _client.Send(ScanCommandBytes, ScanCommandBytes.Length, _endpoint);

                DateTime dtBegin = System.DateTime.Now;
                TimeSpan ts1 = System.DateTime.Now - dtBegin;

                // Busy-waits on the calling thread for up to 1.5 s for the first reply.
                while (ts1.TotalMilliseconds < 1500 && _client.Available == 0)
                    ts1 = System.DateTime.Now - dtBegin;//超时1.5s

                int i = 0;
                byte[] bytes = null;
                if (_client.Available > 0)
                {
                    bytes = _client.Receive(ref _endpoint);
                }
                // Each reply starts a fresh 500 ms window, and the loop ends once a window passes
                // with no data. For example, replies at 0.2 s and 0.5 s followed by silence end
                // the scan at about 1.0 s with i = 2.
                while (bytes != null)
                {
                    try
                    {
                        // Each datagram becomes its own entry, with its raw bytes stored in Datas.
                        ScanInfo scanInfo = new ScanInfo(new ScanDeviceViewModel());
                        scanInfo.Datas = bytes;
                        ScanInfos.Add(scanInfo);
                        i++;
                        bytes = null;
                        dtBegin = System.DateTime.Now;
                        TimeSpan ts = System.DateTime.Now - dtBegin;
                        while (ts.TotalMilliseconds < 500 && _client.Available == 0)
                            ts = System.DateTime.Now - dtBegin;

                        if (_client.Available > 0)
                            bytes = _client.Receive(ref _endpoint);
                    }
                    catch (Exception ex)
                    {
                        // If one reply fails, the full exception text is shown and the socket is
                        // closed, but entries already added stay in the list.
                        StatuMessage = ex.ToString();
                        _client.Close();
                        return;
                    }
                }

                // i counts the accepted replies and is formatted into the finish message.
                if (i != 0)
                    StatuMessage = string.Format(AIOStringInfo.ScanFinish, i);
                else
                {
                    StatuMessage = AIOStringInfo.ScanNoDevice;

                }

                _client.Close();
            }
            catch (Exception ex)
            {
                // Errors from parsing the local address, binding or sending arrive here and are
                // shown as status text.
                StatuMessage = ex.ToString();
            }
        }


    }
}
