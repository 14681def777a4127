/*
 * Partial communication-board model over AioBoxbase that exposes the module ID, submodule counts
 * and device metadata to a property grid and reacts to submodule collection changes. A collection
 * change first raises property-changed for Modules, then recomputes item addresses. Protocol,
 * ConfigTCP and EnglishName all read through the device access point item's ModuleInfo, so that
 * item must be set before they are read.
 */
#pragma warning disable CS1591

#region using directives

using GalaSoft.MvvmLight.Command;
using GSDPro;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

using BoxPconn;
using Xceed.Wpf.Toolkit;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

#endregion

namespace RenveLix.Model
{
    /// <summary>
    /// The Commboard-base model for core function.
    /// </summary>
    public partial class CommBoardModel : AioBoxbase
    {
        #region Field
        private DeviceAccessPointItem _deviceAccessPointItem;
        private readonly byte _slotNum;
        private AIODevice _aioDevice;
        private string _portName;
        private string _ipAddress;
        private string _selectInterface;
        private ObservableCollection<ModuleModel> _submodules;
        private List<string> _portList;
        private double refreshPeriod;
        #endregion

        #region Properties
        [Browsable(false)]
        public DeviceAccessPointItem deviceAccessPointItem => _deviceAccessPointItem;
        [AioDisplay("AIOBoxBase_ID")]
        [PropertyOrder(2)]
        public uint ModuleIDDisplay => _moduleId;

        [System.ComponentModel.DisplayName("Commboard_ModuleNum")]
        [PropertyOrder(6)]
        public int SubmoduleCount => Modules.Count;
        /// <summary>
        /// Counts modules whose isSubManage is false: three modules with one flagged gives 2.
        /// </summary>
        [Browsable(false)]
        public int confirmCount => Modules.Where(p => !p.isSubManage).Count();
        /// <summary>
        /// Byte order comes from ModuleInfo rather than being fixed in the base class.
        /// </summary>
        internal override bool IsBigEndian => ModuleInfo.IsBigEndian;

        #endregion

        #region Method
        /// <summary>
        /// NoInlining stops the JIT from folding this notification into its callers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DoSubmodules_CollectionChanged()
        {
            RaisePropertyChanged(() => Modules);
        }

        /// <summary>
        /// Bindings are told that Modules changed before the item addresses are recomputed.
        /// </summary>
        public void Submodules_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            DoSubmodules_CollectionChanged();

            UpdateItemAddress();
        }

        [Browsable(false)]
        public string Protocol
        {
            get
            {
                // Resolves the protocol's text ID through the profile held in
                // PubFile._iSo15745Profile.
                return PubFile._iSo15745Profile.GetTextByTextID(deviceAccessPointItem.ModuleInfo.Protocol.TextId);
            }
        }

        [Browsable(false)]
        public bool ConfigTCP
        {
            get
            {
                return deviceAccessPointItem.ModuleInfo.ConfigTCP;
            }
        }

        [Browsable(false)]
        public string EnglishName
        {
            get
            {
                // Returns the order number value, not a translated name.
                return deviceAccessPointItem.ModuleInfo.OrderNumber.Value;
            }
        }

        #endregion
    }
}
