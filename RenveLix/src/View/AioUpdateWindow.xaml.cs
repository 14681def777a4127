/*
 * Code-behind that forwards user input from a maximized window to its AIoUpdateViewModel data
 * context. Dropped files arrive through an ElevatedFileDroper hooked to the native window handle
 * and reach the view model as one newline-joined string. Check-box cells in the grid toggle a
 * row's WhileDown flag. The Advanced button and repeated command executions open a
 * HigherOperationWindow, whose password either sets admin mode or, if it matches the configured
 * force-update password, switches the operation type to forced update. Exporting writes the
 * uploaded module list to a styled .xls sheet and then opens it.
 */
using System;
using System.Linq;
using System.IO;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Forms;
using IUpdateLib;
using NPOI.HPSF;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using System.Windows.Interop;
using System.ComponentModel;
using RenveLix.Tools;
using RenveLix.ViewModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using MessageBox = System.Windows.MessageBox;
using UserControl = System.Windows.Controls.UserControl;
using TreeView = System.Windows.Controls.TreeView;
using Button = System.Windows.Controls.Button;
using TextBox = System.Windows.Controls.TextBox;
using LanguageSetting;
using RenveLix.Controls;
namespace RenveLix.View
{
    public partial class AioUpdateWindow
    {


        public AioUpdateWindow()
        {
            
              InitializeComponent();
            // The dropper needs a native window handle, which exists only once SourceInitialized
            // fires, so the hook is attached there rather than in the constructor. Closing the
            // window removes the hook again.
            var droper =  new ElevatedFileDroper();
            this.SourceInitialized += (sender, e) =>
            {
                var helper = new WindowInteropHelper(this);
                droper.HwndSource = HwndSource.FromHwnd(helper.Handle);
                droper.AddHook();
            };
            this.Closing += (sender, e) => droper.RemoveHook();
            droper.DragDrop+= (sender, e) =>
            {
                  // Each drop hands the view model all dropped paths in one call, joined by
                  // newlines. If the data context is not an AIoUpdateViewModel, the drop is
                  // ignored.
                  var vm = this.DataContext as AIoUpdateViewModel;
                  if (vm != null)
                      vm.AddPath(String.Join(Environment.NewLine, droper.DropFilePaths));
            };
            
            dataGrid.CurrentCellChanged += dataGridCurrentCellChanged;
            Advanced.Click += AdvancedClick;
            this.WindowState = WindowState.Maximized;
            // Sends an empty string under the GenerateNotationMessage.ToDevice token through the
            // MVVM Light default messenger, so any recipient registered for that token is notified
            // when the window is built.
            Messenger.Default.Send(string.Empty, GenerateNotationMessage.ToDevice);

            
        }

        /// <summary>
        /// Acts as a toggle. When the view model is already in admin mode, it calls SetAdmin with
        /// an empty string and stops. Otherwise it asks for a password in a modal
        /// HigherOperationWindow and passes that password to SetAdmin. Errors from either call
        /// appear in a message box owned by this window. If the first block throws, the message is
        /// shown and the method still goes on to open the dialog.
        /// </summary>
        private void AdvancedClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var current = this.DataContext as AIoUpdateViewModel;
                if (current != null && current.IsAdmin)
                {
                    current.SetAdmin("");
                    return;
                }
            }catch(Exception ex)
            {
                MessageBox.Show(this,ex.Message);
            }
            var window = new HigherOperationWindow() { Owner = this };
            if (window.ShowDialog()==true)
            {
               var aiomodel=  this.DataContext as AIoUpdateViewModel;
                if (aiomodel!=null)
                {
                    try
                    {
                        aiomodel.SetAdmin(window.Password);
                    }
                    catch(Exception ex)
                    {
                        MessageBox.Show(this,ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Fires when the grid's current cell moves. Whenever the new current cell is in a
        /// check-box column, WhileDown on that row's AioModuleInfo is flipped in code; for example,
        /// false becomes true on the first move into the column.
        /// </summary>
        private void dataGridCurrentCellChanged(object sender, EventArgs e)
        {
            if (dataGrid.CurrentCell.Column is DataGridCheckBoxColumn)
            {
                var data=dataGrid.CurrentItem as AioModuleInfo;
                data.WhileDown = !data.WhileDown;
            }   
        }
        /// <summary>
        /// This handler and CanExecute1 report their bound commands as always executable, whatever
        /// the window's state.
        /// </summary>
        private void CommandBinding_CanExecute2(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void CommandBinding_CanExecute1(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        /// <summary>
        /// Execution counters for the two password-dialog handlers. Each counter is reset only when
        /// its threshold is reached and the dialog has closed, so executions accumulate with no
        /// time limit.
        /// </summary>
        private int _ctrlOCount = 0;
        private int _ctrlDCount = 0;
        /// <summary>
        /// Opens the password dialog on every third execution. Counts 1 and 2 do nothing; count 3
        /// shows the dialog and then resets to 0, whether the dialog was accepted or cancelled. An
        /// accepted password goes to SetAdmin, the same path as AdvancedClick but without the
        /// toggle-off step.
        /// </summary>
        private void ControloClick(object sender,ExecutedRoutedEventArgs e)
        {
            _ctrlOCount++;
            if (_ctrlOCount >= 3)
            {
                var window = new HigherOperationWindow() { Owner = this };
                if (window.ShowDialog() == true)
                {
                    var aiomodel = this.DataContext as AIoUpdateViewModel;
                    if (aiomodel != null)
                    {
                        try
                        {
                            aiomodel.SetAdmin(window.Password);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(this, ex.Message);
                        }
                    }
                }
                _ctrlOCount = 0;
            }
        }
        /// <summary>
        /// Uses the same counting scheme with a threshold of five. An accepted password is compared
        /// with GloableConfigManager's ForceUpdatePassword by ordinal, case-sensitive string
        /// equality. On a match the view model's OperationType becomes ForceUpdate; otherwise an
        /// error box is shown and nothing changes.
        /// </summary>
        private void ControlDClick(object sender, ExecutedRoutedEventArgs e)
        {
            _ctrlDCount++;
            if (_ctrlDCount>=5)
            {
                var window = new HigherOperationWindow() {Owner = this};
                window.Title = "升级模式";
                if ((bool) window.ShowDialog())
                {
                    if (window.Password.Equals(GloableConfigManager.Instance.ForceUpdatePassword))
                    {
                        var data = this.DataContext as AIoUpdateViewModel;
                        if (data != null)
                        {
                            data.OperationType = OperationType.ForceUpdate;
                        }
                    }
                    else
                    {
                        MessageBox.Show("密码错误");
                    }
                }
                _ctrlDCount = 0;
            }
        }
        /// <summary>
        /// A right-click walks up the visual tree from the element actually hit to its enclosing
        /// TreeViewItem and focuses that item. Handled is set only when an item was found, which
        /// stops further routing of the press.
        /// </summary>
        private void TreeViewItem_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            var item = VisualUpwardSearch<TreeViewItem>(e.OriginalSource as DependencyObject) as TreeViewItem;
            if (item != null)
            {
                item.Focus();
                e.Handled = true;
            }            
        }
        
        /// <summary>
        /// Returns the nearest ancestor whose runtime type is exactly T, starting with source
        /// itself, or null once the root is passed without a match. Because the type comparison is
        /// exact, subclasses of T are skipped.
        /// </summary>
        private static DependencyObject VisualUpwardSearch<T>(DependencyObject source)
        {
            while (source != null && source.GetType() != typeof(T))
            {
                source = System.Windows.Media.VisualTreeHelper.GetParent(source);
            }

            return source;
        }
                
        /// <summary>
        /// Accepts drag-over on the path text box with the Copy effect. Marking the event handled
        /// in the preview phase keeps the TextBox's own text drag handling from replacing that
        /// effect.
        /// </summary>
        private void TboxFilePath_PreviewDragOver(object sender, System.Windows.DragEventArgs e)
        {
            e.Effects = System.Windows.DragDropEffects.Copy;
            e.Handled = true;
        }
        
        /// <summary>
        /// Lets an ICleanup view model release its resources before base.OnClosing raises the
        /// Closing event, so cleanup runs ahead of the handler that removes the drop hook.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (DataContext is ICleanup)
            {
                (DataContext as ICleanup).Cleanup();
            }
            base.OnClosing(e);
        }

        /// <summary>
        /// Pushes a TextBox's Text into its bound source on every key release. The view model
        /// therefore sees typed text at once, instead of when the box loses focus, which is the
        /// default trigger for TextBox.Text.
        /// </summary>
        private void OnKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (sender is TextBox)
            {
                TextBox tb = sender as TextBox;
                BindingExpression be = tb.GetBindingExpression(TextBox.TextProperty);
                be.UpdateSource();
            }
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Exports the view model's UpLoadModuleInfos to an .xls file chosen by the user. Row 0
        /// holds a merged title, row 1 the ten column headers, and each module gets one row from
        /// row 2 on. After writing, the file opens in its associated application through the shell.
        /// A null or empty list shows the NoDeviceInfo error instead.
        /// </summary>
        private void BtnExport_Click(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as AIoUpdateViewModel;
            if (vm != null)
            {
                if (vm.UpLoadModuleInfos!=null&&vm.UpLoadModuleInfos.Count>0)
                {
                var saveFileDialog = new Microsoft.Win32.SaveFileDialog();
                // The suggested name is the ModuleUpdate_UpdateDeviceInfo text followed by the
                // current time to the minute as twelve digits (year, month, day, hour, minute).
                // DefaultExt adds the .xls extension.
                saveFileDialog.FileName = AIOStringInfo.ModuleUpdate_UpdateDeviceInfo + DateTime.Now.ToString("yyyyMMddHHmm");
                saveFileDialog.DefaultExt = ".xls";
                    saveFileDialog.InitialDirectory = System.AppDomain.CurrentDomain.BaseDirectory;
                    saveFileDialog.Filter = "excel文档(.xls)|*.xls";
                    if (saveFileDialog.ShowDialog() == true)
                    {
                        var Mybook = new HSSFWorkbook();
                        DocumentSummaryInformation dsi = PropertySetFactory.CreateDocumentSummaryInformation();
                        dsi.Company = "";
                        SummaryInformation si = PropertySetFactory.CreateSummaryInformation();
                        si.Subject = "";
                        Mybook.DocumentSummaryInformation = dsi;
                        Mybook.SummaryInformation = si;

                        //标题行样式 
                        ICellStyle style1 = Mybook.CreateCellStyle();
                        style1.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;
                        style1.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
                        IFont font1 = Mybook.CreateFont();
                        font1.FontHeightInPoints = 15;
                        font1.IsBold = true;
                        style1.SetFont(font1);
                        style1.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
                        style1.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
                        style1.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
                        style1.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;

                        //列头样式
                        ICellStyle style2 = Mybook.CreateCellStyle();
                        style2.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;
                        style2.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
                        style2.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
                        style2.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
                        style2.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
                        style2.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
                        // Header cells get a solid gold fill; the SolidForeground pattern is what
                        // makes the foreground colour show as a fill.
                        style2.FillForegroundColor = NPOI.HSSF.Util.HSSFColor.Gold.Index;
                        style2.FillPattern = NPOI.SS.UserModel.FillPattern.SolidForeground;

                        IFont font2 = Mybook.CreateFont();
                        font2.FontHeightInPoints = 12;
                        font2.IsBold = true;
                        style2.SetFont(font2);

                        //行单元格样式
                        style1.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
                        style1.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
                        style1.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
                        style1.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;

                        // Data cell style: centred, 10-point regular font and thin borders, so
                        // every exported value has grid lines around it.
                        ICellStyle datastyle = Mybook.CreateCellStyle();
                        datastyle.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;
                        datastyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
                        IFont font3 = Mybook.CreateFont();
                        font3.FontHeightInPoints = 10;
                        font3.IsBold = false;
                        datastyle.SetFont(font3);
                        datastyle.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
                        datastyle.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
                        datastyle.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
                        datastyle.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;


                        string sheet1 = LanguageSetting.AIOStringInfo.ModuleUpdate_UpdateDeviceInfo;
                        //填充数据
                        var sheet = Mybook.CreateSheet(sheet1) as HSSFSheet;
                        int RowCount = 1;
                        // Widths are in 1/256ths of a character, so 20 * 256 gives room for about
                        // 20 characters. Column 1, the module name, is the widest at 50.
                        sheet.SetColumnWidth(0, 20 * 256);
                        sheet.SetColumnWidth(1, 50 * 256);
                        sheet.SetColumnWidth(2, 20 * 256);
                        sheet.SetColumnWidth(3, 40 * 256);
                        sheet.SetColumnWidth(4, 15 * 256);
                        sheet.SetColumnWidth(5, 15 * 256);
                        sheet.SetColumnWidth(6, 20 * 256);
                        sheet.SetColumnWidth(7, 15 * 256);
                        sheet.SetColumnWidth(8, 20 * 256);
                        sheet.SetColumnWidth(9, 30 * 256);

                        CellRangeAddress rang = new CellRangeAddress(0, 0, 0, 9);

                        sheet.AddMergedRegion(rang);
                        //加载表头
                        ICell cell1 = sheet.CreateRow(0).CreateCell(0);//第1行第1列
                        cell1.CellStyle = style1;
                        cell1.SetCellValue(sheet1);

                        // Cells 1 to 9 of the title row are created only to carry style1, so the
                        // merged title area has borders across its full width. No values are
                        // written to them.
                        cell1 = sheet.GetRow(0).CreateCell(1);//第1行第2列
                        cell1.CellStyle = style1;
                        cell1 = sheet.GetRow(0).CreateCell(2);//第1行第3列
                        cell1.CellStyle = style1;

                        cell1 = sheet.GetRow(0).CreateCell(3);//第1行第4列
                        cell1.CellStyle = style1;

                        cell1 = sheet.GetRow(0).CreateCell(4);//第1行第5列
                        cell1.CellStyle = style1;

                        cell1 = sheet.GetRow(0).CreateCell(5);//第1行第6列
                        cell1.CellStyle = style1;

                        cell1 = sheet.GetRow(0).CreateCell(6);//第1行第7列
                        cell1.CellStyle = style1;

                        cell1 = sheet.GetRow(0).CreateCell(7);//第1行第8列
                        cell1.CellStyle = style1;

                        cell1 = sheet.GetRow(0).CreateCell(8);//第1行第9列
                        cell1.CellStyle = style1;

                        cell1 = sheet.GetRow(0).CreateCell(9);//第1行第10列
                        cell1.CellStyle = style1;

                        // Header row with one AIOStringInfo label per column, in the same order as
                        // the values written for each module below.
                        cell1 = sheet.CreateRow(1).CreateCell(0);//第2行第1列
                        cell1.CellStyle = style2;
                        cell1.SetCellValue(LanguageSetting.AIOStringInfo.AioBox_SlotNum);
                        cell1 = sheet.GetRow(1).CreateCell(1);
                        cell1.CellStyle = style2;
                        cell1.SetCellValue(LanguageSetting.AIOStringInfo.AIOBoxBase_Name);
                        cell1 = sheet.GetRow(1).CreateCell(2);
                        cell1.CellStyle = style2;
                        cell1.SetCellValue(LanguageSetting.AIOStringInfo.AIOBoxBase_ID);
                        cell1 = sheet.GetRow(1).CreateCell(3);
                        cell1.CellStyle = style2;
                        cell1.SetCellValue(LanguageSetting.AIOStringInfo.AioBox_HardwareNum);
                        cell1 = sheet.GetRow(1).CreateCell(4);
                        cell1.CellStyle = style2;
                        cell1.SetCellValue(LanguageSetting.AIOStringInfo.AioBox_HardwareVersion);
                        cell1 = sheet.GetRow(1).CreateCell(5);
                        cell1.CellStyle = style2;
                        cell1.SetCellValue(LanguageSetting.AIOStringInfo.AioBox_SoftwareVersion);
                        cell1 = sheet.GetRow(1).CreateCell(6);
                        cell1.CellStyle = style2;
                        cell1.SetCellValue(LanguageSetting.AIOStringInfo.AioBox_SoftwareDate);
                        cell1 = sheet.GetRow(1).CreateCell(7);
                        cell1.CellStyle = style2;
                        cell1.SetCellValue(LanguageSetting.AIOStringInfo.AioBox_IAP_SoftwareVersion);
                        cell1 = sheet.GetRow(1).CreateCell(8);
                        cell1.CellStyle = style2;
                        cell1.SetCellValue(LanguageSetting.AIOStringInfo.AioBox_IAP_SoftwareDate);
                        cell1 = sheet.GetRow(1).CreateCell(9);
                        cell1.CellStyle = style2;
                        cell1.SetCellValue(LanguageSetting.AIOStringInfo.MACAddress);

                        // Freezes the first two rows, title and headers, so they stay visible
                        // while scrolling. The split and the first visible lower row are both at
                        // row index 2.
                        sheet.CreateFreezePane(0, 2, 0, 2);

                        // RowCount starts at 1 and is increased before each write. The first
                        // module therefore goes to row 2, and with three modules the last goes to
                        // row 4.
                        foreach (var thiresult in vm.UpLoadModuleInfos)
                        {
                            RowCount++;
                            cell1 = sheet.CreateRow(RowCount).CreateCell(0);
                            cell1.CellStyle = datastyle;
                            cell1.SetCellValue(thiresult.SlotNumberString);
                            cell1 = sheet.GetRow(RowCount).CreateCell(1);
                            cell1.CellStyle = datastyle;
                            cell1.SetCellValue(thiresult.ModuleName);
                            cell1 = sheet.GetRow(RowCount).CreateCell(2);
                            cell1.CellStyle = datastyle;
                            cell1.SetCellValue(thiresult.ModuleIDString);
                            cell1 = sheet.GetRow(RowCount).CreateCell(3);
                            cell1.CellStyle = datastyle;
                            cell1.SetCellValue(thiresult.ModuleHardwareNumber);
                            cell1 = sheet.GetRow(RowCount).CreateCell(4);
                            cell1.CellStyle = datastyle;
                            cell1.SetCellValue(thiresult.ModuleHardwareVersion);
                            cell1 = sheet.GetRow(RowCount).CreateCell(5);
                            cell1.CellStyle = datastyle;
                            cell1.SetCellValue(thiresult.ModuleSoftwareVersion);
                            cell1 = sheet.GetRow(RowCount).CreateCell(6);
                            cell1.CellStyle = datastyle;
                            cell1.SetCellValue(thiresult.ModuleSoftwareDate);
                            cell1 = sheet.GetRow(RowCount).CreateCell(7);
                            cell1.CellStyle = datastyle;
                            cell1.SetCellValue(thiresult.ModuleIAPVersion);
                            cell1 = sheet.GetRow(RowCount).CreateCell(8);
                            cell1.CellStyle = datastyle;
                            cell1.SetCellValue(thiresult.ModuleIAPDate);
                            cell1 = sheet.GetRow(RowCount).CreateCell(9);
                            cell1.CellStyle = datastyle;
                            cell1.SetCellValue(thiresult.ModuleMACString);
                        }


                        // FileMode.Create replaces any existing file of the same name. The stream
                        // is closed before the file is handed to the shell to open.
                        FileStream files = new FileStream(saveFileDialog.FileName, FileMode.Create);
                        Mybook.Write(files);
                        files.Close();
                        Process.Start(new ProcessStartInfo(saveFileDialog.FileName) { UseShellExecute = true });                
                    }

                }
                else
                {
                    AIOMessage.Send(new Messages.ShowErrorMessageCommand(AIOStringInfo.NoDeviceInfo));
                }
            }
                
                
            
            
        }

     
    }
   
}
