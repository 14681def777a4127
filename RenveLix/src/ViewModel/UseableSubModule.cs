namespace RenveLix.ViewModel
{
    /// <summary>
    /// Node entry for a sub module whose ID, type, allowed slots and confirm flag are fixed at
    /// construction, while the description and category stay settable.
    /// </summary>
    public class UseableSubModule: BaseNodeViewModel
    {
        public UseableSubModule(string type, string moduleID, string allowedInSlots, string description, bool configConfirm)
        {
            this.Icon = "Sub";
            this.moduleID = moduleID;
            base.NodeName = type;
            this.moduleType = type;
            // The description is the given text, a space, the localized supported-subslots label
            // and colon, the slot text derived from allowedInSlots, then a period.
            this.Description = description + " " + LanguageSetting.AIOStringInfo.SupportedSubslots +
                LanguageSetting.AIOStringInfo.Colon + (RenveLix.Tools.StringHelper.SlotValidView_Sub(allowedInSlots)) +
                ".";
            // The tooltip gets only the raw description, without the slot suffix.
            base.ToolTip = description;
            base.FontSize = 13;
            this.allowedInSlots = allowedInSlots;
            this.configConfirm = configConfirm;
        }

        public string ModuleID
        {
            get
            {
                return this.moduleID;
            }
        }

        /// <summary>
        /// Not set by the constructor, so it stays null until assigned.
        /// </summary>
        public string CategoryRef { get; set; }

        public string Description { get; set; }

        public string ModuleType
        {
            get
            {
                return this.moduleType;
            }
        }

        /// <summary>
        /// Returns the raw slot string, not the formatted text used in Description.
        /// </summary>
        public string AllowedInSlots
        {
            get
            {
                return this.allowedInSlots;
            }
        }

        public bool ConfigConfirm
        {
            get
            {
                return this.configConfirm;
            }
        }

        private readonly string moduleType;

        private readonly string moduleID;

        private readonly string allowedInSlots;

        private readonly int powerConsumption;

        private readonly bool configConfirm;
    }
}
