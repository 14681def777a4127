/*
 * One octet box of an IP entry. It accepts digits, caps the value at 255 and drops a leading zero.
 * Focus moves to the right neighbour after three characters or when a dot or space is typed. At
 * the text edges, Backspace, Left and Right move into the neighbours set by SetNeighbour.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace RenveLix.Controls
{
    public class IPTextBox : TextBox
    {
        private IPTextBox lTextBox = null;
        private IPTextBox rTextBox = null;

        /// <summary>
        /// 检测上次输入
        /// </summary>
        private string OldText;
        /// <summary>
        /// 主要用于检测第一次输入
        /// </summary>
        private string OldTextM;
        /// <summary>
        /// 初始化左右地址框
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        public void SetNeighbour(IPTextBox left, IPTextBox right)
        {
            lTextBox = left;
            rTextBox = right;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            //back
            if (e.Key == Key.Back && CaretIndex == 0 && lTextBox != null && SelectionLength == 0)
            {
                lTextBox.Focus();
                lTextBox.CaretIndex = lTextBox.Text.Length;
                e.Handled = true;
            }
            //left
            if (e.Key == Key.Left && CaretIndex == 0 && lTextBox != null)
            {
                lTextBox.Focus();
                lTextBox.CaretIndex = lTextBox.Text.Length;
                e.Handled = true;
            }
            //right
            if (e.Key == Key.Right && CaretIndex == Text.Length && rTextBox != null)
            {
                rTextBox.Focus();
                rTextBox.CaretIndex = 0;
                e.Handled = true;
            }
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            // Four spaces get special handling here and in the input handlers. Clicking selects
            // them all so the next keystroke replaces them.
            if (Text == "    ")
                this.SelectAll();
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            // OldText keeps the last text with no dot or space, so a typed separator can be rolled
            // back. OldTextM is set on the first change and whenever the text returns to four
            // spaces.
            if (!Text.Contains('.') & !Text.Contains(' '))
            {
                OldText = Text;
            }
            if (OldTextM == null)
            {
                OldTextM = Text;
            }
            if (Text == "    ")
            {
                OldTextM = Text;
            }
            e.Handled = true;
        }
        /// <summary>
        /// 主要用于文本预览过滤
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            if (e.Text != "." & e.Text != " ")
            {
                // Digit input returns unhandled, so the base input runs and the digit is inserted;
                // any other character is rejected below.
                if (Regex.IsMatch(e.Text, "[0-9]"))
                {
                    OldTextM = Text;
                    return;
                }
                if (OldTextM == "    " & Text != " " & Text != "    " & SelectionStart == 0)
                {
                    Text = Text.Replace("    ", string.Empty);
                    SelectionStart = Text.Length;
                }
                base.OnPreviewTextInput(e);
                e.Handled = true;
                OldTextM = Text;
            }
            else
            {
                // A dot or space restores OldText, then moves to the right box with its text
                // selected, but only if this box is non-empty. In the last box, or when this box
                // is empty, the key is just swallowed.
                Text = OldText;
                if (rTextBox == null)
                {
                    e.Handled = true;
                    return;
                }
                else if (rTextBox != null && Text.Length > 0)
                {
                    rTextBox.Focus();
                    rTextBox.SelectAll();
                    e.Handled = true;
                    return;
                }
                e.Handled = true;
            }
            OldText = Text;
        }
        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            base.OnTextInput(e);
            //数值大于255强制 255
            if (!string.IsNullOrEmpty(Text) && !Text.Equals(".") && !string.IsNullOrEmpty(Text.Trim()))
            {
                // After the base inserts the digit, values over 255 are clamped: "25" then "6"
                // gives "256", which becomes "255".
                short result = short.Parse(Text);
                if (result > 255)
                {
                    Text = "255";
                }
            }
            //输入地址以0开头的地址
            if (Regex.IsMatch(Text, @"^(0)(.*)"))
            {
                // Removes one leading zero, so "07" becomes "7".
                Text = Text.Substring(1, Text.Length - 1);
            }
            //第三个数字符输入完进入下一个框
            if (Text.Length == 3 && rTextBox != null)
            {
                rTextBox.Focus();
                rTextBox.SelectAll();
                e.Handled = true;
            }
        }
    }
}
