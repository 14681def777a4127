using System;
using System.Collections.ObjectModel;
using System.Linq;
using GSDPro;

namespace RenveLix.Model
{
    /// <summary>
    /// The constructor and the members of ModuleModel that the other pieces use.
    /// </summary>
    public partial class ModuleModel : AioBoxbase
    {
        public ModuleModel(CommBoardModel commboard, ModuleItem moduleItem)
            : base(Convert.ToUInt32(moduleItem.ModuleIdentNumber, 16),
                   Convert.ToUInt32(moduleItem.VirtualSubmoduleList.First().SubmoduleIdentNumber, 16),
                   new ModuleInfoModel(moduleItem.ModuleInfo))
        {
            _commboard = commboard;
            _moduleItem = moduleItem;
            SubModules = new ObservableCollection<SubmoduleModel>();
            SubModules.CollectionChanged += Submodules_CollectionChanged;
            VirtualSubmoduleItem = new VirtualSubmoduleItemModel(this, moduleItem.VirtualSubmoduleList.First());
        }

        /// <summary>
        /// A module that the station does not count among its slots (no ConfigConfirm).
        /// </summary>
        public bool isSubManage => !ModuleItem.ModuleInfo.ConfigConfirm;

        public bool IsSpecial => isSubManage;

        /// <summary>
        /// The mark put around a subslot number in the messages.
        /// </summary>
        public string getCheckSubErrString()
        {
            return btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(20566);
        }

        /// <summary>
        /// Tells the views that the parameters were read anew.
        /// </summary>
        public void ReloadParams()
        {
            RaisePropertyChanged(() => VirtualSubmoduleItem);
        }
    }
}
