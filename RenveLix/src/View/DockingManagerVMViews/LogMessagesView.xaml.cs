/*
 * Code-behind that only loads the control's XAML layout and adds no logic of its own.
 */
using System.Windows.Controls;

namespace RenveLix.View.DockingManagerVMViews
{
    /// <summary>
    /// LogMessagesView.xaml 的交互逻辑
    /// </summary>
    public partial class LogMessagesView : UserControl
    {
        public LogMessagesView()
        {
            InitializeComponent();
        }
    }
}
