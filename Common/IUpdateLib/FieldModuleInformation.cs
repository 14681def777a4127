using System.ComponentModel;

namespace IUpdateLib
{
    /// <summary>
    /// The contents of an update file: which slots to update, and the MAC options.
    /// </summary>
    public class FieldModuleInformation : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// One mark a slot (0 to 64): true updates the module in that slot.
        /// </summary>
        [Browsable(false)]
        public bool[] UpgradeMarks { get; } = new bool[65];

        [Browsable(false)]
        public bool ChangeMAC { get; set; }

        [Browsable(false)]
        public bool MACAutoAdd { get; set; }

        [Browsable(false)]
        public int AddConut { get; set; }

        [Browsable(false)]
        public int SetupCardCount { get; set; }

        public void DoPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
