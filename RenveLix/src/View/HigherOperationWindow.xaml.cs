using System.Windows;

namespace RenveLix.View
{
    /// <summary>
    /// Asks for the password of a higher role of the firmware-update window.
    /// </summary>
    public partial class HigherOperationWindow : Window
    {
        public HigherOperationWindow()
        {
            InitializeComponent();
        }

        public string Password
        {
            get { return PwdBox.Password; }
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
