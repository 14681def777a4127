/*
 * Checks the model classes against the device description that a collection fixture loads once:
 * finder lookups, slot and subslot admission, parameter packing, address maps for three coupler
 * protocols, and process-image packing. Tests that need a board build a fresh one through Coupler
 * or Station, so no board state carries between tests. The profile is still a static field,
 * though, and two tests change shared state (a parameter's AllowedValues and the current culture),
 * restoring it in finally blocks. Logged captures what the program's logger appended while an
 * action ran, so refusals can be checked by their message text.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using GSDPro;
using LanguageSetting;
using RenveLix.Loggers;
using RenveLix.Model;
using RenveLix.Tools;
using Xunit;

namespace RenveLix.Tests
{
    /// <summary>
    /// The shipped device description, loaded as the program's profile for every model test.
    /// </summary>
    public class ProfileFixture
    {
        /// <summary>
        /// The file is copied next to the test assembly, so the path does not depend on the working
        /// directory.
        /// </summary>
        public static readonly string GsdPath = Path.Combine(AppContext.BaseDirectory, "GSD", "RemoteIO.gsd");

        /// <summary>
        /// xUnit builds this once for the "Profile" collection, before any of its tests run, and
        /// each model test reads the static field it sets.
        /// </summary>
        public ProfileFixture()
        {
            PubFile._iSo15745Profile = XmlSerializeHelper.Deserialize<ISO15745Profile>(File.ReadAllText(GsdPath));
        }
    }

    /// <summary>
    /// Tests in one collection do not run in parallel, which matters because they all share the
    /// static profile and some change it.
    /// </summary>
    [CollectionDefinition("Profile")]
    public class ProfileCollection : ICollectionFixture<ProfileFixture>
    {
    }

    /// <summary>
    /// The device description, the station rules, parameters and the address map,
    /// through the model classes as the program joins them.
    /// </summary>
    [Collection("Profile")]
    public class ModelTests
    {
        /// <summary>
        /// Device access point IDs of the three couplers, passed to FindDeviceAccessPointItem.
        /// </summary>
        public const uint Gateway = 0x1001, MasterSlave = 0x1002, Codesys = 0x1003;

        /// <summary>
        /// Read on every use, so it sees whatever the fixture stored.
        /// </summary>
        private static ISO15745Profile Profile => PubFile._iSo15745Profile;

        public static CommBoardModel Coupler(uint id)
        {
            return new CommBoardModel(Profile.FindDeviceAccessPointItem(id));
        }

        /// <summary>
        /// The entries the program's log got while action ran.
        /// </summary>
        public static string Logged(Action action)
        {
            // The cast assumes the factory hands out a DefaultLogger, since only that type exposes
            // the directory.
            string dir = ((DefaultLogger)LoggerFactory.GetLogger()).LogDir;
            Directory.CreateDirectory(dir);
            // The logger's daily file, named by the current date; an action that runs across
            // midnight would be read from the wrong file.
            string file = Path.Combine(dir, DateTime.Now.ToString("yyyyMMdd") + ".log");
            // Remembering the length before the action lets the read below return only the entries
            // the action added.
            long start = File.Exists(file) ? new FileInfo(file).Length : 0;
            action();
            // ReadWrite sharing lets the file open while the logger may still hold it for writing.
            // FileMode.Open throws if the action logged nothing and the file did not exist before.
            using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // Skips everything that was in the log before the action.
                stream.Seek(start, SeekOrigin.Begin);
                return new StreamReader(stream).ReadToEnd();
            }
        }

        [Fact]
        public void ShippedDescriptionLoadsAndItsFindersReturnItsItems()
        {
            Assert.Equal("e3网关", Profile.GetTextByTextID(Profile.FindDeviceAccessPointItem(Gateway).ModuleInfo.Protocol.TextId));
            Assert.Equal("codesys从站", Profile.GetTextByTextID(Profile.FindDeviceAccessPointItem(Codesys).ModuleInfo.Protocol.TextId));
            Assert.Equal("AI4", Profile.FindModuleItem(0x2003).ID);
            Assert.Equal("0x00000011", Profile.FindSubModuleItem("SM_DI8").SubmoduleIdentNumber);
            Assert.Equal("SM_DO8", Profile.FindSubmoduleItem(0x2005, 0x12).ID);
            Assert.Null(Profile.FindModuleItem(0x9999));
            // The finder takes both the numeric error type and its hex text and returns the
            // matching error message.
            Assert.Equal("The module ID differs from the station's", Profile.GetErrorTextByErrorTypeUInt(0x42, "0x00000042"));
            Assert.NotEmpty(Profile.ProfileBody.ApplicationProcess.CategoryList);
            Assert.NotEmpty(Profile.ProfileBody.ApplicationProcess.ValueList);
        }

        [Fact]
        public void SlotAndPowerRules()
        {
            CommBoardModel board = Coupler(Gateway);
            ModuleItem power = Profile.FindModuleItem(0x3001), ao2 = Profile.FindModuleItem(0x2004);
            // The module dialog takes PWR as a power module (unconfirmed) and checks its slots on
            // add (the catalogue's support icon).
            Assert.False(power.ModuleInfo.ConfigConfirm);
            Assert.Equal("Images/icon_support.png", RenveLix.Properties.Resources.None2);

            // The marks around the numbers are hidden strings, which come back as their digits.
            string refused = Logged(() => Assert.False(board.CheckSlotAndPower(power)));
            // On an empty board the next slot is 1, but the power module allows only slots 2 to
            // 32, so the check fails and logs Slot_overrun with the slot and the allowed range.
            Assert.Contains(string.Format(AIOStringInfo.Slot_overrun, "20566" + 1 + "20566", "20566" + "2-32".SlotValidView() + "20566"), refused);

            // Three AO2 modules are admitted one by one, each checked before it is added.
            for (int i = 0; i < 3; i++)
            {
                Assert.True(board.CheckSlotAndPower(ao2));
                board.AddModule(0x2004);
            }
            // A fourth AO2 is refused until power is supplied, and the log names the count 3.
            string needPower = Logged(() => Assert.False(board.CheckSlotAndPower(ao2)));
            Assert.Contains(string.Format(AIOStringInfo.NeedPowerModule, "3"), needPower);

            // With three modules placed the next slot is 4, inside 2-32, so the power module is
            // now admitted and the AO2 after it passes.
            Assert.True(board.CheckSlotAndPower(power));
            board.AddModule(0x3001);
            Assert.True(board.CheckSlotAndPower(ao2));
            // The three AO2 modules hold slots 1 to 3, and the power module reports slot 0 in the
            // list.
            Assert.Equal(new byte[] { 1, 2, 3, 0 }, board.Modules.Select(m => m.SlotNum));

            // A list of single slots and ranges allows both.
            Assert.True(board.CheckSlotNum(1, "1 3-5"));
            Assert.True(board.CheckSlotNum(4, "1 3-5"));
            Assert.False(board.CheckSlotNum(2, "1 3-5"));
        }

        [Fact]
        public void SubslotRules()
        {
            ModuleModel carrier = Coupler(Gateway).AddModule(0x2005);
            SubmoduleItem di8 = Profile.FindSubModuleItem("SM_DI8"), do8 = Profile.FindSubModuleItem("SM_DO8");
            // The submodule dialog reads ranges as "a...b", the model as "a-b": the lists are
            // single numbers, which both take alike.
            Assert.All(carrier.ModuleItem.UseableSubmodules.SelectMany(u => u.AllowedInSubslots.Split(' ')), t => Assert.True(int.TryParse(t, out _)));

            // DO8 is refused as the first submodule, and the log names subslot 1 against the
            // allowed "3".
            string refused = Logged(() => Assert.False(carrier.CheckSubSlot(do8)));
            Assert.Contains(string.Format(AIOStringInfo.Subslot_overrun, "20566" + 1 + "20566", "3".SlotValidView_Sub()), refused);

            Assert.True(carrier.CheckSubSlot(di8));
            carrier.AddSubModule("SM_DI8");
            // After DI8 occupies the first place, DO8 is admitted and lands at subslot 2, carrying
            // the carrier's module ID and its own submodule ID.
            Assert.True(carrier.CheckSubSlot(do8));
            SubmoduleModel sub = carrier.AddSubModule("SM_DO8");
            Assert.Equal(2, sub.SubSlotNum);
            Assert.Equal(0x2005u, sub.ModuleID);
            Assert.Equal(0x12u, sub.SubModuleID);
            // DI16 lists no useable submodule DI8, so the check fails there.
            Assert.False(Coupler(Gateway).AddModule(0x2001).CheckSubSlot(di8));
        }

        [Fact]
        public void ParameterTextIsPackedIntoItsRecordAndRefusedOutOfRange()
        {
            CommBoardModel board = Coupler(Gateway);
            RecordDataItemModel record = board.VirtualSubmoduleItem.RecordDataList[0];
            RefModel watchdog = record.RefList[0], diagnostics = record.RefList[1];
            // Defaults packed into one record: watchdog 100 as two little-endian bytes (100, 0),
            // then diagnostics 1.
            Assert.Equal(new byte[] { 100, 0, 1, 0 }, board.VirtualSubmoduleItem.ConfigDatas);

            watchdog.DatasText = "500";
            diagnostics.DatasText = "0";
            // 500 is 0x01F4, stored low byte first as F4 01; diagnostics 0 clears its byte.
            Assert.Equal(new byte[] { 0xF4, 0x01, 0, 0 }, board.VirtualSubmoduleItem.ConfigDatas);

            board.VirtualSubmoduleItem.ConfigDatas = new byte[] { 0x20, 0x03, 1, 0 };
            // Writing the whole record unpacks into each parameter: 0x0320 is 800, and the third
            // byte gives 1.
            Assert.Equal("800", watchdog.DatasText);
            Assert.Equal("1", diagnostics.DatasText);

            // 5000 lies outside the allowed 10~1000, so the setter throws and the message quotes
            // the range.
            Exception refused = Assert.ThrowsAny<Exception>(() => watchdog.DatasText = "5000");
            Assert.Contains("10~1000", refused.Message);
            // A bit parameter accepts only 0 or 1, so byte 2 is refused. The record stays as
            // written before, shown in the check after this.
            Exception bit = Assert.ThrowsAny<Exception>(() => diagnostics.Datas = new byte[] { 2 });
            Assert.Equal(string.Format(CnifLibX.ProjectBill.GetCharInfo("10012", "368"), 0, 2), bit.Message);
            Assert.Equal(new byte[] { 0x20, 0x03, 1, 0 }, board.VirtualSubmoduleItem.ConfigDatas);

            // The coupler's address is kept only when all of it is an IPv4 address.
            board.IPAddress = "192.168.0.10";
            board.IPAddress = "192.168.0.300";
            // "300" is not a valid octet, so the previous address stays.
            Assert.Equal("192.168.0.10", board.IPAddress);

            // A parameter whose description lists no allowed values takes any value of its type.
            ParameterRecordDataItemRef substitute = Profile.FindModuleItem(0x2004).VirtualSubmoduleList[0].RecordDataList[0].Ref[0];
            string allowed = substitute.AllowedValues;
            // With no allowed values the model falls back to the type's own range; the finally
            // block restores the shared description for the other tests.
            substitute.AllowedValues = null;
            try
            {
                ModuleModel ao2 = Coupler(Gateway).AddModule(0x2004);
                ao2.VirtualSubmoduleItem.RecordDataList[0].RefList[0].DatasText = "-5";
                // -5 as a 16-bit two's complement is 0xFFFB, stored little-endian as FB FF.
                Assert.Equal(new byte[] { 0xFB, 0xFF, 0, 0 }, ao2.VirtualSubmoduleItem.ConfigDatas);
                Exception notANumber = Assert.ThrowsAny<Exception>(() => ao2.VirtualSubmoduleItem.RecordDataList[0].RefList[0].DatasText = "x");
                // Text that does not parse as an integer is refused with the range message, whose
                // range part is only "," and whose type is Integer.
                Assert.Equal(string.Format(AIOStringInfo.ErrDataValueRange, ",", AIOStringInfo.Integer), notANumber.Message);
            }
            finally
            {
                substitute.AllowedValues = allowed;
            }

            // A visible string in a little-endian record reads back as it was written.
            RefModel name = new RefModel(Coupler(Gateway).VirtualSubmoduleItem.RecordDataList[0], new ParameterRecordDataItemRef { DataType = "VisibleString", Length = 4 });
            name.DatasText = "ab";
            Assert.Equal("ab", name.DatasText);
        }

        [Fact]
        public void GatewayMapsBitsAndWords()
        {
            CommBoardModel board = Station(Gateway);
            AddressItem[] map = board.AddressItems.ToArray();
            // The gateway coupler's own entries take input words 0 and 1, which is why AI4 starts
            // at word 2.
            Assert.Equal(new uint?[] { 0, 1 }, map.Where(a => a.SubmoduleName == "0_Gateway coupler").Select(a => a.InputWord));
            Assert.Equal(Enumerable.Range(0, 16).Select(i => (uint?)i), board.Modules[0].AddressItems.Select(a => a.InputBit));
            // Each AI4 channel takes one word, 2 to 5.
            Assert.Equal(new uint?[] { 2, 3, 4, 5 }, board.Modules[1].AddressItems.Select(a => a.InputWord));
            // DO16 is mapped in bits, so AO2's output words start at 0.
            Assert.Equal(new uint?[] { 0, 1 }, board.Modules[3].AddressItems.Select(a => a.OutputWord));
            AddressItem[] sub = board.Modules[4].SubModules[0].AddressItems.ToArray();
            // DI8 in the carrier continues the input bit count after DI16's bits 0 to 15.
            Assert.Equal(Enumerable.Range(16, 8).Select(i => (uint?)i), sub.Select(a => a.InputBit));
            Assert.Equal("DI0", sub[0].Text);
        }

        [Fact]
        public void MasterSlaveMapsBytesAndBitOffsets()
        {
            CommBoardModel board = Station(MasterSlave);
            AddressItem[] di = board.Modules[0].AddressItems.ToArray();
            Assert.Equal(16, di.Length);
            // Channels 0-7 share byte 2 and channels 8-15 byte 3, and BitOffset gives the position
            // within that byte.
            Assert.Equal(new uint?[] { 2, 2 }, new[] { di[0].Input, di[7].Input });
            Assert.Equal(new uint?[] { 3, 3 }, new[] { di[8].Input, di[15].Input });
            Assert.Equal(new uint[] { 0, 7, 0, 7 }, new[] { di[0].BitOffset, di[7].BitOffset, di[8].BitOffset, di[15].BitOffset });
            Assert.Equal("bit", di[0].ByteCount);
            // Each AI4 channel takes two bytes, so its channels start at 4, 6, 8 and 10.
            Assert.Equal(new uint?[] { 4, 6, 8, 10 }, board.Modules[1].AddressItems.Select(a => a.Input));
            Assert.Equal("2", board.Modules[1].AddressItems[0].ByteCount);
            // DO16 fills output bytes 0 and 1, so AO2's channels begin at byte 2.
            Assert.Equal(new uint?[] { 2, 4 }, board.Modules[3].AddressItems.Select(a => a.Output));
        }

        [Fact]
        public void CodesysMapsEdsEntries()
        {
            CommBoardModel board = Station(Codesys);
            AddressItem[] di = board.Modules[0].AddressItems.ToArray();
            Assert.Equal("%IX0.", di[0].Index);
            // Eight bit channels share one subindex, so channel 8 moves to the next.
            Assert.Equal(new[] { "I01", "I01", "I02" }, new[] { di[0].Subindex, di[7].Subindex, di[8].Subindex });
            Assert.Equal("1_RIO-DI16_Inputs 0-7", di[0].EdsName);
            // Every address entry has an EDS counterpart.
            Assert.Equal(board.AddressItems.Count, board.EDSAddressItems.Count);
            Assert.Contains(board.EDSAddressItems, a => a.Index == "%QX0." && a.Text == "DO0");
            Assert.Contains(board.EDSAddressItems, a => a.Index == "%IW" && a.Text == "AI channel 1");
        }

        /// <summary>
        /// A coupler of the given protocol with DI16, AI4, DO16, AO2 and a carrier holding DI8.
        /// </summary>
        public static CommBoardModel Station(uint coupler)
        {
            CommBoardModel board = Coupler(coupler);
            // Module order fixes the Modules indexes the tests use: 0 DI16, 1 AI4, 2 DO16, 3 AO2,
            // 4 carrier.
            foreach (uint id in new uint[] { 0x2001, 0x2003, 0x2002, 0x2004, 0x2005 })
            {
                board.AddModule(id);
            }
            board.Modules[4].AddSubModule("SM_DI8");
            return board;
        }

        [Fact]
        public void IoData_PacksTheProcessImage()
        {
            CommBoardModel board = Station(Gateway);
            IoDataModel ai = board.Modules[1].VirtualSubmoduleItem.IoData;
            // Four 2-byte channels take 8 bytes, so channel 3 gets bytes 6 and 7.
            ai.InputDatas = new byte[] { 1, 0, 2, 0, 3, 0, 0xFF, 0xFF };
            Assert.Equal(new byte[] { 0xFF, 0xFF }, ai.Input[3].Datas);
            // Data of the wrong length is refused, and the message gives the expected 8 and the
            // given 6.
            Exception shortData = Assert.ThrowsAny<Exception>(() => ai.InputDatas = new byte[6]);
            Assert.Equal(string.Format(AIOStringInfo.ErrDataLength, 8, 6), shortData.Message);

            IoDataModel outputs = board.Modules[2].VirtualSubmoduleItem.IoData;
            // DO16 is split into two one-byte channels; the second gets a pending value 0xAA
            // flagged for download.
            outputs.OutputDatas = new byte[] { 0x0F, 0xF0 };
            outputs.Output[1].DatasTemp = new byte[] { 0xAA };
            outputs.Output[1].IsCurrentDataDown = true;
            // The first read substitutes the pending byte for the flagged channel.
            Assert.Equal(new byte[] { 0x0F, 0xAA, 0, 0 }, outputs.OutputDatasTemp);
            // A second read returns the live byte 0xF0, so the first read has used up the pending
            // flag.
            Assert.Equal(new byte[] { 0x0F, 0xF0, 0, 0 }, outputs.OutputDatasTemp);

            // A signed byte above 0x7F shows as its negative value in decimal.
            DataItemObject signed = new DataItemObject(ai, new DataItemT { DataType = "Integer8" }, "I8", "", false) { IsHexDisplay = false };
            signed.Datas = new byte[] { 0xFE };
            // 0xFE read as a signed byte is 254 - 256 = -2.
            Assert.Equal("-2", signed.DatasText);

            // A big-endian array shows its first element, the one an edit writes.
            DataItemObject words = new DataItemObject(ai, new DataItemT { DataType = "Unsigned16", Length = 2 }, "U16", "", false) { IsHexDisplay = false, IsBigEndian = true };
            words.DatasTempText = "258";
            // 258 is 0x0102, written high byte first as 01 02 into the first element; the second
            // element stays zero.
            Assert.Equal(new byte[] { 1, 2, 0, 0 }, words.DatasTemp);
            Assert.Equal("258", words.DatasTempText);

            // A float is read back in the culture it is shown in, whatever the machine's culture.
            CultureInfo machine = CultureInfo.CurrentCulture;
            // A culture with the decimal and group separators swapped, so a parse that followed
            // the machine culture would read "1.5" wrongly.
            CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            comma.NumberFormat.NumberGroupSeparator = ".";
            // Changes the thread's culture, which other code on this thread would see, so the
            // finally block restores it.
            CultureInfo.CurrentCulture = comma;
            try
            {
                DataItemObject real = new DataItemObject(ai, new DataItemT { DataType = "Float32" }, "F", "", false) { IsHexDisplay = false };
                real.DatasTempText = "1.5";
                Assert.Equal("1.5", real.DatasTempText);
            }
            finally
            {
                CultureInfo.CurrentCulture = machine;
            }
        }
    }
}
