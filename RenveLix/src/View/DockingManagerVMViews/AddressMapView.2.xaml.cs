/*
 * Code-behind whose only behaviour is a save button handler that sends an empty string on the
 * default MvvmLight messenger under the "SetTempOneButtonSaveFlag" token, for whatever has
 * registered for that token to act on.
 */
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;

namespace RenveLix.View.DockingManagerVMViews
{
    /// <summary>
    /// AddressMapView.xaml 的交互逻辑
    /// </summary>
    public partial class AddressMapView : UserControl
    {
        public AddressMapView()
        {
            InitializeComponent();
        }

        private void OneButtonSave(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send<string>("", "SetTempOneButtonSaveFlag");
        }
    }
}
