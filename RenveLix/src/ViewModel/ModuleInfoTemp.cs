/*
 * Holds one module as a tree node for the view. The constructors fix the module ID, and they pick
 * the icon and font colour from whether the configuration is confirmed. NodeName builds the label
 * shown in the tree from Index plus either DisplayName or ModuleType. Index and DisplayName also
 * raise a change notice for NodeName, so the label refreshes when either changes. Renaming goes
 * through the IRenameable methods, which read and write DisplayName.
 */
using CnifLibX;
using GalaSoft.MvvmLight;
using System;
using System.Linq;

namespace RenveLix.ViewModel
{
    public class ModuleInfoTemp : BaseNodeViewModel, ICloneable,IRenameable
    {
        /// <summary>
        /// An unconfirmed module gets the remove icon and an alternate font colour. A confirmed one
        /// gets the text-field icon and keeps the inherited colour.
        /// </summary>
        public ModuleInfoTemp(string displayName, uint moduleID, bool configConfirm)
        {
            if (configConfirm == false)
            {
                this.Icon = "module_remove_24.png";
                this.FontColor = "#FF8B9093";
            }
            else
            {
                this.Icon = "textfield_24.ico";
            }
            _moduleID = moduleID;
            this.DisplayName = displayName;
            FontSize = 13;
            this.ConfigConfirm = configConfirm;
        }
        /// <summary>
        /// Works like the three-argument constructor but also records allowSlots. Objects built by
        /// the other constructor have a null AllowSlots.
        /// </summary>
        public ModuleInfoTemp(string displayName, uint moduleID, string allowSlots, bool configConfirm)
        {
            if (configConfirm == false)
            {
                this.Icon = "module_remove_24.png";
                this.FontColor = "#FF8B9093";
            }
            else
            {
                this.Icon = "textfield_24.ico";
            }
            _moduleID = moduleID;
            this.DisplayName = displayName;
            FontSize = 13;
            this._allowSlots = allowSlots;
            this.ConfigConfirm = configConfirm;
        }
        private string _allowSlots;
        public string AllowSlots
        {
            get
            {
                return _allowSlots;
            }
            set
            {
                _allowSlots = value;
            }
        }
        /// <summary>
        /// Unlike Index and DisplayName, this property, AllowSlots, Description and ModuleType
        /// raise no change notice, so a bound view does not see later writes.
        /// </summary>
        private bool _isAdded;
        public bool IsAdded
        {
            get
            {
                return _isAdded;
            }
            set
            {
                _isAdded = value;
            }
        }
        public bool ConfigConfirm
        {
            get;
            set;
        }
        public string Guid { get; set; }
        private int index;
        public int Index
        {
            get
            {
                return index;
            }
            set
            {
                // NodeName is derived from index, so it is notified as well as Index.
                index = value;
                RaisePropertyChanged(() => this.Index);
                RaisePropertyChanged(() => this.NodeName);
            }
        }
        private string userDefineName;
        public string DisplayName
        {
            get
            {
                return this.userDefineName;
            }
            set
            {
                userDefineName = value;
                RaisePropertyChanged(() => this.DisplayName);
                RaisePropertyChanged(() => this.NodeName);
            }
        }
        /// <summary>
        /// With index 0, the label is DisplayName, or ModuleType when the name is null or empty.
        /// With any other index, the number is prefixed: for example, index 3 with an empty
        /// DisplayName and ModuleType "Pump" gives "3 Pump".
        /// </summary>
        public override string NodeName
        {
            get
            {
                if (index == 0)
                {
                    if (!string.IsNullOrEmpty(this.DisplayName))
                    {
                        return DisplayName;
                    }
                    return ModuleType;
                }
                else
                {
                    return Index.ToString() + " " + (string.IsNullOrEmpty(this.DisplayName) ? this.ModuleType : this.DisplayName);
                }
            }
            // Writes the same field that DisplayName reads, but raises a change notice only for
            // NodeName.
            set
            {
                userDefineName = value;
                RaisePropertyChanged(() => this.NodeName);
            }
        }

        /// <summary>
        /// Assigned only in the constructors, so the ID cannot change after creation, and clones
        /// carry the same ID.
        /// </summary>
        readonly uint _moduleID;
        public uint ModuleID { get { return _moduleID; } }


        private string _desc;
        public string Description
        {
            get
            {
                return _desc;
            }
            set
            {
                _desc = value;
            }
        }

        private string _moduleType;
        public string ModuleType
        {
            get
            {
                return _moduleType;
            }
            set
            {
                _moduleType = value;
            }
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy, so the clone starts with the same ID, index, names
        /// and Guid as the source.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
        public string GetCurrentName()
        {
            return this.DisplayName;
        }
        public void SetCurrentName(string newname)
        {
            this.DisplayName = newname;
        }
        /// <summary>
        /// Accepts every name, so a rename dialog never rejects input for this type.
        /// </summary>
        public bool IsNameValid(string name)
        {
            return true;
        }
    }
}
