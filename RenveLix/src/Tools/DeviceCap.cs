namespace RenveLix.Tools
{
    /// <summary>
    /// The GDI GetDeviceCaps indexes that PrimaryScreen reads.
    /// </summary>
    public enum DeviceCap
    {
        HORZRES = 8,
        VERTRES = 10,
        LOGPIXELSX = 88,
        LOGPIXELSY = 90,
        DESKTOPVERTRES = 117,
        DESKTOPHORZRES = 118,
    }
}
