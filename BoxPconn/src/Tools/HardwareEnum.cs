namespace BoxPconn.Tools
{
    /// <summary>
    /// WMI classes queried by name.
    /// </summary>
    public enum HardwareEnum
    {
        Win32_PnPEntity,
    }
}
