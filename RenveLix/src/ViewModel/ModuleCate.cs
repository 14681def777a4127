/*
 * Describes a category node. Both constructors use the database icon, set no tooltip, and copy the
 * name into NodeName, ModuleTypeName and Description. Only the two-argument form sets
 * ModuleTypeID, which stays null with the one-argument form.
 */
using LanguageSetting;

namespace RenveLix.ViewModel
{
    /// <summary>
    /// 目录节点
    /// </summary>
    public class ModuleCate : BaseNodeViewModel
    {
        public ModuleCate(string id, string name)
        {
            Icon = Properties.Resources.Database;
            ModuleTypeID = id;
            ModuleTypeName = name;
            ToolTip = null;
            NodeName = name;
            Description = name;
        }
        public ModuleCate(string name)
        {
            Icon = Properties.Resources.Database;
            ModuleTypeName = name;
            ToolTip = null;
            NodeName = name;
            Description = name;
        }

        /// <summary>
        /// 模块分类
        /// </summary>
        public string ModuleTypeName { get; set; }
        /// <summary>
        /// 模块分类编号
        /// </summary>
        public string ModuleTypeID { get; set; }

        /// <summary>
        ///  描述
        /// </summary>
        public string Description { get; set; }
    }
}
