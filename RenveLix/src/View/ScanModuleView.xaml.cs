/*
 * Code-behind for the module scan window; it loads the XAML and holds a click handler.
 */
using System.Windows;
using RenveLix.Model;

namespace RenveLix.View
{
    /// <summary>
    ///     ScanModuleView.xaml 的交互逻辑
    /// </summary>
    public partial class ScanModuleView : Window
    {
        public ScanModuleView()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
