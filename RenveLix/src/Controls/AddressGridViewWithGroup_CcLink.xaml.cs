/*
 * Lets the user pick Hex, Dec or Oct display for four columns of the dgAddress grid: input bit,
 * output bit, input word and output word. Each combo box is filled with the three choices when it
 * loads and preselects the value held in a static field of ExportAddressFormat. Changing a
 * selection builds a one-way binding with a format converter and installs it on the matching
 * column. It then refreshes the grid's view so existing rows redraw, and writes the choice back to
 * the same static field so it outlives this control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using RenveLix.View.Converter;
using RenveLix.Model;

namespace RenveLix.Controls
{
    /// <summary>
    /// AddressGridViewWithGroup_CcLink.xaml 的互動邏輯
    /// </summary>
    public partial class AddressGridViewWithGroup_CcLink : UserControl
    {
        public AddressGridViewWithGroup_CcLink()
        {
            InitializeComponent();
        }

        private void CbInput_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Items are the strings added in the Loaded handlers, so this yields "Hex", "Dec" or
            // "Oct".
            var selectValue = ((ComboBox)sender).SelectedItem.ToString();
            if (!string.IsNullOrEmpty(selectValue))
            {
                var binding = new System.Windows.Data.Binding()
                {
                    Path = new PropertyPath("InputBit"),
                    Mode = System.Windows.Data.BindingMode.OneWay
                };
                // Only "Oct" and "Dec" are matched exactly; "Hex" and any other string fall
                // through to the hex converter.
                if (selectValue.Equals("Oct"))
                    binding.Converter = new OCTFormatConverter();
                else if (selectValue.Equals("Dec"))
                    binding.Converter = new DecimalFormatConverter();
                else
                    binding.Converter = new HexFormatConverter();
                // Swapping the column's binding changes the converter used for every row's
                // InputBit cell.
                InputHeader.Binding = binding;

                ((System.Windows.Data.CollectionView)dgAddress.Items).Refresh();

                // Kept in a static field so the choice outlives this control; CbInput_Loaded reads
                // it back.
                ExportAddressFormat._inputBit = selectValue;
            }
        }

        /// <summary>
        /// Same steps as CbInput_SelectionChanged, applied to the OutputBit property, the
        /// OutputHeader column and _outputBit.
        /// </summary>
        private void CbOutput_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectValue = ((ComboBox)sender).SelectedItem.ToString();
            if (!string.IsNullOrEmpty(selectValue))
            {
                var binding = new System.Windows.Data.Binding()
                {
                    Path = new PropertyPath("OutputBit"),
                    Mode = System.Windows.Data.BindingMode.OneWay
                };
                if (selectValue.Equals("Oct"))
                    binding.Converter = new OCTFormatConverter();
                else if (selectValue.Equals("Dec"))
                    binding.Converter = new DecimalFormatConverter();
                else
                    binding.Converter = new HexFormatConverter();
                OutputHeader.Binding = binding;

                ((System.Windows.Data.CollectionView)dgAddress.Items).Refresh();

                ExportAddressFormat._outputBit = selectValue;
            }
        }

        /// <summary>
        /// Same steps for the InputWord property, the IWHeader column and _inputWord.
        /// </summary>
        private void CbIW_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectValue = ((ComboBox)sender).SelectedItem.ToString();
            if (!string.IsNullOrEmpty(selectValue))
            {
                var binding = new System.Windows.Data.Binding()
                {
                    Path = new PropertyPath("InputWord"),
                    Mode = System.Windows.Data.BindingMode.OneWay
                };
                if (selectValue.Equals("Oct"))
                    binding.Converter = new OCTFormatConverter();
                else if (selectValue.Equals("Dec"))
                    binding.Converter = new DecimalFormatConverter();
                else
                    binding.Converter = new HexFormatConverter();
                IWHeader.Binding = binding;

                ((System.Windows.Data.CollectionView)dgAddress.Items).Refresh();

                ExportAddressFormat._inputWord = selectValue;
            }
        }

        /// <summary>
        /// Same steps for the OutputWord property, the OWHeader column and _outputWord.
        /// </summary>
        private void CbOW_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectValue = ((ComboBox)sender).SelectedItem.ToString();
            if (!string.IsNullOrEmpty(selectValue))
            {
                var binding = new System.Windows.Data.Binding()
                {
                    Path = new PropertyPath("OutputWord"),
                    Mode = System.Windows.Data.BindingMode.OneWay
                };
                if (selectValue.Equals("Oct"))
                    binding.Converter = new OCTFormatConverter();
                else if (selectValue.Equals("Dec"))
                    binding.Converter = new DecimalFormatConverter();
                else
                    binding.Converter = new HexFormatConverter();
                OWHeader.Binding = binding;

                ((System.Windows.Data.CollectionView)dgAddress.Items).Refresh();
                ExportAddressFormat._outputWord = selectValue;
            }
        }

        /// <summary>
        /// The three choices must be added before SelectedItem is set, because a selection only
        /// takes effect when it matches an existing item; when it matches, setting it raises
        /// CbInput_SelectionChanged, which installs the converter for the stored base.
        /// </summary>
        private void CbInput_Loaded(object sender, RoutedEventArgs e)
        {
            var cb = sender as ComboBox;
            cb.Items.Add("Hex");
            cb.Items.Add("Dec");
            cb.Items.Add("Oct");
            cb.SelectedItem = ExportAddressFormat._inputBit;
        }

        /// <summary>
        /// Same as CbInput_Loaded, restoring _outputBit and triggering CbOutput_SelectionChanged.
        /// </summary>
        private void CbOutput_Loaded(object sender, RoutedEventArgs e)
        {
            var cb = sender as ComboBox;
            cb.Items.Add("Hex");
            cb.Items.Add("Dec");
            cb.Items.Add("Oct");
            cb.SelectedItem = ExportAddressFormat._outputBit;
        }

        /// <summary>
        /// Same as CbInput_Loaded for _inputWord and CbIW_SelectionChanged.
        /// </summary>
        private void CbIW_Loaded(object sender, RoutedEventArgs e)
        {
            var cb = sender as ComboBox;
            cb.Items.Add("Hex");
            cb.Items.Add("Dec");
            cb.Items.Add("Oct");
            cb.SelectedItem = ExportAddressFormat._inputWord;
        }

        /// <summary>
        /// Same as CbInput_Loaded for _outputWord and CbOW_SelectionChanged.
        /// </summary>
        private void CbOW_Loaded(object sender, RoutedEventArgs e)
        {
            var cb = sender as ComboBox;
            cb.Items.Add("Hex");
            cb.Items.Add("Dec");
            cb.Items.Add("Oct");
            cb.SelectedItem = ExportAddressFormat._outputWord;
        }
    }
}
