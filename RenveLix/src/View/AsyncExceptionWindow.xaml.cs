/*
 * Keeps at most one topmost AsyncExceptionWindow alive. GetInstance creates the window under a
 * lock, and its Closed handler clears the shared field so the next call builds a fresh one. The
 * hyperlink opens AIOStringInfo.WebSite through the shell.
 */
using System.Diagnostics;
using System.Windows;
using RenveLix.Controls;
using LanguageSetting;

namespace RenveLix.View
{
    public partial class AsyncExceptionWindow
    {
        private static AsyncExceptionWindow _asyncExceptionWindow = null;
        private static readonly object _lockObj = new object();

        /// <summary>
        /// Private, so instances come only from GetInstance.
        /// </summary>
        private AsyncExceptionWindow()
        {
            InitializeComponent();
            Topmost = true;
        }

        public static AsyncExceptionWindow GetInstance()
        {
            lock (_lockObj)
            {
                if (_asyncExceptionWindow == null)
                {
                    _asyncExceptionWindow = new AsyncExceptionWindow();
                    _asyncExceptionWindow.Closed += (s,e)=> { _asyncExceptionWindow = null; };//关闭后释放资源
                }
                return _asyncExceptionWindow;
            }
        }

        private void BlogHl_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo(AIOStringInfo.WebSite) { UseShellExecute = true });
        }
    }
}
