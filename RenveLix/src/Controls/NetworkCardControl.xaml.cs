/*
 * Lists the machine's Ethernet and Wi-Fi adapters in a combo box and keeps that list current. The
 * constructor and each left press on the combo box start GetNetworkCardList. That method reads the
 * adapters, scans them on a background task, and marshals each lookup and change of the shared
 * static NetworkCardList to the UI thread. Entries are NetcardInfo objects matched by MAC bytes: a
 * known adapter gets its IPv4 address updated and an unknown one is added. NetcardInfo raises
 * PropertyChanged so its AllName text, built from name, description and address, refreshes in the
 * combo box, while IPAndMAC holds the raw address, MAC and name.
 */
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Net;
using System.Net.NetworkInformation;

using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using RenveLix.Annotations;
using RenveLix.View;
using System.Windows.Input;


namespace RenveLix.Controls
{
    /// <summary>
    /// NetworkCardControl.xaml 的交互逻辑
    /// </summary>
    public partial class NetworkCardControl : UserControl
    {
        public NetworkCardControl()
        {
            InitializeComponent();
            try
            {
                ReflishNetworkCardList();
            }
            catch { }

            // The list is static, so every instance of this control shares one collection, and a
            // refresh started by any instance shows in all of them.
            this.CmbCom.ItemsSource = NetworkCardList;
            CmbCom.SelectedValuePath = "IP";
            // Each click on the box starts a new scan; because the scan is asynchronous, entries
            // may change while the drop-down is already open.
            CmbCom.PreviewMouseLeftButtonDown += CmbCom_PreviewMouseLeftButtonDown;
        }

        private void CmbCom_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                ReflishNetworkCardList();
            }
            catch
            {
                // The exception window is obtained through GetInstance and shown; no exception
                // detail is passed to it here.
                AsyncExceptionWindow m_AsyncExceptionWindow = AsyncExceptionWindow.GetInstance();
                m_AsyncExceptionWindow.Show();
            }
        }
        /// <summary>
        /// Starts the asynchronous scan and returns before the list has been updated.
        /// </summary>
        public void ReflishNetworkCardList() => GetNetworkCardList();
        public static ObservableCollection<NetcardInfo> NetworkCardList { get; set; } = new ObservableCollection<NetcardInfo>();
        /// <summary>
        /// 当前的IP address
        /// </summary>
        public string IP
        {
            get
            {
                return (string)GetValue(IPProperty);
            }
            set
            {
                SetValue(IPProperty, value);
            }
        }
        /// <summary>
        /// Registered as two-way by default, so a binding to IP writes back without stating
        /// Mode=TwoWay; the value starts as an empty string.
        /// </summary>
        public static readonly DependencyProperty IPProperty =
        DependencyProperty.Register("IP", typeof(string), typeof(NetworkCardControl), new FrameworkPropertyMetadata(string.Empty) { BindsTwoWayByDefault = true });

        /// <summary>
        /// Synchronous form of the scan. It mutates NetworkCardList on the calling thread, so it
        /// has to run on the thread that owns the bound collection. When an address changes, it
        /// updates only IPandMAC.IPAddress and leaves the IP string and AllName as they were.
        /// </summary>
        public void GetNetworkCardList1()
        {
            NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface interfaces_network in interfaces)
            {
                try
                {
                    // Only Ethernet and Wi-Fi adapters are listed; loopback, tunnel and other
                    // interface types are skipped.
                    if (interfaces_network.NetworkInterfaceType == NetworkInterfaceType.Ethernet || interfaces_network.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                    {
                        NetcardInfo info = new NetcardInfo();
                        IPInterfaceProperties ipInterfaceProperties = interfaces_network.GetIPProperties();
                        UnicastIPAddressInformationCollection unicastAddrInfoCollections = ipInterfaceProperties.UnicastAddresses;
                        for (int i = 0; i < unicastAddrInfoCollections.Count(); i++)
                        {
                            if (unicastAddrInfoCollections[i].Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                            {
                                info.IPandMAC.IPAddress = unicastAddrInfoCollections[i].Address;
                                info.IP = unicastAddrInfoCollections[i].Address.ToString();
                                string temp = "169";
                                if (info.IPandMAC.IPAddress.ToString().Contains(temp))
                                    break;
                            }
                        }
                        info.IPandMAC.Name = interfaces_network.Name;
                        // With no IPv4 address found, IPAddress is still null, so this setter
                        // throws from IPAndMAC.ToString. The outer catch then skips the adapter,
                        // which means adapters without IPv4 are not listed.
                        info.Name = interfaces_network.Name;
                        info.IPandMAC.MAC = interfaces_network.GetPhysicalAddress().GetAddressBytes();
                        info.Description = interfaces_network.Description;
                        // Adapters are matched by MAC bytes rather than by name or address, so a
                        // known adapter whose IP changed is updated in place instead of being
                        // added a second time.
                        IEnumerable<NetcardInfo> result = NetworkCardList.Where(m => ByteEquals(m.IPandMAC.MAC, info.IPandMAC.MAC));
                        if (result.Any())
                        {
                            //覆盖
                            try
                            {
                                NetcardInfo m = result.FirstOrDefault();
                                if (!m.IPandMAC.IPAddress.Equals(info.IPandMAC.IPAddress))
                                {
                                    m.IPandMAC.IPAddress = info.IPandMAC.IPAddress;
                                }
                            }
                            catch { }
                        }
                        else
                        {
                            //添加
                            NetworkCardList.Add(info);
                        }
                    }
                }
                catch
                {

                }
            }
        }
        /// <summary>
        /// GetAllNetworkInterfaces runs on the caller's thread and the per-adapter reads run inside
        /// a task. Being async void, the method returns to its caller at the await, and callers
        /// cannot wait for it to finish.
        /// </summary>
        public async void GetNetworkCardList()
        {
            NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
            // Task.Factory.StartNew uses TaskScheduler.Current, which is the thread pool when this
            // is called from a UI event handler outside any task.
            await Task.Factory.StartNew(() =>
            {
                foreach (NetworkInterface interfaces_network in interfaces)
                {
                    try
                    {
                        if (interfaces_network.NetworkInterfaceType == NetworkInterfaceType.Ethernet || interfaces_network.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                        {
                            NetcardInfo info = new NetcardInfo();
                            IPInterfaceProperties ipInterfaceProperties = interfaces_network.GetIPProperties();
                            UnicastIPAddressInformationCollection unicastAddrInfoCollections = ipInterfaceProperties.UnicastAddresses;
                            for (int i = 0; i < unicastAddrInfoCollections.Count(); i++)
                            {
                                if (unicastAddrInfoCollections[i].Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                                {
                                    info.IPandMAC.IPAddress = unicastAddrInfoCollections[i].Address;
                                    info.IP = unicastAddrInfoCollections[i].Address.ToString();
                                    string temp = "169";
                                    if (info.IPandMAC.IPAddress.ToString().Contains(temp))
                                        break;
                                }
                            }
                            info.IPandMAC.Name = interfaces_network.Name;
                            // As in GetNetworkCardList1, an adapter with no IPv4 address throws
                            // here through IPAndMAC.ToString and is skipped by the outer catch.
                            info.Name = interfaces_network.Name;
                            info.IPandMAC.MAC = interfaces_network.GetPhysicalAddress().GetAddressBytes();
                            info.Description = interfaces_network.Description;
                            // The lookup and mutation are marshalled to the dispatcher because the
                            // collection is bound to the combo box and has to change on its
                            // thread. Invoke blocks the task until the delegate finishes, so
                            // adapters are merged one at a time, in order.
                            Dispatcher.Invoke(() =>
                            {
                            IEnumerable<NetcardInfo> result = NetworkCardList.Where(m => ByteEquals(m.IPandMAC.MAC, info.IPandMAC.MAC));
                            if (result.Any())
                            {
                                //覆盖
                                try
                                {
                                    NetcardInfo m = result.FirstOrDefault();
                                    if (!m.IPandMAC.IPAddress.Equals(info.IPandMAC.IPAddress))
                                    {
                                        m.IPandMAC.IPAddress = info.IPandMAC.IPAddress;
                                        // IP is set as well as the raw address so that the IP and
                                        // AllName notifications refresh the text shown in the
                                        // combo box.
                                        m.IP = info.IPandMAC.IPAddress.ToString();
                                    }
                                }
                                catch { }
                            }
                            else
                            {
                                //添加
                                NetworkCardList.Add(info);
                            }
                            });
                        }
                    }
                    catch
                    {

                    }
                }

            });
        }

        /// <summary>
        /// Compares element by element: arrays of different lengths are unequal and two empty
        /// arrays are equal. So 00-1A-2B against 00-1A-2C returns false at index 2, and two
        /// adapters that both report an empty MAC share one entry.
        /// </summary>
        private bool ByteEquals(byte[] source, byte[] destBytes)
        {
            if (source.Length != destBytes.Length)
            { return false; }

            for (int i = 0; i < source.Length; i++)
            {
                if (source[i] != destBytes[i])
                { return false; }
            }

            return true;
        }
    }

    /// <summary>
    /// Raw data for one adapter; ToString returns the address text and throws if IPAddress is null.
    /// </summary>
    public class IPAndMAC
    {
        public override string ToString()
        {
            return IPAddress.ToString();
        }
        /// <summary>
        /// 网卡IP
        /// </summary>
        public IPAddress IPAddress { get; set; }
        /// <summary>
        /// 网卡MAC
        /// </summary>
        public byte[] MAC { get; set; }
        /// <summary>
        /// 网卡名称
        /// </summary>
        public string Name { get; set; }
    }

    public class NetcardInfo : INotifyPropertyChanged
    {
        public NetcardInfo()
        {
            _ipAndMAC = new IPAndMAC();
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// 展示的名字
        /// </summary>
        public string AllName
        {
            get { return allName; }
            set
            {
                this.allName = value;
                OnPropertyChanged();
            }
        }
        private string allName;
        public string Name
        {
            get { return name; }
            set
            {
                this.name = value;
                // Takes the address from IPandMAC.ToString, not from the IP string, so
                // IPandMAC.IPAddress must already be set; no notification for Name itself is
                // raised.
                AllName = Name + "\t" + Description + "\t" + IPandMAC?.ToString();
                OnPropertyChanged("AllName");
                OnPropertyChanged("IPandMAC");
            }
        }
        private string name;
        public string Description
        {
            get => description;
            set
            {
                this.description = value;
                OnPropertyChanged("Description");
                // Like Name, this reads the address through IPandMAC, so it also requires
                // IPandMAC.IPAddress to be non-null.
                AllName = Name + "\t" + Description + "\t" + IPandMAC?.ToString();
                OnPropertyChanged("AllName");
            }
        }
        private string description;
        /// <summary>
        /// 地址
        /// </summary>
        public IPAndMAC IPandMAC
        {
            get => _ipAndMAC;
            set
            {
                // Replacing the object raises no change notification and does not rebuild AllName.
                _ipAndMAC = value;
            }
        }
        private IPAndMAC _ipAndMAC;


        public string IP
        {
            get => ip;
            set
            {
                ip = value;
                OnPropertyChanged("IP");
                // Here the address part comes from the IP string, so when the overwrite path in
                // GetNetworkCardList sets IP, AllName shows the new address.
                AllName = Name + "\t" + Description + "\t" + IP;
                OnPropertyChanged("AllName");
            }
        }
        private string ip;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // propertyName defaults to the calling member's name through CallerMemberName, so the
            // AllName setter passes "AllName" without naming it.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

}
