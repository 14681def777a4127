/*
 * Loads an .ap update file and reads the module list from a connected device over a serial port or
 * a network address. It then runs update, switch-to-application and test commands through an
 * IUpdate back end. Commands from the view call async handlers that set up the interface, pass
 * Progress reporters for status text, progress counts and module lists, and write the results into
 * bound properties and a capped log. The loaded file object and the device module items keep their
 * per-slot WhileDown upgrade marks in step through one shared change handler. A password sets a
 * global operation level, broadcast over the MVVM Light messenger, which controls the admin flags,
 * the operation type that may be chosen and the file fields that are visible.
 */
using RenveLix.Tools;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using IUpdateLib;
using LanguageSetting;
using Microsoft;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using Xceed.Wpf.Toolkit;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;

namespace RenveLix.ViewModel
{
    public class AIoUpdateViewModel : ViewModelBase
    {
        /// <summary>
        /// Update back end, created once in the constructor. SetInterface reconfigures it before
        /// each device call, and Cleanup disposes it.
        /// </summary>
        private IUpdate _update;
        /// <summary>
        /// Cancellation source of the most recently started operation. Every command handler
        /// replaces it, so StopCommand only reaches the latest operation.
        /// </summary>
        private CancellationTokenSource _cts;
        private ObservableCollection<LogDataItem> logs;
        private bool _isNorverioAdmin;
        private bool _isAdmin;
        private bool _autoInAPP;
        private string _password;
        /// <summary>
        /// Device tree for the view: one root for the slot 0 module with the other modules as its
        /// children. OnReadBoxIoClick clears and rebuilds it.
        /// </summary>
        private readonly ObservableCollection<UpdateTreeNode> treeNodes;
        /// <summary>
        /// Sets default connection values (serial port, COM1, 2000000 baud, a link-local IP), the
        /// three selectable operation types and all commands, then restores the saved path history.
        /// The admin flags come from the global operation level: any level other than User turns on
        /// IsAdmin, and only Manager turns on IsNorverioAdmin.
        /// </summary>
        public AIoUpdateViewModel()
        {
            logs = new ObservableCollection<LogDataItem>();
            listPaths = new ObservableCollection<string>();
            portType = AIOStringInfo.SerialPort;
            portName = "COM1";
            baudRateValue = 2000000;
            deviceIP = "169.254.111.111";
            _filepath = "";
            this.UpdateFileObjectTemp = new FieldModuleInformation();
            this.listOperation = new List<OperationT>();
            ListOperation.Add(new OperationT(AIOStringInfo.ModuleUpdateOperationNormal, OperationType.Normal));

                     ListOperation.Add(new OperationT(AIOStringInfo.ModuleUpdateOperationHardware, OperationType.Hardware));
            ListOperation.Add(new OperationT(AIOStringInfo.ModuleUpdateOperationDirect, OperationType.Direct));
            Progress = new ProgressObject();
            ReadBoxIoCommand = new RelayCommand(OnReadBoxIoClick);
            UpdateCommand = new RelayCommand(OnUpdateClick);
            ToAPPCommand = new RelayCommand(OnToAPPClick);
            SelectFileCommand = new RelayCommand(OnSelectFileClick);
            DropCommand = new RelayCommand<DragEventArgs>(OnDrop);
            StarTest = new RelayCommand(OnStarTestClick);
            StopTest = new RelayCommand(OnStopTestClick);
            treeNodes = new ObservableCollection<UpdateTreeNode>();
            _update = new AIOUpdate.AioUpdate();
            // Runs after logs and listPaths exist, because LoadPaths reads listPaths and writes
            // any error into the log.
            LoadPaths();
            if (GloableConfigManager.Instance.operationLevel != OperationLevel.User)
            {
                IsAdmin = true;
            }
            else
            {
                IsAdmin = false;
            }

            if (GloableConfigManager.Instance.operationLevel == OperationLevel.Manager)
            {
                IsNorverioAdmin = true;
            }
            else
            {
                IsNorverioAdmin = false;
            }
            RegMessages();
        }
        /// <summary>
        /// Removes this instance from the default messenger so it no longer receives level
        /// broadcasts.
        /// </summary>
        ~AIoUpdateViewModel()
        {
            Messenger.Default.Unregister(this);
        }
        #region 变量
        private void RegMessages()
        {
            // SetAdmin sends on this same "ChangOperationLevel" token, so every registered view
            // model, this one included, runs UpdateRoles after a level change.
            Messenger.Default.Register<OperationLevel>(this, "ChangOperationLevel", UpdateRoles);
        }
        /// <summary>
        /// The dialog only offers .ap files. The chosen file goes through AddPath, which records it
        /// in the history and loads it.
        /// </summary>
        private void OnSelectFileClick()
        {
            var init = new Microsoft.Win32.OpenFileDialog();
            init.Title = "打开Ap文件";
            init.Filter = "ap文件|*.ap";
            var dialog = init;
            if (dialog.ShowDialog() == true)
            {

                AddPath(dialog.FileName);
            }
        }

        /// <summary>
        /// Keeps the history newest-first, with the clear-history entry always last, and rewrites
        /// the JSON file after each addition. Example: an empty list becomes [entry]; adding p1
        /// gives [p1, entry]; adding p2 gives [p2, p1, entry]. A path that is already listed is
        /// neither added again nor moved. Filepath is assigned only when it differs, because its
        /// setter reloads the file on every non-empty assignment. Errors go to the status text and
        /// the log.
        /// </summary>
        public void AddPath(string path)
        {
            try
            {
                if (!ListPaths.Contains(path))
                {
                    if (listPaths.Count == 0)
                    {
                        ListPaths.Add("点击此处清除路径历史");
                    }
                    ListPaths.Insert(0, path);
                    File.WriteAllText(AppDomain.CurrentDomain.BaseDirectory + "\\Config\\PathsConfig.json", JsonConvert.SerializeObject(ListPaths));
                }
                if (!string.Equals(Filepath, path))
                {
                    Filepath = path;
                }
            }
            catch (Exception ex)
            {
                StatuMessage = ex.Message;
                AddLog(StatuMessage, LogType.Error);
            }
        }
        /// <summary>
        /// Called when a remembered file no longer exists. It removes the path and rewrites the
        /// JSON file; a path that is not listed is ignored.
        /// </summary>
        private void RemovePath(string path)
        {
            try
            {
                if (ListPaths.Contains(path))
                {
                    ListPaths.Remove(path);
                    File.WriteAllText(AppDomain.CurrentDomain.BaseDirectory + "\\Config\\PathsConfig.json", JsonConvert.SerializeObject(ListPaths));
                }
            }
            catch (Exception ex)
            {
                StatuMessage = ex.Message;
                AddLog(StatuMessage, LogType.Error);
            }
        }

        /// <summary>
        /// Restores the history from Config\PathsConfig.json under the application base directory.
        /// If the file is missing, the empty list from the constructor stays. A restored non-empty
        /// list that lacks the clear-history entry gets it appended and is saved again, so the
        /// entry that LoadFile treats as a clear request is always offered.
        /// </summary>
        private void LoadPaths()
        {
            try
            {
                var path = AppDomain.CurrentDomain.BaseDirectory + "\\Config\\PathsConfig.json";
                if (File.Exists(path))
                {
                    ListPaths = JsonConvert.DeserializeObject<ObservableCollection<string>>(File.ReadAllText(path),
                        new StringEnumConverter());
                }
                if (listPaths.Count > 0 && !ListPaths.Contains("点击此处清除路径历史"))
                {
                    ListPaths.Add("点击此处清除路径历史");
                    File.WriteAllText(AppDomain.CurrentDomain.BaseDirectory + "\\Config\\PathsConfig.json", JsonConvert.SerializeObject(ListPaths));
                }
            }
            catch (Exception ex)
            {
                StatuMessage = ex.Message;
                AddLog(StatuMessage, LogType.Error);
            }
        }
        /// <summary>
        /// Set only by the constructor and UpdateRoles; true only at Manager level.
        /// </summary>
        public bool IsNorverioAdmin { get => _isNorverioAdmin; private set { _isNorverioAdmin = value; RaisePropertyChanged(() => IsNorverioAdmin); } }
        /// <summary>
        /// Gates the OperationType setter, and is read by UpdateFileObjectClass to decide whether
        /// fields must be hidden when dropping to User.
        /// </summary>
        public bool IsAdmin
        {
            get => _isAdmin;
            private set
            {
                _isAdmin = value;
                RaisePropertyChanged(() => IsAdmin);
            }
        }
        /// <summary>
        /// Passed as the last argument of Update in OnUpdateClick.
        /// </summary>
        public bool AutoInAPP { get => _autoInAPP; set { _autoInAPP = value; RaisePropertyChanged(() => AutoInAPP); } }
        public string Password { get => _password; set { _password = value; RaisePropertyChanged(() => Password); } }

        /// <summary>
        /// Uses the bound Password text. Null is treated as empty, which drops to User level
        /// without showing a password error.
        /// </summary>
        public void SetAdmin()
        {
            SetAdmin(Password ?? "");
        }

        /// <summary>
        /// Lowercases the input and compares it with the manager password, then the reseller
        /// password, from the global config. Typed case is therefore ignored, but a stored password
        /// only matches in its lowercase form. The level is changed, field visibility updated and
        /// the change broadcast only when the new level differs from the current one, so entering
        /// the same password again does nothing. Any other input drops to User. Example: "" at
        /// Reseller switches to User silently; "abc" at User changes nothing but reports the error
        /// three ways.
        /// </summary>
        public void SetAdmin(string password)
        {

            if (password.ToLower() == GloableConfigManager.Instance.ManagerPassword)
            {

                if (GloableConfigManager.Instance.operationLevel != OperationLevel.Manager)
                {
                    GloableConfigManager.Instance.operationLevel = OperationLevel.Manager;
                    // UpdateFileObjectClass runs before the broadcast, so IsAdmin still holds the
                    // previous level's value when that method reads it.
                    UpdateFileObjectClass(OperationLevel.Manager);
                    Messenger.Default.Send<OperationLevel>(GloableConfigManager.Instance.operationLevel, "ChangOperationLevel");
                }
            }
            else if(password.ToLower() == GloableConfigManager.Instance.ResellerPassword) 
            {

                if (GloableConfigManager.Instance.operationLevel != OperationLevel.Reseller)
                {
                    GloableConfigManager.Instance.operationLevel = OperationLevel.Reseller;
                    UpdateFileObjectClass(OperationLevel.Reseller);
                    Messenger.Default.Send<OperationLevel>(GloableConfigManager.Instance.operationLevel, "ChangOperationLevel");
                }
            }
            else
            {
                if (GloableConfigManager.Instance.operationLevel != OperationLevel.User)
                {
                    GloableConfigManager.Instance.operationLevel = OperationLevel.User;
                    UpdateFileObjectClass(OperationLevel.User);
                    Messenger.Default.Send<OperationLevel>(GloableConfigManager.Instance.operationLevel, "ChangOperationLevel");
                }
                if (password.ToLower() != "")
                {
                    StatuMessage = AIOStringInfo.PasswordError;
                    AddLog(AIOStringInfo.PasswordError, LogType.Error);
                    MessageBox.Show(AIOStringInfo.PasswordError);
                }
            }
        }
        /// <summary>
        /// Sets visibility by property name on UpdateFileObjectTemp, not on the loaded
        /// UpdateFileObject. Manager shows ChangeMAC, MACAutoAdd, AddConut and SetupCardCount.
        /// Reseller shows ChangeMAC and AddConut and hides the other two. User hides all four, but
        /// only when IsAdmin is still true, that is, when coming from an admin level; otherwise
        /// nothing is changed.
        /// </summary>
        private void UpdateFileObjectClass(OperationLevel Level)
        {
            if (Level == OperationLevel.Manager)
            {
                ObjectProperty.MysetPropertyVisibility(UpdateFileObjectTemp, "ChangeMAC", true);

                ObjectProperty.MysetPropertyVisibility(UpdateFileObjectTemp, "MACAutoAdd", true);
                ObjectProperty.MysetPropertyVisibility(UpdateFileObjectTemp, "AddConut", true);
                ObjectProperty.MysetPropertyVisibility(UpdateFileObjectTemp, "SetupCardCount", true);
                
                
            }
            else if (Level == OperationLevel.Reseller)
            {
                ObjectProperty.MysetPropertyVisibility(UpdateFileObjectTemp, "ChangeMAC", true);
               
                ObjectProperty.MysetPropertyVisibility(UpdateFileObjectTemp, "MACAutoAdd", false);
                ObjectProperty.MysetPropertyVisibility(UpdateFileObjectTemp, "AddConut", true);
                ObjectProperty.MysetPropertyVisibility(UpdateFileObjectTemp, "SetupCardCount", false);
            }
            else
            {
                if(IsAdmin == true)
                {
                    ObjectProperty.MysetPropertyVisibility(UpdateFileObjectTemp, "ChangeMAC", false);
                    ObjectProperty.MysetPropertyVisibility(UpdateFileObjectTemp, "MACAutoAdd", false);
                    ObjectProperty.MysetPropertyVisibility(UpdateFileObjectTemp, "AddConut", false);
                    ObjectProperty.MysetPropertyVisibility(UpdateFileObjectTemp, "SetupCardCount", false);
                }
            }
        }

        /// <summary>
        /// Applies a broadcast level. Setting UpdateFileObject to null and then back to the same
        /// object raises two change notifications, so bindings re-read it after its fields or their
        /// visibility changed. Reseller clears MACAutoAdd and AddConut, and User also clears
        /// ChangeMAC. Both admin levels select the Direct operation.
        /// </summary>
        private void UpdateRoles(OperationLevel Level)
        {
            if (Level == OperationLevel.Manager)
            {
                IUpdateLib.FieldModuleInformation a = UpdateFileObject;
                UpdateFileObject = null;
                UpdateFileObject = a;
                IsAdmin = true;
                IsNorverioAdmin = true;
                // The OperationType setter rejects values while IsAdmin is false. IsAdmin is set
                // just above, so Direct is accepted even when coming from User.
                OperationType = OperationType.Direct;
            }
            else if (Level == OperationLevel.Reseller)
            {
                if (UpdateFileObject != null)
                {
                  
                    UpdateFileObject.MACAutoAdd = false;
                    UpdateFileObject.AddConut = 0;
                }
                IUpdateLib.FieldModuleInformation temp2;
                temp2 = UpdateFileObject;
                UpdateFileObject = null;
                UpdateFileObject = temp2;

                IsAdmin = true;
                IsNorverioAdmin = false;
                OperationType = OperationType.Direct;
                
            }
            else
            {
                // A non-admin that receives a User broadcast has nothing to undo, so no logout
                // message is written.
                if (IsAdmin)
                {
                    IUpdateLib.FieldModuleInformation temp;
                    if (UpdateFileObject != null)
                    {
                        UpdateFileObject.ChangeMAC = false;
                        UpdateFileObject.MACAutoAdd = false;
                        UpdateFileObject.AddConut = 0;
                    }
                    temp = UpdateFileObject;
                    UpdateFileObject = null;
                    UpdateFileObject = temp;
                    // Must come before IsAdmin = false. Once admin is cleared, the setter rejects
                    // changes, and the reset to Normal would be lost.
                    OperationType = OperationType.Normal;

                    IsAdmin = false;
                    IsNorverioAdmin = false;
                    AddLog(AIOStringInfo.Logout, LogType.Normal);
                    StatuMessage = AIOStringInfo.Logout;
                }
            }
        }

        /// <summary>
        /// 加载apFile文件
        /// </summary>
        /// <param name="filepath"></param>
        private async void LoadFile(string filepath)
        {
            // Runs from the Filepath setter as async void, so all errors are caught here. The
            // clear-history entry does not load a file: it wipes the history and saves the empty
            // list. For a missing file, the backing field is cleared directly to skip the setter's
            // reload, the path leaves the history, and an empty FieldModuleInformation replaces
            // the old object so no stale data stays bound.
            try
            {
                if (filepath != "点击此处清除路径历史")
                {
                    if (!File.Exists(filepath))
                    {
                        this._filepath = null;
                        RemovePath(filepath);
                        RaisePropertyChanged(() => Filepath);
                        StatuMessage = AIOStringInfo.NoFile + filepath;
                        AddLog(AIOStringInfo.NoFile + filepath, LogType.Normal);
                        UpdateFileObject = new FieldModuleInformation();
                        return;
                    }
                    // Progress<T> posts to the context captured when it was built, so this handler
                    // updates status and log on the UI thread. Empty messages update the status
                    // text only.
                    var tmp = new Progress<LogDataItem>();
                    tmp.ProgressChanged += (s, statuMessage) =>
                    {
                        StatuMessage = statuMessage.Message;
                        if (statuMessage.Message != "") { AddLog(statuMessage.Message, statuMessage.Logtype); }
                    };
                    try
                    {
                        // A blank object is bound while the load runs, and it stays blank if the
                        // load throws.
                        UpdateFileObject = new IUpdateLib.FieldModuleInformation();
                        var newFieldModule = await _update.LoadFile(tmp, Filepath);

                        UpdateFileObject = newFieldModule;
                        // If the device module list was read before the file was loaded, the
                        // device's WhileDown marks are copied into the file's UpgradeMarks by
                        // slot, and "WhileDown<slot>" is raised for the binding. Example: a
                        // checked slot 3 sets UpgradeMarks[3] and raises "WhileDown3". Slots
                        // outside 0–64 are skipped.
                        if (UpLoadModuleInfos != null)
                        {
                            foreach (var item in UpLoadModuleInfos)
                            {
                                //插槽编号范围0-64
                                if (item.SlotNumber >= 0 && item.SlotNumber <= 64)
                                {
                                    UpdateFileObject.UpgradeMarks[(int)item.SlotNumber] = item.WhileDown;
                                    UpdateFileObject.DoPropertyChanged("WhileDown" + item.SlotNumber);
                                }
                            }

                        }
                        // Subscribed only after the copy, so the copied marks are not pushed back
                        // into the device items through the shared handler.
                        UpdateFileObject.PropertyChanged += ModuleInfo_PropertyChanged;
                        StatuMessage = AIOStringInfo.LoadAPFileSuccess + FileName;
                        AddLog(StatuMessage, LogType.Success);
                    }
                    catch (Exception ex)
                    {
                        StatuMessage = ex.Message;
                        AddLog(StatuMessage, LogType.Error);
                    }
                }
                else
                {
                    ListPaths.Clear();
                    File.WriteAllText(AppDomain.CurrentDomain.BaseDirectory + "\\Config\\PathsConfig.json", JsonConvert.SerializeObject(ListPaths));
                }

            }
            catch (Exception ex)
            {
                StatuMessage = ex.Message;
                AddLog(StatuMessage, LogType.Error);
            }
        }

        /// <summary>
        /// drop事件
        /// </summary>
        /// <param name="e"></param>
        private void OnDrop(DragEventArgs e)
        {
            // Only a single dropped file is accepted; none or several are ignored without a
            // message. The extension is lowercased, so ".AP" passes; any other type is logged as
            // an error naming the expected extension.
            if (!e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                return;
            }

            var files = (string[])e.Data.GetData(DataFormats.FileDrop);
            if (files == null || files.Length != 1)
            {
                return;
            }

            var filepath = files[0];

            var ext = Path.GetExtension(filepath)?.ToLower();
            if (ext != ".ap")
            {
                StatuMessage = string.Format(AIOStringInfo.ErrUpdateFile, filepath, ".ap");
                AddLog(StatuMessage, LogType.Error);
                return;
            }
            // Setting Filepath starts the load. AddPath then finds an equal path and only records
            // it in the history, so the file is loaded once.
            Filepath = filepath;
            AddPath(filepath);
        }
        /// <summary>
        /// Reads the module list from the device, showing progress as 0 of 1 and moving it to 1
        /// after a non-empty result. An empty PortName stops with a message before any device call,
        /// and the finally block still clears IsBusy and hides progress. The serial interface is
        /// used when PortType equals the SerialPort label; otherwise the network address in
        /// DeviceIP is used.
        /// </summary>
        private async void OnReadBoxIoClick()
        {
            try
            {
                IsBusy = true;
                var tmp = new Progress<LogDataItem>();
                _cts = new CancellationTokenSource();
                var token = _cts.Token;
                UpLoadModuleInfos = new ObservableCollection<AioModuleInfo>();

                Progress.ProcessVisiable = true;
                Progress.Current = 0;
                Progress.MaxValue = 1;
                tmp.ProgressChanged += (s, statuMessage) =>
                {
                    StatuMessage = statuMessage.Message;
                    if (statuMessage.Message != "") { AddLog(statuMessage.Message, statuMessage.Logtype); }
                };
                if (string.IsNullOrEmpty(PortName))
                {
                    MessageBox.Show(AIOStringInfo.ErrSelectCom);
                    return;
                }
                this.TreeNodes.Clear();

                UpLoadModuleInfos = new ObservableCollection<AioModuleInfo>();
                _update.SetInterface(PortName, BaudRateValue, DeviceIP, PortType == AIOStringInfo.SerialPort);

                

                var n = await _update.GetDeviceParam(tmp, token);
                var result = n;

                if (result.Count > 0)
                {
                    // Each item is subscribed so that edits to its WhileDown mark reach the file
                    // object through ModuleInfo_PropertyChanged.
                    foreach (var item in result)
                    {
                        item.PropertyChanged += ModuleInfo_PropertyChanged;
                        UpLoadModuleInfos.Add(item);
                    }
                    // When a file is loaded, its marks override the device's. The handler is
                    // detached around each write so the write is not echoed back into the file.
                    if (UpdateFileObject != null)
                    {
                        foreach (var item in UpLoadModuleInfos)
                        {
                            //插槽编号范围0-64
                            if (item.SlotNumber >= 0 && item.SlotNumber <= 64)
                            {
                                item.PropertyChanged -= ModuleInfo_PropertyChanged;
                                item.WhileDown = UpdateFileObject.UpgradeMarks[(int)item.SlotNumber];
                                item.PropertyChanged += ModuleInfo_PropertyChanged;
                            }

                        }
                    }

                    Progress.Current = 1;
                    // The first slot 0 module becomes the root, and every module with a non-zero
                    // slot becomes a child. Example: slots 0, 2 and 5 give one root with children
                    // 2 and 5. Any further slot 0 modules are left out of the tree. With no slot 0
                    // module the tree stays empty, although the module list is filled.
                    var buffers = result.Where(m => m.SlotNumber == 0).Select(m => m);
                    if (buffers.Any())
                    {
                        var frameRoot = new UpdateTreeNode(buffers.FirstOrDefault()) { IsExpanded = true };
                        var children = result.Where(m => m.SlotNumber != 0).Select(m => m);
                        foreach (var item in children)
                        {
                            frameRoot.Children.Add(new UpdateTreeNode(item));
                        }
                        TreeNodes.Add(frameRoot);
                    }
                }
            }
            catch (Exception ex)
            {
                StatuMessage = ex.Message;
                AddLog(StatuMessage, LogType.Error);
                Progress.ProcessVisiable = false;
            }
            finally
            {
                IsBusy = false;
                Progress.ProcessVisiable = false;
            }
        }

        /// <summary>
        /// treenodes
        /// </summary>
        public ObservableCollection<UpdateTreeNode> TreeNodes
        {
            get { return treeNodes; }
        }
        private ObservableCollection<AioModuleInfo> upLoadModuleInfos { get; set; }

        /// <summary>
        /// Read and update replace the whole collection rather than clearing it. Each replacement
        /// raises a notification, so the view switches to the new collection.
        /// </summary>
        public ObservableCollection<AioModuleInfo> UpLoadModuleInfos
        {
            get { return upLoadModuleInfos; }
            set { upLoadModuleInfos = value; RaisePropertyChanged(() => UpLoadModuleInfos); }
        }
        /// <summary>
        /// Shared by the file object and every device item, and dispatched by property name.
        /// "SetupCardCount" pushes the device marks into the file. Any name containing "WhileDown",
        /// such as "WhileDown3", pulls the file marks into the items. All other names are ignored.
        /// </summary>
        private void ModuleInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            if (e.PropertyName == "SetupCardCount")
            {
                ReflishWhileDown();
            }
            else if (e.PropertyName.Contains("WhileDown"))
            {
                ReflishWhileDown1();
            }
        }

        /// <summary>
        /// Copies each device item's WhileDown into UpgradeMarks by slot. The handler is detached
        /// from the file object during the copy, because each raised "WhileDown&lt;slot&gt;" would
        /// otherwise start ReflishWhileDown1 in the middle of the loop. Nothing happens until both
        /// a file and a module list exist.
        /// </summary>
        private void ReflishWhileDown()
        {
            if (UpdateFileObject != null && UpLoadModuleInfos != null)
            {
                UpdateFileObject.PropertyChanged -= ModuleInfo_PropertyChanged;
                foreach (var item in UpLoadModuleInfos)
                {
                    //插槽编号范围0-64
                    if (item.SlotNumber >= 0 && item.SlotNumber <= 64)
                    {
                        UpdateFileObject.UpgradeMarks[(int)item.SlotNumber] = item.WhileDown;
                        UpdateFileObject.DoPropertyChanged("WhileDown" + item.SlotNumber);
                    }

                }
                UpdateFileObject.PropertyChanged += ModuleInfo_PropertyChanged;
                RaisePropertyChanged(() => UpdateFileObject);
            }
        }
        //在删除调整隐藏勾选时候的根据FiledmoduleInformation生成一个勾选UpLoadModuleInfos
        private void ReflishWhileDown1()
        {
            // The opposite direction: the file's marks are copied into the device items by slot.
            // Each item is detached while it is written, so its own change notification does not
            // re-enter the handler. The list notification is raised afterwards so the view
            // refreshes.
            if (UpLoadModuleInfos != null && UpdateFileObject != null)
            {
                foreach (var item in UpLoadModuleInfos)
                {
                    //插槽编号范围0-64
                    if (item.SlotNumber >= 0 && item.SlotNumber <= 64)
                    {
                        item.PropertyChanged -= ModuleInfo_PropertyChanged;
     
                        item.WhileDown = UpdateFileObject.UpgradeMarks[(int)item.SlotNumber];

                        item.PropertyChanged += ModuleInfo_PropertyChanged;
                    }
                }
                RaisePropertyChanged(() => UpLoadModuleInfos);
            }
        }
        /// <summary>
        /// Clears the module list, then runs the update with three reporters: module lists,
        /// progress counts and status messages. Without a loaded file it shows a message and stops,
        /// and the finally block hides progress. The inner catch logs failures from the update
        /// itself. The outer catch shows the full exception text for anything else and resets
        /// progress to zero.
        /// </summary>
        private async void OnUpdateClick()
        {
            UpLoadModuleInfos = new ObservableCollection<AioModuleInfo>();

            var tmp1 = new Progress<List<AioModuleInfo>>();
            var tmp2 = new Progress<ProgressState>();
            var tmp3 = new Progress<LogDataItem>();
            _cts = new CancellationTokenSource();
            var token = _cts.Token;

            try
            {
                Progress.ProcessVisiable = true;
                Progress.Current = 0;
                // Each module report replaces the whole list, subscribes the new items and
                // reapplies the file's marks by slot, in the same way as the device read.
                tmp1.ProgressChanged += (s, n) =>
                {
                    UpLoadModuleInfos = new ObservableCollection<AioModuleInfo>();
                    if (n != null)
                    {
                        foreach (var item in n)
                        {
                            item.PropertyChanged += ModuleInfo_PropertyChanged;
                            UpLoadModuleInfos.Add(item);
                        }
                        if (UpdateFileObject != null)
                        {
                            foreach (var item in UpLoadModuleInfos)
                            {
                                //插槽编号范围0-64
                                if (item.SlotNumber >= 0 && item.SlotNumber <= 64)
                                {
                                    item.PropertyChanged -= ModuleInfo_PropertyChanged;
                                    item.WhileDown = UpdateFileObject.UpgradeMarks[(int)item.SlotNumber];
                                    item.PropertyChanged += ModuleInfo_PropertyChanged;
                                }
                            }
                        }
                    }
                };

                // Example: a report with Total 10 and Current 4 shows the bar at 4 of 10.
                tmp2.ProgressChanged += (s, n) =>
                {
                    Progress.MaxValue = n.Total;
                    Progress.Current = n.Current;

                };
                tmp3.ProgressChanged += (s, statuMessage) =>
                {
                    StatuMessage = statuMessage.Message;
                    if (statuMessage.Message != "") { AddLog(statuMessage.Message, statuMessage.Logtype); }
                };
                try
                {
                    if (UpdateFileObject == null)
                    {
                        MessageBox.Show(AIOStringInfo.MsgSelectUpdateFile);
                        return;
                    }
                    // Connection settings are applied just before the call, so edits made since
                    // the last operation take effect. The selected OperationType and AutoInAPP are
                    // passed through unchanged.
                    _update.SetInterface(PortName, BaudRateValue, DeviceIP, PortType == AIOStringInfo.SerialPort);
                    await _update.Update(tmp1, tmp2, tmp3, OperationType, _cts.Token, AutoInAPP);
                }
                catch (Exception ex)
                {
                    StatuMessage = ex.Message;
                    AddLog(StatuMessage, LogType.Error);
                }
                finally
                {
                    Progress.ProcessVisiable = false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                Progress.Current = 0;
                Progress.ProcessVisiable = false;
            }
        }
        /// <summary>
        /// Same pattern as the update, with one status reporter. Progress is made visible but never
        /// advanced.
        /// </summary>
        private async void OnToAPPClick()
        {
            var tmp2 = new Progress<LogDataItem>();
            _cts = new CancellationTokenSource();

            try
            {
                Progress.ProcessVisiable = true;

                tmp2.ProgressChanged += (s, statuMessage) =>
                {
                    StatuMessage = statuMessage.Message;
                    if (statuMessage.Message != "") { AddLog(statuMessage.Message, statuMessage.Logtype); }
                };

                try
                {
                    _update.SetInterface(PortName, BaudRateValue, DeviceIP, PortType == AIOStringInfo.SerialPort);
                    await _update.ToAPP(tmp2, _cts.Token);
                }
                catch (Exception ex)
                {
                    StatuMessage = ex.Message;
                    AddLog(StatuMessage, LogType.Error);
                }
                finally
                {
                    Progress.ProcessVisiable = false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                Progress.Current = 0;
                Progress.ProcessVisiable = false;
            }
        }
        /// <summary>
        /// Same pattern, calling StarTest with a fresh cancellation source.
        /// </summary>
        private async void OnStarTestClick()
        {
            var tmp2 = new Progress<LogDataItem>();
            _cts = new CancellationTokenSource();

            try
            {
                Progress.ProcessVisiable = true;

                tmp2.ProgressChanged += (s, statuMessage) =>
                {
                    StatuMessage = statuMessage.Message;
                    if (statuMessage.Message != "") { AddLog(statuMessage.Message, statuMessage.Logtype); }
                };

                try
                {
                    _update.SetInterface(PortName, BaudRateValue, DeviceIP, PortType == AIOStringInfo.SerialPort);
                    await _update.StarTest(tmp2, _cts.Token);
                }
                catch (Exception ex)
                {
                    StatuMessage = ex.Message;
                    AddLog(StatuMessage, LogType.Error);
                }
                finally
                {
                    Progress.ProcessVisiable = false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                Progress.Current = 0;
                Progress.ProcessVisiable = false;
            }
        }
        /// <summary>
        /// Also creates a fresh cancellation source, so StopCommand afterwards cancels this request
        /// rather than a running test.
        /// </summary>
        private async void OnStopTestClick()
        {
            var tmp2 = new Progress<LogDataItem>();
            _cts = new CancellationTokenSource();

            try
            {
                Progress.ProcessVisiable = true;

                tmp2.ProgressChanged += (s, statuMessage) =>
                {
                    StatuMessage = statuMessage.Message;
                    if (statuMessage.Message != "") { AddLog(statuMessage.Message, statuMessage.Logtype); }
                };

                try
                {
                    _update.SetInterface(PortName, BaudRateValue, DeviceIP, PortType == AIOStringInfo.SerialPort);
                    await _update.StopTest(tmp2, _cts.Token);
                }
                catch (Exception ex)
                {
                    StatuMessage = ex.Message;
                    AddLog(StatuMessage, LogType.Error);
                }
                finally
                {
                    Progress.ProcessVisiable = false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                Progress.Current = 0;
                Progress.ProcessVisiable = false;
            }
        }

        /// <summary>
        /// The setter only takes effect while IsAdmin is true. Otherwise the admin-needed message
        /// goes to status and log, the value stays and no notification is raised. An accepted value
        /// is logged with its display text; for example, Hardware puts
        /// ModuleUpdateOperationHardware into the OperationChangeTo format.
        /// </summary>
        public OperationType OperationType
        {
            get => _operationType;
            set
            {
                if (!IsAdmin)
                {
                    StatuMessage = AIOStringInfo.AdminNeed;
                    AddLog(StatuMessage, LogType.Normal);
                    return;
                }

                _operationType = value;

                var t = "";
                switch (_operationType)
                {
                    case OperationType.Normal:
                        t = AIOStringInfo.ModuleUpdateOperationNormal;
                        break;
                    case OperationType.Hardware:
                        t = AIOStringInfo.ModuleUpdateOperationHardware;
                        break;
                    case OperationType.Direct:
                        t = AIOStringInfo.ModuleUpdateOperationDirect;
                        break;
                }

                StatuMessage = string.Format(AIOStringInfo.OperationChangeTo, t);
                AddLog(StatuMessage, LogType.Normal);
                RaisePropertyChanged(() => OperationType);
            }
        }
        /// <summary>
        /// Three fixed display-text and enum pairs built in the constructor, used as the operation
        /// choices.
        /// </summary>
        public List<OperationT> ListOperation
        {
            get
            {
                return this.listOperation;
            }
        }
        public ObservableCollection<string> ListPaths
        {
            get => listPaths;
            set => listPaths = value;
        }

        public RelayCommand UpdateCommand { get; set; }
        public RelayCommand ToAPPCommand { get; set; }
        public RelayCommand StarTest { get; set; }
        public RelayCommand StopTest { get; set; }
        public RelayCommand ReadBoxIoCommand { get; set; }
        public RelayCommand SelectFileCommand { get; set; }
        /// <summary>
        /// Cancels the current source unless it is already cancelled, and does nothing before any
        /// operation has started. The getter builds a new RelayCommand on each read.
        /// </summary>
        public RelayCommand StopCommand => new RelayCommand(() =>
        {
            if (_cts != null)
            {
                if (!_cts.Token.IsCancellationRequested)
                {
                    _cts.Cancel();
                }
            }
        });
        public RelayCommand<DragEventArgs> DropCommand { get; set; }
        /// <summary>
        /// Compared with AIOStringInfo.SerialPort to choose between the serial and the network
        /// interface.
        /// </summary>
        public string PortType
        {
            get => portType;
            set => portType = value;
        }
        public string PortName
        {
            get => portName;
            set => portName = value;
        }
        public int BaudRateValue
        {
            get => baudRateValue;
            set => baudRateValue = value;
        }
        public string DeviceIP
        {
            get => deviceIP;
            set => deviceIP = value;
        }
        /// <summary>
        /// Text form of BaudRateValue; for example, "115200" becomes 115200. Non-numeric or
        /// out-of-range text such as "abc" or "99999999999" is rethrown as an Exception carrying
        /// the TheDataFormatShouldBe message. Null converts to 0.
        /// </summary>
        public string Baudrate
        {
            get => BaudRateValue.ToString();
            set
            {
                try
                {
                    BaudRateValue = Convert.ToInt32(value);
                }
                catch
                {
                    throw new Exception(string.Format(AIOStringInfo.TheDataFormatShouldBe, "整数"));
                }
            }
        }

        /// <summary>
        /// Handlers change visibility, Current and MaxValue on this one shared object rather than
        /// replacing it.
        /// </summary>
        public ProgressObject Progress
        {
            get => _progress;
            set
            {
                _progress = value;
                RaisePropertyChanged(() => Progress);
            }
        }
        /// <summary>
        /// 程序文件路径
        /// </summary>
        public string Filepath
        {
            get => _filepath;
            // Every non-empty assignment raises Filepath and FileName and starts LoadFile, even
            // for the same path. Null or empty values are stored without notification or loading.
            set
            {
                _filepath = value;
                if (!string.IsNullOrEmpty(value))
                {
                    RaisePropertyChanged(() => Filepath);
                    RaisePropertyChanged(() => FileName);
                    LoadFile(Filepath);
                }
            }
        }

        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName
        {
            // Has no setter and is refreshed by the notification from the Filepath setter.
            // Example: "D:\fw\board.ap" gives "board.ap"; with no path it gives an empty string.
            get
            {
                if (string.IsNullOrEmpty(Filepath))
                {
                    return "";
                }
                return Path.GetFileName(Filepath);
            }
        }

        /// <summary>
        /// apfile文件类型
        /// </summary>
        public FieldModuleInformation UpdateFileObject
        {
            // Null until the first load starts; OnUpdateClick refuses to run while it is null.
            get => _updateFileObject;
            set
            {
                _updateFileObject = value;
                RaisePropertyChanged(() => UpdateFileObject);
            }
        }
        /// <summary>
        /// 升级状态
        /// </summary>
        public string StatuMessage
        {
            get => _statuMessage;
            set
            {
                _statuMessage = value;
                RaisePropertyChanged(() => StatuMessage);
            }
        }
        /// <summary>
        /// A plain field, so it raises no change notification. UpdateFileObjectClass toggles field
        /// visibility on it.
        /// </summary>
        public FieldModuleInformation UpdateFileObjectTemp;

        public object UpdateDeviceObject
        {
            get => _updateDeviceObject;
            set
            {
                _updateDeviceObject = value;
                RaisePropertyChanged(() => UpdateDeviceObject);
            }
        }
        /// <summary>
        /// Set only by OnReadBoxIoClick, for the duration of the device read.
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            set { _isBusy = value; RaisePropertyChanged(() => IsBusy); }
        }

        /// <summary>
        /// Disposes the update back end, then runs the base cleanup.
        /// </summary>
        public override void Cleanup()
        {
            _update?.Dispose();
            base.Cleanup();
        }
        #endregion

        #region Log
        private OperationType _operationType;
        private readonly List<OperationT> listOperation;

        private ObservableCollection<string> listPaths;
        private string portType;
        private string portName;
        private int baudRateValue;
        private string deviceIP;
        private ProgressObject _progress;
        private string _filepath;
        /// <summary>
        /// The same collection that AddLog appends to.
        /// </summary>
        public ObservableCollection<LogDataItem> Logs => logs;

        /// <summary>
        ///     添加日志
        /// </summary>
        /// <param name="message"></param>
        public void AddLog(string message, LogType type)
        {
            // When the count exceeds 500, the oldest entry is dropped before appending, so the
            // list peaks at 501 entries. Each message is prefixed with the local time in
            // "yyyy-MM-dd HH:mm:ss " form, including the trailing space.
            if (logs.Count > 500) logs.RemoveAt(0);
            logs.Add(new LogDataItem() { Message = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + message, Logtype = type });
        }
        #endregion
        private FieldModuleInformation _updateFileObject;
        private string _statuMessage;
        private object _updateDeviceObject;
        private bool _isBusy;
    }
    /// <summary>
    /// Pairs display text with an OperationType value for the operation selector list.
    /// </summary>
    public class OperationT
    {
        public string EnumValueName { get; set; }
        public OperationType OperationType { get; set; }

        public OperationT(string EnumValueName, OperationType OperationType)
        {
            this.EnumValueName = EnumValueName;
            this.OperationType = OperationType;

        }
        public OperationT()
        { }
        /// <summary>
        /// Returns the same value as the OperationType property.
        /// </summary>
        public OperationType GetOperationType()
        {
            return this.OperationType;
        }
    }
}
