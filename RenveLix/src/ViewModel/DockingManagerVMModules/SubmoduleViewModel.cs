/*
 * Presents one submodule of a module as a tree node, with its image info, parameter, process image
 * and address map views, a right-click menu and a toolbar. The constructor wires it to the
 * submodule model, the parent module node and that node's communication board, and the handlers
 * keep names, selection messages and online state in step. Context-menu items and toolbar buttons
 * are two separate sets for the same actions (upload, download, rename, delete, copy, move up or
 * down, export map), both calling the same model methods or messenger tokens. Each time the online
 * state or sibling order changes, the enable flags of both sets are recomputed.
 */
using RenveLix.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using LanguageSetting;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace RenveLix.ViewModel.DockingManagerVMModules
{
    public class SubmoduleViewModel : AioNodeViewModel
    {
        /// <summary>
        /// The model this node wraps. It is also the object shown in the property grid, and the
        /// property-grid handler reassigns it from there.
        /// </summary>
        private SubmoduleModel _submodule;

        #region 工具菜单

        private ModuleViewModel _moduleNode;
        /// <summary>
        /// Right-click context-menu entries, created once in InitContextMenu and only re-enabled or
        /// disabled afterwards by UpdataMenuItems.
        /// </summary>
        private MenuItemBase _uploadMenu;
        private MenuItemBase _downloadMenu;
        private MenuItemBase _renameMenu;
        private MenuItemBase _deleteMenu;
        private MenuItemBase _copy;
        private MenuItemBase _up;
        private MenuItemBase _down;
        private MenuItemBase _exportMap;
        /// <summary>
        /// Toolbar button models. Unlike the context-menu entries, these are rebuilt as new objects
        /// on every UpdataToolMenu call, so holding a reference to an older one gives a stale
        /// enable flag.
        /// </summary>
        private Upload uploadTool;
        private Download downloadTool;
        private Delete deleteTool;
        private Rename rename;
        private Copy copy;
        private Up up;
        private Down down;
        private ExportMap exportMap;
        #endregion 工具菜单

        public ILog Logger
        {
            get
            {
                // Asks the factory for a logger on every access, so no logger instance is cached
                // in this node.
                return LoggerFactory.GetLogger();
            }
        }

        public SubmoduleModel Submodule
        {
            get
            {
                return _submodule;
            }
        }

        public SubmoduleViewModel(ModuleViewModel moduleViewModel, SubmoduleModel module)
        {
            this._submodule = module;
            _submodule.PropertyChanged += Submodule_PropertyChanged;
            // ModuleNode must be set before anything below reads IsOnline, Protocol or the
            // module's sibling list, since all of these go through it.
            this.ModuleNode = moduleViewModel;
            ToolTip = module.ModuleInfo.ModuleType;
            // Children are drawn one point smaller than their parent module node.
            FontSize = moduleViewModel.FontSize - 1;
            Image = new ImageViewModel();

            Icon = LocalRes.Resources.GetIcon_Submodule();

            //右键上下文菜单
            InitContextMenu();
            // InitContextMenu has to run first, because UpdataMenuItems writes the Enable flag of
            // the menu entries it creates and would dereference null fields otherwise.
            UpdataToolMenu();
            UpdataMenuItems();

            // 初始化图片所展示的状态信息
            Image.AIoInfo.ModuleName = module.DisplayName;
            Image.AIoInfo.ModuleID = module.SubmoduleItemItem.SubmoduleIdentNumber;
            Image.AIoInfo.Description = module.ModuleInfo.Description;
            Image.AIoInfo.ModuleType = ModuleType.Submodule;
            Image.AIoInfo.HardwareRelease = module.ModuleInfo.HardwareRelease;
            Image.AIoInfo.SoftwareRelease = module.ModuleInfo.SoftwareRelease;
            Image.AIoInfo.VendorName = module.ModuleInfo.VendorName;
            Image.AIoInfo.PowerConsumption = module.ModuleInfo.PowerConsumption;

            //初始化参数列表
            Parameter = new ParameterViewModel(module.VirtualSubmoduleItem);

            ProcessImage = new ProcessImageViewModel(module.VirtualSubmoduleItem);

            // Protocol is read through ModuleNode here, which is one more reason ModuleNode is
            // assigned earlier.
            AddressMap = new AddressMapViewModel(module, this.Protocol);

            // The online-state handler listens on the communication board node, two levels up, not
            // on the parent module node.
            ModuleNode.CommBoardNode.PropertyChanged += ModuleNode_PropertyChanged;
            //注册属性框事件
            ShowInPropertyGird = _submodule;
            ShowInPropertyGird.PropertyChanged += ShowInPropertyGird_PropertyChanged;
        }

        ~SubmoduleViewModel()
        {
            ClearSubmoduleViewModel();
        }

        public void ClearSubmoduleViewModel()
        {
            // Detaches the three handlers attached in the constructor. The finalizer calls this
            // too, and callers can also invoke it directly.
            _submodule.PropertyChanged -= Submodule_PropertyChanged;
            ModuleNode.CommBoardNode.PropertyChanged -= ModuleNode_PropertyChanged;
            ShowInPropertyGird.PropertyChanged -= ShowInPropertyGird_PropertyChanged;
        }

        /// <summary>
        /// Rebuilds both the toolbar buttons and the context-menu enable flags. The string argument
        /// is not read.
        /// </summary>
        public void UpdataMenu(string a)
        {
            UpdataToolMenu();
            UpdataMenuItems();
        }

        public string SubModuleIDString
        {
            get
            {
                return _submodule.SubModuleIDString;
            }
        }

        public bool IsBusy
        {
            get
            {
                // Busy state and its tip text live on the parent module node, so setting them here
                // shows the same state for the module and all of its submodules.
                return ModuleNode.IsBusy;
            }
            set
            {
                ModuleNode.IsBusy = value;
            }
        }
        public string IsBusyTips
        {
            get
            {
                return ModuleNode.IsBusyTips;
            }
            set
            {
                ModuleNode.IsBusyTips = value;
            }
        }

        public string OrderType
        {
            get
            {
                return "";
            }
        }

        public string ModuleDescription
        {
            get
            {
                return Submodule.ModuleInfo.Description;
            }
        }

        public string Slot
        {
            get
            {
                // Combines the parent module's slot with this submodule's slot: module slot 3 and
                // submodule slot 2 give "3.2".
                return Submodule.ModuleModel.SlotNum + "." + Submodule.SlotNum;
            }
        }

        private void ShowInPropertyGird_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Points the wrapped model at whatever the property grid currently holds, whenever any
            // of its properties change.
            _submodule = (SubmoduleModel)ShowInPropertyGird;
        }

        public ModuleViewModel ModuleNode
        {
            get { return this._moduleNode; }
            private set { this._moduleNode = value; }
        }

        private void Submodule_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a rename matters here. Other property changes of the model are ignored by this
            // node.
            if (e.PropertyName.Equals("DisplayName"))
            {
                RaisePropertyChanged(() => NodeName);
                Image.AIoInfo.ModuleName = _submodule.DisplayName;
                if (IsSelected)
                {
                    // The image is sent again only while this node is selected, under both the
                    // "Image" and "ImageSubmodule" tokens, so listening views pick up the new
                    // name.
                    Messenger.Default.Send<ImageViewModel>(Image, "Image");
                    Messenger.Default.Send<ImageViewModel>(Image, "ImageSubmodule");
                }
                // After the rename, the board is asked to recompute item addresses.
                this.ModuleNode.CommBoardNode.CommBoard.UpdateItemAddress();
            }
        }

        private bool IsOnline
        {
            get
            {
                return ModuleNode.IsOnline;
            }
        }

        public string Protocol
        {
            get { return ModuleNode.Protocol; }
        }

        /// <summary>
        /// 删除模板
        /// </summary>
        public void Dodelete()
        {
            // Nothing changes unless the user answers Yes in the confirmation box.
            if ((MessageBox.Show(string.Format(AIOStringInfo.DoDelete, NodeName), "ALERT", MessageBoxButton.YesNo)) == MessageBoxResult.Yes)
            {
                int a = ModuleNode.ModuleItem.SubModules.IndexOf(this._submodule);
                // The index plus two and -1 are handed to the module's slot check. Removal goes
                // ahead only when that check returns true.
                if (ModuleNode.Module.CheckSubSlotNumToEnd(a + 2, -1) == true)
                {
                    ModuleNode.ModuleItem.SubModules.Remove(this._submodule);
                    ModuleNode.UpdataChildMenu();
                    Logger.Info(NodeName, AIOStringInfo.CommboardDelete);
                    // Selection moves to a neighbour. With three children, deleting index 0
                    // selects the one now at index 0, which was formerly second. Deleting index 2
                    // leaves two children, so the last one (index 1) is selected. If no children
                    // are left, nothing is selected.
                    if (ModuleNode.Children.Count() > a)//如果子节点数多余被删除的子节点序号
                    {
                        ModuleNode.Children[a].IsSelected = true;
                    }
                    else if (ModuleNode.Children.Count() > 0)
                    {
                        ModuleNode.Children.Last().IsSelected = true;
                    }
                }
            }
        }

        private void InitContextMenu()
        {
            _uploadMenu = AddMenuItem(AIOStringInfo.ModuleUploadConfig, LocalRes.Resources.GetIcon_ImportFile_Dark(), async () =>
            {
                // Upload and download run asynchronously. A failure is logged as a warning with
                // the exception message, and the node's own state is not changed.
                try
                {
                    await _submodule.UploadAllParamsAsync();
                    Logger.Info(NodeName, AIOStringInfo.MsgUploadConfigSuccess);
                }
                catch (Exception ex)
                {
                    Logger.Warning(NodeName, ex.Message);
                }
            });

            _downloadMenu = AddMenuItem(AIOStringInfo.ModuleDownloadConfig, LocalRes.Resources.GetIcon_ExportFile_Dark(), async () =>
            {
                try
                {
                    await _submodule.DownloadAllParamsAsync();
                    Logger.Info(NodeName, AIOStringInfo.MsgDownloadConfigSuccess);
                }
                catch (Exception ex)
                {
                    Logger.Warning(NodeName, ex.Message);
                }
            });

            _renameMenu = AddMenuItem(AIOStringInfo.Rename, LocalRes.Resources.GetIcon_Rename_Dark(), () =>
            {
                AIOMessage.Send(new RenveLix.Messages.RenameCommand(this._submodule));
            });

            _deleteMenu = AddMenuItem(AIOStringInfo.CommboardDelete, LocalRes.Resources.GetIcon_Delete_Dark(), () =>
            {
                // The context-menu delete does nothing while online. The toolbar Delete button has
                // no such check but is created disabled when online.
                if (this.IsOnline) return;
                this.Dodelete();
            });

            _copy = AddMenuItem(AIOStringInfo.Copy, LocalRes.Resources.GetIcon_Copy_Dark(), () =>
            {
                // Broadcasts an empty string on the "Copy" token; any registered receiver decides
                // what to copy.
                Messenger.Default.Send<string>("", "Copy");
                Logger.Info(NodeName, AIOStringInfo.Copy);
            });
            _up = AddMenuItem(AIOStringInfo.Up, LocalRes.Resources.GetIcon_Up_Dark(), () =>
            {
                DoUp();
            });
            _down = AddMenuItem(AIOStringInfo.Down, LocalRes.Resources.GetIcon_Down_Dark(), () =>
            {
                DoDown();
            });
            _exportMap = AddMenuItem(AIOStringInfo.SaveMap, LocalRes.Resources.GetIcon_Save_Dark(), () =>
            {
                DoExportMap();
            });
        }

        public void UpdataToolMenu()
        {
            // Transfer, delete and rename are offered only offline, while copy and export map stay
            // enabled in every state.
            uploadTool = new Upload(this, !IsOnline);
            downloadTool = new Download(this, !IsOnline);
            deleteTool = new Delete(this, !IsOnline);
            rename = new Rename(this, !IsOnline);
            copy = new Copy(this, true);
            // Up is enabled only offline and when this submodule is not first among its siblings;
            // Down only when it is not last. With three submodules, index 0 gets Down only, index
            // 2 gets Up only, and index 1 gets both.
            up = new Up(this, !IsOnline && ModuleNode.Module.SubModules.IndexOf(this.Submodule) != 0);
            down = new Down(this, !IsOnline && !(ModuleNode.Module.SubModules.IndexOf(this.Submodule) == ModuleNode.Module.SubModules.Count() - 1));
            exportMap = new ExportMap(this, true);
            // The shared button list is cleared and refilled in a fixed order, download before
            // upload.
            ToolMenu.toolMenuButtonModels.Clear();
            ToolMenu.toolMenuButtonModels.Add(downloadTool);
            ToolMenu.toolMenuButtonModels.Add(uploadTool);
            ToolMenu.toolMenuButtonModels.Add(deleteTool);
            ToolMenu.toolMenuButtonModels.Add(rename);
            ToolMenu.toolMenuButtonModels.Add(copy);
            ToolMenu.toolMenuButtonModels.Add(up);
            ToolMenu.toolMenuButtonModels.Add(down);
            ToolMenu.toolMenuButtonModels.Add(exportMap);
            if (IsSelected == true)
            {
                // Only the selected node pushes its toolbar to listeners, so unselected siblings
                // can rebuild without replacing what is on screen.
                Messenger.Default.Send(ToolMenu, "ToolMenuUpdate");
            }

            RaisePropertyChanged("ToolMenu");
        }

        public void UpdataMenuItems()
        {
            _uploadMenu.Enable = !IsOnline;
            _downloadMenu.Enable = !IsOnline;
            _deleteMenu.Enable = !IsOnline;
            _renameMenu.Enable = !IsOnline;
            _copy.Enable = true;
            // Same enable rules as the toolbar buttons in UpdataToolMenu. Changing one set without
            // the other makes the two menus disagree.
            _up.Enable = !IsOnline && ModuleNode.Module.SubModules.IndexOf(this.Submodule) != 0;
            _down.Enable = !IsOnline && !(ModuleNode.Module.SubModules.IndexOf(this.Submodule) == ModuleNode.Module.SubModules.Count() - 1);
            _exportMap.Enable = true;
        }

        private void ModuleNode_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reacts only to the board's IsOnline change. The new value is taken from the board,
            // while the process image reads IsOnline through the parent module node.
            if (e.PropertyName.Equals("IsOnline"))
            {
                OnlineStateChanged(ModuleNode.CommBoardNode.IsOnline);
                ProcessImage.IsOnline = IsOnline;
                if (IsSelected == true)
                {
                    // The image and process image are resent only if this node is selected, so
                    // open views show the new online state.
                    Messenger.Default.Send<ImageViewModel>(Image, "Image");
                    Messenger.Default.Send<ProcessImageViewModel>(ProcessImage, "ImageProcess");
                }
            }
        }

        private void OnlineStateChanged(bool online)
        {
            // Online nodes are drawn in italics.
            if (online == true)
            {
                FontStyle = FontStyles.Italic;
            }
            else
            {
                FontStyle = FontStyles.Normal;
                // Going offline replaces both online data structures with new default instances.
                // This has to happen before UpdataImageOnlineData below, so the image shows the
                // cleared data and not the last values read.
                _submodule.BladeIOFunctionData = new BoxPconn.Model.BladeIOFunctionDataStruct();
                _submodule.BladeIOBasicInfoData = new BoxPconn.Model.BladeIOBasicInfoDataStruct();
            }
            //图片在线状态
            Image.IsOnline = online;

            // Re-evaluates both menu sets for the new state, then rebuilds the image's online info
            // from the current model data.
            UpdataMenuItems();
            UpdataToolMenu();
            UpdataImageOnlineData();
            RaisePropertyChanged("ImageOnline");
        }

        [Browsable(false)]
        public SubmoduleModel SubmoduleItem
        {
            get
            {
                return _submodule;
            }
        }

        public override string NodeName
        {
            get
            {
                // Slot number and display name joined by an underscore: slot 2 named "AI" gives
                // "2_AI".
                return SubmoduleItem.SlotNum + "_" + SubmoduleItem.DisplayName;
            }
        }

        public void DoUp()
        {
            // Index of this submodule among its siblings. It is passed with the index plus one to
            // the module's exchange check, and the move goes ahead only when that check returns
            // true.
            int a = Submodule.ModuleModel.SubModules.IndexOf(Submodule);
            if (ModuleNode.Module.CheckSubSlotNumDoExchange(a, a + 1) == true)
            {
                // The first submodule cannot move up. Otherwise the sibling above is selected,
                // this entry moves one place up, and the parent refreshes its children's menus.
                // From index 2 this selects child 1, then moves entry 2 to position 1.
                if (a != 0)
                {
                    ModuleNode.Children[a - 1].IsSelected = true;
                    Submodule.ModuleModel.SubModules.Move(a, a - 1);
                    Logger.Info(NodeName, AIOStringInfo.Up);
                    ModuleNode.UpdataChildMenu();
                }
            }
        }

        public void DoDown()
        {
            int a = Submodule.ModuleModel.SubModules.IndexOf(Submodule);

            // Mirrors DoUp with the index plus two and plus one given to the exchange check. From
            // index 1 of three, child 2 is selected, then entry 1 moves to position 2. The last
            // submodule is not moved.
            if (ModuleNode.Module.CheckSubSlotNumDoExchange(a + 2, a + 1) == true)
            {
                if (a != Submodule.ModuleModel.SubModules.Count() - 1)
                {
                    ModuleNode.Children[a + 1].IsSelected = true;
                    Submodule.ModuleModel.SubModules.Move(a, a + 1);
                    Logger.Info(NodeName, AIOStringInfo.Down);
                    ModuleNode.UpdataChildMenu();
                }
            }
        }

        public void DoExportMap()
        {
            // Broadcasts an empty string on the "SaveModuleMap" token. Saving is left to whatever
            // receiver is registered for it.
            Messenger.Default.Send<string>("", "SaveModuleMap");
        }

        public void UpdataImageOnlineData()
        {
            // Builds a new info object from the model's current function and basic-info data, so
            // it reflects whatever OnlineStateChanged left there.
            Image.OnlineModuleInfo = new OnlineModuleInfo(_submodule.BladeIOFunctionData, _submodule.BladeIOBasicInfoData);
        }

        #region 工具栏

        #region 上传

        /// <summary>
        /// Each toolbar button keeps a back reference to its node and forwards its mouse-up action
        /// to that node or its model, so every button acts for the node that built it.
        /// </summary>
        public class Upload : ToolMenuButtonModel
        {
            private SubmoduleViewModel _submoduleViewModel;

            public Upload(SubmoduleViewModel submoduleViewModel, bool enable) : base("Upload", AIOStringInfo.ModuleUploadConfig, enable)
            {
                _submoduleViewModel = submoduleViewModel;
            }

            /// <summary>
            /// Declared async void by the override, so the try/catch here is the only place a
            /// failure of the transfer is handled. It is logged as a warning rather than thrown.
            /// </summary>
            public async override void MenuButtonUp_Do(object sender, MouseEventArgs e)
            {
                try
                {
                    await _submoduleViewModel._submodule.UploadAllParamsAsync();

                    _submoduleViewModel.Logger.Info(_submoduleViewModel.NodeName, AIOStringInfo.MsgUploadConfigSuccess);
                }
                catch (Exception ex)
                {
                    _submoduleViewModel.Logger.Warning(_submoduleViewModel.NodeName, ex.Message);
                }
            }
        }

        #endregion 上传

        #region 下载

        public class Download : ToolMenuButtonModel
        {
            private SubmoduleViewModel _submoduleViewModel;

            public Download(SubmoduleViewModel submoduleViewModel, bool enable) : base("Download", AIOStringInfo.ModuleDownloadConfig, enable)
            {
                _submoduleViewModel = submoduleViewModel;
            }

            /// <summary>
            /// Same pattern as Upload, calling the model's download of all parameters.
            /// </summary>
            public async override void MenuButtonUp_Do(object sender, MouseEventArgs e)
            {
                try
                {
                    await _submoduleViewModel._submodule.DownloadAllParamsAsync();

                    _submoduleViewModel.Logger.Info(_submoduleViewModel.NodeName, AIOStringInfo.MsgDownloadConfigSuccess);
                }
                catch (Exception ex)
                {
                    _submoduleViewModel.Logger.Warning(_submoduleViewModel.NodeName, ex.Message);
                }
            }
        }

        #endregion 下载

        #region 编辑

        public class Rename : ToolMenuButtonModel
        {
            private SubmoduleViewModel _submoduleViewModel;

            public Rename(SubmoduleViewModel submoduleViewModel, bool enable) : base("Rename", AIOStringInfo.Rename, enable)
            {
                _submoduleViewModel = submoduleViewModel;
            }

            public override void MenuButtonUp_Do(object sender, MouseEventArgs e)
            {
                // Sends a rename request carrying the model. The node name updates later through
                // Submodule_PropertyChanged when DisplayName changes.
                AIOMessage.Send(new RenveLix.Messages.RenameCommand(_submoduleViewModel._submodule));
            }
        }

        public class Delete : ToolMenuButtonModel
        {
            private SubmoduleViewModel _submoduleViewModel;

            public Delete(SubmoduleViewModel submoduleViewModel, bool enable) : base("Delete", AIOStringInfo.CommboardDelete, enable)
            {
                _submoduleViewModel = submoduleViewModel;
            }

            public override void MenuButtonUp_Do(object sender, MouseEventArgs e)
            {
                // Calls straight into Dodelete, which still asks the user to confirm.
                _submoduleViewModel.Dodelete();
            }
        }

        #endregion 编辑

        #region 移动

        #region 复制

        public class Copy : ToolMenuButtonModel
        {
            private SubmoduleViewModel _submoduleViewModel;

            public Copy(SubmoduleViewModel submoduleViewModel, bool enable) : base("Copy", AIOStringInfo.Copy, enable)
            {
                _submoduleViewModel = submoduleViewModel;
            }

            public override void MenuButtonUp_Do(object sender, MouseEventArgs e)
            {
                // Same broadcast as the context-menu Copy entry, followed by a log line.
                Messenger.Default.Send<string>("", "Copy");
                _submoduleViewModel.Logger.Info(_submoduleViewModel.NodeName, AIOStringInfo.Copy);
            }
        }

        #endregion 复制

        #region 上移

        public class Up : ToolMenuButtonModel
        {
            private SubmoduleViewModel _submoduleViewModel;

            public Up(SubmoduleViewModel submoduleViewModel, bool enable) : base("Up", AIOStringInfo.Up, enable)
            {
                _submoduleViewModel = submoduleViewModel;
            }

            public override void MenuButtonUp_Do(object sender, MouseEventArgs e)
            {
                // Runs the same move as the context-menu entry, including its first-position
                // check.
                _submoduleViewModel.DoUp();
            }
        }

        #endregion 上移

        #region 下移

        public class Down : ToolMenuButtonModel
        {
            private SubmoduleViewModel _submoduleViewModel;

            public Down(SubmoduleViewModel submoduleViewModel, bool enable) : base("Down", AIOStringInfo.Down, enable)
            {
                _submoduleViewModel = submoduleViewModel;
            }

            public override void MenuButtonUp_Do(object sender, MouseEventArgs e)
            {
                // Runs the same move as the context-menu entry, including its last-position check.
                _submoduleViewModel.DoDown();
            }
        }

        #endregion 下移

        #endregion 移动

        public class ExportMap : ToolMenuButtonModel
        {
            private SubmoduleViewModel _submoduleViewModel;

            public ExportMap(SubmoduleViewModel submoduleViewModel, bool enable) : base("ExportMap", AIOStringInfo.SaveMap, enable)
            {
                _submoduleViewModel = submoduleViewModel;
            }

            public override void MenuButtonUp_Do(object sender, MouseEventArgs e)
            {
                // Enabled in every state. It only triggers the save-map broadcast.
                _submoduleViewModel.DoExportMap();
            }
        }

        #endregion 工具栏
    }
}
