namespace GSDPro
{
    /// <summary>
    /// Holds the device description that the program has loaded.
    /// </summary>
    public static class PubFile
    {
        /// <summary>
        /// An empty profile until a .gsd file is loaded, so that lookups fall back to their
        /// default text.
        /// </summary>
        public static ISO15745Profile _iSo15745Profile = new ISO15745Profile();
    }
}
