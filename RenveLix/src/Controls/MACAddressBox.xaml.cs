/*
 * Shows a MAC address as six two-character boxes and keeps them in step with one bindable Text
 * string. Setting Text runs TextChangedCallback and then OnMacTextChanged, which splits the string
 * into mac1 to mac6. Losing focus joins the boxes back into Text with ':' separators. The
 * _isInerSet flag is raised around that write-back so the change callback does not split the
 * joined string again.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;

namespace RenveLix.Controls
{
    /// <summary>
    ///     MAC地址输入控件，支持键盘输入，方向左键，退格键等快捷操作，支持数据绑定
    /// </summary>
    public partial class MACAddressBox
    {
        public const String EmptyMacAddress                               = "00:00:00:00:00:00";
        /// <summary>
        /// Two hex digits, then exactly five groups of one separator ('/', whitespace, ':' or '-')
        /// and two hex digits, e.g. "AA-bb-01-02-03-04".
        /// </summary>
        public const string MacRegex                                      = "^([0-9a-fA-F]{2})(([/\\s:-][0-9a-fA-F]{2}){5})$";
        public static readonly System.Windows.DependencyProperty TextProperty;
        /// <summary>
        /// True only while LostFocustEventHandler writes Text, so OnMacTextChanged skips
        /// re-splitting the value it just built.
        /// </summary>
        private           bool              _isInerSet;

        #region 构造函数
        public MACAddressBox(){
            InitializeComponent();

            // Fills the boxes from the current Text, because a property's default value never
            // raises the change callback.
            OnMacTextChanged("",Text);
            
            DataObject.AddCopyingHandler(this, MacTextBox_Copy);
            DataObject.AddPastingHandler(this, macTextBox_Paste);

            // Must run left to right, since each box's offset is its left neighbour's plus one,
            // giving 0 to 5. mac6's right neighbour is mac1, so Tab and auto-advance wrap back to
            // the first box.
            mac1.SetNeighbour(null, mac2);
            mac2.SetNeighbour(mac1, mac3);
            mac3.SetNeighbour(mac2, mac4);
            mac4.SetNeighbour(mac3, mac5);
            mac5.SetNeighbour(mac4, mac6);
            mac6.SetNeighbour(mac5, mac1);

            // Focus events bubble, so these also fire when focus moves between the inner boxes,
            // rebuilding Text on each move.
            AddHandler(FocusManager.GotFocusEvent, new RoutedEventHandler(GotFocustEventHandler));
            AddHandler(FocusManager.LostFocusEvent, new RoutedEventHandler(LostFocustEventHandler));

        }
        #endregion

        #region 事件处理 
        private void LostFocustEventHandler(object sender, RoutedEventArgs e){
            BoderMacControl.BorderThickness = new Thickness(0);
            BoderMacControl.BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Gray);
            this._isInerSet             = true;

            // An empty box contributes "0", not "00". With mac2 empty the result is e.g.
            // "01:0:03:04:05:06", while mac2 itself stays empty because the flag stops the split.
            this.Text = (string.IsNullOrEmpty(this.mac1.Text) ? "0" : this.mac1.Text) + ':'
                            + (string.IsNullOrEmpty(this.mac2.Text) ? "0" : this.mac2.Text) + ':'
                            + (string.IsNullOrEmpty(this.mac3.Text) ? "0" : this.mac3.Text) + ':'
                            + (string.IsNullOrEmpty(this.mac4.Text) ? "0" : this.mac4.Text) + ':'
                            + (string.IsNullOrEmpty(this.mac5.Text) ? "0" : this.mac5.Text) + ':'
                            + (string.IsNullOrEmpty(this.mac6.Text) ? "0" : this.mac6.Text);

            this._isInerSet = false;
        }

        private void GotFocustEventHandler(object sender, RoutedEventArgs e){
            BoderMacControl.BorderThickness = new Thickness(1);
            BoderMacControl.BorderBrush     = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
        }

        #endregion


        #region 复制 粘贴处理

        private void macTextBox_Paste(object sender, DataObjectPastingEventArgs e){
            if (e.DataObject.GetDataPresent(typeof (String))){
                var txtPasted = (String) e.DataObject.GetData(typeof (String));
                MessageBox.Show(txtPasted);
            }
            // Every paste into the control is cancelled, whatever the clipboard held.
            e.CancelCommand();
        }

        private void MacTextBox_Copy(object sender, DataObjectCopyingEventArgs e){}
        #endregion

        #region 依赖属性 公开属性
        public string Text{
            get { return (string) GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        #endregion

        #region 依赖属性 成员方法

        private static bool TextValidateValueCallback(object value){
            var       macTextString = (string) value;
            var       reg           = new Regex(MacRegex, RegexOptions.IgnoreCase);
            var       ma            = reg.Match(macTextString);
            if (ma.Success){
                return true;
            }
            return false;
        }

        private static void TextChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e){
            var macBox = sender as MACAddressBox;
            if (macBox != null) {
                macBox.OnMacTextChanged((string)e.OldValue, (string)e.NewValue);
            }
        }

        #endregion

        #region 依赖属性的Callback
        /// <summary>
        /// Splits on every separator that MacRegex accepts: '/', whitespace, ':' or '-'.
        /// </summary>
        protected void OnMacTextChanged(string oldValue, string newValue){
            if (_isInerSet){
                return;
            }

            // A null value is treated as empty. "1:2:3" splits into three parts, and the resize
            // pads them with nulls up to six so the indexing below stays in range.
            var nums = Regex.Split(newValue ?? string.Empty, "[/\\s:-]");
            if (nums.Length < 6){
                Array.Resize(ref nums, 6);
            }
            // Parts past the sixth are ignored. Each part is left-padded to two characters, so
            // "1:2:3" shows 01, 02, 03 and three empty boxes; a longer part is kept whole.
            mac1.Text = string.IsNullOrEmpty(nums[0]) ? "" : nums[0].PadLeft(2,'0');
            mac2.Text = string.IsNullOrEmpty(nums[1]) ? "" : nums[1].PadLeft(2,'0');
            mac3.Text = string.IsNullOrEmpty(nums[2]) ? "" : nums[2].PadLeft(2,'0');
            mac4.Text = string.IsNullOrEmpty(nums[3]) ? "" : nums[3].PadLeft(2,'0');
            mac5.Text = string.IsNullOrEmpty(nums[4]) ? "" : nums[4].PadLeft(2,'0');
            mac6.Text = string.IsNullOrEmpty(nums[5]) ? "" : nums[5].PadLeft(2,'0');
        }
        #endregion

        static MACAddressBox()
        {
            // EmptyMacAddress is the default, and two-way binding by default means a bound source
            // is updated when the lost-focus handler rewrites Text.
            TextProperty = DependencyProperty.Register("Text",
                                                       typeof (string),
                                                       typeof(MACAddressBox),
                                                       new FrameworkPropertyMetadata(EmptyMacAddress,
                                                                                    new PropertyChangedCallback(TextChangedCallback)){
                                                                                        BindsTwoWayByDefault = true
                                                                                    } 
                                                       );
        }
    }
}
