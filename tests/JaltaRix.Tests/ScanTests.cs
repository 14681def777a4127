using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using BoxPconn.Tools;
using DeviceStandIn;
using GalaSoft.MvvmLight.Messaging;
using JaltaRix.ViewModel;
using LanguageSetting;
using Xunit;

namespace JaltaRix.Tests
{
    /// <summary>
    /// The scan dialog's jobs through the scan dialog's view model as RenveLix opens it, against the station
    /// stand-in. The station answers on 127.0.0.2, loopback as well, so that its TCP port cannot
    /// clash with the stand-in of BoxPconn.Tests on 127.0.0.1; the host sends from 127.0.0.1.
    /// </summary>
    [Collection("Scan ports")]
    public class ScanTests : IDisposable
    {
        /// <summary>
        /// The station's address, which is also the target of every broadcast in these tests.
        /// </summary>
        private const string StationAddress = "127.0.0.2";

        private readonly StandIn standIn = new StandIn("station.json", StationAddress);
        /// <summary>
        /// LocalIP is the address the scan sends from.
        /// </summary>
        private readonly ScanDeviceViewModel vm = new ScanDeviceViewModel { isCh = false, LocalIP = "127.0.0.1" };

        public ScanTests()
        {
            // BroadcastAddress is static, so it is set again for each test and stays set after the
            // test.
            ScanDeviceViewModel.BroadcastAddress = StationAddress;
        }

        public void Dispose()
        {
            standIn.Dispose();
        }

        /// <summary>
        /// Runs a command as the dialog's UI thread would: what it posts back (progress reports,
        /// the code after an await) runs here, in order, until the command has finished and
        /// nothing it posted is left.
        /// </summary>
        private sealed class UiThread : SynchronizationContext
        {
            /// <summary>
            /// Callbacks posted by the command, which Run executes in order on the test thread.
            /// </summary>
            private readonly BlockingCollection<Action> posted = new BlockingCollection<Action>();
            /// <summary>
            /// Asynchronous operations begun on this context and not yet completed; an async void
            /// method reports its start and end here, which is how Run knows the command is still
            /// going.
            /// </summary>
            private int running;

            /// <summary>
            /// Post queues the callback instead of running it, so continuations land on the pumping
            /// thread.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) { posted.Add(() => d(state)); }
            public override void OperationStarted() { running++; }
            public override void OperationCompleted() { running--; }

            public static void Run(ICommand command)
            {
                UiThread ui = new UiThread();
                SynchronizationContext old = Current;
                SetSynchronizationContext(ui);
                try
                {
                    command.Execute(null);
                    // Loops while an operation is running or work is queued, because a
                    // continuation can post more work and the count drops to zero only when the
                    // command's async method ends.
                    while (ui.running > 0 || ui.posted.Count > 0)
                    {
                        Action next;
                        // Waits at most ten seconds for the next post, so a command that stalls
                        // fails the assertion instead of hanging the test.
                        Assert.True(ui.posted.TryTake(out next, 10000));
                        next();
                    }
                }
                finally
                {
                    // The previous context is put back even when a callback throws.
                    SetSynchronizationContext(old);
                }
            }
        }

        [Fact]
        public void ScanListsTheStation()
        {
            UiThread.Run(vm.ScanCommand);
            // One station gives two entries, one for each port that answered: 8967 and 64321.
            Assert.Equal(new[] { 8967, 64321 }, vm.ScanInfos.Select(i => i.Port));
            ScanInfo s = vm.ScanInfos[0];
            Assert.Equal(new[] { "Line 1 station", "Gateway coupler", "0x00001001", "V1.0", "V1.2.0", "2026-01-15",
                "02:00:00:00:10:01", "127.0.0.1", "255.0.0.0", "127.0.0.1", "127.0.0.1", "0.0.0.0", "False" },
                new[] { s.DeviceAliasNameString, s.NameString, s.DeviceIDString, s.HardWareVersionString, s.SoftWareVersionString,
                s.SoftWareDateString, s.MACString, s.IPString, s.SubnetString, s.GetwayString, s.DNSServerIPString,
                s.DNSServerIP_SpareString, s.Enable_DHCP.ToString() });
            // The finish message counts the two entries.
            Assert.Equal(string.Format(AIOStringInfo.SearchFinish, 2), vm.StatuMessage);
        }

        [Fact]
        public void Light()
        {
            UiThread.Run(vm.ScanCommand);
            // Each listed entry carries its own commands, and their outcome is reported through
            // the view model's StatuMessage.
            UiThread.Run(vm.ScanInfos[0].LightCommand);
            Assert.Equal(AIOStringInfo.LightSuccess, vm.StatuMessage);
        }

        [Fact]
        public void ConfigNet_NextScanShowsTheNewSettings()
        {
            UiThread.Run(vm.ScanCommand);
            // The new settings are edited on the entry before ConfigNetCommand sends them.
            vm.ScanInfos[0].IPString = "127.0.0.9";
            vm.ScanInfos[0].SubnetString = "255.255.0.0";
            UiThread.Run(vm.ScanInfos[0].ConfigNetCommand);
            Assert.Equal(AIOStringInfo.ConfigNetSuccess, vm.StatuMessage);

            UiThread.Run(vm.ScanCommand);
            Assert.Equal("127.0.0.9", vm.ScanInfos[0].IPString);
            Assert.Equal("255.255.0.0", vm.ScanInfos[0].SubnetString);
        }

        [Fact]
        public void Reset()
        {
            UiThread.Run(vm.ScanCommand);
            UiThread.Run(vm.ScanInfos[0].ResetCommand);
            Assert.Equal(AIOStringInfo.RestartSuccess, vm.StatuMessage);
        }

        [Fact]
        public void OkHandsBackTheChosenStations()
        {
            UiThread.Run(vm.ScanCommand);
            // With nothing selected, OK leaves DialogResult null and asks for a module.
            vm.OKCommand.Execute(null);
            Assert.Null(vm.DialogResult);
            Assert.Equal(AIOStringInfo.PleaseSelectModule, vm.StatuMessage);

            string update = null;
            // Updata sends the selected entry's IP through the messenger under the token
            // "ShowUpdata"; the handler is unregistered before the assertion, so a failed
            // assertion doesn't leave it registered.
            Messenger.Default.Register<string>(this, "ShowUpdata", ip => update = ip);
            vm.GetSelectScanInfoItems(vm.ScanInfos.Take(1).ToList());
            vm.UpdataCommand.Execute(null);
            Messenger.Default.Unregister(this);
            Assert.Equal("127.0.0.1", update);

            // With a selection, OK sets DialogResult true and SelectScanInfoItems holds the chosen
            // entries; Cancel then sets it false.
            vm.OKCommand.Execute(null);
            Assert.True(vm.DialogResult);
            Assert.Equal(new[] { "127.0.0.1" }, vm.SelectScanInfoItems.Select(i => i.IPString));
            vm.CancelCommand.Execute(null);
            Assert.False(vm.DialogResult);
        }

        [Fact]
        public async Task RepliesWithBadCrcOrLength_AreNotListed()
        {
            standIn.Dispose();
            using (UdpClient device = new UdpClient(new IPEndPoint(IPAddress.Parse(StationAddress), ScanHandler.Ports[0])))
            {
                Task answer = Task.Run(() =>
                {
                    IPEndPoint host = null;
                    // The scan request is answered with ScanHandler's own reply for station.json,
                    // which the two corruptions below start from.
                    byte[] reply = new ScanHandler(Station.Load("station.json")).HandleFrame(device.Receive(ref host));
                    byte[] badCrc = reply.ToArray();
                    // Flips byte 171, so the length stays 172 but the CRC no longer matches.
                    badCrc[171] ^= 0xFF;
                    // Keeps 170 bytes, adds four zero bytes, and raises bytes 0 and 16 by four as
                    // well; with its CRC appended, the frame is 176 bytes where 172 are expected,
                    // as the logged ErrDataLength shows.
                    byte[] longer = reply.Take(170).Concat(new byte[4]).ToArray();
                    longer[0] += 4;
                    longer[16] += 4;
                    foreach (byte[] frame in new[] { badCrc, longer.Concat(longer.CRC16()).ToArray() })
                    {
                        device.Send(frame, frame.Length, host);
                    }
                });
                // The scan runs on the test thread while the task answers from the thread pool;
                // the task is awaited so that its exceptions surface.
                UiThread.Run(vm.ScanCommand);
                await answer;
            }
            // Neither frame is listed: the length mismatch is logged, and the scan ends as having
            // found no device.
            Assert.Empty(vm.ScanInfos);
            Assert.Contains(vm.Logs, l => l.Message.EndsWith(string.Format(AIOStringInfo.ErrDataLength, 172, 176)));
            Assert.Equal(AIOStringInfo.SearchNoDevice, vm.StatuMessage);
        }

        [Fact]
        public void ScanWithoutNetworkCard_IsRefused()
        {
            vm.LocalIP = "0.0.0.0";
            UiThread.Run(vm.ScanCommand);
            Assert.Empty(vm.ScanInfos);
            Assert.Equal(AIOStringInfo.PleaseSelectNetworkCard, vm.StatuMessage);
        }
    }
}
