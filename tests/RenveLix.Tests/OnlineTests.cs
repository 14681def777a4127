using System;
using System.Collections.Generic;
using System.Linq;
using BoxPconn;
using BoxPconn.Model;
using DeviceStandIn;
using LanguageSetting;
using RenveLix.Model;
using RenveLix.ViewModel;
using RenveLix.ViewModel.DockingManagerVMModules;
using Xunit;

namespace RenveLix.Tests
{
    /// <summary>
    /// Tests in this collection share one ProfileFixture and don't run in parallel with each other.
    /// </summary>
    [CollectionDefinition("Online station")]
    public class OnlineCollection : ICollectionFixture<ProfileFixture>
    {
    }

    /// <summary>
    /// Online work with a station, through the models beneath the tree's view models as
    /// they call them, against the station stand-in on 127.0.0.3 (its station file is the
    /// stand-in's station.json, whose IP is set to that address).
    /// </summary>
    [Collection("Online station")]
    public class OnlineTests : IDisposable
    {
        private const string Address = "127.0.0.3";

        private readonly StandIn standIn = new StandIn("station.json", Address);

        public OnlineTests()
        {
            // The station file's IP is replaced, so the scan test reads this address back as the
            // station's IP.
            standIn.Station.Ip = Address;
        }

        public void Dispose()
        {
            standIn.Dispose();
        }

        /// <summary>
        /// The project of the stand-in's station: the gateway coupler with DI16, DO16, AI4, AO2,
        /// PWR (a power module, which takes no slot on the station's bus) and the carrier MIX
        /// holding DI8 and DO8, set to reach it over Ethernet.
        /// </summary>
        private static CommBoardModel Station()
        {
            CommBoardModel board = ModelTests.Coupler(ModelTests.Gateway);
            board.SelectInterface = AIOStringInfo.Ethernet;
            board.IPAddress = Address;
            // The six IDs add DI16, DO16, AI4, AO2, the power module and MIX; since the power
            // module takes no bus slot, Modules[5] is MIX, and its two submodules are added by
            // name.
            foreach (uint id in new uint[] { 0x2001, 0x2002, 0x2003, 0x2004, 0x3001, 0x2005 })
            {
                board.AddModule(id);
            }
            board.Modules[5].AddSubModule("SM_DI8");
            board.Modules[5].AddSubModule("SM_DO8");
            return board;
        }

        /// <summary>
        /// Goes online as CommBoardViewModel.Online does: open the port, check the station.
        /// </summary>
        private static CommBoardModel Online()
        {
            CommBoardModel board = Station();
            // The port is opened before the match check, and the check's Result is waited on
            // synchronously.
            board.OpenPort();
            Assert.True(board.IsDeviceMatchForOnlineAsync().Result);
            return board;
        }

        /// <summary>
        /// One tick of the online timer: the coupler, then each module and its submodules.
        /// </summary>
        private static void Poll(CommBoardModel board)
        {
            // The coupler is polled first, then the modules in list order; nothing here catches,
            // so any failed upload throws out of Poll.
            board.UploadProcessParams();
            foreach (ModuleModel module in board.Modules)
            {
                module.UploadProcessParams();
                foreach (SubmoduleModel sub in module.SubModules)
                {
                    sub.UploadProcessParams();
                }
            }
        }

        /// <summary>
        /// Loses the next request on its way to the station.
        /// </summary>
        private class LoseOne : IAIOStream
        {
            /// <summary>
            /// The stream that does the real sending and reading.
            /// </summary>
            private readonly IAIOStream inner;
            /// <summary>
            /// False until the first SendSync, which is the one dropped.
            /// </summary>
            private bool lost;

            public LoseOne(IAIOStream inner)
            {
                this.inner = inner;
            }

            public bool IsOpened { get { return inner.IsOpened; } }
            public void Open() { inner.Open(); }
            public void Close() { inner.Close(); }
            public void DiscardInBuffer() { inner.DiscardInBuffer(); }
            public void Dispose() { inner.Dispose(); }
            public byte[] ReadSync(int length) { return inner.ReadSync(length); }

            /// <summary>
            /// The first request is dropped without being sent, and every later one is passed on;
            /// the lost request gets no reply, so the read that follows times out.
            /// </summary>
            public void SendSync(byte[] datas)
            {
                if (lost)
                {
                    inner.SendSync(datas);
                }
                lost = true;
            }
        }

        [Fact]
        public void GoOnlinePollTheProcessImageAndGoOffline()
        {
            CommBoardModel board = Online();
            // OnlineModuleInfo takes the coupler's function and basic info that the board holds
            // after Online.
            Assert.Equal("V1.2.0", new OnlineModuleInfo(board.BladeIOFunctionData, board.BladeIOBasicInfoData).SoftwareVersion);

            Poll(board);
            // After one poll, each module's input image holds the station file's bytes: DI16 is
            // Modules[0], AI4 is Modules[2], and DI8 is MIX's first submodule.
            Assert.Equal(new byte[] { 0xA5, 0x5A }, board.Modules[0].VirtualSubmoduleItem.IoData.InputDatas);
            Assert.Equal(new byte[] { 0xE8, 0x03, 0, 0, 0xD0, 0x07, 0, 0 }, board.Modules[2].VirtualSubmoduleItem.IoData.InputDatas);
            Assert.Equal(new byte[] { 0x0F }, board.Modules[5].SubModules[0].VirtualSubmoduleItem.IoData.InputDatas);

            // Disposing the board closes its link.
            board.Dispose();
            Assert.False(board.IsOpened);
        }

        [Fact]
        public void StationThatDoesNotMatchIsRefusedWithItsMessage()
        {
            CommBoardModel board = Station();
            // Swapping the first two modules makes slot 1 expect DO16 where the station has DI16,
            // so the check fails and logs a message naming the slot and both IDs.
            board.Modules.Move(0, 1);
            board.OpenPort();
            string log = ModelTests.Logged(() => Assert.False(board.IsDeviceMatchForOnlineAsync().Result));
            Assert.Contains(string.Format(AIOStringInfo.StationModuleIDNotMatch, "1号slot", "2001", "2002"), log);
        }

        [Fact]
        public void ReadTimeoutLeavesTheLinkOpenForTheNextPoll()
        {
            CommBoardModel board = Online();
            // A 300 ms timeout keeps the wait for the lost reply short.
            board.AIoDevice.ComStream.Timeout = 300;
            // LoseOne wraps the real stream, so only the next request is lost.
            board.AIoDevice.Connection.AioStream = new LoseOne(board.AIoDevice.ComStream);

            PconnIoException timeout = Assert.Throws<PconnIoException>(() => board.UploadProcessParams());
            Assert.Equal(PconnIoCode.ReadTimeout, timeout.ExceptionCode);
            // A read timeout leaves the link open, and the next full poll succeeds over it.
            Assert.True(board.IsOpened);
            Poll(board);
        }

        [Fact]
        public void RestartedStationDropsTheLink()
        {
            CommBoardModel board = Online();
            board.RestartDevice();

            // After a restart the station drops the link: the next request fails with
            // ErrDeviceRestart, and the board closes its port.
            PconnIoException restart = Assert.Throws<PconnIoException>(() => board.UploadProcessParams());
            Assert.Equal(PconnIoCode.ErrDeviceRestart, restart.ExceptionCode);
            Assert.False(board.IsOpened);
        }

        [Fact]
        public void ForcedOutputsAreWrittenAndTheNextPollReadsThemBack()
        {
            CommBoardModel board = Online();
            // The process image of DO16's virtual submodule, as its view model holds it.
            IoDataModel outputs = new ProcessImageViewModel(board.Modules[1].VirtualSubmoduleItem).IoData;

            outputs.Output[0].DatasTempText = "0x5A";
            // DownCurrentCommand writes the one edited output byte; the poll then reads DO16's
            // outputs back as 0x5A and 0.
            outputs.Output[0].DownCurrentCommand.Execute(null);
            Poll(board);
            Assert.Equal(new byte[] { 0x5A, 0 }, outputs.OutputDatas);

            outputs.Output[1].DatasTempText = "0x0F";
            // DownAllDataCommand writes every output byte, so both edits come back in the read,
            // 0x5A and 0x0F.
            outputs.Output[1].DownAllDataCommand.Execute(null);
            Poll(board);
            Assert.Equal(new byte[] { 0x5A, 0x0F }, outputs.OutputDatas);
        }

        [Fact]
        public void ParametersOfCouplerModuleAndSubmoduleGoDownAndComeBackUp()
        {
            // Two projects of the same station: board downloads and read uploads, so the values
            // that read gets back can only have come from the station.
            CommBoardModel board = Station(), read = Station();
            board.VirtualSubmoduleItem.RecordDataList[0].RefList[0].DatasText = "500";
            // Downloading the coupler's edited first parameter logs MsgConfigDownloadAndRestart.
            string log = ModelTests.Logged(() => board.DownloadAllParamsAsync().Wait());
            Assert.Contains(AIOStringInfo.MsgConfigDownloadAndRestart, log);

            // AI4 and DI8 each download their own edited parameter, with no further coupler
            // download.
            ModuleModel ai4 = board.Modules[2];
            ai4.VirtualSubmoduleItem.RecordDataList[1].RefList[0].DatasText = "30";
            ai4.DownloadAllParamsAsync().Wait();
            SubmoduleModel di8 = board.Modules[5].SubModules[0];
            di8.VirtualSubmoduleItem.RecordDataList[0].RefList[0].DatasText = "6";
            di8.DownloadAllParamsAsync().Wait();

            // Each level read back into read matches the configuration bytes that board sent.
            read.Modules[5].SubModules[0].UploadAllParamsAsync().Wait();
            Assert.Equal(di8.VirtualSubmoduleItem.ConfigDatas, read.Modules[5].SubModules[0].VirtualSubmoduleItem.ConfigDatas);
            read.Modules[2].UploadAllParamsAsync().Wait();
            Assert.Equal(ai4.VirtualSubmoduleItem.ConfigDatas, read.Modules[2].VirtualSubmoduleItem.ConfigDatas);
            read.UploadAllParamsAsync().Wait();
            Assert.Equal(board.VirtualSubmoduleItem.ConfigDatas, read.VirtualSubmoduleItem.ConfigDatas);
        }

        [Fact]
        public void StationFoundByTheScanIsReadIntoAProject()
        {
            // The scan broadcasts to this test's station address.
            JaltaRix.ViewModel.ScanDeviceViewModel.BroadcastAddress = Address;
            ScanModuleViewModel scan = new ScanModuleViewModel();
            scan.ScanCommand.Execute(null);
            string ip = scan.ScanInfos.Single().IPString;

            ProjectsManagerModule project = new ProjectsManagerModule { SelectInterface = AIOStringInfo.Ethernet, IPAddress = ip };
            // ReadAllFunctionDataAsync gives one list per slot, with the module entry first and
            // its submodule entries after it; the power module has no list.
            List<List<BladeIOFunctionDataStruct>> layout = project.ReadAllFunctionDataAsync().Result;
            Assert.Equal(new uint[] { 0x1001, 0x2001, 0x2002, 0x2003, 0x2004, 0x2005 }, layout.Select(m => m[0].ModuleID));
            // MIX's list holds its own entry with submodule ID 1, followed by its two submodules.
            Assert.Equal(new uint[] { 1, 0x11, 0x12 }, layout[5].Select(e => e.SubModuleID));

            CommBoardModel board = Station();
            board.IPAddress = ip;
            // The coupler's configuration is uploaded into a fresh project, giving the station
            // file's four bytes.
            board.UploadAllParamsForProjectAsync().Wait();
            Assert.Equal(new byte[] { 1, 0, 0, 0 }, board.VirtualSubmoduleItem.ConfigDatas);

            // A module that can't be read fails the read, rather than giving the modules before it.
            standIn.Station.Modules[2].Submodules.Clear();
            Assert.ThrowsAny<Exception>(() => project.ReadAllFunctionDataAsync().Result);
        }
    }
}
