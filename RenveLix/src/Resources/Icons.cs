namespace RenveLix
{
    /// <summary>
    /// Icons of the project tree.
    /// </summary>
    public static class Global
    {
        public static string Icon_CommBoard { get; } = "/Resources/Images/CommBoard.png";
    }

    /// <summary>
    /// Icons of the firmware-update tree.
    /// </summary>
    public static class ImageToken
    {
        public static string CmOr16 { get; } = "/Resources/Images/CommBoard.png";
        public static string DeviceClosedOr16 { get; } = "/Resources/Images/Module.png";
    }
}

namespace RenveLix.Properties
{
    /// <summary>
    /// Icons of the module catalogue. An unconfirmed module, such as a power module, takes the
    /// support icon, whose modules the module dialog checks against their allowed slots on add.
    /// </summary>
    public static class Resources
    {
        public static string Database { get; } = "/Resources/Images/Category.png";
        public static string Server { get; } = "/Resources/Images/Module.png";
        public static string None2 { get; } = "Images/icon_support.png";
    }
}

namespace LocalRes
{
    /// <summary>
    /// Icons of the submodule nodes and their menu.
    /// </summary>
    public static class Resources
    {
        public static string GetIcon_Submodule() { return "/Resources/Images/Submodule.png"; }
        public static string GetIcon_ImportFile_Dark() { return "/Resources/Images/Upload.png"; }
        public static string GetIcon_ExportFile_Dark() { return "/Resources/Images/Download.png"; }
        public static string GetIcon_Rename_Dark() { return "/Resources/Images/Rename.png"; }
        public static string GetIcon_Delete_Dark() { return "/Resources/Images/Delete.png"; }
        public static string GetIcon_Copy_Dark() { return "/Resources/Images/Copy.png"; }
        public static string GetIcon_Up_Dark() { return "/Resources/Images/Up.png"; }
        public static string GetIcon_Down_Dark() { return "/Resources/Images/Down.png"; }
        public static string GetIcon_Save_Dark() { return "/Resources/Images/Save.png"; }
    }
}
