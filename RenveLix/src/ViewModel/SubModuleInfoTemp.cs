/*
 * Describes a submodule entry as a ModuleInfoTemp with a fixed icon glyph and a textual module ID
 * kept next to the numeric one. The two constructors differ only in whether an allowslots string
 * is passed to the base.
 */
namespace RenveLix.ViewModel
{
    public class SubModuleInfoTemp : ModuleInfoTemp
    {
        private readonly string moduleIDString;

        public SubModuleInfoTemp(string displayName, uint moduleID, string moduleIDString, bool configConfirm)
            : base(displayName, moduleID, configConfirm)
        {
            // Set after the base constructor runs, so this value replaces any icon the base
            // assigns.
            Icon = "\uf08e";
            this.moduleIDString = moduleIDString;
        }

        public SubModuleInfoTemp(string displayName, uint moduleID, string moduleIDString, string allowslots, bool configConfirm)
          : base(displayName, moduleID, allowslots, configConfirm)
        {
            Icon = "\uf08e";
            this.moduleIDString = moduleIDString;
        }

        public string ModuleIDString
        {
            get { return moduleIDString; }
        }
    }
}
