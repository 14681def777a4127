/*
 * Holds the project-tree side of the main view model: the list of project nodes, the selected
 * node, the node kept for copying, and the handlers that act on that selection. Saving walks every
 * project, its comm boards, their modules and submodules into an AioBoxProfile, serializes it to
 * XML, compresses it and writes it, then records the path so later plain saves reuse it without a
 * dialog. The WithRe save variants report success as a bool, while the void variants discard it.
 * Help actions choose a topic from the selected node's order number, and change handlers pass the
 * selected node's image on through the MvvmLight messenger.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using LanguageSetting;
using System.Windows.Threading;
using System.IO;
using Microsoft.Win32;
using System.Linq;
using CnifLibX;
using CnifLibX.Tools;
using BoxPconn.Tools;
using System.Management;
using System.Reflection;

namespace RenveLix.ViewModel
{
    public partial class MainViewModel : ViewModelBase
    {


        #region 枚举定义
        #endregion
        #region 公共变量
        #endregion
        #region 静态变量
        #endregion
        #region 私有字段
        /// <summary>
        /// Set only through the private CopyNode setter by DoCopy; it refers to the same object
        /// that was selected at copy time, so later edits to that node show through it.
        /// </summary>
        private DockingManagerVMModules.AioNodeViewModel _copyNode;
        private ObservableCollection<MenuItemBase> _mainMenuItems;
        /// <summary>
        /// Read by nearly every handler below; null means nothing is selected, and each handler
        /// then either does nothing or falls back to a default.
        /// </summary>
        private DockingManagerVMModules.AioNodeViewModel _currentSelected;
        /// <summary>
        /// Save and offline code cast every element to ProjectsManager with "as", so each entry is
        /// expected to be one.
        /// </summary>
        private ObservableCollection<DockingManagerVMModules.AioNodeViewModel> _projectList;
        private ObservableCollection<MenuItemBase> _treeMenuItems;
        private LogMessagesViewModel _logMessagesViewModel;
        private DockingManagerVMModules.ToolMenuViewModel _toolMenuViewModel;
        private RelayCommand<RoutedPropertyChangedEventArgs<object>> _selectChangedCommand;
        #endregion

        #region 构造器
        #endregion
        #region 属性
        /// <summary>
        /// 复制的节点
        /// </summary>
        public DockingManagerVMModules.AioNodeViewModel CopyNode
        {
            get { return _copyNode; }
            private set { _copyNode = value; }
        }
        #endregion
        #region 公有属性
        /// <summary>
        /// 主菜单实体
        /// </summary>
        public ObservableCollection<MenuItemBase> MainMenuItems
        {
            get { return _mainMenuItems; }
            private set { _mainMenuItems = value; }
        }
        /// <summary>
        /// 当前选中的项目
        /// </summary>
        public DockingManagerVMModules.AioNodeViewModel CurrentSelected
        {
            get { return _currentSelected; }
            // The setter assigns the field without raising PropertyChanged, so bindings are not
            // told when code changes the selection.
            set { _currentSelected = value; }
        }
        /// <summary>
        /// 项目列表
        /// </summary>
        public ObservableCollection<DockingManagerVMModules.AioNodeViewModel> ProjectList
        {
            get { return _projectList; }
            // Replacing the whole collection raises no notification; adding to it does, because
            // ObservableCollection reports Add and Remove itself.
            set { _projectList = value; }
        }
        /// <summary>
        /// 右键菜单实体
        /// </summary>
        public ObservableCollection<MenuItemBase> TreeMenuItems
        {
            get { return _treeMenuItems; }
            private set { _treeMenuItems = value; }
        }
        /// <summary>
        /// 日志消息列表
        /// </summary>
        public LogMessagesViewModel LogMessagesViewModel
        {
            get { return _logMessagesViewModel; }
            set { _logMessagesViewModel = value; }
        }
        /// <summary>
        /// 工具菜单
        /// </summary>
        public DockingManagerVMModules.ToolMenuViewModel ToolMenuViewModel
        {
            get { return _toolMenuViewModel; }
            set { _toolMenuViewModel = value; }
        }
        /// <summary>
        /// 错误日志实例
        /// </summary>
        public ILog Logger
        {
            get
            {
                // The logger is fetched from LoggerFactory on every read rather than held in a
                // field.
                return LoggerFactory.GetLogger();
            }
        }
        /// <summary>
        /// 选中事件
        /// </summary>
        public RelayCommand<RoutedPropertyChangedEventArgs<object>> SelectChangedCommand
        {
            get
            {
                return _selectChangedCommand;
            }
            set { _selectChangedCommand = value; }
        }
        /// <summary>
        /// 拖放事件
        /// </summary>
        public RelayCommand<DragEventArgs> DropCommand
        {
            get
            {
                // Each read of DropCommand builds a new RelayCommand instance.
                return new RelayCommand<DragEventArgs>((args) =>
                {
                    // Only drags whose data carries a node view model are handled; any other
                    // payload is ignored, and "as" yields null if the data cannot be cast.
                    if (args.Data.GetDataPresent(typeof(DockingManagerVMModules.AioNodeViewModel)))
                    {
                        var provinceModel = args.Data.GetData(typeof(DockingManagerVMModules.AioNodeViewModel)) as DockingManagerVMModules.AioNodeViewModel;

                        if (provinceModel != null)
                        {
                        }
                    }

                });
            }
        }
        #endregion
        #region 公有方法
        /// <summary>
        /// Draws a thin outer border around a cell rectangle whose end indexes are exclusive. For
        /// example, rows 2..5 and cells 0..3 cover rows 2-4 and columns 0-2. Row 2 gets a top edge,
        /// row 4 a bottom edge, column 0 a left edge and column 2 a right edge, and corner (2,0)
        /// gets both top and left. The rows must already exist, because GetRow returns null for a
        /// row that was never created.
        /// </summary>
        public void AddRengionBorder(NPOI.HSSF.UserModel.HSSFWorkbook workbook, NPOI.HSSF.UserModel.HSSFSheet sheet, int firstRow, int lastRow, int firstCell, int lastCell)
        {
            for (int rIndex = firstRow; rIndex < lastRow; rIndex++)
            {
                for (int cIndex = firstCell; cIndex < lastCell; cIndex++)
                {
                    // Every cell in the rectangle, interior cells included, gets a new style, so
                    // any style a cell already had is replaced.
                    var cell = sheet.GetRow(rIndex).GetCell(cIndex);
                    if (cell == null)
                    {
                        // A missing cell is created and given an empty value so that it has
                        // something to carry the border style.
                        cell = sheet.GetRow(rIndex).CreateCell(cIndex);
                        cell.SetCellValue("");
                    }
                    // A new style is made for each cell because cells on different edges need
                    // different combinations of borders.
                    var cellStyle = workbook.CreateCellStyle() as NPOI.HSSF.UserModel.HSSFCellStyle;

                    if (rIndex == firstRow)
                    {
                        cellStyle.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
                    }

                    // The bottom edge goes on lastRow - 1 because lastRow is exclusive. A one-row
                    // range such as 3..4 gets both its top and bottom edges on row 3.
                    if (rIndex == lastRow - 1)
                    {
                        cellStyle.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
                    }

                    if (cIndex == firstCell)
                    {
                        cellStyle.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
                    }

                    if (cIndex == lastCell - 1)
                    {
                        cellStyle.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
                    }
                    cell.CellStyle = cellStyle;
                }
            }
        }
        #endregion

        #region 公有事件
        #endregion

        #region 保护方法
        #endregion

        #region 保护事件
        #endregion

        #region 私有方法
        /// <summary>
        /// 复制节点
        /// </summary>
        /// <param name="Node"></param>  
        private void DoCopy(string Node)
        {
            // The Node argument is not read; the copy source is always CurrentSelected, and
            // nothing happens when no node is selected.
            if(CurrentSelected!=null)
            {
                CopyNode = CurrentSelected;
                UpdataMenu();
                // The payload is an empty string; the ImageCopyChanged token is what identifies
                // this notification.
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<string>("", NotificationMessages.GetPropertyName(NotificationMessages.ImageCopyChanged));
            }

        }
        /// <summary>
        /// 图片属性改变
        /// </summary>
        /// <param name="image"></param>
        private void DoImageChanged(DockingManagerVMModules.ImageViewModel image)
        {
            if (CurrentSelected != null)
            {
                // The message carries the selected node's Image, not the image passed in as the
                // argument.
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<DockingManagerVMModules.ImageViewModel>(CurrentSelected.Image, NotificationMessages.GetPropertyName(NotificationMessages.ImageChanged));
            }
        }
        /// <summary>
        /// 安装信息改变
        /// </summary>
        /// <param name="image"></param>
        private void DoInstallInfoChanged(DockingManagerVMModules.ImageViewModel image)
        {
            if (CurrentSelected != null)
            {
                // As in DoImageChanged, this sends the selected node's image, here under the
                // InstallInfoChanged token.
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<DockingManagerVMModules.ImageViewModel>(CurrentSelected.Image, NotificationMessages.GetPropertyName(NotificationMessages.InstallInfoChanged));
            }
        }
        /// <summary>
        /// 显示升级界面
        /// </summary>
        /// <param name="IP"></param>
        private void DoShowUpdata(string IP)
        {
            // Builds the update window with a view model set for this device IP over Ethernet. The
            // window is not opened here; AIOMessage is asked to show it.
            RenveLix.View.AioUpdateWindow UatWinidow = new View.AioUpdateWindow();
            var vm = new AIoUpdateViewModel();
            vm.DeviceIP = IP;
            vm.PortType = LanguageSetting.AIOStringInfo.Ethernet;
            UatWinidow.DataContext = vm;
            AIOMessage.Send(new Messages.ShowWindowCommand(UatWinidow));
        }
        private void DoUpdataOffLine(string Info)
        {
            if (ProjectList != null)
            {
                // Every comm board under every project is switched offline, and Info is not read.
                // This assumes each project is a ProjectsManager and each child a
                // CommBoardViewModel, since a failed "as" cast leaves null.
                foreach (DockingManagerVMModules.AioNodeViewModel item in ProjectList)
                {
                    DockingManagerVMModules.ProjectsManager pm = item as DockingManagerVMModules.ProjectsManager;
                    foreach (DockingManagerVMModules.CommBoardViewModel cb in pm.Children.Select(p => p as DockingManagerVMModules.CommBoardViewModel))
                    {
                        cb.Offline();
                    }
                }
            }

        }
        /// <summary>
        /// 创建项目
        /// </summary>
        /// <param name="projectName"></param>  
        private void CreateProject(string projectName)
        {

            // The new manager is given this view model as its owner. Adding to the observable list
            // is enough for a bound tree to show the new project.
            ProjectList.Add(new DockingManagerVMModules.ProjectsManager(this) { ProjectName = projectName });
        }
        /// <summary>
        /// 打开项目
        /// </summary>
        public void OpenProject()
        {
            OpenFileDialog dialog = new OpenFileDialog
            {
                Title = AIOStringInfo.OpenProjectFileCaption,
                Filter = AIOStringInfo.OpenFileFilter
            };
            // ShowDialog returns a nullable bool, so only an explicit true loads the file;
            // cancelling does nothing.
            if (dialog.ShowDialog() == true)
            {
                LoadProject(dialog.FileName);
            }
        }
        /// <summary>
        /// 保存项目
        /// </summary>
        public bool SaveProjectWithRe()
        {
            // An empty project list counts as a successful save, and no file is written.
            if (ProjectList.Count == 0)
            {
                return true;
            }
            // With no file chosen yet, the save goes through Save As. The result is false when the
            // user cancels that dialog or the file can't be written.
            if (String.IsNullOrEmpty(projectFilepath))
            {
                return SaveAsProjectWithRe();
            }
            // A known path is saved directly under the fixed profile name "IO-Config", and the
            // bool from SaveProject is returned as is.
            return SaveProject(projectFilepath,"IO-Config");
        }
        /// <summary>
        /// 保存项目
        /// </summary>
        public void SaveProject()
        {
            // Same flow as SaveProjectWithRe, but the result is discarded, so a failed write shows
            // up only in the log.
            if (ProjectList.Count == 0)
            {
                return;
            }
            if (String.IsNullOrEmpty(projectFilepath))
            {
                SaveAsProject();
                return;
            }
            SaveProject(projectFilepath, "IO-Config");
        }
        /// <summary>
        /// 硬件使用说明
        /// </summary>
        public void ShowHardwareManualClick()
        {
            try
            {
                // A topic name is taken from the selected node's order number. A comm board reads
                // it through its access-point module info, a module through its own module info,
                // and a submodule through its parent module node.
                if (CurrentSelected != null)
                {
                    string HtmlName = "";
                    if (CurrentSelected is DockingManagerVMModules.CommBoardViewModel)
                    {
                        var node = CurrentSelected as DockingManagerVMModules.CommBoardViewModel;
                        // Each link in this chain is null-checked, so a comm board without
                        // access-point or module info gives a null name instead of throwing.
                        HtmlName = node.CommBoard.deviceAccessPointItem?.ModuleInfo?.OrderNumber?.Value;
                    }
                    else if (CurrentSelected is DockingManagerVMModules.ModuleViewModel)
                    {
                        var node = CurrentSelected as DockingManagerVMModules.ModuleViewModel;
                        HtmlName = node.Module.ModuleInfo?.OrderNumber;
                    }
                    else if (CurrentSelected is DockingManagerVMModules.SubmoduleViewModel)
                    {
                        var node = CurrentSelected as DockingManagerVMModules.SubmoduleViewModel;
                        HtmlName = node.ModuleNode.Module.ModuleInfo?.OrderNumber;
                    }
                    // A null or empty order number falls through to the empty-name command below,
                    // as does having no selection.
                    if (!String.IsNullOrEmpty(HtmlName))
                    {
                        AIOMessage.Send(new Messages.ShowHardwareManualCommand(HtmlName));
                        return;
                    }
                }
                AIOMessage.Send(new Messages.ShowHardwareManualCommand(""));
            }
            catch (Exception ex)
            {
                // Failures here are logged only; nothing is shown to the user.
                Logger.Error("失败", ex.ToString());
            }
        }
        /// <summary>
        /// 用户帮助
        /// </summary>
        public void ShowUserHelpClick()
        {
            try
            {
                AIOMessage.Send(new Messages.ShowHelpCommand(""));
            }
            catch (Exception ex)
            {
                Logger.Error("失败", ex.ToString());
            }
        }

        /// <summary>
        /// 删除菜单点击的事件
        /// </summary>
        public void DeleteClick()
        {
            try
            {
                if (CurrentSelected != null)
                {
                    // This is a separate if and not part of the else-if chain below, so after a
                    // project is closed the same CurrentSelected is still tested against the other
                    // node types.
                    if (CurrentSelected is DockingManagerVMModules.ProjectsManager)
                    {
                        var node = CurrentSelected as DockingManagerVMModules.ProjectsManager;
                        node.CloseProject();
                    }
                    if (CurrentSelected is DockingManagerVMModules.CommBoardViewModel)
                    {
                        var node = CurrentSelected as DockingManagerVMModules.CommBoardViewModel;
                        node.Dodelete();
                    }
                    else if (CurrentSelected is DockingManagerVMModules.ModuleViewModel)
                    {
                        var node = CurrentSelected as DockingManagerVMModules.ModuleViewModel;
                        node.Dodelete();
                    }
                    else if (CurrentSelected is DockingManagerVMModules.SubmoduleViewModel)
                    {
                        var node = CurrentSelected as DockingManagerVMModules.SubmoduleViewModel;
                        node.Dodelete();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("失败", ex.ToString());
            }
        }

        /// <summary>
        /// 打开硬件使用说明
        /// </summary>
        /// <param name="HtmlName"></param>
        public void ShowHardwareManual(string HtmlName)
        {
            try
            {
                // The manual path is built by joining the application base directory, "Doc\", the
                // current language value L and ".chm", giving <base>Doc\L.chm, so each language
                // needs its own CHM file.
                string name = System.AppDomain.CurrentDomain.BaseDirectory + @"Doc\" + GloableConfigManager.Instance.CurrentLanguage + @".chm";
                if (System.IO.File.Exists(name))
                {
                    // A non-empty name opens the topic <name>.html inside the CHM, so order number
                    // N opens N.html; an empty name opens the help file without choosing a topic.
                    if (HtmlName != "")
                    {
                        System.Windows.Forms.Help.ShowHelp(null, name, System.Windows.Forms.HelpNavigator.Topic, HtmlName + ".html");
                    }
                    else
                    {
                        System.Windows.Forms.Help.ShowHelp(null, name);
                    }
                }
                else
                {
                    // A missing manual is logged only as a warning, without a dialog, while
                    // exceptions below are both logged and shown in a message box.
                    Logger.Warning("打开硬件使用说明", "没发现说明文件 " + System.IO.Path.GetFileNameWithoutExtension(name));
                }

            }
            catch (Exception ex)
            {
                Logger.Error("打开硬件使用说明", ex.ToString());
                MessageBox.Show("打开硬件使用说明", ex.ToString());
            }
        }

        /// <summary>
        /// 打开用户帮助
        /// </summary>
        /// <param name="HtmlName"></param>
        public void ShowHelpManual(string HtmlName)
        {
            try
            {
                // The same language-keyed path scheme is used here, but for a PDF. HtmlName is not
                // read, and the file is opened through the shell's default handler.
                string name = System.AppDomain.CurrentDomain.BaseDirectory + @"Doc\" + GloableConfigManager.Instance.CurrentLanguage + @".pdf";
                if (System.IO.File.Exists(name))
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(name) { UseShellExecute = true });
                }
                else
                {
                    Logger.Warning("打开用户帮助", "没发现说明文件 " + System.IO.Path.GetFileNameWithoutExtension(name));
                }

            }
            catch (Exception ex)
            {
                Logger.Error("打开用户帮助", ex.ToString());
                MessageBox.Show("打开用户帮助", ex.ToString());
            }
        }
        /// <summary>
        /// 保存项目
        /// </summary>
        public bool SaveAsProjectWithRe()
        {
            // Returns true for an empty project list, and false when the user cancels the dialog;
            // otherwise it returns the result of the write.
            if (ProjectList.Count == 0)
            {
                return true;
            }
            // The dialog starts with the localized default project file name filled in.
            SaveFileDialog dialog = new SaveFileDialog
            {
                Title = AIOStringInfo.OpenProjectFileCaption,
                Filter = AIOStringInfo.SaveFileFilter,
                FileName = AIOStringInfo.DefaultProjectFileName
            };
            if (dialog.ShowDialog() == true)
            {
                return SaveProject(dialog.FileName, "IO-Config");
            }
            return false;
        }
        /// <summary>
        /// 保存项目
        /// </summary>
        public void SaveAsProject()
        {
            // Same dialog flow as SaveAsProjectWithRe, but the save result is not returned.
            if (ProjectList.Count == 0)
            {
                return;
            }
            SaveFileDialog dialog = new SaveFileDialog
            {
                Title = AIOStringInfo.OpenProjectFileCaption,
                Filter = AIOStringInfo.SaveFileFilter,
                FileName = AIOStringInfo.DefaultProjectFileName
            };
            if (dialog.ShowDialog() == true)
            {
                SaveProject(dialog.FileName, "IO-Config");
            }
        }
        /// <summary>
        /// 保存项目
        /// </summary>
        /// <param name="filepath"></param>
        private bool SaveProject(string filepath,string proName = "IO-Config")
        {
            // Builds the whole profile in memory before touching the file, so a failure while
            // building leaves the existing file as it was.
            try
            {
                AioBoxProfile profile = new AioBoxProfile();
                profile.Name = proName;
                // The version recorded in the profile is the entry assembly's product version.
                profile.Ver = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetEntryAssembly().Location).ProductVersion;
                // Every project and child is cast with "as". A node of another type becomes null,
                // throws when it is read, and the catch below turns that into a false result.
                foreach (var item in ProjectList.Select(p => p as DockingManagerVMModules.ProjectsManager))
                {
                    AioBoxProfileProject project = new AioBoxProfileProject()
                    {
                        Name = item.ProjectName,
                    };
                    foreach (var cb in item.Children.Select(p => p as DockingManagerVMModules.CommBoardViewModel))
                    {
                        AioBoxProfileProjectCommboard commboard = new AioBoxProfileProjectCommboard()
                        {
                            Name = cb.CommBoard.DisplayName,
                            ModuleId = "0x" + cb.CommBoard.ModuleID.ToString("X8"),
                            PortName = cb.CommBoard.PortName,
                            IPAddress = cb.CommBoard.IPAddress,
                            InterfaceType = cb.CommBoard.SelectInterface.ToString(),
                            Configs = ByteToolsHelper.ByteArrayToHexString(cb.CommBoard.VirtualSubmoduleItem.ConfigDatas)
                        };
                        foreach (var modul in cb.CommBoard.Modules)
                        {
                            AioBoxProfileProjectModule modulel = new AioBoxProfileProjectModule()
                            {
                                Configs = ByteToolsHelper.ByteArrayToHexString(modul.VirtualSubmoduleItem.ConfigDatas),
                                ModuleId = "0x" + modul.ModuleID.ToString("X8"),
                                Name = modul.DisplayName
                            };
                            foreach (var ch in modul.SubModules)
                            {
                                AioBoxProfileProjectSubModule ch2 = new AioBoxProfileProjectSubModule()
                                {
                                    Configs = ByteToolsHelper.ByteArrayToHexString(ch.VirtualSubmoduleItem.ConfigDatas),
                                    ModuleId = ch.SubModuleIDString,
                                    Name = ch.DisplayName
                                };
                                modulel.SubModule.Add(ch2);
                            }
                            commboard.Module.Add(modulel);
                        }
                        project.Commboard.Add(commboard);
                    }
                    profile.Project.Add(project);
                }
                string xmlDatas = Tools.XmlSerializeHelper.Serializer(typeof(AioBoxProfile), profile);
                // The profile is serialized to XML, BZip2-compressed and written as text; an
                // exception anywhere in the save is logged and gives false, and the stored file
                // path is left unchanged.
                File.WriteAllText(filepath, BZip2Helper.Compress(xmlDatas));
                // The path is recorded only after the write succeeds, so later calls to
                // SaveProject and SaveProjectWithRe write here directly without asking again.
                projectFilepath = filepath;
                Logger.Info(string.Format(AIOStringInfo.MsgProjectSaveAll, filepath));
                return true;
            }
            catch (Exception ex)
            {
                // The full exception is logged with its message, and the caller gets false in
                // place of the exception.
                Logger.Error(ex.Message, ex);
                return false;
            }
        }
        #endregion
    }
}
