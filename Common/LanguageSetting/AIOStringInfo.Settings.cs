namespace LanguageSetting
{
    /// <summary>
    /// Texts of the firmware update, the settings and the about windows; the {n} placeholders are
    /// filled by the callers.
    /// </summary>
    public static partial class AIOStringInfo
    {
        // Firmware update: one module read from the station (slot, name, software version)
        public static string UpdateModuleRead { get; } = "Slot {0}: {1}, software {2}";
    }
}
