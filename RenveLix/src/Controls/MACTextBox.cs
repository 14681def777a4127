/*
 * One hex-byte box of a MAC address that caps its text at two hex digits. It moves focus to its
 * left or right neighbour on Backspace, arrow keys, Tab or a completed pair. SetNeighbour must be
 * called first to link the boxes.
 */
using System.Text.RegularExpressions;
using System.Windows.Input;

namespace RenveLix.Controls
{
    /// <summary>
    ///     MAC子控件，用于处理自身的特殊按键
    /// </summary>
    public class MACTextBox : System.Windows.Controls.TextBox{
        #region 相关操作和属性
        private MACTextBox lTextBox;
        private MACTextBox rTextBox;
        private int        _macBytesOffSet;

        /// <summary>
        ///     定义与其他TextBox的关系
        /// </summary>
        /// <param name="leftBox"></param>
        /// <param name="rightBox"></param>
        public void SetNeighbour(MACTextBox leftBox, MACTextBox rightBox){
            if (leftBox == null){
                MacBytesOffSet = 0;
            }
            else{
                MacBytesOffSet = leftBox.MacBytesOffSet + 1;
            }

            lTextBox = leftBox;
            rTextBox = rightBox;
        }

        public int MacBytesOffSet {
            get { return _macBytesOffSet; } 
            private set { _macBytesOffSet = value; }
        }
        #endregion 

        #region 事件处理
        protected override void OnPreviewKeyDown(KeyEventArgs e){
            base.OnPreviewKeyDown(e);
            // Only with no selection, so Backspace on a selected box still deletes instead of
            // jumping left.
            if (e.Key == Key.Back && CaretIndex == 0 && lTextBox != null && SelectionLength == 0){
                lTextBox.Focus();
                lTextBox.CaretIndex = lTextBox.Text.Length;
                e.Handled           = true;
            }

            if (e.Key == Key.Left && CaretIndex == 0 && lTextBox != null){
                lTextBox.Focus();
                lTextBox.CaretIndex = lTextBox.Text.Length;
                e.Handled           = true;
            }

            // Right moves only when the caret is at the end of the text.
            if (e.Key == Key.Right && CaretIndex == Text.Length && rTextBox != null){
                rTextBox.Focus();
                rTextBox.CaretIndex = rTextBox.Text.Length;
                e.Handled           = true;
            }

            // Tab is swallowed whenever a right neighbour exists, so focus moves inside the row.
            // Without a neighbour the default Tab handling runs.
            if (e.Key == Key.Tab && rTextBox != null){
                rTextBox.Focus();
                rTextBox.CaretIndex = rTextBox.Text.Length;
                e.Handled           = true;
            }
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e){
            base.OnPreviewTextInput(e);
            // Multi-character input, such as an IME composition, is rejected, and any copy of it
            // already in the box is removed.
            if (e.Text.Length > 1){
                Text             = Text.Replace(e.Text, string.Empty);
                e.Handled        = true;
                return;

            }
            if (Regex.IsMatch(e.Text, "^[0-9a-fA-F]{0,2}$")){
                // A hex character is blocked once the box holds two characters, unless a selection
                // will be replaced.
                if (Text.Length > 1 && SelectionLength == 0){
                    e.Handled = true;
                }
            }
            else{
                // Non-hex input is dropped, stray copies of it are removed, and the caret goes to
                // the end.
                if (!string.IsNullOrEmpty(e.Text)) Text = Text.Replace(e.Text, string.Empty);
                SelectionStart = Text.Length;
                e.Handled      = true;
            }
        }

        protected override void OnTextInput(TextCompositionEventArgs e){
            base.OnTextInput(e);
            // After the second character lands, focus jumps right with everything selected, so the
            // next keystrokes overwrite that box.
            if (Text.Length == 2 && rTextBox != null){
                rTextBox.Focus();
                rTextBox.SelectAll();
                e.Handled = true;
            }
        }
        #endregion 
    }
}
