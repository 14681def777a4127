/*
 * Drives an export save dialog. The Show flags, set by the constructor, say which of the text,
 * Excel and PDF choices the view offers. Each SaveAs flag picks a format, and its AndOpen partner
 * asks for the file to be opened after saving. The folder comes from a folder browser, and the
 * file name is rejected as soon as it is typed if it contains characters invalid in file names. OK
 * sets DialogResult to true only when a format, a folder and a name are all present, while Cancel
 * sets it to false.
 */
using RenveLix.Tools;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using LanguageSetting;
using Microsoft.Win32;
using System;
using System.Windows;

namespace RenveLix.ViewModel
{
    class SaveMapConfigViewModule : ViewModelBase
    {
        public SaveMapConfigViewModule(bool showTxt, bool showExcel, bool showPdf)
        {
            ShowTxt = showTxt;
            ShowExcel = showExcel;
            ShowPdf = showPdf;
        }
        /// <summary>
        /// Leaves every Show and SaveAs flag false, so the view offers no format until the flags
        /// are set.
        /// </summary>
        public SaveMapConfigViewModule()
        {

        }
        private bool showTxt;
        public bool ShowTxt
        {
            get
            {
                return showTxt;
            }
            set
            {
                showTxt = value;
                RaisePropertyChanged("ShowTxt");
            }
        }

        private bool showExcel;
        public bool ShowExcel
        {
            get
            {
                return showExcel;
            }
            set
            {
                showExcel = value;
                RaisePropertyChanged("ShowExcel");
            }
        }
        private bool showPdf;
        public bool ShowPdf
        {
            get { return showPdf; }
            set
            {
                showPdf = value;
                RaisePropertyChanged("ShowPdf");
            }
        }
        /// <summary>
        /// Turning a format off also clears its open-after-save flag, so the AndOpen flag cannot
        /// stay true once its format is off. Setting AndOpen alone does not turn the format on.
        /// </summary>
        private bool saveAsTXT;
        public bool SaveAsTXT
        {
            get { return saveAsTXT; }
            set
            {
                saveAsTXT = value;
                if (value == false)
                {
                    SaveAsTXTAndOpen = false;
                }
                RaisePropertyChanged("SaveAsTXT");
            }
        }
        private bool saveAsTXTAndOpen;
        public bool SaveAsTXTAndOpen
        {
            get { return saveAsTXTAndOpen; }
            set
            {
                saveAsTXTAndOpen = value;
                RaisePropertyChanged("SaveAsTXTAndOpen");
            }
        }


        /// <summary>
        /// Follows the same rule as SaveAsTXT: clearing Excel also clears SaveAsExcelAndOpen.
        /// </summary>
        private bool saveAsExcel;
        public bool SaveAsExcel
        {
            get { return saveAsExcel; }
            set
            {
                saveAsExcel = value;
                if (value == false)
                {
                    SaveAsExcelAndOpen = false;
                }
                RaisePropertyChanged("SaveAsExcel");
            }
        }
        private bool saveAsExcelAndOpen;
        public bool SaveAsExcelAndOpen
        {
            get { return saveAsExcelAndOpen; }
            set
            {
                saveAsExcelAndOpen = value;
                RaisePropertyChanged("SaveAsExcelAndOpen");
            }
        }


        /// <summary>
        /// Follows the same rule as SaveAsTXT: clearing PDF also clears SaveAsPdfAndOpen.
        /// </summary>
        private bool saveAsPdf;
        public bool SaveAsPdf
        {
            get { return saveAsPdf; }
            set
            {
                saveAsPdf = value;
                if (value == false)
                {
                    SaveAsPdfAndOpen = false;
                }
                RaisePropertyChanged("SaveAsPdf");
            }
        }
        private bool saveAsPdfAndOpen;
        public bool SaveAsPdfAndOpen
        {
            get { return saveAsPdfAndOpen; }
            set
            {
                saveAsPdfAndOpen = value;
                RaisePropertyChanged("SaveAsPdfAndOpen");
            }
        }
        string fileName;
        public string FileName
        {
            get { return fileName; }
            set
            {
                // GetNoValidFileNameChars returns the offending characters. Any non-empty result
                // throws with those characters in the message, and the previous name is kept.
                var errChars = StringHelper.GetNoValidFileNameChars(value);
                if (!string.IsNullOrEmpty(errChars))
                {
                    throw new Exception(string.Format(AIOStringInfo.NoValidChars, errChars));
                }
                fileName = value;
                RaisePropertyChanged("FileName");
            }
        }
        string filePath;
        public string FilePath
        {
            get { return filePath; }
            set
            {
                filePath = value;
                RaisePropertyChanged("FilePath");
            }
        }
        bool? _dialogResult;
        public bool? DialogResult
        {
            get
            {
                return _dialogResult;
            }
            set
            {
                _dialogResult = value;
                RaisePropertyChanged("DialogResult");
            }
        }
        /// <summary>
        /// Each read builds a new RelayCommand. The false argument is RelayCommand's
        /// keepTargetAlive flag.
        /// </summary>
        public RelayCommand CancelCommand
        {
            get
            {
                return new RelayCommand(_Cancel, false);
            }
        }
        public RelayCommand OkCommand
        {
            get
            {
                return new RelayCommand(_Ok, false);
            }
        }
        public RelayCommand DoSelectFolder
        {
            get
            {
                return new RelayCommand(SelectFolder, false);
            }
        }
        /// <summary>
        /// A cancelled browser leaves FilePath unchanged. Errors from the dialog are logged and not
        /// shown to the user.
        /// </summary>
        private void SelectFolder()
        {
            try
            {
                var dialog = new System.Windows.Forms.FolderBrowserDialog();
                var result = dialog.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    this.FilePath = dialog.SelectedPath;
                }
            }
            catch (Exception exx)
            {
                LoggerFactory.GetLogger().Error(exx.Message, exx);
            }
        }
        private void _Cancel()
        {
            DialogResult = false;
        }
        /// <summary>
        /// The checks run in order: format, folder, then name. The first missing item shows its
        /// message and returns, leaving DialogResult unchanged. The single | evaluates all three
        /// flags, and any one being true passes the first check.
        /// </summary>
        private void _Ok()
        {
            if (!(SaveAsExcel | SaveAsTXT | SaveAsPdf))
            {
                MessageBox.Show(AIOStringInfo.PleaseSelectFormat, AIOStringInfo.Tips);
                return;
            }
            if (string.IsNullOrEmpty(FilePath))
            {
                MessageBox.Show(AIOStringInfo.PleaseSelectFolderPath, AIOStringInfo.Tips);
                return;
            }
            if (string.IsNullOrEmpty(FileName))
            {
                MessageBox.Show(AIOStringInfo.PleaseSetFileName, AIOStringInfo.Tips);
                return;
            }
            DialogResult = true;
        }
    }
}
