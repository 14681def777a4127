namespace RenveLix.Model
{
    /// <summary>
    /// One line of a station's IO address map. Which members are set depends on the coupler's
    /// protocol family: a gateway maps bit and word addresses, a master/slave coupler byte
    /// addresses with a bit offset, a codesys coupler EDS entries with a bit offset.
    /// </summary>
    public class AddressItem
    {
        /// <summary>
        /// Gateway: the address of a bit or word input or output.
        /// </summary>
        public AddressItem(string guid, string submoduleName, string text, uint? inputBit, uint? inputWord, uint? outputBit, uint? outputWord)
        {
            Guid = guid;
            SubmoduleName = submoduleName;
            Text = text;
            InputBit = inputBit;
            InputWord = inputWord;
            OutputBit = outputBit;
            OutputWord = outputWord;
        }

        /// <summary>
        /// Master/slave: the input or output byte address, its length in bytes (or "bit") and the
        /// bit offset.
        /// </summary>
        public AddressItem(int id, string submoduleName, string text, uint? input, uint? output, string byteCount, uint bitOffset)
        {
            Id = id;
            SubmoduleName = submoduleName;
            Text = text;
            Input = input;
            Output = output;
            ByteCount = byteCount;
            BitOffset = bitOffset;
        }

        /// <summary>
        /// Codesys: the EDS entry name, the address prefix (e.g. %IX0.) as index, the subindex, the
        /// length and the bit offset.
        /// </summary>
        public AddressItem(int id, string submoduleName, string edsName, string text, string index, string subindex, string byteCount, uint bitOffset)
        {
            Id = id;
            SubmoduleName = submoduleName;
            EdsName = edsName;
            Text = text;
            Index = index;
            Subindex = subindex;
            ByteCount = byteCount;
            BitOffset = bitOffset;
        }

        public int Id { get; private set; }
        public string Guid { get; private set; }
        public string SubmoduleName { get; private set; }
        public string Text { get; private set; }
        public uint? InputBit { get; private set; }
        public uint? InputWord { get; private set; }
        public uint? OutputBit { get; private set; }
        public uint? OutputWord { get; private set; }
        public uint? Input { get; private set; }
        public uint? Output { get; private set; }
        public string ByteCount { get; private set; }
        public uint BitOffset { get; private set; }
        public string EdsName { get; private set; }
        public string Index { get; private set; }
        public string Subindex { get; private set; }
    }
}
