/*
 * Receives files dropped from Explorer through the Win32 WM_DROPFILES message rather than WPF drag
 * and drop. AddHook needs HwndSource set first: it lets the drop messages through the window's
 * message filter, registers the window as a drop target and installs WndProc, and RemoveHook takes
 * the hook out again. On a drop, WndProc reads every path, releases the drop handle, stores the
 * paths and only then raises DragDrop, so handlers read the new DropFilePaths.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Interop;

namespace RenveLix.View
{
    /// <summary>
    /// Takes files dropped from Explorer on a window, also when the program runs elevated and
    /// Windows blocks ordinary drag and drop: the window accepts WM_DROPFILES and the hook reads
    /// the dropped paths.
    /// </summary>
    public class ElevatedFileDroper
    {
        private const uint WM_DROPFILES = 0x0233;
        private const uint WM_COPYDATA = 0x004A;
        private const uint WM_COPYGLOBALDATA = 0x0049;
        private const uint MSGFLT_ALLOW = 1;

        public HwndSource HwndSource { get; set; }

        /// <summary>
        /// Starts as an empty array, not null, so it can be read before any drop.
        /// </summary>
        public string[] DropFilePaths { get; private set; } = new string[0];

        public event EventHandler DragDrop;

        public void AddHook()
        {
            // An elevated window filters out these messages from processes of lower integrity such
            // as Explorer; allowing all three lets a drop reach it.
            ChangeWindowMessageFilterEx(HwndSource.Handle, WM_DROPFILES, MSGFLT_ALLOW, IntPtr.Zero);
            ChangeWindowMessageFilterEx(HwndSource.Handle, WM_COPYDATA, MSGFLT_ALLOW, IntPtr.Zero);
            ChangeWindowMessageFilterEx(HwndSource.Handle, WM_COPYGLOBALDATA, MSGFLT_ALLOW, IntPtr.Zero);
            DragAcceptFiles(HwndSource.Handle, true);
            HwndSource.AddHook(WndProc);
        }

        public void RemoveHook()
        {
            HwndSource?.RemoveHook(WndProc);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_DROPFILES)
            {
                // An index of 0xFFFFFFFF makes DragQueryFile return the number of dropped files
                // instead of copying a path.
                uint count = DragQueryFile(wParam, 0xFFFFFFFF, null, 0);
                string[] paths = new string[count];
                for (uint i = 0; i < count; i++)
                {
                    // A path longer than the buffer is cut to fit, the last slot going to the
                    // terminating null.
                    StringBuilder path = new StringBuilder(1024);
                    DragQueryFile(wParam, i, path, path.Capacity);
                    paths[i] = path.ToString();
                }
                // Releases the drop handle, so it must come after every path has been read.
                DragFinish(wParam);
                DropFilePaths = paths;
                DragDrop?.Invoke(this, EventArgs.Empty);
                // Marks the message as handled so WPF does not process it further.
                handled = true;
            }
            return IntPtr.Zero;
        }

        [DllImport("shell32.dll")]
        private static extern void DragAcceptFiles(IntPtr hWnd, bool fAccept);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern uint DragQueryFile(IntPtr hDrop, uint iFile, StringBuilder lpszFile, int cch);

        [DllImport("shell32.dll")]
        private static extern void DragFinish(IntPtr hDrop);

        [DllImport("user32.dll")]
        private static extern bool ChangeWindowMessageFilterEx(IntPtr hWnd, uint message, uint action, IntPtr pChangeFilterStruct);
    }
}
