namespace RenveLix.ViewModel
{
    /// <summary>
    /// Protocol names (as CommBoardModel.UpdateItemAddress compares them, lower case), text pieces
    /// and file extensions of the address-map export.
    /// </summary>
    public static class StringConstants
    {
        public const string PROTOCOL_TITLE16 = "e1网关";
        public const string PROTOCOL_TITLE17 = "e2网关";
        public const string PROTOCOL_TITLE18 = "e3网关";
        public const string PROTOCOL_TITLE19 = "e3主站";
        public const string PROTOCOL_TITLE20 = "e3从站";
        public const string PROTOCOL_TITLE21 = "e2ma";
        public const string PROTOCOL_TITLE22 = "e2mb";
        public const string PROTOCOL_TITLE23 = "e1ma";
        public const string PROTOCOL_TITLE24 = "codesys从站";

        /// <summary>
        /// The hex format of an address.
        /// </summary>
        public const string PROTOCOL_CONTENT14 = "X4";
        public const string PROTOCOL_CONTENT36 = "(";
        public const string PROTOCOL_CONTENT37 = ")";
        public const string PROTOCOL_CONTENT38 = "\r\n";
        public const string PROTOCOL_CONTENT39 = "0x";
        public const string PROTOCOL_CONTENT40 = ", ";
        public const string PROTOCOL_CONTENT41 = "0";
        public const string PROTOCOL_CONTENT42 = "%IX";
        public const string PROTOCOL_CONTENT43 = "%IW";
        public const string PROTOCOL_CONTENT44 = ", ";
        public const string PROTOCOL_CONTENT45 = "%QW";
        public const string PROTOCOL_CONTENT46 = "%QX";
        public const string PROTOCOL_CONTENT47 = ": ";

        /// <summary>
        /// The extensions (upper case) of the text map and the workbook.
        /// </summary>
        public const string ExcelExtension_xlsx = ".TXT";
        public const string ExcelExtension_xls = ".XLS";

        /// <summary>
        /// The settings' code of Chinese, and the address formats chosen in the map's headers.
        /// </summary>
        public const string CN = "CN";
        public const string CharO = "Oct";
        public const string CharD = "Dec";
    }

    /// <summary>
    /// The extensions of a saved project and of one saved station (lower case, with the dot).
    /// </summary>
    public static class Constant
    {
        public const string ProjectExtension = ".aiop";
        public const string ModuleExtension = ".box";
    }

    /// <summary>
    /// Tokens of the messages that refresh the menus and the picture panes.
    /// </summary>
    public static class AIOCommand
    {
        public const string UpdataMenu = "UpdataMenu";
    }

    public static class NotificationMessages
    {
        public const string ImageCopyChanged = AIOCommand.UpdataMenu;
        public const string ImageChanged = LanguageSetting.RenveLixVMNotify.ImageViewVMPropertyUpdate;
        public const string InstallInfoChanged = "OnImageVMPropertyUpdate";

        public static string GetPropertyName(string message)
        {
            return message;
        }
    }

    /// <summary>
    /// Token the firmware-update window sends when it opens.
    /// </summary>
    public static class GenerateNotationMessage
    {
        public const string ToDevice = "ToDevice";
    }
}

namespace LanguageSetting
{
    /// <summary>
    /// Token of the module-information pane.
    /// </summary>
    public static class RenveLixVMNotify
    {
        public const string ImageViewVMPropertyUpdate = "ImageViewVMPropertyUpdate";
    }
}
