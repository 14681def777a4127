/*
 * Window for saving a map configuration; it pushes typed text into bound sources on each key
 * release.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenveLix.View
{
    /// <summary>
    ///     SaveMapConfig.xaml 的交互逻辑
    /// </summary>
    public partial class SaveMapConfig : Window
    {
        public SaveMapConfig()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Pushing the source on every key release makes the bound value current without waiting
        /// for focus loss.
        /// </summary>
        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            if (sender is TextBox)
            {
                var txtBox = sender as TextBox;
                var binding = txtBox.GetBindingExpression(TextBox.TextProperty);
                // Only the TextBox Text binding is updated; other senders are ignored.
                binding.UpdateSource();
            }
        }
    }
}
