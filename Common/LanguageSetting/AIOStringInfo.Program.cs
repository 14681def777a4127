/*
 * Holds the program's English texts as read-only static properties, grouped by topic. Some of them
 * are composite format strings whose numbered slots the caller supplies in the order the text
 * shows. The values are fixed when the type is initialized and cannot be replaced at run time.
 */
namespace LanguageSetting
{
    /// <summary>
    /// Texts of the configuration program (RenveLix); the {n} placeholders are filled by the callers.
    /// </summary>
    public static partial class AIOStringInfo
    {
        // General
        public static string Tips { get; } = "Note";
        public static string WhetherToContinue { get; } = "Continue anyway?";
        /// <summary>
        /// Ends with a colon so the caller can append what was deleted.
        /// </summary>
        public static string LoggingClean { get; } = "Old log files deleted:";
        public static string ErrCanNotLoadStringInfo { get; } = "The string table could not be loaded";
        /// <summary>
        /// {0} names the language file that failed to load.
        /// </summary>
        public static string ErrCanNotLoadLanguageFile { get; } = "The language file {0} could not be loaded";
        public static string SerialPort { get; } = "Serial port";
        public static string Ethernet { get; } = "Ethernet";
        public static string NotSupportTCPConfig { get; } = "This coupler cannot be configured over Ethernet";
        public static string ErrDeviceIsNotOpen { get; } = "The link to the station is not open";

        // Station rules
        public static string ErrModuleNotFound { get; } = "Module {0} is not in the device description";
        public static string CouplerNotSupport { get; } = "The coupler does not support this module";
        public static string ModuleNotSupport { get; } = "The module does not support this submodule";
        /// <summary>
        /// {0} is the slot that was tried and {1} lists the allowed slots; Subslot_overrun fills
        /// the same two slots for subslots.
        /// </summary>
        public static string Slot_overrun { get; } = "Slot {0} is not allowed; allowed slots: {1}";
        public static string Subslot_overrun { get; } = "Subslot {0} is not allowed; allowed subslots: {1}";
        /// <summary>
        /// Four slots in order: the source slot, the module in it, the target slot, and the allowed
        /// slots.
        /// </summary>
        public static string Slot_CantMoveTo { get; } = "The module in slot {0} ({1}) cannot move to slot {2}; allowed slots: {3}";
        public static string Subslot_CantMoveTo { get; } = "The submodule in subslot {0} ({1}) cannot move to subslot {2}; allowed subslots: {3}";
        public static string NeedPowerModule { get; } = "A power module is needed after slot {0}";
        /// <summary>
        /// Phrased as a question, so it fits a yes/no prompt, unlike NeedPowerModule.
        /// </summary>
        public static string NeedPowerModuleContinue { get; } = "A power module is needed at module {0}. Continue anyway?";

        // Station checks
        public static string ConsistencyChecking { get; } = "Checking the station against the project";
        public static string ErrModuleStruct { get; } = "The station does not match the project";
        /// <summary>
        /// The station's count comes first and the project's second.
        /// </summary>
        public static string SubModuleCountNotMatch { get; } = "Submodule count: {0} on the station, {1} in the project";
        public static string SlotNoModule { get; } = "The project has no module at {0}";

        // Data
        public static string DataTypeError { get; } = "{0}: unknown data type {1}";
        /// <summary>
        /// {0} is the type name and {1} its size in bytes.
        /// </summary>
        public static string ErrDataTypeLenth { get; } = "Data type {0} takes {1} bytes";
        public static string ErrDataValueRange { get; } = "Allowed values: {0} ({1})";
        public static string Integer { get; } = "integer";
        public static string Float { get; } = "floating point";

        // Upload and download
        public static string StartUpload { get; } = "Upload started";
        public static string UploadFinish { get; } = "Upload finished";
        public static string UploadModuleFunctionData { get; } = "Reading the function data {0} failed";
        public static string StartDownloadFunction { get; } = "Writing the function data";
        /// <summary>
        /// {0} follows "data" with no space, so any suffix must bring its own separator.
        /// </summary>
        public static string DownloadModuleConfigData { get; } = "Writing the configuration data{0}";
        public static string DownloadFinish { get; } = "Download finished";
        public static string MsgConfigDownloadAndRestart { get; } = "Configuration written; the station restarts";
        public static string MsgDownloadConfigSuccess { get; } = "Configuration written";
        public static string MsgProcessDataDownloadSuccess { get; } = "Outputs written";
    }
}
