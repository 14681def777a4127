/*
 * Loads the layout declared in AddressGridViewWithGroup_PN.xaml through InitializeComponent and
 * adds no event handlers, fields or other logic of its own.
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
    /// AddressGridViewWithGroup_PN.xaml 的互動邏輯
    /// </summary>
    public partial class AddressGridViewWithGroup_PN : UserControl
    {
        public AddressGridViewWithGroup_PN()
        {
            InitializeComponent();
        }
    }
}
