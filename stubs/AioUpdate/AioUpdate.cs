// Stand-in for the firmware updater, which is not part of this source: it keeps the interface it
// is given and refuses every operation.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using IUpdateLib;

namespace AIOUpdate
{
    public class AioUpdate : IUpdate
    {
        public string PortName { get; private set; }
        public int BaudRate { get; private set; }
        public string IP { get; private set; }
        public bool IsSerial { get; private set; }

        public void SetInterface(string portName, int baudRate, string ip, bool isSerial)
        {
            PortName = portName;
            BaudRate = baudRate;
            IP = ip;
            IsSerial = isSerial;
        }

        public Task<FieldModuleInformation> LoadFile(IProgress<LogDataItem> log, string path)
        {
            return Task.FromException<FieldModuleInformation>(NotHere());
        }

        public Task<List<AioModuleInfo>> GetDeviceParam(IProgress<LogDataItem> log, CancellationToken token)
        {
            return Task.FromException<List<AioModuleInfo>>(NotHere());
        }

        public Task Update(IProgress<List<AioModuleInfo>> modules, IProgress<ProgressState> progress, IProgress<LogDataItem> log,
            OperationType operationType, CancellationToken token, bool autoInApp)
        {
            return Task.FromException(NotHere());
        }

        public Task ToAPP(IProgress<LogDataItem> log, CancellationToken token)
        {
            return Task.FromException(NotHere());
        }

        public Task StarTest(IProgress<LogDataItem> log, CancellationToken token)
        {
            return Task.FromException(NotHere());
        }

        public Task StopTest(IProgress<LogDataItem> log, CancellationToken token)
        {
            return Task.FromException(NotHere());
        }

        public void Dispose()
        {
        }

        private static Exception NotHere()
        {
            return new NotSupportedException("The firmware updater is not part of this build.");
        }
    }
}
