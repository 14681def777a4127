using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;

namespace RenveLix.ViewModel.DockingManagerVMModules
{
    /// <summary>
    /// The buttons of the toolbar, in the order they show.
    /// </summary>
    public class ToolMenuViewModel : ViewModelBase
    {
        public ToolMenuViewModel()
        {
            toolMenuButtonModels = new ObservableCollection<ToolMenuButtonModel>();
        }

        public ObservableCollection<ToolMenuButtonModel> toolMenuButtonModels { get; private set; }
    }
}
