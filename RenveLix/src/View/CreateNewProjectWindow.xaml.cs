/*
 * Code-behind for the new-project window, which only loads its XAML.
 */
using System.Windows;

namespace RenveLix.View
{
    /// <summary>
    ///     CreateNewProjectWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CreateNewProjectWindow : Window
    {
        public CreateNewProjectWindow()
        {
            InitializeComponent();
        }
    }
}
