// Stand-in for the firmware updater, which is not part of this source: it reads a station's
// modules and versions for real through BoxPconn; the update file's format, flashing, run mode and
// the tests are not in this source, so those operations are refused.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BoxPconn;
using BoxPconn.Model;
using BoxPconn.Tools;
using IUpdateLib;
using LanguageSetting;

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

        /// <summary>
        /// Reads every slot's function and basic info over the interface last set: slot 0 tells
        /// the module count; one log line a module. The token is checked before each slot.
        /// </summary>
        public Task<List<AioModuleInfo>> GetDeviceParam(IProgress<LogDataItem> log, CancellationToken token)
        {
            return Task.Run(() =>
            {
                AIODevice device = new AIODevice();
                try
                {
                    if (IsSerial)
                    {
                        device.ComStream.BaudRate = BaudRate;
                    }
                    device.OpenPort(PortName, IP, IsSerial);
                    List<AioModuleInfo> modules = new List<AioModuleInfo>();
                    uint moduleCount = 1;
                    for (uint slot = 0; slot < moduleCount; slot++)
                    {
                        token.ThrowIfCancellationRequested();
                        BladeIOFunctionDataStruct function = device.GetModuleFunctionInfo(slot, 0);
                        moduleCount = slot == 0 ? function.ModuleCount : moduleCount;
                        BladeIOBasicInfoDataStruct info = device.GetModuleBasicInfo(slot, function.ModuleID);
                        AioModuleInfo module = new AioModuleInfo
                        {
                            SlotNumber = slot,
                            ModuleName = Encoding.UTF8.GetString(function.DeviceName).TrimEnd('\0'),
                            ModuleIDString = "0x" + function.ModuleID.ToString("X8"),
                            ModuleHardwareNumber = info.HardwareNum.GetString(),
                            ModuleHardwareVersion = info.HardwareVer.GetString(),
                            ModuleSoftwareVersion = info.SoftwareVer.GetString(),
                            ModuleSoftwareDate = info.SoftwareData.GetString(),
                        };
                        modules.Add(module);
                        log.Report(new LogDataItem
                        {
                            Message = string.Format(AIOStringInfo.UpdateModuleRead, slot, module.ModuleName, module.ModuleSoftwareVersion),
                            Logtype = LogType.Normal,
                        });
                    }
                    return modules;
                }
                finally
                {
                    device.Dispose();
                }
            }, token);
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
