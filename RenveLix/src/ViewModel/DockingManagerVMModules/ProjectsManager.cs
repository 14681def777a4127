/*
 * A view model for one project node in a tree of projects. It holds communication-board view
 * models as children and builds both a context menu and a tool-menu button bar whose handlers call
 * back into its own methods. Boards are added in three ways: through CreateModule (from stored
 * values or a messenger broadcast), by pasting the main view model's copied board, or by
 * UpLoadAsync. UpLoadAsync reads function data through projectsManagerModule, checks it against
 * the loaded profile in CreatCommBoardModel and builds a board from it. Menu enable states depend
 * on online children, Main.CopyNode and this project's index in Main.ProjectList. DoSave writes
 * the children to a compressed .box file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using BoxPconn.Model;
using CnifLibX.Tools;
using BoxPconn.Tools;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GSDPro;
using LanguageSetting;
using Microsoft.Win32;
using System.ComponentModel;

using RenveLix.Model;
using RenveLix.Messages;
using RenveLix.Tools;
using RenveLix.TextInfoResource;
using RenveLix.View;

namespace RenveLix.ViewModel.DockingManagerVMModules
{
	// 专案；
	public class ProjectsManager : AioNodeViewModel, IRenameable
	{
		#region 混合使用变量声明
		/// <summary>
		/// Owner view model; supplies ProjectList, CopyNode and the busy flags that IsBusy and
		/// IsBusyTips forward to.
		/// </summary>
		private readonly MainViewModel _mainViewModel;
		/// <summary>
		/// Shared project settings; its interface, port and IP are copied onto each uploaded board,
		/// and it is also the object shown in the property grid.
		/// </summary>
		private ProjectsManagerModule projectsManagerModule = new ProjectsManagerModule();
		private string _projectName;
		/// <summary>
		/// Public because the nested Copy button logs through it.
		/// </summary>
		public ILog Logger;
		#endregion
		#region WPF变量声明
		/// <summary>
		/// Kept so UpdataMenuItems can toggle Enable after InitMenu has created them; only delete,
		/// paste, up and down are ever toggled.
		/// </summary>
		private MenuItemBase _addmoduleMenu;
		private MenuItemBase _upLoadParamMenu;
		private MenuItemBase _deleteMenu;
		private MenuItemBase _renameMenu;
		private MenuItemBase _save;
		private MenuItemBase _copy;
		private MenuItemBase _paste;
		private MenuItemBase _up;
		private MenuItemBase _down;
		private MenuItemBase _exportDocument;
		#endregion
		#region WPF属性声明
		public MainViewModel Main
		{
			get { return _mainViewModel; }
		}
		public ProjectsManagerModule Project
		{
			get { return projectsManagerModule; }
		}
		#endregion
		#region ToolMenu Model
		/// <summary>
		/// Rebuilt from scratch on every UpdataToolMenu call, so these are replaced rather than
		/// updated.
		/// </summary>
		protected NewModule newModule;
		protected DeleteProject deleteProject;
		protected Upload upload;
		protected Rename rename;
		protected Save save;
		protected Copy copy;
		protected Paste paste;
		protected Up up;
		protected Down down;
		protected ExportDocument exportDocument;
		#endregion
		#region ToolMenuButton Model
		/// <summary>
		/// Each nested button class keeps a reference to its project and forwards the mouse-up
		/// event to one project method, so the tool bar and the context menu share the same
		/// actions.
		/// </summary>
		public class NewModule : ToolMenuButtonModel
		{
			private ProjectsManager _projectsManager;

			public NewModule(ProjectsManager projectsManager, bool enable) : base("NewModule", AIOStringInfo.NewBoxIo, enable)
			{
				_projectsManager = projectsManager;
			}
			public override void MenuButtonUp_Do(object sender, System.Windows.Input.MouseEventArgs e)
			{
				_projectsManager.newBox();
			}
		}
		public class DeleteProject : ToolMenuButtonModel
		{
			private ProjectsManager _projectsManager;

			public DeleteProject(ProjectsManager projectsManager, bool enable) : base("CloseProject", MainText.MainMenu_CloseProject, enable)
			{
				_projectsManager = projectsManager;
			}
			public override void MenuButtonUp_Do(object sender, System.Windows.Input.MouseEventArgs e)
			{
				// UpdataChildMenu on Main runs even if the user cancels the confirmation,
				// refreshing menus whose Up/Down state depends on list positions.
				_projectsManager.CloseProject();
				_projectsManager.Main.UpdataChildMenu();
			}
		}
		public class Upload : ToolMenuButtonModel
		{
			private ProjectsManager _projectsManager;

			public Upload(ProjectsManager projectsManager, bool enable) : base("Upload", MainText.MainMenu_UploadInfo, enable)
			{
				_projectsManager = projectsManager;
			}
			public override void MenuButtonUp_Do(object sender, System.Windows.Input.MouseEventArgs e)
			{
				// UpLoadAsync is async void, so this handler returns before the upload finishes
				// and cannot observe its exceptions.
				_projectsManager.UpLoadAsync();
			}
		}
		public class Rename : ToolMenuButtonModel
		{
			private ProjectsManager _projectsManager;

			public Rename(ProjectsManager projectsManager, bool enable) : base("Rename", AIOStringInfo.Rename, enable)
			{
				_projectsManager = projectsManager;
			}
			public override void MenuButtonUp_Do(object sender, System.Windows.Input.MouseEventArgs e)
			{
				// The message is typed as IRenameable; this class serves that interface through
				// GetCurrentName, SetCurrentName and IsNameValid.
				AIOMessage.Send<IRenameable>(new RenameCommand(_projectsManager));
			}
		}
		public class Save : ToolMenuButtonModel
		{
			private ProjectsManager _projectsManager;

			public Save(ProjectsManager projectsManager, bool enable) : base("SaveProject", AIOStringInfo.SaveTheProject, enable)
			{
				_projectsManager = projectsManager;
			}
			public override void MenuButtonUp_Do(object sender, System.Windows.Input.MouseEventArgs e)
			{
				_projectsManager.DoSave();
			}
		}
		public class Copy : ToolMenuButtonModel
		{
			private ProjectsManager _projectsManager;

			public Copy(ProjectsManager projectsManager, bool enable) : base("Copy", AIOStringInfo.Copy, enable)
			{
				_projectsManager = projectsManager;
			}
			public override void MenuButtonUp_Do(object sender, System.Windows.Input.MouseEventArgs e)
			{
				// Sending on the "CopyNode" token triggers UpdataMenu in every registered project,
				// including this one. This handler does not itself set Main.CopyNode.
				Messenger.Default.Send<string>("", "CopyNode");
				_projectsManager.Logger.Info(_projectsManager.NodeName, AIOStringInfo.Copy);
			}
		}
		public class Paste : ToolMenuButtonModel
		{
			private ProjectsManager _projectsManager;

			public Paste(ProjectsManager projectsManager, bool enable) : base("Paste", AIOStringInfo.Paste, enable)
			{
				_projectsManager = projectsManager;
			}
			public override void MenuButtonUp_Do(object sender, System.Windows.Input.MouseEventArgs e)
			{
				_projectsManager.DoPaste();
			}
		}
		public class Up : ToolMenuButtonModel
		{
			private ProjectsManager _projectsManager;

			public Up(ProjectsManager projectsManager, bool enable) : base("Up", AIOStringInfo.Up, enable)
			{
				_projectsManager = projectsManager;
			}
			public override void MenuButtonUp_Do(object sender, System.Windows.Input.MouseEventArgs e)
			{
				_projectsManager.DoUp();
			}
		}
		public class Down : ToolMenuButtonModel
		{
			private ProjectsManager _projectsManager;

			public Down(ProjectsManager projectsManager, bool enable) : base("Down", AIOStringInfo.Down, enable)
			{
				_projectsManager = projectsManager;
			}
			public override void MenuButtonUp_Do(object sender, System.Windows.Input.MouseEventArgs e)
			{
				_projectsManager.DoDown();
			}
		}

		public class ExportDocument : ToolMenuButtonModel
		{
			private ProjectsManager _projectsManager;

			public ExportDocument(ProjectsManager projectsManager, bool enable) : base("ExportDocument", AIOStringInfo.ExportDocument, enable)
			{
				_projectsManager = projectsManager;
			}
			public override void MenuButtonUp_Do(object sender, System.Windows.Input.MouseEventArgs e)
			{
				_projectsManager.DoExportDocument();
			}
		}
		#endregion

		#region 构造函数，初始化内容

		/// <summary>
		/// The steps run in a set order. Logger must exist before any CreateModule call logs.
		/// InitMenu must run before UpdataMenuItems, which dereferences the menu fields it fills.
		/// </summary>
		public ProjectsManager(MainViewModel mainViewModel )
		{
            Logger = LoggerFactory.GetLogger();
            _mainViewModel = mainViewModel;
			// WPF pack URI for the node icon in the tree.
			Icon =	("/AIODisplayWin;component/Resources/project.png");

			//创建机架托管信息
			Messenger.Default.Register<CommBoardModel>(this, typeof(AddNewCommboard),
				(action) =>
				{
					// Boards broadcast with the typeof(AddNewCommboard) token are added here
					// through the async overload.
					this.CreateModule(action);
				});

			IsExpanded = true;
			InitMenu();
			UpdataMenuItems();
			// The property grid edits projectsManagerModule directly; the handler below keeps the
			// field pointed at whatever object the grid holds.
			ShowInPropertyGird = projectsManagerModule;
			ShowInPropertyGird.PropertyChanged += ShowInPropertyGird_PropertyChanged;
			RegMessages();
		}

		~ProjectsManager()
		{
			// Removes every messenger registration made with this instance as recipient.
			Messenger.Default.Unregister(this);
		}

		private void RegMessages()
            {
			// UpdataMenu matches the Action<string> signature the messenger needs; the payload is
			// ignored.
			Messenger.Default.Register<string>(this, "CopyNode", UpdataMenu);
        }

		/// <summary>
		/// Asks every board child to refresh its own menu; each child is cast with as, so only
		/// CommBoardViewModel children are expected.
		/// </summary>
		public void UpdataChildMenu()
        {
			foreach (var item in Children)
            {
				CommBoardViewModel aa = item as CommBoardViewModel;
				aa.UpdataMenu("");
			}
        }

		public void UpdataMenu(string a)
        {
			// Both menus are refreshed because they apply the same enable rules separately.
			UpdataToolMenu();
			UpdataMenuItems();
        }

		#endregion

		#region 绑定属性操作
		private void ShowInPropertyGird_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// The cast throws if the property-grid object is not a ProjectsManagerModule.
			projectsManagerModule = (ProjectsManagerModule)ShowInPropertyGird;
		}

		/// <summary>
		/// ProjectManager Moudle;
		/// </summary>
		public ProjectsManagerModule ManagerModule 
		{
			get
			{
				return projectsManagerModule;
			}
			set
			{
				projectsManagerModule = value;
			}
		}

		public bool IsBusy
		{
			get { return _mainViewModel.IsBusy; }
			set
			{
				_mainViewModel.IsBusy = value;
			}
		}

		public string IsBusyTips
		{
			get { return _mainViewModel.IsBusyTips; }
			set
			{
				_mainViewModel.IsBusyTips = value;
			}
		}
		#region IO操作
		public string ProjectName
		{
			get { return _projectName; }
			set
			{
				_projectName = value;
				// NodeName is an alias of ProjectName, so bindings on both are notified.
				RaisePropertyChanged(() => ProjectName);
				RaisePropertyChanged(() => NodeName);
			}
		}

		public override string NodeName
		{
			get { return ProjectName; }
			set { ProjectName = value; }
		}
		#endregion
		#endregion

		#region 菜单操作


		protected void newBox()
		{
			try
			{
				// The dialog view model is seeded with this project before the window is shown
				// through the ShowDialogWindowCommand message; any failure is only logged.
				CreateNewBoxIOWinVM createNewBoxIO = new CreateNewBoxIOWinVM();
				createNewBoxIO.InitDataItem(this);
				AIOMessage.Send(new ShowDialogWindowCommand(new CreateNewBoxIOWindow() { DataContext = createNewBoxIO }));
			}
			catch (Exception ee)
			{
				Logger.Error(ee.Message);
			}

		}

		private void InitMenu()
		{
			// Each lambda calls the same method as the matching tool-menu button.
			_addmoduleMenu = AddMenuItem(AIOStringInfo.NewBoxIo, "/AIODisplayWin;component/Resources/16x16_add.png", () => newBox());
			_deleteMenu = AddMenuItem(MainText.MainMenu_CloseProject, "/AIODisplayWin;component/Resources/16x16_delete.png", () => CloseProject());
			_upLoadParamMenu = AddMenuItem(MainText.MainMenu_UploadInfo, "/AIODisplayWin;component/Resources/Upload.png", () => UpLoadAsync());
			_renameMenu = AddMenuItem(AIOStringInfo.Rename, "/AIODisplayWin;component/Resources/rename.png", () => AIOMessage.Send(new RenameCommand(this)));
			_save = AddMenuItem(AIOStringInfo.SaveTheProject, "/AIODisplayWin;component/Resources/16x16_save.png", () => DoSave());
			_copy = AddMenuItem(AIOStringInfo.Copy, "/AIODisplayWin;component/Resources/Copy-16.ico", () =>
			{
				Messenger.Default.Send<string>("", "CopyNode");
				Logger.Info(NodeName, AIOStringInfo.Copy);
			});
			_paste = AddMenuItem(AIOStringInfo.Paste, "/AIODisplayWin;component/Resources/Paste-16.ico", () => DoPaste());
			_up = AddMenuItem(AIOStringInfo.Up, "/AIODisplayWin;component/Resources/Arrow-Up-16.ico", () => DoUp());
			_down = AddMenuItem(AIOStringInfo.Down, "/AIODisplayWin;component/Resources/Arrow-Down-16.ico", () => DoDown());
			_exportDocument = AddMenuItem(AIOStringInfo.ExportDocument, "/AIODisplayWin;component/Resources/ExportDocument.png", () => DoExportDocument());
		}

		/// <summary>
		/// Recreates all ten button models with current enable flags and refills the list in a
		/// fixed order. Close is disabled while any child board is online. Paste is enabled only
		/// when Main.CopyNode is a board. Up is disabled at index 0, and Down at the last index.
		/// With three projects and this one at index 2, Up is enabled and Down disabled (2 == 3 -
		/// 1). A single project disables both.
		/// </summary>
		public void UpdataToolMenu()
		{
			bool flag = false;
			if (Children.Count != 0)
			{
				IEnumerable<CommBoardViewModel> enumerable2 =
					from child in Children.Cast<CommBoardViewModel>()
					where child.IsOnline
					select child;

				if (enumerable2.Count() > 0)
				{
					flag = true;
				}
			}

			newModule = new NewModule(this, true);
			deleteProject = new DeleteProject(this, !flag);
			upload = new Upload(this, true);
			rename = new Rename(this, true);
			save = new Save(this, true);
			copy = new Copy(this, true);
			if (Main.CopyNode is CommBoardViewModel)
			{
				paste = new Paste(this, true);
			}
			else
			{
				paste = new Paste(this, false);
			}

			up = new Up(this, Main.ProjectList.IndexOf(this) != 0);
			down = new Down(this, !(Main.ProjectList.IndexOf(this) == Main.ProjectList.Count() - 1));

			exportDocument = new ExportDocument(this, true);

			// Clearing first keeps the bar at exactly ten buttons however often this runs.
			ToolMenu.toolMenuButtonModels.Clear();
			ToolMenu.toolMenuButtonModels.Add(newModule);
			ToolMenu.toolMenuButtonModels.Add(deleteProject);
			ToolMenu.toolMenuButtonModels.Add(upload);
			ToolMenu.toolMenuButtonModels.Add(rename);
			ToolMenu.toolMenuButtonModels.Add(save);
			ToolMenu.toolMenuButtonModels.Add(copy);
			ToolMenu.toolMenuButtonModels.Add(paste);
			ToolMenu.toolMenuButtonModels.Add(up);
			ToolMenu.toolMenuButtonModels.Add(down);
			ToolMenu.toolMenuButtonModels.Add(exportDocument);
			RaisePropertyChanged("ToolMenu");

			// Only the selected node pushes its tool menu, so refreshes of other projects leave
			// the visible bar alone.
			if (IsSelected)
			{
				Messenger.Default.Send<ToolMenuViewModel>(ToolMenu, "ToolMenuUpdate");
			}
		}

		/// <summary>
		/// Applies the same rules as UpdataToolMenu to the existing context-menu items instead of
		/// recreating them.
		/// </summary>
		public void UpdataMenuItems()
		{
			bool flag = false;
			if (Children.Count != 0)
			{
				IEnumerable<CommBoardViewModel> enumerable2 =
					from child in Children.Cast<CommBoardViewModel>()
					where child.IsOnline
					select child;

				if (enumerable2.Count() > 0)
				{
					flag = true;
				}
			}

			_deleteMenu.Enable = !flag;
			if (Main.CopyNode is CommBoardViewModel)
            {
				_paste.Enable = true;
			}
            else
            {
				_paste.Enable = false;
			}

			_up.Enable = Main.ProjectList.IndexOf(this) != 0;
			_down.Enable = !(Main.ProjectList.IndexOf(this) == Main.ProjectList.Count() - 1);
		}

		/// <summary>
		/// 读取配置CommboardModel
		/// </summary>
		public CommBoardModel CreateModule(string id, string InterfaceType, string com, string ip, string displayName)
		{
			string idstring = id;
			string COM = com;

		if (PubFile._iSo15745Profile != null)
		{
				DeviceAccessPointItem item = PubFile._iSo15745Profile.FindDeviceAccessPointItem(Convert.ToUInt32(idstring, 16));
				if (item != null)
				{
					CommBoardModel k1 = new CommBoardModel((DeviceAccessPointItem)item )
                    {
						SelectInterface = InterfaceType,
						PortName = COM,
						IPAddress = ip
					};
					CommBoardViewModel child = new CommBoardViewModel(this, k1);
					// Writes the backing field directly, after the view model has been built, so
					// any logic in the DisplayName setter is skipped.
					k1._displayName = displayName;

					Children.Add(child);
					Logger.Info(NodeName, string.Format(LanguageSetting.AIOStringInfo.MsgCreateModule, k1.DisplayName));

					return k1;
				}
				else
				{
					Logger.Error(NodeName, string.Format(LanguageSetting.AIOStringInfo.ErrModuleNotFound, idstring));
				}
			}

			return null;
		}

		/// <summary>
		/// 读取配置CommboardModel
		/// </summary>
		public async void CreateModule(CommBoardModel commBoard)
        {
            try
            {
				CommBoardViewModel child = new CommBoardViewModel(this, commBoard);

				try
				{
					await commBoard.UploadAllParamsAsync();
				}
				catch (Exception ee)
				{
					Logger.Error(ee.Message, ee);
				}

				Children.Add(child);
				Logger.Info(NodeName, string.Format(LanguageSetting.AIOStringInfo.MsgCreateModule, commBoard.DisplayName));
			}
			catch(Exception ee)
            {
				Logger.Warning(NodeName, ee.Message);
			}
		}

		/// <summary>
		/// Uploads one device using the interface settings currently in projectsManagerModule. It
		/// keeps the busy overlay on throughout and turns it off in finally, even on failure.
		/// </summary>
		public async void UpLoadAsync()
		{
			try
			{
				IsBusy = true;
				IsBusyTips = AIOStringInfo.StartUploading;
				// An empty result makes CreatCommBoardModel return null, so nothing is added.
				List<List<BladeIOFunctionDataStruct>> FunctionDatas = await projectsManagerModule.ReadAllFunctionDataAsync();
				CommBoardModel commBoard = await CreatCommBoardModel(FunctionDatas);
				if (commBoard != null)
				{
					int temp = commBoard.Modules.Count;
					// Finds the first module not allowed in its slot and removes it together with
					// every module after it. temp stays at the starting count, and the && skips
					// Modules[i] once flag is set, so shrinking the list never indexes past its
					// end. With five modules and index 2 rejected, iterations 2, 3 and 4 each
					// remove Modules[2], leaving two modules.
					int flag = -1;
					for (int i = 0; i < temp; i++)
					{
						if (flag == -1 && !commBoard.CheckAllowModuleInSlot((ushort)commBoard.Modules[i].SlotNum, commBoard.Modules[i], true))
						{
							flag = i;
						}
						if (flag != -1)
						{
							commBoard.Modules.Remove(commBoard.Modules[flag]);
						}
					}
					CommBoardViewModel child = new CommBoardViewModel(this, commBoard);

					try
					{
						// Parameter upload failure is logged but does not stop the board being
						// added.
						await commBoard.UploadAllParamsForProjectAsync();
					}
					catch (Exception ee)
					{
						Logger.Error(ee.Message, ee);
					}

					Children.Add(child);
					child.RefreshChild();
					Logger.Info(NodeName, string.Format(LanguageSetting.AIOStringInfo.MsgCreateModule, commBoard.DisplayName));

					child.UpdateInstallationInfo();

					// CheckPower returns a count; any positive value is shown to the user in a
					// message box.
					int ii = child.CommBoard.CheckPower();
					if (ii > 0)
					{
						MessageBox.Show(string.Format(AIOStringInfo.NeedPowerModule, ii.ToString()), AIOStringInfo.Tips);
					}
				}
			}
			catch (Exception e)
			{
				Logger.Warning(NodeName, e.Message);
			}
			finally
			{
				IsBusy = false;
				IsBusyTips = "";
			}
		}

		/// <summary>
		/// Uploads one device per address in turn, overwriting projectsManagerModule's interface
		/// with Ethernet and its IP with each address; the last address stays in the settings
		/// afterwards. A failing address is logged and the loop moves on. The busy overlay is
		/// cleared after each address and set again for the next. Unlike the single-device
		/// overload, it skips installation info and the power check.
		/// </summary>
		public async void UpLoadAsync(List<string> IPS)
		{
			foreach (var a in IPS)
			{
				try
				{
					projectsManagerModule.SelectInterface = AIOStringInfo.Ethernet;
					projectsManagerModule.IPAddress = a;
					IsBusy = true;
					IsBusyTips = AIOStringInfo.StartUploading;
					List<List<BladeIOFunctionDataStruct>> FunctionDatas = await projectsManagerModule.ReadAllFunctionDataAsync();
					CommBoardModel commBoard = await CreatCommBoardModel(FunctionDatas);
					if (commBoard != null)
					{
						int temp = commBoard.Modules.Count;
						int flag = -1;
						for (int i = 0; i < temp; i++)
						{
							if (flag == -1 && !commBoard.CheckAllowModuleInSlot((ushort)commBoard.Modules[i].SlotNum, commBoard.Modules[i], true))
							{
								flag = i;
							}
							if (flag != -1)
							{
								commBoard.Modules.Remove(commBoard.Modules[flag]);
							}
						}
						CommBoardViewModel child = new CommBoardViewModel(this, commBoard);

						try
						{
							await commBoard.UploadAllParamsForProjectAsync();
						}
						catch (Exception ee)
						{
							Logger.Error(ee.Message, ee);
						}

						Children.Add(child);
						child.RefreshChild();
						Logger.Info(NodeName, string.Format(LanguageSetting.AIOStringInfo.MsgCreateModule, commBoard.DisplayName));

					}
				}
				catch (Exception e)
				{
					Logger.Warning(NodeName, e.Message);
				}
				finally
				{
					IsBusy = false;
					IsBusyTips = "";
				}
			}
		}

		/// <summary>
		/// Runs on a task-pool thread. The first entry of the first list is the head: its ModuleID
		/// selects the device access point, and its DeviceName gives the board's display name. All
		/// entries are first checked against the profile, and any unknown module or submodule shows
		/// a message and yields null. Then modules are created from entries with a nonzero slot and
		/// subslot 0, and submodules from matching-slot entries with a nonzero subslot.
		/// </summary>
		public Task<CommBoardModel> CreatCommBoardModel(List<List<BladeIOFunctionDataStruct>> FunctionDatas)
		{
			return Task.Factory.StartNew(() =>
			{
				try
				{
					if (FunctionDatas.Count > 0)
					{
                        // An empty first list makes this indexer throw; the rethrow below faults
                        // the task, and UpLoadAsync logs it as a warning.
                        BladeIOFunctionDataStruct ff = FunctionDatas[0][0];
                        DeviceAccessPointItem deviceAccessPointItem = PubFile._iSo15745Profile.FindDeviceAccessPointItem(ff.ModuleID);
						if (deviceAccessPointItem != null)
						{
							foreach (List<BladeIOFunctionDataStruct> FunctionData in FunctionDatas)
							{
								// Slot 0 is the head entry already resolved above, so only module
								// and submodule entries are validated.
								foreach (BladeIOFunctionDataStruct j in FunctionData.Where(m => m.SlotNum != 0))
								{
                                    BladeIOFunctionDataStruct Function = j;
									if (Function.SubSlotNum == 0)
									{
										// Profile module IDs are hex strings, so each is parsed
										// before comparing with the numeric ModuleID.
										if (!PubFile._iSo15745Profile.ProfileBody.ApplicationProcess.ModuleList.Where(m => Function.ModuleID.Equals(Convert.ToUInt32(m.ModuleIdentNumber, 16))).Any())
										{
											MessageBox.Show(String.Format(AIOStringInfo.MsgUnknowModule, Function.SlotNum + "-" + Function.SubSlotNum, ("0x" + Function.ModuleID.ToString("X8"))));
											return null;
										}
									}
									else
									{
										if (PubFile._iSo15745Profile.FindSubmoduleItem(Function.ModuleID, Function.SubModuleID) == null)
										{
											// The ID is shown as 0x plus eight uppercase hex
											// digits, so a slot 3, subslot 1 entry with
											// SubModuleID 31 is reported as "3-1" and
											// "0x0000001F".
											MessageBox.Show(String.Format(AIOStringInfo.MsgUnknowModule, Function.SlotNum + "-" + Function.SubSlotNum, ("0x" + Function.SubModuleID.ToString("X8"))));
											return null;
										}
									}
								}
							}
							CommBoardModel commBoard = new CommBoardModel(deviceAccessPointItem);
							commBoard.PortName = projectsManagerModule.PortName;
							commBoard.IPAddress = projectsManagerModule.IPAddress;
							commBoard.SelectInterface = projectsManagerModule.SelectInterface;
							// Device names are fixed byte buffers; decoding as UTF-8 and dropping
							// NUL characters removes the zero padding.
							commBoard.DisplayName = Encoding.UTF8.GetString(ff.DeviceName).Replace("\0", "");

							List<ModuleInfoTemp> moduleInfoTemps = new List<ModuleInfoTemp>();
							List<BladeIOFunctionDataStruct> ListFunction = new List<BladeIOFunctionDataStruct>();
                            foreach (var a in FunctionDatas)
							{
								foreach (var b in a)
								{
									ListFunction.Add(b);
								}
							}
							// Modules are added in the order their entries appear across all
							// lists, which is the order UpdateModules receives.
							foreach (BladeIOFunctionDataStruct Function in ListFunction.Where(m => (m.SlotNum != 0 && m.SubSlotNum == 0)))
							{
								try
								{
									string displayName = Encoding.UTF8.GetString(Function.DeviceName).Replace("\0", "");
									bool configConfirm = PubFile._iSo15745Profile.FindModuleItem(Function.ModuleID).ModuleInfo.ConfigConfirm;
									ModuleInfoTemp moduleInfoTemp = new ModuleInfoTemp(displayName, Function.ModuleID, configConfirm);
									moduleInfoTemps.Add(moduleInfoTemp);
								}
								catch (Exception ee)
								{
									MessageBox.Show(ee.Message);
									return null;
								}
							}
							commBoard.UpdateModules(moduleInfoTemps);
							foreach (var Module in commBoard.Modules)
							{
								List<SubModuleInfoTemp> subModuleInfoTemps = new List<SubModuleInfoTemp>();
								var SubModuleItems = ListFunction.Where(Data => (Data.SlotNum == Module.SlotNum && Data.SubSlotNum != 0));
								if (SubModuleItems != null)
								{
									foreach (var SubModuleItem in SubModuleItems)
									{
										try
										{
											string displayName = Encoding.UTF8.GetString(SubModuleItem.SubDeviceName).Replace("\0", "");
											string SubModuleID = PubFile._iSo15745Profile.FindSubmoduleItem(SubModuleItem.ModuleID, SubModuleItem.SubModuleID).ID;
											bool configConfirm = PubFile._iSo15745Profile.FindSubmoduleItem(SubModuleItem.ModuleID, SubModuleItem.SubModuleID).ModuleInfo.ConfigConfirm;
											SubModuleInfoTemp subModuleInfoTemp = new SubModuleInfoTemp(displayName, SubModuleItem.ModuleID, SubModuleID, configConfirm);
											subModuleInfoTemps.Add(subModuleInfoTemp);
										}
										catch (Exception ee)
										{
											MessageBox.Show(ee.Message);
											return null;
										}
									}
									// Each module receives only submodule entries whose SlotNum
									// equals its own.
									Module.UpdateModules(subModuleInfoTemps);
								}
							}
							return commBoard;
						}
						else
						{
							MessageBox.Show(String.Format(AIOStringInfo.MsgUnknowModule, AIOStringInfo.Commboard, "0x" + ff.ModuleID.ToString("X8")));
							return null;
						}
					}
					return null;
				}
				catch (Exception)
				{
					throw;
				}
			});
		}

		#endregion

		/// <summary>
		/// Gets the name of the current.
		/// </summary>
		/// <returns></returns>
		public string GetCurrentName()
		{
			return ProjectName;
		}

		/// <summary>
		/// Sets the name of the current.
		/// </summary>
		/// <param name="newname">The newname.</param>
		public void SetCurrentName(string newname)
		{
			ProjectName = newname;
		}

		//关闭项目
		public void CloseProject()
		{
			DoCloseProject();
		}

		/// <summary>
		/// Closes the project.
		/// </summary>
		public bool DoCloseProject()
		{
			// Nothing changes unless the user confirms. Closing is refused while any child is
			// online. Otherwise every child is taken offline and the project is removed. Selection
			// then moves to the project that slid into the same index, or else to the last one.
			// Closing B in [A, B, C] selects C; closing C selects B. Returns true only when the
			// project was removed.
			if (MessageBox.Show(string.Format(AIOStringInfo.DoDelete, NodeName), AIOStringInfo.Attention, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
			{
				if ((from child in Children.Cast<CommBoardViewModel>() where child.IsOnline select child).Count() > 0)
				{
					Logger.Warning(AIOStringInfo.ErrDeleteOneway);
					return false;
				}

				foreach (var child in Children.Cast<CommBoardViewModel>().Select(m => (CommBoardViewModel)m))
				{
					child.Offline();
				}
				int flag = _mainViewModel.ProjectList.IndexOf(this);
				_mainViewModel.ProjectList.Remove(this);

				Logger.Info(ProjectName, string.Format(AIOStringInfo.MsgDeleteProject, ProjectName));
				//如果还有工程，则选中其中一个 显示
				if (_mainViewModel.ProjectList.Count() > flag)
				{
					_mainViewModel.ProjectList[flag].IsSelected = true;
				}
				else if (_mainViewModel.ProjectList.Count() > 0)
				{
					_mainViewModel.ProjectList.Last().IsSelected = true;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Determines whether [is name valid] [the specified name].
		/// </summary>
		/// <param name="name">The name.</param>
		/// <returns>
		///   <c>true</c> if [is name valid] [the specified name]; otherwise, <c>false</c>.
		/// </returns>
		public bool IsNameValid(string name)
		{
			// Reports an invalid name by throwing with a localized message, never by returning
			// false.
			if (string.IsNullOrEmpty(name))
				throw new Exception(AIOStringInfo.ErrEmptyOrNullName);
			// The limit counts UTF-8 bytes, not characters: ten three-byte characters (30 bytes)
			// pass, eleven (33 bytes) are rejected.
			if (Encoding.UTF8.GetBytes(name).Count() > 32)
				throw new Exception(String.Format(AIOStringInfo.ErrOutofRangeName, 32));

			int ch = name[0];
			// 48 and 0x39 bound the ASCII digits '0' to '9'.
			if ((ch >= 48) && (ch <= 0x39))//不能以数字开头
				throw new Exception(AIOStringInfo.ErrDigtStartName);

			return true;
		}

		/// <summary>
		/// Does me save.
		/// </summary>
		public void DoSave()
		{
			// An empty project has nothing to save, so no dialog is shown.
			if (Children.Count == 0)
			{
				return;
			}
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			saveFileDialog.Title = AIOStringInfo.ExportDB;
			saveFileDialog.Filter = "BoxProfile File (*.box)|*.box";
			saveFileDialog.FileName = ProjectName;
			if (saveFileDialog.ShowDialog() == true)
			{
				// Saving goes only through SaveProject, which logs failures instead of reporting
				// them back here.
				SaveProject(saveFileDialog.FileName, "IO-Config");
			}
		}

		/// <summary>
		/// Saves the project.
		/// </summary>
		/// <param name="filepath">The filepath.</param>
		/// <param name="proName">Name of the pro.</param>
		private void SaveProject(string filepath, string proName = "IO-Config")
		{
			try
			{
				// Mirrors the tree as board, module and submodule entries. IDs are written as 0x
				// plus eight hex digits, and config bytes are written as hex strings. The result
				// is XML-serialized, compressed with BZip2Helper and written as text. Any
				// exception is logged and not rethrown.
				AioBoxProfileProject aioBoxProfileProject = new AioBoxProfileProject();
				aioBoxProfileProject.Name = ProjectName;

				foreach (CommBoardViewModel commBoardVM in Children.Cast<CommBoardViewModel>().Select(m => (CommBoardViewModel)m))
				{
					AioBoxProfileProjectCommboard aioBoxProfileProjectCommboard = new AioBoxProfileProjectCommboard();
					aioBoxProfileProjectCommboard.Name = commBoardVM.CommBoard.DisplayName;
					aioBoxProfileProjectCommboard.ModuleId = "0x" + commBoardVM.CommBoard.ModuleID.ToString("X8");
					aioBoxProfileProjectCommboard.PortName = commBoardVM.CommBoard.PortName;
					aioBoxProfileProjectCommboard.IPAddress = commBoardVM.CommBoard.IPAddress;
					aioBoxProfileProjectCommboard.InterfaceType = commBoardVM.CommBoard.SelectInterface.ToString();
					aioBoxProfileProjectCommboard.Configs = ByteToolsHelper.ByteArrayToHexString(commBoardVM.CommBoard.VirtualSubmoduleItem.ConfigDatas);

					foreach (ModuleModel module in commBoardVM.CommBoard.Modules)
					{
						AioBoxProfileProjectModule aioBoxProfileProjectModule = new AioBoxProfileProjectModule();
						aioBoxProfileProjectModule.Configs = ByteToolsHelper.ByteArrayToHexString(module.VirtualSubmoduleItem.ConfigDatas);
						aioBoxProfileProjectModule.ModuleId = "0x" + module.ModuleID.ToString("X8");
						aioBoxProfileProjectModule.Name = module.DisplayName;
						foreach (SubmoduleModel submodule in module.SubModules)
						{
							AioBoxProfileProjectSubModule aioBoxProfileProjectSubModule = new AioBoxProfileProjectSubModule();
							aioBoxProfileProjectSubModule.Configs = ByteToolsHelper.ByteArrayToHexString(submodule.VirtualSubmoduleItem.ConfigDatas);
							aioBoxProfileProjectSubModule.ModuleId = submodule.SubModuleIDString;
							aioBoxProfileProjectSubModule.Name = submodule.DisplayName;
							aioBoxProfileProjectModule.SubModule.Add(aioBoxProfileProjectSubModule);
						}
						aioBoxProfileProjectCommboard.Module.Add(aioBoxProfileProjectModule);
					}
					aioBoxProfileProject.Commboard.Add(aioBoxProfileProjectCommboard);
				}

				string data = XmlSerializeHelper.Serializer(typeof(AioBoxProfileProject), aioBoxProfileProject);
				File.WriteAllText(filepath, BZip2Helper.Compress(data));
				Logger.Info(string.Format(LanguageSetting.AIOStringInfo.MsgProjectSave, filepath));
			}
			catch (Exception e)
			{
				Logger.Error(e.Message, e);
			}
		}

		public void DoPaste()
        {
            if (Main.CopyNode is CommBoardViewModel)
            {
				CommBoardViewModel aa = Main.CopyNode as CommBoardViewModel;
				CommBoardModel bb = aa.CommBoard;
				// The copied board is rebuilt from its hex ID and interface settings through
				// CreateModule. A null result means the profile lookup failed; then nothing
				// further is copied, but the paste is still logged.
				CommBoardModel commBoardModel = this.CreateModule(bb.ModuleID.ToString("X8"), bb.SelectInterface, bb.PortName, bb.IPAddress, bb.DisplayName);

				if (commBoardModel != null)
				{
					// Collection-change handlers are detached while modules and submodules are
					// added one by one. Each DoSubmodules_CollectionChanged call then runs once
					// for the finished set, and the handlers are reattached afterwards.
					commBoardModel.Modules.CollectionChanged -= commBoardModel.Submodules_CollectionChanged;

					commBoardModel.VirtualSubmoduleItem.ConfigDatas = bb.VirtualSubmoduleItem.ConfigDatas;

					foreach (ModuleModel moduleModel in bb.Modules)
					{
						ModuleModel moduleModelAAA = commBoardModel.AddModule(moduleModel.ModuleID);
						moduleModelAAA.SubModules.CollectionChanged -= moduleModelAAA.Submodules_CollectionChanged;
						moduleModelAAA.DisplayName = moduleModel.DisplayName;
						moduleModelAAA.VirtualSubmoduleItem.ConfigDatas = moduleModel.VirtualSubmoduleItem.ConfigDatas;
						foreach (SubmoduleModel submoduleModel in moduleModel.SubModules)
						{
							SubmoduleModel submoduleModelAAA = moduleModelAAA.AddSubModule(submoduleModel.SubModuleIDString);
							submoduleModelAAA.DisplayName = submoduleModel.DisplayName;
							submoduleModelAAA.VirtualSubmoduleItem.ConfigDatas = submoduleModel.VirtualSubmoduleItem.ConfigDatas;
						}

						moduleModelAAA.DoSubmodules_CollectionChanged();
						moduleModelAAA.SubModules.CollectionChanged += moduleModelAAA.Submodules_CollectionChanged;
					}

					commBoardModel.DoSubmodules_CollectionChanged();
					// Addresses and the power check are recomputed only after every module is in
					// place.
					commBoardModel.UpdateItemAddress();
					commBoardModel.CheckPower();
					commBoardModel.Modules.CollectionChanged += commBoardModel.Submodules_CollectionChanged;
				}

				Logger.Info(NodeName, AIOStringInfo.Paste);
			}
            else
            {
				Logger.Error(NodeName, AIOStringInfo.NoCommBoard);
			}

		}

		public void DoUp()
        {
			// Moving changes which neighbours sit at the ends of the list, so every project's
			// menus are refreshed through Main.
			int index = Main.ProjectList.IndexOf(this);
			if (index != 0)
            {
				Main.ProjectList.Move(index, index - 1);
				Main.UpdataChildMenu();
				Logger.Info(NodeName, AIOStringInfo.Up);
            }
		}

		public void DoDown()
		{
			int index = Main.ProjectList.IndexOf(this);
			// The last project has nowhere to move, so nothing happens and nothing is logged.
			if (index != Main.ProjectList.Count() - 1)
			{
				Main.ProjectList.Move(index, index + 1);
				Main.UpdataChildMenu();
				Logger.Info(NodeName, AIOStringInfo.Down);
			}
		}

		public void DoExportDocument()
        {
			// Export is left to whichever component listens on the "ExportDocument" token; the
			// empty payload carries no data.
			Messenger.Default.Send<string>("", "ExportDocument");
		}
	}
}
