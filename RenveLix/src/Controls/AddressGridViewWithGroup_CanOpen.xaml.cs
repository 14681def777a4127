/*
 * Code-behind for a user control that only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace RenveLix.Controls
{
    public partial class AddressGridViewWithGroup_CanOpen : UserControl
    {
        public AddressGridViewWithGroup_CanOpen()
        {
            InitializeComponent();
        }
    }
}
