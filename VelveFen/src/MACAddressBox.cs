/*
 * A user control that edits a MAC address through six boxes, mac1 to mac6, and exposes the address
 * as the two-way Text dependency property. Changes to Text reach the boxes through
 * TextChangedCallback and OnMacTextChanged, which split on any separator. Whenever a box loses
 * focus, the boxes are joined with colons back into Text. _isInerSet is raised during that write
 * so the value is not split back into the boxes.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace VelveFen
{
    /// <summary>
    /// MACAddressBox.xaml 的交互逻辑
    /// </summary>
    public partial class MACAddressBox : UserControl
    {
        /// <summary>
        /// Also the default Text, so a new control shows six "00" parts.
        /// </summary>
        public const string EmptyMacAddress = "00:00:00:00:00:00";

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(MACAddressBox), new FrameworkPropertyMetadata(EmptyMacAddress,
                new PropertyChangedCallback(TextChangedCallback))
            { BindsTwoWayByDefault = true });

        /// <summary>
        /// True only while LostFocustEventHandler writes Text, so OnMacTextChanged does not refill
        /// the boxes from the value they produced.
        /// </summary>
        private bool _isInerSet = false;

        /// <summary>
        /// Six pairs of hex digits, the second to sixth each preceded by a slash, whitespace, colon
        /// or hyphen. Separators may differ, as in "aa-BB:cc dd/ee-ff".
        /// </summary>
        public const string MacRegex = "^([0-9a-fA-F]{2})(([/\\s:-][0-9a-fA-F]{2}){5})$";

        public MACAddressBox()
        {
            InitializeComponent();
            // The property callback does not run for the default value, so the boxes are filled
            // here from the initial Text.
            OnMacTextChanged("", Text);
            DataObject.AddCopyingHandler(this, MacTextBox_Copy);//启用复制事件
            DataObject.AddPastingHandler(this, macTextBox_Paste);//启用文本框的粘贴事件
            // Order matters: each box's MacBytesOffSet comes from its left neighbour's offset at
            // call time, which gives mac1 to mac6 the offsets 0 to 5. mac6 points right to mac1,
            // so moving right or tabbing from the last box wraps to the first.
            mac1.SetNeighbour(null, mac2);
            mac2.SetNeighbour(mac1, mac3);
            mac3.SetNeighbour(mac2, mac4);
            mac4.SetNeighbour(mac3, mac5);
            mac5.SetNeighbour(mac4, mac6);
            mac6.SetNeighbour(mac5, mac1);
            // Use GotFocust and LoseFocust Event to change style
            this.AddHandler(FocusManager.GotFocusEvent, new RoutedEventHandler(GotFocustEventHandler));
            // Because the handlers are registered on the control, they run as focus enters or
            // leaves any box, including moves between boxes.
            this.AddHandler(FocusManager.LostFocusEvent, new RoutedEventHandler(LostFocustEventHandler));
        }

        /// <summary>
        /// Use LostFocust Event to change style
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LostFocustEventHandler(object sender, RoutedEventArgs e)
        {
            this.BoderMacControl.BorderThickness = new Thickness(0);
            this.BoderMacControl.BorderBrush = new SolidColorBrush(Colors.Gray);
            _isInerSet = true;
            // Empty boxes count as "00", so mac1 "AB" with the rest empty gives
            // "AB:00:00:00:00:00". Box text is copied as typed, without padding.
            this.Text = (string.IsNullOrEmpty(mac1.Text) ? "00" : mac1.Text) + ":" +
                (string.IsNullOrEmpty(mac2.Text) ? "00" : mac2.Text) + ":" +
                (string.IsNullOrEmpty(mac3.Text) ? "00" : mac3.Text) + ":" +
                (string.IsNullOrEmpty(mac4.Text) ? "00" : mac4.Text) + ":" +
                (string.IsNullOrEmpty(mac5.Text) ? "00" : mac5.Text) + ":" +
                (string.IsNullOrEmpty(mac6.Text) ? "00" : mac6.Text);
            _isInerSet = false;
        }

        /// <summary>
        /// Use GotFocust Event to change style
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GotFocustEventHandler(object sender, RoutedEventArgs e)
        {
            this.BoderMacControl.BorderThickness = new Thickness(1);
            this.BoderMacControl.BorderBrush = new SolidColorBrush(Colors.Black);
        }

        private void macTextBox_Paste(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                // Pasted text is only shown in a message box. The paste is then cancelled, so
                // neither the boxes nor Text change.
                MessageBox.Show(e.DataObject.GetData(typeof(String)).ToString());
            }
            e.CancelCommand();//关键语句,取消执行
        }

        private void MacTextBox_Copy(object sender, DataObjectCopyingEventArgs e)
        {
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// 属性验证
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static bool TextValidateValueCallback(object value)
        {
            // Accepts a value only if MacRegex matches it, ignoring case.
            string newValue = (string)value;
            Regex regex = new Regex(MacRegex, RegexOptions.IgnoreCase);
            Match match = regex.Match(newValue);
            if (match.Success)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 值改变回调方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void TextChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            MACAddressBox macBox = sender as MACAddressBox;
            if (macBox != null)
            {
                macBox.OnMacTextChanged((string)e.OldValue, (string)e.NewValue);
            }
        }

        protected void OnMacTextChanged(string oldValue, string newValue)
        {
            if (this._isInerSet)
            {
                return;
            }
            // newValue may use any separator that MacRegex accepts. A null value counts as empty,
            // and missing parts leave their boxes empty.
            string[] array = Regex.Split(newValue ?? "", "[/\\s:-]");
            // Resize pads the array with nulls up to six entries. Any parts beyond the sixth are
            // kept in the array but ignored.
            Array.Resize(ref array, Math.Max(array.Length, 6));

            // A single character is padded with a zero: "1:2:3" fills mac1 to mac3 with "01", "02"
            // and "03" and leaves mac4 to mac6 empty.
            mac1.Text = string.IsNullOrEmpty(array[0]) ? "" : array[0].PadLeft(2, '0');
            mac2.Text = string.IsNullOrEmpty(array[1]) ? "" : array[1].PadLeft(2, '0');
            mac3.Text = string.IsNullOrEmpty(array[2]) ? "" : array[2].PadLeft(2, '0');
            mac4.Text = string.IsNullOrEmpty(array[3]) ? "" : array[3].PadLeft(2, '0');
            mac5.Text = string.IsNullOrEmpty(array[4]) ? "" : array[4].PadLeft(2, '0');
            mac6.Text = string.IsNullOrEmpty(array[5]) ? "" : array[5].PadLeft(2, '0');
        }
    }
}
