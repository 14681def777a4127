/*
 * Keeps the texts of the windows, menus, dialogs and view messages as get-only static properties
 * whose initializers run once, so no code can replace a text at run time and every caller reads
 * the same string. The groups follow the parts of the program that show them: labels, menus,
 * project files, names, start and settings, online work, module dialogs, information pane,
 * exports, firmware update and support. A text with {n} needs the caller to supply a value for
 * every index it holds, e.g. three values for AddSlot_CantMoveTo.
 */
namespace LanguageSetting
{
    /// <summary>
    /// Texts of the program's windows and view models (RenveLix); the {n} placeholders are filled by
    /// the callers.
    /// </summary>
    public static partial class AIOStringInfo
    {
        // Pieces of labels
        public static string Colon { get; } = ": ";
        public static string Online { get; } = "Online";
        /// <summary>
        /// Commboard and Adapter name the same thing in two forms: Commboard is capitalised for the
        /// start of a label, while Adapter, like Module, is lower case for use inside a sentence.
        /// </summary>
        public static string Commboard { get; } = "Coupler";
        public static string Module { get; } = "module";
        public static string Adapter { get; } = "coupler";
        public static string Input { get; } = "Input";
        public static string Output { get; } = "Output";
        public static string Caption { get; } = "Note";
        public static string Attention { get; } = "Attention";

        // Menus and toolbar
        public static string New_Project { get; } = "New project";
        /// <summary>
        /// The short form of the save text; SaveTheProject is the longer one, and ExportDB holds
        /// that same longer text.
        /// </summary>
        public static string SaveProject { get; } = "Save";
        public static string SaveTheProject { get; } = "Save the project";
        public static string SearchDevice { get; } = "Search devices";
        public static string MainMenuOnlineUpdate { get; } = "Firmware update";
        public static string NewBoxIo { get; } = "New coupler";
        public static string Rename { get; } = "Rename";
        public static string Copy { get; } = "Copy";
        public static string Paste { get; } = "Paste";
        public static string Up { get; } = "Move up";
        public static string Down { get; } = "Move down";
        public static string SaveMap { get; } = "Export the address map";
        public static string ExportDocument { get; } = "Export the document";
        public static string ExportEDS { get; } = "Export the EDS file";
        public static string ExportDB { get; } = "Save the project";
        /// <summary>
        /// Holds the same text as MsgModuleManage, so changing only one of them leaves the two
        /// showing different words.
        /// </summary>
        public static string CommBoardCMD_AddModule { get; } = "Configure modules";
        public static string CommboardConnect { get; } = "Go online";
        public static string CommboardDisConnect { get; } = "Go offline";
        public static string CommboardUploadConfig { get; } = "Upload";
        public static string CommboardDownloadConfig { get; } = "Download";
        public static string CommboardDelete { get; } = "Delete";
        public static string ModuleUploadConfig { get; } = "Upload parameters";
        public static string ModuleDownloadConfig { get; } = "Download parameters";
        public static string SubModuleManage { get; } = "Configure submodules";
        public static string MsgModuleManage { get; } = "Configure modules";
        public static string DPConfig { get; } = "DP configuration";
        public static string InstallDP { get; } = "Please install the DP configuration tool first";

        // Project files
        public static string OpenProjectFileCaption { get; } = "Project file";
        /// <summary>
        /// A file dialog filter is made of pairs, a shown description and a pattern, all separated
        /// by "|". Here there are two pairs, so opening offers project (.aiop) and station (.box)
        /// files, while SaveFileFilter has one pair and so saves only .aiop files.
        /// </summary>
        public static string OpenFileFilter { get; } = "Project files (*.aiop)|*.aiop|Station files (*.box)|*.box";
        public static string SaveFileFilter { get; } = "Project files (*.aiop)|*.aiop";
        public static string DefaultProjectFileName { get; } = "Project";
        /// <summary>
        /// {0} takes the project's name here; in MsgProjectSave and MsgProjectSaveAll it takes the
        /// path the project was saved to.
        /// </summary>
        public static string MsgProjectLoad { get; } = "Project {0} loaded";
        public static string MsgProjectSave { get; } = "Project saved to {0}";
        public static string MsgProjectSaveAll { get; } = "All projects saved to {0}";
        public static string MsgDeleteProject { get; } = "Project {0} closed";
        public static string MsgCreateModule { get; } = "Coupler {0} added";
        public static string NoProject { get; } = "No project was copied";
        public static string NoCommBoard { get; } = "No coupler was copied";
        public static string NoModule { get; } = "No module was copied";
        public static string NoSubmodule { get; } = "No submodule was copied";
        /// <summary>
        /// A question whose {0} names the item to delete.
        /// </summary>
        public static string DoDelete { get; } = "Delete {0}?";
        /// <summary>
        /// Three refusals for an online coupler: a project holding one cannot be closed, and the
        /// coupler itself cannot be deleted or copied.
        /// </summary>
        public static string ErrDeleteOneway { get; } = "A project with an online coupler cannot be closed";
        public static string NotIncludeOnlien { get; } = "An online coupler cannot be deleted";
        public static string CopyErrorModuleOnline { get; } = "An online coupler cannot be copied";
        public static string PasteErrorCommBoard { get; } = "Nothing can be pasted into a coupler here";

        // Names
        public static string ErrEmptyOrNullName { get; } = "The name is empty";
        /// <summary>
        /// The limit is counted in bytes, not characters, so a name made of multi-byte characters
        /// reaches it sooner; {0} takes the byte limit.
        /// </summary>
        public static string ErrOutofRangeName { get; } = "The name is longer than {0} bytes";
        public static string ErrDigtStartName { get; } = "The name must not start with a digit";
        /// <summary>
        /// {0} takes the characters that a name may not contain.
        /// </summary>
        public static string NoValidChars { get; } = "The name must not contain {0}";

        // Start and settings
        public static string MsgAioStart { get; } = "{0} {1} started";
        /// <summary>
        /// This text and XMLError both end in a question that offers the settings after the device
        /// description failed; here {0} names the file, in XMLError the part it lacks.
        /// </summary>
        public static string ErrCanNotLoadGsdFile { get; } = "The device description {0} could not be loaded. Open the settings?";
        public static string XMLError { get; } = "The device description has no {0}. Open the settings?";
        public static string GSDError { get; } = "The device description could not be read";
        /// <summary>
        /// {0} takes the file and {1} the expected kind of file; ErrUpdateFile has the same words
        /// for update files.
        /// </summary>
        public static string FileExtensionError { get; } = "{0} is not a {1} file";
        public static string MsgConfigCurrentLanguage { get; } = "Language: {0}";
        /// <summary>
        /// The settings texts come in pairs: the current value, then a note that the change needs a
        /// restart. MsgConfigNeedReStartTip then asks whether to restart at once.
        /// </summary>
        public static string MsgConfigNeedStart { get; } = "The new language applies after a restart";
        public static string MsgConfigGsdCurrent { get; } = "Device description: {0}";
        public static string MsgConfigGsdNeedStart { get; } = "The new device description applies after a restart";
        public static string MsgConfigNeedReStartTip { get; } = "Restart the program now?";

        // Online work
        public static string StartUploading { get; } = "Reading the station...";
        /// <summary>
        /// {0} takes the slot number and {1} the module that the device description does not list.
        /// </summary>
        public static string MsgUnknowModule { get; } = "Slot {0}: module {1} is not in the device description";
        public static string MsgUnknowCommboard { get; } = "Coupler {0} is not in the device description";
        public static string MsgDeviceOnline { get; } = "Online";
        public static string MsgDeviceOffOnline { get; } = "Offline";
        public static string MsgDeviceTimeout { get; } = "The station does not answer";
        public static string MsgDeviceRestartOffline { get; } = "The station restarted; offline";
        public static string MsgUploadConfigSuccess { get; } = "Parameters uploaded";
        public static string DownloadStopped { get; } = "Download stopped";
        public static string NotRepeatDown { get; } = "A download is already running";
        public static string ErrSelectCom { get; } = "Please choose a serial port";
        public static string IP_Name { get; } = "192.168.1.10";
        public static string SelectCard { get; } = "Please enter the network card's address";
        public static string DoIt { get; } = "Searching...";
        /// <summary>
        /// {0} takes the number of devices found; ScanNoDevice covers a search that found none.
        /// </summary>
        public static string ScanFinish { get; } = "Search finished: {0} device(s) found";
        public static string ScanNoDevice { get; } = "Search finished: no device found";
        public static string Tip_W_SelectCommboard { get; } = "Please choose a coupler";
        public static string Tip_W_SelectPort { get; } = "Please choose a port";

        // Module dialogs
        public static string AddedModule { get; } = "Modules";
        /// <summary>
        /// {0} takes the module, {1} the slot asked for and {2} the slots it may use. For example,
        /// with "1-4" given for {2} and slot 6 asked for, the text reads "... cannot go to slot 6;
        /// allowed slots: 1-4".
        /// </summary>
        public static string AddSlot_CantMoveTo { get; } = "{0} cannot go to slot {1}; allowed slots: {2}";
        public static string NotSupportSubmodule { get; } = "This module takes no submodules";
        public static string SupportedSlots { get; } = "Slots";
        public static string SupportedSubslots { get; } = "Subslots";
        public static string Current_consumption { get; } = "Current consumption";
        public static string current_output { get; } = "Current output";
        /// <summary>
        /// All the residual current texts give milliamperes: what is left at the coupler, after a
        /// given module, and at the first power module.
        /// </summary>
        public static string Adapter_ResidualCurrent { get; } = "Current left at the coupler: {0} mA";
        public static string PowerMod_ResidualCurrent { get; } = "Current left after module {0}: {1} mA";
        public static string PowerMod_ResidualCurrent_Z { get; } = "Current left at the first power module: {0} mA";
        public static string PowerMod_ResidualCurrent_A_N { get; } = "Module {0}: {1} mA left";
        /// <summary>
        /// Takes three values; the last one is the milliamperes left.
        /// </summary>
        public static string PowerMod_ResidualCurrent_Ma { get; } = "Slot {0} + {1}: {2} mA left";
        /// <summary>
        /// Ends in a colon because it heads a list of lines such as PowerMod_ResidualCurrent_A_N,
        /// one for each power module.
        /// </summary>
        public static string PowerMod_ResidualCurrent_Sub { get; } = "Current left per power module:";
        public static string module_size { get; } = "Module size";
        public static string total_size { get; } = "Total size";
        public static string module_residual_current { get; } = "Current left";
        public static string adapter_residual_current { get; } = "Current left at the coupler";

        /// <summary>
        /// The tree icon of a module with no confirmed configuration (a power module) in the module
        /// dialog; the dialog finds power modules by it.
        /// </summary>
        public static string LeftBottomModuleInfo { get; } = "module_remove_24.png";

        // Information pane
        public static string AIOBoxBase_Name { get; } = "Name";
        public static string AIOBoxBase_ID { get; } = "ID";
        public static string AIOBoxBase_Description { get; } = "Description";
        public static string AIOBoxVendorName { get; } = "Vendor";
        public static string Submodule_ID { get; } = "Submodule ID";
        public static string AioBox_SlotNum { get; } = "Slot";
        public static string AioBox_HardwareNum { get; } = "Hardware number";
        public static string AioBox_HardwareVersion { get; } = "Hardware version";
        public static string AioBox_SoftwareVersion { get; } = "Software version";
        public static string AioBox_SoftwareDate { get; } = "Software date";
        public static string AioBox_IAP_SoftwareVersion { get; } = "Loader version";
        public static string AioBox_IAP_SoftwareDate { get; } = "Loader date";
        public static string MACAddress { get; } = "MAC address";

        // Exports
        public static string DocumentInfo { get; } = "Document";
        public static string NoAddressInfo { get; } = "There is no address to export";
        public static string DataName { get; } = "Name";
        public static string RegisterArea { get; } = "Area";
        public static string StarAddress { get; } = "Start address";
        public static string BitOffset { get; } = "Bit offset";
        public static string NumberOfBytes { get; } = "Bytes";
        public static string Index { get; } = "Index";
        public static string Subindex { get; } = "Subindex";
        public static string Hex { get; } = "Hex";
        public static string Bin { get; } = "Dec";
        public static string Oct { get; } = "Oct";
        /// <summary>
        /// Modbus register areas, named by the leading digit of their address range. The property
        /// names start with an underscore because a C# name cannot start with a digit.
        /// </summary>
        public static string _0xxxx { get; } = "0xxxx (coils)";
        public static string _1xxxx { get; } = "1xxxx (discrete inputs)";
        public static string _3xxxx { get; } = "3xxxx (input registers)";
        public static string _4xxxx { get; } = "4xxxx (holding registers)";
        public static string PleaseSelectFormat { get; } = "Please choose a format";
        public static string PleaseSelectFolderPath { get; } = "Please choose a folder";
        public static string PleaseSetFileName { get; } = "Please enter a file name";
        public static string PathNotExist { get; } = "The folder {0} does not exist";
        public static string EDSFileNotExist { get; } = "There is no EDS template for {0}";

        // Firmware update
        public static string ModuleUpdateOperationNormal { get; } = "Normal";
        public static string ModuleUpdateOperationHardware { get; } = "Hardware";
        public static string ModuleUpdateOperationDirect { get; } = "Direct";
        public static string ModuleUpdate_UpdateDeviceInfo { get; } = "Station modules";
        public static string OperationChangeTo { get; } = "Update mode: {0}";
        /// <summary>
        /// AdminNeed, PasswordError and Logout go with the role change: the role is too low, the
        /// password is wrong, or the role was set back to user.
        /// </summary>
        public static string AdminNeed { get; } = "This needs a higher role";
        public static string PasswordError { get; } = "Wrong password";
        public static string Logout { get; } = "Role reset to user";
        /// <summary>
        /// NoFile and LoadAPFileSuccess end in ": " and have no placeholder, so the file name is
        /// appended after them.
        /// </summary>
        public static string NoFile { get; } = "The file does not exist: ";
        public static string ErrUpdateFile { get; } = "{0} is not a {1} file";
        public static string LoadAPFileSuccess { get; } = "Update file loaded: ";
        public static string MsgSelectUpdateFile { get; } = "Please choose an update file";
        public static string NoDeviceInfo { get; } = "There is no module to export; read the station first";
        /// <summary>
        /// {0} takes a description of the required format.
        /// </summary>
        public static string TheDataFormatShouldBe { get; } = "The value must be {0}";

        // Support
        public static string SupportInfo { get; } = "For help with a problem, contact your supplier.";
        public static string WebSite { get; } = "";
    }
}
