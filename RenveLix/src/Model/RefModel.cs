/*
 * Binds one typed field inside a record's byte buffer to editable text. It reads and writes either
 * a slice or a bit field of the RecordDataItemModel.Datas array, and converts between those bytes
 * and text for IP addresses, MAC addresses, octet strings, hex, strings and numbers. The
 * constructor parses the allowed-values string into discrete values and inclusive ranges. It then
 * applies the default through the same text path, so the ranges must exist before the default is
 * parsed. Edits go through DatasText, SetDatasByTextstring and ValidValue into the Datas setter,
 * which writes into the record's array. A "Datas" change raised by the record comes back as
 * DatasText and HexLengthDatasText notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.ComponentModel;
using GalaSoft.MvvmLight;
using GSDPro;
using LanguageSetting;
using CnifLibX;
using BoxPconn.Tools;

namespace RenveLix.Model
{
    public class RefModel : ObservableObject
    {
        /// <summary>
        /// Owner of the byte array this field is carved from; every read and write of Datas goes
        /// straight to its Datas array at ByteOffset.
        /// </summary>
        private RecordDataItemModel _recordDataItem;
        /// <summary>
        /// Profile definition of the field: type name, offsets, length, default, allowed values and
        /// display flags all come from here.
        /// </summary>
        private ParameterRecordDataItemRef _itemRef;
        /// <summary>
        /// Allowed-values tokens without "~", parsed to the field's type; stays null when parsing
        /// fails or no allowed values are given.
        /// </summary>
        private object[] _allowValues;
        /// <summary>
        /// Inclusive start/end pairs from tokens like "0~10", kept in ascending order by the
        /// constructor.
        /// </summary>
        private List<AllowValueObj> _allowValuesRange;

        /// <summary>
        /// Width in bytes of the whole field: element width times Length, e.g. 2 bytes times Length
        /// 3 gives 6. The Datas setter requires exactly this many bytes.
        /// </summary>
        public readonly int BytedatasLength;

        public RefModel(RecordDataItemModel recordDataItem, ParameterRecordDataItemRef itemRef)
        {
            // Created before anything else because the HexLengthDatasText getter fills it in place
            // and expects it to exist.
            hexLengthDatasText = new HexLengthAndDatasText();
            _recordDataItem = recordDataItem;
            // Lets changes made to the record's bytes elsewhere reach this field's bindings.
            recordDataItem.PropertyChanged += RecordDataItem_PropertyChanged;
            _itemRef = itemRef;
            BytedatasLength = EnumTypeHelper.GetEnumLength(DataType) * Length;
            // Compares the record length against ByteOffset plus one element's width. On failure
            // the constructor logs and returns, leaving the range list, default, and
            // ItemAssignList unset.
            if (recordDataItem.Length < ByteOffset + EnumTypeHelper.GetEnumLength(DataType))
            {
                LoggerFactory.GetLogger().FatalError("[" + recordDataItem.VirtualSubmoduleItem.AioBoxbase.DisplayName + "=>" + recordDataItem.Name + "[" + this.Text + "]", "addref()", new IndexOutOfRangeException());
                return;
            }
            _allowValuesRange = new List<AllowValueObj>();
            if (!string.IsNullOrEmpty(AllowedValues?.Trim(' ')))
            {
                // Each space-separated token containing "~" is split into its start and end text.
                // For example, "0~10 20~30 5" yields ["0","10"] and ["20","30"], and "5" is left
                // for the discrete list.
                var s = AllowedValues.Split(' ').Where(m => m.Contains("~")).Select(m => m.Split(new string[] { "~" }, StringSplitOptions.RemoveEmptyEntries)).ToArray();
                foreach (var item in s)
                {
                    // A token such as "1~2~3" or "~5" does not give exactly two parts; it is only
                    // logged and skipped.
                    if (item.Length == 2)
                    {
                        dynamic ss = GetDynamicValueFromString(item[0]);
                        dynamic ee = GetDynamicValueFromString(item[1]);
                        // Values are compared as their parsed numeric types through dynamic, not
                        // as text, so "9~10" is accepted.
                        if ((ss > ee))
                        {
                            LoggerFactory.GetLogger().Warning("[" + recordDataItem.VirtualSubmoduleItem.AioBoxbase.DisplayName + "=>" + recordDataItem.Name + "[" + Text + "]", string.Format("The start value {0} is greater than the end value {1}.", ss, ee));
                        }
                        else
                        {
                            // Ranges must come in ascending order: with "0~10 5~20", the previous
                            // end 10 exceeds the new start 5, so 5~20 is logged and dropped.
                            var key = _allowValuesRange.LastOrDefault();
                            if (key != null && (key.LValue > ss))
                            {
                                LoggerFactory.GetLogger().Warning("[" + recordDataItem.VirtualSubmoduleItem.AioBoxbase.DisplayName + "=>" + recordDataItem.Name + "[" + Text + "]", string.Format("The previous end value {0} is greater than the start value {1}.", key.LValue, ss));
                            }
                            else
                            {
                                _allowValuesRange.Add(new AllowValueObj
                                {
                                    LValue = ee,
                                    SValue = ss
                                });
                            }
                        }
                    }
                    else
                    {
                        LoggerFactory.GetLogger().Warning("[" + recordDataItem.VirtualSubmoduleItem.AioBoxbase.DisplayName + "=>" + recordDataItem.Name + "[" + Text + "]", "Invalid allowed values: " + AllowedValues);
                    }
                }
                try
                {
                    // All tokens without "~" are parsed as one query. If any one fails,
                    // _allowValues stays null and only the warning below is logged. That includes
                    // an empty token from two adjacent spaces.
                    _allowValues = AllowedValues.Split(' ').Where(m => !m.Contains("~")).Select(m => GetDynamicValueFromString(m)).ToArray();
                }
                catch (Exception ex)
                {
                    LoggerFactory.GetLogger().Warning("[" + recordDataItem.VirtualSubmoduleItem.AioBoxbase.DisplayName + "=>" + recordDataItem.Name + "[" + Text + "]", ex.Message);
                }
            }

            if (!string.IsNullOrEmpty(DefaultValue) && DefaultValue != "null")
            {
                 // Goes through the DatasText setter, so the default is parsed, checked against
                 // the ranges built above, and written into the record's bytes; a default outside
                 // them throws.
                 DatasText = DefaultValue;
            }

            if (!string.IsNullOrEmpty(ValueItemTarget))
            {
                ItemAssignList = new List<AssignModel>();

                // Only the first value list whose ID matches ValueItemTarget is used.
                var valueitems = PubFile._iSo15745Profile.ProfileBody.ApplicationProcess.ValueList.Where(m => m.ID.Equals(ValueItemTarget));
                if (valueitems.Any())
                {
                    var valueitem = valueitems.FirstOrDefault();
                    foreach (var item in valueitem.Assignments)
                    {
                        // Assignment content that does not parse for this field's type throws out
                        // of the constructor; content that parses but fails ValidValue is silently
                        // left out of the choices.
                        var sv = GetDynamicValueFromString(item.Content);
                        if (ValidValue(sv))
                        {
                            ItemAssignList.Add(new AssignModel { Content= item.Content,Text= PubFile._iSo15745Profile.GetTextByTextID(item.TextId) });
                        }
                    }
                }
            }
        }

        private void RecordDataItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the record's "Datas" change matters, since both displayed properties are
            // computed from those bytes on every read.
            if (e.PropertyName.Equals("Datas"))
            {
                RaisePropertyChanged(() => DatasText);
                RaisePropertyChanged(() => HexLengthDatasText);
            }
        }

        public byte[] Datas
        {
            get
            {
                // A bit field reads only the single byte at ByteOffset, and its value comes back
                // as a one-byte array.
                if (DataType == RecordDataRefTypeEnum.BitArea)
                {
                    // Example: byte 0xB4 (1011 0100), BitOffset 2, BitLength 3: shifting gives
                    // 101101, and masking with ~(0xff << 3) keeps the low 3 bits, 101 = 5.
                    var temp = _recordDataItem.Datas[ByteOffset] >> BitOffset;
                    return new byte[] { (byte)(temp & ~(0xff << BitLength)) };
                }
                else
                {
                    // Returns a new array, so changing its elements does not touch the record;
                    // changes must be assigned back through the setter.
                    return _recordDataItem.Datas.Skip(ByteOffset).Take(BytedatasLength).ToArray();
                }
            }
            set
            {
                // The length check applies to every type, including bit fields, whose caller
                // always passes a one-byte array.
                if (value.Length != BytedatasLength)
                {
                    throw new Exception(ProjectBill.GetCharInfo("9999", "368"));
                }
                if (DataType == RecordDataRefTypeEnum.BitArea)
                {
                    // A field of BitLength bits holds values below 2^BitLength.
                    if (value[0] >= Math.Pow(2, BitLength))
                    {
                        throw new FormatException(string.Format(ProjectBill.GetCharInfo("10012", "368"), 0, Math.Pow(2, BitLength)));
                    }
                    // Moves the new bits to their position; the byte cast drops anything shifted
                    // past bit 7.
                    var temp = ((byte)(value[0] << BitOffset));
                    // Clears only the field's bits before OR-ing in the new ones. Example:
                    // BitOffset 2, BitLength 3: ~(0xff << 2) gives low byte 0x03 and 0xff << 5
                    // gives low byte 0xE0. Their OR, 0xE3, keeps bits 0–1 and 5–7 and clears bits
                    // 2–4.
                    _recordDataItem.Datas[ByteOffset] &= ((byte)(~(0xff << BitOffset) | (0xff << (BitLength + BitOffset))));
                    _recordDataItem.Datas[ByteOffset] |= temp;
                }
                else
                {
                    // Writes in place into the record's array at ByteOffset; the record itself
                    // does not get a new array.
                    Array.Copy(value, 0, _recordDataItem.Datas, ByteOffset, BytedatasLength);
                }
                RaisePropertyChanged(() => Datas);
            }
        }

        public bool IsAllowedValue()
        {
            return true;
        }
        private bool isHexData;
        public bool IsHexData
        {
            get => isHexData;
            set => isHexData = value;
        }
        private HexLengthAndDatasText hexLengthDatasText;

        public HexLengthAndDatasText HexLengthDatasText
        {
            get
            {
                // Refreshes the same cached object on every read, so it always shows the current
                // bytes as text.
                hexLengthDatasText.DatasText = DatasText;
                hexLengthDatasText.HexLengthDatasTextDataType = _itemRef.DataType;

                // Picks a hex width of two digits per byte of the type: 1-byte types X2, 2-byte
                // X4, 4-byte X8, 8-byte X16. Floats, strings and other types fall back to X2.
                switch (DataType)
                {
                    case RecordDataRefTypeEnum.BitArea:
                    case RecordDataRefTypeEnum.Integer8:
                    case RecordDataRefTypeEnum.Unsigned8:
                        hexLengthDatasText.HexFormat = "X2";
                        break;
                    case RecordDataRefTypeEnum.Integer16:
                    case RecordDataRefTypeEnum.Unsigned16:
                        hexLengthDatasText.HexFormat = "X4";
                        break;
                    case RecordDataRefTypeEnum.Integer32:
                    case RecordDataRefTypeEnum.Unsigned32:
                        hexLengthDatasText.HexFormat = "X8";
                        break;
                    case RecordDataRefTypeEnum.Integer64:
                    case RecordDataRefTypeEnum.Unsigned64:
                        hexLengthDatasText.HexFormat = "X16";
                        break;
                    default:
                        hexLengthDatasText.HexFormat = "X2";
                        break;
                }
                return hexLengthDatasText;
            }
            set
            {
                hexLengthDatasText = value;
                // Text from the replaced object is parsed and written through DatasText, so
                // invalid input throws here before the notification is raised.
                DatasText = hexLengthDatasText.DatasText;
                RaisePropertyChanged(() => HexLengthDatasText);
            }
        }
        /// <summary>
        /// UI界面数据显示用，包含数字表达和hex表达
        /// </summary>
        public string DatasText
        {
            set
            {
                // Text ending in a period, such as "192.168.0." or "1.", is not parsed yet, so a
                // partly typed value is not rejected; the bytes stay unchanged.
                if (!value.EndsWith("."))
                {
                    SetDatasByTextstring(value);
                    RaisePropertyChanged(() => DatasText);
                }
                else
                {
                    RaisePropertyChanged(nameof(value));
                }
            }
            get
            {
                return GetDatasTextstring();
            }
        }
        /// <summary>
        /// XML导出标签包括所选值说明
        /// </summary>
        public string DatasTextExport
        {
            get
            {
                var temp = "";

                // Fields without a value list export their text as shown; fields with one export
                // the name of the matching choice.
                if (string.IsNullOrEmpty(ValueItemTarget))
                {
                    if (DatasText != null)
                        temp = DatasText;
                }
                else
                {
                    // Matches by exact string against the current text, and gives an empty string
                    // when no choice matches.
                    var item = ItemAssignList.Where(a => ((string)a.Content) == DatasText).FirstOrDefault();
                    if (item != null)
                        temp = item.Text;
                }
                return temp;
            }
        }
        
        /// <summary>
        /// 导出XML-“datas”用
        /// </summary>
        /// <returns></returns>
        public byte[] ChangeBigEndian()
        {
            // Starts from the stored bytes in the record's own order, whatever IsBigEndian says.
            byte[] writeToBuffer = Datas;
            if (!Is_IP_Address && !Is_MAC_Address)
            {
                // Hex-entered data is reversed whatever its type; IP and MAC bytes are never
                // reversed.
                if (IsHexData)
                {
                    writeToBuffer = writeToBuffer.Reverse().ToArray();
                }
                else
                {
                    switch (DataType)
                    {
                        case RecordDataRefTypeEnum.Integer8:
                        case RecordDataRefTypeEnum.Unsigned8:
                            break;
                        case RecordDataRefTypeEnum.Integer16:
                        case RecordDataRefTypeEnum.Integer32:
                        case RecordDataRefTypeEnum.Integer64:
                        case RecordDataRefTypeEnum.Unsigned16:
                        case RecordDataRefTypeEnum.Unsigned32:
                        case RecordDataRefTypeEnum.Unsigned64:
                        case RecordDataRefTypeEnum.Float32:
                        case RecordDataRefTypeEnum.Float64:
                            // Multi-byte numbers are reversed. For example, Unsigned16 stored as
                            // {0x34, 0x12} is exported as {0x12, 0x34}. One-byte types, bit fields
                            // and strings keep their order.
                            writeToBuffer = writeToBuffer.Reverse().ToArray();
                            break;
                        default:
                            break;
                    }
                }
            }
            return writeToBuffer;
        }

        /// <summary>
        /// 编辑UI界面时使用
        /// </summary>
        /// <param name="value"></param>
        public void SetDatasByTextstring(string value)
        {
            if (Is_IP_Address)
            {
                var l = value.Split('.');
                // Requires four dot-separated parts before parsing, so a lone number is rejected
                // even though IPAddress.Parse might accept it.
                if (l.Length != 4)
                    throw new FormatException(ProjectBill.GetCharInfo("10042", "1058"));
                // The catch also covers the Datas setter, so a field whose width is not 4 bytes
                // reports the same address format error.
                try
                {
                    var address = IPAddress.Parse(value);
                    Datas = address.GetAddressBytes();
                }
                catch
                {
                    throw new FormatException(ProjectBill.GetCharInfo("10042", "1058"));
                }
            }
            else if (Is_MAC_Address)
            {
                string[] l;
                if (value.Contains(":"))
                {
                    // Only colon-separated addresses are accepted; a dash or no separator is
                    // rejected.
                    l = value.Split(':');
                }
                else
                {
                    throw new Exception(ProjectBill.GetCharInfo("10056", "1546"));
                }
                if (l.Length != 6)
                    throw new Exception(ProjectBill.GetCharInfo("10056", "1546"));
                byte[] bValue = new byte[6];
                try
                {
                    for (int i = 0; i < 6; i++)
                    {
                        // Each part is parsed as hex and an empty part becomes 0.
                        // "00:1A::4D:5E:6F" gives {0x00, 0x1A, 0x00, 0x4D, 0x5E, 0x6F}.
                        bValue[i] = string.IsNullOrEmpty(l[i]) ? (byte)0 : Convert.ToByte(l[i], 16);
                    }
                    Datas = bValue;
                }
                catch
                {
                    throw new Exception(ProjectBill.GetCharInfo("10056", "1546"));
                }
            }
            else
            {
                if (IsHexData)
                {
                    // Reversed so the last byte of the text comes first, then zero-padded at the
                    // end. For text bytes {a, b} and width 4 this gives {b, a, 0, 0}, and for a
                    // big-endian record {0, 0, a, b}.
                    var cvalue = value.HexStringToByteArray().Reverse().ToArray();
                    if (cvalue.Length > BytedatasLength)
                        throw new FormatException(ProjectBill.GetCharInfo("10100", "1602"));
                    var bValue = new byte[BytedatasLength];
                    for (int i = 0; i < bValue.Length; i++)
                    {
                        if (i < cvalue.Length)
                        {
                            bValue[i] = cvalue[i];
                        }
                    }
                    Datas = IsBigEndian ? bValue.Reverse().ToArray() : bValue;
                }
                else
                {
                    if (Is_OctetString)
                    {
                        string[] l;
                        // A value without any comma is rejected, even a single byte.
                        if (value.Contains(","))
                        {
                            l = value.Split(',');
                        }
                        else
                        {
                            throw new Exception(ProjectBill.GetCharInfo("10056", "1098"));
                        }
                        byte[] bValue = new byte[32];//allocated due to the subdomain length limitation of profinet domain file.
                        try
                        {
                            // Fewer than 32 comma-separated parts makes l[i] throw, which is
                            // reported as the format error; parts beyond 32 are ignored. Empty
                            // parts become 0.
                            for (int i = 0; i < 32; i++)
                            {
                                bValue[i] = string.IsNullOrEmpty(l[i]) ? (byte)0 : Convert.ToByte(l[i], 16);
                            }
                            Datas = bValue;
                        }
                        catch
                        {
                            throw new Exception(ProjectBill.GetCharInfo("10056", "1098"));
                        }
                    }
                    else
                    {
                        var bValue = new byte[BytedatasLength];
                        switch (DataType)
                        {
                            case RecordDataRefTypeEnum.BitArea:
                            case RecordDataRefTypeEnum.Unsigned8:
                                // Parsing as byte rejects anything outside 0–255 before the range
                                // check; the Datas setter then checks BitArea values against
                                // BitLength.
                                dynamic value2 = GetDynamicValueFromString(value);
                                if (!ValidValue(value2))
                                {
                                    // The error message lists the discrete values and the ranges,
                                    // e.g. "1,2" and "5~9", so the user sees what would be
                                    // accepted.
                                    var otherErrRange = string.Join(",", _allowValues);
                                    var selectErrRange = string.Join(",", _allowValuesRange.Select(m => string.Format("{0}~{1}", m.SValue, m.LValue)));
                                    throw new Exception(GetExMsg(otherErrRange, selectErrRange));
                                }
                                var cValue = new byte[] { (byte)value2 };
                                for (int i = 0; i < bValue.Length; i++)
                                {
                                    if (i < cValue.Length)
                                    {
                                        bValue[i] = cValue[i];
                                    }
                                }
                                Datas = bValue;
                                break;
                            case RecordDataRefTypeEnum.VisibleString:
                                // Text is UTF-8 encoded, cut to BytedatasLength or zero-padded to
                                // it, with no allowed-value check and no byte reversal.
                                var cvalue = Encoding.UTF8.GetBytes(value);
                                for (int i = 0; i < bValue.Length; i++)
                                {
                                    if (i < cvalue.Length)
                                    {
                                        bValue[i] = cvalue[i];
                                    }
                                }
                                Datas = bValue.ToArray();
                                break;
                            case RecordDataRefTypeEnum.Integer8:
                            case RecordDataRefTypeEnum.Integer16:
                            case RecordDataRefTypeEnum.Integer32:
                            case RecordDataRefTypeEnum.Integer64:
                            case RecordDataRefTypeEnum.Unsigned16:
                            case RecordDataRefTypeEnum.Unsigned32:
                            case RecordDataRefTypeEnum.Unsigned64:
                            case RecordDataRefTypeEnum.Float32:
                            case RecordDataRefTypeEnum.Float64:
                                dynamic value3 = GetDynamicValueFromString(value);
                                if (!ValidValue(value3))
                                {
                                    var otherErrRange = string.Join(",", _allowValues);
                                    var selectErrRange = string.Join(",", _allowValuesRange.Select(m => string.Format("{0}~{1}", m.SValue, m.LValue)));
                                    throw new Exception(GetExMsg(otherErrRange, selectErrRange));
                                }
                                // With a dynamic argument, BitConverter.GetBytes picks the
                                // overload for the parsed runtime type and returns the bytes in
                                // host order. On a little-endian host Unsigned16 0x1234 gives
                                // {0x34, 0x12}; only the first BytedatasLength bytes are kept.
                                var cvalue2 = BitConverter.GetBytes(value3);
                                for (int i = 0; i < bValue.Length; i++)
                                {
                                    if (i < cvalue2.Length)
                                    {
                                        bValue[i] = cvalue2[i];
                                    }
                                }
                                // A big-endian record stores the reverse, {0x12, 0x34} in that
                                // example.
                                Datas = IsBigEndian ? bValue.Reverse().ToArray() : bValue;
                                break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 显示文本时使用
        /// </summary>
        /// <returns></returns>
        public string GetDatasTextstring()
        {
            if (Is_IP_Address)
            {
                // Shows the four bytes in decimal as stored, in the same order the setter wrote
                // them.
                return (Datas[0].ToString() + "." + Datas[1].ToString() + "." + Datas[2].ToString() + "." + Datas[3].ToString());
            }
            else if (Is_MAC_Address)
            {
                return (Datas[0].ToString("X2") + ":" + Datas[1].ToString("X2") + ":" + Datas[2].ToString("X2") + ":" + Datas[3].ToString("X2") + ":" + Datas[4].ToString("X2") + ":" + Datas[5].ToString("X2"));
            }
            else if (Is_OctetString)
            {
                string str = "";
                foreach (var d in Datas)
                {
                    // Each byte becomes two hex digits followed by a comma, and the trailing comma
                    // is cut off below; this is the form the setter parses back.
                    str += d.ToString("X2") + ",";
                }
                return str.Substring(0, str.Length - 1);
            }
            else
            {
                // "X2" is only a minimum width: Int32 255 shows "FF", 4096 shows "1000", and Int16
                // -1 shows "FFFF". Floats ignore it.
                var aValue = IsHexData ? "X2" : "";
                byte[] writeToBuffer;
                if (IsBigEndian)
                {
                    // Reverses big-endian storage back into the order BitConverter reads, which
                    // mirrors the reversal in SetDatasByTextstring.
                    writeToBuffer = Datas.Reverse().ToArray();
                }
                else
                {
                    writeToBuffer = Datas;
                }
                switch (DataType)
                {
                    case RecordDataRefTypeEnum.BitArea:
                    case RecordDataRefTypeEnum.Integer8:
                        // A bit field is read through the signed cast; the masked value from Datas
                        // never exceeds the field's bits.
                        return ((sbyte)writeToBuffer[0]).ToString(aValue);
                    case RecordDataRefTypeEnum.Integer16:
                        return BitConverter.ToInt16(writeToBuffer, 0).ToString(aValue);
                    case RecordDataRefTypeEnum.Integer32:
                        return BitConverter.ToInt32(writeToBuffer, 0).ToString(aValue);
                    case RecordDataRefTypeEnum.Integer64:
                        return BitConverter.ToInt64(writeToBuffer, 0).ToString(aValue);
                    case RecordDataRefTypeEnum.Unsigned8:
                        return writeToBuffer[0].ToString(aValue);
                    case RecordDataRefTypeEnum.Unsigned16:
                        return BitConverter.ToUInt16(writeToBuffer, 0).ToString(aValue);
                    case RecordDataRefTypeEnum.Unsigned32:
                        return BitConverter.ToUInt32(writeToBuffer, 0).ToString(aValue);
                    case RecordDataRefTypeEnum.Unsigned64:
                        return BitConverter.ToUInt64(writeToBuffer, 0).ToString(aValue);
                    case RecordDataRefTypeEnum.Float32:
                        return BitConverter.ToSingle(writeToBuffer, 0).ToString();
                    case RecordDataRefTypeEnum.Float64:
                        return BitConverter.ToDouble(writeToBuffer, 0).ToString();
                    case RecordDataRefTypeEnum.VisibleString:
                        // Strings are written in text order whatever the record's byte order, so
                        // they are read from Datas as they stand.
                        return Encoding.UTF8.GetString(Datas).TrimEnd('\0');
                    case RecordDataRefTypeEnum.OctetString:
                        // Trailing zero bytes, the padding used on write, are trimmed from the
                        // decoded text.
                        return Encoding.UTF8.GetString(writeToBuffer.Reverse().ToArray()).TrimEnd('\0');
                    default:
                        return null;
                }
            }
        }

        private object GetDynamicValueFromString(string value)
        {
            dynamic result;
            try
            {
                // Parses with the standard Parse methods, which use the current culture, so a
                // float's decimal separator depends on it. Types with no case, such as
                // VisibleString, reach the default and throw.
                switch (DataType)
                {
                    case RecordDataRefTypeEnum.BitArea:
                    case RecordDataRefTypeEnum.Unsigned8:
                        result = byte.Parse(value);
                        break;
                    case RecordDataRefTypeEnum.Integer8:
                        result = Convert.ToSByte(value);
                        break;
                    case RecordDataRefTypeEnum.Integer16:
                        result = short.Parse(value);
                        break;
                    case RecordDataRefTypeEnum.Integer32:
                        result = int.Parse(value);
                        break;
                    case RecordDataRefTypeEnum.Integer64:
                        result = long.Parse(value);
                        break;
                    case RecordDataRefTypeEnum.Unsigned16:
                        result = ushort.Parse(value);
                        break;
                    case RecordDataRefTypeEnum.Unsigned32:
                        result = uint.Parse(value);
                        break;
                    case RecordDataRefTypeEnum.Unsigned64:
                        result = ulong.Parse(value);
                        break;
                    case RecordDataRefTypeEnum.Float32:
                        result = float.Parse(value);
                        break;
                    case RecordDataRefTypeEnum.Float64:
                        result = double.Parse(value);
                        break;
                    default:
                        throw new Exception("data type err!");
                }
            }
            catch
            {
                // Called from the constructor while _allowValues may still be null; that is
                // written as an empty list.
                var otherErrRange = string.Join(",", _allowValues ?? new object[0]);
                // Every parse failure is turned into the same range message the setter uses, so
                // overflow, bad format and unsupported types all look alike to the caller.
                var selectErrRange = string.Join(",", _allowValuesRange.Select(m => string.Format("{0}~{1}", m.SValue, m.LValue)));
                throw new Exception(GetExMsg(otherErrRange, selectErrRange));
            }
            return result;
        }

        public string GetExMsg(string all, string range)
        {
            var datainfo = string.Empty;
            // Only the two float types are described as floats in the message; every other type is
            // described as an integer.
            if (DataType == RecordDataRefTypeEnum.Float32 || DataType == RecordDataRefTypeEnum.Float64)
            {
                datainfo = AIOStringInfo.Float;
            }
            else
            {
                datainfo = AIOStringInfo.Integer;
            }
            return String.Format(AIOStringInfo.ErrDataValueRange, (all + "," + range), datainfo);
        }

        /// <summary>
        /// 是否合法
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private bool ValidValue(object value)
        {
            dynamic dynamicValue = value;
            // A parameter that lists no allowed values takes any value of its type.
            if (string.IsNullOrEmpty(AllowedValues?.Trim(' ')))
                return true;
            if (_allowValues != null)
            {
                // Contains compares boxed values with Equals, which needs the same type as well as
                // the same value; both sides come from GetDynamicValueFromString, so they match.
                if (_allowValues.Contains(value))//enum
                    return true;
            }
            if (_allowValuesRange != null && _allowValuesRange.Count > 0)
            {
                // Range bounds are inclusive: with 0~10, values 0 and 10 pass and 11 fails. A
                // value outside every range is rejected even when discrete values were also given.
                return _allowValuesRange.Any(allowValueObj =>
                    dynamicValue >= allowValueObj.SValue && dynamicValue <= allowValueObj.LValue);
            }
            // Reached when only discrete values were listed and none matched, or when no list
            // could be built.
            return false;
        }

        public List<AssignModel> ItemAssignList
        {
            get;
            set;
        }

        public string ValueItemTarget
        {
            get
            {
                return _itemRef.ValueItemTarget;
            }
        }

        public RecordDataRefTypeEnum DataType
        {
            get
            {
                // Parses the type name on every access; a name that is not a member of
                // RecordDataRefTypeEnum throws here.
                return (RecordDataRefTypeEnum)Enum.Parse(typeof(RecordDataRefTypeEnum), _itemRef.DataType);
            }
        }

        public byte ByteOffset
        {
            get
            {
                return _itemRef.ByteOffset;
            }
        }

        public byte BitOffset
        {
            get
            {
                return _itemRef.BitOffset;
            }
        }

        public byte BitLength
        {
            get
            {
                return _itemRef.BitLength;
            }
        }

        public string DefaultValue
        {
            get
            {
                return _itemRef.DefaultValue;
            }
        }

        public string AllowedValues
        {
            get
            {
                return _itemRef.AllowedValues;
            }
        }

        public bool Changeable
        {
            get
            {
                return _itemRef.Changeable;
            }
        }

        public bool Visible
        {
            get
            {
                return _itemRef.Visible;
            }
        }

        public string Text
        {
            get
            {
                return PubFile._iSo15745Profile.GetTextByTextID(_itemRef.TextId);
            }
        }

        public bool IsBigEndian
        {
            get
            {
                return _recordDataItem.IsBigEndian;
            }
        }

        public bool Is_IP_Address
        {
            get
            {
                return _itemRef.Is_IP_Address;
            }
        }
        public bool Is_OctetString
        {
            get
            {
                // Compared as the raw type name, so it matches only text spelled exactly like the
                // enum member.
                return _itemRef.DataType == RecordDataRefTypeEnum.OctetString.ToString();
            }
        }

        public bool Is_MAC_Address
        {
            get
            {
                return _itemRef.Is_MAC_Address;
            }
        }

        public bool HexDisplay
        {
            get
            {
                return _itemRef.HexDisplay;
            }
        }

        public int Length
        {
            get
            {
                // Number of elements of DataType in the field; multiplied by the element width
                // into BytedatasLength.
                return _itemRef.Length;
            }
        }

        private bool isSelect;
        public bool IsSelect { get => isSelect; set => isSelect = value; }

        /// <summary>
        /// Holds one allowed range: SValue is the start and LValue the end. Both are dynamic, so
        /// comparisons use the operators of the type the values were parsed to.
        /// </summary>
        private class AllowValueObj
        {
            public dynamic SValue { get; set; }

            public dynamic LValue { get; set; }
        }
    }
}
