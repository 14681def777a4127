using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;

namespace GSDPro
{
    /// <summary>
    /// Root of a device description file (.gsd), read with XmlSerializer.
    /// </summary>
    [XmlRoot("ISO15745Profile")]
    public class ISO15745Profile
    {
        public ProfileBody ProfileBody { get; set; } = new ProfileBody();

        public string GetTextByTextID(string textId)
        {
            TextItem text = ProfileBody.ApplicationProcess.ExternalTextList.PrimaryLanguage
                .FirstOrDefault(t => t.TextId == textId);
            return text == null ? textId : text.Value;
        }

        /// <summary>
        /// Text of a device error code, or fallback when the loaded description has none.
        /// </summary>
        public string GetErrorTextByErrorTypeUInt(uint errorType, string fallback)
        {
            ErrorTypeItem item = ProfileBody.ApplicationProcess.ErrorTypeList
                .FirstOrDefault(e => ParseCode(e.ErrorType) == errorType);
            return item == null ? fallback : GetTextByTextID(item.TextId);
        }

        /// <summary>
        /// The same lookup for a code given as four bytes, most significant first.
        /// </summary>
        public string GetErrorTextByErrorType(byte[] bigEndianCode, string fallback)
        {
            return GetErrorTextByErrorTypeUInt((uint)(bigEndianCode[0] << 24 | bigEndianCode[1] << 16 | bigEndianCode[2] << 8 | bigEndianCode[3]), fallback);
        }

        private static uint? ParseCode(string text)
        {
            string hex = text?.Trim();
            if (hex != null && hex.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                hex = hex.Substring(2);
            }
            uint code;
            return uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code) ? code : (uint?)null;
        }
    }

    public class ProfileBody
    {
        public ApplicationProcess ApplicationProcess { get; set; } = new ApplicationProcess();
    }

    public class ApplicationProcess
    {
        [XmlArrayItem("ErrorTypeItem")]
        public List<ErrorTypeItem> ErrorTypeList { get; set; } = new List<ErrorTypeItem>();

        public ExternalTextList ExternalTextList { get; set; } = new ExternalTextList();
    }

    public class ErrorTypeItem
    {
        /// <summary>
        /// The code as hex text, e.g. 0x00000041.
        /// </summary>
        [XmlAttribute]
        public string ErrorType { get; set; }

        [XmlAttribute]
        public string TextId { get; set; }
    }

    public class ExternalTextList
    {
        [XmlArrayItem("Text")]
        public List<TextItem> PrimaryLanguage { get; set; } = new List<TextItem>();
    }

    public class TextItem
    {
        [XmlAttribute]
        public string TextId { get; set; }

        [XmlAttribute]
        public string Value { get; set; }
    }
}
