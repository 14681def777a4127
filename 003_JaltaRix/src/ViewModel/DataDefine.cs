namespace JaltaRix.ViewModel
{
    /// <summary>
    /// Byte-backed so each outcome fits in a single status byte.
    /// </summary>
    public enum DataErrorBasicType : byte
    {
        /// <summary>
        /// Zero means the received data passed every check.
        /// </summary>
        DataRight = 0x00,
        DataError = 0x01,
        LenghtError = 0x02,
        CRCError = 0x03
    }

    public enum LogType {
        message,
        warning,
        error,
    };
}
