/*
 * Code-behind for a user control that only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace RenveLix.Controls
{
    public partial class AddressGridViewWithGroup : UserControl
    {
        public AddressGridViewWithGroup()
        {
            InitializeComponent();
        }
    }
}
