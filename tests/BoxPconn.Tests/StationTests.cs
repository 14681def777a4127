using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using BoxPconn;
using BoxPconn.Model;
using BoxPconn.Tools;
using DeviceStandIn;
using LanguageSetting;
using Xunit;

namespace BoxPconn.Tests
{
    /// <summary>
    /// The library's jobs through AIODevice against the station stand-in on 127.0.0.1:1024; the station
    /// file is tests' copy of stubs/DeviceStandIn/station.json.
    /// </summary>
    [Collection("Station port")]
    public class StationTests : IDisposable
    {
        /// <summary>
        /// Module IDs as the station file lists them; the tests address the coupler at slot 0, DO16
        /// at 2, AI4 at 3, AO2 at 4 and MIX at 5.
        /// </summary>
        public const uint Coupler = 0x1001, DI16 = 0x2001, DO16 = 0x2002, AI4 = 0x2003, AO2 = 0x2004, MIX = 0x2005;

        private readonly StandIn standIn = new StandIn("station.json", "127.0.0.1");
        protected readonly AIODevice device = new AIODevice();

        public StationTests()
        {
            // An empty port name, an IP and false select the TCP link; the serial test passes a
            // pty path, an empty IP and true.
            device.OpenPort("", "127.0.0.1", false);
        }

        public void Dispose()
        {
            device.Dispose();
            standIn.Dispose();
        }

        [Fact]
        public void OpenAndCloseTcpLink()
        {
            Assert.True(device.IsOpened);
            // ClosePort leaves a TCP link reported open; only Dispose makes IsOpened false.
            device.ClosePort();
            Assert.True(device.IsOpened);
            device.Dispose();
            Assert.False(device.IsOpened);
        }

        [Fact]
        public void OpenAndCloseSerialLink()
        {
            string dir = Directory.CreateTempSubdirectory().FullName;
            string host = Path.Combine(dir, "host"), station = Path.Combine(dir, "station");
            using (Process socat = Process.Start("socat", $"pty,raw,echo=0,link={host} pty,raw,echo=0,link={station}"))
            {
                try
                {
                    for (int i = 0; i < 100 && !(File.Exists(host) && File.Exists(station)); i++)
                    {
                        Thread.Sleep(50);
                    }
                    using (new StandIn("station.json", null, station))
                    {
                        AIODevice serial = new AIODevice();
                        // Over serial, unlike TCP, ClosePort does clear IsOpened.
                        serial.OpenPort(host, "", true);
                        Assert.True(serial.IsOpened);
                        // A request over the pty proves that the link carries frames.
                        Assert.Equal(6u, serial.GetModuleFunctionInfo(0, 0).ModuleCount);
                        serial.ClosePort();
                        Assert.False(serial.IsOpened);
                        serial.Dispose();
                    }
                }
                finally
                {
                    // socat runs until it is killed, so it is killed even when an assertion fails.
                    socat.Kill();
                }
            }
        }

        [Fact]
        public void ReadBasicInfo()
        {
            // Slot 3 holds AI4; its text fields are read through GetString.
            BladeIOBasicInfoDataStruct info = device.GetModuleBasicInfo(3, AI4);
            Assert.Equal(3u, info.SlotNum);
            Assert.Equal("Analog input 4", info.DeviceType.GetString());
            Assert.Equal("HW-2003-0001", info.HardwareNum.GetString());
            Assert.Equal("V1.1", info.HardwareVer.GetString());
            Assert.Equal("V1.1.0", info.SoftwareVer.GetString());
            Assert.Equal("2026-02-20", info.SoftwareData.GetString());
        }

        [Fact]
        public void ReadFunctionInfo()
        {
            BladeIOFunctionDataStruct coupler = device.GetModuleFunctionInfo(0, 0);
            Assert.Equal(6u, coupler.ModuleCount);
            Assert.Equal(Coupler, coupler.ModuleID);
            Assert.Equal(4u, coupler.ModuleParameterLen);

            // The second index picks an entry within a slot: 0 is the module itself and higher
            // values are its submodules, so (5, 2) is MIX's second submodule, DO8.
            BladeIOFunctionDataStruct sub = device.GetModuleFunctionInfo(5, 2);
            Assert.Equal(MIX, sub.ModuleID);
            Assert.Equal(3u, sub.SubmoduleCount);
            Assert.Equal(2u, sub.SubSlotNum);
            Assert.Equal(18u, sub.SubModuleID);
            Assert.Equal("DO8", Encoding.UTF8.GetString(sub.SubDeviceName).TrimEnd('\0'));
            Assert.Equal(1u, sub.ModuleOB8Len);
        }

        [Fact]
        public void WriteFunctionLayout()
        {
            // Names are padded to 32 bytes by MyByteToSpecialLen before they are sent.
            byte[] name = Encoding.UTF8.GetBytes("Mixed").MyByteToSpecialLen(32);
            // A layout is written as WriteFunctionStar, then one WriteFunctionDatas per entry,
            // then WriteFunctionFinish. Entry 0 is MIX itself, renamed "Mixed", and entry 1 is a
            // single submodule, DI8a, so MIX's SubmoduleCount drops from 3 to 2.
            device.WriteFunctionStar(6);
            device.WriteFunctionDatas(6, 5, MIX, name, 2, 0, 1, name, 0, 0, 0, 0, 0, 0, 0, 0, 0);
            device.WriteFunctionDatas(6, 5, MIX, name, 2, 1, 17, Encoding.UTF8.GetBytes("DI8a").MyByteToSpecialLen(32), 1, 0, 0, 0, 0, 0, 0, 0, 1);
            device.WriteFunctionFinish(6);

            BladeIOFunctionDataStruct module = device.GetModuleFunctionInfo(5, 0);
            Assert.Equal(2u, module.SubmoduleCount);
            Assert.Equal("Mixed", Encoding.UTF8.GetString(module.DeviceName).TrimEnd('\0'));
            Assert.Equal("DI8a", Encoding.UTF8.GetString(device.GetModuleFunctionInfo(5, 1).SubDeviceName).TrimEnd('\0'));
            // The entry beyond the new layout no longer exists, and reading it throws an exception
            // whose message carries 0x00000041.
            Exception removed = Assert.ThrowsAny<Exception>(() => device.GetModuleFunctionInfo(5, 2));
            Assert.Contains("0x00000041", removed.Message);
        }

        [Fact]
        public void ReadConfigData()
        {
            // Reads the coupler's configuration; the last argument is the byte count asked for, as
            // the 8 in the write test shows.
            Assert.Equal(new byte[] { 1, 0, 0, 0 }, device.GetConfigsDatas(0, Coupler, 0, 1, 4));
        }

        [Fact]
        public void WriteConfigDataAndFinish()
        {
            byte[] config = { 1, 2, 3, 4, 5, 6, 7, 8 };
            device.SetConfigsDatas(3, 0, AI4, 1, config);
            // WriteConfigFinish returns true only while a written configuration is pending, so the
            // second call, with nothing new written, returns false.
            Assert.True(device.WriteConfigFinish());
            Assert.False(device.WriteConfigFinish());
            Assert.Equal(config, device.GetConfigsDatas(3, AI4, 0, 1, 8));
        }

        [Fact]
        public void ReadProcessData()
        {
            // AI4 at slot 3 answers with eight input bytes from the station file and an empty
            // OutputDatas.
            ProcessData data = device.ReadProcessDatas(3, 0, AI4, 1, 0, 4, 0, 0, 0, 0, 0, 0);
            Assert.Equal(new byte[] { 0xE8, 0x03, 0, 0, 0xD0, 0x07, 0, 0 }, data.InputDatas);
            Assert.Empty(data.OutputDatas);

            // A submodule is read by its slot, entry index and submodule ID: MIX's DI8 is entry 1
            // with ID 17, and it answers one input byte.
            ProcessData sub = device.ReadProcessDatas(5, 1, MIX, 17, 1, 0, 0, 0, 0, 0, 0, 0);
            Assert.Equal(new byte[] { 0x0F }, sub.InputDatas);
        }

        [Fact]
        public void WriteProcessData()
        {
            // Four bytes written to AO2's outputs are read back unchanged through OutputDatas.
            device.WriteProcessDatas(4, 0, AO2, 1, 0, 2, 0, 0, new byte[] { 0x34, 0x12, 0x78, 0x56 });
            ProcessData data = device.ReadProcessDatas(4, 0, AO2, 1, 0, 0, 0, 0, 0, 2, 0, 0);
            Assert.Equal(new byte[] { 0x34, 0x12, 0x78, 0x56 }, data.OutputDatas);
        }

        [Fact]
        public void RestartDevice()
        {
            // DO16's outputs are set non-zero before the restart, so that the zeros read
            // afterwards show the restart cleared them.
            device.WriteProcessDatas(2, 0, DO16, 1, 2, 0, 0, 0, new byte[] { 0xFF, 0xFF, 0, 0 });
            device.RestartDevice();
            // The restarted station has dropped the link: it is opened again.
            device.Dispose();
            // The same AIODevice object is opened again after Dispose.
            device.OpenPort("", "127.0.0.1", false);
            Assert.Equal(new byte[] { 0, 0 }, device.ReadProcessDatas(2, 0, DO16, 1, 0, 0, 0, 0, 2, 0, 0, 0).OutputDatas);
        }
    }
}
