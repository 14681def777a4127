/*
 * Three public text fields, with a hex format set at construction.
 */
using System.Windows;
using GalaSoft.MvvmLight;

namespace RenveLix.Model
{
    public class HexLengthAndDatasText:ObservableObject
    {
        public string DatasText;
        public string HexFormat;
        public string HexLengthDatasTextDataType;

        public HexLengthAndDatasText()
        {
            // X2 renders a byte as at least two uppercase hex digits: 10 becomes 0A.
            HexFormat = "X2";
        }
    }
}
