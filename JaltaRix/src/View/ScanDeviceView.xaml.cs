/*
 * Code-behind for the device scan window: it fixes the thread culture, fills the grid column and
 * group box headers from AIOStringInfo, maximises the window and forwards every grid selection
 * change to the ScanDeviceViewModel held in DataContext, which keeps its own copy of the selected
 * devices.
 */
using LanguageSetting;
using JaltaRix.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace JaltaRix.View
{
    /// <summary>
    /// Interaction logic for ScanDeviceView.xaml
    /// </summary>
    public partial class ScanDeviceView : Window
    {
        public ScanDeviceView(bool IsCh)
        {
            // Both cultures are set on the current thread before InitializeComponent runs and
            // before any AIOStringInfo text is read.
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");//当前线程文化
            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");//当前UI文化

            // The grid and group boxes are created by this call, so the header assignments must
            // follow it; headers are set by column index, so the XAML must define at least 16
            // columns in the order used below.
            InitializeComponent();
            //列表头文字设置
            this.dataGrid.Columns[0].Header = AIOStringInfo.DeviceAliasName;
            this.dataGrid.Columns[1].Header = AIOStringInfo.DeviceType;
            this.dataGrid.Columns[2].Header = AIOStringInfo.DeviceID;
            this.dataGrid.Columns[3].Header = AIOStringInfo.HardwareVersion;
            this.dataGrid.Columns[4].Header = AIOStringInfo.SoftwareVersion;
            this.dataGrid.Columns[5].Header = AIOStringInfo.SoftwareDate;
            this.dataGrid.Columns[6].Header = AIOStringInfo.MAC;
            this.dataGrid.Columns[7].Header = AIOStringInfo.IP;
            this.dataGrid.Columns[8].Header = AIOStringInfo.SubnetMask;
            this.dataGrid.Columns[9].Header = AIOStringInfo.GatwaytIP;
            this.dataGrid.Columns[10].Header = AIOStringInfo.DNSServerIP;
            // Columns 10 to 12 still get their headers but start hidden.
            this.dataGrid.Columns[10].Visibility = Visibility.Hidden;
            this.dataGrid.Columns[11].Header = AIOStringInfo.DNSServerIP_Spare;
            this.dataGrid.Columns[11].Visibility = Visibility.Hidden;
            this.dataGrid.Columns[12].Header = AIOStringInfo.EnableDHCP;
            this.dataGrid.Columns[12].Visibility = Visibility.Hidden;
            this.dataGrid.Columns[13].Header = AIOStringInfo.LightControl;
            this.dataGrid.Columns[14].Header = AIOStringInfo.ParameterSetting;
            this.dataGrid.Columns[15].Header = AIOStringInfo.ReStart;

            //分组文字设置
            this.GropBox_List.Header = AIOStringInfo.DeviceList;
            this.GropBox_Info.Header = AIOStringInfo.InfoOut;
            WindowState = WindowState.Maximized;

            this.dataGrid.SelectedCellsChanged += DoSelectedCellsChanged;

        }
        /// <summary>
        /// Passes the grid's SelectedItems to the view model on each change; DataContext must
        /// already be a ScanDeviceViewModel, or the call fails on a null reference.
        /// </summary>
        public void DoSelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            (this.DataContext as ScanDeviceViewModel).GetSelectScanInfoItems(dataGrid.SelectedItems);
        }
    }
}
