/*
 * Holds bindable module details for a view: a view model exposes static module info, online module
 * info, installation data and a list of key/value rows, and raises change notifications when any
 * of these main objects is replaced. Installation data keeps formatted dimension strings in step
 * with their integer parts, rebuilding a string whenever one of its dimensions is assigned. Once a
 * comm board view model is attached, each change it reports under the name "_commBoard" copies the
 * board's display name into the online info.
 */
using RenveLix.Model;
using GalaSoft.MvvmLight;
using System.Collections.Generic;
using System.ComponentModel;

namespace RenveLix.ViewModel.DockingManagerVMModules
{
    public class ImageViewModel:ViewModelBase
    {
        private bool _isOnline;
        private CommBoardViewModel _commBoardViewModel;
        private AIoModuleInfo _aIoModuleInfo;
        private InstallationInfo _installationInfo;
        private OnlineModuleInfo _onlineModuleInfo;
        /// <summary>
        /// Kept apart from _aIoModuleInfo; this is the object the comm board handler writes the
        /// live board name into.
        /// </summary>
        private AIoModuleInfo _onlineInfo;
        /// <summary>
        /// Only OnlineModuleInfo starts null; the other objects and the row list start empty, so
        /// bindings can read them straight away.
        /// </summary>
        public ImageViewModel()
        {
            _aIoModuleInfo = new AIoModuleInfo();
            _onlineInfo = new AIoModuleInfo();
            _installationInfo = new InstallationInfo();
            ImageVmItems = new List<ImageVMItem>();

        }
        public CommBoardViewModel CommBoardViewModel
        {
            get
            {
                return this._commBoardViewModel;
            }
            // The handler is attached to the new value directly, so the value must not be null;
            // this property raises no change notification of its own.
            set
            {
                this._commBoardViewModel = value;
                _commBoardViewModel.PropertyChanged += _commBoardViewModel_PropertyChanged;
                
            }
        }
        void _commBoardViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Matches the raw string "_commBoard", so it fires only if the comm board view model
            // raises exactly that name. ModuleName is set on the existing OnlineInfo object, and
            // AIoModuleInfo raises no notifications, so views bound to it are not told.
            if (e.PropertyName == "_commBoard")
            {
                OnlineInfo.ModuleName = CommBoardViewModel.CommBoard.DisplayName;
            }
        }
        public bool IsOnline
        {
            get
            {
                return this._isOnline;
            }
            set
            {
                this._isOnline = value;
                // The lambda form lets the base class take the property name from the expression,
                // so the name stays correct if the property is renamed.
                this.RaisePropertyChanged(() => IsOnline);
            }
        }
        public AIoModuleInfo AIoInfo
        {
            get
            {
                return this._aIoModuleInfo;
            }
            set
            {
                this._aIoModuleInfo = value;
                this.RaisePropertyChanged(() => this.AIoInfo);
            }
        }
        public InstallationInfo InstallInfo
        {
            get
            {
                return this._installationInfo;
            }
            set
            {
                this._installationInfo = value;
                this.RaisePropertyChanged(()=>this.InstallInfo);
            }
        }
        public OnlineModuleInfo OnlineModuleInfo {
            get {
                return this._onlineModuleInfo;
            }
            set {
                this._onlineModuleInfo = value;
                this.RaisePropertyChanged(() => this.OnlineModuleInfo);
            }
        }
        public AIoModuleInfo OnlineInfo
        {
            get
            {
                return this._onlineInfo;
            }
            set
            {
                this._onlineInfo = value;
                this.RaisePropertyChanged(() => this.OnlineInfo);
            }
        }
        /// <summary>
        /// NodeName and ImageVmItems are plain auto-properties, so replacing them notifies no
        /// binding.
        /// </summary>
        public string NodeName { get; set; }
        public List<ImageVMItem> ImageVmItems { get; set; }
    }
    /// <summary>
    /// Plain data holder with no change notification; the view model keeps one instance for static
    /// info and another for online info.
    /// </summary>
    public class AIoModuleInfo
    {
        public ModuleType ModuleType { get; set; }
        public string ModuleName { get; set; }
        public string ModuleID { get; set; }
        public string Description { get; set; }
        public string HardwareNumber { get; set; }
        public string HardwareRelease { get; set; }
        public string SoftwareRelease { get; set; }
        public string SoftwareData { get; set; }
        public string VendorName { get; set; }
        public string PowerConsumption { get; set; }
    }
    public class InstallationInfo
    {
        public InstallationInfo()
        {
            PicName = new List<PicModel>();
        }
        public bool IsModule { get; set; }
        public bool IsPowerModule { get; set; }
        public bool IsCoupler { get; set; }
        public List<PicModel> PicName { get; set; }
        public string TotalResidualCurrent { get; set; }
        public string EachPowerModuleCurrent { get; set; }
        public string ModuleResidualCurrent { get; set; }
        /// <summary>
        /// Backing store for LengthWidthHeight; every dimension setter overwrites it.
        /// </summary>
        private string lengthWidthHeight { get; set; }

        public string LengthWidthHeight
        {
            get {
                // Returns null while all three dimensions are zero, even if a string was assigned
                // directly; otherwise it returns the last stored string. Using & on bools
                // evaluates all three comparisons but gives the same result as &&.
                if (Length ==0 & Height == 0 & Width ==0 )
                {
                    return null;
                }
                else
                {
                    return lengthWidthHeight;
                }
            }
            set { this.lengthWidthHeight = value; }
        }

        public int Length
        {
            get { return length; }
            set { length = value;
            // The order is always length, width, height, whichever setter ran. For example,
            // Length=100, Height=50, Width=20 gives "L100*20*50", and setting only Length=5 gives
            // "L5*0*0".
            LengthWidthHeight = "L" + Length.ToString() + "*" + Width.ToString() + "*" + Height.ToString() ;
            }
        }

        public int Height
        {
            get { return height; }
            set { height = value;
            LengthWidthHeight = "L" + Length.ToString() + "*" + Width.ToString() + "*" + Height.ToString();
            
            }
        }

        public int Width
        {
            get { return width; }
            set { width = value;
            LengthWidthHeight = "L" + Length.ToString() + "*" + Width.ToString() + "*" + Height.ToString();
            }
        }
        int length;
        int height;
        int width;
        private string allLengthWidthHeight { get; set; }

        /// <summary>
        /// Same rules as LengthWidthHeight, applied to the overall dimensions.
        /// </summary>
        public string AllLengthWidthHeight
        {
            get
            {
                if (AllLength == 0 & AllHeight == 0 & AllWidth == 0)
                {
                    return null;
                }
                else
                {
                    return allLengthWidthHeight;
                }
            }
            set { this.allLengthWidthHeight = value; }
        }

        public int AllLength
        {
            get { return allLength; }
            set
            {
                allLength = value;
                AllLengthWidthHeight= "L" + AllLength.ToString() + "*" + AllWidth.ToString() + "*" + AllHeight.ToString();
            }
        }

        public int AllHeight
        {
            get { return allHeight; }
            set
            {
                allHeight = value;
                AllLengthWidthHeight = "L" + AllLength.ToString() + "*" + AllWidth.ToString() + "*" + AllHeight.ToString();

            }
        }

        public int AllWidth
        {
            get { return allWidth; }
            set
            {
                allWidth = value;
                AllLengthWidthHeight = "L" + AllLength.ToString() + "*" + AllWidth.ToString() + "*" + AllHeight.ToString();
            }
        }
        int allLength;
        int allHeight;
        int allWidth;
        int moduleResidualCurrentInt;
        public int ModuleResidualCurrentInt
        {
            get { return moduleResidualCurrentInt; }
            // Keeps ModuleResidualCurrent as the decimal text of this value, so 12 becomes "12";
            // assigning ModuleResidualCurrent directly leaves this int unchanged.
            set { moduleResidualCurrentInt = value;
            ModuleResidualCurrent = moduleResidualCurrentInt.ToString();
            }
        }
    }
    /// <summary>
    /// Key and Value raise no notifications; only OnlineVal does, so it is the only property that
    /// refreshes bindings after the item is shown.
    /// </summary>
    public class ImageVMItem : ObservableObject
    {
        public string Key { get; set; }
        public string Value { get; set; } 
        private string _onlineValue;
        public string OnlineVal
        {
            get
            {
                return this._onlineValue;
            }
            set
            {
                this._onlineValue = value;
                this.RaisePropertyChanged(() => OnlineVal);
            }
        }
    }
}
