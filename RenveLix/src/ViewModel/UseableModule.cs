/*
 * Builds a module node from its type name, numeric ID, allowed-slot string, description, power
 * figure and confirmation flag, and keeps these in read-only fields. It composes a longer
 * Description for display, while ToolTip keeps the plain description. AllowValueInt is a separate
 * pair of integer properties.
 */
using LanguageSetting;
using RenveLix.Tools;
using System;

namespace RenveLix.ViewModel
{
    /// <summary>
    /// 模块节点
    /// </summary>
    public class UseableModule : BaseNodeViewModel
    {
        public UseableModule(string type,uint moduleID, string allowedInSlots, string description, int powerConsumption, bool configConfirm)
        {
            // Unconfirmed modules get the None2 icon and a dim grey font colour; confirmed ones
            // get the Server icon and keep the default font colour.
            if (!configConfirm)
            {
                //没有确认的配置模块需要区别展示
                Icon = Properties.Resources.None2;
                FontColor = "#FF696969";
            }
            else
            {
                Icon = Properties.Resources.Server;
            }
            
            this.moduleID = moduleID;
            NodeName = type;
            moduleType = type;
            // A negative figure is shown as output current with its absolute value, otherwise as
            // consumption: -50 gives the current_output label with 50mA, and 20 gives
            // Current_consumption with 20mA. The signed value stays in PowerConsumption.
            if (powerConsumption<0)
            {
                // The slot string is formatted through StringHelper.SlotValidView for display,
                // while AllowedInSlots keeps it unchanged.
                Description = description + "&& " + AIOStringInfo.current_output + AIOStringInfo.Colon + Math.Abs(powerConsumption) + "mA. " + AIOStringInfo.SupportedSlots + AIOStringInfo.Colon + StringHelper.SlotValidView(allowedInSlots) + "!";
            }
            else
            {
                Description = description + "&& " + AIOStringInfo.Current_consumption + AIOStringInfo.Colon + powerConsumption + "mA. " + AIOStringInfo.SupportedSlots + AIOStringInfo.Colon + StringHelper.SlotValidView(allowedInSlots) + "!";
            }
            ToolTip = description;
            FontSize = 13;
            this.allowedInSlots = allowedInSlots;
            this.powerConsumption = powerConsumption;
            this.configConfirm = configConfirm;
        }
        private readonly uint moduleID;
        public uint ModuleID { get => moduleID; }
        private readonly string moduleType;

        public string CategoryRef { get; set; }
        public string Description { get; set; }
        public string ModuleType => moduleType;

        private readonly string allowedInSlots;
        public string AllowedInSlots => allowedInSlots;

        private readonly bool configConfirm;
        public bool ConfigConfirm => configConfirm;

        private readonly int powerConsumption;
        public int PowerConsumption => powerConsumption;
    }

    public class AllowValueInt
    {
        /// <summary>
        /// 说明
        /// </summary>
        public int SValue { get; set; }

        /// <summary>
        /// 模块编号
        /// </summary>
        public int LValue { get; set; }
    }
}
