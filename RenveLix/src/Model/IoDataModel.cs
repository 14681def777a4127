/*
 * Builds the input and output data item lists of one virtual submodule from its IOData description
 * and moves their bytes to and from flat arrays. The constructor turns each described data item
 * into one or more DataItemObject entries, using display names from the profile text lookup, and
 * copies the per-width byte counts from the description. InputDatas and OutputDatas join or split
 * the items' Datas in list order. OutputDatasTemp assembles an output image grouped by item width,
 * choosing between committed and pending bytes from each item's flags, and clears those flags as
 * it reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using GSDPro;
using System.Runtime.CompilerServices;
using RenveLix.Model;
using LanguageSetting;
using BoxPconn.Tools;

namespace RenveLix.Model
{
    /// <summary>
    /// I/O数据模型
    /// </summary>
    public class IoDataModel
    {
        #region :: Fields ::

        /// <summary>
        /// Source model for the IsBigEndian setting and for the IOData description read in the
        /// constructor.
        /// </summary>
        private readonly VirtualSubmoduleItemModel _virtualSubmoduleItemModel;
        /// <summary>
        /// Byte counts per item width, copied as-is from the description's Data_Len fields rather
        /// than computed from the items. The IB fields are for input and the OB fields for output,
        /// and they stay 0 when that direction has no description.
        /// </summary>
        public uint IB8Count;
        public uint IB16Count;
        public uint IB32Count;
        public uint IB64Count;
        public uint OB8Count;
        public uint OB16Count;
        public uint OB32Count;
        public uint OB64Count;
        private ObservableCollection<DataItemObject> _input;
        private ObservableCollection<DataItemObject> _output;
        private readonly VirtualSubmoduleItemIOData _virtualSubmoduleItem;

        #endregion

        #region :: Constructors ::

        /// <summary>
        /// 构造函数
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IoDataModel(VirtualSubmoduleItemModel virtualSubmoduleItemModel)
        {
            _virtualSubmoduleItemModel = virtualSubmoduleItemModel;
            Input = new ObservableCollection<DataItemObject>();
            Output = new ObservableCollection<DataItemObject>();
            // If the submodule item or its IOData is null, both lists stay empty and
            // VirtualSubmoduleItemIoData stays null.
            if (virtualSubmoduleItemModel.VirtualSubmoduleItem?.IOData != null)
            {
                _virtualSubmoduleItem = virtualSubmoduleItemModel.VirtualSubmoduleItem.IOData;
                if (VirtualSubmoduleItemIoData.Input != null)
                {
                    foreach (var dataItem in VirtualSubmoduleItemIoData.Input.DataItem)
                    {
                        // A data item with Number 1 becomes a single entry with the plain names
                        // and a false last argument. Any other Number goes to the expansion loop,
                        // so Number 0 or less adds nothing.
                        if (dataItem.Number == 1)
                        {
                            Input.Add(new DataItemObject(this,
                                  dataItem,
                                  PubFile._iSo15745Profile.GetTextByTextID(dataItem.TextId),
                                  PubFile._iSo15745Profile.GetEnglishTextByTextID(dataItem.TextId),
                                  false)
                            );
                        }
                        else
                        {
                            // Expands a repeated item into Number entries that share one dataItem.
                            // For Number 3 with DataType X, the names are text+1, text+2 and
                            // text+3, while the English names end in " DataItem X-0", "-1" and
                            // "-2". The first is counted from 1, the second from 0.
                            for (int index = 1; index <= dataItem.Number; index++)
                            {
                                string lastNameHeader = " DataItem " + dataItem.DataType + "-" + (index - 1);
                                Input.Add(new DataItemObject(this,
                                     dataItem,
                                     PubFile._iSo15745Profile.GetTextByTextID(dataItem.TextId) + index,
                                     PubFile._iSo15745Profile.GetEnglishTextByTextID(dataItem.TextId) + lastNameHeader,
                                     true)
                                );
                            }
                        }
                    }
                    // Counts are copied even when the DataItem list produced no entries.
                    IB8Count = VirtualSubmoduleItemIoData.Input.Data_Len_U8;
                    IB16Count = VirtualSubmoduleItemIoData.Input.Data_Len_U16;
                    IB32Count = VirtualSubmoduleItemIoData.Input.Data_Len_U32;
                    IB64Count = VirtualSubmoduleItemIoData.Input.Data_Len_U64;
                }
                if (VirtualSubmoduleItemIoData.Output != null)
                {
                    foreach (var dataItem in VirtualSubmoduleItemIoData.Output.DataItem)
                    {
                        if (dataItem.Number == 1)
                        {
                            // Output entries are built the same way as input entries, and IsInput
                            // is set to false on each one.
                            Output.Add(new DataItemObject(this,
                                dataItem,
                                PubFile._iSo15745Profile.GetTextByTextID(dataItem.TextId),
                                PubFile._iSo15745Profile.GetEnglishTextByTextID(dataItem.TextId),
                                false)
                            { IsInput = false }
                            );
                        }
                        else
                        {
                            for (int index = 1; index <= dataItem.Number; index++)
                            {
                                string lastNameHeader = " DataItem " + dataItem.DataType + "-" + (index - 1);
                                Output.Add(new DataItemObject(this,
                                    dataItem,
                                    PubFile._iSo15745Profile.GetTextByTextID(dataItem.TextId) + index,
                                    PubFile._iSo15745Profile.GetEnglishTextByTextID(dataItem.TextId) + lastNameHeader,
                                    true)
                                { IsInput = false }
                                );
                            }
                        }
                    }
                    OB8Count = VirtualSubmoduleItemIoData.Output.Data_Len_U8;
                    OB16Count = VirtualSubmoduleItemIoData.Output.Data_Len_U16;
                    OB32Count = VirtualSubmoduleItemIoData.Output.Data_Len_U32;
                    OB64Count = VirtualSubmoduleItemIoData.Output.Data_Len_U64;
                }


            }
        }
        #endregion

        #region :: Properties ::
        /// <summary>
        /// 输入数据
        /// </summary>
        public byte[] InputDatas
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Starting from an empty array means an empty Input list yields a zero-length
                // array. Each item's bytes follow the previous item's in list order.
                IEnumerable<byte> datas = new byte[0];
                foreach (var item in Input)
                {
                    datas = datas.Concat(item.Datas);
                }
                return datas.ToArray();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The incoming array must be exactly as long as the items' DataItemDatalength
                // values added together, or an exception reports both lengths and no item is
                // changed.
                int totalCount = Input.Sum(m => m.DataItemDatalength);
                if (value.Length != totalCount)
                {
                    throw new Exception(String.Format(AIOStringInfo.ErrDataLength, totalCount, value.Length));
                }
                int skipCount = 0;
                for (int i = 0; i < Input.Count; i++)
                {
                    // Slices the array in list order. With lengths 2 and 4, a 6-byte value gives
                    // the first item bytes 0–1 and the second item bytes 2–5.
                    Input[i].Datas = value.Skip(skipCount).Take(Input[i].DataItemDatalength).ToArray();
                    skipCount += Input[i].DataItemDatalength;
                }
            }
        }
        /// <summary>
        /// 输出数据
        /// </summary>
        public byte[] OutputDatas
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Same concatenation as InputDatas, but over Output.
                IEnumerable<byte> datas = new byte[0];
                foreach (var item in Output)
                {
                    datas = datas.Concat(item.Datas);
                }
                return datas.ToArray();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Same length rule and slicing as the InputDatas setter, applied to Output.
                int totalCount = Output.Sum(m => m.DataItemDatalength);
                if (value.Length != totalCount)
                {
                    throw new Exception(String.Format(AIOStringInfo.ErrDataLength, totalCount, value.Length));
                }
                int skipCount = 0;
                for (int i = 0; i < Output.Count; i++)
                {
                    Output[i].Datas = value.Skip(skipCount).Take(Output[i].DataItemDatalength).ToArray();
                    skipCount += Output[i].DataItemDatalength;
                }
            }
        }
        /// <summary>
        /// 临时输出数据
        /// </summary>
        public byte[] OutputDatasTemp
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The four groups keep the item bytes of each DataLengthType apart, so that later
                // the U8 group comes before U16, U32 and U64 whatever the list order. Items of any
                // other length type are left out.
                IEnumerable<byte> bytes8 = new byte[0];
                IEnumerable<byte> bytes16 = new byte[0];
                IEnumerable<byte> bytes32 = new byte[0];
                IEnumerable<byte> bytes64 = new byte[0];
                // Both counts are taken before the loop changes any flag. An item with
                // IsCurrentDataDown outranks every other pending state.
                int modifyCount = Output.Where(m => m.IsCurrentDataDown).Count();
                int allModifyCount = Output.Where(m => m.IsAllDataDown).Count();
                foreach (var item in Output)
                {

                    // Records the pending-edit flag as it was on entry, because the steps below
                    // overwrite it and the final step uses this value.
                    bool isModifyDataTempTag = item.IsModifyDataTemp;
                    // When some item has IsAllDataDown, an item with no flags set whose temporary
                    // text differs from its committed text is marked pending, so its DatasTemp is
                    // included.
                    if (allModifyCount > 0 && !item.DatasTempText.Equals(item.DatasText) && !item.IsModifyDataTemp && !item.IsAllDataDown && !item.IsCurrentDataDown)
                    {
                        item.IsModifyDataTemp = true;
                    }
                    // A pending mark is dropped when the temporary and committed texts are equal,
                    // since nothing is left to send.
                    if (item.IsModifyDataTemp && item.DatasTempText.Equals(item.DatasText))
                    {
                        item.IsModifyDataTemp = false;
                    }
                    // If any item has IsCurrentDataDown, every item loses its pending and all-down
                    // marks, so only the current item's DatasTemp is used and the rest contribute
                    // Datas.
                    if (modifyCount > 0)
                    {
                        item.IsModifyDataTemp = false;
                        item.IsAllDataDown = false;
                    }
                    switch (item.DataLengthType)
                    {
                        case DataItemLengthEnum.U8:
                            // For each item, DatasTemp is taken when any of the three flags
                            // remains set, and Datas otherwise.
                            bytes8 = bytes8.Concat(item.IsModifyDataTemp || item.IsAllDataDown || item.IsCurrentDataDown ? item.DatasTemp : item.Datas);

                            break;
                        case DataItemLengthEnum.U16:
                            bytes16 = bytes16.Concat(item.IsModifyDataTemp || item.IsAllDataDown || item.IsCurrentDataDown ? item.DatasTemp : item.Datas);

                            break;
                        case DataItemLengthEnum.U32:
                            bytes32 = bytes32.Concat(item.IsModifyDataTemp || item.IsAllDataDown || item.IsCurrentDataDown ? item.DatasTemp : item.Datas);

                            break;
                        case DataItemLengthEnum.U64:
                            bytes64 = bytes64.Concat(item.IsModifyDataTemp || item.IsAllDataDown || item.IsCurrentDataDown ? item.DatasTemp : item.Datas);

                            break;
                        default:
                            break;
                    }
                    // Keeps an edit pending after the read only if it was pending on entry,
                    // another item was the current download, and the texts still differ. Example:
                    // B has a differing pending edit while A is current, so B sends Datas now but
                    // stays marked. Any other case clears the mark.
                    if (isModifyDataTempTag && modifyCount > 0 && !item.IsCurrentDataDown && !item.DatasTempText.Equals(item.DatasText))
                    {
                        item.IsModifyDataTemp = true;
                    }
                    else
                    {
                        item.IsModifyDataTemp = false;
                    }
                    // Reading this property consumes the one-shot download flags, so two reads in
                    // a row can return different bytes.
                    item.IsAllDataDown = false;
                    item.IsCurrentDataDown = false;
                }
                // Only the U8 and U16 groups go through MyByteFullToMultipleMin with 4. The U32
                // and U64 groups are appended unchanged.
                bytes8 = ByteToolsHelper.MyByteFullToMultipleMin(bytes8.ToArray(), 4);
                // The U16 group is passed through the same call as the U8 group above.
                bytes16 = ByteToolsHelper.MyByteFullToMultipleMin(bytes16.ToArray(), 4);
                // The final image is the U8 group, then U16, then U32, then U64.
                return bytes8.Concat(bytes16.Concat(bytes32.Concat(bytes64))).ToArray();
            }
        }
        /// <summary>
        /// 输入I/O数据项
        /// </summary>
        public ObservableCollection<DataItemObject> Input
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _input; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { _input = value; }
        }
        /// <summary>
        /// 输出I/O数据项
        /// </summary>
        public ObservableCollection<DataItemObject> Output
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _output; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { _output = value; }
        }
        /// <summary>
        /// 虚子模块InputOutputData
        /// </summary>
        public VirtualSubmoduleItemIOData VirtualSubmoduleItemIoData
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _virtualSubmoduleItem; }
        }
        /// <summary>
        /// 是否大端模式
        /// </summary>
        public bool IsBigEndian
        {
            // Passed through live from the source model, so it is not fixed when this object is
            // constructed.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _virtualSubmoduleItemModel.IsBigEndian; }
        }
        /// <summary>
        /// 虚子模块模型
        /// </summary>
        public VirtualSubmoduleItemModel VirtualSubmoduleItemModel
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _virtualSubmoduleItemModel; }
        }
        #endregion

    }
}
