/*
 * Classes that XmlSerializer fills from a device description. A body holds one application
 * process, whose lists carry couplers, modules, submodules, value sets, categories, array and
 * struct types, error codes and texts. Couplers and modules name the modules and submodules they
 * accept through the ...Ref classes, by ID text with the allowed slots or subslots. ModuleInfo
 * gives names as text IDs and releases as value strings, while IOData and RecordDataList describe
 * a submodule's data and parameter records. List properties start as empty lists, so an absent
 * element leaves an empty list instead of null; RecordDataList is the one list without an
 * initializer.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GSDPro
{
    /// <summary>
    /// Matches the ProfileBody element. ApplicationProcess starts non-null, so lookups on a profile
    /// read from no file search empty lists.
    /// </summary>
    public class ProfileBody
    {
        public ApplicationProcess ApplicationProcess { get; set; } = new ApplicationProcess();
    }

    /// <summary>
    /// The lists of a device description: couplers, modules, submodules, values, categories,
    /// error codes and texts.
    /// </summary>
    public class ApplicationProcess
    {
        /// <summary>
        /// XmlArrayItem wraps each list in one element named after the property, holding children
        /// with the given name; the lists below follow the same pattern.
        /// </summary>
        [XmlArrayItem("DeviceAccessPointItem")]
        public List<DeviceAccessPointItem> DeviceAccessPointList { get; set; } = new List<DeviceAccessPointItem>();

        [XmlArrayItem("ModuleItem")]
        public List<ModuleItem> ModuleList { get; set; } = new List<ModuleItem>();

        [XmlArrayItem("SubmoduleItem")]
        public List<SubmoduleItem> SubmoduleList { get; set; } = new List<SubmoduleItem>();

        [XmlArrayItem("ValueItem")]
        public List<ValueItem> ValueList { get; set; } = new List<ValueItem>();

        [XmlArrayItem("CategoryItem")]
        public List<CategoryItem> CategoryList { get; set; } = new List<CategoryItem>();

        [XmlArrayItem("ArrayItem")]
        public List<ArrayItem> ArrayList { get; set; } = new List<ArrayItem>();

        [XmlArrayItem("StructItem")]
        public List<StructItem> StructList { get; set; } = new List<StructItem>();

        [XmlArrayItem("ErrorTypeItem")]
        public List<ErrorTypeItem> ErrorTypeList { get; set; } = new List<ErrorTypeItem>();

        /// <summary>
        /// This is a nested object, not an array, holding the primary texts and the texts for
        /// further languages.
        /// </summary>
        public ExternalTextList ExternalTextList { get; set; } = new ExternalTextList();
    }

    /// <summary>
    /// A coupler.
    /// </summary>
    public class DeviceAccessPointItem
    {
        [XmlAttribute]
        public string ID { get; set; }

        /// <summary>
        /// The coupler's ID as hex text, e.g. 0x00001001.
        /// </summary>
        [XmlAttribute]
        public string ModuleIdentNumber { get; set; }

        [XmlAttribute]
        public byte MinDeviceInterval { get; set; }

        [XmlAttribute]
        public string Device_Version { get; set; }

        public ModuleInfo ModuleInfo { get; set; }

        /// <summary>
        /// The coupler's own data, in the same form that a module uses for its own.
        /// </summary>
        [XmlArrayItem("VirtualSubmoduleItem")]
        public List<VirtualSubmoduleItem> VirtualSubmoduleList { get; set; } = new List<VirtualSubmoduleItem>();

        /// <summary>
        /// The modules this coupler accepts, each named by ID text with the slots allowed for it.
        /// </summary>
        [XmlArrayItem("ModuleItemRef")]
        public List<UseableModuleItemRef> UseableModules { get; set; } = new List<UseableModuleItemRef>();
    }

    public class UseableModuleItemRef
    {
        [XmlAttribute]
        public string ModuleItemTarget { get; set; }

        /// <summary>
        /// The ID text of the module, as ModuleItemTarget names it.
        /// </summary>
        [XmlAttribute]
        public string ModuleItemId { get; set; }

        /// <summary>
        /// Slots as numbers and ranges, e.g. "1 3-5".
        /// </summary>
        [XmlAttribute]
        public string AllowedInSlots { get; set; }
    }

    /// <summary>
    /// A module from ModuleList. FindModuleItem matches its ModuleIdentNumber, read as hex with or
    /// without a 0x prefix, against a numeric code.
    /// </summary>
    public class ModuleItem
    {
        [XmlAttribute]
        public string ID { get; set; }

        [XmlAttribute]
        public string ModuleIdentNumber { get; set; }

        [XmlAttribute]
        public string ModuleIdentiy { get; set; }

        public ModuleInfo ModuleInfo { get; set; }

        [XmlArrayItem("VirtualSubmoduleItem")]
        public List<VirtualSubmoduleItem> VirtualSubmoduleList { get; set; } = new List<VirtualSubmoduleItem>();

        /// <summary>
        /// FindSubmoduleItem walks these in file order and resolves each SubmoduleItemTarget
        /// against the IDs in SubmoduleList; a target with no match is skipped.
        /// </summary>
        [XmlArrayItem("SubmoduleItemRef")]
        public List<UseableSubmoduleItemRef> UseableSubmodules { get; set; } = new List<UseableSubmoduleItemRef>();
    }

    public class UseableSubmoduleItemRef
    {
        /// <summary>
        /// Compared with SubmoduleItem.ID by exact, case-sensitive string equality.
        /// </summary>
        [XmlAttribute]
        public string SubmoduleItemTarget { get; set; }

        [XmlAttribute]
        public string AllowedInSubslots { get; set; }
    }

    /// <summary>
    /// The data of a module itself (a module's or coupler's own submodule).
    /// </summary>
    public class VirtualSubmoduleItem
    {
        [XmlAttribute]
        public string ID { get; set; }

        /// <summary>
        /// Hex text parsed by ParseCode. A value that does not parse never matches any number.
        /// </summary>
        [XmlAttribute]
        public string SubmoduleIdentNumber { get; set; }

        [XmlAttribute]
        public bool IM5_Supported { get; set; }

        [XmlAttribute]
        public bool MayIssueProcessAlarm { get; set; }

        [XmlAttribute]
        public string Writeable_IM_Records { get; set; }

        public ModuleInfo ModuleInfo { get; set; }

        public VirtualSubmoduleItemIOData IOData { get; set; }

        /// <summary>
        /// Has no initializer, so it is null when the element is absent, unlike the other lists.
        /// </summary>
        [XmlArrayItem("ParameterRecordDataItem")]
        public List<ParameterRecordDataItem> RecordDataList { get; set; }
    }

    /// <summary>
    /// A submodule that can be plugged into a module's subslot.
    /// </summary>
    public class SubmoduleItem : VirtualSubmoduleItem
    {
    }

    public class ModuleInfo
    {
        [XmlAttribute]
        public string CategoryRef { get; set; }

        [XmlAttribute]
        public string SubCategory1Ref { get; set; }

        [XmlAttribute]
        public bool IsBigEndian { get; set; }

        /// <summary>
        /// Set for a module that takes part in the station's function layout and slot count.
        /// </summary>
        [XmlAttribute]
        public bool ConfigConfirm { get; set; }

        [XmlAttribute]
        public bool ConfigTCP { get; set; }

        /// <summary>
        /// PowerConsumption as a number: what the module draws, negative for what it feeds.
        /// </summary>
        [XmlIgnore]
        public int PowerConsumptionInt
        {
            // Without PowerConsumption or its Value, or for text that int.TryParse rejects in the
            // current culture, the result is 0; for example "-150" gives -150, and "1.5" gives 0.
            get
            {
                int power;
                return int.TryParse(PowerConsumption?.Value, out power) ? power : 0;
            }
        }

        [XmlAttribute]
        public int LengthInt { get; set; }

        [XmlAttribute]
        public int WidthInt { get; set; }

        [XmlAttribute]
        public int HeightInt { get; set; }

        /// <summary>
        /// Name, InfoText and Protocol hold text IDs, which GetTextByTextID or
        /// GetEnglishTextByTextID turn into text; the ValueText members below hold literal values.
        /// </summary>
        public TextRef Name { get; set; }

        public TextRef InfoText { get; set; }

        public TextRef Protocol { get; set; }

        public ValueText VendorName { get; set; }

        public ValueText OrderNumber { get; set; }

        public ValueText HardwareRelease { get; set; }

        public ValueText SoftwareRelease { get; set; }

        public ValueText PowerConsumption { get; set; }

        public ValueText Appearance { get; set; }
    }

    public class TextRef
    {
        [XmlAttribute]
        public string TextId { get; set; }
    }

    public class ValueText
    {
        [XmlAttribute]
        public string Value { get; set; }
    }

    /// <summary>
    /// Input and Output stay null when their element is absent.
    /// </summary>
    public class VirtualSubmoduleItemIOData
    {
        public IODataArea Input { get; set; }

        public IODataArea Output { get; set; }
    }

    /// <summary>
    /// The data items of one direction and how many values of each width they take.
    /// </summary>
    public class IODataArea
    {
        /// <summary>
        /// XmlElement lets DataItem elements sit directly inside Input or Output, with no wrapping
        /// list element.
        /// </summary>
        [XmlElement("DataItem")]
        public List<DataItemT> DataItem { get; set; } = new List<DataItemT>();

        [XmlAttribute]
        public uint Data_Len_U8 { get; set; }

        [XmlAttribute]
        public uint Data_Len_U16 { get; set; }

        [XmlAttribute]
        public uint Data_Len_U32 { get; set; }

        [XmlAttribute]
        public uint Data_Len_U64 { get; set; }
    }

    public class DataItemT
    {
        /// <summary>
        /// A DataItemTypeEnum name, or the ID of an array or struct type.
        /// </summary>
        [XmlAttribute]
        public string DataType { get; set; }

        [XmlAttribute]
        public string TextId { get; set; }

        [XmlAttribute]
        public int Number { get; set; }

        [XmlAttribute]
        public bool UseAsBits { get; set; }

        [XmlAttribute]
        public bool InBit { get; set; }

        /// <summary>
        /// When one of these flags is set, DataType names an ID that FindStructItem or
        /// FindArrayItem resolve by exact match.
        /// </summary>
        [XmlAttribute]
        public bool IsStructType { get; set; }

        [XmlAttribute]
        public bool IsArrayType { get; set; }

        [XmlAttribute]
        public bool Subordinate { get; set; }

        /// <summary>
        /// How many values of DataType the item holds; one unless the file says otherwise.
        /// </summary>
        [XmlAttribute]
        public ushort Length { get; set; } = 1;

        /// <summary>
        /// BitDataItem elements also sit directly inside the data item, with no wrapper.
        /// </summary>
        [XmlElement("BitDataItem")]
        public List<BitDataItemT> BitDataItem { get; set; } = new List<BitDataItemT>();
    }

    public class BitDataItemT
    {
        [XmlAttribute]
        public string TextId { get; set; }

        [XmlAttribute]
        public byte BitOffset { get; set; }
    }

    /// <summary>
    /// Index, Length and TransferSequence are bytes, so any value above 255 in the file makes
    /// deserialization fail.
    /// </summary>
    public class ParameterRecordDataItem
    {
        [XmlAttribute]
        public byte Index { get; set; }

        [XmlAttribute]
        public byte Length { get; set; }

        [XmlAttribute]
        public byte TransferSequence { get; set; }

        public TextRef Name { get; set; }

        /// <summary>
        /// One Ref element per parameter, directly inside the record.
        /// </summary>
        [XmlElement("Ref")]
        public List<ParameterRecordDataItemRef> Ref { get; set; } = new List<ParameterRecordDataItemRef>();
    }

    /// <summary>
    /// One parameter inside a record: where it lies, its type, default and allowed values.
    /// </summary>
    public class ParameterRecordDataItemRef
    {
        [XmlAttribute]
        public string DataType { get; set; }

        [XmlAttribute]
        public string DefaultValue { get; set; }

        [XmlAttribute]
        public string AllowedValues { get; set; }

        [XmlAttribute]
        public string ValueItemTarget { get; set; }

        [XmlAttribute]
        public string TextId { get; set; }

        /// <summary>
        /// ByteOffset, BitOffset and BitLength are bytes, limited to 0 to 255.
        /// </summary>
        [XmlAttribute]
        public byte ByteOffset { get; set; }

        [XmlAttribute]
        public byte BitOffset { get; set; }

        [XmlAttribute]
        public byte BitLength { get; set; }

        /// <summary>
        /// Changeable and Visible stay true unless the file has the attribute, because
        /// XmlSerializer only assigns attributes that are present.
        /// </summary>
        [XmlAttribute]
        public bool Changeable { get; set; } = true;

        [XmlAttribute]
        public bool Visible { get; set; } = true;

        [XmlAttribute]
        public bool Is_IP_Address { get; set; }

        [XmlAttribute]
        public bool Is_MAC_Address { get; set; }

        [XmlAttribute]
        public bool HexDisplay { get; set; }

        /// <summary>
        /// How many values of DataType the parameter holds; one unless the file says otherwise.
        /// </summary>
        [XmlAttribute]
        public int Length { get; set; } = 1;
    }

    /// <summary>
    /// A named set of assignments, each pairing a Content value with a TextId.
    /// </summary>
    public class ValueItem
    {
        [XmlAttribute]
        public string ID { get; set; }

        [XmlArrayItem("Assign")]
        public List<ValueAssign> Assignments { get; set; } = new List<ValueAssign>();
    }

    public class ValueAssign
    {
        [XmlAttribute]
        public string Content { get; set; }

        [XmlAttribute]
        public string TextId { get; set; }
    }

    public class CategoryItem
    {
        [XmlAttribute]
        public string ID { get; set; }

        [XmlAttribute]
        public string TextId { get; set; }
    }

    /// <summary>
    /// Only the ID is read. FindArrayItem matches it exactly, and StructItem is used the same way
    /// through FindStructItem.
    /// </summary>
    public class ArrayItem
    {
        [XmlAttribute]
        public string ID { get; set; }
    }

    public class StructItem
    {
        [XmlAttribute]
        public string ID { get; set; }
    }

    /// <summary>
    /// FindErrorText compares ErrorType as a parsed hex number, so 0x41 and 0x00000041 match the
    /// same code.
    /// </summary>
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

    /// <summary>
    /// PrimaryLanguage is a wrapped list of Text elements. Language elements repeat directly, one
    /// for each further language, and each holds its own Text elements.
    /// </summary>
    public class ExternalTextList
    {
        [XmlArrayItem("Text")]
        public List<TextItem> PrimaryLanguage { get; set; } = new List<TextItem>();

        [XmlElement("Language")]
        public List<LanguageTexts> Language { get; set; } = new List<LanguageTexts>();
    }

    public class LanguageTexts
    {
        /// <summary>
        /// Bound to the standard xml:lang attribute. GetEnglishTextByTextID compares it with "en"
        /// exactly, so "en-US" or "EN" does not match.
        /// </summary>
        [XmlAttribute("lang", Namespace = "http://www.w3.org/XML/1998/namespace")]
        public string Lang { get; set; }

        [XmlElement("Text")]
        public List<TextItem> Text { get; set; } = new List<TextItem>();
    }

    public class TextItem
    {
        [XmlAttribute]
        public string TextId { get; set; }

        [XmlAttribute]
        public string Value { get; set; }
    }

    /// <summary>
    /// Values run from 0 to 9 in the declared order.
    /// </summary>
    public enum DataItemTypeEnum
    {
        Integer8, Integer16, Integer32, Integer64,
        Unsigned8, Unsigned16, Unsigned32, Unsigned64,
        Float32, Float64,
    }

    /// <summary>
    /// The four widths, matching Data_Len_U8 to Data_Len_U64 on IODataArea.
    /// </summary>
    public enum DataItemLengthEnum
    {
        U8, U16, U32, U64,
    }

    /// <summary>
    /// BitArea comes first, so each numeric member here is one higher than its namesake in
    /// DataItemTypeEnum; for example Integer8 is 1 here and 0 there. Convert between the two enums
    /// by name, not by cast.
    /// </summary>
    public enum RecordDataRefTypeEnum
    {
        BitArea,
        Integer8, Integer16, Integer32, Integer64,
        Unsigned8, Unsigned16, Unsigned32, Unsigned64,
        Float32, Float64,
        VisibleString, OctetString,
    }
}
