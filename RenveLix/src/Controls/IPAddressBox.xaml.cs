/*
 * Four-part IPv4 entry built from the IPTextBox segments ip1 to ip4, chained as neighbours so
 * keyboard navigation can cross between them. The whole address lives in the Text property.
 * Editing a segment rebuilds Text, and any change to Text splits it back into the segments and
 * raises the bubbling TextUpdate event. Pastes are caught at control level, so a full dotted
 * string goes through Text rather than into one segment.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RenveLix.Controls
{
    /// <summary>
    /// Interaction logic for IPAddressBox.xaml
    /// </summary>
    public partial class IPAddressBox : UserControl
    {
        public IPAddressBox()
        {
            InitializeComponent();
            // Registered on the user control, so a paste aimed at any segment bubbles up to this
            // handler.
            DataObject.AddPastingHandler(this, new DataObjectPastingEventHandler(ipTextBox_Paste));
            // ip1 has no left neighbour and ip4 has no right one, which is how the segments know
            // where navigation stops.
            ip1.SetNeighbour(null, ip2);
            ip2.SetNeighbour(ip1, ip3);
            ip3.SetNeighbour(ip2, ip4);
            ip4.SetNeighbour(ip3, null);
        }

        #region Paste&Copy
        private void ipTextBox_Paste(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                String text = e.DataObject.GetData(typeof(string)).ToString();
                this.Text = text;
            }
            // The paste is always cancelled, so segments never receive raw clipboard text, and
            // non-string data is simply dropped.
            e.CancelCommand();
        }
        #endregion

        #region Text属性
        public static readonly DependencyProperty TextProperty =
         DependencyProperty.Register("Text", typeof(string), typeof(IPAddressBox),
            new PropertyMetadata(string.Empty, TextPropertyChangedCallback));

        private static void TextPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var tipTextBox = sender as IPAddressBox;
            if (tipTextBox != null)
                tipTextBox.OnTextUpdate((string)e.OldValue, (string)e.NewValue);
        }

        [Category("Common Properties")]
        [Description("IP地址")]
        public string Text
        {
            set
            {
                SetValue(TextProperty, value);
            }
            get
            {
                return (string)GetValue(TextProperty);
            }
        }
        #endregion

        #region TextUpdate事件
        [Description("IP地址改变后发生")]
        public static readonly RoutedEvent TextUpdateEvent =
            EventManager.RegisterRoutedEvent("TextUpdate", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<string>), typeof(IPAddressBox));

        public event RoutedPropertyChangedEventHandler<string> TextUpdate
        {
            add
            {
                base.AddHandler(TextUpdateEvent, value);
            }
            remove
            {
                base.RemoveHandler(TextUpdateEvent, value);
            }
        }

        protected virtual void OnTextUpdate(string oldValue, string newValue)
        {
            RoutedPropertyChangedEventArgs<string> args = new RoutedPropertyChangedEventArgs<string>(oldValue, newValue);
            args.RoutedEvent = IPAddressBox.TextUpdateEvent;
            try
            {
                if (!string.IsNullOrEmpty(newValue))
                {
                    string[] newValueIp = newValue.Split('.');
                    // Only a string that splits into exactly four parts is pushed into the
                    // segments. "1.2.3" gives three parts, so the segments keep their contents
                    // while the event still fires.
                    if (newValueIp.Length == 4)
                    {
                        ip1.Text = newValueIp[0];
                        ip2.Text = newValueIp[1];
                        ip3.Text = newValueIp[2];
                        ip4.Text = newValueIp[3];
                    }
                }
                base.RaiseEvent(args);
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        /// <summary>
        /// 验证IP地址是否合法
        /// </summary>
        /// <returns></returns>
        public bool ValidateIPAddress()
        {
            String checkStr = @"^(25[0-5]|2[0-4]\d|[0-1]?\d\d?)\.(25[0-5]|2[0-4]\d|[0-1]?\d\d?)\.(25[0-5]|2[0-4]\d|[0-1]?\d\d?)\.(25[0-5]|2[0-4]\d|[0-1]?\d\d?)$";
            Regex RegexObj = new Regex(checkStr);
            // Each octet must be 250–255, 200–249, or a one- to three-digit number from 0 to 199
            // (leading zeros allowed), so "256" in any position fails.
            if (Text == "" || RegexObj.IsMatch(Text) == false)
                return false;
            return true;
        }
        /// <summary>
        /// TextChang时发生
        /// 文本更改后改变整体控件的文本Text
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ip_TextChanged(object sender, TextChangedEventArgs e)
        {
            // If any segment has non-blank text, the four are joined with dots and empty segments
            // stay empty, so "1", "", "3", "4" gives "1..3.4". Setting Text re-enters
            // OnTextUpdate, which writes the same parts back.
            if (!string.IsNullOrWhiteSpace(ip1.Text) || !string.IsNullOrWhiteSpace(ip2.Text) || !string.IsNullOrWhiteSpace(ip3.Text) || !string.IsNullOrWhiteSpace(ip4.Text))
                Text = (string.IsNullOrEmpty(ip1.Text) ? string.Empty : ip1.Text) + "." + (string.IsNullOrEmpty(ip2.Text) ? string.Empty : ip2.Text) + "."
                    + (string.IsNullOrEmpty(ip3.Text) ? string.Empty : ip3.Text) + "." + (string.IsNullOrEmpty(ip4.Text) ? string.Empty : ip4.Text);
            else
                Text = string.Empty;
        }
        /// <summary>
        /// 获取焦点变化边框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IPTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Shows a 1-pixel black border. LostFocus hides it by dropping the thickness to zero.
            BorderControl.BorderThickness = new Thickness(1);
            BorderControl.BorderBrush = new SolidColorBrush(Colors.Black);
        }

        private void IPTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            BorderControl.BorderThickness = new Thickness(0);
            BorderControl.BorderBrush = new SolidColorBrush(Colors.Gray);
        }
    }

}
