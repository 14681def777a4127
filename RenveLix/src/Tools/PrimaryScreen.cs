/*
 * Reads primary-screen metrics from Windows GDI through P/Invoke. Each static property gets the
 * screen device context with GetDC on a null window, queries one or two GetDeviceCaps indexes, and
 * releases the context with ReleaseDC before returning, so no handle is kept between calls.
 * HORZRES/VERTRES give the resolution as this process sees it, which Windows may scale, while
 * DESKTOPHORZRES/DESKTOPVERTRES give the actual desktop pixels. Both their ratio and LOGPIXELS
 * divided by 96 express the display scale factor.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace RenveLix.Tools
{
    public class PrimaryScreen
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PrimaryScreen()
        {
        }

        /// <summary>
        /// Passing IntPtr.Zero returns the DC for the entire screen, and each such DC has to be
        /// handed back with ReleaseDC.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetDC")]
        private static extern IntPtr GetDC(IntPtr ptr);

        [DllImport("gdi32.dll", EntryPoint = "GetDeviceCaps")]
        private static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        [DllImport("user32.dll", EntryPoint = "ReleaseDC")]
        private static extern IntPtr ReleaseDC(IntPtr hWnd, IntPtr hDc);

        /// <summary>
        /// 主螢幕工作區寬高
        /// </summary>
        public static System.Drawing.Size WorkingArea
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                try
                {
                    // The size comes from HORZRES and VERTRES, the screen resolution as reported
                    // to this process. The taskbar is not subtracted.
                    var dc = GetDC(IntPtr.Zero);
                    var primaryScreenWorkingArea = new System.Drawing.Size();
                    primaryScreenWorkingArea.Width = GetDeviceCaps(dc, (int)DeviceCap.HORZRES);
                    primaryScreenWorkingArea.Height = GetDeviceCaps(dc, (int)DeviceCap.VERTRES);
                    // ReleaseDC is given the same null window handle that GetDC was called with.
                    ReleaseDC(IntPtr.Zero, dc);
                    return primaryScreenWorkingArea;
                }
                catch
                {

                    throw;
                }
            }
        }

        /// <summary>
        /// 主螢幕dpi-X軸(device-independent pixel)
        /// </summary>
        public static int DpiX
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                try
                {

                    var dc = GetDC(IntPtr.Zero);
                    // LOGPIXELSX is the logical dots per inch, for example 96 at 100% scaling and
                    // 120 at 125%.
                    var primaryScreenDpiX = GetDeviceCaps(dc, (int)DeviceCap.LOGPIXELSX);
                    ReleaseDC(IntPtr.Zero, dc);
                    return primaryScreenDpiX;
                }
                catch
                {

                    throw;
                }
            }
        }

        /// <summary>
        /// 主螢幕dpi-Y軸(device-independent pixel)
        /// </summary>
        public static int DpiY
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                try
                {

                    var dc = GetDC(IntPtr.Zero);
                    var primaryScreenDpiY = GetDeviceCaps(dc, (int)DeviceCap.LOGPIXELSY);
                    ReleaseDC(IntPtr.Zero, dc);
                    return primaryScreenDpiY;
                }
                catch
                {

                    throw;
                }
            }
        }


        /// <summary>
        /// 主螢幕寬高
        /// </summary>
        public static System.Drawing.Size DESKTOP
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                try
                {

                    var dc = GetDC(IntPtr.Zero);
                    var desktop = new System.Drawing.Size();
                    // DESKTOPHORZRES and DESKTOPVERTRES report the real desktop resolution even
                    // when Windows scales HORZRES/VERTRES for this process.
                    desktop.Width = GetDeviceCaps(dc, (int)DeviceCap.DESKTOPHORZRES);
                    desktop.Height = GetDeviceCaps(dc, (int)DeviceCap.DESKTOPVERTRES);
                    ReleaseDC(IntPtr.Zero, dc);
                    return desktop;
                }
                catch
                {

                    throw;
                }
            }
        }

        /// <summary>
        /// 主螢幕dpi-X軸(device-independent pixel)
        /// </summary>
        public static double DipScaleX
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                try
                {

                    // Divides by 96, the DPI of 100% scaling, so 144 DPI gives 1.5 and 96 gives
                    // 1.0.
                    return DpiX / 96.0;
                }
                catch
                {

                    throw;
                }
            }
        }

        /// <summary>
        /// 主螢幕dpi-Y軸(device-independent pixel)
        /// </summary>
        public static double DipScaleY
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                try
                {

                    return DpiY / 96.0;
                }
                catch
                {

                    throw;
                }
            }
        }

        /// <summary>
        /// 主螢幕DPI-X/工作區-X
        /// </summary>
        public static float ScaleX
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                try
                {
                    var dc = GetDC(IntPtr.Zero);
                    var w = GetDeviceCaps(dc, (int)DeviceCap.DESKTOPHORZRES);
                    var dw = GetDeviceCaps(dc, (int)DeviceCap.HORZRES);
                    // The float cast makes the division fractional. For example, 1920 actual
                    // pixels over 1536 reported pixels gives 1.25; integer division would give 1.
                    var scaleX = (float)GetDeviceCaps(dc, (int)DeviceCap.DESKTOPHORZRES) / GetDeviceCaps(dc, (int)DeviceCap.HORZRES);
                    ReleaseDC(IntPtr.Zero, dc);
                    return scaleX;
                }
                catch
                {

                    throw;
                }
            }
        }

        /// <summary>
        /// 主螢幕DPI-Y/工作區-Y
        /// </summary>
        public static float ScaleY
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                try
                {
                    var dc = GetDC(IntPtr.Zero);
                    // The same ratio for height, for example 1080 / 864 = 1.25. A process that
                    // sees the true resolution gets 1.
                    var scaleY = (float)GetDeviceCaps(dc, (int)DeviceCap.DESKTOPVERTRES) / GetDeviceCaps(dc, (int)DeviceCap.VERTRES);
                    ReleaseDC(IntPtr.Zero, dc);
                    return scaleY;
                }
                catch
                {

                    throw;
                }
            }
        }
    }
}
