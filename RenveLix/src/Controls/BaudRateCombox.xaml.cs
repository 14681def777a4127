/*
 * User control that offers a fixed choice of two baud rates, 115200 and 2000000. The chosen value
 * is exposed as the SelectBaudRate property, which binds two-way and defaults to 2000000.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace RenveLix.Controls
{
    /// <summary>
    /// Interaction logic for BaudRateCombox.xaml
    /// </summary>
    public partial class BaudRateCombox : UserControl
    {
        private List<int> BaudRates = new List<int>();

        public static readonly DependencyProperty SelectBaudRateProperty =
        DependencyProperty.Register("SelectBaudRate", typeof(int), typeof(BaudRateCombox), new FrameworkPropertyMetadata(2000000) { BindsTwoWayByDefault = true });

        public BaudRateCombox()
        {
            InitializeComponent();
            UpdateBaudRate();
            // The list is filled before it is assigned, because a List<int> sends no change
            // notifications, so later edits to BaudRates would not refresh the dropdown.
            SelectBaudRateValue.ItemsSource = BaudRates;
        }
        /// <summary>
        /// Updates the baud rate.
        /// </summary>
        private void UpdateBaudRate()
        {
            BaudRates.Clear();
            BaudRates.Add(115200);
            BaudRates.Add(2000000);
        }
        /// <summary>
        /// Input range 115200 2000000
        /// </summary>
        public int SelectBaudRate
        {
            get { return (int)GetValue(SelectBaudRateProperty); }
            set { SetValue(SelectBaudRateProperty, value); }
        }
    }
}
