/*
 * Abstract base for a WPF-bound I/O module model. It holds the module and submodule IDs, a GUID
 * made per instance, and the ModuleInfoModel that supplies the description and byte order. It also
 * keeps two observable address lists and cached blade function and basic-info structs. Subclasses
 * supply the device object and the download and upload operations for parameters, function data,
 * process parameters and basic info. The display name falls back to the description and is exposed
 * through IRenameable and as UTF-8 bytes.
 */
using GalaSoft.MvvmLight;
using System;
using BoxPconn;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Text;
using BoxPconn.Tools;
using System.Collections.ObjectModel;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace RenveLix.Model
{
	public abstract class AioBoxbase : ObservableObject, IRenameable
	{
		private VirtualSubmoduleItemModel _virtualSubmoduleItem;

		public const uint EmptyModuleId = 1u;

		private ObservableCollection<AddressItem> _addressItems;

		private ObservableCollection<AddressItem> _edsAddressItems;

		/// <summary>
		/// Set through BladeIOFunctionData; unlike the address lists, that setter raises no change
		/// notification.
		/// </summary>
		private BoxPconn.Model.BladeIOFunctionDataStruct bladeIOFunctionData;

		private BoxPconn.Model.BladeIOBasicInfoDataStruct bladeIOBasicInfoData;

		protected readonly uint _moduleId;

		protected readonly uint _subModuleId;

		private ModuleInfoModel _moduleInfo;

		protected readonly string guid;

		public string _displayName;

		private byte _slotNum;

		[Browsable(false)]
		public abstract BoxPconn.AIODevice AIoDevice
		{
			get;
		}

		[Browsable(false)]
		public VirtualSubmoduleItemModel VirtualSubmoduleItem
		{
			get
			{
				return _virtualSubmoduleItem;
			}
			protected set
			{
				_virtualSubmoduleItem = value;
			}
		}

		[Browsable(false)]
		public virtual ObservableCollection<AddressItem> AddressItems
		{
			get
			{
				return _addressItems;
			}
			set
			{
				_addressItems = value;
				RaisePropertyChanged<ObservableCollection<AddressItem>>(() => AddressItems);
			}
		}

		[Browsable(false)]
		public virtual ObservableCollection<AddressItem> EDSAddressItems
		{
			get
			{
				return _edsAddressItems;
			}
			set
			{
				_edsAddressItems = value;
				RaisePropertyChanged<ObservableCollection<AddressItem>>(() => EDSAddressItems);
			}
		}

		[Browsable(false)]
		public BoxPconn.Model.BladeIOFunctionDataStruct BladeIOFunctionData
		{
			get
			{
				return bladeIOFunctionData;
			}
			set
			{
				bladeIOFunctionData = value;
			}
		}

		[Browsable(false)]
		public BoxPconn.Model.BladeIOBasicInfoDataStruct BladeIOBasicInfoData
		{
			get
			{
				return bladeIOBasicInfoData;
			}
			set
			{
				bladeIOBasicInfoData = value;
			}
		}

		[AioDisplay("AIOBoxBase_ID"), Browsable(false), PropertyOrder(2)]
		public uint ModuleID
		{
			get
			{
				return _moduleId;
			}
		}

		[Browsable(false)]
		public uint SubModuleID
		{
			get
			{
				return _subModuleId;
			}
		}

		/// <summary>
		/// Reads through ModuleInfo, so it follows whatever ModuleInfoModel a subclass later
		/// assigns with the protected setter.
		/// </summary>
		internal virtual bool IsBigEndian
		{
			get
			{
				return _moduleInfo.IsBigEndian;
			}
		}

		[Browsable(false)]
		public ModuleInfoModel ModuleInfo
		{
			get
			{
				return _moduleInfo;
			}
			protected set
			{
				_moduleInfo = value;
			}
		}

		[Browsable(false)]
		public string Guid
		{
			get
			{
				return guid;
			}
		}

		[AioDisplay("AIOBoxBase_Name"), PropertyOrder(1)]
		public virtual string DisplayName
		{
			get
			{
				// A null or empty stored name falls back to Description, so setting DisplayName to
				// "" makes the getter return ModuleInfo.Description.
				if (!string.IsNullOrEmpty(_displayName))
				{
					return _displayName;
				}
				return Description;
			}
			set
			{
				_displayName = value;
				RaisePropertyChanged<string>(() => DisplayName);
			}
		}

		[Browsable(false)]
		public byte[] DisplayNameByte32
		{
			get
			{
				// Encodes the effective name, including the Description fallback, as UTF-8 and
				// passes it to MyByteToSpecialLen with 32; if both the name and Description were
				// null, GetBytes would throw.
				return Encoding.UTF8.GetBytes(DisplayName).MyByteToSpecialLen(32);
			}
		}

		[AioDisplay("AIOBoxBase_Description"), PropertyOrder(3)]
		public string Description
		{
			get
			{
				return _moduleInfo.Description;
			}
		}

		[Browsable(false)]
		public virtual byte SlotNum
		{
			get
			{
				return _slotNum;
			}
			set
			{
				_slotNum = value;
			}
		}

		public AioBoxbase(uint moduleId, uint subModuleId, ModuleInfoModel moduleInfo)
		{
			_addressItems = new ObservableCollection<AddressItem>();
			_edsAddressItems = new ObservableCollection<AddressItem>();
			// A fresh GUID on every construction, so two models with equal module and submodule
			// IDs still differ by Guid.
			guid = System.Guid.NewGuid().ToString();
			_moduleId = moduleId;
			_subModuleId = subModuleId;
			// moduleInfo must not be null, because the next line dereferences it and Description
			// and IsBigEndian read it later.
			ModuleInfo = moduleInfo;
			// Starts the name as the module type; if that is null or empty, DisplayName reports
			// Description instead.
			_displayName = moduleInfo.ModuleType;
		}

		/// <summary>
		/// Subclasses implement these per device; the base never copies the structs returned by
		/// UploadFunction or UploadBasicInfo into the cached properties.
		/// </summary>
		public abstract void DownloadParams();

		public abstract void UploadParams();

		public abstract void DownloadFunction();

		public abstract BoxPconn.Model.BladeIOFunctionDataStruct UploadFunction();

		public abstract void DownloadProcessParams();

		public abstract void UploadProcessParams();

		public abstract BoxPconn.Model.BladeIOBasicInfoDataStruct UploadBasicInfo();

		public string GetCurrentName()
		{
			return DisplayName;
		}

		/// <summary>
		/// Accepts any name, so SetCurrentName applies whatever it receives.
		/// </summary>
		public bool IsNameValid(string name)
		{
			return true;
		}

		public void SetCurrentName(string newname)
		{
			DisplayName = newname;
		}
	}
}
