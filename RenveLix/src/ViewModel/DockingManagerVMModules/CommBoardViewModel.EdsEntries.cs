/*
 * Builds display-layout dictionaries for three families of I/O slots: comm, digital and analog.
 * Each method takes a count, the caller's dictionary and a running slot counter passed by ref. It
 * appends string lists under keys made of a prefix, a two-digit slot id and a suffix, adds the
 * count to the counter and returns the same dictionary. A later call for the same family must get
 * the updated counter, because Dictionary.Add throws on a repeated key. Every list it builds ends
 * with an empty string.
 */
using RenveLix.Model;
using GSDPro;
using System.Collections.Generic;

namespace RenveLix.ViewModel.DockingManagerVMModules
{
    public partial class CommBoardViewModel : AioNodeViewModel
    {
		/// <summary>
		/// For each of cnt14xx comm slots, adds seven entries (Node, Card, Config, Write, Read,
		/// Detail, Info) keyed "Comm" plus the id plus the suffix. Ids start at oriCnt14xx. A count
		/// of zero adds nothing and leaves the counter unchanged.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Dictionary<string, List<string>> getDataDic14xx(int cnt14xx, Dictionary<string, List<string>> dataDic14xx, ref int oriCnt14xx)
        {
            // Base texts are picked by id % 4, so consecutive ids cycle through the four of them
            // while id / 4 gives the group number.
            string[] c14xxOffset = new string[4]
                {
                    "180h",
                    "1C0h",
                    "200h",
                    "240h",
                };

			for (int loopCnt = 0; loopCnt < cnt14xx; loopCnt++)
			{
				// The global slot id is the loop index shifted past ids used by earlier calls. For
				// example, oriCnt14xx 4 and loopCnt 1 give id 5 and the prefix "Comm05". "d02"
				// pads to two digits but does not cut, so id 100 gives "Comm100".
				int id = loopCnt + oriCnt14xx;
				string node = "Comm" + id.ToString("d02") + "_Node";

				// The node title shows id + 1, so id 0 is labelled "R1", and the trailing space is
				// part of the text.
				List<string> value = new List<string>()
				{
					"pAIOGridModule",
					"R" + (id + 1) + " ",
					"static_AIAO_StateConn.png",
					"STATUS_CONN",
					"",
				};

				string card = "Comm" + id.ToString("d02") + "_Card";
				List<string> cardValue = new List<string>()
				{
					"CardTitle",
					"pTextBlockWrap",
					"FontSize=14FontHeight=17:Value",
					"Left",
					"Top",
					"STATUS_CONN",
					"static_commboard_Isolated_transceiver.png",
					"",
				};

				string nodeCnfg = "Comm" + id.ToString("d02") + "_Config";
				string offset = string.Empty;
				// The offset is joined as text, not added: the base text, then the group as two
				// decimal digits. For example, id 5 gives "1C0h" + "01" = "1C0h01". Ids above 131
				// fail the check and leave the offset empty, so the entry reads just "Offset=".
				if (id / 4 <= 32)
				{
					offset = c14xxOffset[id % 4] + (id / 4).ToString("d02");
				}
				List<string> nodeCnfgValue = new List<string>()
				{
					"TimeoutConfig",
					"pTextBlockWrap",
					"FontSize=12FontHeight=15:Value",
					"Center",
					"Top",
					"STATUS_CONN",
					"pConfigGridModule",
					".485TmOut_10ms",
					"Offset=" + offset,
					"",
				};

				string write = "Comm" + id.ToString("d02") + "_Write";
				List<string> writeValue = new List<string>()
				{
					"WriteAction",
					"pTextBlockWrap",
					"FontSize=12FontHeight=15:Value",
					"Left",
					"Top",
					"STATUS_CONN",
					"BladeIO.BladeIOPconn.ConfigWriteModule",
					"M:BladeIO.DllMerge.ioFriendlyDLL.nodeMI126#SYSTEM#{00000000-0000-0000-0000-000000000000}-system:.configurarion.success.general",
					"M:BladeIO.DllMerge.ioFriendlyDLL.nodeMI128#SYSTEM#{00000000-0000-0000-0000-000000000000}-system:.configurarion.success.general",
					"",
				};

				string read = "Comm" + id.ToString("d02") + "_Read";
				List<string> readValue = new List<string>()
				{
					"ReadAction",
					"pTextBlockWrap",
					"FontSize=12FontHeight=15:Value",
					"Right",
					"Top",
					"STATUS_CONN",
					"N/A",
					"",
				};

				string detail = "Comm" + id.ToString("d02") + "_Detail";
				List<string> detailValue = new List<string>()
				{
					"DetailAction",
					"pTextBlockWrap",
					"FontSize=12FontHeight=15:Value",
					"Left",
					"Top",
					"STATUS_CONN",
					"N/A",
					"",
				};

				string info = "Comm" + id.ToString("d02") + "_Info";
				List<string> infoValue = new List<string>()
				{
					"InfoAction",
					"pTextBlockWrap",
					"FontSize=12FontHeight=15:Value",
					"Right",
					"Top",
					"STATUS_CONN",
					"N/A",
					"",
				};

				// Entries are added in a fixed order. If a key already exists, Add throws partway,
				// and the entries already added for earlier slots, and for this slot, stay in the
				// dictionary.
				dataDic14xx.Add(node, value);
				dataDic14xx.Add(card, cardValue);
				dataDic14xx.Add(nodeCnfg, nodeCnfgValue);
				dataDic14xx.Add(write, writeValue);
				dataDic14xx.Add(read, readValue);
				dataDic14xx.Add(detail, detailValue);
				dataDic14xx.Add(info, infoValue);
			}
			// The counter advances only after the loop, so the next call's first id follows the
			// last id used here.
			oriCnt14xx = oriCnt14xx + cnt14xx;
            return dataDic14xx;
        }

		/// <summary>
		/// For each of cnt16xx digital slots, adds a Node entry, a Card entry and eight channel
		/// entries keyed "DigitalNN_ChK_Node". type sets which channels get labels: 8 labels all
		/// eight as DI, 16 labels the first four as DIO, and any other value labels the first two
		/// as DO; the rest get "None". A nonzero rem16xx marks the last slot as only partly filled.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Dictionary<string, List<string>> getDataDic16xx(int cnt16xx, Dictionary<string, List<string>> dataDic16xx, int type, int rem16xx, ref int oriCnt16xx)
        {
            // These counters are local and restart at zero on each call, so channel labels number
            // from 01 within a call even when oriCnt16xx has moved the slot ids on. Each counter
            // runs across all slots of the call.
            int channelI = 0;
            int channelIO = 0;
            int channelO = 0;

			for (int loopCnt = 0; loopCnt < cnt16xx; loopCnt++)
            {
                int id = loopCnt + oriCnt16xx;
                string node = "Digital" + id.ToString("d02") + "_Node";

                List<string> value = new List<string>()
                {
                    "pAIODigitalGridModule",
                    "DI Slot" + (id + 1) + "  ",
                    "static_AIAO_StateConn.png",
                    "STATUS_CONN",
                    "",
                };

                string card = "Digital" + id.ToString("d02") + "_Card";
                List<string> cardValue = new List<string>()
                {
                    "DigitalCardTitle",
                    "pTextBlockWrap",
                    "FontSize=12FontHeight=15:Value",
                    "Left",
                    "Top",
                    "STATUS_CONN",
                };

                // The last slot, when rem16xx is nonzero, shows "Channel count: N" in place of the
                // fixed label text. Type 8 adds the write-module and filter-image entries in both
                // branches, so only the final string differs. For example, with cnt16xx 3 and
                // rem16xx 5, slots 0 and 1 get the fixed label and slot 2 gets "Channel count: 5".
                if (loopCnt == cnt16xx - 1 && rem16xx != 0)
                {
                    if (type == 8)
                    {
                        cardValue.AddRange(new List<string>()
                        {
                            "BladeIO.BladeIOPconn.ConfigWriteModule",
                            "static_DI_filter.png",
                            "Channel count: " + rem16xx,
                        });
                    }
                    else if (type == 16)
                    {
                        cardValue.Add("Channel count: " + rem16xx);
                    }
                    else
                    {
                        cardValue.Add("Channel count: " + rem16xx);
                    }
                }
                else
                {
                    if (type == 8)
                    {
                        cardValue.AddRange(new List<string>()
                        {
                            "BladeIO.BladeIOPconn.ConfigWriteModule",
                            "static_DI_filter.png",
                            "ADAM-4501",
                        });
                    }
                    else if (type == 16)
                    {
                        cardValue.Add("ADAM-4051");
                    }
                    else
                    {
                        cardValue.Add("ADAM-4068");
                    }
                }

                // The closing empty string is appended only after the variable-length part, so it
                // stays last whatever branch ran.
                cardValue.Add("");
                dataDic16xx.Add(node, value);
                dataDic16xx.Add(card, cardValue);

                // Every slot gets exactly eight channel keys whatever its type, so the key set per
                // slot is fixed and type only decides which keys carry labels.
                for (int i = 0; i < 8; i++)
                {
                    string channel = "Digital" + id.ToString("d02") + "_Ch" + (i + 1) + "_Node";
                    List<string> channelValue = new List<string>()
                    {
                        "ch" + (i + 1) + "Status",
                        "pTextBlockWrap",
                        "FontSize=12FontHeight=15:Value",
                        "Center",
                        "Top",
                        "STATUS_CONN",
                    };

                    if (type == 8)
                    {
                        // The counter is bumped before the partial-slot check, so channels cut off
                        // in the last slot still use up numbers. For example, with cnt16xx 2 and
                        // rem16xx 3, slot 0 gives DI01–DI08, and slot 1 gives DI09–DI11 then
                        // "None" for Ch4–Ch8, leaving channelI at 16.
                        channelI++;
                        if (loopCnt == cnt16xx - 1 && rem16xx != 0)
                        {
                            if (i < rem16xx)
                            {
                                channelValue.Add("DI" + channelI.ToString("d02") + " Value: OFF");
                            }
                            else
                            {
                                channelValue.Add("None");
                            }
                        }
                        else
                        {
                            channelValue.Add("DI" + channelI.ToString("d02") + " Value: OFF");
                        }
                    }
                    else if (type == 16)
                    {
                        // Only channels 1–4 count here. In a partial last slot, a rem16xx above 4
                        // changes nothing, since i < 4 already limits it. The DIO text keeps a
                        // trailing space.
                        if (i < 4)
                        {
                            channelIO++;
                            if (loopCnt == cnt16xx - 1 && rem16xx != 0)
                            {
                                if (i < rem16xx)
                                {
                                    channelValue.Add("DIO" + channelIO.ToString("d02") + " Value: OFF ");
                                }
                                else
                                {
                                    channelValue.Add("None");
                                }
                            }
                            else
                            {
                                channelValue.Add("DIO" + channelIO.ToString("d02") + " Value: OFF ");
                            }
                        }
                        else
                        {
                            channelValue.Add("None");
                        }
                    }
                    else
                    {
                        // For any other type, only channels 1–2 are counted and labelled as
                        // outputs, following the same partial-slot rule.
                        if (i < 2)
                        {
                            channelO++;
                            if (loopCnt == cnt16xx - 1 && rem16xx != 0)
                            {
                                if (i < rem16xx)
                                {
                                    channelValue.Add("DO" + channelO.ToString("d02") + " Output: OFF");
                                }
                                else
                                {
                                    channelValue.Add("None");
                                }
                            }
                            else
                            {
                                channelValue.Add("DO" + channelO.ToString("d02") + " Output: OFF");
                            }
                        }
                        else
                        {
                            channelValue.Add("None");
                        }
                    }
                    // Every channel list, labelled or "None", ends with the empty string before it
                    // is stored.
                    channelValue.Add("");
                    dataDic16xx.Add(channel, channelValue);
                }
            }

            // This advances slot ids only; the channel numbering restarts on the next call.
            oriCnt16xx = oriCnt16xx + cnt16xx;
            return dataDic16xx;
        }

		/// <summary>
		/// For each of cnt18xx analog slots, adds the same seven entry kinds as the comm method
		/// under the "Analog" prefix. It differs in how the offset is formed, and its Read and Info
		/// entries carry a read-module name, a field name and a comma-separated code=label table.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Dictionary<string, List<string>> getDataDic18xx(int cnt18xx, Dictionary<string, List<string>> dataDic18xx, ref int oriCnt18xx)
        {
            // The bases are integers here, so the group number is added to them arithmetically
            // rather than appended as text.
            int[] c18xxOffset = new int[4]
                {
                    384,
                    640,
                    896,
                    1152
                };
            // This prefix is written before the hex digits of every computed offset.
            string dataOffsetStr = "0x";

			for (int loopCnt = 0; loopCnt < cnt18xx; loopCnt++)
			{
				int id = loopCnt + oriCnt18xx;
				string node = "Analog" + id.ToString("d02") + "_Node";

				List<string> value = new List<string>()
				{
					"pAIOGridModule",
					"AI Slot " + (id + 1) + " ",
					"static_AIAO_StateConn.png",
					"STATUS_CONN",
					"",
				};

				string card = "Analog" + id.ToString("d02") + "_Card";
				List<string> cardValue = new List<string>()
				{
					"CardTitle",
					"pTextBlockWrap",
					"FontSize=16FontHeight=19:Value",
					"Left",
					"Top",
					"STATUS_CONN",
					"static_commboard_Isolated_transceiver.png",
					"",
				};

				// Ids above 131 skip the calculation, so the config entry ends with an empty
				// "Offset=".
				string offset = string.Empty;
				if (id / 4 <= 32)
				{
					// Unlike the comm boards, the base and id / 4 are added as integers and
					// printed in hex after "0x", e.g. id 5 gives 640 + 1 = 641, so "0x281".
					offset = dataOffsetStr + (c18xxOffset[id % 4] + id / 4).ToString("X2");
				}

				string nodeCnfg = "Analog" + id.ToString("d02") + "_Config";
				List<string> nodeCnfgValue = new List<string>()
				{
					"AnalogConfig",
					"pTextBlockWrap",
					"FontSize=12FontHeight=15:Value",
					"Center",
					"Top",
					"STATUS_CONN",
					"pConfigGridModule",
					".Analog_Input_0",
					"Offset=" + offset,
					"",
				};

				string write = "Analog" + id.ToString("d02") + "_Write";
				List<string> writeValue = new List<string>()
				{
					"AnalogWriteAction",
					"pTextBlockWrap",
					"FontSize=12FontHeight=15:Value",
					"Left",
					"Top",
					"STATUS_CONN",
					"BladeIO.BladeIOPconn.ConfigWriteModule",
					"M:BladeIO.DllMerge.ioFriendlyDLL.nodeMI126#SYSTEM#{00000000-0000-0000-0000-000000000000}-system:.configurarion.success.general",
					"M:BladeIO.DllMerge.ioFriendlyDLL.nodeMI128#SYSTEM#{00000000-0000-0000-0000-000000000000}-system:.configurarion.success.general",
					"",
				};

				// The last text pairs each range code with its label, code=label, separated by
				// commas.
				string read = "Analog" + id.ToString("d02") + "_Read";
				List<string> readValue = new List<string>()
				{
					"AnalogReadAction",
					"pTextBlockWrap",
					"FontSize=12FontHeight=15:Value",
					"Right",
					"Top",
					"STATUS_CONN",
					"BladeIO.BladeIOPconn.ConfigReadModule",
					".Analog_Range",
					"7=+/-10V,8=+/-5V,9=+/-2.5V,10=+/-1V,11=+/-500mV,12=+/-150mV,13=0~20mA,14=4~20mA,15=+/-20mA,16=0~10V",
					"",
				};

				string detail = "Analog" + id.ToString("d02") + "_Detail";
				List<string> detailValue = new List<string>()
				{
					"AnalogDetailAction",
					"pTextBlockWrap",
					"FontSize=16FontHeight=19:Value",
					"Left",
					"Top",
					"STATUS_CONN",
					"BladeIO.BladeIOPconn.ConfigReadModule",
					"N/A",
					"",
				};

				// The Info entry uses the same code=label table format as the Read entry, with hex
				// codes in place of decimal ones.
				string info = "Analog" + id.ToString("d02") + "_Info";
				List<string> infoValue = new List<string>()
				{
					"AnalogInfoAction",
					"pTextBlockWrap",
					"FontSize=12FontHeight=15:Value",
					"Right",
					"Top",
					"STATUS_CONN",
					"BladeIO.BladeIOPconn.ConfigReadModule",
					".Analog_Status",
					"0xFF=FF,0xFC=+/-10V,0xF8=+/-5V,0xF9=+/-2.5V,0xFA=+/-1V,0xFB=+/-500mV,0x96=Power-On",
					"",
				};

				// A key already present makes Add throw here, leaving earlier entries of this call
				// in place.
				dataDic18xx.Add(node, value);
				dataDic18xx.Add(card, cardValue);
				dataDic18xx.Add(nodeCnfg, nodeCnfgValue);
				dataDic18xx.Add(write, writeValue);
				dataDic18xx.Add(read, readValue);
				dataDic18xx.Add(detail, detailValue);
				dataDic18xx.Add(info, infoValue);
			}
			// This moves the analog id counter past this call's slots, so the next call's keys
			// follow on.
			oriCnt18xx = oriCnt18xx + cnt18xx;
            return dataDic18xx;
        }
    }
}
