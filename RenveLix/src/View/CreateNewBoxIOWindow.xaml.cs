using System.IO.Ports;
using System.Windows;
using RenveLix.Messages;

namespace RenveLix.View
{
    /// <summary>
    /// Adds a coupler to a project (CreateNewBoxIOWinVM); the view model's error messages are shown
    /// here.
    /// </summary>
    public partial class CreateNewBoxIOWindow : Window
    {
        public CreateNewBoxIOWindow()
        {
            InitializeComponent();
            PortBox.ItemsSource = SerialPort.GetPortNames();
            AIOMessage.Subscribe(new CreateNewBoxVMShowErrMessage(message => MessageBox.Show(this, message)), this);
            Closed += (sender, e) => AIOMessage.Unregister(this);
        }
    }
}
