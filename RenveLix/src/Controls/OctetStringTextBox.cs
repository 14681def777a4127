/*
 * Edits one byte as at most two characters and links to neighbouring boxes, so a row of them works
 * like one field for a byte sequence. SetNeighbour records the left and right boxes and attaches
 * the paste filter, so neither paste filtering nor neighbour navigation works until it has been
 * called. Key handling moves focus to a neighbour at the text edges, and text-input handling
 * admits only typed digits. After input, the value is capped at FF, a leading zero is dropped, and
 * a full box passes focus to the right.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenveLix.Controls
{
    public class OctetStringTextBox : TextBox
    {
        OctetStringTextBox lTextBox;
        OctetStringTextBox rTextBox;

        public void SetNeighbour(OctetStringTextBox leftBox, OctetStringTextBox rightBox)
        {
            lTextBox = leftBox;
            rTextBox = rightBox;

            // Pasting is filtered only once this has been called, because the handler is attached
            // here rather than in the constructor.
            DataObject.AddPastingHandler(this, OctetStringTextBox_Paste);

        }

        /// <summary>
        /// 粘贴过滤
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OctetStringTextBox_Paste(object sender, DataObjectPastingEventArgs e)
        {

            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                var text = e.DataObject.GetData(typeof(string)).ToString().Replace(" ", "");
                // Only one byte of one or two hex digits passes, e.g. "1F"; anything else is
                // dropped and nothing is pasted.
                if (text != null && !text.Contains(",") && Regex.IsMatch(text, @"^[0-9A-Fa-f]{1,2}$"))//没有','
                {
                    var i = this.SelectionStart;

                    // A valid paste replaces the whole content instead of inserting at the caret,
                    // and the old caret position is then restored.
                    this.Text = text;
                    this.SelectionStart = i;
                }
            }
            // Cancelling in every case stops the default paste, so only the assignment above can
            // change the text.
            e.CancelCommand();
        }
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            //如果是退格键
            if (e.Key == Key.Back && this.CaretIndex == 0 && lTextBox != null && SelectionLength == 0)
            {
                // Backspace at the start with nothing selected moves to the end of the left box
                // instead of deleting, and Handled keeps the key from reaching this box.
                lTextBox.Focus();
                lTextBox.CaretIndex = lTextBox.Text.Length;
                e.Handled = true;
            }

            if (e.Key == Key.Left && this.CaretIndex == 0 && lTextBox != null)
            {
                // Left arrow at the start moves to the end of the left box.
                lTextBox.Focus();
                lTextBox.CaretIndex = lTextBox.Text.Length;
                e.Handled = true;

            }

            if (e.Key == Key.Right && this.CaretIndex == this.Text.Length && rTextBox != null)
            {
                // Right arrow at the end moves to the right box, with its caret placed at that
                // box's end.
                rTextBox.Focus();
                rTextBox.CaretIndex = rTextBox.Text.Length;
                e.Handled = true;

            }

            if (e.Key == Key.Tab && rTextBox != null)
            {
                // Tab goes to the right box and is marked handled, which skips normal tab
                // navigation; with no right box, Tab behaves normally.
                rTextBox.Focus();
                rTextBox.CaretIndex = rTextBox.Text.Length;
                e.Handled = true;
            }
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            base.OnPreviewTextInput(e);

            //如果是输入,而不是按键输入
            if (e.Text.Length > 1)
            {
                // Multi-character input is blocked, and any occurrence of it is also removed from
                // the current text.
                Text = Text.Replace(e.Text, string.Empty);
                e.Handled = true;
                return;
            }

            //如果是数字
            if (Regex.IsMatch(e.Text, @"\d+"))
            {
                // A digit is accepted only while fewer than two characters are present or a
                // selection will be replaced; with "12" and no selection, typing 3 is blocked.
                if (Text.Length > 1 && SelectionLength == 0)
                {
                    e.Handled = true;
                }
                return;
            }

            if (!string.IsNullOrEmpty(e.Text))
            {
                // Any other character, hex letters A-F included, is blocked, so letters reach the
                // box only through paste or code. Occurrences of it already in the text are
                // removed and the caret moves to the end.
                Text = Text.Replace(e.Text, string.Empty);
            }

            SelectionStart = Text.Length;
            e.Handled = true;
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // With the input method disabled, keyboard text arrives directly instead of through
            // IME composition.
            InputMethod.SetIsInputMethodEnabled(this, false);
        }


        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            base.OnTextInput(e);
            if (!string.IsNullOrEmpty(Text) && !Text.Equals("0x") && !string.IsNullOrEmpty(Text.Replace("0x", "")))
            {
                int value;
                // Any 0x prefix is ignored and a hex value above 255 is clamped, so "1FF" (511)
                // becomes "FF".
                if (int.TryParse(Text.Replace("0x", ""), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value) && value > 255)
                {
                    this.Text = "FF";
                }
            }

            if (Regex.IsMatch(Text, "^0[1-9]"))
            {
                // A leading zero before 1-9 is dropped: typing 0 then 5 leaves "5", which keeps
                // the box under two characters so focus does not advance. "00" is kept.
                Text = Text.Substring(1, Text.Length - 1);
            }
            base.OnTextInput(e);

            if (this.Text.Length == 2 && rTextBox != null)
            {
                // A full two-character box hands focus to the right neighbour and selects its
                // text, so the next digit replaces it.
                rTextBox.Focus();
                rTextBox.SelectAll();
                e.Handled = true;
            }
        }
    }

}
