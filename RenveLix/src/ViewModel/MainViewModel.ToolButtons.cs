/*
 * Tool-menu button models nested in MainViewModel each override MenuButtonUp_Do so that a mouse-up
 * either forwards to a MainViewModel method captured at construction or, for ExceptHelp, opens a
 * window modally. SaveDocumentClick shows a save dialog, builds a target path from the confirmed
 * name and folder, then runs DoSaveDocument on a background task for each chosen format. The
 * export reports its info, error and busy state back through Progress objects. A small observable
 * class at the end holds a MaxErrorCount string that starts as "---".
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using LanguageSetting;
using RenveLix.ViewModel.DockingManagerVMModules;
using System.Collections.ObjectModel;
using System.Windows.Input;
using RenveLix.Messages;
using RenveLix.TextInfoResource;
using RenveLix.Tools;
using System.IO;
using System.Windows;
using System.Threading.Tasks;
using System.Management;
using RenveLix.Model;
using System.ComponentModel.Design;
using GalaSoft.MvvmLight.Messaging;
using RenveLix.View;
using Microsoft;
using Microsoft.Win32;

namespace RenveLix.ViewModel
{
    /// <summary>
    /// This class contains properties that the main View can data bind to.
    /// <para>
    /// Use the <strong>mvvminpc</strong> snippet to add bindable properties to this ViewModel.
    /// </para>
    /// <para>
    /// You can also use Blend to data bind with the tool's support.
    /// </para>
    /// <para>
    /// See http://www.galasoft.ch/mvvm/getstarted
    /// </para>
    /// </summary>
    public partial class MainViewModel : ViewModelBase
    {
        public partial class ExceptHelp : ToolMenuButtonModel
        {
            public override void MenuButtonUp_Do(object sender, MouseEventArgs e)
            {
                // ShowDialog blocks this handler until the window returned by GetInstance is
                // closed.
                System.Windows.Window window = AsyncExceptionWindow.GetInstance();
                window.ShowDialog();
            }
        }
        public class UsingHelp : ToolMenuButtonModel
        {
            /// <summary>
            /// Owning view model, set once in the constructor and used as the forwarding target on
            /// mouse-up.
            /// </summary>
            MainViewModel _mainViewModel;

            /// <summary>
            /// HardwareHelp passes the same "Help", menu-help text and true to the base
            /// constructor, so the two help buttons differ only in the method they call.
            /// </summary>
            public UsingHelp(MainViewModel mainViewModel) : base("Help", MainText.MainMenuHelp, true)
            {
                _mainViewModel = mainViewModel;
            }
            public override void MenuButtonUp_Do(object sender, MouseEventArgs e)
            {
                _mainViewModel.ShowUserHelpClick();
            }
        }
        public class HardwareHelp : ToolMenuButtonModel
        {
            MainViewModel _mainViewModel;

            public HardwareHelp(MainViewModel mainViewModel) : base("Help", MainText.MainMenuHelp, true)
            {
                _mainViewModel = mainViewModel;
            }
            public override void MenuButtonUp_Do(object sender, MouseEventArgs e)
            {
                _mainViewModel.ShowHardwareManualClick();
            }
        }
        public class Scan : ToolMenuButtonModel
        {
            MainViewModel _mainViewModel;

            public Scan(MainViewModel mainViewModel) : base("Scan", AIOStringInfo.SearchDevice, true)
            {
                _mainViewModel = mainViewModel;
            }
            public override void MenuButtonUp_Do(object sender, MouseEventArgs e)
            {
                _mainViewModel.ScanDevice();
            }
        }

        public class Paste : ToolMenuButtonModel
        {
            MainViewModel _mainViewModel;

            /// <summary>
            /// Unlike the other buttons, which always pass true, Paste takes its enabled flag from
            /// the caller.
            /// </summary>
            public Paste(MainViewModel mainViewModel, bool enable) : base("Paste", AIOStringInfo.Paste, enable)
            {
                _mainViewModel = mainViewModel;
            }
            public override void MenuButtonUp_Do(object sender, MouseEventArgs e)
            {
                _mainViewModel.DoPaste();
            }
        }
        /// <summary>
        /// Save Document
        /// </summary>  
        private async void SaveDocumentClick()
        {
            // Excel export and open-after-save are preselected, so the dialog starts with that
            // combination checked.
            SaveMapConfigViewModule saveMapConfigModule = new SaveMapConfigViewModule(false, true, true) { SaveAsExcel  = true , SaveAsExcelAndOpen = true };
            // The default name joins the node name, the document label and a 14-digit
            // yyyyMMddHHmmss timestamp with dashes, then collapses any "---" run to a single dash.
            saveMapConfigModule.FileName = StringHelper
                .MakeValidFileName(this.CurrentSelected.NodeName + "-" + LanguageSetting.AIOStringInfo.DocumentInfo + "-" + DateTime.Now.ToString("yyyyMMddHHmmss"), "-")
                .Replace("---", "-");
            View.SaveMapConfig saveView = new View.SaveMapConfig()
            {
                DataContext = saveMapConfigModule,
            };
            // Setting Owner keeps the dialog above the main window.
            saveView.Owner = Application.Current.MainWindow;
            // ShowDialog returns a nullable bool, so both false and null skip the export.
            if (saveView.ShowDialog() == true)
            {

                // On the confirmed name, "---" runs are removed entirely rather than collapsed to
                // one dash.
                string FileName =
                    StringHelper
                        .MakeValidFileName(saveMapConfigModule.FileName, "-")
                        .Replace("---", "");
                // The extension is appended per format below, so one base path serves both the
                // .xls and .pdf exports.
                string Path = saveMapConfigModule.FilePath + @"\" + FileName;
                Path.Replace("---", "");
                // Progress instances created on the UI thread post their handlers back to that
                // thread, so IsBusy and the logger are updated there even though DoSaveDocument
                // reports from a worker thread.
                Progress<string> PInfo = new Progress<string>();
                Progress<string> PError = new Progress<string>();
                Progress<bool> PBusy = new Progress<bool>();
                PInfo.ProgressChanged += (s, statuMessage) =>
                {
                    this.Logger.Info(LanguageSetting.AIOStringInfo.ExportDocument, statuMessage);
                };
                PError.ProgressChanged += (s, statuMessage) =>
                {
                    this.Logger.Error(LanguageSetting.AIOStringInfo.ExportDocument, statuMessage);
                };
                PBusy.ProgressChanged += (s, Statu) =>
                {
                    this.IsBusy = Statu;
                    this.IsBusyTips = this.IsBusy ? LanguageSetting.AIOStringInfo.ExportDocument : "";
                };
                // The two exports are awaited one after another, so when both formats are chosen
                // the PDF export starts only after the Excel task finishes, and both share the
                // same progress objects.
                if (saveMapConfigModule.SaveAsExcel)
                {
                    // StartNew runs the export on the thread pool, and awaiting it keeps the UI
                    // thread free while the file is written.
                    await Task.Factory.StartNew(() =>
                        {
                            this.DoSaveDocument(Path + ".xls", saveMapConfigModule.SaveAsExcelAndOpen, PInfo, PError, PBusy);
                        });
                }
                if (saveMapConfigModule.SaveAsPdf)
                {
                    await Task.Factory.StartNew(() =>
                    {
                        this.DoSaveDocument(Path + ".pdf", saveMapConfigModule.SaveAsPdfAndOpen, PInfo, PError, PBusy);
                    });
                }
            }
        }
    }

    /// <summary>
    /// An observable class whose single MaxErrorCount string property is set to "---" by its
    /// constructor.
    /// </summary>
    public class AIoPropertyGirdInit : ObservableObject
    {
        private string _MaxErrorCount;
        public string MaxErrorCount
        {
            get { return _MaxErrorCount; }
            set { _MaxErrorCount = value; }
        }
        public AIoPropertyGirdInit()
        {
            _MaxErrorCount = "---";
        }
    }
}
