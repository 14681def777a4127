/*
 * A user control that edits an IPv4 address through four part boxes, ip1 to ip4, and exposes the
 * joined address as the Text dependency property. ip_TextChanged rebuilds Text from the boxes.
 * Each change to Text, whether from code, binding or paste, goes through the property callback,
 * which splits the value back into the boxes and raises the bubbling TextUpdate event with the old
 * and new strings. The constructor links the boxes as neighbours for moving between them, and
 * ValidateIPAddress checks the current Text on demand.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Text.RegularExpressions;

namespace VelveFen
{
    /// <summary>
    /// IPAddressBox.xaml 的交互逻辑
    /// </summary>
    public partial class IPAddressBox : UserControl
    {
        #region 依赖属性
        /// <summary>
        /// Defaults to an empty string, and every value change runs TextPropertyChangedCallback.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(IPAddressBox), new PropertyMetadata(string.Empty, TextPropertyChangedCallback)); 
        #endregion
        #region 路由事件
        [Description("IP地址改变后发生")]
        public static readonly RoutedEvent TextUpdateEvent = EventManager.RegisterRoutedEvent 
            ("TextUpdate", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<string>), typeof(IPAddressBox)); 
        #endregion
        public IPAddressBox()
        {
            InitializeComponent();
            DataObject.AddPastingHandler(this, ipTextBox_Paste);//启用文本框的粘贴事件
            // The chain is open at both ends: ip1 has no left neighbour and ip4 has no right one,
            // so navigation stops at the outer boxes.
            ip1.SetNeighbour(null, ip2);
            ip2.SetNeighbour(ip1, ip3);
            ip3.SetNeighbour(ip2, ip4);
            ip4.SetNeighbour(ip3, null);
        }

        #region 方法
        /// <summary>
        /// 粘贴事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ipTextBox_Paste(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                // The whole pasted string becomes Text. It fills the boxes only if it has exactly
                // four dot-separated parts.
                String text = e.DataObject.GetData(typeof(String)).ToString();
                 this.Text = text;
            }
            // The paste is cancelled every time, including for non-text data, so the focused part
            // box never receives the pasted content directly.
            e.CancelCommand();//关键语句,取消执行
        }
        #endregion
        #region Method
        [Description("IP地址")]
        [Category("Common Properties")]
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        /// <summary>
        /// 属性改变Callback
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void TextPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            IPAddressBox ipAddressBox = sender as IPAddressBox;
            if (ipAddressBox != null)
            {
                ipAddressBox.OnTextUpdate((string)e.OldValue, (string)e.NewValue);
            }
        }

        /// <summary>
        /// IP地址改变后触发
        /// </summary>
        public event RoutedPropertyChangedEventHandler<string> TextUpdate
        {
            add { this.AddHandler(TextUpdateEvent, value); }
            remove { this.RemoveHandler(TextUpdateEvent, value); }
        }

        /// <summary>
        /// IP地址改变
        /// </summary>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        protected virtual void OnTextUpdate(string oldValue, string newValue)
        {
            RoutedPropertyChangedEventArgs<string> args 
                = new RoutedPropertyChangedEventArgs<string>(oldValue, newValue, IPAddressBox.TextUpdateEvent); //参数
            try
            {
                String[] array= newValue.Split('.');
                if (array.Length==4)
	            {
                    ip1.Text=array[0];
                    ip2.Text=array[1];
                    ip3.Text=array[2];
                    ip4.Text = array[3];
	            }
               
                this.RaiseEvent(args);      //唤发事件
            }
            catch (Exception)
            {
                
                throw;
            }
        }
        #endregion

        #region IP验证
        /// <summary>
        /// IP验证
        /// </summary>
        /// <returns>true验证通过false验证失败</returns>
        public bool ValidateIPAddress()
        {
            Regex regex = new Regex(@"^(([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])\.){3}([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])$");
            if (Text != "" && regex.IsMatch(Text))
            {
                return true;
            }
            return false;
        }
        #endregion

        #region 事件
        /// <summary>
        /// IP文本改变事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ip_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(ip1.Text) ||
                !string.IsNullOrWhiteSpace(ip2.Text) ||
                !string.IsNullOrWhiteSpace(ip3.Text) ||
                !string.IsNullOrWhiteSpace(ip4.Text))
            {
                this.Text = (string.IsNullOrEmpty(ip1.Text) ? "0" : ip1.Text) + "." + 
                    (string.IsNullOrEmpty(ip2.Text) ? "0" : ip2.Text) + "." + 
                    (string.IsNullOrEmpty(ip3.Text) ? "0" : ip3.Text) + "." + 
                    (string.IsNullOrEmpty(ip4.Text) ? "0" : ip4.Text);
            }
            else
            {
                // When all four boxes are blank, Text becomes empty. An empty string does not
                // split into four parts, so the boxes are left as they are.
                this.Text = string.Empty;
            }
        }
        /// <summary>
        /// 控件得到焦点
        /// </summary>
        private void IPTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focus shows a one-pixel black border, and losing focus hides it again by setting the
            // thickness to zero.
            BorderControl.BorderThickness = new Thickness(1);
            BorderControl.BorderBrush = new SolidColorBrush(Colors.Black);
        }
        /// <summary>
        /// 控件失去焦点
        /// </summary>
        private void IPTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            BorderControl.BorderThickness = new Thickness(0);
            BorderControl.BorderBrush = new SolidColorBrush(Colors.Gray);
        }
        #endregion
    }

}
