/*
 * Keeps the texts of the station link, of the transport and application layer checks and of the
 * command names as get-only static properties of the same partial class. Most error texts begin
 * with a space and name no command, so they read well when appended to a text before them. The
 * ones that end in a colon or ": " carry no placeholder and take the code or value that is
 * appended after them.
 */
namespace LanguageSetting
{
    /// <summary>
    /// Text resources of the program; the {n} placeholders are filled by the callers. This file
    /// holds the station protocol's texts, the files beside it the other parts'.
    /// </summary>
    public static partial class AIOStringInfo
    {
        // Link
        public static string ConnectionFail { get; } = "Connection to {0} failed";
        public static string PingFail { get; } = "No answer to ping from {0}";
        public static string NoCommuStream { get; } = " no communication stream";

        // Transport layer
        public static string TransmissionLayerApplicationDataIs0 { get; } = " transport layer: application data length is {0}";
        public static string TransmissionLayerLengthLow { get; } = " transport layer: length {0} is below the minimum {1}";
        /// <summary>
        /// {0} takes the computed CRC and {1} the received one.
        /// </summary>
        public static string TransmissionLayerCRCInconsistent { get; } = " transport layer: CRC computed {0}, received {1}";
        public static string TransmissionLayerChechError { get; } = " transport layer: check error";
        public static string TransmissionLayerErrorCode { get; } = " transport layer error code: ";

        // Application layer
        public static string ApplicationLayerLengthLow { get; } = " application layer: length {0} is below the minimum {1}";
        public static string ApplicationLayerLengthInconsistent { get; } = " application layer: length {0} does not fit the declared length {1}";
        /// <summary>
        /// Mind the order: {0} is the command received and {1} the one expected, while the mismatch
        /// texts below take the expected value first and the received one second.
        /// </summary>
        public static string ApplicationLayerCMDInconsistent { get; } = " application layer: command {0} received, {1} expected";
        public static string ApplicationLayerErrorCode { get; } = " application layer error code: ";
        public static string ApplicationLoadLayerErrorCode { get; } = " application data error code: ";
        /// <summary>
        /// {0} is expected and {1} received in every line down to ConfigDataLengthInconsistent. For
        /// example, slot 3 expected and slot 4 received gives " slot: 3 expected, 4 received".
        /// </summary>
        public static string LoadLengthNotMatch { get; } = " data length: {0} expected, {1} received";
        public static string SlotNumNotMatch { get; } = " slot: {0} expected, {1} received";
        public static string SubSlotNumNotMatch { get; } = " subslot: {0} expected, {1} received";
        public static string ModuleIDNotMatch { get; } = " module ID: {0} expected, {1} received";
        public static string SubModuleIDNotMatch { get; } = " submodule ID: {0} expected, {1} received";
        public static string ModuleCountNotMatch { get; } = " module count: {0} expected, {1} received";
        public static string ConfigDataLengthInconsistent { get; } = " configuration data length: {0} expected, {1} received";
        /// <summary>
        /// Ends in a colon without a space, unlike the two function error texts after it.
        /// </summary>
        public static string ModuleAlarmCode { get; } = " module alarm code:";
        public static string ModuleFunctionError { get; } = " module function error: ";
        public static string SubModuleFunctionError { get; } = " submodule function error: ";

        // Commands
        public static string Slot { get; } = " slot ";
        /// <summary>
        /// The names of the station commands, from restart through the process data write.
        /// </summary>
        public static string ReStart { get; } = "Restart";
        public static string ReadBasicInfoData { get; } = "Read basic info";
        public static string ReadConfigData { get; } = "Read configuration data";
        public static string ReadFunctionData { get; } = "Read function data";
        public static string ReadProcessData { get; } = "Read process data";
        public static string WriteConfigData { get; } = "Write configuration data";
        public static string WriteConfigDataFinish { get; } = "Finish configuration write";
        public static string WriteFunctionData { get; } = "Write function data";
        public static string WriteFunctionDataFinish { get; } = "Finish function write";
        public static string WriteFunctionDataStart { get; } = "Start function write";
        public static string WriteProcessData { get; } = "Write process data";
    }
}
