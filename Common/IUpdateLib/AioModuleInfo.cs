/*
 * Holds one module's slot, identity and version texts for display, plus a WhileDown flag. Only
 * WhileDown raises PropertyChanged, so a bound view follows changes to it alone.
 */
using System.ComponentModel;

namespace IUpdateLib
{
    /// <summary>
    /// One module of a station as the updater reads it; WhileDown marks it for the update.
    /// </summary>
    public class AioModuleInfo : INotifyPropertyChanged
    {
        private bool whileDown;

        public event PropertyChangedEventHandler PropertyChanged;

        public uint SlotNumber { get; set; }
        /// <summary>
        /// Computed again on each read, so it always follows SlotNumber.
        /// </summary>
        public string SlotNumberString { get { return SlotNumber.ToString(); } }
        public string ModuleName { get; set; }
        public string ModuleIDString { get; set; }
        public string ModuleHardwareNumber { get; set; }
        public string ModuleHardwareVersion { get; set; }
        public string ModuleSoftwareVersion { get; set; }
        public string ModuleSoftwareDate { get; set; }
        public string ModuleIAPVersion { get; set; }
        public string ModuleIAPDate { get; set; }
        public string ModuleMACString { get; set; }

        public bool WhileDown
        {
            get { return whileDown; }
            set
            {
                whileDown = value;
                // Raised on every set, even when the value is unchanged.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("WhileDown"));
            }
        }
    }
}
