using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BoxPconn;
using GSDPro;

namespace RenveLix.Model
{
    /// <summary>
    /// The constructor and the station checks that the async wrappers of CommBoardModel.4 run.
    /// </summary>
    public partial class CommBoardModel : AioBoxbase
    {
        public CommBoardModel(DeviceAccessPointItem deviceAccessPointItem)
            : base(Convert.ToUInt32(deviceAccessPointItem.ModuleIdentNumber, 16),
                   Convert.ToUInt32(deviceAccessPointItem.VirtualSubmoduleList.First().SubmoduleIdentNumber, 16),
                   new ModuleInfoModel(deviceAccessPointItem.ModuleInfo))
        {
            _deviceAccessPointItem = deviceAccessPointItem;
            _aioDevice = new AIODevice();
            refreshPeriod = 1000;
            ModuleResidualCurrentList = new List<string>();
            Modules = new ObservableCollection<ModuleModel>();
            Modules.CollectionChanged += Submodules_CollectionChanged;
            VirtualSubmoduleItem = new VirtualSubmoduleItemModel(this, deviceAccessPointItem.VirtualSubmoduleList.First());
        }

        /// <summary>
        /// The station's module, read at its slot, has the module's ID.
        /// </summary>
        private bool DoIsDeviceMatch(ModuleModel moduleModel)
        {
            return ConsistencyCheckToModuleModel(moduleModel);
        }

        /// <summary>
        /// The station's submodule, read at its slot and subslot, has the submodule's ID.
        /// </summary>
        private bool DoIsDeviceMatch(SubmoduleModel submoduleModel)
        {
            return ConsistencyCheckToSubModuleModel(submoduleModel);
        }

        /// <summary>
        /// The station holds the coupler and, slot by slot, the project's modules.
        /// </summary>
        private bool DoIsDeviceMatchPhysicsS()
        {
            return ConsistencyChecking();
        }

        /// <summary>
        /// The station's module and its submodules are the project's.
        /// </summary>
        private bool DoIsDeviceMatchPhysicsS(ModuleModel moduleModel)
        {
            return ConsistencyCheckToCommBoardModel(moduleModel);
        }

        /// <summary>
        /// The station's coupler is the project's.
        /// </summary>
        private bool DoIsCouplerMatch()
        {
            return ConsistencyChecking1();
        }

        /// <summary>
        /// The whole station, modules and submodules, is the project's; the station's function and
        /// basic info are kept on the models.
        /// </summary>
        private bool DoIsDeviceMatchForOnline()
        {
            return ConsistencyChecking2();
        }
    }
}
