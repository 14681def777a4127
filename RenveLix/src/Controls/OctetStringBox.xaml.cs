/*
 * A user control that edits a 32-octet value as 32 two-character fields, ip1 to ip32, and exposes
 * the whole value through the Text dependency property as comma-separated pairs. Text flows into
 * the fields through TextChangedCallback and OnMacTextChanged, which split, normalize and pad the
 * pieces. The fields flow back into Text only when focus is lost, when LostFocustEventHandler
 * joins them again. The _isInerSet flag is shared by these two directions: it is set around the
 * write-back so the property callback does not rewrite the fields the value was just built from.
 * Pasting comma-separated text refills the fields directly and suppresses the normal paste.
 */
using LanguageSetting;
using System;
using System.ComponentModel;
using System.Linq;
using System.Dynamic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Text.RegularExpressions;

namespace RenveLix.Controls
{
    /// <summary>
    /// OctetStringBox.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class OctetStringBox : UserControl
    {
        /// <summary>
        /// Thirty-two "00" pairs separated by commas, the same shape LostFocustEventHandler
        /// produces when every field is empty.
        /// </summary>
        public const string def = @"00,00,00,00,00,00,00,00,00,00,00,00,00,00,00,00,00,00,00,00,00,00,00,00,00,00,00,00,00,00,00,00";

        public OctetStringBox()
        {
            InitializeComponent();

            // Text still holds its registered default of "" here, so this fills all 32 fields with
            // "00" before the user sees the control; the property callback has not fired because
            // no value has been set yet.
            OnMacTextChanged("", this.Text);

            // The copy and paste handlers are attached to the whole control, so a paste raised
            // inside it reaches OctetStringTextBox_Paste.
            DataObject.AddCopyingHandler(this, OctetStringTextBox_Copy);
            DataObject.AddPastingHandler(this, OctetStringTextBox_Paste);

            // Links the fields into a chain in display order: each one gets its previous and next
            // field, with null at both ends, so ip1 has no predecessor and ip32 no successor.
            ip1.SetNeighbour(null, ip2);
            ip2.SetNeighbour(ip1, ip3);
            ip3.SetNeighbour(ip2, ip4);
            ip4.SetNeighbour(ip3, ip5);
            ip5.SetNeighbour(ip4, ip6);
            ip6.SetNeighbour(ip5, ip7);
            ip7.SetNeighbour(ip6, ip8);
            ip8.SetNeighbour(ip7, ip9);
            ip9.SetNeighbour(ip8, ip10);
            ip10.SetNeighbour(ip9, ip11);
            ip11.SetNeighbour(ip10, ip12);
            ip12.SetNeighbour(ip11, ip13);
            ip13.SetNeighbour(ip12, ip14);
            ip14.SetNeighbour(ip13, ip15);
            ip15.SetNeighbour(ip14, ip16);
            ip16.SetNeighbour(ip15, ip17);
            ip17.SetNeighbour(ip16, ip18);
            ip18.SetNeighbour(ip17, ip19);
            ip18.SetNeighbour(ip17, ip19);
            ip19.SetNeighbour(ip18, ip20);
            ip20.SetNeighbour(ip19, ip21);
            ip21.SetNeighbour(ip20, ip22);
            ip22.SetNeighbour(ip21, ip23);
            ip23.SetNeighbour(ip22, ip24);
            ip24.SetNeighbour(ip23, ip25);
            ip25.SetNeighbour(ip24, ip26);
            ip26.SetNeighbour(ip25, ip27);
            ip27.SetNeighbour(ip26, ip28);
            ip28.SetNeighbour(ip27, ip29);
            ip29.SetNeighbour(ip28, ip30);
            ip30.SetNeighbour(ip29, ip31);
            ip31.SetNeighbour(ip30, ip32);
            ip32.SetNeighbour(ip31, null);

            // Focus events are added with AddHandler so that those routed through this control
            // also reach the border handlers.
            this.AddHandler(FocusManager.GotFocusEvent, new RoutedEventHandler(GotFocustEventHandler));
            this.AddHandler(FocusManager.LostFocusEvent, new RoutedEventHandler(LostFocustEventHandler));
        }

        /// <summary>
        /// Removes the focus border and writes the 32 fields back into Text as comma-separated
        /// pairs, with any empty field written as "00". For example, fields "1A", then "", then all
        /// "00" give "1A,00,00,...". Field text is copied as is, so this direction does no
        /// validation.
        /// </summary>
        private void LostFocustEventHandler(object sender, RoutedEventArgs e)
        {
            BoderMacControl.BorderThickness = new Thickness(0);
            BoderMacControl.BorderBrush = new SolidColorBrush(Colors.Gray);

            // Setting Text fires TextChangedCallback synchronously; with the flag set,
            // OnMacTextChanged returns at once, so the fields are not reparsed and rewritten while
            // their own value is stored. The flag is cleared right after so that later outside
            // changes to Text update the fields again.
            _isInerSet = true;
            this.Text = (string.IsNullOrEmpty(ip1.Text) ? "00" : ip1.Text) + "," +
                        (string.IsNullOrEmpty(ip2.Text) ? "00" : ip2.Text) + "," +
                        (string.IsNullOrEmpty(ip3.Text) ? "00" : ip3.Text) + "," +
                        (string.IsNullOrEmpty(ip4.Text) ? "00" : ip4.Text) + "," +
                        (string.IsNullOrEmpty(ip5.Text) ? "00" : ip5.Text) + "," +
                        (string.IsNullOrEmpty(ip6.Text) ? "00" : ip6.Text) + "," +
                        (string.IsNullOrEmpty(ip7.Text) ? "00" : ip7.Text) + "," +
                        (string.IsNullOrEmpty(ip8.Text) ? "00" : ip8.Text) + "," +
                        (string.IsNullOrEmpty(ip9.Text) ? "00" : ip9.Text) + "," +
                        (string.IsNullOrEmpty(ip10.Text) ? "00" : ip10.Text) + "," +
                        (string.IsNullOrEmpty(ip11.Text) ? "00" : ip11.Text) + "," +
                        (string.IsNullOrEmpty(ip12.Text) ? "00" : ip12.Text) + "," +
                        (string.IsNullOrEmpty(ip13.Text) ? "00" : ip13.Text) + "," +
                        (string.IsNullOrEmpty(ip14.Text) ? "00" : ip14.Text) + "," +
                        (string.IsNullOrEmpty(ip15.Text) ? "00" : ip15.Text) + "," +
                        (string.IsNullOrEmpty(ip16.Text) ? "00" : ip16.Text) + "," +
                        (string.IsNullOrEmpty(ip17.Text) ? "00" : ip17.Text) + "," +
                        (string.IsNullOrEmpty(ip18.Text) ? "00" : ip18.Text) + "," +
                        (string.IsNullOrEmpty(ip19.Text) ? "00" : ip19.Text) + "," +
                        (string.IsNullOrEmpty(ip20.Text) ? "00" : ip20.Text) + "," +
                        (string.IsNullOrEmpty(ip21.Text) ? "00" : ip21.Text) + "," +
                        (string.IsNullOrEmpty(ip22.Text) ? "00" : ip22.Text) + "," +
                        (string.IsNullOrEmpty(ip23.Text) ? "00" : ip23.Text) + "," +
                        (string.IsNullOrEmpty(ip24.Text) ? "00" : ip24.Text) + "," +
                        (string.IsNullOrEmpty(ip25.Text) ? "00" : ip25.Text) + "," +
                        (string.IsNullOrEmpty(ip26.Text) ? "00" : ip26.Text) + "," +
                        (string.IsNullOrEmpty(ip27.Text) ? "00" : ip27.Text) + "," +
                        (string.IsNullOrEmpty(ip28.Text) ? "00" : ip28.Text) + "," +
                        (string.IsNullOrEmpty(ip29.Text) ? "00" : ip29.Text) + "," +
                        (string.IsNullOrEmpty(ip30.Text) ? "00" : ip30.Text) + "," +
                        (string.IsNullOrEmpty(ip31.Text) ? "00" : ip31.Text) + "," +
                        (string.IsNullOrEmpty(ip32.Text) ? "00" : ip32.Text);
            _isInerSet = false;
        }

        /// <summary>
        /// Shows a one-pixel black border while focus is inside the control; LostFocustEventHandler
        /// restores zero thickness and gray.
        /// </summary>
        private void GotFocustEventHandler(object sender, RoutedEventArgs e)
        {
            BoderMacControl.BorderThickness = new Thickness(1);
            BoderMacControl.BorderBrush = new SolidColorBrush(Colors.Black);
        }

        /// <summary>
        /// Handles a paste only when the data offers a string that still contains a comma after
        /// spaces are removed. Such text goes straight into the fields through OnMacTextChanged,
        /// while Text itself is updated later on focus loss. In every case the default paste is
        /// cancelled, so a field never receives the raw clipboard text, and text without a comma is
        /// dropped.
        /// </summary>
        private void OctetStringTextBox_Paste(object sender, DataObjectPastingEventArgs e)
        {
            if(e.DataObject.GetDataPresent(typeof(string)))
            {
                string clipboard = e.DataObject.GetData(typeof(string)).ToString().Replace(" ", "");
                if(clipboard != null && clipboard.Contains(','))
                {
                    // Cleared first so that OnMacTextChanged does not return early.
                    _isInerSet = false;
                    this.OnMacTextChanged(null, clipboard);
                    _isInerSet = true;
                }
            }
            e.CancelCommand();
        }

        private void OctetStringTextBox_Copy(object sender, DataObjectCopyingEventArgs e)
        {
        }

        /// <summary>
        /// When true, OnMacTextChanged ignores changes to Text; LostFocustEventHandler sets it
        /// while writing the fields back into Text.
        /// </summary>
        private bool _isInerSet = false;

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Registered with an empty default and two-way binding by default, so a bound source
        /// receives the joined value each time focus leaves the control; every change calls
        /// TextChangedCallback.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
                     "Text",
                     typeof(string),
                     typeof(OctetStringBox),
                     new FrameworkPropertyMetadata(
                         "",
                         new PropertyChangedCallback(TextChangedCallback))
                     {
                         BindsTwoWayByDefault = true
                     }
                 );
        /// <summary>
        /// Forwards the old and new values to the instance; the as-cast with the null check skips
        /// any sender that is not an OctetStringBox.
        /// </summary>
        private static void TextChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            OctetStringBox cmd = sender as OctetStringBox;
            if (cmd != null)
            {
                cmd.OnMacTextChanged((string)e.OldValue, (string)e.NewValue);
            }
        }

        /// <summary>
        /// Spreads newValue over the 32 fields unless _isInerSet is true. The value is upper-cased
        /// and split on commas. Null is treated as empty, which yields one empty piece and so 32
        /// fields of "00".
        /// </summary>
        protected void OnMacTextChanged(string oldValue, string newValue)
        {
            if(_isInerSet) return;

            string[] resultStrings = (newValue ?? "").ToUpper().Split(',');
            // Validation runs only when there are exactly 32 pieces. The pattern is not anchored,
            // so a piece passes if it contains any two hex digits: "1AB" is kept whole, while "G1"
            // or a single "A" becomes "00". With fewer or more pieces nothing is checked.
            if(resultStrings.Length == 32)
            {
                for(int i = 0; i < resultStrings.Length; i++)
                {
                    if (!Regex.IsMatch(resultStrings[i], "[0-9A-F]{2}"))
                    {
                        resultStrings[i] = "00";
                    }
                }
            }
            // Fewer than 32 pieces are padded with null entries, which the assignments below turn
            // into "00". For "1,2,3" the fields become "01", "02", "03" and then 29 of "00".
            // Pieces past the 32nd are never read.
            if (resultStrings.Length < 32) Array.Resize(ref resultStrings, 32);
            // Empty pieces become "00" and a one-character piece is left-padded, so "A" shows as
            // "0A"; longer pieces are assigned unchanged.
            ip1.Text = string.IsNullOrEmpty(resultStrings[0]) ? "00" : resultStrings[0].PadLeft(2, '0');
            ip2.Text = string.IsNullOrEmpty(resultStrings[1]) ? "00" : resultStrings[1].PadLeft(2, '0');
            ip3.Text = string.IsNullOrEmpty(resultStrings[2]) ? "00" : resultStrings[2].PadLeft(2, '0');
            ip4.Text = string.IsNullOrEmpty(resultStrings[3]) ? "00" : resultStrings[3].PadLeft(2, '0');
            ip5.Text = string.IsNullOrEmpty(resultStrings[4]) ? "00" : resultStrings[4].PadLeft(2, '0');
            ip6.Text = string.IsNullOrEmpty(resultStrings[5]) ? "00" : resultStrings[5].PadLeft(2, '0');
            ip7.Text = string.IsNullOrEmpty(resultStrings[6]) ? "00" : resultStrings[6].PadLeft(2, '0');
            ip8.Text = string.IsNullOrEmpty(resultStrings[7]) ? "00" : resultStrings[7].PadLeft(2, '0');
            ip9.Text = string.IsNullOrEmpty(resultStrings[8]) ? "00" : resultStrings[8].PadLeft(2, '0');
            ip10.Text = string.IsNullOrEmpty(resultStrings[9]) ? "00" : resultStrings[9].PadLeft(2, '0');
            ip11.Text = string.IsNullOrEmpty(resultStrings[10]) ? "00" : resultStrings[10].PadLeft(2, '0');
            ip12.Text = string.IsNullOrEmpty(resultStrings[11]) ? "00" : resultStrings[11].PadLeft(2, '0');
            ip13.Text = string.IsNullOrEmpty(resultStrings[12]) ? "00" : resultStrings[12].PadLeft(2, '0');
            ip14.Text = string.IsNullOrEmpty(resultStrings[13]) ? "00" : resultStrings[13].PadLeft(2, '0');
            ip15.Text = string.IsNullOrEmpty(resultStrings[14]) ? "00" : resultStrings[14].PadLeft(2, '0');
            ip16.Text = string.IsNullOrEmpty(resultStrings[15]) ? "00" : resultStrings[15].PadLeft(2, '0');
            ip17.Text = string.IsNullOrEmpty(resultStrings[16]) ? "00" : resultStrings[16].PadLeft(2, '0');
            ip18.Text = string.IsNullOrEmpty(resultStrings[17]) ? "00" : resultStrings[17].PadLeft(2, '0');
            ip19.Text = string.IsNullOrEmpty(resultStrings[18]) ? "00" : resultStrings[18].PadLeft(2, '0');
            ip20.Text = string.IsNullOrEmpty(resultStrings[19]) ? "00" : resultStrings[19].PadLeft(2, '0');
            ip21.Text = string.IsNullOrEmpty(resultStrings[20]) ? "00" : resultStrings[20].PadLeft(2, '0');
            ip22.Text = string.IsNullOrEmpty(resultStrings[21]) ? "00" : resultStrings[21].PadLeft(2, '0');
            ip23.Text = string.IsNullOrEmpty(resultStrings[22]) ? "00" : resultStrings[22].PadLeft(2, '0');
            ip24.Text = string.IsNullOrEmpty(resultStrings[23]) ? "00" : resultStrings[23].PadLeft(2, '0');
            ip25.Text = string.IsNullOrEmpty(resultStrings[24]) ? "00" : resultStrings[24].PadLeft(2, '0');
            ip26.Text = string.IsNullOrEmpty(resultStrings[25]) ? "00" : resultStrings[25].PadLeft(2, '0');
            ip27.Text = string.IsNullOrEmpty(resultStrings[26]) ? "00" : resultStrings[26].PadLeft(2, '0');
            ip28.Text = string.IsNullOrEmpty(resultStrings[27]) ? "00" : resultStrings[27].PadLeft(2, '0');
            ip29.Text = string.IsNullOrEmpty(resultStrings[28]) ? "00" : resultStrings[28].PadLeft(2, '0');
            ip30.Text = string.IsNullOrEmpty(resultStrings[29]) ? "00" : resultStrings[29].PadLeft(2, '0');
            ip31.Text = string.IsNullOrEmpty(resultStrings[30]) ? "00" : resultStrings[30].PadLeft(2, '0');
            ip32.Text = string.IsNullOrEmpty(resultStrings[31]) ? "00" : resultStrings[31].PadLeft(2, '0');
        }
    }
}
