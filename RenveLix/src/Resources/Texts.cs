/*
 * Holds fixed English texts for the main menu, the program's name, the about window's contact
 * fields and one text of the online views.
 */
namespace RenveLix.TextInfoResource
{
    /// <summary>
    /// Texts of the main menu.
    /// </summary>
    public static class MainText
    {
        /// <summary>
        /// These are getter-only auto-properties with initializers, so each text is set once when
        /// its class is first used and no code can assign it at run time.
        /// </summary>
        public static string MainMenuFile { get; } = "File";
        public static string MainMenu_Project { get; } = "Project";
        public static string MainMenu_NewProject { get; } = "New project";
        public static string MainMenu_OpenProject { get; } = "Open project";
        public static string MainMenuSaveProject { get; } = "Save project";
        public static string MainMenuSaveAsProject { get; } = "Save project as";
        public static string MainMenu_CloseProject { get; } = "Close project";
        /// <summary>
        /// In this program, upload reads from the station into the project, as
        /// SubmoduleModel.UploadParams does, and download writes to the station.
        /// </summary>
        public static string MainMenu_UploadInfo { get; } = "Upload a station";
        public static string MainMenuExit { get; } = "Exit";
        public static string MainMenuEdit { get; } = "Edit";
        public static string MainMenu_EditAdd { get; } = "Add";
        public static string MainMenu_EditAddModule { get; } = "Add a module";
        public static string MainMenuTool { get; } = "Tools";
        /// <summary>
        /// Opens the firmware-update window, whose roles OperationLevel lists.
        /// </summary>
        public static string MainMenuOnlineUpdate { get; } = "Firmware update";
        public static string MainMenuOption { get; } = "Options";
        public static string MainMenuConfig { get; } = "Settings";
        public static string MainMenuHelp { get; } = "Help";
        public static string MainMenuHelpQuestion { get; } = "Questions and answers";
        public static string About { get; } = "About";
    }

    /// <summary>
    /// The program's name and the contact fields of the about window; an empty field is not shown.
    /// </summary>
    public static class CnifResource
    {
        public static string SoftwareName { get; } = "Remote IO configuration";
        public static string Company { get; } = "";
        public static string Tel { get; } = "";
        public static string Website { get; } = "";
        public static string Address { get; } = "";
        public static string ZipCode { get; } = "";
        public static string Email { get; } = "";
        public static string ImagePath { get; } = "";
    }
}

namespace RenveLix.LSResourceProvider
{
    /// <summary>
    /// Texts of the online views.
    /// </summary>
    public static class ResEndDevice
    {
        public static string Line_Message6 { get; } = "N/A";
    }
}
