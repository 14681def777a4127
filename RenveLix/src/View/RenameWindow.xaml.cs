using System.Windows;
using RenveLix.ViewModel;

namespace RenveLix.View
{
    /// <summary>
    /// Renames a project, coupler, module or submodule (RenameViewModel).
    /// </summary>
    public partial class RenameWindow : Window
    {
        public RenameWindow(IRenameable renameObj)
        {
            InitializeComponent();
            RenameViewModel viewModel = new RenameViewModel();
            viewModel.InitRenameObject(renameObj);
            DataContext = viewModel;
        }
    }
}
