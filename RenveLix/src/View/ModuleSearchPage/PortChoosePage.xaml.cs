/*
 * Code-behind for the port selection page; it only loads the XAML-defined content.
 */
using System.Windows.Controls;
using RenveLix.Model;
using CnifLibX;

namespace RenveLix.View.ModuleSearchPage
{
    /// <summary>
    ///     PortChoosePage.xaml 的交互逻辑
    /// </summary>
    public partial class PortChoosePage : Page
    {
        public PortChoosePage()
        {
            InitializeComponent();
        }
    }
}
