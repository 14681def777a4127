using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RenveLix.Messages;
using RenveLix.ViewModel;
using RenveLix.ViewModel.DockingManagerVMModules;

namespace RenveLix.View
{
    /// <summary>
    /// The main window: menus, toolbar, project tree, the panes of the selected node, the log and
    /// the busy state. It opens the windows and dialogs that the view models ask for.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            AIOMessage.Subscribe(new ShowWindowCommand(ShowWindow), this);
            AIOMessage.Subscribe(new ShowDialogWindowCommand(ShowDialogWindow), this);
            AIOMessage.Subscribe(new ShowCreateModuleWindowCommand(vm => ShowDialogWindow(new CreateModuleWindow { DataContext = vm })), this);
            AIOMessage.Subscribe(new ShowCreateSubModuleWindowCommand(vm => ShowDialogWindow(new CreateSubModuleWindows { DataContext = vm })), this);
            AIOMessage.Subscribe(new RenameCommand(node => ShowDialogWindow(new RenameWindow(node))), this);
            AIOMessage.Subscribe(new ShowErrorMessageCommand(message => MessageBox.Show(this, message)), this);
            AIOMessage.Subscribe(new ShowHelpCommand(name => Main.ShowHelpManual(name)), this);
            AIOMessage.Subscribe(new ShowHardwareManualCommand(name => Main.ShowHardwareManual(name)), this);
        }

        private MainViewModel Main
        {
            get { return (MainViewModel)DataContext; }
        }

        private void ShowWindow(Window window)
        {
            window.Owner = this;
            window.Show();
        }

        private void ShowDialogWindow(Window window)
        {
            window.Owner = this;
            window.ShowDialog();
        }

        /// <summary>
        /// The tree writes IsSelected back only after this event, and a node sends its toolbar
        /// only while selected, so it is marked first.
        /// </summary>
        private void ProjectTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (e.NewValue is AioNodeViewModel node)
            {
                node.IsSelected = true;
            }
            Main.SelectChangedCommand.Execute(e);
        }

        /// <summary>
        /// A right-click selects the node under the mouse first, as the module dialogs do, so the
        /// context menu acts on that node.
        /// </summary>
        private void ProjectTree_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (CreateSubModuleWindows.VisualUpwardSearch<TreeViewItem>(e.OriginalSource as DependencyObject) is TreeViewItem item)
            {
                item.Focus();
                e.Handled = true;
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (new ExitTipWindow { Owner = this }.ShowDialog() != true)
            {
                e.Cancel = true;
            }
        }
    }
}
