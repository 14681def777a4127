namespace BoxPconn
{
    /// <summary>
    /// Application-layer command codes, the first byte of a request and byte 4 of its reply.
    /// </summary>
    public enum ApplicationCmd : byte
    {
        AppCmdFunctionRead = 0x01,
        AppCmdFunctionWrite = 0x03,
        AppCmdFunctionWriteFinish = 0x04,
        AppCmdConfigsRead = 0x05,
        AppCmdConfigsWrite = 0x06,
        AppCmdConfigsWriteFinish = 0x07,
        AppCmdDeviceRestart = 0x0B,
        AppCmdFunctionWriteStart = 0x0D,
    }
}
