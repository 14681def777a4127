/*
 * Loads the layout declared in AddressGridViewWithoutGroup.xaml through InitializeComponent; the
 * control has no event handlers, fields or other logic in code.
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
    /// AddressGridViewWithoutGroup.xaml 的互動邏輯
    /// </summary>
    public partial class AddressGridViewWithoutGroup : UserControl
    {
        public AddressGridViewWithoutGroup()
        {
            InitializeComponent();
        }
    }
}
