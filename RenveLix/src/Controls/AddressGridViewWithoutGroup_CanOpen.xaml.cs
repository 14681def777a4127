/*
 * Loads the layout declared in AddressGridViewWithoutGroup_CanOpen.xaml through
 * InitializeComponent, with no event handlers, fields or other logic in code.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using RenveLix.View.Converter;
using RenveLix.Model;

namespace RenveLix.Controls
{
    /// <summary>
    /// AddressGridViewWithoutGroup_CanOpen.xaml 的互動邏輯
    /// </summary>
    public partial class AddressGridViewWithoutGroup_CanOpen : UserControl
    {
        public AddressGridViewWithoutGroup_CanOpen()
        {
            InitializeComponent();
        }
    }
}
