/*
 * Imports a .gsd file dropped on the configuration window by copying it into the configured GSD
 * directory and selecting it in the view model. An ElevatedFileDroper is hooked to the window
 * handle once that handle exists and unhooked on closing, and its DragDrop event drives the
 * import. A drop of anything other than exactly one .gsd file only shows an error message.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using RenveLix.Tools;
using RenveLix.ViewModel;
using GalaSoft.MvvmLight;
using LanguageSetting;

namespace RenveLix.View
{
    /// <summary>
    ///     ConfigWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ConfigWindow
    {
        public ConfigWindow()
        {
            InitializeComponent();

            var droper = new ElevatedFileDroper();
            // The window handle exists only after SourceInitialized, so the hook cannot be
            // attached in the constructor.
            SourceInitialized += (sender, e) =>
                                 {
                                     var interopHelper = new WindowInteropHelper(this);
                                     droper.HwndSource = HwndSource.FromHwnd(interopHelper.Handle);
                                     droper.AddHook();
                                 };
            Closing += (sender, e) => droper.RemoveHook();
            droper.DragDrop += (sender, e) =>
                               {
                                   var viewModel = DataContext as GloableConfigViewModel;
                                   if (viewModel == null)
                                   {
                                       return;
                                   }

                                   string filePaths = string.Join(Environment.NewLine, droper.DropFilePaths);
                                   // With one path, the joined string is that path, so the
                                   // extension test applies to it: "D:\x\Dev.GSD" lowers to ".gsd"
                                   // and passes.
                                   if (droper.DropFilePaths.Count() == 1 && Path.GetExtension(filePaths).ToLower() == ".gsd")
                                   {
                                       string fileName = Path.GetFileName(filePaths);
                                       // The name is appended straight to GsdDir, so GsdDir must
                                       // end with a separator, and an existing file of that name
                                       // is overwritten.
                                       File.Copy(filePaths, GloableConfigManager.Instance.GsdDir + fileName, true);
                                       if (viewModel.GsdFiles.Contains(fileName) == false)
                                       {
                                           viewModel.GsdFiles.Add(fileName);
                                       }

                                       viewModel.GsdFilePath = fileName;
                                       // Raised by hand so bindings on GsdFiles re-read the list
                                       // after the add.
                                       viewModel.RaisePropertyChanged(() => viewModel.GsdFiles);
                                   }
                                   else
                                   {
                                       MessageBox.Show(string.Format(AIOStringInfo.FileExtensionError, filePaths, ".gsd"));
                                   }
                               };
        }

        /// <summary>
        /// Handling the preview event with Copy keeps the text box's own drag handling from
        /// overriding the effect.
        /// </summary>
        private void TboxFilePath_PreviewDragOver(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.Copy;
            e.Handled = true;
        }
    }
}
