/*
 * Wraps one virtual submodule for display, exposing a new I/O data object built from it beside the
 * submodule's own I/O data, plus an online flag that notifies bindings.
 */
using RenveLix.Model;
using GalaSoft.MvvmLight;

namespace RenveLix.ViewModel.DockingManagerVMModules
{
    public class ProcessImageViewModel : ViewModelBase
    {
        private readonly VirtualSubmoduleItemModel _virtualSubmodule;    // for each process image VM
        private IoDataModel _ioDataLocal;

        #region Constructor
        public ProcessImageViewModel(VirtualSubmoduleItemModel virtualSubmoduleItem)
        {
            _virtualSubmodule = virtualSubmoduleItem;
            // This instance is distinct from IoData, which reads the submodule's IoData on every
            // get.
            IoDataLocal = new IoDataModel(virtualSubmoduleItem);
        }
        #endregion

        #region Proporties

        public IoDataModel IoDataLocal
        {
            get { return _ioDataLocal; }
            private set { _ioDataLocal = value; }
        }
        public IoDataModel IoData
        {
            get { return _virtualSubmodule.IoData; }
        }

        private bool isOnline;

        public bool IsOnline
        {
            get { return isOnline; }
            set
            {
                isOnline = value;
                // Notification is raised on every set, even when the value is unchanged.
                RaisePropertyChanged("IsOnline");
            }
        }

        #endregion
    }
}
