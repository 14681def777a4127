namespace LanguageSetting
{
    /// <summary>
    /// Texts of the program's online work with a station (RenveLix); the {n} placeholders are filled by
    /// the callers.
    /// </summary>
    public static partial class AIOStringInfo
    {
        // {0} where on the station, {1} the ID the station has there, {2} the project's
        public static string StationModuleIDNotMatch { get; } = "{0}: ID {1} on the station, {2} in the project";
    }
}
