/*
 * Code-behind of the module dialog that only forwards tree events to the CreateModuleViewModel in
 * the DataContext: selections set its selected nodes, double-clicks run its add and delete
 * commands, and the rename button opens a rename dialog.
 */
using System.Windows;
using System.Windows.Input;
using RenveLix.ViewModel;

namespace RenveLix.View
{
    /// <summary>
    /// Configures a coupler's modules (CreateModuleViewModel): the usable modules on the left,
    /// the modules of the station, in slot order, on the right.
    /// </summary>
    public partial class CreateModuleWindow : Window
    {
        public CreateModuleWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Cast on every access, so a DataContext of another type throws InvalidCastException and a
        /// null one makes the handlers throw NullReferenceException.
        /// </summary>
        private CreateModuleViewModel ViewModel
        {
            get { return (CreateModuleViewModel)DataContext; }
        }

        private void ModuleTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Through as, a cleared selection or a node of another type stores null.
            ViewModel.TreeModulesValidSelectedBaseNodeViewModel = e.NewValue as BaseNodeViewModel;
        }

        private void ModuleTreeAdded_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            ViewModel.TreeModulesAddedSelectBaseNodeViewModel = e.NewValue as BaseNodeViewModel;
            // Called after the assignment, so it runs with the new selection already stored.
            ViewModel.CalPowerModuleInfo();
        }

        private void ModuleTree_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ViewModel.AddModuleClickCommand.Execute(null);
        }

        private void ModuleTreeAdded_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ViewModel.DeleteModuleClickCommand.Execute(null);
        }

        private void BtnRename_Click(object sender, RoutedEventArgs e)
        {
            // Owner keeps the rename dialog above this window, and ShowDialog blocks until it
            // closes.
            new RenameWindow(ViewModel.GetAddedSelectedModule()) { Owner = this }.ShowDialog();
        }
    }
}
