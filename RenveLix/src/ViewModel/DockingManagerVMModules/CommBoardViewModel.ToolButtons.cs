/*
 * Gives the communication-board node its toolbar actions in two forms: nested ToolMenuButtonModel
 * subclasses, each holding the owning CommBoardViewModel and forwarding a mouse-up to it, and
 * private Execute methods that the view model runs itself. Both forms reach the same members:
 * Online and Offline, the board's upload and download calls, Dodelete, DoPaste, DoUp, DoDown and
 * the export methods, or they send a message through AIOMessage or the MvvmLight Messenger.
 * Results and failures go to Logger, usually under NodeName. The two forms are not identical:
 * ExecuteModuleConfig and ExecuteDelete return while IsOnline is true, the Download button runs a
 * slot and power check and a reentry guard, and only the Upload button logs success.
 * UpdataImageOnlineData copies the board's live data into the node image and raises a change so
 * bindings refresh.
 */
using RenveLix.Messages;
using RenveLix.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace RenveLix.ViewModel.DockingManagerVMModules
{
    public partial class CommBoardViewModel : AioNodeViewModel
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdataImageOnlineData()
        {
            // The image's online info is rebuilt from the board's current function and basic-info
            // data, and the change is then raised so bindings reread it.
            Image.OnlineModuleInfo = new OnlineModuleInfo(CommBoard.BladeIOFunctionData, CommBoard.BladeIOBasicInfoData);
            // The property name comes from a runtime string lookup, not a lambda, so renaming the
            // bound property is not caught at compile time and the looked-up name has to be kept
            // in step by hand.
            RaisePropertyChanged(btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(13042));
        }

        /// <summary>
        /// Each menu-button class forwards to the owning view model held in _commBoardViewModel;
        /// that field must be set before a click, or the handler throws NullReferenceException.
        /// </summary>
        public class ModuleConfig : ToolMenuButtonModel
        {
            /// <summary>
            /// Assigned only in the constructor; the argument is stored without a null check.
            /// </summary>
            CommBoardViewModel _commBoardViewModel;

            /// <summary>
            /// The first base argument is a fixed key string, the second is the caption taken from
            /// LanguageSetting.AIOStringInfo when the button is built, and enable is passed through
            /// to the base.
            /// </summary>
            public ModuleConfig(CommBoardViewModel commBoardViewModel, bool enable) : base("ModuleConfig", LanguageSetting.AIOStringInfo.CommBoardCMD_AddModule, enable)
            {
                _commBoardViewModel = commBoardViewModel;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override void MenuButtonUp_Do(object sender, MouseEventArgs e)
            {
                // Builds a fresh CreateModuleViewModel for each click and initialises it from the
                // board before it is wrapped in the window command.
                RenveLix.ViewModel.CreateModuleViewModel createModuleVM = new RenveLix.ViewModel.CreateModuleViewModel();
                createModuleVM.InitModuleViewModel(_commBoardViewModel.CommBoard);
                RenveLix.Messages.ShowCreateModuleWindowCommand obj = new RenveLix.Messages.ShowCreateModuleWindowCommand(createModuleVM);
                AIOMessage.Send<RenveLix.ViewModel.CreateModuleViewModel>((CommandBase<RenveLix.ViewModel.CreateModuleViewModel>)obj);
                // The info entry is written as soon as the command is sent, under the node's
                // current NodeName.
                _commBoardViewModel.Logger.Info(_commBoardViewModel.NodeName, LanguageSetting.AIOStringInfo.MsgModuleManage);
            }

        }

        /// <summary>
        /// Its handler is async void, so the try/catch is what keeps an exception from Online from
        /// escaping to the dispatcher; because the call is awaited, failures after Online's first
        /// await are caught as well.
        /// </summary>
        public class OnlineTool : ToolMenuButtonModel
        {
            CommBoardViewModel _commBoardViewModel;

            public OnlineTool(CommBoardViewModel commBoardViewModel, bool enable) : base("Online", LanguageSetting.AIOStringInfo.Online, enable)
            {
                _commBoardViewModel = commBoardViewModel;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override  async void MenuButtonUp_Do(object sender, MouseEventArgs e)
            {
                try
                {
                    await _commBoardViewModel.Online();
                }
                catch (Exception ex)
                {
                    // Only the exception message is logged; the stack trace is not recorded.
                    _commBoardViewModel.Logger.Warning(_commBoardViewModel.NodeName, ex.Message);
                }
            }
        }

        public class OfflineTool : ToolMenuButtonModel
        {
            CommBoardViewModel _commBoardViewModel;

            public OfflineTool(CommBoardViewModel commBoardViewModel, bool enable) : base("Offline", LanguageSetting.AIOStringInfo.CommboardDisConnect, enable)
            {
                _commBoardViewModel = commBoardViewModel;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override  void MenuButtonUp_Do(object sender, MouseEventArgs e)
            {
                try
                {
                    // Offline is not awaited, so only exceptions raised before its first await
                    // reach this catch.
                    _commBoardViewModel.Offline();  
                }
                catch (Exception ex)
                {
                    // The log source is built from the localized Commboard text, the string
                    // returned by ol99ukmDA(10994) and the board's DisplayName, so this entry is
                    // grouped by board name rather than NodeName.
                    _commBoardViewModel.Logger.Warning(LanguageSetting.AIOStringInfo.Commboard + btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(10994) + _commBoardViewModel.CommBoard.DisplayName, ex.Message);
                }

            }
        }

        public class Upload : ToolMenuButtonModel
        {
            CommBoardViewModel _commBoardViewModel;

            public Upload(CommBoardViewModel commBoardViewModel, bool enable) : base("Upload", LanguageSetting.AIOStringInfo.CommboardUploadConfig, enable)
            {
                _commBoardViewModel = commBoardViewModel;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override async void MenuButtonUp_Do(object sender, MouseEventArgs e)
            {
                try
                {
                    // Success is logged only after the whole upload completes; any failure is
                    // logged as a warning with the exception message.
                    await _commBoardViewModel.CommBoard.UploadAllParamsAsync();
                    // Runs only if UploadAllParamsAsync completes without throwing, so a success
                    // entry always follows a finished upload.
                    _commBoardViewModel.Logger.Info(_commBoardViewModel.NodeName, LanguageSetting.AIOStringInfo.MsgUploadConfigSuccess);
                }
                catch (Exception ex)
                {
                    _commBoardViewModel.Logger.Warning(_commBoardViewModel.NodeName, ex.Message);
                }
            }
        }

        public class Download : ToolMenuButtonModel
        {
            CommBoardViewModel _commBoardViewModel;

            public Download(CommBoardViewModel commBoardViewModel, bool enable) : base("Download", LanguageSetting.AIOStringInfo.CommboardDownloadConfig, enable)
            {
                _commBoardViewModel = commBoardViewModel;
            }
            /// <summary>
            /// The guard lives in this button instance, so it only blocks repeat clicks on the same
            /// Download object; other callers of DownloadAllParamsAsync do not see it.
            /// </summary>
            int downNum = 0;
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override async void MenuButtonUp_Do(object sender, MouseEventArgs e)
            {
                try
                {
                    // Installation info is refreshed before the slot and power check so that the
                    // check sees current values.
                    _commBoardViewModel.UpdateInstallationInfo();

                    // When the check fails, nothing is sent to the board and the reentry flag is
                    // left unchanged.
                    if (_commBoardViewModel.CommBoard.CheckSlotAllowdAndPower() == false)
                    {
                        _commBoardViewModel.Logger.Warning(LanguageSetting.AIOStringInfo.Download, LanguageSetting.AIOStringInfo.DownloadStopped);
                        return;
                    }

                    // downNum is 1 only while a download awaits; a second click in that window
                    // logs a warning instead of starting an overlapping download.
                    if (downNum == 0)
                    {
                        downNum = 1;
                        // Control returns to the UI loop while this awaits, which is why a second
                        // click can arrive before the first download ends and has to be turned
                        // away by downNum.
                        await _commBoardViewModel.CommBoard.DownloadAllParamsAsync();
                        // Skipped when DownloadAllParamsAsync throws, so the catch block owns the
                        // reset on that path.
                        downNum = 0;
                    }
                    else
                    {
                        // The refused click is logged with NotRepeatDown and returns without
                        // touching downNum, so the running download still owns the reset.
                        _commBoardViewModel.Logger.Warning(_commBoardViewModel.NodeName, LanguageSetting.AIOStringInfo.NotRepeatDown);
                    }
                }
                catch(Exception ex)
                {
                    // Reset on failure, otherwise every later click would be refused as a repeat
                    // download.
                    downNum = 0;    
                    _commBoardViewModel.Logger.Warning(_commBoardViewModel.NodeName, ex.Message);
                }
            }
        }
        public class Delete : ToolMenuButtonModel
        {
            CommBoardViewModel _commBoardViewModel;

            public Delete(CommBoardViewModel commBoardViewModel, bool enable) : base("Delete", LanguageSetting.AIOStringInfo.CommboardDelete, enable)
            {
                _commBoardViewModel = commBoardViewModel;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override void MenuButtonUp_Do(object sender, MouseEventArgs e)
            {
                // Forwards straight to Dodelete; no exception handling or logging is added at this
                // level.
                _commBoardViewModel.Dodelete();
            }
        }

        public class Rename : ToolMenuButtonModel
        {
            CommBoardViewModel _commBoardViewModel;

            public Rename(CommBoardViewModel commBoardViewModel, bool enable) : base("Rename", LanguageSetting.AIOStringInfo.Rename, enable)
            {
                _commBoardViewModel = commBoardViewModel;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override void MenuButtonUp_Do(object sender, MouseEventArgs e)
            {
                // The explicit cast to IRenameable throws InvalidCastException if the board object
                // does not implement that interface; the log entry is written right after the
                // request is sent.
                AIOMessage.Send<IRenameable>((CommandBase<IRenameable>)new RenveLix.Messages.RenameCommand((IRenameable)_commBoardViewModel.CommBoard));
                _commBoardViewModel.Logger.Info(_commBoardViewModel.NodeName, LanguageSetting.AIOStringInfo.Rename);
            }
        }

        public class Copy : ToolMenuButtonModel
        {
            CommBoardViewModel _commBoardViewModel;

            public Copy(CommBoardViewModel commBoardViewModel, bool enable) : base("Copy", LanguageSetting.AIOStringInfo.Copy, enable)
            {
                _commBoardViewModel = commBoardViewModel;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override void MenuButtonUp_Do(object sender, MouseEventArgs e)
            {
                // The payload is empty; receivers are selected by the token, not by the string
                // sent.
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<string>("", (object)btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(1586));
                // The log uses the Copy caption as its text, so the entry shows which action was
                // requested, not what was copied.
                _commBoardViewModel.Logger.Info(_commBoardViewModel.NodeName, LanguageSetting.AIOStringInfo.Copy);
            }
        }
        public class Paste : ToolMenuButtonModel
        {
            CommBoardViewModel _commBoardViewModel;

            public Paste(CommBoardViewModel commBoardViewModel, bool enable) : base("Paste", LanguageSetting.AIOStringInfo.Paste, enable)
            {
                _commBoardViewModel = commBoardViewModel;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override void MenuButtonUp_Do(object sender, MouseEventArgs e)
            {
                // Paste forwards to DoPaste with no checks of its own, whether or not the board is
                // online.
                _commBoardViewModel.DoPaste();
            }
        }
        public class Up : ToolMenuButtonModel
        {
            CommBoardViewModel _commBoardViewModel;

            public Up(CommBoardViewModel commBoardViewModel, bool enable) : base("Up", LanguageSetting.AIOStringInfo.Up, enable)
            {
                _commBoardViewModel = commBoardViewModel;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override void MenuButtonUp_Do(object sender, MouseEventArgs e)
            {
                // Up and Down move the node through DoUp and DoDown; the buttons add no checks or
                // logging.
                _commBoardViewModel.DoUp();
            }
        }
        public class Down : ToolMenuButtonModel
        {
            CommBoardViewModel _commBoardViewModel;

            public Down(CommBoardViewModel commBoardViewModel, bool enable) : base("Down", LanguageSetting.AIOStringInfo.Down, enable)
            {
                _commBoardViewModel = commBoardViewModel;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override void MenuButtonUp_Do(object sender, MouseEventArgs e)
            {
                _commBoardViewModel.DoDown();
            }
        }

        public class ExportMap : ToolMenuButtonModel
        {
            CommBoardViewModel _commBoardViewModel;

            public ExportMap(CommBoardViewModel commBoardViewModel, bool enable) : base("ExportMap", LanguageSetting.AIOStringInfo.SaveMap, enable)
            {
                _commBoardViewModel = commBoardViewModel;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override void MenuButtonUp_Do(object sender, MouseEventArgs e)
            {
                // The map export is done entirely in DoExportMap; the button passes no arguments
                // and ignores sender and e.
                _commBoardViewModel.DoExportMap();
            }
        }

        public class ExportEDS : ToolMenuButtonModel
        {
            CommBoardViewModel _commBoardViewModel;

            public ExportEDS(CommBoardViewModel commBoardViewModel, bool enable) : base("ExportEDS", LanguageSetting.AIOStringInfo.ExportEDS, enable)
            {
                _commBoardViewModel = commBoardViewModel;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override void MenuButtonUp_Do(object sender, MouseEventArgs e)
            {
                // As with the map export, all EDS work happens in DoExportEDS.
                _commBoardViewModel.DoExportEDS();
            }

        }

        public class ExportDocument : ToolMenuButtonModel
        {
            CommBoardViewModel _commBoardViewModel;

            public ExportDocument(CommBoardViewModel commBoardViewModel, bool enable) : base("ExportDocument", LanguageSetting.AIOStringInfo.ExportDocument, enable)
            {
                _commBoardViewModel = commBoardViewModel;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override void MenuButtonUp_Do(object sender, MouseEventArgs e)
            {
                // DoExportDocument only sends a message, so the export runs wherever that message
                // is received, not in this class.
                _commBoardViewModel.DoExportDocument();
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExecuteModuleConfig()
        {
            // Module configuration is refused while the board is online; the menu-button path in
            // ModuleConfig has no such check.
            if (IsOnline)
            {
                return;
            }
            // From here on the sequence matches the ModuleConfig button, including the log entry
            // after the send.
            CreateModuleViewModel createModuleVM = new CreateModuleViewModel();
            createModuleVM.InitModuleViewModel(CommBoard);
            ShowCreateModuleWindowCommand obj = new ShowCreateModuleWindowCommand(createModuleVM);
            AIOMessage.Send<CreateModuleViewModel>((CommandBase<CreateModuleViewModel>)obj);
            Logger.Info(NodeName, LanguageSetting.AIOStringInfo.MsgModuleManage);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExecuteOnline()
        {
            // Unlike the OnlineTool button, which awaits Online inside a try/catch, this path
            // calls TryOnline and adds no handling of its own.
            TryOnline();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExecuteOffline()
        {
            try
            {
                Offline();
            }
            catch (Exception ex)
            {
                // Uses the same log source text as the OfflineTool button, so failures from both
                // paths read alike.
                Logger.Warning(LanguageSetting.AIOStringInfo.Commboard + btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(10994) + CommBoard.DisplayName, ex.Message);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void ExecuteUpload()
        {
            try
            {
                // Unlike the Upload button, this path logs nothing on success; only a failure
                // leaves an entry.
                await CommBoard.UploadAllParamsAsync();
            }
            catch (Exception ex)
            {
                Logger.Warning(NodeName, ex.Message);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void ExecuteUploadValue()
        {
            try
            {
                // Same call and handling as ExecuteUpload, so both commands upload every parameter
                // the same way.
                await CommBoard.UploadAllParamsAsync();
            }
            catch (Exception ex)
            {
                Logger.Warning(NodeName, ex.Message);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExecuteDelete()
        {
            // Delete is refused while the board is online; the Delete menu button calls Dodelete
            // without this check.
            if (IsOnline)
            {
                // Returning here leaves no log entry, so a refused delete is silent.
                return;
            }
            Dodelete();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExecuteRename()
        {
            AIOMessage.Send<IRenameable>((CommandBase<IRenameable>)new RenameCommand((IRenameable)CommBoard));
            Logger.Info(NodeName, LanguageSetting.AIOStringInfo.Rename);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExecuteCopy()
        {
            // Uses the same token as the Copy button, so both paths reach the same receivers.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<string>("", (object)btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(1586));
            Logger.Info(NodeName, LanguageSetting.AIOStringInfo.Copy);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExecutePaste()
        {
            DoPaste();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExecuteUp()
        {
            DoUp();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExecuteDown()
        {
            DoDown();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExecuteExportMap()
        {
            DoExportMap();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExecuteExportEDS()
        {
            DoExportEDS();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExecuteExportDocument()
        {
            DoExportDocument();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsCommBoardFile(string filePath)
        {
            // Only the file name is searched, not the directory, and the match is case-sensitive
            // and may fall anywhere in the name; with EnglishName "AB", "x_AB_v1.cfg" matches but
            // "ab.cfg" does not. A null EnglishName makes Contains throw ArgumentNullException.
            return Path.GetFileName(filePath).Contains(CommBoard.EnglishName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WaitRefreshPeriod()
        {
            // Thread.Sleep takes milliseconds and blocks the calling thread, so on the UI thread
            // the window freezes for RefreshPeriod ms; a value of -1 waits forever and any other
            // negative value throws ArgumentOutOfRangeException.
            System.Threading.Thread.Sleep((int)CommBoard.RefreshPeriod);

        }
    }
}
