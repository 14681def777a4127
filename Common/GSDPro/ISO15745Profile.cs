/*
 * Looks up items of a loaded device description by ID text or by numeric code, and turns text IDs
 * into display text. Codes in the file are hex strings that ParseCode turns into numbers, so both
 * 0x00001001 and 1001 match 4097. A code that does not parse becomes null, and null never equals a
 * uint. Each lookup returns the first match in file order; with no match it returns null, the text
 * ID itself, or the caller's fallback.
 */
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
            // A linear search of the primary texts; when nothing matches, the ID itself is
            // returned, so a missing text shows as its ID.
            TextItem text = ProfileBody.ApplicationProcess.ExternalTextList.PrimaryLanguage
                .FirstOrDefault(t => t.TextId == textId);
            return text == null ? textId : text.Value;
        }

        /// <summary>
        /// The English text where the file has one, else the primary text.
        /// </summary>
        public string GetEnglishTextByTextID(string textId)
        {
            // Collects the Text elements of every Language whose lang is exactly "en" and takes
            // the first one with this ID.
            TextItem text = ProfileBody.ApplicationProcess.ExternalTextList.Language
                .Where(l => l.Lang == "en").SelectMany(l => l.Text).FirstOrDefault(t => t.TextId == textId);
            return text == null ? GetTextByTextID(textId) : text.Value;
        }

        public DeviceAccessPointItem FindDeviceAccessPointItem(uint moduleIdentNumber)
        {
            return ProfileBody.ApplicationProcess.DeviceAccessPointList
                .FirstOrDefault(d => ParseCode(d.ModuleIdentNumber) == moduleIdentNumber);
        }

        public ModuleItem FindModuleItem(uint moduleIdentNumber)
        {
            return ProfileBody.ApplicationProcess.ModuleList
                .FirstOrDefault(m => ParseCode(m.ModuleIdentNumber) == moduleIdentNumber);
        }

        public SubmoduleItem FindSubModuleItem(string id)
        {
            return ProfileBody.ApplicationProcess.SubmoduleList.FirstOrDefault(s => s.ID == id);
        }

        /// <summary>
        /// The submodule of the given ident number among those the module may take.
        /// </summary>
        public SubmoduleItem FindSubmoduleItem(uint moduleIdentNumber, uint submoduleIdentNumber)
        {
            ModuleItem module = FindModuleItem(moduleIdentNumber);
            if (module == null)
            {
                return null;
            }
            // Resolves each submodule target of the module by ID, drops targets that resolve to
            // nothing, and returns the first submodule whose parsed ident number equals
            // submoduleIdentNumber.
            return module.UseableSubmodules.Select(u => FindSubModuleItem(u.SubmoduleItemTarget))
                .FirstOrDefault(s => s != null && ParseCode(s.SubmoduleIdentNumber) == submoduleIdentNumber);
        }

        public ArrayItem FindArrayItem(string id)
        {
            return ProfileBody.ApplicationProcess.ArrayList.FirstOrDefault(a => a.ID == id);
        }

        public StructItem FindStructItem(string id)
        {
            return ProfileBody.ApplicationProcess.StructList.FirstOrDefault(a => a.ID == id);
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
            // Reads the first four bytes as big-endian, so the array needs at least four; for
            // example 00 00 00 41 gives 0x41, which is 65.
            return GetErrorTextByErrorTypeUInt((uint)(bigEndianCode[0] << 24 | bigEndianCode[1] << 16 | bigEndianCode[2] << 8 | bigEndianCode[3]), fallback);
        }

        private static uint? ParseCode(string text)
        {
            // Trims the text and strips a 0x or 0X prefix first, because HexNumber parsing accepts
            // no prefix; " 0x0041 " gives 65, "0xG1" gives null, and null input gives null.
            string hex = text?.Trim();
            if (hex != null && hex.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                hex = hex.Substring(2);
            }
            uint code;
            return uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code) ? code : (uint?)null;
        }
    }
}
