/*
 * Builds a tree node for one module found by an online search and picks its display name. The
 * constructor parses the hex module identifier and looks it up in the loaded device profile: as a
 * device access point when the slot is 0, and as a module otherwise. A device name reported by the
 * search wins; otherwise the node uses the profile's text for the catalogue entry, and failing
 * that a slot label.
 */
using BoxPconn.Model;
using GalaSoft.MvvmLight.Command;
using GSDPro;
using LanguageSetting;
using System;

namespace RenveLix.ViewModel
{
    public class SearchModuleTreeBaseNodeViewModel : BaseNodeViewModel
    {
        private OnlineModuleInfo searchModuleInfo;
        uint _moduleID;
        public SearchModuleTreeBaseNodeViewModel(OnlineModuleInfo searchModuleInfo)
        {
            this.searchModuleInfo = searchModuleInfo;

            // ModuleID is a hex string, so "1A2B" parses to 6699; a string that is not hex throws
            // here, before NodeName is set.
            _moduleID = Convert.ToUInt32(searchModuleInfo.ModuleID, 16);
            ModuleInfo moduleItem;
            // A missing catalogue entry leaves moduleItem null through the ?. operator instead of
            // throwing, and that selects the slot-label branch below.
            if (searchModuleInfo.SlotNum == 0)
            {
                moduleItem = PubFile._iSo15745Profile.FindDeviceAccessPointItem(Convert.ToUInt32(SearchModuleInfo.ModuleID, 16))?.ModuleInfo;
            }
            else
            {
                moduleItem = PubFile._iSo15745Profile.FindModuleItem(Convert.ToUInt32(SearchModuleInfo.ModuleID, 16))?.ModuleInfo;
            }
            if (moduleItem != null)
            {
                var titleName = PubFile._iSo15745Profile.GetTextByTextID(moduleItem.Name.TextId);
                NodeName = string.IsNullOrEmpty(searchModuleInfo.DeviceName) ? titleName : searchModuleInfo.DeviceName;
            }
            else
            {
                // With no catalogue entry and no reported name, the slot number is shown as eight
                // hex digits, so slot 3 becomes "#Slot00000003".
                NodeName = string.IsNullOrEmpty(searchModuleInfo.DeviceName) ? "#Slot" + SearchModuleInfo.SlotNum.ToString("X8") : searchModuleInfo.DeviceName;
            }
        }
        public OnlineModuleInfo SearchModuleInfo { get => searchModuleInfo; private set => searchModuleInfo = value; }
    }
}
