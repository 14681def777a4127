/*
 * Drives a dialog with two module trees. Selecting a node in either tree stores it on the view
 * model. Double-clicking the available list runs the add command, and double-clicking the added
 * list runs the delete command. A right-click focuses the node under the pointer so that later
 * actions use it. Rename opens a modal RenameWindow for the view model's selected added submodule.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using RenveLix.ViewModel;

namespace RenveLix.View
{
    /// <summary>
    ///     CreateSubModuleWindows.xaml 的交互逻辑
    /// </summary>
    public partial class CreateSubModuleWindows : Window
    {
        public CreateSubModuleWindows()
        {
            InitializeComponent();
        }

        public CreateSubModuleViewModel GetCreateModuleViewModel()
        {
            return DataContext as CreateSubModuleViewModel;
        }

        private void TreeViewItem_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Walks upward because the hit element is usually a child such as text, not the
            // TreeViewItem itself.
            var treeViewItem = VisualUpwardSearch<TreeViewItem>(e.OriginalSource as DependencyObject) as TreeViewItem;
            if (treeViewItem != null)
            {
                // In WPF, focusing a TreeViewItem also selects it, which raises the selection
                // handlers below.
                treeViewItem.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Matches the exact type only, so subclasses of T are passed over, and it returns null
        /// once the root is passed. GetParent throws for elements that are not visuals, such as a
        /// Run, and that case also yields null.
        /// </summary>
        internal static DependencyObject VisualUpwardSearch<T>(DependencyObject source)
        {
            try
            {
                while (source != null && (source.GetType() != typeof(T)))
                {
                    source = VisualTreeHelper.GetParent(source);
                }

                return source;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private void Tv_modulelist_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            CreateSubModuleViewModel viewModel = GetCreateModuleViewModel();
            var itemNode = e.NewValue as BaseNodeViewModel;
            // A null NewValue, such as when the selection clears, leaves the stored node
            // unchanged.
            if (itemNode != null)
            {
                viewModel.TreeModulesValidSelectedBaseNodeViewModel = itemNode;
            }
        }

        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            CreateSubModuleViewModel viewModel = GetCreateModuleViewModel();
            var itemNode = e.NewValue as BaseNodeViewModel;
            if (itemNode != null)
            {
                viewModel.TreeModulesAddedSelectBaseNodeViewModel = itemNode;
            }
        }

        private void Btn_Rename_Click(object sender, RoutedEventArgs e)
        {
            CreateSubModuleViewModel viewModel = GetCreateModuleViewModel();
            var renameWindow = new RenameWindow(viewModel.GetAddedSelectedSubModule()) {Owner = this};
            renameWindow.ShowDialog();
        }

        private void tv_modulelist_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            CreateSubModuleViewModel viewModel = GetCreateModuleViewModel();
            viewModel.AddSubModuleClickCommand.Execute(null);
        }

        private void tv_moduleSelected_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            CreateSubModuleViewModel viewModel = GetCreateModuleViewModel();
            viewModel.DeleteSubModuleClickCommand.Execute(null);
        }
    }
}
