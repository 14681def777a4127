/*
 * Builds an EDS file for the current communication board and writes it to a path the user picks.
 * It loads a template .eds from the application's Data\EDS folder whose path contains the board's
 * English name and splits it into sections with getEdsGroup. Each matching EDS address item
 * becomes a new section through AddEdsEntry, and the items are counted per address type. Those
 * counts are rounded up into chunk counts that drive the getDataDic14xx/16xx/18xx/1Axx builders,
 * whose results are merged with the per-item sections and passed through GetNewLineData and
 * GetUpdateOptObjs before the lines are saved as UTF-8 with CRLF endings. Failures are logged
 * through Logger rather than thrown.
 */
using Xceed.Wpf.Toolkit;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using RenveLix.Model;

namespace RenveLix.ViewModel.DockingManagerVMModules
{
    public partial class CommBoardViewModel : AioNodeViewModel
    {
        /// <summary>
        /// 匯出EDS檔
        /// </summary>
        public void DoExportEDS()
        {
            // Everything, including the dialog and the file I/O, runs inside one try, so any
            // exception ends the export with only its message logged and nothing is rethrown.
            try
            {
                // These are compared to AddressItem.Index by exact string equality, so an Index
                // must equal one of these strings, not merely start with it.
                string fileTypeStr112F = "%IX0.";
                string fileTypeStr114F = "%QX0.";
                string fileTypeStr116F = "%IW";
                string fileTypeStr118F = "%QW";
                string fileTypeStr112 = "%ID";
                string fileTypeStr114 = "%QD";
                string fileTypeStr116 = "%ML";
                string fileTypeStr118 = "%ML";

                // The WPF SaveFileDialog returns a nullable bool, so the == true test treats both
                // cancel (false) and null as "do nothing".
                Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
                saveFileDialog.Title = LanguageSetting.AIOStringInfo.ExportEDS;                                                    //"本機匯出EDS檔";
                saveFileDialog.Filter = "EDS Files (*.eds)|*.eds";
                // The default name is the board's English name plus -EDS, and with the default
                // AddExtension setting the .eds extension from the filter is appended.
                saveFileDialog.FileName = CommBoard.EnglishName + "-EDS";
                if (saveFileDialog.ShowDialog() == true)
                {
                    string filePath = saveFileDialog.FileName;
                    // The template folder is resolved from the application base directory, not the
                    // working directory, and a missing folder logs PathNotExist and returns before
                    // any file is written.
                    string workSpacePath = AppDomain.CurrentDomain.BaseDirectory + "\\Data\\EDS\\";
                    if (Directory.Exists(workSpacePath) == false)
                    {
                        Logger.Error(NodeName, string.Format(LanguageSetting.AIOStringInfo.PathNotExist, workSpacePath)); return;
                    }
                    List<string> edsStrList = new List<string>();
                    List<string> allEdsStrList = new List<string>();
                    Dictionary<string, List<string>> edsContentDic = new Dictionary<string, List<string>>();
                    Dictionary<string, List<string>> allEdsContentDic = new Dictionary<string, List<string>>();

                    // GetFileSystemEntries returns both files and directories, and the filter
                    // keeps any entry whose full path ends with ".eds", compared case-sensitively.
                    IEnumerable<string> lists = Directory.GetFileSystemEntries(workSpacePath).Where(p => p.EndsWith(".eds"));
                    if (lists != null)
                    {
                        // The match is a substring test on the full path, so the first entry
                        // containing the English name anywhere wins; with no match edsPath is null
                        // and the else branch logs EDSFileNotExist and returns.
                        string edsPath = lists.Where(p => p.Contains(CommBoard.EnglishName)).FirstOrDefault();
                        if (edsPath != null)
                        {
                            // 讀入原始EDS檔
                            edsStrList = File.ReadLines(@edsPath).ToList();

                            // getEdsGroup splits the template lines into sections keyed by header
                            // text, and the StartsWith("[1000") style filters below rely on those
                            // keys keeping the opening bracket.
                            edsContentDic = getEdsGroup(edsStrList);
                            // GetBaseLineData derives the starting output line list from the
                            // template sections and the board, and the later steps rewrite that
                            // list.
                            allEdsStrList = GetBaseLineData(edsContentDic, CommBoard);

                            // These are new dictionaries holding the template sections whose keys
                            // start with each index; AddEdsEntry adds the per-item sections to
                            // them, and all of them are merged into allEdsContentDic further down.
                            Dictionary<string, List<string>> dicEds1000 = edsContentDic.Where(x => x.Key.StartsWith("[1000")).ToDictionary(x => x.Key, x => x.Value);
                            Dictionary<string, List<string>> dicEds1001 = edsContentDic.Where(x => x.Key.StartsWith("[1001")).ToDictionary(x => x.Key, x => x.Value);
                            Dictionary<string, List<string>> dicEds1008 = edsContentDic.Where(x => x.Key.StartsWith("[1008")).ToDictionary(x => x.Key, x => x.Value);
                            Dictionary<string, List<string>> dicEds1009 = edsContentDic.Where(x => x.Key.StartsWith("[1009")).ToDictionary(x => x.Key, x => x.Value);
                            Dictionary<string, List<string>> dicEds100A = edsContentDic.Where(x => x.Key.StartsWith("[100A")).ToDictionary(x => x.Key, x => x.Value);
                            Dictionary<string, List<string>> dicEds1018 = edsContentDic.Where(x => x.Key.StartsWith("[1018")).ToDictionary(x => x.Key, x => x.Value);
                            Dictionary<string, List<string>> dicEds1019 = edsContentDic.Where(x => x.Key.StartsWith("[1019")).ToDictionary(x => x.Key, x => x.Value);
                            Dictionary<string, List<string>> dicEds101A = edsContentDic.Where(x => x.Key.StartsWith("[101A")).ToDictionary(x => x.Key, x => x.Value);
                            // These running counters are passed by ref into the getDataDic
                            // builders, so each call sees the value left by the previous one; they
                            // must start at zero and stay shared across the three calls of each
                            // family.
                            int mode14xxVar = 0;
                            int mode16xxVar = 0;
                            int mode18xxVar = 0;
                            int mode1Axxvar = 0;

                            // Go by the increments below for which address type each counter
                            // tallies: %IX0. bumps out1800Cnt, %QX0. bumps out1400Cnt, %IW bumps
                            // in1800Cnt, %QW bumps in1400Cnt, %ID bumps out1A00Cnt and %QD bumps
                            // out1600Cnt.
                            int out1400Cnt = 0;//Output TPDO in 1400 Cnt
                            int in1400Cnt = 0;// Input RPDO in 1400 Cnt
                            int out1600Cnt = 0; // Output RPDO in 1400/1600 Cnt
                            int in1600Cnt = 0;//Input TPDO in 1400/1600 Cnt
                            int out1800Cnt = 0;//Output RPDO in 1800 Cnt
                            int in1800Cnt = 0;//Input TPDO in 1A00 Cnt
                            int out1A00Cnt = 0;//Output RPDO in 1A00 Cnt
                            int in1A00Cnt = 0;//Input TPDO in 1A00Cnt

                            // A null item list skips every per-item section and leaves all counts
                            // at zero, so none of the chunk builders below run.
                            if (CommBoard.EDSAddressItems != null)
                            {
                                // Each item is tested against the prefixes in order and the first
                                // equal one wins; items equal to none are ignored and not counted.
                                foreach (AddressItem item in CommBoard.EDSAddressItems)
                                {
                                    if (item.Index == fileTypeStr112F)
                                    {
                                        // Only the bit-offset-0 item of a bit address produces a
                                        // section and is counted; items at other bit offsets under
                                        // the same Index are skipped.
                                        if (item.BitOffset == 0)
                                        {
                                            // AddEdsEntry throws on a duplicate key, such as two
                                            // items with the same cleaned Subindex in one group,
                                            // and that aborts the whole export through the outer
                                            // catch.
                                            AddEdsEntry(dicEds1000, "<eds-key-1>", item, "<eds-name-1>", "<eds-line-3a>", "<eds-line-4a>", "<eds-line-7a>");
                                            out1800Cnt++;
                                        }
                                    }
                                    else if (item.Index == fileTypeStr114F)
                                    {
                                        if (item.BitOffset == 0)
                                        {
                                            AddEdsEntry(dicEds1001, "<eds-key-2>", item, "<eds-name-2>", "<eds-line-3b>", "<eds-line-4a>", "<eds-line-7b>");
                                            out1400Cnt++;
                                        }
                                    }
                                    else if (item.Index == fileTypeStr116F)
                                    {
                                        AddEdsEntry(dicEds1008, "<eds-key-3>", item, "<eds-name-2>", "<eds-line-3a>", "<eds-line-4b>", "<eds-line-7a>");
                                        in1800Cnt++;
                                    }
                                    else if (item.Index == fileTypeStr118F)
                                    {
                                        AddEdsEntry(dicEds1018, "<eds-key-4>", item, "<eds-name-2>", "<eds-line-3b>", "<eds-line-4b>", "<eds-line-7a>");
                                        in1400Cnt++;
                                    }
                                    else if (item.Index == fileTypeStr112)
                                    {
                                        AddEdsEntry(dicEds1009, "<eds-key-5>", item, "<eds-name-2>", "<eds-line-3a>", "<eds-line-4c>", "<eds-line-7a>");
                                        out1A00Cnt++;
                                    }
                                    else if (item.Index == fileTypeStr114)
                                    {
                                        AddEdsEntry(dicEds1019, "<eds-key-6>", item, "<eds-name-2>", "<eds-line-3b>", "<eds-line-4c>", "<eds-line-7a>");
                                        out1600Cnt++;
                                    }
                                    else if (item.Index == fileTypeStr116)
                                    {
                                        AddEdsEntry(dicEds100A, "<eds-key-7>", item, "<eds-name-2>", "<eds-line-3a>", "<eds-line-4d>", "<eds-line-7a>");
                                        in1600Cnt++;
                                    }
                                    else if (item.Index == fileTypeStr118)
                                    {
                                        AddEdsEntry(dicEds101A, "<eds-key-8>", item, "<eds-name-2>", "<eds-line-3b>", "<eds-line-4d>", "<eds-line-7a>");
                                        in1A00Cnt++;
                                    }
                                }
                            }

                            //*******************************************//
                            //******** Input / Outout 14xx變動數 ********//
                            //*******************************************//
                            int mode14N = out1400Cnt % 8;
                            // This is ceiling division into chunks of 8: out1400Cnt = 10 gives
                            // mode14N = 2 and mode14xxCount = 2, and the remainder 2 is handed to
                            // getDataDic16xx along with the chunk count.
                            int mode14xxCount = mode14N == 0 ? out1400Cnt / 8 : out1400Cnt / 8 + 1;
                            //*******************************************//
                            //******** Input 16xx 變動數 ********//
                            //****************************************//
                            int mode16N = in1400Cnt % 4;
                            // This uses chunks of 4: in1400Cnt = 9 gives 9 % 4 = 1, so
                            // mode16xxCount = 9 / 4 + 1 = 3.
                            int mode16xxCount = mode16N == 0 ? in1400Cnt / 4 : in1400Cnt / 4 + 1;
                            //*******************************************//
                            //******** Output 16xx變動數 ********//
                            //******************************************//
                            int mode26N = out1600Cnt % 2;
                            // This uses chunks of 2: out1600Cnt = 5 gives remainder 1 and 3
                            // chunks, while a count of 0 gives 0 chunks and skips its builder
                            // block.
                            int mode26xxCount = mode26N == 0 ? out1600Cnt / 2 : out1600Cnt / 2 + 1;
                            //*******************************************//
                            //******** Input / Outout 18xx變動數 ********//
                            //*******************************************//
                            int mode18N = out1800Cnt % 8;
                            // The same 8-wide rule applies to the %IX0. tally, so 16 items give 2
                            // chunks with remainder 0.
                            int mode18xxCount = mode18N == 0 ? out1800Cnt / 8 : out1800Cnt / 8 + 1;
                            //*******************************************//
                            //******** Input 1Axx變動數 ********//
                            //******************************************//
                            int mode1AN = in1800Cnt % 4;
                            // The %IW tally is split into chunks of 4, so 6 items give remainder 2
                            // and 2 chunks.
                            int mode1Axxvar2 = mode1AN == 0 ? in1800Cnt / 4 : in1800Cnt / 4 + 1;
                            //*******************************************//
                            //******** Output 1Axx變動數 ********//
                            //******************************************//
                            int mode2AN = out1A00Cnt % 2;
                            // The %ID tally is split into chunks of 2, so 3 items give remainder 1
                            // and 2 chunks.
                            int mode2Axxvar2 = mode2AN == 0 ? out1A00Cnt / 2 : out1A00Cnt / 2 + 1;

                            // 取得 14xx、16xx、18xx、1Axx新EDS內容
                            Dictionary<string, List<string>> newDicEds14xx = new Dictionary<string, List<string>>();
                            Dictionary<string, List<string>> newDicEds16xx = new Dictionary<string, List<string>>();
                            Dictionary<string, List<string>> newDicEds18xx = new Dictionary<string, List<string>>();
                            Dictionary<string, List<string>> newDicEds1Axx = new Dictionary<string, List<string>>();
                            // The order of these three blocks matters because each one reads the
                            // ref counters left by the one before; the chunk sizes 8, 4 and 2
                            // paired with the widths 8, 16 and 32 each multiply to 64.
                            if (mode14xxCount != 0)//Output
                            {
                                getDataDic14xx(mode14xxCount, newDicEds14xx, ref mode14xxVar);
                                getDataDic16xx(mode14xxCount, newDicEds16xx, 8, mode14N, ref mode16xxVar);
                            }
                            if (mode16xxCount != 0)//Input
                            {
                                getDataDic14xx(mode16xxCount, newDicEds14xx, ref mode14xxVar);
                                getDataDic16xx(mode16xxCount, newDicEds16xx, 16, mode16N, ref mode16xxVar);
                            }
                            if (mode26xxCount != 0)//Obuput (備用)
                            {
                                getDataDic14xx(mode26xxCount, newDicEds14xx, ref mode14xxVar);
                                getDataDic16xx(mode26xxCount, newDicEds16xx, 32, mode26N, ref mode16xxVar);
                            }
                            // The 18xx/1Axx family mirrors the blocks above, driven by the %IX0.,
                            // %IW and %ID tallies, and shares mode18xxVar and mode1Axxvar the same
                            // way.
                            if (mode18xxCount != 0)//Output
                            {
                                getDataDic18xx(mode18xxCount, newDicEds18xx, ref mode18xxVar);
                                getDataDic1Axx(mode18xxCount, newDicEds1Axx, 8, mode18N, ref mode1Axxvar);
                            }
                            if (mode1Axxvar2 != 0) //Input
                            {
                                getDataDic18xx(mode1Axxvar2, newDicEds18xx, ref mode18xxVar);
                                getDataDic1Axx(mode1Axxvar2, newDicEds1Axx, 16, mode1AN, ref mode1Axxvar);
                            }
                            if (mode2Axxvar2 != 0) //Output (備用)
                            {
                                getDataDic18xx(mode2Axxvar2, newDicEds18xx, ref mode18xxVar);
                                getDataDic1Axx(mode2Axxvar2, newDicEds1Axx, 32, mode2AN, ref mode1Axxvar);
                            }

                            // This merges every generated and per-item section into one
                            // dictionary; Dictionary.Add throws ArgumentException if a key appears
                            // twice, which the outer catch logs, and no file is written.
                            foreach (var entry in newDicEds14xx)
                            {
                                allEdsContentDic.Add(entry.Key, entry.Value);
                            }
                            foreach (var entry in newDicEds16xx)
                            {
                                allEdsContentDic.Add(entry.Key, entry.Value);
                            }
                            foreach (var entry in newDicEds18xx)
                            {
                                allEdsContentDic.Add(entry.Key, entry.Value);
                            }
                            foreach (var entry in newDicEds1Axx)
                            {
                                allEdsContentDic.Add(entry.Key, entry.Value);
                            }
                            foreach (var entry in dicEds1000)
                            {
                                allEdsContentDic.Add(entry.Key, entry.Value);
                            }
                            foreach (var entry in dicEds1001)
                            {
                                allEdsContentDic.Add(entry.Key, entry.Value);
                            }
                            foreach (var entry in dicEds1008)
                            {
                                allEdsContentDic.Add(entry.Key, entry.Value);
                            }
                            foreach (var entry in dicEds1009)
                            {
                                allEdsContentDic.Add(entry.Key, entry.Value);
                            }
                            foreach (var entry in dicEds100A)
                            {
                                allEdsContentDic.Add(entry.Key, entry.Value);
                            }
                            foreach (var entry in dicEds1018)
                            {
                                allEdsContentDic.Add(entry.Key, entry.Value);
                            }
                            foreach (var entry in dicEds1019)
                            {
                                allEdsContentDic.Add(entry.Key, entry.Value);
                            }
                            foreach (var entry in dicEds101A)
                            {
                                allEdsContentDic.Add(entry.Key, entry.Value);
                            }

                            //取得新EDS內容
                            allEdsStrList = GetNewLineData(allEdsContentDic, allEdsStrList);

                            // GetNewLineData first combines the merged sections with the base
                            // lines, and GetUpdateOptObjs then gets the same merged dictionary
                            // plus that result, so the order of these two calls matters.
                            allEdsStrList = GetUpdateOptObjs(allEdsContentDic, allEdsStrList);
                        }

                        else
                        {
                            Logger.Error(NodeName, string.Format(LanguageSetting.AIOStringInfo.EDSFileNotExist, CommBoard.EnglishName)); return;
                        }
                    }
                    else
                    {
                        Logger.Error(NodeName, string.Format(LanguageSetting.AIOStringInfo.EDSFileNotExist, CommBoard.EnglishName)); return;
                    }

                    //存檔
                    Stream fileStream = new FileStream(filePath, FileMode.Create); //創建檔案流
                    // FileMode.Create on the stream above truncates any existing file at the
                    // chosen path; execution only reaches here when a template was found, since
                    // every other branch returned.
                    System.IO.BinaryWriter bw = new BinaryWriter(fileStream);
                    string edsString = "";

                    // Every line, including the last, gets a CRLF terminator, so the written file
                    // always ends with a line break.
                    for (int i = 0; i < allEdsStrList.Count(); i++)
                    {
                        edsString = edsString + allEdsStrList[i] + "\r\n";
                    }

                    // Encoding.UTF8.GetBytes emits no byte-order mark, so the file is UTF-8
                    // without a BOM and any non-ASCII section text becomes multibyte sequences.
                    byte[] fileDataByBytes = System.Text.Encoding.UTF8.GetBytes(edsString); //將字串轉成byte[]
                    bw.Write(fileDataByBytes, 0, fileDataByBytes.Length);
                    bw.Flush();
                    // Closing the writer also closes the stream it wraps, so the Close on
                    // fileStream that follows has no further effect.
                    bw.Close();
                    fileStream.Close();

                    // Success is logged with the chosen path only after the bytes were written and
                    // both closes returned.
                    Logger.Info(NodeName, LanguageSetting.AIOStringInfo.ExportEDS + ":" + filePath);
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, without a stack trace, and everything
                // built so far is discarded.
                Logger.Error(NodeName, ex.Message);
            }
        }

        /// <summary>
        /// Builds one EDS section for an address item and adds it to target under keyPrefix, then
        /// the item's Subindex with two tokens removed, then a fixed suffix. The eight lines are
        /// namePrefix plus EdsName, a fixed line, the caller's third and fourth lines, two more
        /// fixed lines, the caller's seventh line, and an empty string that becomes a blank
        /// separator line when written. Add throws if target already holds the key.
        /// </summary>
        private static void AddEdsEntry(Dictionary<string, List<string>> target, string keyPrefix, AddressItem item, string namePrefix, string thirdLine, string fourthLine, string seventhLine)
        {
            // A Subindex containing neither token passes through unchanged, so two items with
            // equal Subindex values in the same group produce the same key.
            string key = keyPrefix + item.Subindex.Replace("<subindex-token-1>", "").Replace("<subindex-token-2>", "") + "<eds-key-suffix>";
            List<string> lines = new List<string>() { namePrefix + item.EdsName, "<eds-line-2>", thirdLine, fourthLine, "<eds-line-5>", "<eds-line-6>", seventhLine, "" };
            target.Add(key, lines);
        }
    }
}
