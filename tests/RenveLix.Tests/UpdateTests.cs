using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AIOUpdate;
using DeviceStandIn;
using IUpdateLib;
using LanguageSetting;
using Xunit;

namespace RenveLix.Tests
{
    /// <summary>
    /// The firmware updater's module read through IUpdate as AIoUpdateViewModel's read command calls it (the view model's
    /// constructor needs WPF, so its commands can't run here): SetInterface from the window's
    /// fields, then GetDeviceParam, against the station stand-in on 127.0.0.4:1024.
    /// </summary>
    [Collection("Update station")]
    public class UpdateTests
    {
        public const string Address = "127.0.0.4";

        private readonly List<LogDataItem> log = new List<LogDataItem>();

        /// <summary>
        /// The updater set up as the read command does for an Ethernet port type.
        /// </summary>
        private static IUpdate Updater()
        {
            IUpdate update = new AioUpdate();
            update.SetInterface("COM1", 2000000, Address, false);
            return update;
        }

        [Fact]
        public async Task ReadBoxIoReadsTheStationsModulesAndVersions()
        {
            using (new StandIn("station.json", Address))
            using (IUpdate update = Updater())
            {
                List<AioModuleInfo> modules = await update.GetDeviceParam(new Log(log.Add), CancellationToken.None);

                Assert.Equal(new uint[] { 0, 1, 2, 3, 4, 5 }, modules.Select(m => m.SlotNumber));
                Assert.Equal(new[] { "Coupler", "DI16", "DO16", "AI4", "AO2", "MIX" }, modules.Select(m => m.ModuleName));
                AioModuleInfo coupler = modules[0], mix = modules[5];
                Assert.Equal(new[] { "0x00001001", "HW-1001-0001", "V1.0", "V1.2.0", "2026-01-15" },
                    new[] { coupler.ModuleIDString, coupler.ModuleHardwareNumber, coupler.ModuleHardwareVersion, coupler.ModuleSoftwareVersion, coupler.ModuleSoftwareDate });
                Assert.Equal(new[] { "0x00002005", "V1.0.1", "2026-03-10" }, new[] { mix.ModuleIDString, mix.ModuleSoftwareVersion, mix.ModuleSoftwareDate });
                Assert.Equal(6, log.Count);
                Assert.Equal("Slot 3: AI4, software V1.1.0", log[3].Message);
            }
        }

        [Fact]
        public async Task StopOrNoStationEndsTheReadWithAnError()
        {
            using (new StandIn("station.json", Address))
            using (IUpdate update = Updater())
            using (CancellationTokenSource cts = new CancellationTokenSource())
            {
                // The stop command cancels the token while the read runs: here after the first module.
                Task<List<AioModuleInfo>> read = update.GetDeviceParam(new Log(item => { log.Add(item); cts.Cancel(); }), cts.Token);
                await Assert.ThrowsAnyAsync<OperationCanceledException>(() => read);
                Assert.Single(log);
            }
            using (IUpdate update = Updater())
            {
                Exception e = await Assert.ThrowsAnyAsync<Exception>(() => update.GetDeviceParam(new Log(log.Add), CancellationToken.None));
                Assert.Equal(string.Format(AIOStringInfo.ConnectionFail, Address), e.Message);
            }
        }

        /// <summary>
        /// Takes each log line at once, on the updater's thread.
        /// </summary>
        private class Log : IProgress<LogDataItem>
        {
            private readonly Action<LogDataItem> report;

            public Log(Action<LogDataItem> report)
            {
                this.report = report;
            }

            public void Report(LogDataItem value)
            {
                report(value);
            }
        }
    }
}
