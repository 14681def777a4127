using System;
using System.IO;
using System.Linq;
using LanguageSetting;
using RenveLix.Model;
using RenveLix.Tools;
using UglyToad.PdfPig;
using Xunit;

namespace RenveLix.Tests
{
    /// <summary>
    /// The exports of a built station. DoSaveMap, DoSaveDocument (MainViewModel) and
    /// DoExportEDS (CommBoardViewModel) reach the tree nodes, whose base holds a WPF type, so they
    /// can't run here; what runs beneath them is tested: the PDF writer with the shipped font, and
    /// the EDS export's entries and template.
    /// </summary>
    [Collection("Profile")]
    public class ExportTests
    {
        public const uint EthernetIp = 0x1004;

        [Fact]
        public void DocumentPdfHoldsTheStationTable()
        {
            CommBoardModel board = ModelTests.Station(ModelTests.Gateway);
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");

            // The calls DoSaveDocument makes for a coupler's table (two of its columns).
            PdfBase pdf = new PdfBase(path);
            pdf.AddOnePageText("Project1");
            pdf.AddParagraphName(board.DisplayName);
            var table = PdfHelper.CreatPdfTable(new float[] { 1, 2 }, 1);
            table.AddColumnHeaderCell(AIOStringInfo.AioBox_SlotNum);
            table.AddColumnHeaderCell(AIOStringInfo.AIOBoxBase_ID);
            foreach (ModuleModel module in board.Modules)
            {
                table.AddCellText(module.SlotNum.ToString());
                table.AddCellText("0x" + module.ModuleID.ToString("X8"));
            }
            pdf.AddTable(table);
            pdf.ExportPDF();

            using (PdfDocument document = PdfDocument.Open(path))
            {
                string[] words = document.GetPages().SelectMany(p => p.GetWords()).Select(w => w.Text).ToArray();
                Assert.Equal(new[] { "Project1", "Gateway", "coupler", AIOStringInfo.AioBox_SlotNum, AIOStringInfo.AIOBoxBase_ID, "1", "0x00002001" }, words.Take(7));
                Assert.Equal(new[] { "5", "0x00002005", "1" }, words.Skip(words.Length - 3));
            }
            File.Delete(path);
        }

        [Fact]
        public void EthernetIpStationGivesTheEdsIndexesAndItsTemplateShips()
        {
            CommBoardModel board = ModelTests.Station(EthernetIp);

            // DoExportEDS sorts the entries by these indexes: input and output bytes of bits,
            // input and output words.
            Assert.Equal(new[] { "%IW", "%IX0.", "%QW", "%QX0." }, board.EDSAddressItems.Select(a => a.Index).Distinct().OrderBy(i => i, StringComparer.Ordinal));
            Assert.Contains(board.EDSAddressItems, a => a.Index == "%QX0." && a.Subindex == "Q02" && a.BitOffset == 0);

            // The template it reads: an .eds beside the program under Data/EDS whose path holds
            // the coupler's English name.
            string template = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Data", "EDS"), "*.eds").Single(p => p.Contains(board.EnglishName));
            Assert.Matches(@"^\[1[3-6][1-9]\]", File.ReadLines(template).First());
        }
    }
}
