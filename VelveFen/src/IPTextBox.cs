/*
 * A text box for one IPv4 part that works with left and right neighbours set through SetNeighbour.
 * Caret keys and the dot key move across boxes, and only digits are inserted. After each insertion
 * the value is capped at 255 and a leading zero is stripped. At three characters, focus passes to
 * the next box. OldText and OldTextM hold earlier text so that a dot can be undone and a leading
 * zero handled.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Input;

namespace VelveFen
{
    public class IPTextBox : TextBox
    {
        private IPTextBox lTextBox;
        private IPTextBox rTextBox;
        private string OldText;
        private string OldTextM;
        /// <summary>
        /// 设置兄弟控件
        /// </summary>
        /// <param name="left">设置左侧兄弟控件</param>
        /// <param name="right">设置右侧兄弟控件</param>
        public void SetNeighbour(IPTextBox left, IPTextBox right)
        {
            this.lTextBox = left;
            this.rTextBox = right;
        }
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            // Backspace at the start with nothing selected, and Left at the start, both move to
            // the end of the left box. Marking the key handled stops the deletion or caret move in
            // this box.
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

            if (e.Key == Key.Right && this.CaretIndex == this.Text.Length && this.rTextBox != null)
            {
                this.rTextBox.Focus();
                this.rTextBox.CaretIndex = 0;
                e.Handled = true;
            }
        }

        /// <summary>
        /// 鼠标按下事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            // Clicking a box that holds "0" selects it, so the next digit replaces the zero.
            if (Text == "0")
            {
                SelectAll();
            }
        }

        /// <summary>
        /// 文本改变事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            // OldText keeps the latest text that has no ASCII or full-width dot, so that a dot can
            // be undone.
            if (!Text.Contains(".") & !Text.Contains("。"))
            {
                OldText = Text;
            }
            if (OldTextM == null)
            {
                OldTextM = Text;
            }
            if (Text == "0")//处理输入0时的Bug
            {
                OldTextM = Text;
            }
            e.Handled = true;
        }

        /// <summary>
        /// 预览文本输入事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            //处理逻辑：输入数字执行默认事件，输入符号自动切换VIP文本框焦点。
            if (e.Text != "." && e.Text != "。")
            {
                // A digit records the current text and returns unhandled, so the text box inserts
                // it normally.
                if (Regex.IsMatch(e.Text, @"\d"))
                {
                    OldTextM = Text;
                    return;
                }
                else
                {
                    // Any other character is marked handled and never inserted. When, among other
                    // checks, OldTextM is "0" and the caret is at the start, every "0" is removed
                    // from the text first.
                    if (OldTextM == "0" & Text != "00" & Text != "0" & this.SelectionStart == 0)// OldText == "0"处理以0开头的文本输入
                    {
                        this.Text = Text.Replace("0", string.Empty);
                        this.SelectionStart = Text.Length;
                    }
                    base.OnPreviewTextInput(e);
                    e.Handled = true;
                    OldTextM = Text;
                }
            }
            else
            {
                // A dot restores the text from before any dot. If this box is not empty, focus
                // moves to the right box and its content is selected. From the last box, or from
                // an empty box, the dot is only swallowed.
                this.Text = OldText;
                if (rTextBox == null)
                {
                    e.Handled = true;
                    return;
                }
                if (rTextBox != null && Text.Length > 0)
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
        /// <summary>
        /// 文本输入
        /// </summary>
        /// <param name="e"></param>
        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            base.OnTextInput(e);
            short number;
            // Values over 255 become "255": typing 9 after "30" gives "309", which becomes "255".
            // A part such as "05" loses its leading zero and becomes "5".
            if (short.TryParse(Text, out number) && number > 255)
            {
                Text = "255";
            }
            if (Regex.IsMatch(Text, "^0\\d+$"))
            {
                Text = Text.Substring(1, Text.Length - 1);
            }
            // Three characters fill a part, so focus moves on and the next box's content is
            // selected for overwriting.
            if (Text.Length == 3 && rTextBox != null)
            {
                rTextBox.Focus();
                rTextBox.SelectAll();
                e.Handled = true;
            }
        }
    }
}
