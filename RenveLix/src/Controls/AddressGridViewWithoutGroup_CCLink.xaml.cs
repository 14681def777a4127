/*
 * Lets the user show four address columns of the dgAddress grid (input bit, output bit, input word
 * and output word) in Oct, Dec or Hex. Each combo box's Loaded handler adds the three choices and
 * preselects the format stored in a static ExportAddressFormat field. Setting that selection
 * raises SelectionChanged when the stored string matches an entry. The SelectionChanged handler
 * rebuilds the column's one-way binding with a converter for the chosen format, refreshes the
 * grid, and writes the choice back to the same static field, which is shared with other code.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using RenveLix.Model;
using RenveLix.View.Converter;

namespace RenveLix.Controls
{
    /// <summary>
    /// Interaction logic for AddressGridViewWithoutGroup_CCLink.xaml
    /// </summary>
    public partial class AddressGridViewWithoutGroup_CcLink
    {
        public AddressGridViewWithoutGroup_CcLink()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Changes how the InputBit column is displayed and records the chosen format.
        /// </summary>
        private void CbInput_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string combo = ((ComboBox)sender).SelectedItem.ToString();
            if (!string.IsNullOrEmpty(combo))
            {
                var header = this.InputHeader;

                // The path stays on the address property for every choice; only the converter
                // changes how the value is shown.
                var binding = new Binding()
                {
                    Path = new PropertyPath(nameof(AddressItem.InputBit)),
                    Mode = System.Windows.Data.BindingMode.OneWay,

                };

                // Matching is exact and case-sensitive, so only "Oct" and "Dec" pick their
                // converters. Any other string, including "Hex", falls through to the hex
                // converter.
                if (combo.Equals("Oct"))
                    binding.Converter = new OCTFormatConverter();
                else if (combo.Equals("Dec"))
                    binding.Converter = new DecimalFormatConverter();
                else
                    binding.Converter = new HexFormatConverter();

                // Assigning a new Binding object to the column swaps the converter without
                // changing the source property.
                header.Binding = binding;
                // Regenerates the rows so that cells already shown are redrawn through the new
                // converter.
                dgAddress.Items.Refresh();
                // The matching Loaded handler reads this field to restore the selection the next
                // time the control loads.
                ExportAddressFormat._inputBit = combo;
            }
        }
        /// <summary>
        /// Works like the input-bit handler, but for the OutputBit column and the _outputBit
        /// setting.
        /// </summary>
        private void CbOutput_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string combo = ((ComboBox)sender).SelectedItem.ToString();
            if (!string.IsNullOrEmpty(combo))
            {
                var header = this.OutputHeader;

                var binding = new Binding()
                {
                    Path = new PropertyPath(nameof(AddressItem.OutputBit)),
                    Mode = System.Windows.Data.BindingMode.OneWay,

                };

                if (combo.Equals("Oct"))
                    binding.Converter = new OCTFormatConverter();

                else if (combo.Equals("Dec"))
                    binding.Converter = new DecimalFormatConverter();
                else
                    binding.Converter = new HexFormatConverter();

                header.Binding = binding;
                dgAddress.Items.Refresh();   // header 표시형식 변경
                ExportAddressFormat._outputBit = combo;
            }
        }
        /// <summary>
        /// Works like the input-bit handler, but for the InputWord column and the _inputWord
        /// setting.
        /// </summary>
        private void CbIW_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string combo = ((ComboBox)sender).SelectedItem.ToString();
            if (!string.IsNullOrEmpty(combo))
            {
                var header = this.IWHeader;

                var binding = new Binding()
                {
                    Path = new PropertyPath(nameof(AddressItem.InputWord)),
                    Mode = System.Windows.Data.BindingMode.OneWay,

                };

                if (combo.Equals("Oct"))
                    binding.Converter = new OCTFormatConverter();
                else if (combo.Equals("Dec"))
                    binding.Converter = new DecimalFormatConverter();
                else
                    binding.Converter = new HexFormatConverter();

                header.Binding = binding;
                dgAddress.Items.Refresh();   // header 표시형식 변경
                ExportAddressFormat._inputWord = combo;
            }
        }
        /// <summary>
        /// Works like the input-bit handler, but for the OutputWord column and the _outputWord
        /// setting.
        /// </summary>
        private void CbOW_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string combo = ((ComboBox)sender).SelectedItem.ToString();
            if (!string.IsNullOrEmpty(combo))
            {
                var header = this.OWHeader;

                var binding = new Binding()
                {
                    Path = new PropertyPath(nameof(AddressItem.OutputWord)),
                    Mode = System.Windows.Data.BindingMode.OneWay,

                };

                if (combo.Equals("Oct"))
                    binding.Converter = new OCTFormatConverter();
                else if (combo.Equals("Dec"))
                    binding.Converter = new DecimalFormatConverter();
                else
                    binding.Converter = new HexFormatConverter();

                header.Binding = binding;
                dgAddress.Items.Refresh();   // header 표시형식 변경
                ExportAddressFormat._outputWord = combo;
            }
        }

        /// <summary>
        /// Fills the combo box with the three formats, then selects the saved one. If the saved
        /// string is one of the three entries, the selection change runs CbInput_SelectionChanged,
        /// which applies the matching converter. If it is not, the combo box keeps no selection.
        /// </summary>
        private void CbInput_Loaded(object sender, RoutedEventArgs e)
        {
            var cmb = sender as ComboBox;
            cmb.Items.Add("Oct");
            cmb.Items.Add("Dec");
            cmb.Items.Add("Hex");
            cmb.SelectedItem = ExportAddressFormat._inputBit;
        }
        /// <summary>
        /// Same as CbInput_Loaded, using _outputBit, so CbOutput_SelectionChanged applies the saved
        /// format.
        /// </summary>
        private void CbOutput_Loaded(object sender, RoutedEventArgs e)
        {
            var cmb = sender as ComboBox;
            cmb.Items.Add("Oct");
            cmb.Items.Add("Dec");
            cmb.Items.Add("Hex");
            cmb.SelectedItem = ExportAddressFormat._outputBit;
        }
        /// <summary>
        /// Same as CbInput_Loaded, using _inputWord, so CbIW_SelectionChanged applies the saved
        /// format.
        /// </summary>
        private void CbIW_Loaded(object sender, RoutedEventArgs e)
        {
            var cmb = sender as ComboBox;
            cmb.Items.Add("Oct");
            cmb.Items.Add("Dec");
            cmb.Items.Add("Hex");
            cmb.SelectedItem = ExportAddressFormat._inputWord;
        }
        /// <summary>
        /// Same as CbInput_Loaded, using _outputWord, so CbOW_SelectionChanged applies the saved
        /// format.
        /// </summary>
        private void CbOW_Loaded(object sender, RoutedEventArgs e)
        {
            var cmb = sender as ComboBox;
            cmb.Items.Add("Oct");
            cmb.Items.Add("Dec");
            cmb.Items.Add("Hex");
            cmb.SelectedItem = ExportAddressFormat._outputWord;
        }

    }

}
