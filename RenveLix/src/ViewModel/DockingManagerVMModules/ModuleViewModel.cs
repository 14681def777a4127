/*
 * Presents one I/O module of a communication board as a tree node and keeps its menus, toolbar and
 * image data in step with the module model and the board's online state. The constructor copies
 * model data into an image view model, builds context menu items and toolbar buttons, and
 * subscribes to property changes of the module, the board node and the property grid object;
 * ClearModuleViewModel removes those subscriptions and the messenger registration. Commands such
 * as delete, move up or down, paste a submodule and upload or download parameters change the
 * board's Modules list or the ModuleModel, then refresh menus and run the board's power check.
 * Online state arrives through CommBoardNode_PropertyChanged, which drives OnlineStateChanged and
 * from there the menu rebuild. The nested ToolMenuButtonModel classes each keep the owning view
 * model and forward a mouse-up to its matching method.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using RenveLix.Model;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using System.Diagnostics;
using System.Windows.Media.Animation;
using System.IO;
using Microsoft.Win32;

namespace RenveLix.ViewModel.DockingManagerVMModules
{
    public partial class ModuleViewModel : AioNodeViewModel
    {
        /// <summary>
        /// Backing field read by both Module and ModuleItem; ShowInPropertyGird_PropertyChanged can
        /// replace it with the object held by the property grid.
        /// </summary>
        private ModuleModel _module;
        /// <summary>
        /// Context menu items created once by InitContextMenu; UpdataMenuItems only changes their
        /// Enable and Visiable flags afterwards, so it must not run before InitContextMenu.
        /// </summary>
        private MenuItemBase _uploadMenu;
        private MenuItemBase _downloadMenu;
        private MenuItemBase _addmoduleMenu;
        private MenuItemBase _renameMenu;
        private MenuItemBase _deleteMenu;
        private MenuItemBase _copy;
        private MenuItemBase _paste;
        private MenuItemBase _up;
        private MenuItemBase _down;
        private MenuItemBase _exportMap;
        private MenuItemBase _dpConfig;

        /// <summary>
        /// Toolbar buttons; UpdataToolMenu replaces every one of these with a new instance on each
        /// call and refills ToolMenu with them.
        /// </summary>
        private ModuleConfig moduleConfig;
        private Upload uploadTool;
        private Download downloadTool;
        private Delete deleteTool;
        private Rename rename;
        private Copy copy;
        private Paste paste;
        private Up up;
        private Down down;
        private ExportMap exportMap;

        [Browsable(false)]
        public ILog Logger
        {
            // Asks LoggerFactory on every read instead of caching a logger in a field.
            get
            {
                return LoggerFactory.GetLogger();
            }
        }

        public ModuleModel Module
        {
            get
            {
                // Same object that ModuleItem returns.
                return _module;
            }
        }

        /// <summary>
        /// 初始化，启动事件更新
        /// </summary>
        /// <param name="module"></param>
        public ModuleViewModel(CommBoardViewModel commBoardNode, ModuleModel module)
        {
            // The order of the steps below matters: Icon must be set before the menu updates,
            // because their upload and download rules compare Icon, and InitContextMenu must run
            // before UpdataMenuItems, which writes to the menu item fields.
            IsExpanded = true;
            _module = module;
            _module.PropertyChanged += Module_PropertyChanged;
            // Set before any read of IsOnline, Protocol or the menu rules, all of which go through
            // the board node.
            CommBoardNode = commBoardNode;
            ToolTip = module.ModuleInfo.ModuleType;
            // One point smaller than the board node's font, so the module reads as a level below
            // the board in the tree.
            FontSize = commBoardNode.FontSize - 1;
            Image = new ImageViewModel(); //模块图片
            //模块配置是否确认，确认则显示成.b，否则显示成.n
            if (module.ModuleInfo.ConfigConfirm == false)
            {
                // An unconfirmed module gets the NotSure icon and a red font; the confirmed branch
                // leaves FontColor as it is.
                Icon = "pack://application:,,,/Resources/Images/AIOImg/Modu/NotSure.png";
                FontColor = "#FF3E3E";
            }
            else
            {
                Icon = "pack://application:,,,/Resources/Images/AIOImg/Modu/AlreadyConfirm.png";
            }
            // Creates the menu items first; the two calls after it read online state, confirmation
            // and list position to set them.
            InitContextMenu();
            UpdataToolMenu();
            UpdataMenuItems();
            Image.AIoInfo.ModuleName = module.DisplayName;
            Image.AIoInfo.ModuleID = module.ModuleItem.ModuleIdentNumber;
            Image.AIoInfo.Description = module.ModuleInfo.Description;
            Image.AIoInfo.HardwareRelease = module.ModuleInfo.HardwareRelease;
            Image.AIoInfo.SoftwareRelease = module.ModuleInfo.SoftwareRelease;
            Image.AIoInfo.VendorName = module.ModuleInfo.VendorName;
            Image.AIoInfo.PowerConsumption = module.ModuleInfo.PowerConsumption;    //功能数据
            Image.AIoInfo.ModuleType = ModuleType.Module;
            // Parameter and ProcessImage are both built from the module's VirtualSubmoduleItem.
            Parameter = new ParameterViewModel(module.VirtualSubmoduleItem);
            ProcessImage = new ProcessImageViewModel(module.VirtualSubmoduleItem);
            // Protocol is read through CommBoardNode, which is why CommBoardNode has to be
            // assigned earlier in the constructor.
            AddressMap = new AddressMapViewModel(module, Protocol);
            CommBoardNode.PropertyChanged += CommBoardNode_PropertyChanged;
            // Relies on Image having been created above; it also runs the residual current
            // calculation against the board's module list.
            UpdateInstallationInfo();
            // The property grid shows the module model itself, so the handler subscribed on the
            // next line normally casts it back to the same object.
            ShowInPropertyGird = _module;
            ShowInPropertyGird.PropertyChanged += ShowInPropertyGird_PropertyChanged;
            // The handlers subscribed in this constructor are detached by ClearModuleViewModel.
            RegMessages();
        }

        ~ModuleViewModel()
        {
            // Runs the same detach step when the object is finalized.
            ClearModuleViewModel();
        }

        public void ClearModuleViewModel()
        {
            // Messenger.Unregister(this) removes every registration made for this recipient, which
            // here is the one from RegMessages.
            Messenger.Default.Unregister(this);
            _module.PropertyChanged -= Module_PropertyChanged;
            // Each line here matches one += in the constructor; a new subscription added there
            // needs its -= added here.
            CommBoardNode.PropertyChanged -= CommBoardNode_PropertyChanged;
            ShowInPropertyGird.PropertyChanged -= ShowInPropertyGird_PropertyChanged;
        }

        /// <summary>
        /// 注册更新菜单命令
        /// </summary>
        private void RegMessages()
        {
            // Any string sent with the AIOCommand.UpdataMenu token reaches UpdataMenu on every
            // registered module view model; the string itself is not used.
            Messenger.Default.Register<string>(this, AIOCommand.UpdataMenu, UpdataMenu);
        }
        /// <summary>
        /// 更新所有子模块的菜单栏
        /// </summary>
        public void UpdataChildMenu()
        {
            // RefreshChild fills Children with SubmoduleViewModel instances, and the as cast here
            // relies on that.
            foreach (AioNodeViewModel child in this.Children)
            {
                SubmoduleViewModel sub = child as SubmoduleViewModel;
                sub.UpdataMenu("");
            }
        }
        /// <summary>
        /// 更新子模块
        /// </summary>
        /// <param name="a"></param>
        public void UpdataMenu(string a)
        {
            // The parameter is ignored; the toolbar is rebuilt first and then the context menu
            // flags are set.
            UpdataToolMenu();
            UpdataMenuItems();
        }

        #region 通讯状态相关
        /// <summary>
        /// 传递是否在累并回值
        /// </summary>
        public bool IsBusy
        {
            get 
            { 
                // Holds no state of its own, so every module under the same board shares the board
                // node's busy flag and tip text.
                return CommBoardNode.IsBusy; 
            }
            set
            {
                CommBoardNode.IsBusy = value;
            }
        }

        /// <summary>
        /// 传递忙提示并回值
        /// </summary>
        public string IsBusyTips
        {
            get 
            { 
                return CommBoardNode.IsBusyTips; 
            }
            set
            {
                CommBoardNode.IsBusyTips = value;
            }
        }
        #endregion

        /// <summary>
        /// 传递属性窗口属性回给
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowInPropertyGird_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Runs on any property change of the grid object and casts it to ModuleModel; the
            // constructor makes that the same object as _module.
            _module = (ModuleModel)ShowInPropertyGird;
        }

        /// <summary>
        /// 更新安装信息
        /// </summary>
        private void UpdateInstallationInfo()
        {
            // Fills the installation data for the image view; the power calculation at the end
            // needs IsPowerModule to be set first.
            Image.InstallInfo.IsModule = true;
            // A module with ConfigConfirm false is flagged as a power module; CalPowerModuleInfo
            // uses the same ConfigConfirm test to find the power modules in the list.
            if (_module.ModuleItem.ModuleInfo.ConfigConfirm == false)
            {
                Image.InstallInfo.IsPowerModule = true;
            }
            // Dimensions come from the integer forms of the module info.
            Image.InstallInfo.Length = _module.ModuleItem.ModuleInfo.LengthInt;
            Image.InstallInfo.Width = _module.ModuleItem.ModuleInfo.WidthInt;
            Image.InstallInfo.Height = _module.ModuleItem.ModuleInfo.HeightInt;
            // Does nothing unless IsPowerModule was set on the lines above.
            CalPowerModuleInfo();
            // A new list replaces any earlier one and gets exactly one entry.
            Image.InstallInfo.PicName = new List<PicModel>();
            // With an Appearance value the picture name is that value and OrderNumber goes into
            // ModuleName; without it OrderNumber is used as the picture name.
            if (_module.ModuleItem.ModuleInfo.Appearance != null)
            {
                Image.InstallInfo.PicName.Add(new PicModel() { ModuleName = _module.ModuleItem.ModuleInfo.OrderNumber.Value, PicName = _module.ModuleItem.ModuleInfo.Appearance.Value });
            }
            else
            {
                Image.InstallInfo.PicName.Add(new PicModel() { PicName = _module.ModuleItem.ModuleInfo.OrderNumber.Value });
            }
        }

        /// <summary>
        /// 计算电源模块所供给模块的残余电流
        /// </summary>
        public void CalPowerModuleInfo()
        {
            int curIndex;// 模块在模块列表中的索引
            int powerNum = 0;   //电源模块数
            int nextPowerIndex = 0; //最接近的为下一个电源模块的索引
            Dictionary<int, int> powerIndexList = new Dictionary<int, int>();
            // Position of this module in the board's list; the calculation works on list
            // positions, not on slot numbers.
            curIndex = Module.Commboard.Modules.IndexOf(Module);
            if (Image.InstallInfo.IsPowerModule == true)
            {
                // Starts from the negation of this module's own PowerConsumptionInt and then
                // subtracts the consumption of each module this power module supplies.
                int residual = 0 - _module.ModuleItem.ModuleInfo.PowerConsumptionInt;
                for (int i = 0; i < Module.Commboard.Modules.Count; i++)
			    {
                    // Numbers the power modules 1, 2, 3… in list order; the key is the list index
                    // and the value is that ordinal.
                    if (Module.Commboard.Modules[i].ModuleInfo.ConfigConfirm == false)
                    {
                        powerNum += 1;
                        powerIndexList.Add(i, powerNum);
                    }
			    }
                // Finds the list index of the power module whose ordinal is one above this one.
                // FirstOrDefault yields a key of 0 when none exists, and a real next power module
                // always sits after curIndex, so 0 can only mean this is the last power module.
                nextPowerIndex = powerIndexList.FirstOrDefault(l => l.Value == powerIndexList[curIndex] + 1).Key;

                for (int i = 0; i < Module.Commboard.Modules.Count; i++)
                {
                    // Subtracts each module strictly between this power module and the next one,
                    // or every module after this one when there is no next. With power modules at
                    // 0 and 3 in [P, A, B, P, C], the first covers A and B and the second covers
                    // C; if the first has PowerConsumptionInt -1000 and A and B consume 200 and
                    // 300, residual is 1000 - 200 - 300 = 500.
                    if (i > curIndex && i < nextPowerIndex && nextPowerIndex > curIndex ||
                        (nextPowerIndex == 0 && i > curIndex && i < Module.Commboard.Modules.Count && curIndex != Module.Commboard.Modules.Count))
                    {
                        residual = residual - Convert.ToInt32(Module.Commboard.Modules[i].ModuleInfo.PowerConsumption);
                    }
                }

                Image.InstallInfo.ModuleResidualCurrent = residual.ToString();
                // isOk becomes true when any module from index 0 up to and including this one has
                // a nonzero SlotNum.
                bool isOk = false;
                for (int i = 0; i < curIndex+1; i++)
			    {
			         if(Module.Commboard.Modules[i].SlotNum != 0)
                     {
                         isOk = true;
                         break;
                     }
			    }
                // With no slotted module up to here, every earlier module has SlotNum 0, so both
                // branches report the 1-based list position: 1 at index 0, otherwise curIndex + 1.
                if (isOk == false)
                {
                    if (curIndex == 0)
                    {
                        Module.Commboard.ModuleResidualCurrentList.Add(string.Format(LanguageSetting.AIOStringInfo.PowerMod_ResidualCurrent_A_N, 1, residual));
                    }
                    else if (Module.Commboard.Modules[curIndex - 1].SlotNum == 0)
                    {
                        Module.Commboard.ModuleResidualCurrentList.Add(string.Format(LanguageSetting.AIOStringInfo.PowerMod_ResidualCurrent_A_N, curIndex + 1, residual));
                    }
                }
                else
                {
                    // When the module just before this one has no slot, walks back from this
                    // module to index 1, counting unslotted modules until a slotted one gives the
                    // slot number to report.
                    if (Module.Commboard.Modules[curIndex - 1].SlotNum == 0)
                    {
                        int num = 0;
                        int index = 0;
                        // With slots [3, 4, 0, 0] and this module at index 3, the loop counts
                        // indexes 3 and 2 (num = 2) and stops at index 1 with index = 4, so the
                        // text gets 4, 2 and the residual.
                        for (int i = curIndex; i > 0; i--)
                        {
                            if (Module.Commboard.Modules[i].SlotNum != 0)
                            {
                                index = Module.Commboard.Modules[i].SlotNum;
                                break;
                            }
                            else
                            {
                                num++;
                            }
                        }
                        // Each call for a power module appends one formatted line to the board's
                        // ModuleResidualCurrentList.
                        Module.Commboard.ModuleResidualCurrentList.Add(string.Format(LanguageSetting.AIOStringInfo.PowerMod_ResidualCurrent_Ma, index, num, residual));

                    }
                    else
                    {
                        // When the previous module is slotted, its slot number is reported with a
                        // count of 1.
                        Module.Commboard.ModuleResidualCurrentList.Add(string.Format(LanguageSetting.AIOStringInfo.PowerMod_ResidualCurrent_Ma, Module.Commboard.Modules[curIndex - 1].SlotNum, 1, residual));
                    }
                }
            }
        }

        /// <summary>
        /// 模块是否在线
        /// </summary>
        public bool IsOnline
        {
            get
            {
                // Taken from the board node, so all modules under one board share its online
                // state.
                return CommBoardNode.IsOnline;
            }
        }

        #region 模块信息相关
        public string OrderType
        {
            get
            {
                return Module.ModuleItem.ModuleInfo.OrderNumber.Value;
            }
        }

        public string ModuleDescription
        {
            get
            {
                return Module.ModuleInfo.Description;
            }
        }

        public string Slot
        {
            get
            {
                // For SlotNum 3 this gives "3" followed by the localized slot text.
                return Module.SlotNum.ToString() + LanguageSetting.AIOStringInfo.Slot;
            }
        }
        #endregion

        #region 模块状态相关
        public string Protocol
        {
            get
            {
                return CommBoardNode.Protocol;
            }
        }

        /// <summary>
        /// 监视通讯模块的库状态，发生变化时提示UI刷新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommBoardNode_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only changes of IsOnline are handled; other board node properties are ignored.
            if (e.PropertyName.Equals("IsOnline"))
            {
                OnlineStateChanged(CommBoardNode.IsOnline);
                // ProcessImage keeps its own IsOnline copy, so it is set here after the node's own
                // update.
                ProcessImage.IsOnline = IsOnline;
                // Only the selected node pushes its Image and ProcessImage on the refresh message
                // channels.
                if (IsSelected)
                {
                    Messenger.Default.Send(Image, "ImageRefresh");
                    Messenger.Default.Send(ProcessImage, "ProcessImageRefresh");
                }
            }
        }
        /// <summary>
        /// 模块在线状态改变更新UI
        /// </summary>
        /// <param name="online"></param>
        private void OnlineStateChanged(bool online)
        {
            if (online)
            {
                FontStyle = FontStyles.Italic;
            }
            else
            {
                FontStyle = FontStyles.Normal;
                // Going offline replaces both online data structures with new, empty ones, so
                // UpdataImageOnlineData below builds the image data from empty values.
                _module.BladeIOFunctionData = new BoxPconn.Model.BladeIOFunctionDataStruct();
                _module.BladeIOBasicInfoData = new BoxPconn.Model.BladeIOBasicInfoDataStruct();
            }
            Image.IsOnline = online;
            // Most menu and toolbar enable rules include !IsOnline, so both are recomputed on
            // every change.
            UpdataMenuItems();
            UpdataToolMenu();
            UpdataImageOnlineData();
            RaisePropertyChanged(() => Parameter);
        }
        #endregion

        /// <summary>
        /// 模块配置文件更新提醒刷新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Module_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // A change of the submodule list rebuilds all child nodes.
                case "SubModules":
                    RefreshChild();
                    break;
                case "DisplayName":
                    // NodeName embeds DisplayName, so the tree label has to be raised again.
                    RaisePropertyChanged(() => NodeName);
                    Image.AIoInfo.ModuleName = _module.DisplayName;
                    if (IsSelected)
                    {
                        Messenger.Default.Send(Image, "ImageRefresh");
                        Messenger.Default.Send(Image, "InstallImageRefresh");
                    }
                    // The board recomputes item addresses after a rename; other property names
                    // fall through without any action.
                    CommBoardNode.CommBoard.UpdateItemAddress();
                    break;
            }
        }

        /// <summary>
        /// 进入子模块配置界面
        /// </summary>
        protected void SubmoduleConfig()
        {
            // Submodules cannot be edited while the board is online; the method then returns
            // without logging.
            if (IsOnline == true)
            {
                return;
            }
            CreateSubModuleViewModel createSubModuleVM = new CreateSubModuleViewModel();
            createSubModuleVM.InitModuleViewModel(_module);
            // A module that takes no submodules has shown its message and ended the dialog before
            // it opens, so no window is shown for it.
            if (createSubModuleVM.DialogResult != false)
            {
                AIOMessage.Send(new RenveLix.Messages.ShowCreateSubModuleWindowCommand(createSubModuleVM));
            }
            // Logged whether or not the dialog window was shown.
            Logger.Info(NodeName, LanguageSetting.AIOStringInfo.SubModuleManage);
        }
        /// <summary>
        /// 删除节点
        /// </summary>
        public void Dodelete()
        {
            // Removal and reselection run only after the user confirms with OK.
            if (MessageBox.Show(string.Format(LanguageSetting.AIOStringInfo.DoDelete, NodeName), "Tips", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                // The index is taken before Remove, so afterwards it points at the module that
                // followed the deleted one.
                int index = this.CommBoardNode.CommBoard.Modules.IndexOf(ModuleItem);
                this.CommBoardNode.CommBoard.Modules.Remove(ModuleItem);
                // Sibling menus depend on list position (Up and Down enablement), so the board
                // node refreshes all of them.
                this.CommBoardNode.UpdataChildMenu();
                Logger.Info(NodeName, LanguageSetting.AIOStringInfo.CommboardDelete);
                // Selects the node now at the old position; if the deleted module was last, the
                // new last one is selected, and with no modules left nothing is selected.
                if (this.CommBoardNode.Children.Count() > index)
                {
                    this.CommBoardNode.Children[index].IsSelected = true;
                }
                else
                {
                    if (this.CommBoardNode.Children.Count() > 0)
                    {
                        this.CommBoardNode.Children.Last().IsSelected = true;
                    }
                }
            }
            // Runs whether the user confirmed or cancelled.
            Module.Commboard.CheckPower();
        }

        #region 右键菜单和工具菜单
        /// <summary>
        /// 初始化菜单栏
        /// </summary>
        private void InitContextMenu()
        {
            _addmoduleMenu = AddMenuItem(LanguageSetting.AIOStringInfo.SubModuleManage, "/Resources/Images/AIOImg/Toolicons/ModuleConfig.png", () =>
            {
                SubmoduleConfig();
            });
            // Upload and download run asynchronously; any exception is caught and written to the
            // log as a warning, so a failed transfer ends in a log entry only.
            _uploadMenu = AddMenuItem(LanguageSetting.AIOStringInfo.ModuleUploadConfig, "/Resources/Images/AIOImg/Toolicons/ModuleUpload.png", async () =>
            {
                try
                {
                    await ModuleItem.UploadAllParamsAsync();
                    Logger.Info(NodeName, LanguageSetting.AIOStringInfo.MsgUploadConfigSuccess);
                }
                catch (Exception ex)
                {

                    Logger.Warning(NodeName, ex.Message);
                }
            });
            _downloadMenu = AddMenuItem(LanguageSetting.AIOStringInfo.ModuleDownloadConfig, "/Resources/Images/AIOImg/Toolicons/ModuleDownload.png", async () =>
            {
                try
                {
                    await ModuleItem.DownloadAllParamsAsync();
                    Logger.Info(NodeName, LanguageSetting.AIOStringInfo.MsgDownloadConfigSuccess);
                }
                catch (Exception ex)
                {

                    Logger.Warning(NodeName, ex.Message);
                }
            });
            _renameMenu = AddMenuItem(LanguageSetting.AIOStringInfo.Rename, "/Resources/Images/AIOImg/Toolicons/ModuleRename.png", () =>
            {
                AIOMessage.Send(new RenveLix.Messages.RenameCommand(_module));
            });
            // The context menu entry checks IsOnline again before deleting, while the toolbar
            // Delete button calls Dodelete directly and relies on its enable flag.
            _deleteMenu = AddMenuItem(LanguageSetting.AIOStringInfo.CommboardDelete, "/Resources/Images/AIOImg/Toolicons/ModuleDelete.png", () =>
            {
                if (IsOnline)
                {
                    return;
                }
                Dodelete();
            });

            _copy = AddMenuItem(LanguageSetting.AIOStringInfo.Copy, "/Resources/Images/AIOImg/Toolicons/ModuleCopy.png", () =>
            {
                // The copy itself is done by whatever receives the "DoModuleCopy" token; the
                // payload is an empty string.
                Messenger.Default.Send("", "DoModuleCopy");
                Logger.Info(NodeName, LanguageSetting.AIOStringInfo.Copy);
            });
            _paste = AddMenuItem(LanguageSetting.AIOStringInfo.Paste, "/Resources/Images/AIOImg/paste.png", () =>
            {
                DoPaste();
            });
            _up = AddMenuItem(LanguageSetting.AIOStringInfo.Up, "/Resources/Images/AIOImg/Toolicons/Up.png", () =>
            {
                DoUp();
            });
            _down = AddMenuItem(LanguageSetting.AIOStringInfo.Down, "/Resources/Images/AIOImg/Toolicons/Down.png", () =>
            {
                DoDown();
            });
            _exportMap = AddMenuItem(LanguageSetting.AIOStringInfo.SaveMap, "/Resources/Images/AIOImg/Toolicons/Save.png", () =>
            {
                DoExportMap();
            });
            _dpConfig = AddMenuItem(LanguageSetting.AIOStringInfo.DPConfig, "/Resources/Images/AIOImg/Toolicons/DP.png", () =>
            {
                DoCallDPConfig();
            });
        }
        /// <summary>
        /// 更新菜单栏
        /// </summary>
        public void UpdataMenuItems()
        {
            // The enable rules here are repeated in UpdataToolMenu; a change to one set needs the
            // same change in the other.
            _addmoduleMenu.Enable = !IsOnline;
            // Upload and download need all three: offline, ConfigConfirm true and the
            // AlreadyConfirm icon. Visibility depends on the icon alone.
            _uploadMenu.Enable = !IsOnline && (Module.ModuleInfo.ConfigConfirm) && (Icon == "pack://application:,,,/Resources/Images/AIOImg/Modu/AlreadyConfirm.png");
            _uploadMenu.Visiable = (Icon == "pack://application:,,,/Resources/Images/AIOImg/Modu/AlreadyConfirm.png");
            _downloadMenu.Enable = !IsOnline && (Module.ModuleInfo.ConfigConfirm) && (Icon == "pack://application:,,,/Resources/Images/AIOImg/Modu/AlreadyConfirm.png");
            _downloadMenu.Visiable = (Icon == "pack://application:,,,/Resources/Images/AIOImg/Modu/AlreadyConfirm.png");
            _deleteMenu.Enable = !IsOnline;
            _renameMenu.Enable = !IsOnline;
            // Copy, export map and the DP configuration item are enabled in every state.
            _copy.Enable = true;
            // Up is disabled for the first module in the list and Down for the last; the
            // non-short-circuit & evaluates IndexOf even when online.
            _up.Enable = !IsOnline & (this.CommBoardNode.CommBoard.Modules.IndexOf(this.Module) != 0);
            _down.Enable = !IsOnline & (this.CommBoardNode.CommBoard.Modules.IndexOf(this.Module) != this.CommBoardNode.CommBoard.Modules.Count() - 1);
            _exportMap.Enable = true;
            // Paste needs the board offline and a submodule node stored as CopyNode on the main
            // view model.
            if (IsOnline == false && CommBoardNode.ProjectsNode.Main.CopyNode is SubmoduleViewModel)
            {
                _paste.Enable = true;
            }
            else
            {
                _paste.Enable = false;
            }
            _dpConfig.Enable = true;
        }
        /// <summary>
        /// 更新工具栏
        /// </summary>
        public void UpdataToolMenu()
        {
            // New button instances are made on every call with the same enable rules as
            // UpdataMenuItems; the DP configuration entry has a context menu item but no toolbar
            // button here.
            moduleConfig = new ModuleConfig(this, !IsOnline);
            uploadTool = new Upload(this, !IsOnline && (Module.ModuleInfo.ConfigConfirm) && (Icon == "pack://application:,,,/Resources/Images/AIOImg/Modu/AlreadyConfirm.png"));
            downloadTool = new Download(this, !IsOnline && (Module.ModuleInfo.ConfigConfirm) && (Icon == "pack://application:,,,/Resources/Images/AIOImg/Modu/AlreadyConfirm.png"));
            deleteTool = new Delete(this, !IsOnline);
            rename = new Rename(this, !IsOnline);
            copy = new Copy(this, true);
            if (CommBoardNode.ProjectsNode.Main.CopyNode is SubmoduleViewModel & !IsOnline)
            {
                paste = new Paste(this, true);
            }
            else
            {
                paste = new Paste(this, false);
            }
            up = new Up(this, !IsOnline & (this.CommBoardNode.CommBoard.Modules.IndexOf(this.Module) != 0));
            down = new Down(this, !IsOnline & (this.CommBoardNode.CommBoard.Modules.IndexOf(this.Module) != this.CommBoardNode.CommBoard.Modules.Count() - 1));
            exportMap = new ExportMap(this, true);

            // The shared list is cleared and refilled, and the order of the Add calls is the order
            // of the buttons in it.
            ToolMenu.toolMenuButtonModels.Clear();
            ToolMenu.toolMenuButtonModels.Add(moduleConfig);
            ToolMenu.toolMenuButtonModels.Add(uploadTool);
            ToolMenu.toolMenuButtonModels.Add(downloadTool);
            ToolMenu.toolMenuButtonModels.Add(deleteTool);
            ToolMenu.toolMenuButtonModels.Add(rename);
            ToolMenu.toolMenuButtonModels.Add(copy);
            ToolMenu.toolMenuButtonModels.Add(paste);
            ToolMenu.toolMenuButtonModels.Add(up);
            ToolMenu.toolMenuButtonModels.Add(down);
            ToolMenu.toolMenuButtonModels.Add(exportMap);
            RaisePropertyChanged("ToolMenu");
            // Only the selected node sends its toolbar on the "ToolMenuUpdate" channel.
            if (IsSelected)
            {
                Messenger.Default.Send(ToolMenu, "ToolMenuUpdate");
            }
        }
        #endregion

        /// <summary>
        /// 获取模块ID
        /// </summary>
        public uint ModuleId
        {
            get 
            {
                return _module.ModuleID;
            }
        }
        /// <summary>
        /// 更新子模块
        /// </summary>
        public void RefreshChild()
        {
            // -1 means no child was selected before the rebuild.
            int index = -1;
            foreach (var a in Children)
            {
                SubmoduleViewModel child = a as SubmoduleViewModel;
                if (a.IsSelected)
                {
                    index = Children.IndexOf(a);
                }
                // Each old child detaches its own handlers before the list is cleared.
                child.ClearSubmoduleViewModel();
            }
            Children.Clear();
            foreach (var item in _module.SubModules)
            {
                // One new node per submodule, in the model's order.
                Children.Add(new SubmoduleViewModel(this, item));
            }
            // Restores the selection at the same position, or at the last node if the list shrank;
            // with 3 children and index 2 selected, a rebuild to 2 children selects index 1.
            if (Children.Count() > 0 && index != -1)
            {
                if (index < Children.Count())
                {
                    Children[index].IsSelected = true;
                }
                else
                {
                    Children[Children.Count() - 1].IsSelected = true;
                }
            }
        }

        /// <summary>
        /// 通过槽位显示模块名称
        /// </summary>
        public override string NodeName
        {
            get
            {
                // SlotNum 0 shows the plain name; slot 2 with name "X" shows "2.X".
                if (ModuleItem.SlotNum != 0)
                {
                    return ModuleItem.SlotNum.ToString() + "." + ModuleItem.DisplayName;
                }
                else
                {
                    return ModuleItem.DisplayName;
                }
            }
        }

        /// <summary>
        /// 模块与给定的通讯模块满足从属关系，则可以挂接
        /// </summary>
        public CommBoardViewModel CommBoardNode { get; private set; }

        /// <summary>
        /// 模块实体
        /// </summary>
        public ModuleModel ModuleItem
        {
            get 
            {
                return _module;
            }
        }

        /// <summary>
        /// 粘贴子模块
        /// </summary>
        public void DoPaste()
        {
            if (CommBoardNode.ProjectsNode.Main.CopyNode is SubmoduleViewModel)
            {
                SubmoduleViewModel submodulevm = CommBoardNode.ProjectsNode.Main.CopyNode as SubmoduleViewModel;
                // CheckSubSlot decides whether the submodule fits this module; when it returns
                // false nothing is added and nothing is logged.
                if (Module.CheckSubSlot(submodulevm.Submodule.SubmoduleItemItem))
                {
                    var copy = submodulevm.Submodule;
                    // A new model is built from the source's SubmoduleItemItem; the display name
                    // is set through the _displayName field and the source's ConfigDatas value is
                    // assigned to the new item.
                    var item = new SubmoduleModel(ModuleItem, copy.SubmoduleItemItem);
                    item._displayName = copy.DisplayName;
                    item.VirtualSubmoduleItem.ConfigDatas = copy.VirtualSubmoduleItem.ConfigDatas;
                    Logger.Info(NodeName, LanguageSetting.AIOStringInfo.Paste);
                    ModuleItem.SubModules.Add(item);
                    // Raising "SubModules" runs Module_PropertyChanged, which calls RefreshChild
                    // to rebuild the child nodes, including the pasted one.
                    ModuleItem.RaisePropertyChanged("SubModules");
                }
            }
            else
            {
                Logger.Error(NodeName, LanguageSetting.AIOStringInfo.NoSubmodule);
            }
        }

        /// <summary>
        /// 跟上面相邻的互换顺序
        /// </summary>
        public void DoUp()
        {
            // A confirmed module may move only if the board accepts the slot and index exchange;
            // an unconfirmed module moves without that check.
            if (Module.ModuleInfo.ConfigConfirm)//确认过的模块
            {
                int slot = Module.SlotNum;
                int index = Module.Commboard.Modules.IndexOf(Module);
                // For a module at index 3 in slot 5 the board is asked about slots 5 and 4 and
                // indexes 3 and 2.
                if (Module.Commboard.CheckSlotNumDoExchange(slot, (slot - 1), index, (index - 1)))
                {
                    if (index != 0)
                    {
                        // The neighbour above is selected before the collection move.
                        CommBoardNode.Children[index - 1].IsSelected = true;
                        Module.Commboard.Modules.Move(index, index - 1);
                        Logger.Info(NodeName, LanguageSetting.AIOStringInfo.Up);
                        CommBoardNode.UpdataChildMenu();
                    }
                    // The power check runs whenever the exchange check passes, even at index 0
                    // where nothing moves.
                    Module.Commboard.CheckPower();
                }
            }
            else    //未确认过的模块
            {
                int index = Module.Commboard.Modules.IndexOf(Module);
                if (index != 0)
                {
                    CommBoardNode.Children[index - 1].IsSelected = true;
                    Module.Commboard.Modules.Move(index, index - 1);
                    Logger.Info(NodeName, LanguageSetting.AIOStringInfo.Up);
                    CommBoardNode.UpdataChildMenu();
                }
                Module.Commboard.CheckPower();
            }
        }

        /// <summary>
        /// 跟下面相邻的交换顺序
        /// </summary>
        public void DoDown()
        {
            if (Module.ModuleInfo.ConfigConfirm)//确认过的模块
            {
                int slot = Module.SlotNum;
                int index = Module.Commboard.Modules.IndexOf(Module);
                // Mirrors DoUp: for index 3 in slot 5 the board is asked about slots 5 and 6 and
                // indexes 3 and 4.
                if (Module.Commboard.CheckSlotNumDoExchange(slot, (slot + 1), index, (index + 1)))
                {
                    // The last module in the list cannot move down; the power check below still
                    // runs.
                    if (index != Module.Commboard.Modules.Count() - 1)
                    {
                        CommBoardNode.Children[index + 1].IsSelected = true;
                        Module.Commboard.Modules.Move(index, index + 1);
                        Logger.Info(NodeName, LanguageSetting.AIOStringInfo.Down);
                        CommBoardNode.UpdataChildMenu();
                    }
                    Module.Commboard.CheckPower();
                }
            }
            else //未确认的模块
            {
                int index = Module.Commboard.Modules.IndexOf(Module);
                if (index != Module.Commboard.Modules.Count() - 1)
                {
                    CommBoardNode.Children[index + 1].IsSelected = true;
                    Module.Commboard.Modules.Move(index, index + 1);
                    Logger.Info(NodeName, LanguageSetting.AIOStringInfo.Down);
                    CommBoardNode.UpdataChildMenu();
                }
                Module.Commboard.CheckPower();
            }
        }

        /// <summary>
        /// 导出映射表
        /// </summary>
        public void DoExportMap()
        {
            // The export is done by the receiver of the "DoModuleExportMap" token; the payload is
            // an empty string.
            Messenger.Default.Send("", "DoModuleExportMap");
        }

        public partial class ModuleConfig : ToolMenuButtonModel
        {
            /// <summary>
            /// Each nested button keeps the view model that created it and forwards mouse-up to one
            /// of its methods.
            /// </summary>
            private ModuleViewModel _moduleViewModel;

            /// <summary>
            /// The first base argument is the button's identifier and the second its localized
            /// label.
            /// </summary>
            public ModuleConfig(ModuleViewModel moduleViewModel, bool enable) : base("ModuleConfig", LanguageSetting.AIOStringInfo.SubModuleManage, enable)
            {
                _moduleViewModel = moduleViewModel;
            }

            public override void MenuButtonUp_Do(object sender, System.Windows.Input.MouseEventArgs e)
            {
                _moduleViewModel.SubmoduleConfig();
            }
        }

        #region 菜单类
        /// <summary>
        /// 上传侧指右工具、菜单事件
        /// </summary>
        public partial class Upload : ToolMenuButtonModel
        {
            private ModuleViewModel _moduleViewModel;

            public Upload(ModuleViewModel moduleViewModel, bool enable) : base("Upload", LanguageSetting.AIOStringInfo.ModuleUploadConfig, enable)
            {
                _moduleViewModel = moduleViewModel;
            }
            
            public async override void MenuButtonUp_Do(object sender, System.Windows.Input.MouseEventArgs e)
            {
                try
                {
                    await _moduleViewModel.ModuleItem.UploadAllParamsAsync();
                    _moduleViewModel.Logger.Info(_moduleViewModel.NodeName, LanguageSetting.AIOStringInfo.MsgUploadConfigSuccess);
                }
                catch (Exception ex)
                {
                    _moduleViewModel.Logger.Warning(_moduleViewModel.NodeName, ex.Message);
                }
            }
        }

        /// <summary>
        /// 下载侧指右工具、菜单事件
        /// </summary>
        public partial class Download : ToolMenuButtonModel
        {
            private ModuleViewModel _moduleViewModel;

            public Download(ModuleViewModel moduleViewModel, bool enable) : base("Download", LanguageSetting.AIOStringInfo.ModuleDownloadConfig, enable)
            {
                _moduleViewModel = moduleViewModel;
            }
            /// <summary>
            /// 0 means idle and 1 means a download is in progress; it is reset after a finished
            /// download and in the catch block.
            /// </summary>
            private int downNum;    //防止多次点击下载键，用于变量计数
            public async override void MenuButtonUp_Do(object sender, System.Windows.Input.MouseEventArgs e)
            {
                try
                {
                    // A press while a download is awaited logs the NotRepeatDown warning instead
                    // of starting a second download.
                    if (downNum == 0)
                    {
                        downNum = 1;
                        await _moduleViewModel.ModuleItem.DownloadAllParamsAsync();
                        downNum = 0;
                        _moduleViewModel.Logger.Info(_moduleViewModel.NodeName, LanguageSetting.AIOStringInfo.MsgDownloadConfigSuccess);
                    }
                    else
                    {
                        _moduleViewModel.Logger.Warning(_moduleViewModel.NodeName, LanguageSetting.AIOStringInfo.NotRepeatDown);
                    }
                }
                catch (Exception ex)
                {
                    downNum = 0;
                    _moduleViewModel.Logger.Warning(_moduleViewModel.NodeName, ex.Message);
                }
            }
        }

        public partial class Rename : ToolMenuButtonModel
        {
            private ModuleViewModel _moduleViewModel;

            public Rename(ModuleViewModel moduleViewModel, bool enable) : base("Rename", LanguageSetting.AIOStringInfo.Rename, enable)
            {
                _moduleViewModel = moduleViewModel;
            }

            public override void MenuButtonUp_Do(object sender, System.Windows.Input.MouseEventArgs e)
            {
                // Sends a rename request carrying the module model; the rename is carried out by
                // the receiver.
                AIOMessage.Send(new RenveLix.Messages.RenameCommand(_moduleViewModel._module));
            }
        }

        public partial class Delete : ToolMenuButtonModel
        {
            private ModuleViewModel _moduleViewModel;

            public Delete(ModuleViewModel moduleViewModel, bool enable) : base("Delete", LanguageSetting.AIOStringInfo.CommboardDelete, enable)
            {
                _moduleViewModel = moduleViewModel;
            }

            public override void MenuButtonUp_Do(object sender, System.Windows.Input.MouseEventArgs e)
            {
                // Does not check IsOnline itself; the enable flag given by UpdataToolMenu is
                // !IsOnline.
                _moduleViewModel.Dodelete();
            }
        }

        public partial class Copy : ToolMenuButtonModel
        {
            private ModuleViewModel _moduleViewModel;

            public Copy(ModuleViewModel moduleViewModel, bool enable) : base("Copy", LanguageSetting.AIOStringInfo.Copy, enable)
            {
                _moduleViewModel = moduleViewModel;
            }

            public override void MenuButtonUp_Do(object sender, System.Windows.Input.MouseEventArgs e)
            {
                Messenger.Default.Send("", "DoModuleCopy");
                _moduleViewModel.Logger.Info(_moduleViewModel.NodeName, LanguageSetting.AIOStringInfo.Copy);
            }
        }

        public partial class Paste : ToolMenuButtonModel
        {
            private ModuleViewModel _moduleViewModel;

            public Paste(ModuleViewModel moduleViewModel, bool enable) : base("Paste", LanguageSetting.AIOStringInfo.Paste, enable)
            {
                _moduleViewModel = moduleViewModel;
            }

            public override void MenuButtonUp_Do(object sender, System.Windows.Input.MouseEventArgs e)
            {
                _moduleViewModel.DoPaste();
            }
        }

        public partial class Up : ToolMenuButtonModel
        {
            private ModuleViewModel _moduleViewModel;

            public Up(ModuleViewModel moduleViewModel, bool enable) : base("Up", LanguageSetting.AIOStringInfo.Up, enable)
            {
                _moduleViewModel = moduleViewModel;
            }

            public override void MenuButtonUp_Do(object sender, System.Windows.Input.MouseEventArgs e)
            {
                _moduleViewModel.DoUp();
            }
        }

        public partial class Down : ToolMenuButtonModel
        {
            private ModuleViewModel _moduleViewModel;

            public Down(ModuleViewModel moduleViewModel, bool enable) : base("Down", LanguageSetting.AIOStringInfo.Down, enable)
            {
                _moduleViewModel = moduleViewModel;
            }

            public override void MenuButtonUp_Do(object sender, System.Windows.Input.MouseEventArgs e)
            {
                _moduleViewModel.DoDown();
            }
        }

        public partial class ExportMap : ToolMenuButtonModel
        {
            private ModuleViewModel _moduleViewModel;

            public ExportMap(ModuleViewModel moduleViewModel, bool enable) : base("ExportMap", LanguageSetting.AIOStringInfo.SaveMap, enable)
            {
                _moduleViewModel = moduleViewModel;
            }

            public override void MenuButtonUp_Do(object sender, System.Windows.Input.MouseEventArgs e)
            {
                _moduleViewModel.DoExportMap();
            }
        }
        #endregion

        /// <summary>
        /// 调用DP的配置工具
        /// </summary>
        public void DoCallDPConfig()
        {
            string newPath = string.Empty;
            string exePath = string.Empty;
            string languageSet = string.Empty; 
            // The install path comes from a registry value under HKLM\SOFTWARE. When that value
            // is missing, a DP folder under the application directory is used instead.
            RegistryKey soft = Registry.LocalMachine.OpenSubKey(@"SOFTWARE", false);
            // A missing SUBKEY or value gives an empty string, which selects the fallback branch
            // below.
            string insPath = soft == null ? string.Empty : Convert.ToString(soft.GetValue(@"Melvilor_FA_BladeIO", ""));
            if (!string.IsNullOrEmpty(insPath))
            {
                // The executable and the language file are both located under the installation
                // root.
                exePath = insPath + @"\\DP_BladeIO_CONFIG\\DP_BladeIOConfig.exe";
                languageSet = insPath + @"\\config\\languageset.ini";
            }
            else
            {
                // Fallback root: a DP folder under the application's base directory.
                newPath = AppDomain.CurrentDomain.BaseDirectory + @"DP\";
                exePath = newPath + @"\\DP_BladeIO_CONFIG\\DP_BladeIOConfig.exe";
                languageSet = newPath + @"\\config\\languageset.ini";
            }

            // The language file must exist; otherwise the InstallDP message is shown even if the
            // executable is present.
            if (File.Exists(languageSet))
            {
                List<string> p = File.ReadAllLines(languageSet).ToList();
                // Only the first line starting with "languageset=" is rewritten: "chs" when the
                // current language equals chs ignoring case, "eng" for any other language.
                for (int i = 0; i < p.Count; i++)
                {
                    if (p[i].StartsWith(@"languageset=") == true)
                    {
                        if (GloableConfigManager.Instance.CurrentLanguage.ToUpper() == "chs".ToUpper())
                        {
                            p[i] = @"languageset=chs";
                        }
                        else
                        {
                            p[i] = @"languageset=eng";
                        }
                        break;
                    }
                }
                // The file is written back even when no line matched, and always before the tool
                // is started.
                File.WriteAllLines(languageSet, p);
                if (File.Exists(exePath))
                {
                    Process.Start(exePath);
                }
                else
                {
                    MessageBox.Show(LanguageSetting.AIOStringInfo.InstallDP);
                }
            }
            else
            {
                MessageBox.Show(LanguageSetting.AIOStringInfo.InstallDP);
            }
        }

        /// <summary>
        /// 更新模块图片的在线数据
        /// </summary>
        public void UpdataImageOnlineData()
        {
            // Built from the module's current data structures, which are empty ones after
            // OnlineStateChanged handles a switch to offline.
            Image.OnlineModuleInfo = new OnlineModuleInfo(this._module.BladeIOFunctionData, this._module.BladeIOBasicInfoData);
        }

    }
}
