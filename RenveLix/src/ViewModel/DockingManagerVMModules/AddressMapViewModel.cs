/*
 * Exposes the address items of an AioBoxbase for binding, together with a protocol string. The
 * handler re-raises the box's AddressItems change as this view model's own, so views bound here
 * refresh when the box replaces its list.
 */
using GalaSoft.MvvmLight;
using RenveLix.Model;
using System.Collections.ObjectModel;
using RenveLix.LSResourceProvider;

namespace RenveLix.ViewModel.DockingManagerVMModules
{
    public class AddressMapViewModel : ViewModelBase
    {
        public readonly AioBoxbase _aioBoxbase;
        public string Protocol;

        public AddressMapViewModel(AioBoxbase aioBoxbase, string protocol)
        {
            _aioBoxbase = aioBoxbase;
            // The box holds a reference to this view model through the subscription, which is
            // never removed.
            _aioBoxbase.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_aioBoxbase_PropertyChanged);
            Protocol = protocol;
        }

        void _aioBoxbase_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only the AddressItems change is forwarded; other property changes on the box are
            // ignored.
            if (e.PropertyName == "AddressItems")
            {
                this.RaisePropertyChanged<ObservableCollection<AddressItem>>(() => this.AddressItems);
            }
        }

        public ObservableCollection<AddressItem> AddressItems
        {
            get { return _aioBoxbase.AddressItems; }
        }
    }
}
