/*
 * A text box for one MAC byte. It accepts at most two hex digits, passes focus to its right
 * neighbour once full, and moves between neighbours with caret keys and Tab.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Input;

namespace VelveFen
{
    public class MACTextBox : TextBox
    {
        private MACTextBox lTextBox;
        private MACTextBox rTextBox;
        /// <summary>
        /// 设置兄弟控件
        /// </summary>
        /// <param name="leftBox">设置左侧兄弟控件</param>
        /// <param name="rightBox">设置右侧兄弟控件</param>
        public void SetNeighbour(MACTextBox leftBox, MACTextBox rightBox)
        {
            // The first box, having no left neighbour, gets offset 0, and each other box gets one
            // more than its left neighbour's offset. Neighbours must therefore be set from left to
            // right.
            if (leftBox == null)
            {
                this.MacBytesOffSet = 0;
            }
            else
            {
                this.MacBytesOffSet = leftBox.MacBytesOffSet + 1;
            }
            this.lTextBox = leftBox;
            this.rTextBox = rightBox;
        }
        /// <summary>
        /// 当前排序
        /// </summary>
        public int MacBytesOffSet { get; private set; }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key == Key.Back && this.CaretIndex == 0 && this.lTextBox != null && this.SelectionLength == 0)
            {
                this.lTextBox.Focus();
                this.lTextBox.CaretIndex = this.lTextBox.Text.Length;
                e.Handled = true;
            }

            if (e.Key == Key.Left && this.CaretIndex == 0 && this.lTextBox != null)
            {
                this.lTextBox.Focus();
                this.lTextBox.CaretIndex = this.lTextBox.Text.Length;
                e.Handled = true;
            }

            // Right moves on only when the caret is at the end, and it lands at the end of the
            // next box.
            if (e.Key == Key.Right && this.CaretIndex == this.Text.Length && this.rTextBox != null)
            {
                this.rTextBox.Focus();
                this.rTextBox.CaretIndex = this.rTextBox.Text.Length;
                e.Handled = true;
            }

            // Tab is consumed and moves to the end of the right neighbour, so focus cycles among
            // the boxes instead of leaving the row.
            if (e.Key == Key.Tab && this.rTextBox != null)
            {
                this.rTextBox.Focus();
                this.rTextBox.CaretIndex = this.rTextBox.Text.Length;
                e.Handled = true;
            }
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            base.OnPreviewTextInput(e);
            // Input longer than one character is blocked, and any copy of it already in the text
            // is removed.
            if (e.Text.Length > 1)
            {
                Text = Text.Replace(e.Text, string.Empty);
                e.Handled = true;
                return;
            }

            if (Regex.IsMatch(e.Text, @"[A-Fa-f0-9]+$"))
            {
                // A hex digit is blocked once the box holds two or more characters, unless a
                // selection will be replaced.
                if (Text.Length > 1 && SelectionLength == 0)
                {
                    e.Handled = true;
                }
            }
            else
            {
                // Any other character is blocked and removed from the text if present, and the
                // caret is moved to the end.
                if (!String.IsNullOrEmpty(e.Text))
                {
                    Text = Text.Replace(e.Text, string.Empty);
                }
                SelectionStart = Text.Length;
                e.Handled = true;
            }
        }

        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            base.OnTextInput(e);
            // Reaching two characters moves focus on and selects the next box's content, so typing
            // continues across the address.
            if (Text.Length == 2 && rTextBox != null)
            {
                rTextBox.Focus();
                rTextBox.SelectAll();
                e.Handled = true;
            }
        }
    }
}
