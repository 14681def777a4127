/*
 * Connects messenger tokens to the main view model's handlers and carries out its menu actions:
 * loading the device description file, running the settings, about and help tools, and exporting
 * the selected node's address map and station document. RegMessages maps several tokens onto each
 * handler, so a message under any of them has the same effect. The two export paths work from
 * CurrentSelected. DoSaveDocument reports through IProgress callbacks, raising busy first and
 * clearing it in finally, so the caller sees busy cleared after both success and failure.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using GSDPro;
using LanguageSetting;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using RenveLix.Messages;
using RenveLix.Model;
using RenveLix.Tools;
using RenveLix.ViewModel.DockingManagerVMModules;

namespace RenveLix.ViewModel
{
    public partial class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// Subscribes the handlers of the messages that the nodes, the dialogs and the scan dialog
        /// send.
        /// </summary>
        private void RegMessages()
        {
            // CreateProject is handed to AIOMessage wrapped in a CreateNewProjectCommand; the
            // registrations below go through MVVM Light tokens instead.
            AIOMessage.Subscribe(new CreateNewProjectCommand(CreateProject), this);
            // MVVM Light delivers a message only when both its token and its payload type match,
            // so each Register here is reached only by a Send with that type and the same token.
            Messenger.Default.Register<string>(this, "ShowUpdata", DoShowUpdata);
            // The string payload is ignored; any message under this token just saves the project.
            Messenger.Default.Register<string>(this, "SaveProject_First", s => SaveProject());
            // Every token in this array leads to DoCopy, so a message under any one of them runs
            // the same copy.
            foreach (string token in new[] { "CopyNode", "Copy", "DoModuleCopy", btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(1586) })
            {
                Messenger.Default.Register<string>(this, token, DoCopy);
            }
            foreach (string token in new[] { "ExportDocument", "DoExportDoc" })
            {
                // Both tokens open the document export; the payload is not read.
                Messenger.Default.Register<string>(this, token, s => SaveDocumentClick());
            }
            foreach (string token in new[] { "ExportMap", "DoModuleExportMap", "SaveModuleMap" })
            {
                // All three tokens open the map export dialog, ignoring the payload.
                Messenger.Default.Register<string>(this, token, s => SaveMapClick());
            }
            // The nodes send their picture under their own tokens; the panes show the selected one.
            foreach (string token in new[] { "UpdataImage", "Image", "ImageRefresh" })
            {
                Messenger.Default.Register<ImageViewModel>(this, token, DoImageChanged);
            }
            foreach (string token in new[] { "IniImage", "ImageSubmodule", "InstallImageRefresh" })
            {
                // These tokens carry the same ImageViewModel payload as the group above but go to
                // DoInstallInfoChanged.
                Messenger.Default.Register<ImageViewModel>(this, token, DoInstallInfoChanged);
            }
        }

        /// <summary>
        /// Loads the device description named by the settings; NoGSD tells the start check that it
        /// failed.
        /// </summary>
        private void LoadConfigsFiles()
        {
            try
            {
                // The directory and file name are joined by plain concatenation, so GsdDir has to
                // end in a path separator for the file to be found.
                using (FileStream stream = File.OpenRead(GloableConfigManager.Instance.GsdDir + GloableConfigManager.Instance.GsdFileName))
                {
                    // On success the profile replaces PubFile._iSo15745Profile; on any failure
                    // that field is left as it was.
                    PubFile._iSo15745Profile = (ISO15745Profile)XmlSerializeHelper.Deserialize(typeof(ISO15745Profile), stream);
                }
            }
            catch (Exception ex)
            {
                // Any exception (missing file, bad XML, wrong root element) lands here and is not
                // rethrown; NoGSD is only ever set to true in this method, never cleared.
                NoGSD = true;
                Logger.Error(ex.Message, ex);
            }
        }

        private void SoftBoardConfig()
        {
            softwearConfig.Execute();
        }

        private void aboutCommand()
        {
            about.Execute();
        }

        private void HelpOnLineQuestion()
        {
            exceptHelpTool.Execute();
        }

        /// <summary>
        /// Asks for the formats, folder and name of the selected node's address map, then writes
        /// it.
        /// </summary>
        private void SaveMapClick()
        {
            // With nothing selected no dialog opens at all.
            if (CurrentSelected == null)
            {
                return;
            }
            // Excel output and opening after saving start ticked.
            SaveMapConfigViewModule saveMapConfigModule = new SaveMapConfigViewModule(true, true, false) { SaveAsExcel = true, SaveAsExcelAndOpen = true };
            // The timestamp is 14 local digits; Replace makes one pass, so "x---y" becomes "x-y"
            // but four dashes in a row become two.
            saveMapConfigModule.FileName = StringHelper
                .MakeValidFileName(CurrentSelected.NodeName + "-" + AIOStringInfo.SaveMap + "-" + DateTime.Now.ToString("yyyyMMddHHmmss"), "-")
                .Replace("---", "-");
            View.SaveMapConfig saveView = new View.SaveMapConfig() { DataContext = saveMapConfigModule };
            saveView.Owner = Application.Current.MainWindow;
            // ShowDialog returns bool?, so cancelling or closing the window (false or null) writes
            // nothing.
            if (saveView.ShowDialog() == true)
            {
                // The name may have been edited in the dialog, so it is made valid again before
                // being joined to the chosen folder.
                string path = Path.Combine(saveMapConfigModule.FilePath, StringHelper.MakeValidFileName(saveMapConfigModule.FileName, "-"));
                if (saveMapConfigModule.SaveAsTXT)
                {
                    DoSaveMap(path + StringConstants.ExcelExtension_xlsx.ToLower(), saveMapConfigModule.SaveAsTXTAndOpen);
                }
                if (saveMapConfigModule.SaveAsExcel)
                {
                    // Excel output gets the lower-cased .xls extension appended to the same base
                    // path.
                    DoSaveMap(path + StringConstants.ExcelExtension_xls.ToLower(), saveMapConfigModule.SaveAsExcelAndOpen);
                }
            }
        }

        /// <summary>
        /// Writes the document of the selected node's stations, one table a coupler (slot, name,
        /// ID, description of the coupler, its modules and submodules), as .xls or .pdf.
        /// </summary>
        private void DoSaveDocument(string path, bool open, IProgress<string> info, IProgress<string> err, IProgress<bool> busy)
        {
            try
            {
                busy.Report(true);
                string[] header = { AIOStringInfo.AioBox_SlotNum, AIOStringInfo.AIOBoxBase_Name, AIOStringInfo.AIOBoxBase_ID, AIOStringInfo.AIOBoxBase_Description };
                List<CommBoardModel> boards = new List<CommBoardModel>();
                // A project yields all its child boards, and each child must be a
                // CommBoardViewModel or the cast throws into the catch below; a module or
                // submodule yields its one parent board; any other node yields no boards.
                if (CurrentSelected is ProjectsManager)
                    boards.AddRange(CurrentSelected.Children.Select(c => ((CommBoardViewModel)c).CommBoard));
                else if (CurrentSelected is CommBoardViewModel)
                    boards.Add(((CommBoardViewModel)CurrentSelected).CommBoard);
                else if (CurrentSelected is ModuleViewModel)
                    boards.Add(((ModuleViewModel)CurrentSelected).CommBoardNode.CommBoard);
                else if (CurrentSelected is SubmoduleViewModel)
                    boards.Add(((SubmoduleViewModel)CurrentSelected).ModuleNode.CommBoardNode.CommBoard);
                // The workbook is always created but written only when the target is not a PDF.
                HSSFWorkbook wb = new HSSFWorkbook();
                // The format is chosen by extension alone, case-insensitively; any path not ending
                // in .pdf is written as an .xls workbook.
                PdfBase pdf = path.ToUpper().EndsWith(".PDF") ? new PdfBase(path) : null;
                pdf?.AddOnePageText(CurrentSelected.NodeName);
                foreach (CommBoardModel board in boards)
                {
                    // Each table starts with the header and a coupler row at slot "0", IDs as
                    // eight hex digits, e.g. ModuleID 2587 gives "0x00000A1B".
                    List<string[]> rows = new List<string[]> { header, new[] { "0", board.DisplayName, "0x" + board.ModuleID.ToString("X8"), board.Description } };
                    foreach (ModuleModel module in board.Modules)
                    {
                        rows.Add(new[] { module.SlotNum.ToString(), module.DisplayName, "0x" + module.ModuleID.ToString("X8"), module.Description });
                        // Submodule slots are written as module.sub, e.g. submodule 1 of slot 3
                        // gives "3.1".
                        rows.AddRange(module.SubModules.Select(s => new[] { module.SlotNum + "." + s.SlotNum, s.DisplayName, s.SubModuleIDString, s.Description }));
                    }
                    if (pdf != null)
                    {
                        pdf.AddParagraphName(board.DisplayName);
                        // Column widths stand in the ratio 1:3:2:4 for slot, name, ID and
                        // description.
                        var table = PdfHelper.CreatPdfTable(new float[] { 1, 3, 2, 4 }, 1);
                        foreach (string cell in rows[0])
                            table.AddColumnHeaderCell(cell);
                        // The remaining rows are flattened into one cell sequence; this lines up
                        // with the columns only because every row has exactly four cells.
                        foreach (string cell in rows.Skip(1).SelectMany(r => r))
                            table.AddCellText(cell);
                        pdf.AddTable(table);
                    }
                    else
                    {
                        // Sheets are named "1", "2", … in board order.
                        ISheet sheet = wb.CreateSheet((wb.NumberOfSheets + 1).ToString());
                        for (int r = 0; r < rows.Count; r++)
                        {
                            IRow row = sheet.CreateRow(r);
                            for (int c = 0; c < rows[r].Length; c++)
                                row.CreateCell(c).SetCellValue(rows[r][c]);
                        }
                    }
                }
                if (pdf != null)
                {
                    pdf.ExportPDF();
                }
                else
                {
                    // FileMode.Create overwrites an existing file at the path.
                    using (FileStream file = new FileStream(path, FileMode.Create))
                    {
                        wb.Write(file);
                    }
                }
                // Only reached when writing succeeded, so info receives just the paths that were
                // written.
                info.Report(path);
                if (open)
                {
                    // UseShellExecute opens the file in whatever application the system associates
                    // with its extension.
                    Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
                }
            }
            catch (Exception ex)
            {
                // Only the message goes to err; the stack trace is lost here.
                err.Report(ex.Message);
            }
            finally
            {
                busy.Report(false);
            }
        }
    }
}
