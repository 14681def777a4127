/*
 * Backs the settings dialog. It loads the saved accent, language and GSD file from
 * GloableConfigManager, and keeps a list of the GSD files in the GSD folder. Files can be added by
 * drag and drop or through a file dialog; each one is copied into that folder and then selected.
 * Picking an accent applies it at once, and the accent active when the dialog opened is kept so
 * Cancel can restore it. OkCommand writes changed settings back, saves them, and offers a restart
 * for language or GSD changes; both commands finish by setting DialogResult, which raises change
 * notification for the view.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using LanguageSetting;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using MahApps.Metro;
using System.Windows.Media;

namespace RenveLix.ViewModel
{
    [AioDisplay("Config")]
    public class GloableConfigViewModel : ViewModelBase
    {
        /// <summary>
        /// Order matters here. Setting CurrentColor already applies that accent, and the copy kept
        /// in _currentColorTemp is what OkCommand compares against and CancelCommand reapplies.
        /// GsdFilePath is assigned before the folder scan so the scan can keep it selected.
        /// </summary>
        public GloableConfigViewModel()
        {
            GsdFiles = new ObservableCollection<string>();
            AccentColors = ThemeManager.Accents
                                .Select(a => new AccentColorMenuData() { Name = a.Name, ColorBrush = a.Resources["AccentColorBrush"] as Brush })
                                .ToList();
            // If the saved accent name matches no accent, the accent in force is taken instead.
            CurrentColor = AccentColors.FirstOrDefault(a => a.Name == GloableConfigManager.Instance.Accent)
                ?? AccentColors.FirstOrDefault(a => a.Name == ThemeManager.DetectAppStyle(Application.Current)?.Item2.Name);
            _currentColorTemp = CurrentColor;
            Progress = new ProgressObject();
            CnifFilePath = GloableConfigManager.Instance.CnifPath;
            GsdFilePath = GloableConfigManager.Instance.GsdFileName;
            //初始化GSD文件
            Languages = GloableConfigManager.Instance.Languages;
            // Null when the saved language is not in the list; OkCommand then keeps the saved
            // language unless one is chosen.
            CurrentLanguage = Languages.FirstOrDefault(l => l.Language == GloableConfigManager.Instance.CurrentLanguage);
            reflishGsdFiles();
            DropCommand = new RelayCommand<DragEventArgs>(OnDrop);
            MouseEnterCommand = new RelayCommand<MouseEventArgs>(OnMouseEnter);
            PreviewDropCommand = new RelayCommand<DragEventArgs>(OnPreviewDrop);
        }

        /// <summary>
        /// 预览拖拽
        /// </summary>
        /// <param name="e"></param>
        private void OnPreviewDrop(DragEventArgs e)
        {
            e.Handled = true;
        }
        /// <summary>
        /// 增加拖拽文件
        /// </summary>
        private void OnDrop(DragEventArgs e)
        {
            // Only file-list drops are handled; other data formats are ignored without a message.
            if (!e.Data.GetDataPresent(DataFormats.FileDrop))
                return;
            if (e.Data.GetData(DataFormats.FileDrop) is string[] source && source != null)
            {
                IsBusy = true;
                foreach (var item in source)
                {
                    // The extension test is case-insensitive through ToLower, so Model.GSD is
                    // accepted; any other file is reported with FileExtensionError and skipped.
                    if(Path.GetExtension(item).ToLower()==".gsd")
                    {
                        var fileName = Path.GetFileName(item);
                        //添加
                        try
                        {
                            // The destination is built by plain string concatenation, so GsdDir is
                            // expected to end with a path separator; an existing file with the
                            // same name is overwritten.
                            File.Copy(item, GloableConfigManager.Instance.GsdDir + fileName, true);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                            continue;
                        }
                        // The list holds bare file names, so dropping a file again replaces the
                        // copy on disk without adding a second entry.
                        if (!GsdFiles.Contains(fileName))
                        {
                            GsdFiles.Add(fileName);
                        }
                        // Each copied file becomes the selection, so the last accepted one wins:
                        // dropping a.gsd, b.txt and c.gsd reports b.txt and leaves c.gsd selected.
                        GsdFilePath = fileName;
                        RaisePropertyChanged("GsdFiles");
                    }
                    else
                    {
                        MessageBox.Show(string.Format(AIOStringInfo.FileExtensionError, item, ".gsd"));
                    }
                }
                // A file that can't be copied is reported and skipped, so IsBusy is cleared.
                IsBusy = false;
            }
        }

        /// <summary>
        /// 鼠标进入
        /// </summary>
        /// <param name="e"></param>
        private void OnMouseEnter(MouseEventArgs e)
        {
            // Rescanning on every mouse enter picks up GSD files that were added to or removed
            // from the folder by other means.
            reflishGsdFiles();
        }
        /// <summary>
        /// 刷新文件
        /// </summary>
        private void reflishGsdFiles()
        {
            // The current name is captured before the list is cleared. It is reassigned, with a
            // fresh change notification, only if the rebuilt list still holds it; otherwise it is
            // not reassigned here.
            var path = GsdFilePath;
            GsdFiles.Clear();
            var gloabl = new AioGloableConfig();
            // Lists only the bare names of *.gsd files lying directly in the GsdDir of a new
            // AioGloableConfig; subfolders are not searched.
            var fileList = Directory.EnumerateFiles(gloabl.GsdDir, "*.gsd").Select(Path.GetFileName).ToList();
            foreach (var fileName in fileList)
            {
                GsdFiles.Add(fileName);
            }

            if (GsdFiles.Contains(path))
                GsdFilePath = path;
        }

        private List<AccentColorMenuData> _accentColors;
        /// <summary>
        /// Built once in the constructor from ThemeManager.Accents; each entry's brush is the
        /// accent's AccentColorBrush resource, or null if that resource is not a Brush.
        /// </summary>
        public List<AccentColorMenuData> AccentColors
        {
            get { return _accentColors; }
            set { _accentColors = value; }
        }

        private ProgressObject _progress;
        public ProgressObject Progress
        {
            get { return _progress; }
            set
            {
                _progress = value;
                RaisePropertyChanged("Progress");
            }
        }


        /// <summary>
        /// Accent in force when the dialog opened; it is assigned only in the constructor.
        /// </summary>
        private AccentColorMenuData _currentColorTemp;
        private AccentColorMenuData _currentColor;
        public AccentColorMenuData CurrentColor
        {
            get
            {
                return _currentColor;
            }
            // The accent's command runs before the field is stored, so choosing an entry previews
            // it in the running application immediately; CancelCommand undoes this by running the
            // command of the accent kept at startup.
            set
            {
                value.ChangeAccentCommand.Execute(null);
                _currentColor = value;
                RaisePropertyChanged(() => CurrentColor);
            }
        }


        private string gsdFilePath;
        public string GsdFilePath
        {
            get => gsdFilePath; set
            {
                gsdFilePath = value;
                RaisePropertyChanged(() => GsdFilePath);
            }
        }


        private string cnifFilePath;

        public string CnifFilePath { get => cnifFilePath; set => cnifFilePath = value; }

        private AioLanguage currentLanguage;
        public AioLanguage CurrentLanguage { get => currentLanguage; set => currentLanguage = value; }


        private List<AioLanguage> languages;
        public List<AioLanguage> Languages { get => languages; set => languages = value; }

        private ObservableCollection<string> gsdFiles;
        public ObservableCollection<string> GsdFiles { get => gsdFiles; set => gsdFiles = value; }

        /// <summary>
        /// Each get returns a new command instance. Cancel reapplies the opening accent and writes
        /// nothing to GloableConfigManager.
        /// </summary>
        public RelayCommand CancelCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    _currentColorTemp.ChangeAccentCommand.Execute(null);
                    DialogResult = false;
                });
            }
        }

        public RelayCommand OkCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // dialogResult records that some setting changed and must be saved. needReload
                    // marks a change of language or GSD file, which leads to a restart prompt. An
                    // accent change alone is saved without a prompt, because the setter already
                    // applied it.
                    var dialogResult = false;
                    var needReload = false;
                    if (CurrentLanguage != null && !CurrentLanguage.Language.Equals(GloableConfigManager.Instance.CurrentLanguage))
                    {
                        GloableConfigManager.Instance.CurrentLanguage = CurrentLanguage.Language;
                        LoggerFactory.GetLogger().Info(string.Format(AIOStringInfo.MsgConfigCurrentLanguage, CurrentLanguage.LanguageName));
                        LoggerFactory.GetLogger().Info(AIOStringInfo.MsgConfigNeedStart);
                        dialogResult = true;
                        needReload = true;
                    }
                    if (CurrentColor.Name != _currentColorTemp.Name)
                    {
                        GloableConfigManager.Instance.Accent = CurrentColor.Name;
                        dialogResult = true;
                    }
                    // Plain string comparison with the saved name: with a.gsd saved, selecting
                    // a.gsd changes nothing, while selecting b.gsd updates, logs and requests a
                    // restart.
                    if (GloableConfigManager.Instance.GsdFileName != GsdFilePath)
                    {
                        LoggerFactory.GetLogger().Info(string.Format(AIOStringInfo.MsgConfigGsdCurrent, GsdFilePath));
                        LoggerFactory.GetLogger().Info(AIOStringInfo.MsgConfigGsdNeedStart);
                        GloableConfigManager.Instance.GsdFileName = GsdFilePath;
                        dialogResult = true;
                        needReload = true;
                    }
                    try
                    {
                        if (dialogResult) GloableConfigManager.SaveConfig();
                        if (needReload)
                        {
                            // Answering Yes starts Process2.exe from the application's base
                            // directory and then shuts this application down; answering No leaves
                            // the application running with the settings already saved.
                            if (MessageBox.Show(Application.Current.MainWindow, AIOStringInfo.MsgConfigNeedReStartTip, "Language", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                            {
                                var proc = new System.Diagnostics.Process();
                                proc.StartInfo.FileName = AppDomain.CurrentDomain.BaseDirectory + "Process2.exe";
                                proc.StartInfo.UseShellExecute = false;
                                proc.Start();
                                Application.Current.Shutdown();
                            }
                        }

                    }
                    catch (Exception e)
                    {
                        // Failures while saving or restarting are only logged; DialogResult is
                        // still set to true afterwards.
                        LoggerFactory.GetLogger().Error(e.Message, e);
                    }
                    DialogResult = true;
                });
            }
        }

        /// <summary>
        /// Null before either command runs, false after Cancel, true after OK.
        /// </summary>
        private bool? _dialogResult;
        public bool? DialogResult
        {
            get { return _dialogResult; }
            set
            {
                _dialogResult = value;
                RaisePropertyChanged("DialogResult");
            }
        }

        /// <summary>
        /// Set around the file copies in OnDrop and ChangeGSD, with change notification for the
        /// view.
        /// </summary>
        private bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                RaisePropertyChanged(() => IsBusy);
            }
        }

        private RelayCommand<DragEventArgs> previewDropCommand;

        public RelayCommand<DragEventArgs> PreviewDropCommand
        {

            get { return previewDropCommand; }
            set { previewDropCommand = value; }
        }
        private RelayCommand<DragEventArgs> dropCommand;

        public RelayCommand<DragEventArgs> DropCommand
        {

            get { return dropCommand; }
            set { dropCommand = value; }
        }
        private RelayCommand<MouseEventArgs> mouseEnterCommand;

        public RelayCommand<MouseEventArgs> MouseEnterCommand
        {

            get { return mouseEnterCommand; }
            set { mouseEnterCommand = value; }
        }

        public RelayCommand DoChangeGSD
        {
            get
            {
                return new RelayCommand(() => { ChangeGSD(); });
            }
        }

        /// <summary>
        /// Opens a Windows Forms file dialog limited to *.gsd. The chosen file is copied into
        /// GsdDir, overwriting a file with the same name, added to the list if new, and selected.
        /// </summary>
        private void ChangeGSD()
        {
            try
            {
                var openFileDialog = new System.Windows.Forms.OpenFileDialog();
                openFileDialog.Filter = "GSD|*.gsd";
                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    var fileName = openFileDialog.FileName;
                    if (fileName != null)
                    {
                        IsBusy = true;
                        var display = Path.GetFileName(fileName);
                        //添加
                        File.Copy(fileName, GloableConfigManager.Instance.GsdDir + Path.GetFileName(fileName), true);
                        if (!GsdFiles.Contains(display)) GsdFiles.Add(display);
                        GsdFilePath = display;
                        RaisePropertyChanged("GsdFiles");
                        IsBusy = false;
                    }
                }
            }
            catch (Exception e)
            {
                // Errors such as a failed copy are logged rather than shown, unlike OnDrop, which
                // shows a message box.
                LoggerFactory.GetLogger().Error(e.Message, e);
            }

        }
    }
}
