/*
 * Wraps one virtual submodule model and offers a command that copies a selected parameter value to
 * matching entries. The command scans the model's record list for a selected reference and takes
 * its text and a key. It then writes that text into the references of the same record that share
 * the key. Any exception during the copy is logged as a warning rather than rethrown.
 */
using RenveLix.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace RenveLix.ViewModel.DockingManagerVMModules
{
    public class ParameterViewModel : ViewModelBase
    {
        private VirtualSubmoduleItemModel _virtualSubmoduleItem;

        public ParameterViewModel(VirtualSubmoduleItemModel item)
        {
            this._virtualSubmoduleItem = item;
        }

        public VirtualSubmoduleItemModel VirtualSubItem
        {
            get { return _virtualSubmoduleItem; }
            private set { _virtualSubmoduleItem = value; }
        }

        /// <summary>
        /// A new command bound to UpdateAllValue is built on every read of this property.
        /// </summary>
        public RelayCommand UpdateAllValueCommand
        {
            get
            {
                return new RelayCommand(UpdateAllValue, false);
            }
        }

        private void UpdateAllValue()
        {
            try
            {
                string value = string.Empty;
                string valueItemTarget = string.Empty;
                int dataListIndex = 0;
                // The break leaves only the inner loop, so scanning goes on. The last record that
                // holds a selected reference wins, and within that record the first selected
                // reference is used.
                for (int p = 0; p < _virtualSubmoduleItem.RecordDataList.Count; p++)
                {
                    for (int r = 0; r < _virtualSubmoduleItem.RecordDataList[p].RefList.Count; r++)
                    {
                        if (_virtualSubmoduleItem.RecordDataList[p].RefList[r].IsSelect)
                        {
                            value = _virtualSubmoduleItem.RecordDataList[p].RefList[r].DatasText;
                            if (_virtualSubmoduleItem.RecordDataList[p].RefList[r].ValueItemTarget != null)
                            {
                                // The key is ValueItemTarget when present, else the DataType name.
                                valueItemTarget = _virtualSubmoduleItem.RecordDataList[p].RefList[r].ValueItemTarget;
                            }
                            else
                            {
                                valueItemTarget = _virtualSubmoduleItem.RecordDataList[p].RefList[r].DataType.ToString();
                            }
                            dataListIndex = p;
                            break;
                        }
                    }
                }
                // Nothing is written if no reference was selected, or if the chosen text or key is
                // null or empty.
                if (!(string.IsNullOrEmpty(value)) && !(string.IsNullOrEmpty(valueItemTarget)))
                {
                    for (int r = 0; r < _virtualSubmoduleItem.RecordDataList[dataListIndex].RefList.Count; r++)
                    {
                        // References with a ValueItemTarget match on it and are written even if
                        // not Changeable; references without one match on their DataType name and
                        // must be Changeable. For example, if the selected reference has target
                        // "Gain" and text "5", a sibling with target "Gain" becomes "5". A sibling
                        // with no target is updated only if its DataType name is "Gain" and it is
                        // Changeable.
                        if (_virtualSubmoduleItem.RecordDataList[dataListIndex].RefList[r].ValueItemTarget != null)
                        {
                            if (_virtualSubmoduleItem.RecordDataList[dataListIndex].RefList[r].ValueItemTarget ==
                                valueItemTarget)
                            {
                                _virtualSubmoduleItem.RecordDataList[dataListIndex].RefList[r].DatasText = value;
                            }
                        }
                        else
                        {
                            if (_virtualSubmoduleItem.RecordDataList[dataListIndex].RefList[r].DataType.ToString() ==
                                valueItemTarget)
                            {
                                if (_virtualSubmoduleItem.RecordDataList[dataListIndex].RefList[r].Changeable)
                                {
                                    _virtualSubmoduleItem.RecordDataList[dataListIndex].RefList[r].DatasText = value;
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Writes made before the exception stay in place; the message is only logged.
                LoggerFactory.GetLogger().Warning(ex.Message);
            }
        }
    }
}
