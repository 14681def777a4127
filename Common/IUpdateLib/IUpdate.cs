using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace IUpdateLib
{
    /// <summary>
    /// The firmware updater: it reads an update file and a station's modules, and writes the new
    /// firmware over a serial port or Ethernet.
    /// </summary>
    public interface IUpdate : IDisposable
    {
        void SetInterface(string portName, int baudRate, string ip, bool isSerial);

        Task<FieldModuleInformation> LoadFile(IProgress<LogDataItem> log, string path);

        Task<List<AioModuleInfo>> GetDeviceParam(IProgress<LogDataItem> log, CancellationToken token);

        Task Update(IProgress<List<AioModuleInfo>> modules, IProgress<ProgressState> progress, IProgress<LogDataItem> log,
            OperationType operationType, CancellationToken token, bool autoInApp);

        Task ToAPP(IProgress<LogDataItem> log, CancellationToken token);

        Task StarTest(IProgress<LogDataItem> log, CancellationToken token);

        Task StopTest(IProgress<LogDataItem> log, CancellationToken token);
    }

    public enum OperationType
    {
        Normal,
        Hardware,
        Direct,
        ForceUpdate,
    }

    public enum LogType
    {
        Error,
        Normal,
        Success,
    }

    /// <summary>
    /// One line of the updater's log.
    /// </summary>
    public class LogDataItem
    {
        public string Message { get; set; }
        public LogType Logtype { get; set; }
    }

    /// <summary>
    /// How far an update has come: Current of Total steps.
    /// </summary>
    public class ProgressState
    {
        public float Total { get; set; }
        public float Current { get; set; }
    }
}
