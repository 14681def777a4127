/*
 * Holds the network-scan dialog's English texts as static read-only properties: captions, grid
 * headers, row buttons, status messages and reply-check errors. Several failure texts end in a
 * space or colon so that a reason can be appended, and some are format strings with numbered
 * slots.
 */
namespace LanguageSetting
{
    /// <summary>
    /// Texts of the network-scan dialog; the {n} placeholders are filled by the callers.
    /// </summary>
    public static partial class AIOStringInfo
    {
        // Dialog
        public static string Searching { get; } = "Search devices";
        public static string Upload { get; } = "Upload";
        public static string Cancel { get; } = "Cancel";
        public static string Update { get; } = "Update firmware";
        public static string NetworkCard { get; } = "Network card";
        public static string State { get; } = "State";
        public static string DeviceList { get; } = "Devices";
        public static string InfoOut { get; } = "Messages";

        // Grid headers and row buttons
        public static string DeviceAliasName { get; } = "Alias";
        public static string DeviceType { get; } = "Model";
        public static string DeviceID { get; } = "Device ID";
        public static string HardwareVersion { get; } = "Hardware version";
        public static string SoftwareVersion { get; } = "Software version";
        public static string SoftwareDate { get; } = "Software date";
        public static string MAC { get; } = "MAC";
        public static string IP { get; } = "IP";
        public static string SubnetMask { get; } = "Subnet mask";
        public static string GatwaytIP { get; } = "Gateway";
        public static string DNSServerIP { get; } = "DNS server";
        public static string DNSServerIP_Spare { get; } = "Spare DNS server";
        public static string EnableDHCP { get; } = "DHCP";
        public static string LightControl { get; } = "Light";
        public static string ParameterSetting { get; } = "Network settings";
        /// <summary>
        /// Same text as LightControl; following the group comment, one serves as a column header
        /// and the other as a row button.
        /// </summary>
        public static string Lighting { get; } = "Light";
        public static string Download { get; } = "Download";

        // Messages
        public static string Search { get; } = "Search";
        public static string Executing { get; } = "Executing...";
        public static string PleaseSelectModule { get; } = "Please select a device first";
        public static string PleaseSelectNetworkCard { get; } = "Please choose a network card first";
        public static string CheckNetwork { get; } = "The chosen network card cannot be used; check its address";
        /// <summary>
        /// {0} is the number of devices found.
        /// </summary>
        public static string SearchFinish { get; } = "Search finished: {0} device(s) found";
        public static string SearchNoDevice { get; } = "Search finished: no device found";
        public static string NoResponse { get; } = "No response";
        /// <summary>
        /// Starts in lowercase and ends with a space, so it reads as the continuation of another
        /// text with a value appended.
        /// </summary>
        public static string MACError { get; } = "the reply came from another MAC ";
        public static string LightSuccess { get; } = "The device is blinking";
        /// <summary>
        /// LightFail, ConfigNetFail and RestartFail each end with a space so that a reason can
        /// follow.
        /// </summary>
        public static string LightFail { get; } = "Light failed: ";
        public static string ConfigNetSuccess { get; } = "Network settings written";
        public static string ConfigNetFail { get; } = "Writing the network settings failed: ";
        public static string RestartSuccess { get; } = "The device restarts";
        public static string RestartFail { get; } = "Restart failed: ";

        // Reply checks
        public static string ErrDataLength { get; } = "Data length: {0} expected, {1} received";
        public static string DataLengtcNotMatchNotMatch { get; } = "Reply length: {0} expected, {1} received";
        /// <summary>
        /// X2 prints each byte as two uppercase hex digits; the received bytes fill {0} and {1} and
        /// the computed bytes {2} and {3}, so 0x1A and 0x2B show as 1A2B.
        /// </summary>
        public static string CRCError { get; } = "CRC error: received {0:X2}{1:X2}, computed {2:X2}{3:X2}";
        /// <summary>
        /// {0} and {1} are the two protocol versions being compared.
        /// </summary>
        public static string ProtocolVersionNotMatch { get; } = "Protocol version {0} differs from {1}";
    }
}
