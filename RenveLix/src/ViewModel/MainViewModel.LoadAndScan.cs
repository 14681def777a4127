/*
 * Rebuilds project trees from saved files and sets up the main window's file, scan, paste and
 * firmware actions. A saved file is read as text, BZip2-decompressed into XML and deserialized,
 * and each comm board, module and submodule is recreated against the loaded device description
 * profile (PubFile._iSo15745Profile). A project file holds several projects and replaces the open
 * ones; a module file holds one project and is appended. Device scanning and pasting build
 * ProjectsManager nodes in ProjectList. The toolbar button classes hold a MainViewModel and
 * forward clicks to it or open their windows through AIOMessage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RenveLix.Messages;
using RenveLix.Model;
using RenveLix.TextInfoResource;
using RenveLix.Tools;
using RenveLix.View;
using RenveLix.ViewModel.DockingManagerVMModules;
using CnifLibX.Tools;
using BoxPconn.Tools;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using GSDPro;
using Microsoft.Win32;
using JaltaRix.ViewModel;
using JaltaRix.View; 
using LanguageSetting;
namespace RenveLix.ViewModel
{
    public partial class MainViewModel : ViewModelBase
    {
        //载入工程
        public void LoadProject(string filePath)
        {
            // Every failure below is logged and swallowed here, so callers never see an exception.
            // Projects already added to ProjectList before the failure stay there; for example, if
            // the second of two projects fails, the first remains loaded.
            try
            {
                // The extension is lowercased before comparison, so the check ignores case.
                if (Path.GetExtension(filePath).ToLower() == Constant.ProjectExtension)
                {
                    // The loop only stops once ProjectList is empty, so it relies on each
                    // successful DoCloseProject taking ProjectList[0] out of the list. A false
                    // result ends LoadProject before the file is even read.
                    while (ProjectList.Count>0)//关闭以打开工程
                    {
                        if (!((ProjectsManager)ProjectList[0]).DoCloseProject())
                        {
                            return;                                          
                        }
                    }             
                    
                    // The file holds compressed data as text. Decompress turns it back into the
                    // XML string.
                    string fileParam = File.ReadAllText(filePath);
                    string xmlString = BZip2Helper.Decompress(fileParam);

                    // The root holds a Project collection, and each entry becomes its own
                    // ProjectsManager below.
                    var profile = XmlSerializeHelper.Deserialize<AioBoxProfile>(xmlString);

                    foreach (var project in profile.Project)
                    {
                        var pjm = new ProjectsManager(this)
                        {
                            ProjectName = project.Name
                        };
                        foreach (var commboard in project.Commboard)
                        {                 
                            // A null result skips the tree building for this board, and the slot
                            // check loop below also stops at once for it.
                            CommBoardModel commBoard = pjm.CreateModule(commboard.ModuleId, commboard.InterfaceType, commboard.PortName, commboard.IPAddress, commboard.Name);

                            if (commBoard != null)
                            {
                                // Configs are stored as a hex string and converted back to bytes.
                                commBoard.VirtualSubmoduleItem.ConfigDatas = ByteToolsHelper.HexStringToByteArray(commboard.Configs);
                                // The handler is detached so that it does not run on each Add. It
                                // is run once by DoSubmodules_CollectionChanged after all modules
                                // exist and is then reattached, and that order must be kept.
                                commBoard.Modules.CollectionChanged -= commBoard.Submodules_CollectionChanged;
                                foreach (var module in commboard.Module)
                                {
                                    // The module ID is stored as hex without a prefix, for example
                                    // "1A2" gives 418. A string that is not hex throws and ends
                                    // the load through the catch below.
                                    var gsdModuleId = Convert.ToUInt32(module.ModuleId, 16);
                                    //找不到GSD中的下级模块
                                    var gsdModule = PubFile._iSo15745Profile.FindModuleItem(gsdModuleId);
                                    // An ID missing from the profile stops the whole load rather
                                    // than just skipping the module.
                                    if (gsdModule == null)
                                    {
                                        // X4 pads to at least four hex digits, so 418 is shown as
                                        // "0x01A2".
                                        throw new Exception(string.Format(AIOStringInfo.ErrModuleNotFound, "0x" + gsdModuleId.ToString("X4")));
                                    }
                                    // The module is created from the profile entry, and the name
                                    // and configuration are then taken from the file.
                                    var moduleItem = new ModuleModel(commBoard, gsdModule);
                                    commBoard.Modules.Add(moduleItem);
                                    // The backing field is written directly, not through a
                                    // property.
                                    moduleItem._displayName = module.Name;
                                    moduleItem.VirtualSubmoduleItem.ConfigDatas = ByteToolsHelper.HexStringToByteArray(module.Configs);

                                    // The same detach, bulk add, single update and reattach
                                    // pattern is used one level down, for the submodules.
                                    moduleItem.SubModules.CollectionChanged -= moduleItem.Submodules_CollectionChanged;
                                    foreach (var subBoard in module.SubModule)
                                    {
                                        //找不到GSD中的下级模块
                                        var gsdSubmodule = PubFile._iSo15745Profile.FindSubModuleItem(subBoard.ModuleId);
                                        if (gsdSubmodule == null)
                                        {
                                            // Unlike the module ID, the submodule ID goes to the
                                            // lookup and the message as the raw string from the
                                            // file, with no hex parsing and no "0x".
                                            throw new Exception(string.Format(AIOStringInfo.ErrModuleNotFound, subBoard.ModuleId));
                                        }
                                        var subModuleItem = new SubmoduleModel(moduleItem, gsdSubmodule);
                                        moduleItem.SubModules.Add(subModuleItem);
                                        subModuleItem._displayName = subBoard.Name;
                                        subModuleItem.VirtualSubmoduleItem.ConfigDatas = ByteToolsHelper.HexStringToByteArray(subBoard.Configs);
                                    }
                                    // This runs the handler's work once now that every submodule
                                    // is in place.
                                    moduleItem.DoSubmodules_CollectionChanged();
                                    moduleItem.SubModules.CollectionChanged += moduleItem.Submodules_CollectionChanged;
                                }
                                commBoard.DoSubmodules_CollectionChanged();

                                commBoard.Modules.CollectionChanged += commBoard.Submodules_CollectionChanged;
                                // Addresses are recalculated only after all modules are present,
                                // so the whole backplane order is known.
                                commBoard.UpdateItemAddress();  //更新地址为了坑爹的背板地址顺序
                                // The power check also runs once per board after the tree is
                                // complete.
                                commBoard.CheckPower();
                            }
                            //确认所有坑爹的槽位可以被放置的模块
                            // A coupler the description does not know was not created (null) and
                            // is skipped; CreateModule has logged it.
                            for (int i = 0; commBoard != null && i < commBoard.Modules.Count; i++)
                            {
                                // The final false argument is passed for every module. The first
                                // slot that fails returns from LoadProject at once, so this
                                // project is not added, later boards and projects are not loaded
                                // and the load message is not logged.
                                if (!commBoard.CheckAllowModuleInSlot(commBoard.Modules[i].SlotNum, commBoard.Modules[i], false))
                                {
                                    return;
                                }
                            }

                        }
                        // The project joins ProjectList only after all its boards passed the slot
                        // check.
                        ProjectList.Add(pjm);
                        // This is set once per project, always to the same file path.
                        projectFilepath = filePath;
                    }
                  
                  
                    // This is only reached when every project passed, because a failed slot check
                    // returns early.
                    Logger.Info(string.Format(AIOStringInfo.MsgProjectLoad, Path.GetFileName(filePath)));
                }
                //导入单机
                else if (Path.GetExtension(filePath).ToLower() == Constant.ModuleExtension)
                {
                    // The module file path does not close the open projects. The single project it
                    // holds is added next to them.
                    var fileParam = File.ReadAllText(filePath);
                    var xmlString = BZip2Helper.Decompress(fileParam);

                    // The root here is a single project, not a profile with a Project collection.
                    var project = XmlSerializeHelper.Deserialize<AioBoxProfileProject>(xmlString);
                  
                    var pjm = new ProjectsManager(this)
                    {
                        ProjectName = project.Name
                    };
                    // Each board is handled the same way as in the project file branch above.
                    foreach (var commboard in project.Commboard)
                    {                  
                        CommBoardModel commBoard = pjm.CreateModule(commboard.ModuleId, commboard.InterfaceType, commboard.PortName, commboard.IPAddress, commboard.Name);

                        if (commBoard != null)
                        {
                            commBoard.VirtualSubmoduleItem.ConfigDatas = ByteToolsHelper.HexStringToByteArray(commboard.Configs);
                            commBoard.Modules.CollectionChanged -= commBoard.Submodules_CollectionChanged;
                            foreach (var module in commboard.Module)
                            {
                                // Parsed as hex, for example "1A2" gives 418. Bad hex throws into
                                // the catch below.
                                var gsdModuleId = Convert.ToUInt32(module.ModuleId, 16);
                                //找不到GSD中的下级模块
                                var gsdModule = PubFile._iSo15745Profile.FindModuleItem(gsdModuleId);
                                if (gsdModule == null)
                                {
                                    // 418 is shown as "0x01A2" because of the X4 format.
                                    throw new Exception(string.Format(AIOStringInfo.ErrModuleNotFound, "0x" + gsdModuleId.ToString("X4")));
                                }
                                var moduleItem = new ModuleModel(commBoard, gsdModule);
                                commBoard.Modules.Add(moduleItem);
                                moduleItem._displayName = module.Name;
                                moduleItem.VirtualSubmoduleItem.ConfigDatas = ByteToolsHelper.HexStringToByteArray(module.Configs);

                                // Submodule Add events are held back until all submodules exist.
                                moduleItem.SubModules.CollectionChanged -= moduleItem.Submodules_CollectionChanged;
                                foreach (var subBoard in module.SubModule)
                                {
                                    //找不到GSD中的下级模块
                                    var gsdSubmodule = PubFile._iSo15745Profile.FindSubModuleItem(subBoard.ModuleId);
                                    if (gsdSubmodule == null)
                                    {
                                        // The raw ID string from the file is used here, with no
                                        // "0x".
                                        throw new Exception(string.Format(AIOStringInfo.ErrModuleNotFound, subBoard.ModuleId));
                                    }
                                    var subModuleItem = new SubmoduleModel(moduleItem, gsdSubmodule);
                                    moduleItem.SubModules.Add(subModuleItem);
                                    subModuleItem._displayName = subBoard.Name;
                                    subModuleItem.VirtualSubmoduleItem.ConfigDatas = ByteToolsHelper.HexStringToByteArray(subBoard.Configs);
                                }
                                moduleItem.DoSubmodules_CollectionChanged();
                                moduleItem.SubModules.CollectionChanged += moduleItem.Submodules_CollectionChanged;
                            }
                            commBoard.DoSubmodules_CollectionChanged();

                            commBoard.Modules.CollectionChanged += commBoard.Submodules_CollectionChanged;
                            // Addresses are updated over the finished module list.
                            commBoard.UpdateItemAddress();  //更新地址为了坑爹的背板地址顺序
                            commBoard.CheckPower();
                        }
                        for (int i = 0; commBoard != null && i < commBoard.Modules.Count; i++)
                        {
                            // The first module rejected for its slot ends the method, so the
                            // project is not added and no load message is logged.
                            if (!commBoard.CheckAllowModuleInSlot(commBoard.Modules[i].SlotNum, commBoard.Modules[i], false))
                            {
                                return;
                            }
                        }
                    }
                    ProjectList.Add(pjm);
                    Logger.Info(string.Format(AIOStringInfo.MsgProjectLoad, Path.GetFileName(filePath)));
                }
            }
            catch(Exception e)
            {
                // The exception object is passed along with its message, so the stack trace is
                // kept in the log.
                Logger.Error(e.Message, e);
            }
        }

        /// <summary>
        /// Opens the scan dialog modally over the main window and passes the IP strings of the
        /// chosen entries to dealScan.
        /// </summary>
        public void ScanDevice()
        {
            try
            {
                // The language test compares the lowercased CurrentLanguage to "cn". Its result
                // sets both the view model flag and the view constructor argument.
                bool isch = GloableConfigManager.Instance.CurrentLanguage.ToLower().Equals("cn");

                ScanDeviceViewModel vmodel = new ScanDeviceViewModel() { isCh = isch };
                ScanDeviceView view = new ScanDeviceView(isch);
                view.DataContext = vmodel;
                view.Owner = Application.Current.MainWindow;
                view.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // ShowDialog returns bool?, so a null or false result (dialog not confirmed) does
                // nothing.
                if (view.ShowDialog() == true)
                {

                    // The null-conditional check skips both a null and an empty selection, so
                    // dealScan always gets at least one address from this path.
                    if (vmodel.SelectScanInfoItems?.Count > 0)
                    {
                        // Addresses keep the order of the selection, and the first one becomes the
                        // manager's IP in dealScan.
                        List<string> ss = new List<string>();
                        foreach (ScanInfo info in vmodel.SelectScanInfoItems)
                        {
                            //发扫描结果添加到树中去

                            ss.Add(info.IPString);
                       

                        }
                        // dealScan rethrows, so its errors reach the catch below and are logged
                        // here as well.
                        dealScan(ss);
                    }

                }
            }
            catch (Exception e)
            {
                // Only the message is logged here, without the exception object.
                Logger.Error(e.Message);
            }
        }

        /// <summary>
        /// The selected node decides the target. A selected ProjectsManager is reused and uploaded
        /// into, and is not added again. For any other selection, or none, a new manager is created
        /// and appended to ProjectList. IP[0] sets the address and the full list goes to
        /// UpLoadAsync. An empty list throws at IP[0], which is logged and rethrown.
        /// </summary>
        public void dealScan(List<string> IP)
        {
            try
            {
                if (CurrentSelected != null)
                {

                    if (CurrentSelected is ProjectsManager)
                    {
                        ProjectsManager v = CurrentSelected as ProjectsManager;
                        // The existing project is renamed to "big" before the upload.
                        v.ProjectName = "big";

                        // The interface is set to Ethernet before the address and upload, because
                        // the address is an IP.
                        v.ManagerModule.SelectInterface = AIOStringInfo.Ethernet;
                        v.ManagerModule.IPAddress = IP[0];
                        // The call's result is not kept or awaited.
                        v.UpLoadAsync(IP);
                    }

                    else
                    {
                        ProjectsManager v =new ProjectsManager(this);
                        v.ProjectName = "big";

                        v.ManagerModule.SelectInterface = AIOStringInfo.Ethernet;
                        v.ManagerModule.IPAddress = IP[0];
                        v.UpLoadAsync(IP);
                        // The new manager is added right after UpLoadAsync is called.
                        ProjectList.Add(v);
                    }

                 

                }
                else
                {
                    // With nothing selected, the steps are the same as the non-project branch.
                    ProjectsManager v = new ProjectsManager(this);
                    v.ProjectName = "big";

                    v.ManagerModule.SelectInterface = AIOStringInfo.Ethernet;
                    v.ManagerModule.IPAddress = IP[0];
                    v.UpLoadAsync(IP);
                    ProjectList.Add(v);
                }
                     
            }
            catch(Exception e)
            {
                Logger.Error(e.Message);
                throw;
            }
        }

        /// <summary>
        /// Expands the first 32 bytes into 256 bits, one int (0 or 1) per bit, with the most
        /// significant bit first. The mask 2^(7 - i%8) isolates the bit, and the shift by 7 - i%8
        /// moves it to position 0 (shift binds looser than minus). For example, Bin[0] = 0xA0 gives
        /// buffer[0..7] = 1,0,1,0,0,0,0,0. An input shorter than 32 bytes throws
        /// IndexOutOfRangeException.
        /// </summary>
        private int[] BinToInt(byte[] Bin)
        {
            int[] buffer = new int[256];
            for (int i = 0; i < 256; i++)
            {
                buffer[i] = ((Bin[i / 8] & (int)Math.Pow(2, 7 - i % 8)) >> 7 - i % 8);
            }
            return buffer;
        }

        /// <summary>
        /// Decrypts with Rijndael in CBC mode with a 128-bit block, which is the AES layout. The
        /// key must be 32 bytes and the IV 16 bytes, or setting them throws. With no padding, the
        /// ciphertext length must be a multiple of 16, and the output buffer is the same length as
        /// the input.
        /// </summary>
        private byte[] DisEncrypt(byte[] diss_crypto, byte[] key, byte[] iv)
        {
            //分组加密算法  
            SymmetricAlgorithm des = Rijndael.Create();

            des.Mode = CipherMode.CBC;   //工作方式CBC,ECB...
            des.BlockSize = 128;         //分组大小
            des.KeySize = 256;           //密钥长度
            // FeedbackSize only affects the CFB and OFB modes, not CBC.
            des.FeedbackSize = 128;      //默认值为128
            // No padding is removed, so the result keeps any padding bytes that were encrypted.
            des.Padding = PaddingMode.None;
            des.Key = key;               //密钥,长度必须符合KeySize
            des.IV = iv;                 //初始向量,长度必须符合BlockSize

            //构建字符串长度缓冲区  
            byte[] str1 = new byte[diss_crypto.Length];

            //声明内存数据流,指定缓冲区 

            using (var ms = new MemoryStream(diss_crypto))
            {
                //声明加密数据转换流   
                using (var cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Read))
                {
                    //从加密数据转换流写入到字符串缓冲 
                    cs.Read(str1, 0, str1.Length);

                    //关闭加密数据转换流  
                    cs.Close();

                    //关闭内存数据流 
                    ms.Close();

                    //清除对称算法对象 
                    des.Clear();

                    //返回字符串  
                    return str1;
                }
            }
        }

        //粘贴工程
        public void DoPaste()
        {
            // Only a copied project can be pasted. Any other CopyNode type, including null, logs
            // NoProject instead.
            if (CopyNode is ProjectsManager)
            {
                // The source tree is rebuilt into a new ProjectsManager, and the source itself is
                // left unchanged.
                ProjectsManager source = CopyNode as ProjectsManager;
                var pjm = new ProjectsManager(this)
                {
                    ProjectName = source.NodeName
                };
                // Each child is read as a CommBoardViewModel to reach its board model.
                foreach (AioNodeViewModel node in source.Children)
                {
                    CommBoardModel sourceBoard = (node as CommBoardViewModel).CommBoard;
                    // ModuleID is passed as uppercase hex with no prefix, so 418 becomes "1A2".
                    CommBoardModel commBoard = pjm.CreateModule(sourceBoard.ModuleID.ToString("X"), sourceBoard.SelectInterface, sourceBoard.PortName, sourceBoard.IPAddress, sourceBoard.DisplayName);
                    if (commBoard != null)
                    {
                        // The handler is detached first, so the boards' Add events are held back
                        // while modules are copied.
                        commBoard.Modules.CollectionChanged -= commBoard.Submodules_CollectionChanged;
                        commBoard.VirtualSubmoduleItem.ConfigDatas = sourceBoard.VirtualSubmoduleItem.ConfigDatas;
                        foreach (ModuleModel sourceModule in sourceBoard.Modules)
                        {
                            // Modules are created by ID through AddModule instead of a profile
                            // lookup. The name and configuration are copied onto them afterwards.
                            ModuleModel moduleItem = commBoard.AddModule(sourceModule.ModuleID);
                            moduleItem.SubModules.CollectionChanged -= moduleItem.Submodules_CollectionChanged;
                            moduleItem._displayName = sourceModule.DisplayName;
                            moduleItem.VirtualSubmoduleItem.ConfigDatas = sourceModule.VirtualSubmoduleItem.ConfigDatas;
                            foreach (SubmoduleModel sourceSubmodule in sourceModule.SubModules)
                            {
                                // Submodules are added by their ID string, and the handler was
                                // already detached above.
                                SubmoduleModel subModuleItem = moduleItem.AddSubModule(sourceSubmodule.SubModuleIDString);
                                subModuleItem._displayName = sourceSubmodule.DisplayName;
                                subModuleItem.VirtualSubmoduleItem.ConfigDatas = sourceSubmodule.VirtualSubmoduleItem.ConfigDatas;
                            }
                            // The handler's work runs once for the finished submodule list before
                            // the handler is reattached.
                            moduleItem.DoSubmodules_CollectionChanged();
                            moduleItem.SubModules.CollectionChanged += moduleItem.Submodules_CollectionChanged;
                        }
                        commBoard.DoSubmodules_CollectionChanged();
                        // Here addresses are updated before the board's handler is reattached,
                        // which is the reverse of the load order.
                        commBoard.UpdateItemAddress();
                        commBoard.Modules.CollectionChanged += commBoard.Submodules_CollectionChanged;
                    }
                }
                ProjectList.Add(pjm);
                // This runs after the new project is in ProjectList.
                UpdataChildMenu();
                Logger.Info(AIOStringInfo.Paste);
                return;
            }
            Logger.Error(AIOStringInfo.NoProject);
        }

        //创建新工程界面
        public class NewProject : ToolMenuButtonModel
        {
            /// <summary>
            /// This field is set once in the constructor and passed to the create-project view
            /// model.
            /// </summary>
            MainViewModel _mainViewModel;

            public NewProject(MainViewModel mainViewModel) : base("NewProject", AIOStringInfo.New_Project, true)
            {
                _mainViewModel = mainViewModel;
            }

            /// <summary>
            /// The window is not opened directly. A ShowDialogWindowCommand is sent through
            /// AIOMessage so that a receiver shows it modally.
            /// </summary>
            public override void MenuButtonUp_Do(object sender, MouseEventArgs e)
            {
                var view = new CreateNewProjectWindow { DataContext = new CreateNewProjectVm { MainViewModel = _mainViewModel } };
                AIOMessage.Send(new ShowDialogWindowCommand(view));
            }
        }

        //打开工程
        public class OpenProgect : ToolMenuButtonModel
        {
            MainViewModel _mainViewModel;

            public OpenProgect(MainViewModel mainViewModel) : base("OpenProject", MainText.MainMenu_OpenProject, true)
            {
                _mainViewModel = mainViewModel;
            }
            public override void MenuButtonUp_Do(object sender, MouseEventArgs e)
            {
                // Opening is left entirely to MainViewModel.OpenProject.
                _mainViewModel.OpenProject();
            }
        }

        //保存全部工程
        public class SaveAllProgect : ToolMenuButtonModel
        {
            MainViewModel _mainViewModel;

            public SaveAllProgect(MainViewModel mainViewModel) : base("SaveProject", AIOStringInfo.SaveProject, true)
            {
                _mainViewModel = mainViewModel;
            }
            public override void MenuButtonUp_Do(object sender, MouseEventArgs e)
            {
                // Forwards to SaveProject, which the menu labels as saving all projects.
                _mainViewModel.SaveProject();
            }
        }

        //另存为工程
        public class SaveProgectAs : ToolMenuButtonModel
        {
            MainViewModel _mainViewModel;

            public SaveProgectAs(MainViewModel mainViewModel) : base("SaveProjectAs", MainText.MainMenuSaveAsProject, true)
            {
                _mainViewModel = mainViewModel;
            }
            public override void MenuButtonUp_Do(object sender, MouseEventArgs e)
            {
                // Forwards to SaveAsProject.
                _mainViewModel.SaveAsProject();
            }
        }

        //固件升级
        public class FirmwareUpdate : ToolMenuButtonModel
        {
            MainViewModel _mainViewModel;

            public FirmwareUpdate(MainViewModel mainViewModel) : base("Update", AIOStringInfo.MainMenuOnlineUpdate, true)
            {
                _mainViewModel = mainViewModel;
            }
            /// <summary>
            /// Connection settings come from the comm board that owns the selected node, whether
            /// that node is a project, a board, a module or a submodule. Any other selection, or
            /// none, leaves the view model's defaults. The window is then shown without blocking
            /// through ShowWindowCommand.
            /// </summary>
            public override void MenuButtonUp_Do(object sender, MouseEventArgs e)
            {
                var view = new AioUpdateWindow();
                AIoUpdateViewModel vm = new AIoUpdateViewModel();
                //用于修改串口和IP
                if (_mainViewModel.CurrentSelected is ProjectsManager)
                {
                    ProjectsManager v = _mainViewModel.CurrentSelected as ProjectsManager;
                    // A project node has its own Project with IP, port and interface.
                    vm.DeviceIP = v.Project.IPAddress;
                    vm.PortName = v.Project.PortName;
                    vm.PortType = v.Project.SelectInterface;
                }
                else if (_mainViewModel.CurrentSelected is CommBoardViewModel)
                {
                    CommBoardViewModel v = _mainViewModel.CurrentSelected as CommBoardViewModel;
                    vm.DeviceIP = v.CommBoard.IPAddress;
                    vm.PortName = v.CommBoard.PortName;
                    vm.PortType = v.CommBoard.SelectInterface;
                }
                else if (_mainViewModel.CurrentSelected is ModuleViewModel)
                {
                    var v = _mainViewModel.CurrentSelected as ModuleViewModel;
                    // A module reaches its board through CommBoardNode, and a submodule goes one
                    // level further through ModuleNode.
                    vm.DeviceIP = v.CommBoardNode.CommBoard.IPAddress;
                    vm.PortName = v.CommBoardNode.CommBoard.PortName;
                    vm.PortType = v.CommBoardNode.CommBoard.SelectInterface;
                }
                else if (_mainViewModel.CurrentSelected is SubmoduleViewModel)
                {
                    var v = _mainViewModel.CurrentSelected as SubmoduleViewModel;
                    vm.DeviceIP = v.ModuleNode.CommBoardNode.CommBoard.IPAddress;
                    vm.PortName = v.ModuleNode.CommBoardNode.CommBoard.PortName;
                    vm.PortType = v.ModuleNode.CommBoardNode.CommBoard.SelectInterface;
                }
                view.DataContext = vm;
                AIOMessage.Send(new ShowWindowCommand(view));
            }
        }

        //配置
        public class SoftwearConfig : ToolMenuButtonModel
        {
            MainViewModel _mainViewModel;

            public SoftwearConfig(MainViewModel mainViewModel) : base("Settings", MainText.MainMenuConfig, true)
            {
                _mainViewModel = mainViewModel;
            }
            public override void MenuButtonUp_Do(object sender, MouseEventArgs e)
            {
                // Each opening gets a new GloableConfigViewModel and is shown modally through a
                // message.
                var view = new ConfigWindow() { DataContext = new GloableConfigViewModel() };
                AIOMessage.Send(new ShowDialogWindowCommand(view));
            }
        }

        public class About : ToolMenuButtonModel
        {
            MainViewModel _mainViewModel;

            public About(MainViewModel mainViewModel) : base("About", MainText.About, true)
            {
                _mainViewModel = mainViewModel;
            }
            public override void MenuButtonUp_Do(object sender, MouseEventArgs e)
            {
                var view = new AboutWindow();
                // Unlike the other buttons, this opens its dialog directly rather than through
                // AIOMessage.
                view.ShowDialog();
            }
        }

        public partial class ExceptHelp : ToolMenuButtonModel
        {
            MainViewModel _mainViewModel;

            /// <summary>
            /// The class is declared partial, and no click override appears here.
            /// </summary>
            public ExceptHelp(MainViewModel mainViewModel) : base("ExceptHelp", MainText.MainMenuHelpQuestion, true)
            {
                _mainViewModel = mainViewModel;
            }
        }

       
        /// <summary>
        /// Counts one order entry, starting at 1 and raised by AddOne. After two AddOne calls,
        /// QuantityString is "3".
        /// </summary>
        public class InquiryInfo
        {
            public int Quantity;
            public string OrderName;
            public string Describe;

            public InquiryInfo(string orderName, string describe)
            {
                Quantity = 1;
                OrderName = orderName;
                Describe = describe;
            }

            public string QuantityString => Quantity.ToString();

            public void AddOne()
            {
                // The count has no upper limit check.
                Quantity++;
            }
        }

        private void ShowNewProjectWindow()
        {
            // Opens the same create-project dialog as the NewProject button, passing this instance
            // as the main view model.
            var view = new CreateNewProjectWindow { DataContext = new CreateNewProjectVm { MainViewModel = this } };
            AIOMessage.Send(new ShowDialogWindowCommand(view));
        }

        private void PasteClick()
        {
            // A thin wrapper so the paste action can be bound separately from DoPaste.
            DoPaste();
        }

        private void ScanClick()
        {
            // A thin wrapper around ScanDevice.
            ScanDevice();
        }

        /// <summary>
        /// The selection is handled the same way as in the FirmwareUpdate button, except that
        /// DataContext is assigned inside each branch.
        /// </summary>
        private void ShowFirmwareUpdateWindow()
        {
            var view = new AioUpdateWindow();
            AIoUpdateViewModel vm = new AIoUpdateViewModel();
            //用于修改串口和IP
            if (CurrentSelected is ProjectsManager)
            {
                ProjectsManager v = CurrentSelected as ProjectsManager;
                vm.DeviceIP = v.Project.IPAddress;
                vm.PortName = v.Project.PortName;
                vm.PortType = v.Project.SelectInterface;
                view.DataContext = vm;
            }
            else if (CurrentSelected is CommBoardViewModel)
            {
                CommBoardViewModel v = CurrentSelected as CommBoardViewModel;
                vm.DeviceIP = v.CommBoard.IPAddress;
                vm.PortName = v.CommBoard.PortName;
                vm.PortType = v.CommBoard.SelectInterface;
                view.DataContext = vm;
            }
            else if (CurrentSelected is ModuleViewModel)
            {
                var v = CurrentSelected as ModuleViewModel;
                vm.DeviceIP = v.CommBoardNode.CommBoard.IPAddress;
                vm.PortName = v.CommBoardNode.CommBoard.PortName;
                vm.PortType = v.CommBoardNode.CommBoard.SelectInterface;
                view.DataContext = vm;
            }
            else if (CurrentSelected is SubmoduleViewModel)
            {
                var v = CurrentSelected as SubmoduleViewModel;
                vm.DeviceIP = v.ModuleNode.CommBoardNode.CommBoard.IPAddress;
                vm.PortName = v.ModuleNode.CommBoardNode.CommBoard.PortName;
                vm.PortType = v.ModuleNode.CommBoardNode.CommBoard.SelectInterface;
                view.DataContext = vm;
            }
            AIOMessage.Send(new ShowWindowCommand(view));
        }

        /// <summary>
        /// Only a drop of exactly one file with the project or module extension, compared in
        /// lowercase, is loaded. Any other drop is ignored.
        /// </summary>
        private void OpenDroppedProject(DragEventArgs e)
        {
            // Drops that are not files, such as text, return here before GetData is called.
            if (e.Data.GetDataPresent(DataFormats.FileDrop) is false)
                return;
            var file = (string[]) e.Data.GetData(DataFormats.FileDrop);
            if (file is null || file.Length != 1)
                return;
            var path = file[0];
            // GetExtension returns an empty string for a name without an extension, so such a file
            // fails the check below.
            var fileExtension = Path.GetExtension(path)?.ToLower();
            if (fileExtension != Constant.ProjectExtension && fileExtension != Constant.ModuleExtension)
                return;

            // LoadProject logs its own errors, so a bad dropped file raises nothing here.
            LoadProject(path);
        }
    }
}
