/*
 * Wraps a virtual submodule item together with its owning box, building an IoDataModel when the
 * item has input or output data and one RecordDataItemModel per parameter record. ConfigDatas
 * joins the records' byte arrays, or splits a flat buffer back across them, in ascending Index
 * order, so one buffer maps onto the records by their lengths. ChangeBigEndian assigns each
 * record's referenced entries their converted bytes, then concatenates the records' Datas in the
 * same order. The remaining properties read through to the item or the box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using GSDPro;
using System.IO.Ports;

namespace RenveLix.Model
{
    public class VirtualSubmoduleItemModel : ObservableObject
    {
        private readonly VirtualSubmoduleItem _virtualSubmoduleItem;
        private readonly List<RecordDataItemModel> _recorddatalist;
        /// <summary>
        /// Owning box; ConfigDatas checks its ModuleID and IsBigEndian reads from it.
        /// </summary>
        private readonly AioBoxbase _aioBoxbase;

        #region Construct

        public VirtualSubmoduleItemModel(AioBoxbase aioBoxbase,VirtualSubmoduleItem virtualSubmoduleItem)
        {
            _aioBoxbase = aioBoxbase;
            _virtualSubmoduleItem = virtualSubmoduleItem;
            // IoData stays null unless the item has an IOData block with at least one of Input or
            // Output, so callers must check it for null.
            if (virtualSubmoduleItem.IOData != null
                && (virtualSubmoduleItem.IOData.Input != null
                || virtualSubmoduleItem.IOData.Output != null))
            {
                IoData = new IoDataModel(this);
            }
            // Created even when RecordDataList is null, so ConfigDatas and RecordDataList see an
            // empty list rather than null.
            _recorddatalist = new List<RecordDataItemModel>();
            if (virtualSubmoduleItem.RecordDataList != null)
            {
                foreach (ParameterRecordDataItem parameterRecordDataItem in virtualSubmoduleItem.RecordDataList)
                {
                    RecordDataItemModel mtempmodl = new RecordDataItemModel(this, parameterRecordDataItem);
                    _recorddatalist.Add(mtempmodl);
                }
            }
        }

        #endregion

        #region Public Methods

        public byte[] ConfigDatas
        {
            get
            {
                // Starts empty, so with no records the getter returns a zero-length array.
                IEnumerable<byte> list = new byte[0];
                // Sorting by Index fixes the byte layout; the setter uses the same order, so both
                // agree on which bytes belong to which record.
                var OrderRecordListModel = _recorddatalist.OrderBy(m => m.Index);
                foreach (RecordDataItemModel modl in OrderRecordListModel)
                {
                    list = list.Concat(modl.Datas);
                }
                return list.ToArray();
            }
            set
            {
                int totallen = _recorddatalist.Sum(m => m.Length);
                // A length mismatch is rejected only when the box's ModuleID differs from
                // AioBoxbase.EmptyModuleId; for that ID any length is accepted.
                if (value.Length != totallen && _aioBoxbase.ModuleID != AioBoxbase.EmptyModuleId)
                {
                    throw new Exception(string.Format("Sum of submodule record length Not compatible with the length of current datas(Need {0} , But is {1})!", totallen, value.Length));
                }
                int currentdatalen = 0;
                var OrderRecordListModel = _recorddatalist.OrderBy(m => m.Index);
                foreach (RecordDataItemModel modl in OrderRecordListModel)
                {
                    // Example: records with Index 1 (length 2) and Index 2 (length 3) and a 5-byte
                    // value give the first record bytes 0–1 and the second bytes 2–4; a shorter
                    // value, possible under the empty module ID, leaves later records with short
                    // or empty arrays.
                    modl.Datas = value.Skip(currentdatalen).Take(modl.Length).ToArray();
                    currentdatalen += modl.Length;
                }
            }
        }


        public byte[] ChangeBigEndian()
        {
            try
            {
                IEnumerable<byte> list = new byte[0];
                List<RecordDataItemModel> recordlist= _recorddatalist.OrderBy(m => m.Index).ToList();
                for (int i = 0; i < recordlist.OrderBy(m => m.Index).Count(); i++)
                {
                    for (int j = 0; j < recordlist[i].RefList.Count; j++)
                    {
                        // Each referenced entry's Datas is replaced by its converted bytes, so
                        // this method changes the records' state as well as returning bytes.
                        recordlist[i].RefList[j].Datas = recordlist[i].RefList[j].ChangeBigEndian();
                    }
                    // Appended after the record's entries are converted, in the same Index order
                    // that ConfigDatas uses.
                    list = list.Concat(recordlist[i].Datas);
                }
                return list.ToArray();
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Null when the item has no input or output data; assigned only by the constructor.
        /// </summary>
        public IoDataModel IoData { get; private set; }

        public List<RecordDataItemModel> RecordDataList
        {
            // Returns the live list in construction order, not Index order.
            get { return _recorddatalist; }
        }
        public bool IsBigEndian
        {
            // Read from the owning box on every access, not cached.
            get { return _aioBoxbase.IsBigEndian; }
        }

        public string Id
        {
            get { return _virtualSubmoduleItem.ID; }
        }

        public bool Im5Supported
        {
            get{return _virtualSubmoduleItem.IM5_Supported;}
        }

        public bool MayIssueProcessAlarm
        {
            get { return _virtualSubmoduleItem.MayIssueProcessAlarm; }
        }

        public string SubmoduleIdentNumber
        {
            get { return _virtualSubmoduleItem.SubmoduleIdentNumber; }
        }

        public string WriteableImRecords
        {
            get { return _virtualSubmoduleItem.Writeable_IM_Records; }
        }

        public VirtualSubmoduleItem VirtualSubmoduleItem
        {
            get { return _virtualSubmoduleItem; }
        }

        public AioBoxbase AioBoxbase
        {
            get { return _aioBoxbase; }
        }
        #endregion
    }
}
