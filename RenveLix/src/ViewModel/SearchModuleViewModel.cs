/*
 * Drives a dialog that reads the modules of a connected box over a serial port or an IP address
 * and turns the result into a communication board in the project. A search runs on a worker task
 * that opens the device, reads slot 0 to learn the module count, reads each slot's function and
 * basic information, and releases the device in a finally block. The results are kept in
 * searchInfos. The OK handler later matches them against the loaded device profile, builds a
 * CommBoardModel and hands it to the ProjectsManager. DialogResult and IsBusy raise property
 * changes when set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using RenveLix.Model;
using RenveLix.View;
using RenveLix.ViewModel.DockingManagerVMModules;
using BoxPconn;
using BoxPconn.Model;
using BoxPconn.Tools;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GSDPro;
using LanguageSetting;

namespace RenveLix.ViewModel
{
    public class SearchModuleViewModel : ViewModelBase
    {
        /// <summary>
        /// Starts as a localized string rather than an address and is passed unchanged to OpenPort
        /// when a search runs.
        /// </summary>
        private string _deviceIP = LanguageSetting.AIOStringInfo.IP_Name;

        /// <summary>
        /// Used only inside the search task, which opens it before reading and disposes it
        /// afterwards.
        /// </summary>
        private AIODevice IODevice;
        private readonly ProjectsManager projectsManager;
        /// <summary>
        /// Compared with AIOStringInfo.SerialPort to choose the connection; the default makes a
        /// search require a port name.
        /// </summary>
        private string _selectInterface = AIOStringInfo.SerialPort;
        private string _portName;
        /// <summary>
        /// Holds the last search result; it is null before any search and after a failed one, and
        /// then OK returns at once.
        /// </summary>
        private List<BoxIOInfoStruct> searchInfos;

        /// <summary>
		/// Constructor - initializes all members
		/// </summary>
		public SearchModuleViewModel(ProjectsManager projectsManager)
        {
            this.projectsManager = projectsManager;
            OKCommand = new RelayCommand(OnOKClick, false);

            ModuleTree = new ObservableCollection<SearchModuleTreeBaseNodeViewModel>();

            IODevice = new AIODevice();
        }

        /// <summary>
		/// Property binding for PortName
		/// </summary>
		public string PortName
        {
            get { return _portName; }
            set
            {
                _portName = value;
                this.RaisePropertyChanged("PortName");
            }
        }

        /// <summary>
		/// Property binding for DeviceIP
		/// </summary>
		public string DeviceIP
        {
            get { return _deviceIP; }
            set
            {
                _deviceIP = value;
                this.RaisePropertyChanged("DeviceIP");
            }
        }

        /// <summary>
		/// Property binding for SelectInterface
		/// </summary>
		public string SelectInterface
        {
            get { return _selectInterface; }
            set
            {
                _selectInterface = value;
                this.RaisePropertyChanged("SelectInterface");
            }
        }

        /// <summary>
		/// Handles the OK click.
		/// </summary>
		public void OnOKClick()
        {
            // Without a completed search there is nothing to import, so the handler returns
            // without setting DialogResult.
            if (searchInfos is null) return;
            var ss = searchInfos.Where(m => m.SlotNum == 0);

            // An empty search result has no slot 0 entry and ends here with a message.
            if (ss.Any())
            {
                // Only the first slot 0 entry is used as the board; every entry with another slot
                // number is treated as a module.
                var info = ss.FirstOrDefault();
                var deviceAccessPointItem = PubFile._iSo15745Profile.FindDeviceAccessPointItem(info.ModuleID);

                if (deviceAccessPointItem != null)
                {
                    // Every module slot is checked before anything is built, so declining a single
                    // prompt abandons the whole import and no board is created.
                    foreach (var boxIoInfoStruct in searchInfos.Where(m => m.SlotNum != 0))
                    {
                        var moduleId = boxIoInfoStruct.ModuleID;
                        // Catalogue identifiers are hex strings parsed per entry, so a read
                        // identifier of 6699 matches a catalogue entry "1A2B".
                        var known = PubFile._iSo15745Profile.ProfileBody.ApplicationProcess.ModuleList
                            .Where(m => moduleId.Equals(Convert.ToUInt32(m.ModuleIdentNumber, 16)))
                            .Any();

                        if (!known)
                        {
                            // The identifier is shown as eight hex digits, so 0x1A2B becomes
                            // "0x00001A2B".
                            var answer = MessageBox.Show(string.Format(LanguageSetting.AIOStringInfo.MsgUnknowModule, boxIoInfoStruct.SlotNum, "0x" + moduleId.ToString("X8")), "", MessageBoxButton.YesNo);
                            if (answer != MessageBoxResult.Yes)
                                return;
                        }
                    }

                    // The board copies the current connection fields, which may have been edited
                    // after the search ran.
                    var commboard = new CommBoardModel(deviceAccessPointItem);
                    commboard.PortName = PortName;
                    commboard.IPAddress = DeviceIP;
                    commboard.SelectInterface = SelectInterface;
                    commboard.DisplayName = ByteToolsHelper.GetString(info.DeviceName);

                    var infos = new List<ModuleInfoTemp>();

                    foreach (var searchInfo in searchInfos.Where(m => m.SlotNum != 0))
                    {
                        // Any failure while building the list shows its message and abandons the
                        // import before the board is updated or added to the project.
                        try
                        {
                            var moduleName = ByteToolsHelper.GetString(searchInfo.DeviceName);
                            // A module accepted above as unknown has no catalogue entry, so it is
                            // left out of the import.
                            var moduleItem = PubFile._iSo15745Profile.FindModuleItem(searchInfo.ModuleID);
                            if (moduleItem == null)
                                continue;
                            var commConfigConfirm = moduleItem.ModuleInfo.ConfigConfirm;
                            var moduleInfoTemp = new ModuleInfoTemp(moduleName, searchInfo.ModuleID, commConfigConfirm);
                            infos.Add(moduleInfoTemp);
                        }
                        catch (Exception e)
                        {
                            MessageBox.Show(e.Message);
                            return;
                        }
                    }

                    // The modules are handed to the board in one call, in the order the search
                    // read the slots.
                    commboard.UpdateModules(infos);

                    projectsManager.CreateModule(commboard);

                    // DialogResult becomes true only after the board is created, so a false or
                    // null result means nothing was added.
                    DialogResult = true;
                }
                else
                {
                    // The board identifier is shown as eight hex digits, so 0x1A2B appears as
                    // "#Slot00001A2B".
                    MessageBox.Show(string.Format(LanguageSetting.AIOStringInfo.MsgUnknowCommboard, "#Slot" + info.ModuleID.ToString("X8")));
                }
            }
            else
            {
                MessageBox.Show("Commboard not found!");
            }
        }

        /// <summary>
        /// Gets the SearchCommand property
        /// </summary>
        public RelayCommand SearchCommand => new RelayCommand(OnSearchCommand, false);

        public RelayCommand SacnCommand => new RelayCommand(ScanAction, false);

        //Scan Ip Address
        private void ScanAction()
        {
            // The scan dialog receives this instance through searchModuleViewModel and is shown
            // modally over the main window, so ScanAction returns only when it closes.
            var viewModel = new ScanModuleViewModel();
            viewModel.searchModuleViewModel = this;

            ScanModuleView view = new ScanModuleView();
            view.DataContext = viewModel;
            view.Owner = Application.Current.MainWindow;
            view.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            view.ShowDialog();
        }

        /// <summary>
        /// Search selected device to list it content information
        /// </summary>
        public async void OnSearchCommand()
        {
            // As an async void handler, this method must catch every failure itself; IsBusy stays
            // true until the read finishes or fails.
            IsBusy = true;

            try
            {
                // A serial search needs a port name; the early return still passes through
                // finally, which clears IsBusy.
                if (SelectInterface == AIOStringInfo.SerialPort & string.IsNullOrEmpty(PortName))
                {
                    MessageBox.Show(LanguageSetting.AIOStringInfo.ErrSelectCom);
                    return;
                }

                // The read runs on a worker task; when invoked from the UI thread, the code after
                // the await resumes there, so ModuleTree can be cleared safely.
                var infos = await ReadInfoAsync();

                this.searchInfos = infos;
                AddInfos(infos);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                LoggerFactory.GetLogger().Error(ex.Message, ex);
                // Clearing the result after a failure stops OK from importing data left over from
                // an earlier search.
                searchInfos = null;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Search selected device async method.
        /// </summary>
        public Task<List<BoxIOInfoStruct>> ReadInfoAsync()
        {

            var result = Task<List<BoxIOInfoStruct>>.Factory.StartNew(() =>
            {
                // The last argument is true only when SelectInterface equals the serial-port
                // string; the call sits before the try, so if opening throws, Dispose is not
                // reached.
                IODevice.OpenPort(PortName, DeviceIP, SelectInterface == AIOStringInfo.SerialPort);
                try
                {
                    // Slot 0 is the communication board; its module count gives the slots read.
                    var infos = new List<BoxIOInfoStruct>();
                    // Starting at 1 makes sure slot 0 is read; its ModuleCount then sets the
                    // bound. A count of 4 reads slots 0 to 3, and a count of 0 ends the loop after
                    // slot 0.
                    uint moduleCount = 1;
                    for (uint slot = 0; slot < moduleCount; slot++)
                    {
                        // Function info is read with identifier 0, and the identifier it returns
                        // is then passed to the basic-info read for the same slot.
                        BladeIOFunctionDataStruct function = IODevice.GetModuleFunctionInfo(slot, 0);
                        if (slot == 0)
                            moduleCount = function.ModuleCount;
                        BladeIOBasicInfoDataStruct basic = IODevice.GetModuleBasicInfo(slot, function.ModuleID);
                        // The casts to byte and ushort keep only the low bits, so a slot number of
                        // 300 is stored as 44.
                        infos.Add(new BoxIOInfoStruct
                        {
                            SlotNum = (byte)function.SlotNum,
                            ModuleID = function.ModuleID,
                            DeviceName = Encoding.UTF8.GetString(function.DeviceName).GetFixLengthChar(32),
                            HardwareNum = basic.HardwareNum,
                            HardwareVersion = basic.HardwareVer,
                            SoftwareVersion = basic.SoftwareVer,
                            SoftwareDate = basic.SoftwareData,
                            ModulePrmLen = (ushort)function.ModuleParameterLen,
                            ModuleState = (ushort)function.SubModuleState
                        });
                    }
                    return infos;
                }
                finally
                {
                    // Disposing in finally releases the device whether the loop completes or a
                    // read throws; a throw faults the task and surfaces at the await in
                    // OnSearchCommand.
                    IODevice.Dispose();
                }
            });
            return result;
        }

        /// <summary>
        /// Clears the module tree for the new search results.
        /// </summary>
        /// <param name="infos">The search results.</param>
        public void AddInfos(List<BoxIOInfoStruct> infos)
        {
            // Called after each successful search, so nodes from an earlier device do not stay in
            // the tree.
            ModuleTree.Clear();

            var models = infos.Where(m =>m.SlotNum == 0);
        }

        public ObservableCollection<SearchModuleTreeBaseNodeViewModel> ModuleTree { get; set; }

        private bool? _dialogResult;

        public bool? DialogResult
        {
            get { return _dialogResult; }
            set
            {
                _dialogResult = value;
                RaisePropertyChanged("DialogResult");
            }
        }

        private bool _isBusy;

        /// <summary>
        /// True from the start of a search until it ends, including the early return for a missing
        /// port name.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                RaisePropertyChanged(() => IsBusy);
            }
        }

        /// <summary>
        /// Gets the OKCommand property
        /// </summary>
        public RelayCommand OKCommand { get; set; }

        public RelayCommand CancelCommand => new RelayCommand(OnCancelClick, false);
        /// <summary>
        /// Cancel only sets DialogResult to false and leaves any result in searchInfos as it is.
        /// </summary>
        private void OnCancelClick()
        {
            DialogResult = false;
        }
    }
}
