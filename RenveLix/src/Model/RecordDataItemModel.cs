/*
 * Wraps one parameter record of a virtual submodule as a bindable model. The constructor sizes two
 * byte buffers from the record length, builds a reference model for each reference entry, and
 * listens to the submodule so that its "Datas" change is raised again here. Index, length,
 * transfer order, name and endianness are read live from the record and submodule.
 */
using GalaSoft.MvvmLight;
using GSDPro;
using System.Collections.Generic;
using System.ComponentModel;

namespace RenveLix.Model
{
    public class RecordDataItemModel : ObservableObject
    {
        private VirtualSubmoduleItemModel _virtualSubmoduleItem;
        private ParameterRecordDataItem _parameterRecordDataItem;
        private List<RefModel> _refList;
        private readonly byte[] _constData;
        private byte[] _datas;

        public RecordDataItemModel(VirtualSubmoduleItemModel virtualSubmoduleItem, ParameterRecordDataItem recordDataItem)
        {
            _virtualSubmoduleItem = virtualSubmoduleItem;
            _parameterRecordDataItem = recordDataItem;
            virtualSubmoduleItem.PropertyChanged += new PropertyChangedEventHandler(SubmoduleItem_PropertyChanged);

            // Length reads the record item, so it must be assigned first; being a byte, each
            // buffer holds 0 to 255 bytes, and zero gives empty arrays.
            _constData = new byte[(int)Length];
            _datas = new byte[(int)Length];

            _refList = new List<RefModel>();
            if (recordDataItem.Ref != null)
            {
                foreach (var item in recordDataItem.Ref)
                {
                    try
                    {
                        // Both buffers already exist here, so each reference model receives this
                        // model with sized arrays.
                        _refList.Add(new RefModel(this, item));
                    }
                    catch (System.Exception ex)
                    {
                        // A failing reference is logged with module, record and reference text and
                        // left out, so the other references still load.
                        LoggerFactory.GetLogger().Warning(string.Format("在产生参数参考记录时出错！模块\"{0}\"中的参数记录\"{1}\"的参考:\"{2}\"", VirtualSubmoduleItem.AioBoxbase.DisplayName,
                            recordDataItem.Name,PubFile._iSo15745Profile.GetTextByTextID(item.TextId)),
                            ex.Message);
                        continue;
                    }
                }
            }
        }

        public VirtualSubmoduleItemModel VirtualSubmoduleItem
        {
            get { return _virtualSubmoduleItem; }
        }

        private void SubmoduleItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the "Datas" change is forwarded; other submodule property names are ignored.
            if (e.PropertyName.Equals("Datas"))
            {
                RaisePropertyChanged(() => Datas);
            }
        }

        /// <summary>
        /// Allocated zero-filled at construction and not written anywhere in this class.
        /// </summary>
        public byte[] Const
        {
            get { return _constData; }
        }

        public byte[] Datas
        {
            get { return _datas; }
            set
            {
                // Only replacing the array notifies; writing bytes into the current array raises
                // no change.
                _datas = value;
                RaisePropertyChanged(() => Datas);
            }
        }

        public bool IsBigEndian
        {
            get { return _virtualSubmoduleItem.IsBigEndian; }
        }

        public string Name
        {
            get { return PubFile._iSo15745Profile.GetTextByTextID(_parameterRecordDataItem.Name.TextId); }
        }

        public byte Index
        {
            get { return _parameterRecordDataItem.Index; }
        }

        public byte Length
        {
            get { return _parameterRecordDataItem.Length; }
        }

        public byte TransferSequence
        {
            get { return _parameterRecordDataItem.TransferSequence; }
        }

        public List<RefModel> RefList
        {
            get { return _refList; }
        }
    }
}
