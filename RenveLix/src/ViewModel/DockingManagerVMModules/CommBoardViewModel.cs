/*
 * Presents one communication board as a node in the project tree and keeps its children, picture
 * data, menus and online polling in step with the underlying CommBoardModel. The constructor wires
 * model change events, builds the menus, creates the parameter, process image, address map and
 * image view models, and fills the picture data before the polling timer is configured. Model
 * changes flow in through CommBoard_PropertyChanged and ShowInPropertyGird_PropertyChanged, which
 * rebuild child ModuleViewModels or refresh names and addresses. Menu actions and timer ticks run
 * device calls, turning restart, timeout and other errors into log entries or a switch to offline.
 * The busy state is shared with ProjectsManager.
 */
#region

#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows;

using RenveLix.Model;

using BoxPconn;

using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;

using LanguageSetting;

using Microsoft.Win32;

using Newtonsoft.Json;

#endregion

#endregion

namespace RenveLix.ViewModel.DockingManagerVMModules
{
    [LoggerSource(ClassName = "Commboard")]
    public partial class CommBoardViewModel : AioNodeViewModel
    {
        /// <summary>
        /// Owning project manager; menu refreshes and the busy flag are forwarded to it so the
        /// whole project shows one state.
        /// </summary>
        private readonly ProjectsManager _projectsViewModel;

        #region 在线设置定时器

        /// <summary>
        /// Polling timer for online mode; each Elapsed tick runs OnlineTimer_Elapsed on a
        /// thread-pool thread, which is why that handler guards itself with _inTimer.
        /// </summary>
        private System.Timers.Timer _onlineTimer;
        /// <summary>
        /// Backing field of CommBoard; it can be replaced when the property grid object changes, so
        /// code reads the property each time instead of caching the model.
        /// </summary>
        private CommBoardModel _commBoard;

        public ProjectsManager ProjectsNode
        {
            get { return _projectsViewModel; }
        }

        public CommBoardModel CommBoard
        {
            get { return _commBoard; }
            private set { _commBoard = value; }
        }

        /// <summary>
        /// A logger is fetched from the factory on every access rather than stored.
        /// </summary>
        public ILog Logger
        {
            get
            {
                ILog result = LoggerFactory.GetLogger();
                return result;
            }
        }

        #endregion

        #region CTOR

        /// <summary>
        /// Order matters: Image must exist before its AIoInfo fields and UpdateInstallationInfo
        /// write into it, and the model event is hooked first so later changes are not missed.
        /// </summary>
        public CommBoardViewModel(ProjectsManager projectsViewModel, CommBoardModel commBoardModel)
        {
            _projectsViewModel = projectsViewModel;
            CommBoard = commBoardModel;
            CommBoard.PropertyChanged += CommBoard_PropertyChanged;
            IsExpanded = true;
            ToolTip = CommBoard.ModuleInfo.Description;
            Icon = Global.Icon_CommBoard;
            InitMenuItems();
            UpdataToolMenu();
            UpdataMenuItems();
            Parameter = new ParameterViewModel(CommBoard.VirtualSubmoduleItem);
            ProcessImage = new ProcessImageViewModel(CommBoard.VirtualSubmoduleItem);
            // The address map gets the node's Protocol value, the same value InitMenuItems uses to
            // decide on the EDS export item.
            AddressMap = new AddressMapViewModel(CommBoard, Protocol);
            Image = new ImageViewModel();
            Image.CommBoardViewModel = this;
            Image.AIoInfo.ModuleName = CommBoard.DisplayName;
            Image.AIoInfo.ModuleID = CommBoard.deviceAccessPointItem.ModuleIdentNumber;
            Image.AIoInfo.Description = CommBoard.ModuleInfo.Description;
            Image.AIoInfo.HardwareRelease = CommBoard.ModuleInfo.HardwareRelease;
            Image.AIoInfo.SoftwareRelease = CommBoard.ModuleInfo.SoftwareRelease;
            Image.AIoInfo.VendorName = CommBoard.ModuleInfo.VendorName;
            Image.AIoInfo.PowerConsumption = CommBoard.ModuleInfo.PowerConsumption;
            Image.AIoInfo.ModuleType = ModuleType.Commboard;
            UpdateInstallationInfo();
            // The timer only receives its interval from the model's RefreshPeriod and its handler
            // here; this constructor does not start it.
            _onlineTimer = new System.Timers.Timer();
            _onlineTimer.Interval = commBoardModel.RefreshPeriod;
            _onlineTimer.Elapsed += OnlineTimer_Elapsed;
            // The board model itself is what the property grid edits, so grid edits raise events
            // that ShowInPropertyGird_PropertyChanged picks up.
            ShowInPropertyGird = CommBoard;
            ShowInPropertyGird.PropertyChanged += ShowInPropertyGird_PropertyChanged;
            PropertyChanged += ItsPropertyChanged;
            RegMessages();
        }

        /// <summary>
        /// Removes this instance's Messenger registrations when the object is finalized.
        /// </summary>
        ~CommBoardViewModel()
        {
            Messenger.Default.Unregister(this);
        }

        /// <summary>
        /// Subscribes to the "UpdataMenu" token so a broadcast string message makes this node
        /// rebuild its menus.
        /// </summary>
        private void RegMessages()
        {
            Messenger.Default.Register<string>(this, "UpdataMenu", UpdataMenu);
        }

        /// <summary>
        /// Asks every child module view model to rebuild its own menus; children are expected to be
        /// ModuleViewModel instances, as RefreshChild creates them.
        /// </summary>
        public void UpdataChildMenu()
        {
            foreach (var child in Children)
            {
                var module = child as ModuleViewModel;
                module.UpdataMenu("");
            }
        }

        /// <summary>
        /// The string argument is ignored; it exists so the method matches the Messenger string
        /// registration.
        /// </summary>
        public void UpdataMenu(string a)
        {
            UpdataToolMenu();
            UpdataMenuItems();
        }

        /// <summary>
        /// Forwards to the project manager, so setting it here marks the whole project busy, not
        /// just this node.
        /// </summary>
        public bool IsBusy
        {
            get { return _projectsViewModel.IsBusy; }
            set { _projectsViewModel.IsBusy = value; }
        }

        public string IsBusyTips
        {
            get { return _projectsViewModel.IsBusyTips; }
            set { _projectsViewModel.IsBusyTips = value; }
        }

        /// <summary>
        /// Re-reads the grid object into CommBoard on any change, keeping the two references
        /// pointing at the same model.
        /// </summary>
        private void ShowInPropertyGird_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CommBoard = (CommBoardModel)ShowInPropertyGird;
        }

        /// <summary>
        /// 当值改变时候触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ItsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the IsOnline change matters here: menus of this node and the project differ
            // between online and offline, and the process image needs the new state.
            if (e.PropertyName == "IsOnline")
            {
                UpdataMenuItems();
                UpdataToolMenu();
                _projectsViewModel.UpdataMenuItems();
                _projectsViewModel.UpdataToolMenu();
                ProcessImage.IsOnline = IsOnline;
                // Pictures are re-sent only for the selected node, since only its image is on
                // display.
                if (IsSelected)
                {
                    Messenger.Default.Send(Image, "UpdataImage");
                    Messenger.Default.Send(ProcessImage, "UpdataAlarmImage");
                }
            }
        }

        /// <summary>
        /// Builds the installation picture: sizes from the board's own module info, one picture
        /// entry per part, and the residual current text, then notifies listeners.
        /// </summary>
        public void UpdateInstallationInfo()
        {
            Image.InstallInfo.IsCoupler = true;
            Image.InstallInfo.Length = CommBoard.deviceAccessPointItem.ModuleInfo.LengthInt;
            Image.InstallInfo.Width = CommBoard.deviceAccessPointItem.ModuleInfo.WidthInt;
            Image.InstallInfo.Height = CommBoard.deviceAccessPointItem.ModuleInfo.HeightInt;
            // Totals start as the board's own size; only the width grows with each attached
            // module, so length and height stay the board's values.
            Image.InstallInfo.AllLength = Image.InstallInfo.Length;
            Image.InstallInfo.AllWidth = Image.InstallInfo.Width;
            Image.InstallInfo.AllHeight = Image.InstallInfo.Height;
            // Residual current is computed before the text below is built, so both come from the
            // same module list state.
            CalPowerModuleInfo();
            // A new list is created on each call, so entries never pile up across refreshes; the
            // board always comes first, followed by modules in slot order.
            Image.InstallInfo.PicName = new List<PicModel>();
            // With an appearance, the picture is named by it and the order number is kept as the
            // module name; without one, the order number itself serves as the picture name.
            if (CommBoard.deviceAccessPointItem.ModuleInfo.Appearance != null)
            {
                Image.InstallInfo.PicName.Add(new PicModel
                {
                    ModuleName = CommBoard.deviceAccessPointItem.ModuleInfo.OrderNumber.Value,
                    PicName = CommBoard.deviceAccessPointItem.ModuleInfo.Appearance.Value
                });
            }
            else
            {
                Image.InstallInfo.PicName.Add(new PicModel
                {
                    PicName = CommBoard.deviceAccessPointItem.ModuleInfo.OrderNumber.Value
                });
            }

            if (CommBoard.Modules != null)
            {
                for (int i = 0; i < CommBoard.Modules.Count; i++)
                {
                    // Example: a board width of 50 with two modules of width 12 gives AllWidth 74.
                    Image.InstallInfo.AllWidth += CommBoard.Modules[i].ModuleItem.ModuleInfo.WidthInt;
                    if (CommBoard.Modules[i].ModuleItem.ModuleInfo.Appearance != null)
                    {
                        Image.InstallInfo.PicName.Add(new PicModel
                        {
                            ModuleName = CommBoard.Modules[i].ModuleItem.ModuleInfo.OrderNumber.Value,
                            PicName = CommBoard.Modules[i].ModuleItem.ModuleInfo.Appearance.Value
                        });
                    }
                    else
                    {
                        Image.InstallInfo.PicName.Add(new PicModel
                        {
                            PicName = CommBoard.Modules[i].ModuleItem.ModuleInfo.OrderNumber.Value
                        });
                    }
                }
            }
            // The text is reset each call; with entries "A" and "B" it becomes the header, "A" and
            // "B" on separate lines, with no trailing line break after trimming.
            Image.InstallInfo.EachPowerModuleCurrent = "";
            if (CommBoard.ModuleResidualCurrentList.Count > 0)
            {
                Image.InstallInfo.EachPowerModuleCurrent += AIOStringInfo.PowerMod_ResidualCurrent_Sub + "\r\n";
                foreach (string ModuleResidualCurrent in CommBoard.ModuleResidualCurrentList)
                {
                    Image.InstallInfo.EachPowerModuleCurrent += ModuleResidualCurrent + "\r\n";
                }
                Image.InstallInfo.EachPowerModuleCurrent = Image.InstallInfo.EachPowerModuleCurrent.TrimEnd('\r', '\n');
            }
            // Raises InstallInfo and sends the image under "IniImage" so views rebuild the picture
            // from the new data.
            RaisePropertyChanged("InstallInfo");
            Messenger.Default.Send(Image, "IniImage");
        }

        /// <summary>
        /// Computes the residual current as the negated board consumption minus the consumption of
        /// each module that counts, stored as ModuleResidualCurrentInt.
        /// </summary>
        public void CalPowerModuleInfo()
        {
            int onlineSort = 0;
            Dictionary<int, int> NotConfigModule = new Dictionary<int, int>();
            // Starts negative from the board's own power consumption; every counted module lowers
            // it further.
            int currentValue = -1 * CommBoard.deviceAccessPointItem.ModuleInfo.PowerConsumptionInt;
            // Unconfirmed modules are numbered 1, 2, 3 in slot order, keyed by their index in
            // Modules.
            for (int i = 0; i < CommBoard.Modules.Count; i++)
            {
                if (!CommBoard.Modules[i].ModuleInfo.ConfigConfirm)
                {
                    onlineSort++;
                    NotConfigModule.Add(i, onlineSort);
                }
            }
            if (NotConfigModule.Count > 0)
            {
                // Finds the index of the first unconfirmed module; only modules in front of it are
                // counted. Example: board 100, modules 20, 30, 40 with index 1 unconfirmed gives
                // edit 1 and a result of -100 - 20 = -120.
                int edit = NotConfigModule.FirstOrDefault(x => x.Value == 1).Key;
                for (int i = 0; i < edit; i++)
                {
                    currentValue -= CommBoard.Modules[i].ModuleItem.ModuleInfo.PowerConsumptionInt;
                }
            }
            else
            {
                // When all modules are confirmed, every module counts: with the numbers above the
                // result is -100 - 20 - 30 - 40 = -190.
                for (int i = 0; i < CommBoard.Modules.Count; i++)
                {
                    currentValue -= CommBoard.Modules[i].ModuleItem.ModuleInfo.PowerConsumptionInt;
                }
            }
            Image.InstallInfo.ModuleResidualCurrentInt = currentValue;
        }

        public string OrderType
        {
            get { return CommBoard.deviceAccessPointItem.ModuleInfo.OrderNumber.Value; }
        }

        public string ModuleDescription
        {
            get { return CommBoard.ModuleInfo.Description; }
        }

        /// <summary>
        /// The board always reports slot "0".
        /// </summary>
        public string Slot
        {
            get
            {
                return "0";
            }
        }

        /// <summary>
        /// One polling pass: reads process parameters from the board, then from each module
        /// followed by that module's submodules, and reports the device online after a pass with no
        /// early exit.
        /// </summary>
        private void OnlineTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Exchange returns the old flag, so a tick that arrives while another is still running
            // sees 1 and does nothing; every path that leaves the block puts the flag back to 0.
            if (Interlocked.Exchange(ref _inTimer, 1) == 0)
            {
                try
                {
                    // A board that is not opened is treated as lost and taken offline instead of
                    // being polled.
                    if (CommBoard.IsOpened)
                    {
                        try
                        {
                            // IsOnline is checked before each read because an earlier step or
                            // another thread may already have switched the node offline.
                            if (IsOnline)
                            {
                                CommBoard.UploadProcessParams();
                            }
                        }
                        catch (PconnIoException pconnIoException)
                        {
                            if (pconnIoException.ExceptionCode ==
                                PconnIoCode.ErrDeviceRestart)
                            {
                                Logger.Warning(CommBoard.DisplayName,
                                    AIOStringInfo.MsgDeviceRestartOffline);
                                // A device restart ends the session: the node goes offline and the
                                // rest of the pass is skipped.
                                Offline();
                                Interlocked.Exchange(ref _inTimer, 0);
                                return;
                            }
                            else if (pconnIoException.ExceptionCode ==
                                     PconnIoCode.ReadTimeout)
                            {
                                Logger.Warning(CommBoard.DisplayName,
                                    AIOStringInfo.MsgDeviceTimeout);
                                // A read timeout skips the rest of this pass but stays online, so
                                // the next tick retries; clearing _showedOnline makes the next
                                // full pass log the online message again.
                                _showedOnline = false;
                                Interlocked.Exchange(ref _inTimer, 0);
                                return;
                            }
                            // Any other I/O code is only logged and the pass continues with the
                            // modules.
                            Logger.Error(CommBoard.DisplayName, pconnIoException.ExceptionCode.ToString());
                        }
                        catch (PconnException PconnException)
                        {
                            Logger.Warning(CommBoard.DisplayName, PconnException.ExceptionCode.ToString());
                        }
                        catch (Exception ex)
                        {
                            // An unexpected exception is treated like a lost device and takes the
                            // node offline.
                            Logger.Error(CommBoard.DisplayName, ex.Message);
                            Offline();
                            Interlocked.Exchange(ref _inTimer, 0);
                            return;
                        }

                        // Modules and their submodules get the same error handling as the board,
                        // with log entries named after the module or submodule that failed.
                        foreach (ModuleModel module in CommBoard.Modules)
                        {
                            try
                            {
                                if (IsOnline)
                                {
                                    module.UploadProcessParams();
                                }
                            }
                            catch (PconnIoException pconnIoException)
                            {
                                if (pconnIoException.ExceptionCode ==
                                    PconnIoCode.ErrDeviceRestart)
                                {
                                    Logger.Warning(module.DisplayName,
                                        AIOStringInfo.MsgDeviceRestartOffline);
                                    Offline();
                                    Interlocked.Exchange(ref _inTimer, 0);
                                    return;
                                }
                                else if (pconnIoException.ExceptionCode ==
                                         PconnIoCode.ReadTimeout)
                                {
                                    Logger.Warning(module.DisplayName, AIOStringInfo.MsgDeviceTimeout);
                                    Interlocked.Exchange(ref _inTimer, 0);
                                    _showedOnline = false;
                                    return;
                                }
                                Logger.Error(module.DisplayName, pconnIoException.ExceptionCode.ToString());
                            }
                            catch (PconnException PconnException)
                            {
                                Logger.Warning(module.DisplayName, PconnException.ExceptionCode.ToString());
                            }
                            catch (Exception ex)
                            {
                                Logger.Error(module.DisplayName, ex.Message);
                                Offline();
                                Interlocked.Exchange(ref _inTimer, 0);
                                return;
                            }
                            foreach (var subModule in module.SubModules)
                            {
                                try
                                {
                                    if (IsOnline)
                                    {
                                        subModule.UploadProcessParams();
                                    }
                                }
                                catch (PconnIoException pconnIoException)
                                {
                                    if (pconnIoException.ExceptionCode ==
                                        PconnIoCode.ErrDeviceRestart)
                                    {
                                        Logger.Warning(subModule.DisplayName,
                                            AIOStringInfo.MsgDeviceRestartOffline);
                                        Offline();
                                        Interlocked.Exchange(ref _inTimer, 0);
                                        return;
                                    }

                                    if (pconnIoException.ExceptionCode ==
                                        PconnIoCode.ReadTimeout)
                                    {
                                        Logger.Warning(subModule.DisplayName, AIOStringInfo.MsgDeviceTimeout);
                                        Interlocked.Exchange(ref _inTimer, 0);
                                        _showedOnline = false;
                                        return;
                                    }
                                    Logger.Error(subModule.DisplayName,
                                        pconnIoException.ExceptionCode.ToString());
                                }
                                catch (PconnException PconnException)
                                {
                                    Logger.Warning(subModule.DisplayName, PconnException.ExceptionCode.ToString());
                                }
                                catch (Exception ex)
                                {
                                    Logger.Error(subModule.DisplayName, ex.Message);
                                    Offline();
                                    Interlocked.Exchange(ref _inTimer, 0);
                                    return;
                                }
                            }
                        }
                        // The online message is logged once per recovery, not on every tick.
                        if (!_showedOnline)
                        {
                            Logger.Info(NodeName, AIOStringInfo.MsgDeviceOnline);
                        }
                        _showedOnline = true;
                    }
                    else
                    {
                        Logger.Error(AIOStringInfo.ErrDeviceIsNotOpen);
                        Offline();
                    }
                }
                catch (Exception ex)
                {
                    // Anything escaping the inner handling, including failures while going
                    // offline, disposes the board connection and is logged with its full details.
                    CommBoard.Dispose();
                    Logger.Warning(NodeName, ex.ToString());
                }
                Interlocked.Exchange(ref _inTimer, 0);
            }
        }

        /// <summary>
        /// Runs a menu action and turns device errors into log entries so they never leave the menu
        /// handler.
        /// </summary>
        private void ProcessAction(Action action)
        {
            try
            {
                action();
            }
            catch (PconnIoException pconnIoException)
            {
                // A restart also takes the node offline and clears the timer flag so polling can
                // start again later.
                if (pconnIoException.ExceptionCode == PconnIoCode.ErrDeviceRestart)
                {
                    Logger.Warning(NodeName, AIOStringInfo.MsgDeviceRestartOffline);
                    Offline();
                    Interlocked.Exchange(ref _inTimer, 0);
                    return;
                }
                // Unlike the polling timer, a timeout during a menu action takes the node offline.
                if (pconnIoException.ExceptionCode == PconnIoCode.ReadTimeout)
                {
                    Logger.Warning(NodeName, AIOStringInfo.MsgDeviceTimeout);
                    Offline();
                    Interlocked.Exchange(ref _inTimer, 0);
                    return;
                }
                Logger.Error(NodeName, pconnIoException.ExceptionCode.ToString());
            }
            catch (PconnException PconnException)
            {
                Logger.Warning(NodeName, PconnException.ExceptionCode.ToString());
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, ex.Message);
            }
        }

        /// <summary>
        /// True once the online message has been logged; cleared on read timeouts so the message
        /// appears again after recovery.
        /// </summary>
        private bool _showedOnline;
        /// <summary>
        /// Re-entry flag for OnlineTimer_Elapsed: 1 while a pass runs, 0 otherwise, changed only
        /// through Interlocked.Exchange.
        /// </summary>
        private int _inTimer;

        /// <summary>
        /// Reacts to model changes: a change of the modules rebuilds the module tree and the
        /// picture, while the name and connection fields refresh the displayed name and item
        /// addresses.
        /// </summary>
        private void CommBoard_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // The child tree is rebuilt before the picture, so both reflect the same module
                // list.
                case "Modules":
                    RefreshChild();
                    UpdateInstallationInfo();
                    break;
                case "DisplayName":
                case "SelectInterface":
                case "PortName":
                case "IPAddress":
                    // All four properties feed NodeName, whose text holds the display name and
                    // either the port name or the IP address.
                    Image.AIoInfo.ModuleName = CommBoard.DisplayName;
                    if (IsSelected)
                    {
                        Messenger.Default.Send(Image, "UpdataImage");
                        Messenger.Default.Send(Image, "IniImage");
                    }


                    // Item addresses are recomputed after the name and connection fields change.
                    RaisePropertyChanged(() => NodeName);
                    CommBoard.UpdateItemAddress();
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the child module view models from CommBoard.Modules and restores the selection
        /// by position.
        /// </summary>
        public void RefreshChild()
        {
            // -1 means no child was selected; if more than one child is selected, the last one
            // found wins.
            int Selected = -1;
            foreach (var child in Children)
            {
                ModuleViewModel module = child as ModuleViewModel;
                if (child.IsSelected)
                {
                    Selected = Children.IndexOf(child);
                }
                // Old child view models are cleared before the collection is emptied, and the
                // residual current list is emptied so the rebuild starts without stale entries.
                module.ClearModuleViewModel();
            }
            Children.Clear();
            CommBoard.ModuleResidualCurrentList.Clear();
            foreach (var module in CommBoard.Modules)
            {
                var item = new ModuleViewModel(this, module);
                Children.Add(item);
                // Each new child builds its own children right away, so the whole subtree is ready
                // once this loop ends.
                item.RefreshChild();
            }
            // Selection keeps the old index when it still exists, otherwise falls back to the last
            // child: index 3 with only 2 children left selects index 1.
            if (Children.Count() > 0 && Selected != -1)
            {
                if (Selected < Children.Count())
                {
                    Children[Selected].IsSelected = true;
                }
                else
                {
                    Children[Children.Count() - 1].IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Node label: an online prefix when connected, then the display name with the port name
        /// for the serial interface or the IP address otherwise.
        /// </summary>
        public override string NodeName
        {
            get
            {
                // Example: online, serial, name "CB" on port "P1" gives "(Online)CB  (P1)" with
                // the localized online word.
                string result1 = IsOnline ? "(" + AIOStringInfo.Online + ")" : "";
                string result2 = CommBoard.SelectInterface == LanguageSetting.AIOStringInfo.SerialPort
                    ? CommBoard.DisplayName + "  (" + CommBoard.PortName + ")"
                    : CommBoard.DisplayName + "  (" + CommBoard.IPAddress + ")";
                return result1 + result2;
            }
        }

        #region MenueItem

        /// <summary>
        /// Menu entries kept so their visibility and state can be changed by the menu update
        /// methods.
        /// </summary>
        private MenuItemBase _addmoduleMenu;

        private MenuItemBase _onlineMenu;

        private MenuItemBase _offlineMenu;

        private MenuItemBase _upLoadParamMenu;

        private MenuItemBase _downLoadParamMenu;

        private MenuItemBase _deleteMenu;

        private MenuItemBase _renameMenu;

        private MenuItemBase _copy;

        private MenuItemBase _paste;

        private MenuItemBase _up;

        private MenuItemBase _down;

        private MenuItemBase _exportMap;

        private MenuItemBase _exportEDS;

        private MenuItemBase _exportDocument;

        /// <summary>
        /// Tool objects that carry out the menu commands.
        /// </summary>
        private ModuleConfig moduleConfig;

        private OnlineTool online;

        private Upload upload;

        private Download download;

        private Delete delete;

        private Rename rename;

        private OfflineTool offlineTool;

        private Copy copy;

        private Paste paste;

        private Up up;

        private Down down;

        private ExportMap exportMap;

        private ExportEDS exportEDS;

        private ExportDocument exportDocument;

        private bool _isOnline;

        /// <summary>
        /// Creates every context menu entry; most actions run through ProcessAction inside an extra
        /// try/catch so a failure is logged and the UI keeps running.
        /// </summary>
        private void InitMenuItems()
        {
            // After the module configuration runs, the tree is rebuilt, project menus and the
            // picture are refreshed, and the selected child's menu is updated last so it matches
            // the new tree.
            _addmoduleMenu = AddMenuItem(LanguageSetting.AIOStringInfo.CommBoardCMD_AddModule,
                "Resources/Images/Menu_AddModule.png", () =>
                {
                    try
                    {
                        ProcessAction(() =>
                        {
                            ExecuteModuleConfig();
                            RefreshChild();
                            ProjectsNode.UpdataToolMenu();
                            ProjectsNode.UpdataMenuItems();
                            UpdateInstallationInfo();
                            (Children.FirstOrDefault(P => P.IsSelected == true) as ModuleViewModel)?.UpdataMenu("");
                        });
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex.Message, ex.Message);
                    }
                });
            // Connecting goes through ProcessAction, so a restart or timeout while going online
            // ends offline with a logged warning.
            _onlineMenu = AddMenuItem(LanguageSetting.AIOStringInfo.CommboardConnect, "Resources/Images/Online.png",
                () =>
                {
                    try
                    {
                        ProcessAction(TryOnline);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex.Message, ex.Message);
                    }
                });
            // Disconnect closes the board connection first, then marks the node offline and
            // refreshes the project menus.
            _offlineMenu = AddMenuItem(LanguageSetting.AIOStringInfo.CommboardDisConnect, "Resources/Images/Offline.png",
                () =>
                {
                    try
                    {
                        ProcessAction(() =>
                        {
                            CommBoard.Dispose();
                            Offline();
                            ProjectsNode.UpdataMenuItems();
                        });
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex.Message, ex.Message);
                    }
                });
            // The disconnect entry starts hidden; it only makes sense once the node is online.
            _offlineMenu.Visiable = false;

            // Upload and download call their tool objects directly, without ProcessAction.
            _upLoadParamMenu = AddMenuItem(LanguageSetting.AIOStringInfo.CommboardUploadConfig,
                "Resources/Images/UploadParam.png", () => upload.Execute());
            _downLoadParamMenu = AddMenuItem(LanguageSetting.AIOStringInfo.CommboardDownloadConfig,
                "Resources/Images/DownLoadParam.png", () => download.Execute());

            // Delete and rename are bound straight to their methods.
            _deleteMenu = AddMenuItem(LanguageSetting.AIOStringInfo.CommboardDelete, "Resources/Images/Delete.png",
                Dodelete);
            _renameMenu = AddMenuItem(LanguageSetting.AIOStringInfo.Rename, "Resources/Images/Rename.png", ExecuteRename);

            //复制
            _copy = AddMenuItem(LanguageSetting.AIOStringInfo.Copy,
                "Resources/Images/Copy.png", () =>
                {
                    try
                    {
                        // An online node cannot be copied. The copy is the selected node, kept by the
                        // main view model (CopyNode), so it replaces any earlier copy.
                        if (IsOnline)
                        {
                            Logger.Warning(NodeName, AIOStringInfo.CopyErrorModuleOnline);
                        }
                        else
                        {
                            ExecuteCopy();
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex.Message, ex.Message);
                    }
                });

            //粘贴
            _paste = AddMenuItem(LanguageSetting.AIOStringInfo.Paste,
                "Resources/Images/Paste.png", DoPaste);
            // Moving up and down also go through ProcessAction so device errors are only logged.
            _up = AddMenuItem(LanguageSetting.AIOStringInfo.Up,
                "Resources/Images/Up.png", () =>
                {
                    try
                    {
                        ProcessAction(() =>
                        {
                            DoUp();
                        });

                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex.Message, ex.Message);
                    }
                });
            _down = AddMenuItem(LanguageSetting.AIOStringInfo.Down,
                "Resources/Images/Down.png", () =>
                {
                    try
                    {
                        ProcessAction(() =>
                        {
                            DoDown();
                        });
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex.Message, ex.Message);
                    }
                });
             // Map and document export rely on ProcessAction alone to catch errors.
             _exportMap = AddMenuItem(LanguageSetting.AIOStringInfo.SaveMap,
                 "Resources/Images/SaveMap.png", () =>
                 {
                     ProcessAction(DoExportMap);
                 });
            // The EDS export item exists only for the EtherNet/IP protocol. The name is compared
            // case-insensitively with ToLower, so Protocol must not be null.
            if (Protocol.ToLower() == "ethernetip")
            {
                _exportEDS = AddMenuItem(LanguageSetting.AIOStringInfo.ExportEDS,
                     "Resources/Images/ExportEDS.png", () =>
                    {
                        // EDS export needs an opened board; otherwise only a warning is logged.
                        if (CommBoard.IsOpened)
                        {
                            DoExportEDS();
                        }
                        else
                        { Logger.Warning(CommBoard.DisplayName, AIOStringInfo.ErrDeviceIsNotOpen); }
                    });
            }
            _exportDocument = AddMenuItem(LanguageSetting.AIOStringInfo.ExportDocument,
                "Resources/Images/ExportExcel.png",
                () =>
            {
                ProcessAction(DoExportDocument);
            });
        }
        #endregion MenueItem
        #endregion
    }
}
