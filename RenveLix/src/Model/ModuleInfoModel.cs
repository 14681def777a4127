/*
 * Wraps a ModuleInfo and exposes its fields as read-only strings and flags for display. Most
 * getters read the wrapped object on each access, so they reflect its current state. ModuleType
 * and Description instead resolve a text ID through the shared PubFile._iSo15745Profile, which
 * must be assigned before either getter is read.
 */
using GSDPro;

namespace RenveLix.Model
{
    public class ModuleInfoModel
    {
        private ModuleInfo moduleInfo;
        public ModuleInfoModel(ModuleInfo moduleInfo)
        {
            this.moduleInfo = moduleInfo;
        }
        /// <summary>
        /// 供应商名称
        /// </summary>
        public string VendorName
        {
            // The null-conditional access returns null when VendorName is absent instead of
            // throwing; the next four properties follow the same pattern.
            get { return moduleInfo.VendorName?.Value; }
        }
        /// <summary>
        /// 订货号
        /// </summary>
        public string OrderNumber
        {
            get { return moduleInfo.OrderNumber?.Value; }
        }
        /// <summary>
        /// 硬件版本
        /// </summary>
        public string HardwareRelease
        {
            get { return moduleInfo.HardwareRelease?.Value; }
        }

        /// <summary>
        /// 软件版本
        /// </summary>
        public string SoftwareRelease
        {
            get { return moduleInfo.SoftwareRelease?.Value; }
        }
        /// <summary>
        /// 消耗的电流
        /// </summary>
        public string PowerConsumption
        {
            get { return moduleInfo.PowerConsumption?.Value; }
        }
        /// <summary>
        /// 模块类型
        /// </summary>
        public string ModuleType
        {
            // The name is stored as a text ID, so the display string comes from the profile's text
            // lookup rather than from the module itself.
            get { return PubFile._iSo15745Profile.GetTextByTextID((moduleInfo.Name).TextId); }
        }
        /// <summary>
        /// 模块描述
        /// </summary>
        public string Description
        {
            get { return PubFile._iSo15745Profile.GetTextByTextID((moduleInfo.InfoText).TextId); }
        }
        /// <summary>
        /// 模块分类
        /// </summary>
        public string CategoryRef
        {
            get { return moduleInfo.CategoryRef; }
        }

        /// <summary>
        /// Both flags are passed through unchanged from the wrapped ModuleInfo.
        /// </summary>
        public bool IsBigEndian
        {
            get { return moduleInfo.IsBigEndian; }
        }
        public bool ConfigConfirm
        {
            get { return moduleInfo.ConfigConfirm; }
        }
    }
}
