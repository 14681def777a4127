/*
 * Wraps one IO data item of a device profile as a bindable object that holds two byte buffers of
 * equal size: the current value and a pending value to be downloaded. The pending value is edited
 * as text through DatasTempText. That setter parses decimal, plain hex or a 0X-prefixed byte
 * pattern according to the item's type, display mode and byte order, and GetText turns either
 * buffer back into text by the same rules. When the item is used as bits, the constructor creates
 * one child per bit entry with a back reference to this parent and hands it the parent's commands;
 * the children's change notifications are routed back to refresh the parent's texts. The commands
 * set a download flag and ask the owning submodule to download process parameters, switch hex
 * display across all inputs and outputs of the IO model, or copy a selected value to other outputs
 * of the same type.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using RenveLix;
using BoxPconn.Tools;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GSDPro;


namespace RenveLix.Model
{
    /// <summary>
    /// Both buffers are sized once from the element width times Length, and every later write must
    /// fit into them.
    /// </summary>
    public class DataItemObject : ObservableObject
    {
        /// <summary>
        /// Profile entry that supplies the type name, the element count and the bit, array and
        /// struct flags; most properties read straight through to it.
        /// </summary>
        private readonly DataItemT _dataItem;
        /// <summary>
        /// Owning IO data model. It gives access to the Input and Output collections and to the
        /// submodule used for downloads.
        /// </summary>
        private readonly IoDataModel _iODataModel;

        /// <summary>
        /// Total buffer size in bytes for all elements of the item.
        /// </summary>
        private readonly int _dataItemDatalength;

        // Model数据
        private readonly byte[] _itemDatas;
        //Model临时数据
        private readonly byte[] _itemDatasTemp;


        /// <summary>
        /// When true, bit names are prefixed with this item's Text so they stay distinct within a
        /// list.
        /// </summary>
        private bool isItemOfList;
        /// <summary>
        /// Order matters here. _dataItem must be assigned before the length is computed, because
        /// DataType, Length and UseAsBits all read it. Text is set first so that bit names and
        /// DataType error messages can use it. Items start in hex display and as inputs.
        /// </summary>
        public DataItemObject(IoDataModel iODataModel, DataItemT dataItem, string DataName, string edsText, bool IsItemOfList)
        {
            _iInputSelect = true;
            // Starting with an empty collection keeps BitDataItem non-null even for items that are
            // not used as bits.
            _BitdataItem = new ObservableCollection<BitDataItemObject>();
            _dataItemHexDisplay = true;
            this.isItemOfList = IsItemOfList;
            this.Text = DataName;
            this.EDSText = edsText;
            _iODataModel = iODataModel;
            IsBigEndian = iODataModel.IsBigEndian;
            this._dataItem = dataItem;
            // Example: if GetLength yields 4 for the type and Length is 3, both buffers get 4 * 3
            // = 12 bytes, and they are never resized.
            _dataItemDatalength = EnumTypeHelper.GetLength(DataType) * this.Length;
            _itemDatas = new byte[_dataItemDatalength];
            _itemDatasTemp = new byte[_dataItemDatalength];

            #region bit view data

            if (UseAsBits)
            {
                _BitdataItem = new ObservableCollection<BitDataItemObject>();
                // One child is created per bit entry of the profile item, each holding this parent
                // and its BitOffset.
                foreach (BitDataItemT bitDataItem_ in dataItem.BitDataItem)
                {
                    string BitName = "";
                    if (!isItemOfList)
                    {
                        // Bit names are resolved through the global profile by text id.
                        BitName = PubFile._iSo15745Profile.GetTextByTextID(bitDataItem_.TextId);
                    }
                    else
                    {
                        // List items get names such as the item Text, an underscore, then the bit
                        // text.
                        BitName = this.Text + "_" + PubFile._iSo15745Profile.GetTextByTextID(bitDataItem_.TextId);
                    }
                    BitDataItemObject _bitDataItem = new BitDataItemObject(this, BitName, bitDataItem_.BitOffset);
                    // Bits receive the parent's commands, so actions triggered on a bit act on
                    // this item and its IO model. Each command getter builds a new RelayCommand,
                    // so every bit holds its own instance.
                    _bitDataItem.UpdateTempDataCommand = this.UpdateTempDataCommand;
                    _bitDataItem.DownAllDataCommand = this.DownAllDataCommand;
                    _bitDataItem.DownCurrentCommand = this.DownCurrentCommand;
                    _bitDataItem.UpdateAllHexCommand = this.UpdateAllHexCommand;
                    _bitDataItem.UpdateSameTypeValueCommand = this.UpdateSameTypeValueCommand;
                    // Subscribed so that bit changes refresh this item's texts; see
                    // BitDataItem_PropertyChanged.
                    _bitDataItem.PropertyChanged += new PropertyChangedEventHandler(this.BitDataItem_PropertyChanged);
 
                    BitDataItem.Add(_bitDataItem);
                }
            }
            #endregion
        }

        /// <summary>
        /// Set true in the constructor. Changes raise no notification.
        /// </summary>
        private bool _iInputSelect;

        public bool IsInput
        {
            get
            {
                return _iInputSelect;
            }
            set
            {
                _iInputSelect = value;
            }
        }

        #region 位数据监听定义
        /// <summary>
        /// Maps child notifications onto the parent. A DataTemp change refreshes DatasTempText and
        /// marks the item modified; a Data change refreshes DatasText. Other property names are
        /// ignored.
        /// </summary>
        private void BitDataItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "DataTemp")
            {
                RaisePropertyChanged(() => this.DatasTempText);
                IsModifyDataTemp = true;
            }
            if (e.PropertyName == "Data")
            {
                RaisePropertyChanged(() => this.DatasText);
            }
        }
        #endregion

        #region 属性
        /// <summary>
        /// 数组类型时的成员属性
        /// </summary>
        public ArrayItem ArrayItem
        {
            get
            {
                // The lookup through the global profile repeats on every read, keyed by the raw
                // type name.
                if (IsArrayType)
                    return PubFile._iSo15745Profile.FindArrayItem(this._dataItem.DataType);
                else
                    return null;
            }
        }

        /// <summary>
        /// 结构类型时的成员属性
        /// </summary>
        public StructItem StructItem
        {
            get
            {
                // The lookup through the global profile repeats on every read, keyed by the raw
                // type name.
                if (IsStructType)
                    return PubFile._iSo15745Profile.FindStructItem(this._dataItem.DataType);
                else
                    return null;
            }
        }

        /// <summary>
        /// 位属性, UseAsBits为true时使用
        /// </summary>
        private ObservableCollection<BitDataItemObject> _BitdataItem;

        public ObservableCollection<BitDataItemObject> BitDataItem
        {
            get
            {
                return this._BitdataItem;
            }
        }

        /// <summary>
        /// 日志
        /// </summary>
        public ILog Logger
        {
            get
            {
                // The logger is fetched from the factory on every access rather than cached.
                return LoggerFactory.GetLogger();
            }
        }

        /// <summary>
        /// 数据类型
        /// </summary>
        public DataItemTypeEnum DataType
        {
            get
            {
                try
                {
                    // Parses the profile's type name into the enum on every read. A name that does
                    // not match is logged as an error and treated as Unsigned8 everywhere,
                    // including the buffer size computed in the constructor. Because the parse
                    // repeats, the error is logged again on each access.
                    return (DataItemTypeEnum)Enum.Parse(typeof(DataItemTypeEnum), _dataItem.DataType);
                }
                catch
                {
                    // The localized message template is filled with the item text and the raw type
                    // name.
                    Logger.Error(string.Format(LanguageSetting.AIOStringInfo.DataTypeError, this.Text, (_dataItem.DataType)));
                    return DataItemTypeEnum.Unsigned8;
                }
            }
        }

        /// <summary>
        /// 数据位长度枚举类型
        /// </summary>
        public DataItemLengthEnum DataLengthType
        {
            get
            {
                // Any type not listed below keeps the U8 default.
                DataItemLengthEnum dataItemLengthEnum = DataItemLengthEnum.U8;

                switch (this.DataType)
                {
                    case DataItemTypeEnum.Integer8:
                    case DataItemTypeEnum.Unsigned8:

                        dataItemLengthEnum = DataItemLengthEnum.U8;
                        break;

                    case DataItemTypeEnum.Integer16:
                    case DataItemTypeEnum.Unsigned16:

                        dataItemLengthEnum = DataItemLengthEnum.U16;
                        break;

                    case DataItemTypeEnum.Integer32:
                    case DataItemTypeEnum.Unsigned32:
                    // Float32 is grouped with the 32-bit integers because only the width is mapped
                    // here.
                    case DataItemTypeEnum.Float32:

                        dataItemLengthEnum = DataItemLengthEnum.U32;
                        break;

                    case DataItemTypeEnum.Integer64:
                    case DataItemTypeEnum.Unsigned64:
                    case DataItemTypeEnum.Float64:

                        dataItemLengthEnum = DataItemLengthEnum.U64;
                        break;
                }

                return dataItemLengthEnum;
            }
        }

        /// <summary>
        /// 数据
        /// </summary>
        public byte[] Datas
        {
            get
            {
                return _itemDatas;
            }
            set
            {
                // A longer array throws. A shorter one overwrites only the leading bytes and
                // leaves the rest unchanged; for example, 2 bytes written into a 4-byte buffer
                // replace bytes 0 and 1. A null value fails on the Length read.
                if (value.Length > this.DataItemDatalength)
                {
                    throw new Exception("Date Length is so large.");
                }
                Array.Copy(value, 0, _itemDatas, 0, value.Length);
                RaisePropertyChanged(() => this.DatasText);

                if (UseAsBits)
                {
                    foreach (BitDataItemObject bitView in BitDataItem)
                    {
                        // Each bit child is told that its Data and DatasText changed, so its view
                        // refreshes.
                        bitView.RaisePropertyChanged("Data");

                        bitView.RaisePropertyChanged("DatasText");
                    }
                }
            }
        }

        /// <summary>
        /// 数据
        /// </summary>
        public byte[] DatasTemp
        {
            get
            {
                return _itemDatasTemp;
            }
            set
            {
                // Same size rule as Datas. This setter does not mark the item modified;
                // DatasTempText, the bit handler and UpdateTempDataCommand do that.
                if (value.Length > this.DataItemDatalength)
                {
                    throw new Exception(string.Format(LanguageSetting.AIOStringInfo.ErrDataTypeLenth, DataType, EnumTypeHelper.GetLength(DataType)));
                }
                // Only value.Length bytes are copied, so the remaining elements of an array item
                // keep their pending bytes.
                Array.Copy(value, 0, this._itemDatasTemp, 0, value.Length);


                if (UseAsBits)
                {
                    foreach (BitDataItemObject bitView in BitDataItem)
                    {
                        bitView.RaisePropertyChanged("DataTemp");

                        bitView.RaisePropertyChanged("DatasTempText");
                    }
                }
                // The parent's text is refreshed after the bits.
                RaisePropertyChanged(() => this.DatasTempText);

            }
        }

        /// <summary>
        /// 源数据显示
        /// </summary>
        public string DatasText
        {
            get
            {
                return GetText(Datas);
            }
            // Assignments are discarded; the text is always derived from Datas.
            set
            {
            }
        }

        /// <summary>
        /// 临时数据显示
        /// </summary>
        public string DatasTempText
        {
            get
            {
                return GetText(DatasTemp);
            }
            set
            {
                // Upper-casing lets a 0x prefix and lower-case hex digits match and parse the same
                // as upper case.
                string valueS = value.ToUpper();

                // The setter returns without change, leaving the modified flag as it is, only when
                // the text equals both the pending and the current value. Text that equals the
                // pending value but differs from the current one is written again and marks the
                // item modified.
                if (valueS == this.GetText(DatasTemp).ToUpper() && valueS == this.DatasText.ToUpper())
                {
                    return;
                }

                // A 0X prefix always means a raw byte pattern, most significant byte first,
                // whatever the display mode or type, floats included.
                if (valueS.StartsWith("0X"))
                {
                    valueS = valueS.Substring(2, valueS.Length - 2);
                    // At most two hex digits per buffer byte are allowed; more throws.
                    if (valueS.Length > _dataItemDatalength * 2)
                    {
                        throw new Exception(string.Format(LanguageSetting.AIOStringInfo.ErrDataTypeLenth, DataType, EnumTypeHelper.GetLength(DataType)));
                    }
                    // Left-padding fills the whole buffer. For example, Unsigned16 with Length 1
                    // and text 0X1A becomes 001A, which is bytes 00 1A.
                    valueS = valueS.PadLeft(_dataItemDatalength * 2, '0');
                    byte[] b = BoxPconn.Tools.ByteToolsHelper.HexStringToByteArray(valueS);
                    byte[] bt = BoxPconn.Tools.ByteToolsHelper.MyByteToSpecialLen(b, _dataItemDatalength);
                    
                    // The pattern is already most significant byte first, so big-endian keeps it
                    // and little-endian reverses it: 00 1A is stored as 1A 00. GetText reverses
                    // the same way, so the text round-trips. The reversal covers the whole buffer,
                    // so for array items the element order is reversed too.
                    this.DatasTemp = IsBigEndian ? bt : bt.Reverse<byte>().ToArray();
                    IsModifyDataTemp = true;
                    return;
                }

                // Holds the parsed value boxed at its exact integer or float type, which decides
                // how many bytes are produced below. Malformed or out-of-range text throws from
                // the parse and leaves DatasTemp unchanged.
                object number;
                switch (this.DataType)
                {
                    case DataItemTypeEnum.Integer8:

                        // A single byte needs no byte-order handling, so both 8-bit types store
                        // and return here. The sbyte is cast to byte, so -1 is stored as FF.
                        this.DatasTemp = new byte[] { (byte)(IsHexDisplay ? Convert.ToSByte(valueS, 16) : Convert.ToSByte(valueS)) };
                        IsModifyDataTemp = true;
                        return;

                    case DataItemTypeEnum.Unsigned8:

                        this.DatasTemp = new byte[] { (IsHexDisplay ? Convert.ToByte(valueS, 16) : Convert.ToByte(valueS)) };
                        IsModifyDataTemp = true;
                        return;

                    case DataItemTypeEnum.Integer16:

                        // In hex mode, text without the 0X prefix is read as base 16, and Convert
                        // reads it as two's complement, so FFFF gives -1 for Integer16. Decimal
                        // text is parsed with the current culture.
                        number = IsHexDisplay ? Convert.ToInt16(valueS, 16) : Int16.Parse(valueS);
                        break;

                    case DataItemTypeEnum.Integer32:
                        number = IsHexDisplay ? Convert.ToInt32(valueS, 16) : Int32.Parse(valueS);
                        break;

                    case DataItemTypeEnum.Integer64:
                        number = IsHexDisplay ? Convert.ToInt64(valueS, 16) : Int64.Parse(valueS);
                        break;

                    case DataItemTypeEnum.Unsigned16:
                        number = IsHexDisplay ? Convert.ToUInt16(valueS, 16) : UInt16.Parse(valueS);
                        break;

                    case DataItemTypeEnum.Unsigned32:
                        number = IsHexDisplay ? Convert.ToUInt32(valueS, 16) : UInt32.Parse(valueS);
                        break;

                    case DataItemTypeEnum.Unsigned64:
                        number = IsHexDisplay ? Convert.ToUInt64(valueS, 16) : UInt64.Parse(valueS);
                        break;

                    case DataItemTypeEnum.Float32:
                        // Floats are always parsed as decimal, even in hex display mode. Only the
                        // "0X" prefix path accepts a raw hex pattern for a float. They are parsed
                        // in the invariant culture that GetText shows them in.
                        number = Single.Parse(valueS, CultureInfo.InvariantCulture);
                        break;

                    case DataItemTypeEnum.Float64:
                        number = Double.Parse(valueS, CultureInfo.InvariantCulture);
                        break;

                    default:
                        throw new Exception("Unknown PropertyModel.DataType:");
                }
                // dynamic picks the GetBytes overload from the boxed value's runtime type, so
                // Int16 yields 2 bytes and Double yields 8. Only one element's bytes result, so
                // for an array item only the first element is overwritten.
                byte[] data= BitConverter.GetBytes((dynamic)number);

                // GetBytes follows the machine's byte order, and on a little-endian host the
                // reversal produces big-endian. For example, Unsigned16 300 (0x012C) gives 2C 01,
                // which is stored as 01 2C when IsBigEndian is set.
                this.DatasTemp = IsBigEndian ? data.Reverse<byte>().ToArray() :data;
                IsModifyDataTemp = true;
            }
        }

        /// <summary>
        /// Formats a buffer for display. In hex mode the whole buffer is shown as 0X plus digits,
        /// most significant byte first; otherwise the first element is shown as a number.
        /// </summary>
        private string GetText(byte[] data)
        {
            // An empty format gives the default number format of the current culture for the
            // integer types.
            string format = "";
            if (_dataItemHexDisplay)
            {
                // Example: the little-endian Unsigned16 buffer 2C 01 is reversed and shown as
                // 0X012C.
                return "0X" + ByteToolsHelper.ByteArrayToHexString((IsBigEndian ? data : data.Reverse<byte>().ToArray()));
            }
            else
            {
                // BitConverter reads machine order, so a big-endian element is reversed into
                // little-endian before conversion. Only the first element is read, so for an array
                // item (Length > 1) the decimal text shows just the element that an edit writes.
                byte[] bt = (IsBigEndian ? data.Take(EnumTypeHelper.GetLength(DataType)).Reverse<byte>().ToArray() : data);
                switch (this.DataType)
                {
                    case DataItemTypeEnum.Integer8:
                        // The first byte is reinterpreted as signed, so FF shows as -1.
                        return ((sbyte)bt[0]).ToString(format);
                    case DataItemTypeEnum.Integer16:
                        return BitConverter.ToInt16(bt, 0).ToString(format);

                    case DataItemTypeEnum.Integer32:

                        return BitConverter.ToInt32(bt, 0).ToString(format);

                    case DataItemTypeEnum.Integer64:
                        return BitConverter.ToInt64(bt, 0).ToString(format);

                    case DataItemTypeEnum.Unsigned8:

                        return Convert.ToByte(bt[0]).ToString(format);

                    case DataItemTypeEnum.Unsigned16:
                        return BitConverter.ToUInt16(bt, 0).ToString(format);

                    case DataItemTypeEnum.Unsigned32:

                        return BitConverter.ToUInt32(bt, 0).ToString(format);

                    case DataItemTypeEnum.Unsigned64:
                        return BitConverter.ToUInt64(bt, 0).ToString(format);

                    case DataItemTypeEnum.Float32:
                        // Floats use the invariant culture, so the decimal separator is always a
                        // dot, matching the parse in DatasTempText.
                        return BitConverter.ToSingle(bt, 0).ToString(CultureInfo.InvariantCulture);

                    case DataItemTypeEnum.Float64:
                        return BitConverter.ToDouble(bt, 0).ToString(CultureInfo.InvariantCulture);

                    default:
                        throw new Exception("Unknown PropertyModel.DataType:");
                }

            }

        }

        /// <summary>
        /// 是否勾选数据
        /// </summary>
        private bool _iSelect;

        /// <summary>
        /// Plain flag without notification. UpdateSameTypeValueCommand reads it on Output items to
        /// choose the value source.
        /// </summary>
        public bool IsSelect
        {
            get
            {
                return _iSelect;
            }
            set
            {
                _iSelect = value;
            }
        }



        /// <summary>
        /// 数据显示格式是否显示为HEX格式
        /// </summary>
        private bool _dataItemHexDisplay;
        /// <summary>
        /// Changing the mode reformats both texts; the buffers themselves are untouched.
        /// </summary>
        public bool IsHexDisplay
        {
            get
            {
                return this._dataItemHexDisplay;
            }
            set
            {
                this._dataItemHexDisplay = value;
                //处理源数据显示和临时数据显示
                RaisePropertyChanged(() => this.IsHexDisplay);
                RaisePropertyChanged(() => this.DatasText);
                RaisePropertyChanged(() => this.DatasTempText);
            }
        }

        /// <summary>
        /// 是否以位格式显示，位格式已经补齐成了字节型
        /// </summary>
        public bool UseAsBits
        {
            // Read from the profile item; it decides whether the constructor creates bit children.
            get
            {
                return _dataItem.UseAsBits;
            }
        }

        /// <summary>
        /// 是否位数据
        /// </summary>
        public bool InBit
        {
            get
            {
                return _dataItem.InBit;
            }
        }

        /// <summary>
        /// 是否复合结构
        /// </summary>
        public bool IsStructType
        {
            get
            {
                return _dataItem.IsStructType;
            }
        }

        /// <summary>
        /// 是否数组类型
        /// </summary>
        public bool IsArrayType
        {
            get
            {
                return _dataItem.IsArrayType;
            }
        }

        public bool Subordinate
        {
            get
            {
                return _dataItem.Subordinate;
            }
        }

        /// <summary>
        /// 长度
        /// </summary>
        public UInt16 Length
        {
            get
            {
                return _dataItem.Length;
            }
        }

        /// <summary>
        /// 是否被修改,用于优先级判断来下载数据
        /// </summary>
        private bool _isModifyDataTemp;
        /// <summary>
        /// Set by edits through DatasTempText, by a bit's DataTemp change and by
        /// UpdateTempDataCommand. Nothing in this class clears it.
        /// </summary>
        public bool IsModifyDataTemp
        {
            get
            {
                return _isModifyDataTemp;
            }
            set
            {
                _isModifyDataTemp = value;
                RaisePropertyChanged("IsModifyDataTemp");
            }
        }

        /// <summary>
        /// 仅下载全部数据
        /// </summary>
        private bool _isAllDataDown;
        public bool IsAllDataDown
        {
            get
            {
                return _isAllDataDown;
            }
            set
            {
                _isAllDataDown = value;
                RaisePropertyChanged("IsAllDataDown");
            }
        }

        /// <summary>
        /// 仅下载当前数据
        /// </summary>
        private bool _isCurrentDataDown;
        public bool IsCurrentDataDown
        {
            get
            {
                return _isCurrentDataDown;
            }
            set
            {
                _isCurrentDataDown = value;
                RaisePropertyChanged("IsCurrentDataDown");
            }
        }

        /// <summary>
        /// Byte order for both the display and the parsing of this item, taken from its IO data.
        /// Changing it raises no notification, so the text shown does not update until another
        /// change occurs.
        /// </summary>
        public bool IsBigEndian;

        /// <summary>
        /// 显示文字
        /// </summary>
        private string _text;
        /// <summary>
        /// Display name, also used as the prefix of bit names for list items and in log messages.
        /// Changes raise no notification.
        /// </summary>
        public string Text
        {
            get
            {
                return this._text;
            }
            set
            {
                this._text = value;
            }
        }
        private string _EDSText;
        public string EDSText
        {
            get
            {
                return this._EDSText;
            }
            set
            {
                this._EDSText = value;
            }
        }

        /// <summary>
        /// 数据长度
        /// </summary>
        public int DataItemDatalength
        {
            get { return _dataItemDatalength; }
        }

        /// <summary>
        /// 记录层次结构
        /// </summary>
        public int Level
        {
            get
            {
                // Always 0.
                return 0;
            }
        }


        /// <summary>
        /// 点击显示修改待下载数据
        /// </summary>
        public RelayCommand UpdateTempDataCommand
        {
            get
            {
                // A new command is built on every read. It marks the item modified, asks the
                // owning submodule's AioBoxbase to download process parameters and logs success
                // with the device and item names. Any exception is logged as a warning instead of
                // propagating.
                return new RelayCommand(() =>
                    {
                        try
                        {
                            IsModifyDataTemp = true;
                            _iODataModel.VirtualSubmoduleItemModel.AioBoxbase.DownloadProcessParams();
                            LoggerFactory.GetLogger().Info(_iODataModel.VirtualSubmoduleItemModel.AioBoxbase.DisplayName
                                + "_" + this.Text + "_", LanguageSetting.AIOStringInfo.MsgProcessDataDownloadSuccess);
                        }
                        catch (Exception e)
                        {
                            LoggerFactory.GetLogger().Warning(e.Message);
                        }
                    });
            }
        }

        /// <summary>
        /// 点击下载全部数据
        /// </summary>
        public RelayCommand DownAllDataCommand
        {
            get
            {
                return new RelayCommand(() =>
                    {
                        try
                        {
                            // Same flow as UpdateTempDataCommand, but it raises IsAllDataDown
                            // instead. Nothing here resets the flag afterwards.
                            IsAllDataDown = true;
                            _iODataModel.VirtualSubmoduleItemModel.AioBoxbase.DownloadProcessParams();
                            LoggerFactory.GetLogger().Info(_iODataModel.VirtualSubmoduleItemModel.AioBoxbase.DisplayName
                               + "_" + this.Text + "_", LanguageSetting.AIOStringInfo.MsgProcessDataDownloadSuccess);
                        }
                        catch (Exception e)
                        {
                            LoggerFactory.GetLogger().Warning(e.Message);
                        }
                    });
            }
        }

        /// <summary>
        /// 点击下载当前数据
        /// </summary>
        public RelayCommand DownCurrentCommand
        {
            get
            {
                return new RelayCommand(() =>
                    {
                        try
                        {
                            // Sets the backing field directly, so unlike the other two download
                            // commands no IsCurrentDataDown notification is raised.
                            this._isCurrentDataDown = true;
                            _iODataModel.VirtualSubmoduleItemModel.AioBoxbase.DownloadProcessParams();
                            LoggerFactory.GetLogger().Info(_iODataModel.VirtualSubmoduleItemModel.AioBoxbase.DisplayName
                               + "_" + this.Text + "_", LanguageSetting.AIOStringInfo.MsgProcessDataDownloadSuccess);
                        }
                        catch (Exception e)
                        {
                            LoggerFactory.GetLogger().Warning(e.Message);
                        }
                    });
            }
        }
        /// <summary>
        /// 切换全部数据的HEX显示
        /// </summary>
        public RelayCommand UpdateAllHexCommand
        {
            get
            {
                return new RelayCommand(() =>
                    {
                        try
                        {
                            // The new mode is the opposite of this item's mode, not of each item's
                            // own. All Input and Output items therefore end in the same mode even
                            // if they were mixed; for example, if this item shows hex, every item
                            // switches to decimal.
                            bool _flag = false;
                            if (this.IsHexDisplay)
                            {
                                _flag = false;
                            }
                            else
                            {
                                _flag = true;
                            }

                            foreach (var saveOutputData in this._iODataModel.Input)
                            {
                                // Each assignment goes through the IsHexDisplay setter, so every
                                // row reformats both of its texts.
                                saveOutputData.IsHexDisplay = _flag;
                            }
                            foreach (var saveOutputData in this._iODataModel.Output)
                            {
                                saveOutputData.IsHexDisplay = _flag;
                            }
                        }
                        catch (Exception e)
                        {
                            LoggerFactory.GetLogger().Warning(e.Message);
                        }
                    });

            }
        }
        /// <summary>
        /// 将勾选数据的值应用到同类型数据
        /// </summary>
        public RelayCommand UpdateSameTypeValueCommand
        {
            get
            {
                // Copies one selected value to other outputs of the same type. Selected bits take
                // precedence over selected whole items, and only Output is searched, never Input.
                return new RelayCommand(() =>
                    {
                        try
                        {
                            #region 数值
                            string DataValueStr = string.Empty;
                            string datatype = string.Empty;
                            int index = 0;
                            bool _isuseas = false;
                            // The break ends only the inner loop, so the scan goes on over later
                            // outputs. The value comes from the first selected bit of the last
                            // output that has one, and index points at that output.
                            for (int i = 0; i < this._iODataModel.Output.Count; i++)
                            {
                                for (int k = 0; k < this._iODataModel.Output[i].BitDataItem.Count; k++)
                                {
                                    if (this._iODataModel.Output[i].BitDataItem[k].IsSelect == true)
                                    {
                                        index = i;
                                        DataValueStr = _iODataModel.Output[i].BitDataItem[k].DatasTempText;
                                        datatype = this._iODataModel.Output[i].BitDataItem[k].DataType.ToString();
                                        _isuseas = true;
                                        break;
                                    }
                                }
                            }
                            // The value goes only to bits of that one output whose type name
                            // matches, the source bit included. If no bit was selected,
                            // DataValueStr stays empty and this step is skipped.
                            if (!string.IsNullOrEmpty(DataValueStr) && !string.IsNullOrEmpty(datatype))
                            {
                                for (int j = 0; j < this._iODataModel.Output[index].BitDataItem.Count; j++)
                                {
                                    if (_iODataModel.Output[index].BitDataItem[j].DataType.ToString() == datatype)
                                    {
                                        _iODataModel.Output[index].BitDataItem[j].DatasTempText = DataValueStr;
                                    }
                                }
                            }


                            // Whole items are used only when no bit was selected anywhere.
                            if (_isuseas == false)
                            {
                                // The first selected output supplies the value; unlike the bit
                                // scan, this break ends the search.
                                foreach (var _item in this._iODataModel.Output)
                                {
                                    if (_item.IsSelect == true)
                                    {
                                        DataValueStr = _item.DatasTempText;
                                        datatype = _item.DataType.ToString();
                                        break;
                                    }
                                }
                                if (!string.IsNullOrEmpty(DataValueStr) && !string.IsNullOrEmpty(datatype))
                                {
                                    // Every output with the same type name, the source included,
                                    // receives the text and parses it under its own display mode
                                    // and byte order. A parse failure stops the loop with earlier
                                    // outputs already updated and is logged as a warning.
                                    for (int i = 0; i < this._iODataModel.Output.Count; i++)
                                    {
                                        if (_iODataModel.Output[i].DataType.ToString() == datatype)
                                        {
                                            _iODataModel.Output[i].DatasTempText = DataValueStr;
                                        }

                                    }
                                }
                            }
                            #endregion
                        }
                        catch (Exception e)
                        {
                            LoggerFactory.GetLogger().Warning(e.Message);
                        }
                    });

            }
        }

        #endregion
    }
}
