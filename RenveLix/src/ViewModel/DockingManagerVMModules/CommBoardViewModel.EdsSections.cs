/*
 * Builds, regroups and flattens the text lines of an EDS/cfg-style document for a communication
 * board, where a document is held as a dictionary from a section or slot key to the lines under
 * it. getDataDic1Axx adds generated slot and channel entries to such a dictionary. getEdsGroup
 * splits a flat line list into sections. GetBaseLineData and GetNewLineData turn dictionaries back
 * into key-then-lines lists, rewriting selected values as they go, and GetUpdateOptObjs adds
 * connection lines built from slot keys. Several methods edit the lists inside the dictionaries
 * they receive, so callers see those edits afterwards. The rest relays export and error messages
 * and exposes the board's protocol and online state.
 */
using RenveLix.Model;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Ioc;
using System.Windows;

namespace RenveLix.ViewModel.DockingManagerVMModules
{
    public partial class CommBoardViewModel : AioNodeViewModel
    {
        /// <summary>
        /// Appends cnt1Axx slots to dataDic1Axx, numbering them from oriCnt1Axx. That ref counter
        /// is then advanced by cnt1Axx so a following call continues the numbering. Each slot adds
        /// a header entry "Slot (NN)", a value entry "Slot (NN)1Axx" and eight channel entries
        /// "Slot (NN),Ch(k)", with NN the slot number as at least two hex digits. type picks the
        /// channel layout (8, 16 or anything else). A non-zero rem1Axx limits how many channels of
        /// the last slot get real values. Dictionary.Add throws if a key already exists.
        /// </summary>
        public Dictionary<string, List<string>> getDataDic1Axx(int cnt1Axx, Dictionary<string, List<string>> dataDic1Axx, int type, int rem1Axx, ref int oriCnt1Axx)
        {
            string objName, objValue = string.Empty;
            List<string> objDatas = null;


            // Running channel counters for the three layouts. They start at zero on every call and
            // keep counting across all slots of that call, while slot numbers start from
            // oriCnt1Axx.
            int di8 = 0;
            int di16 = 0;
            int do8 = 0;

            for (int i = 0; i < cnt1Axx; i++)
            {
                int num = i + oriCnt1Axx;
                // Example: oriCnt1Axx 9 and i 1 give num 10, so the key is "Slot (0A)" and the
                // description line below names file number 11.
                objName = "Slot (" + num.ToString("X2") + ")";//20201215
                objDatas = new List<string>()
                {
                    "CfgDataHex",
                    "Data Format of *.2yy " + (num + 1).ToString() + "file",
                    "<--Numeric Value-->",
                    "0",//initial value
                    ""//footer
                };


                objValue = "Slot (" + num.ToString("X2") + ")1Axx";
                List<string> objValues = new List<string>()
                {
                    "[Slot Model Type]",
                    "0",
                    "0",
                    "8 DO",
                    "<--refer to Enum",
                    "0"
                };

                // Only the last slot of this call is affected, and only when rem1Axx is non-zero.
                // Type 8 also inserts the "8 DI" and "1" lines ahead of the "S" count, so its list
                // is two lines longer than the other layouts.
                if (i == cnt1Axx - 1 && rem1Axx != 0)//如果是最後一次餘數劃分，且餘數>0x00，區域資訊換成餘數再寫入*.cfg中
                {
                    if (type == 8)
                    {
                        objValues.AddRange(new List<string> {
                            "8 DI",//43
                            "1",//45
                            "S" + rem1Axx.ToString() });

                    }
                    else if (type == 16)
                    {
                        objValues.Add(
                             "S" + rem1Axx.ToString());
                    }
                    else//do8 do32?
                    {
                        objValues.Add(
                             "S" + rem1Axx.ToString());
                    }
                }
                else//將每個對應的type區域寫入*.cfg中
                {
                    if (type == 8)
                    {
                        objValues.AddRange(new List<string> {
                            "8 DI",  //43
                            "1",// not use
                            "SNA"});

                    }
                    else if (type == 16)
                    {
                        objValues.Add(
                            "SNA");
                    }
                    else//do8 do32?
                    {
                        objValues.Add(
                              "SNA");
                    }
                }

                // The header and value entries are added before that slot's eight channel entries.
                objValues.Add(""); // footer
                dataDic1Axx.Add(objName, objDatas);
                dataDic1Axx.Add(objValue, objValues);

                /** 寫完區域類型數目後，寫入欄位數目，各欄位入看定義數目隨機寫
                 *  分為8種、16種2種，兩種格式。
                 * */


                //******************************
                for (int j = 0; j < 8; j++)
                { //每個變數都初始化

                    string fieldName;
                    List<string> fieldValues = null;
                    fieldName = "Slot (" + num.ToString("X2") + "),Ch(" + (j + 1).ToString() + ")";

                    fieldValues = new List<string>()
                    { "Ch"+(j+1).ToString()+" Chn De-bounce Time(mSec)",//「節點因為對應的ComboBoard所配置固定!
                      "0",//in document is fixed value
                      "0",//0 ~2^32 by 20200527 in initail value
                      "0",//initail value in frontend of fw,0~65535
                      "<--refer to Enum",//提示欄
                      "0"
                    };

                    // Type 8 gives all eight channels an incrementing value "0xNN000000". Example:
                    // type 8, cnt1Axx 2, rem1Axx 3. The first slot gets 0x01 to 0x08. In the last
                    // slot, channels 1 to 3 get 0x09, 0x0A and 0x0B, and channels 4 to 8 get
                    // 0xff000000, while di8 still rises to 0x10.
                    if (type == 8)
                    {
                        di8++; //先遞增
                        if (i == cnt1Axx - 1 && rem1Axx != 0)
                        {//該節點的最後一個區域，且該區域非0，DI區域就只寫入餘數數量
                            if (j < rem1Axx)
                            {
                                fieldValues.Add(
                                    "0x" + di8.ToString("X2") + "000000");//(SNA) in *.2yy
                            }
                            else
                            {
                                fieldValues.Add(
                                    "0xff000000");//(SNA) in *.2yy
                            }
                        }
                        else
                        {//不是該節點的最後一個區域，或者求餘數後結果為0
                            fieldValues.Add(
                                    "0x" + di8.ToString("X2") + "000000"); //(SNA) in *.2yy
                        }
                    }
                    else if (type == 16)
                    {
                        //16通道ComboDI是將該slot看做兩個8通道去排列，
                        //前面四個為(SNA)(SNA)，後面四個按照兩個8通道去排列
                        if (j < 4)
                        {
                            // Only channels 1 to 4 consume di16 and get "0xNN000001" values;
                            // channels 5 to 8 always get 0xff000000, even on a full slot. With
                            // rem1Axx of 4 or more, the remainder check cuts none of the four
                            // channels.
                            di16++; //先遞增
                            if (i == cnt1Axx - 1 && rem1Axx != 0)
                            {
                                //該節點的最後一個區域，且該區域非0，DI區域就只寫入餘數數量
                                if (j < rem1Axx)
                                {
                                    fieldValues.Add(
                                    "0x" + di16.ToString("X2") + "000001");
                                }
                                else//將剩余各SNA寫入"sNA"
                                {
                                    fieldValues.Add(
                                        "0xff000000");// "SNA" in .2yy is "0xff000000"
                                }
                            }
                            else
                            {
                                fieldValues.Add(
                                        "0x" + di16.ToString("X2") + "000001");
                            }
                        }
                        else
                        {
                            fieldValues.Add(
                                    "0xff000000");
                        }
                    }
                    else//do8 do32? //最後餘數和do區域前面的寫入格式一樣
                    {
                        // Other types consume do8 only for channels 1 and 2. A rem1Axx of 1 leaves
                        // channel 2 as 0xff000000, and channels 3 to 8 always get it.
                        if (j < 2)//do32?
                        {
                            do8++;
                            if (i == cnt1Axx - 1 && rem1Axx != 0)
                            {
                                //該節點的最後一個區域，且該區域非0，DI區域就只寫入餘數數量
                                if (j < rem1Axx)
                                {
                                    fieldValues.Add(
                                        "0x" + do8.ToString("X2") + "000000");//"SNA" in .2yy is "0xff000000"
                                }
                                else//將剩余各SNA寫入"sNA"
                                {
                                    fieldValues.Add(
                                        "0xff000000");//"SNA" in .2yy is "0xff000000"
                                }
                            }
                            else
                            {
                                fieldValues.Add(
                                        "0x" + do8.ToString("X2") + "000000");//"SNA" in .2yy is "0xff000000"
                            }

                        }
                        else//將剩余各SNA寫入"sNA"
                        {
                            fieldValues.Add(
                                        "0xff000000");//"SNA" in .2yy is "0xff000000"
                        }
                    }
                    fieldValues.Add(""); //footer
                    dataDic1Axx.Add(fieldName, fieldValues);
                }
            }

            // This runs only after every Add has succeeded, so if Add throws, oriCnt1Axx keeps its
            // old value.
            oriCnt1Axx = oriCnt1Axx + cnt1Axx;//計算當前計數總量，用於1xx區域的slot編號累加
            return dataDic1Axx;
        }
        /// <summary>
        /// 將材料內容的字典進行讀取，將key為eds的對象存入指定位置
        /// </summary>
        public Dictionary<string, List<string>> getEdsGroup(List<string> allList)
        {

            Dictionary<string, List<string>> tempDic = new Dictionary<string, List<string>>();

            string prefix = string.Empty;

            // Lines are filed under the most recent header that matches the pattern. A repeated
            // header reuses its existing list, so its later lines are appended to the earlier
            // ones. Header lines become keys and are not stored in any list.
            foreach (var item in allList)
            {
                // The pattern is anchored only at the start, so the key is just the bracketed
                // header and any text after it on that line is dropped.
                var matchGroup = System.Text.RegularExpressions.Regex.Match(item, @"^\[1[3-6][1-9]\]");
                if (matchGroup.Success)
                {
                    prefix = matchGroup.Groups[0].Value;
                    if (!tempDic.ContainsKey(prefix))
                    {
                        tempDic[prefix] = new List<string>();
                    }
                }
                else
                {
                    // A line before the first header looks up the key string.Empty, which is never
                    // created here, so the input has to start with a matching header.
                    tempDic[prefix].Add(item);
                }
            }
            return tempDic;
        }

        /// <summary>
        /// 更新部分物件
        /// </summary>
        public List<string> GetBaseLineData(Dictionary<string, List<string>> groupDic, CommBoardModel commBoard)
        {
            List<string> result = new List<string>();

            // The result holds every group, each key followed by its lines.
            var query = groupDic.AsEnumerable();

            // Lines are rewritten in place in groupDic's own lists before being copied, so the
            // caller's dictionary also holds the new values.
            foreach (var item in query)
            {
                result.Add(item.Key);
                //判断是否节点General组
                if (item.Key.Equals("General"))
                {
                    for (int i = 0; i < item.Value.Count; i++)
                    {
                        if (item.Value[i].StartsWith("Description"))
                        {
                            // Each matched line is rebuilt from the text before its first '=' plus
                            // the new value. Anything after a second '=' is dropped, and a matched
                            // line with no '=' makes strArr[1] throw.
                            string[] strArr = item.Value[i].Split('=');
                            strArr[1] = commBoard.EnglishName + " 2019 Fall";
                            item.Value[i] = strArr[0] + "=" + strArr[1];
                        }
                        if (item.Value[i].StartsWith("FileName"))
                        {
                            // Example: EnglishName "AB" turns a FileName line into
                            // "FileName=30000_AB_v19fw.eds".
                            string[] strArr = item.Value[i].Split('=');
                            strArr[1] = "30000_" + commBoard.EnglishName + "_v19fw.eds";
                            item.Value[i] = strArr[0] + "=" + strArr[1];
                        }
                    }
                }

                //判断是否节点DeviceIdentity组
                if (item.Key.Equals("DeviceIdentity"))
                {
                    for (int i = 0; i < item.Value.Count; i++)
                    {
                        if (item.Value[i].StartsWith("VendorName"))
                        {
                            string[] strArr = item.Value[i].Split('=');
                            strArr[1] = commBoard.ModuleInfo.VendorName;
                            item.Value[i] = strArr[0] + "=" + strArr[1];
                        }

                        if (item.Value[i].StartsWith("ProductName"))
                        {
                            string[] strArr = item.Value[i].Split('=');
                            // ProductName and the Implementation CIPPath get the same
                            // DisplayName-based value. CatalogNumber and the MasterPorts CIPPath
                            // both get ModuleIdentNumber.
                            strArr[1] = CommBoard.DisplayName + "_v19fw.eds";
                            item.Value[i] = strArr[0] + "=" + strArr[1];
                        }

                        if (item.Value[i].StartsWith("CatalogNumber"))
                        {
                            string[] strArr = item.Value[i].Split('=');
                            strArr[1] = CommBoard.deviceAccessPointItem.ModuleIdentNumber;
                            item.Value[i] = strArr[0] + "=" + strArr[1];
                        }

                    }
                }

                if (item.Key.Equals("Implementation"))
                {
                    for (int i = 0; i < item.Value.Count; i++)
                    {
                        if (item.Value[i].StartsWith("CIPPath"))
                        {
                            string[] strArr = item.Value[i].Split('=');
                            strArr[1] = CommBoard.DisplayName + "_v19fw.eds";
                            item.Value[i] = strArr[0] + "=" + strArr[1];
                        }
                    }
                }

                if (item.Key.Equals("MasterPorts"))
                {
                    for (int i = 0; i < item.Value.Count; i++)
                    {
                        if (item.Value[i].StartsWith("CIPPath"))
                        {
                            string[] strArr = item.Value[i].Split('=');
                            strArr[1] = CommBoard.deviceAccessPointItem.ModuleIdentNumber;
                            item.Value[i] = strArr[0] + "=" + strArr[1];
                        }
                    }
                }

                result.AddRange(item.Value);
            }

            return result;
        }

        /// <summary>
        /// 創建新材料內部物件
        /// </summary>
        public List<string> GetNewLineData(Dictionary<string, List<string>> newDic, List<string> newLineData)
        {
            //分组字典，在最終輸出時按照分组順序進行循環
            var DiDict = newDic.Where((i) => i.Key.StartsWith("[1Dxx"));
            // Sections are emitted by key prefix in the fixed order 1Dxx, 1Axx, 1Bxx, 1Cxx, then
            // slot entries; within each prefix, dictionary order is kept. Keys that match none of
            // these prefixes are left out of the output.
            var MODict = newDic.Where((i) => i.Key.StartsWith("[1Axx"));
            var AIDict = newDic.Where((i) => i.Key.StartsWith("[1Bxx"));
            var AODict = newDic.Where((i) => i.Key.StartsWith("[1Cxx"));
            // ChDict and groupChNum are lazy queries, so each foreach below filters newDic again.
            // Edits to their lists are edits to newDic's own lists.
            var ChDict = newDic.Where((i) => i.Key.StartsWith("Slot"));


            // Entries go onto the end of the caller's newLineData, which is also the list
            // returned.
            foreach (var item in DiDict)
            {
                newLineData.Add(item.Key);//將區域屬性加入
                newLineData.AddRange(item.Value);//將區域下的內容添加
            }

            foreach (var item in MODict)
            {
                newLineData.Add(item.Key);
                newLineData.AddRange(item.Value);
            }

            foreach (var item in AIDict)
            {
                newLineData.Add(item.Key);
                newLineData.AddRange(item.Value);

            }

            foreach (var item in AODict)
            {
                newLineData.Add(item.Key);
                newLineData.AddRange(item.Value);

            }

            /**
             * 20200612
             * 從之前不按順序插入，已使用group排序對型態和插槽slot進行排序
             */
            var groupChNum = from i in ChDict
                             group i by i.Key.Split(',')[0] into slotGroup
                             orderby slotGroup.Key
                             select new { Prefix = slotGroup.Key, Count = slotGroup.Count() * 8 };

            // Keys are grouped by the text before their first comma. So "Slot (00)" and its eight
            // "Slot (00),Ch(n)" keys form one group of nine, and "Slot (00)1Axx" forms its own
            // group of one. Count is the group size times 8. For the nine-key group, a
            // NextChnClass line in "Slot (00)" becomes "0x47" (72 - 1), and a CIPPath line in
            // "Slot (00)1Axx" becomes "S70" (72 - 2). The whole line is replaced, not only its
            // value.
            foreach (var item in groupChNum)
            {
                foreach (var node in ChDict)
                {
                    // The key must equal the prefix exactly for this to match. Only the
                    // first NextChnClass line in that entry is replaced.
                    if (node.Key.Equals(item.Prefix))
                    {
                        for (int j = 0; j < node.Value.Count; j++)
                        {
                            if (node.Value[j].Contains("NextChnClass"))
                            {
                                node.Value[j] = "0x" + ((uint)(item.Count - 1)).ToString("X2");
                                break;
                            }
                        }
                    }

                    // The one-key group "Slot (00)1Axx" has Count 8 and can only meet the first
                    // check, where a NextChnClass line in that entry would become "0x07".
                    if (node.Key.Equals(item.Prefix + "1Axx"))
                    {
                        for (int j = 0; j < node.Value.Count; j++)
                        {
                            if (node.Value[j].Contains("CIPPath"))
                            {
                                node.Value[j] = "S" + (item.Count - 2).ToString();
                                break;
                            }
                        }
                    }
                }
            }

            foreach (var item in groupChNum)
            {
                foreach (var node in ChDict)
                {
                    // Groups run in key order, and Contains matches every key that includes the
                    // prefix. So the first group of a slot outputs its header, value and channel
                    // entries together in newDic order, and the later "1Axx" group adds nothing.
                    // The check scans every line of newLineData, so a key equal to any earlier
                    // line is also skipped.
                    if (node.Key.Contains(item.Prefix) && !newLineData.Contains(node.Key))
                    {

                        newLineData.Add(node.Key);
                        newLineData.AddRange(node.Value);
                    }
                }
            }

            return newLineData;
        }
        /// <summary>
        /// 獲取ConnectionManager對象以下的slots
        /// </summary>
        /// <param name="newDic">總數據</param>
        /// <param name="oriTopLineData">原來的eds中ConnectionManager對象下的元素</param>
        public List<string> GetUpdateOptObjs(Dictionary<string, List<string>> newDic, List<string> oriTopLineData)
        {

            Dictionary<string, List<string>> tempDic = new Dictionary<string, List<string>>();

            // Regrouped with getEdsGroup's header rule, so oriTopLineData has to open with a
            // matching header.
            tempDic = getEdsGroup(oriTopLineData);

            var query = tempDic.Where((e) => e.Key == "template");
            Dictionary<int, string> indexValueDic = new Dictionary<int, string>();

            List<string> slotsData = new List<string>();


            List<string> connectsData = new List<string>();

            List<string> resultData = new List<string>();

            int diNumberCounter;
            string connectionsValue;
            foreach (var item in query)
            {
                slotsData.AddRange(item.Value);
            }

            // Connection numbering starts at 14 because the counter begins at 13 and is raised
            // before each use.
            diNumberCounter = 13;

            foreach (var item in newDic)
            {
                // Every key without "),Ch(" counts, so slot headers, "1Axx" value entries and any
                // other section keys in newDic each get a line. Example: keys "Slot (0A)" and
                // "Slot (0A)1Axx" give "14=Connection 0A" and "15=Connection 0A1Axx".
                if (!item.Key.Contains("),Ch("))
                {
                    diNumberCounter++;
                    string name = "Connection " + item.Key.Replace("Slot (", "").Replace("Slot(", "").Replace(")", "");
                    connectsData.Add(diNumberCounter.ToString() + "=" + name);
                }
            }
            // Line numbers are written in decimal, but the final count is written as four hex
            // digits. After the two keys above the counter is 15, giving "Connection 000F". With
            // no qualifying keys it stays 13, giving "Connection 000D".
            connectionsValue = "Connection " + diNumberCounter.ToString("X4");

            // Blank lines are dropped here, and a single blank line is put after the connection
            // lines.
            slotsData = slotsData.Where((e) => e != "").ToList();
            if (slotsData.Count == 0)
            {
                slotsData.Add("");
            }
            slotsData.AddRange(connectsData);
            slotsData.Add("");

            // This overwrites the first non-blank template line. With no template lines, it
            // fills the blank line put in front of the connection lines, so none is lost.
            slotsData[0] = "Slots =" + connectionsValue;

            // The indexer adds PathOptions or replaces an existing group of that name, so each key
            // appears once in the result, followed by its lines.
            tempDic["PathOptions"] = slotsData;
            foreach (var item in tempDic)
            {
                resultData.Add(item.Key);
                resultData.AddRange(item.Value);
            }
            return resultData;
        }
        public void DoExportDocument()
        {
            // Broadcasts an empty string under the token "DoExportDoc". Only MvvmLight recipients
            // registered for string messages with that token receive it, and this method does no
            // exporting itself.
            Messenger.Default.Send<string>("", "DoExportDoc");
        }


        private void ShowErrMessage(string message)
        {
            // Wraps the text in a ShowErrorMessageCommand and hands it to AIOMessage.Send rather
            // than showing anything directly.
            AIOMessage.Send<string>(new RenveLix.Messages.ShowErrorMessageCommand(message));
        }

        public string Protocol
        {
            get
            {
                // Read from CommBoard on every access; nothing is cached here.
                return CommBoard.Protocol;
            }
        }
        public bool IsOnline
        {
            get
            {
                return _isOnline;
            }
            // Every assignment pushes the value to Image, restyles the node and raises NodeName
            // and IsOnline changes, even when the value has not changed.
            private set
            {
                _isOnline = value;
                Image.IsOnline = value;
                if (value)
                {
                    FontStyle = System.Windows.FontStyles.Italic;
                }
                else
                {
                    // Going offline replaces both blade I/O data structures on CommBoard with new
                    // instances and raises "CommBoardInfo" so bindings to it read the new
                    // instances.
                    FontStyle = System.Windows.FontStyles.Normal;
                    CommBoard.BladeIOFunctionData = new BoxPconn.Model.BladeIOFunctionDataStruct();
                    CommBoard.BladeIOBasicInfoData = new BoxPconn.Model.BladeIOBasicInfoDataStruct();
                    this.RaisePropertyChanged("CommBoardInfo");
                }
                this.RaisePropertyChanged(() => NodeName);
                this.RaisePropertyChanged(() => IsOnline);
            }
        }
    }
}
