/*
 * Two-button dialog: each button sets DialogResult, which closes a window opened with ShowDialog
 * and makes ShowDialog return true or false.
 */
using System.Windows;

namespace RenveLix.View {
    /// <summary>
    /// ExitTipWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ExitTipWindow : Window {
        public ExitTipWindow() {
            InitializeComponent();
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e) {
            this.DialogResult = true;
        }

        private void BtnCancle_Click(object sender, RoutedEventArgs e) {
            this.DialogResult = false;
        }
    }
}
