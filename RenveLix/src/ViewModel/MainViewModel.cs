/*
 * The view model behind the main window. The constructor sets the thread culture from the global
 * config and builds the File, Edit, Tool, Option and Help menus plus the tree context menu. It
 * then creates the toolbar command objects, calls LoadConfigsFiles and RegMessages, and starts a
 * one-shot timer. About half a second later the timer checks whether the GSD description loaded
 * and whether its ApplicationProcess section and lists have entries, offering the settings dialog
 * if not. Tree selection sets the property grid object and refreshes the selected node's context
 * menu. UpdataMenu rebuilds the toolbar models, enables Paste only when CopyNode is a
 * ProjectsManager, and broadcasts the rebuilt toolbar through the Messenger.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using RenveLix.Tools;
using RenveLix.TextInfoResource;
using RenveLix.View;
using RenveLix.ViewModel.DockingManagerVMModules;
using GalaSoft.MvvmLight;
using RenveLix.Model;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Command;
using System.Runtime.CompilerServices;
using System.Timers;

namespace RenveLix.ViewModel
{
    /// <summary>
    /// This class contains properties that a View can data bind to.
    /// <para>
    /// See http://www.galasoft.ch/mvvm/getstarted
    /// </para>
    /// </summary>
    [LoggerSource(ClassName = "Main")]
    public partial class MainViewModel : ViewModelBase
    {
        #region 变量及属性

        /// <summary>
        /// 指示UI是否处于忙状态
        /// </summary>
        private bool _isBusy;
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                _isBusy = value;
                RaisePropertyChanged(() => IsBusy);
            }
        }

        /// <summary>
        /// 忙状态下的提示信息。
        /// </summary>
        private string _isBusyTips;
        public string IsBusyTips
        {
            get
            {
                return _isBusyTips;
            }
            set
            {
                _isBusyTips = value;
                RaisePropertyChanged(() => IsBusyTips);
            }
        }
        /// <summary>
        /// 项目文件路径
        /// </summary>
        private string projectFilepath = "";

        /// <summary>
        /// 检查GSD是否加载
        /// </summary>
        private System.Timers.Timer _checkGSDTimer;

        /// <summary>
        /// 菜单—粘贴，由于菜单按钮在其他类中定义的，因此该菜单无法直接读取，通过变量转换
        /// </summary>
        private MenuItemBase _paste;
        #endregion 变量及属性

        #region Constructor

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MainViewModel()
        {
            #region 初始化窗体显示相关变量
            projectFilepath = "";
            UpdateFileObjectTemp = new IUpdateLib.FieldModuleInformation();
            showInPropertyGird = new AIoPropertyGirdInit();
            ProjectList = new ObservableCollection<AioNodeViewModel>();
            ToolMenuViewModel = new ToolMenuViewModel();

            //设置语言显示
            string strCurrentLanguage = GloableConfigManager.Instance.CurrentLanguage;
            // The config value "CN" is rewritten to "zh-CN". Any other value goes to CultureInfo
            // unchanged, so a null or unknown culture name throws out of the constructor.
            if (strCurrentLanguage == "CN")
            {
                strCurrentLanguage = "zh-CN";
            }
            var cultureInfo = new System.Globalization.CultureInfo(strCurrentLanguage);
            // Only the constructing thread gets this culture for formatting and resource lookup.
            Thread.CurrentThread.CurrentCulture = cultureInfo;
            Thread.CurrentThread.CurrentUICulture = cultureInfo;

            LogMessagesViewModel = new LogMessagesViewModel();
            MainMenuItems = new ObservableCollection<MenuItemBase>();
            ProjectList = new ObservableCollection<AioNodeViewModel>();

            #endregion  初始化窗体显示相关变量
            #region 初始化树形目录及右键菜单
            // InitMenuItem must run before UpdataMenu, because UpdataMenu writes _paste.Enable and
            // _paste is only assigned in InitMenuItem; in the other order it throws
            // NullReferenceException.
            InitMenuItem();
            UpdataMenu();//初始化工具图标列表
            #endregion 初始化树形目录

            #region 初始化显示的内容
            LoadConfigsFiles();
            #endregion 初始化显示的内容

            // Logs the start message with the software name and the ProductVersion read from the
            // entry assembly's file.
            Logger.Info(string.Format(LanguageSetting.AIOStringInfo.MsgAioStart,
                 CnifResource.SoftwareName, FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).ProductVersion));
            // The tree view's selection-changed event is routed through this command to
            // SelectChanged.
            SelectChangedCommand = new RelayCommand<RoutedPropertyChangedEventArgs<object>>(SelectChanged);

            RegMessages();

            // System.Timers.Timer raises Elapsed on a thread-pool thread, not the UI thread. The
            // handler stops the timer, so the check runs once, about 500 ms after construction.
            _checkGSDTimer = new System.Timers.Timer();
            _checkGSDTimer.Interval = 500;//设置时间间隔 单位为毫秒 
            _checkGSDTimer.Elapsed += new System.Timers.ElapsedEventHandler(CheckGSDTimer_Elapsed);//设置到达时间间隔触发的事件 
            _checkGSDTimer.Enabled = true;
            _checkGSDTimer.Start();

            // These static prefixes are shared process-wide: inputs and outputs both get "%IX" for
            // bits and "%IW" for words.
            Model.ExportAddressFormat._inputBit = "%IX";
            Model.ExportAddressFormat._outputBit = "%IX";
            Model.ExportAddressFormat._inputWord = "%IW";
            Model.ExportAddressFormat._outputWord = "%IW";

        }

        /// <summary>
        /// 由于复制信息用于跨设备粘贴，因此需要独立于设备属性的右键菜单外，增加右键菜单
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdataChildMenu()
        {
            //根据ProjectList设置子设备右键菜单
            foreach (AioNodeViewModel project in ProjectList)
            {
                // Every ProjectList entry is expected to be a ProjectsManager; any other node
                // makes the 'as' cast yield null and the call below throw.
                ProjectsManager device = project as ProjectsManager;
                device.UpdataMenu("");
            }
        }
        #region 菜单相关

        /// <summary>
        /// 初始化菜单目录
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitMenuItem()
        {
            #region 左上角菜单
            // The File menu holds a Project submenu (new, open, save, save as, paste) and an Exit
            // item.
            var roMenuItem1 = new MenuItemBase(MainText.MainMenuFile);
            MenuItemBase M1i1 = roMenuItem1.AddChildMenuItem(MainText.MainMenu_Project, "Images/Project.png");
            // Each lambda reads its command field when the item is clicked, not when it is built.
            // So the instances that UpdataMenu later swaps in are the ones that run.
            M1i1.AddChildMenuItem(MainText.MainMenu_NewProject, "Images/NewPrj.png", () => { NewProgect.Execute(); });
            M1i1.AddChildMenuItem(MainText.MainMenu_OpenProject, "Images/OpenProject.png", () => { OpenProject(); });
            M1i1.AddChildMenuItem(MainText.MainMenuSaveProject, "Images/SavePrj.png", () => { SaveProject(); });
            M1i1.AddChildMenuItem(MainText.MainMenuSaveAsProject, "Images/SavePrjAs.png", () => { SaveAsProject(); });

            // The Paste item is kept in _paste so UpdataMenu can switch its Enable flag whenever
            // CopyNode changes.
            _paste = M1i1.AddChildMenuItem(LanguageSetting.AIOStringInfo.Paste, "Images/Paste.png", () => { paste.Execute(); });

            // Environment.Exit ends the process at once instead of going through the WPF
            // application shutdown path.
            roMenuItem1.AddChildMenuItem(MainText.MainMenuExit, "Images/Exit.png", () => { Environment.Exit(0); });
            #endregion

            #region 编辑菜单
            var menuEdit = new MenuItemBase(MainText.MainMenuEdit);
            // The Edit menu is built and added but starts hidden.
            menuEdit.Visiable = false;
            MenuItemBase M2i1 = menuEdit.AddChildMenuItem(MainText.MainMenu_EditAdd);
            M2i1.AddChildMenuItem(MainText.MainMenu_EditAddModule, "Images/AddNetScanner.png", () => { ScanDevice(); });
            #endregion

            #region 工具菜单
            var menutool = new MenuItemBase(MainText.MainMenuTool);
            menutool.AddChildMenuItem(LanguageSetting.AIOStringInfo.SearchDevice, "Images/searchdevice.ico", () => { scanTool.Execute(); });
            menutool.AddChildMenuItem(MainText.MainMenuOnlineUpdate, "Images/Update.png", () => { firmwareUpdate.Execute(); });

            #endregion

            #region 选项菜单
            var menuOption = new MenuItemBase(MainText.MainMenuOption);
            menuOption.AddChildMenuItem(MainText.MainMenuConfig, "Images/Settings.png", () => { SoftBoardConfig(); });

            #endregion

            #region 帮助茶单
            var menuHelp = new MenuItemBase(MainText.MainMenuHelp);
            menuHelp.AddChildMenuItem(MainText.About, "Images/About.png", () => { aboutCommand(); });
            menuHelp.AddChildMenuItem(MainText.MainMenuHelpQuestion, "Images/helpQuestion.png", () => { HelpOnLineQuestion(); });
            menuHelp.AddChildMenuItem(MainText.MainMenuHelp, "Images/Help.png", () => { ShowUserHelpClick(); });
            #endregion
            // The order of these Add calls sets the left-to-right order of the main menu.
            MainMenuItems.Add(roMenuItem1);
            MainMenuItems.Add(menuEdit);
            MainMenuItems.Add(menutool);
            MainMenuItems.Add(menuOption);
            MainMenuItems.Add(menuHelp);

            TreeMenuItems = new ObservableCollection<MenuItemBase>();
            // The tree context menu reuses the same Project submenu object, so its items,
            // including the shared Paste item, appear in both places.
            TreeMenuItems.Add(M1i1);
            #region 工具栏菜单
            // The constructor calls UpdataMenu right after this method, and UpdataMenu replaces
            // these instances and refills the toolbar list.
            NewProgect = new NewProject(this);
            openProgect = new OpenProgect(this);
            saveAllProgect = new SaveAllProgect(this);
            saveAsProject = new SaveProgectAs(this);
            softwearConfig = new SoftwearConfig(this);
            firmwareUpdate = new FirmwareUpdate(this);
            about = new About(this);
            usingHelp = new UsingHelp(this);
            hardwareHelp = new HardwareHelp(this);
            exceptHelpTool = new ExceptHelp(this);
            scanTool = new Scan(this);
            paste = new Paste(this, false);

            // usingHelp, hardwareHelp and paste are created but not placed on the toolbar.
            ToolMenuViewModel.toolMenuButtonModels.Add(NewProgect);
            ToolMenuViewModel.toolMenuButtonModels.Add(openProgect);
            ToolMenuViewModel.toolMenuButtonModels.Add(saveAllProgect);
            ToolMenuViewModel.toolMenuButtonModels.Add(saveAsProject);
            ToolMenuViewModel.toolMenuButtonModels.Add(softwearConfig);
            ToolMenuViewModel.toolMenuButtonModels.Add(scanTool);
            ToolMenuViewModel.toolMenuButtonModels.Add(firmwareUpdate);
            ToolMenuViewModel.toolMenuButtonModels.Add(about);
            ToolMenuViewModel.toolMenuButtonModels.Add(exceptHelpTool);
            #endregion
            RaisePropertyChanged("MainMenuItems");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdataMenu()
        {
            // New command objects are created on every call, each bound to this view model.
            NewProgect = new NewProject(this);
            openProgect = new OpenProgect(this);
            saveAllProgect = new SaveAllProgect(this);
            saveAsProject = new SaveProgectAs(this);
            softwearConfig = new SoftwearConfig(this);
            firmwareUpdate = new FirmwareUpdate(this);
            about = new About(this);
            usingHelp = new UsingHelp(this);
            hardwareHelp = new HardwareHelp(this);
            exceptHelpTool = new ExceptHelp(this);
            scanTool = new Scan(this);

            // 'is' is false for null, so with nothing copied the Paste menu item is disabled and
            // the toolbar Paste model is built with false.
            if( CopyNode is ProjectsManager)
            {
                 _paste.Enable = true;
                 paste = new Paste(this, true);
            }
            else
            {
                _paste.Enable = false;
                paste = new Paste(this, false);
            }
            
            // The list is cleared before refilling; without this, each call would append a second
            // set of buttons.
            ToolMenuViewModel.toolMenuButtonModels.Clear();

            ToolMenuViewModel.toolMenuButtonModels.Add(NewProgect);
            ToolMenuViewModel.toolMenuButtonModels.Add(openProgect);
            ToolMenuViewModel.toolMenuButtonModels.Add(saveAllProgect);
            ToolMenuViewModel.toolMenuButtonModels.Add(saveAsProject);
            ToolMenuViewModel.toolMenuButtonModels.Add(softwearConfig);
            ToolMenuViewModel.toolMenuButtonModels.Add(scanTool);
            ToolMenuViewModel.toolMenuButtonModels.Add(firmwareUpdate);
            ToolMenuViewModel.toolMenuButtonModels.Add(about);
            ToolMenuViewModel.toolMenuButtonModels.Add(exceptHelpTool);
            #region  更新当前软件支持模块配置文件

            // Listeners registered under the "ToolMenuUpdate" token receive the rebuilt toolbar
            // model; the token string must match the receiver's exactly.
            Messenger.Default.Send<ToolMenuViewModel>(ToolMenuViewModel, "ToolMenuUpdate");

            #endregion

            RaisePropertyChanged("MainMenuItems");
        }
        #endregion

        /// <summary>
        /// 构析函数
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        ~MainViewModel()
        {
            //注销消息工具
            Messenger.Default.Unregister(this);
        }
        #endregion

        #region 方法

        /// <summary>
        /// 按照语言包更新FieldModuleInformation类型中用户可见的属性的ToolDisplayname
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void RefilishFieldModuleInformationCategory()
        {
            // Reads the public properties of UpdateFileObjectTemp. For each visible one, its
            // current display name is used as an application resource key, and the display name is
            // replaced with the translated text. FindResource throws if the key is missing.
            System.Type RunTimeinfotype = UpdateFileObjectTemp.GetType();
            System.Reflection.PropertyInfo[] propertyinfos = RunTimeinfotype.GetProperties();
            foreach (var propertyinfo in propertyinfos)
            {
                string propertyName = propertyinfo.Name;
                if (ObjectProperty.MygetPropertyVisibility(UpdateFileObjectTemp, propertyName) == true)
                {
                    string displayNameTranslate =
                        (string)System.Windows.Application.Current.FindResource(
                            ObjectProperty.MygetPropertyDisplayName(UpdateFileObjectTemp, propertyName));
                    ObjectProperty.MysetPropertyDisplayName(UpdateFileObjectTemp, propertyName, displayNameTranslate);
                }
            }
        }

        /// <summary>
        /// 检查GSD加载情况
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckGSDTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // The timer is stopped first so the check runs only once. All code below still runs on
            // the timer's thread-pool thread.
            _checkGSDTimer.Stop();
            _checkGSDTimer.Enabled = false;

            // When NoGSD is set, the user is told the GSD file at GsdDir + GsdFileName could not
            // be loaded. OK opens the settings dialog synchronously on the UI dispatcher. The
            // section checks below still run afterwards, so a second dialog can follow.
            if (NoGSD)
            {
                System.Windows.MessageBoxResult result
                    = MessageBox.Show(string.Format(LanguageSetting.AIOStringInfo.ErrCanNotLoadGsdFile, GloableConfigManager.Instance.GsdDir + GloableConfigManager.Instance.GsdFileName), "error", System.Windows.MessageBoxButton.OKCancel);
                if (result == System.Windows.MessageBoxResult.OK)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() => { SoftBoardConfig(); }), null);
                }
            }

            // err holds the name of the first failing GSD section; an empty string means every
            // check so far has passed.
            string err = "";
            try
            {
                // A null ApplicationProcess sets err. Any exception along the chain, such as a
                // null link before it, is caught and sets the same name.
                if (GSDPro.PubFile._iSo15745Profile.ProfileBody.ApplicationProcess == null)
                {
                    err = "ApplicationProcess";
                }
            }
            catch
            {
                err = "ApplicationProcess";
            }

            //检查DeviceAccessPointList
            if (err == "")
            {
                // Each later check runs only if all earlier ones passed. A list that is null makes
                // Count() throw, which is caught and reported under that list's name. For example,
                // an empty ModuleList sets err to "ModuleList" and skips the Submodule, Category
                // and Value checks.
                try
                {
                    if (GSDPro.PubFile._iSo15745Profile.ProfileBody.ApplicationProcess.DeviceAccessPointList.Count() == 0)
                    {
                        err = "DeviceAccessPointList";
                    }
                }
                catch
                {
                    err = "DeviceAccessPointList";
                }
            }

            //检查ModuleList
            if (err == "")
            {
                try
                {
                    if (GSDPro.PubFile._iSo15745Profile.ProfileBody.ApplicationProcess.ModuleList.Count() == 0)
                    {
                        err = "ModuleList";
                    }
                }
                catch
                {
                    err = "ModuleList";
                }
            }

            //检查SubmoduleList
            if (err == "")
            {
                try
                {
                    if (GSDPro.PubFile._iSo15745Profile.ProfileBody.ApplicationProcess.SubmoduleList.Count() == 0)
                    {
                        err = "SubmoduleList";
                    }
                }
                catch
                {
                    err = "SubmoduleList";
                }
            }

            //检查CategoryItem
            if (err == "")
            {
                try
                {
                    if (GSDPro.PubFile._iSo15745Profile.ProfileBody.ApplicationProcess.CategoryList.Count() == 0)
                    {
                        err = "CategoryList";
                    }
                }
                catch
                {
                    err = "CategoryList";
                }
            }

            //检查ValueList
            if (err == "")
            {
                try
                {
                    if (GSDPro.PubFile._iSo15745Profile.ProfileBody.ApplicationProcess.ValueList.Count() == 0)
                    {
                        err = "ValueList";
                    }
                }
                catch
                {
                    err = "ValueList";
                }
            }

            // The first failing section name is written into the XMLError text, which is logged
            // and shown. OK opens the settings dialog on the UI thread, as above.
            if (err != "")
            {
                Logger.Error(string.Format(LanguageSetting.AIOStringInfo.XMLError, err));
                System.Windows.MessageBoxResult result
                    = MessageBox.Show(string.Format(LanguageSetting.AIOStringInfo.XMLError, err), "error", System.Windows.MessageBoxButton.OKCancel);
                if (result == System.Windows.MessageBoxResult.OK)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() => { SoftBoardConfig(); }), null);
                }
            }
        }

        /// <summary>
        /// 选择改变的命令
        /// </summary>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SelectChanged(RoutedPropertyChangedEventArgs<object> e)
        {
            // A null or non-AioNodeViewModel selection clears CurrentSelected but leaves the
            // property grid showing the previous object.
            var selected = e.NewValue as AioNodeViewModel;
            if (selected != null)
            {
                CurrentSelected = selected;
                // The property grid shows whatever object the selected node exposes for editing.
                ShowInPropertyGird = CurrentSelected.ShowInPropertyGird;
                //刷新菜单
                if (CurrentSelected is ProjectsManager)
                {
                    // Only these four node types have their context menu refreshed; any other
                    // selected type keeps its current menu.
                    ProjectsManager device = CurrentSelected as ProjectsManager;
                    device.UpdataMenu("");
                }
                else if (CurrentSelected is CommBoardViewModel)
                {
                    CommBoardViewModel device = CurrentSelected as CommBoardViewModel;
                    device.UpdataMenu("");
                }
                else if(CurrentSelected is ModuleViewModel)
                {
                    ModuleViewModel device = CurrentSelected as ModuleViewModel;
                    device.UpdataMenu("");
                }
                else if(CurrentSelected is SubmoduleViewModel)
                {
                    SubmoduleViewModel device = CurrentSelected as SubmoduleViewModel;
                    device.UpdataMenu("");
                }
            }
            else
            {
                CurrentSelected = null;
            }
        }
        #region  树形菜单定义

        #endregion
        /// <summary>
        /// This private auto-property is the backing store; set it through ShowInPropertyGird so
        /// bound views get the change notification.
        /// </summary>
        private ObservableObject showInPropertyGird { get; set; }
        public ObservableObject ShowInPropertyGird
        {
            get { return showInPropertyGird; }
            set
            {
                // Every assignment raises PropertyChanged, even when the new value is the same
                // object.
                showInPropertyGird = value;
                RaisePropertyChanged("ShowInPropertyGird");
            }
        }
        #endregion

        #region 树形菜单属性

        /// <summary>
        /// These command instances are replaced each time UpdataMenu runs. Menu lambdas and toolbar
        /// buttons pick up the replacements only because the lambdas read the fields at click time
        /// and the toolbar list is refilled.
        /// </summary>
        private MainViewModel.NewProject NewProgect;
        private MainViewModel.OpenProgect openProgect;
        private MainViewModel.SaveAllProgect saveAllProgect;
        private MainViewModel.SaveProgectAs saveAsProject;
        private MainViewModel.SoftwearConfig softwearConfig;
        private MainViewModel.Paste paste;
        private MainViewModel.FirmwareUpdate firmwareUpdate;
        private MainViewModel.About about;
        private MainViewModel.UsingHelp usingHelp;
        private MainViewModel.HardwareHelp hardwareHelp;
        private MainViewModel.ExceptHelp exceptHelpTool;
        private MainViewModel.Scan scanTool;

        /// <summary>
        /// 原始的升级文件信息
        /// </summary>
        public IUpdateLib.FieldModuleInformation UpdateFileObjectTemp = new IUpdateLib.FieldModuleInformation();

        #region 自定义扩展
        /// <summary>
        /// When true, the timer check shows the cannot-load GSD dialog before running its section
        /// checks.
        /// </summary>
        private bool NoGSD = false;
        #endregion
        #endregion
    }
}
