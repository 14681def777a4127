/*
 * Backs a dialog where the user picks a device access point from the loaded GSD profile, chooses
 * serial or Ethernet with a COM port or IP address, and has the projects manager create a module.
 * InitDataItem must run first: it keeps the projects manager, copies its project name and fills
 * DevAccessPointItemList from the profile. If the profile cannot be read, it shows an error box
 * and sets DialogResult to false. OKCommand validates the selection and port, sends any problem as
 * a CreateNewBoxVMShowErrMessage, then calls CreateModule and sets DialogResult to true. The
 * SelectDevAccessPointItem and SelectInterface setters keep the interface on serial whenever the
 * selected item has ConfigTCP false.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using RenveLix.Messages;
using RenveLix.ViewModel.DockingManagerVMModules;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace RenveLix.ViewModel
{
    public class CreateNewBoxIOWinVM : ViewModelBase
    {


        /// <summary>
        /// Assigned only by InitDataItem; if OK runs before that, CreateModule is called on null
        /// and the resulting exception is only logged.
        /// </summary>
        private ProjectsManager _projectsManager;

        /// <summary>
        /// Defaults are written to backing fields, so no change notifications are raised and the
        /// SelectInterface coercion is bypassed; no item is selected at this point anyway.
        /// </summary>
        public CreateNewBoxIOWinVM()
        {
            selectedCOM = "COM1";
            _deviceIP = "192.168.0.10";
            selectInterface = LanguageSetting.AIOStringInfo.SerialPort;//默认串口模式
            this._devAccessPointItemList = new ObservableCollection<DevAccessPointItem>();
            // OKCommand is created once here, unlike CancelCommand, which builds a new command on
            // each read.
            OKCommand = new RelayCommand(CreateBoxIOBySelectedItem);
        }

        private string projectName;

        /// <summary>
        /// 项目名称
        /// </summary>
        public string ProjectName
        {
            get { return projectName; }
            // Raises no change notification, so it should be set before the view reads it.
            set { projectName = value; }
        }



        /// <summary>
        /// 初始化相关数据
        /// </summary>
        /// <param name="projectsManager"></param>
        public void InitDataItem(ProjectsManager projectsManager)
        {
            _projectsManager = projectsManager;
            ProjectName = projectsManager.ProjectName;


            IEnumerable<GSDPro.DeviceAccessPointItem> items;

            // The data source is evaluated when the query is built even though the select is
            // deferred, so a null anywhere in the profile chain throws inside this try.
            try
            {
                items = from m in GSDPro.PubFile._iSo15745Profile.ProfileBody.ApplicationProcess.DeviceAccessPointList
                        select m;
            }
            catch
            {
                System.Windows.Forms.MessageBox.Show(LanguageSetting.AIOStringInfo.GSDError, LanguageSetting.AIOStringInfo.Tips);
                DialogResult = false;
                // Returns before touching the list, so it stays empty.
                return;
            }

            // Repeats the query from the try block; the entries below are built under a second
            // guard.
            items = from m in GSDPro.PubFile._iSo15745Profile.ProfileBody.ApplicationProcess.DeviceAccessPointList
                    select m;

            try
            {
            // An empty access point list is not an error: nothing is added and no message is
            // shown.
            if (GSDPro.PubFile._iSo15745Profile.ProfileBody.ApplicationProcess.DeviceAccessPointList.Any())
            {
                List<GSDPro.DeviceAccessPointItem> tmpItemList = items.ToList();

                foreach (var item in tmpItemList)
                {

                    // Names and descriptions are looked up by text ID; a missing ModuleInfo, Name
                    // or InfoText throws into the catch below, leaving entries added so far in the
                    // list.
                    DevAccessPointItem deviceAccessPointItem = new DevAccessPointItem()
                    {
                        ItemID = item.ModuleIdentNumber,

                        DisplayName = GSDPro.PubFile._iSo15745Profile.GetTextByTextID(item.ModuleInfo.Name.TextId),

                        DisplayDescription = GSDPro.PubFile._iSo15745Profile.GetTextByTextID(item.ModuleInfo.InfoText.TextId),

                        ConfigTCP = item.ModuleInfo.ConfigTCP
                    };

                    // The list is not cleared beforehand, so calling InitDataItem twice adds each
                    // entry again.
                    DevAccessPointItemList.Add(deviceAccessPointItem);

                }
            }
            }
            catch
            {
                System.Windows.Forms.MessageBox.Show(LanguageSetting.AIOStringInfo.GSDError, LanguageSetting.AIOStringInfo.Tips);
                DialogResult = false;
            }
        }


        /// <summary>
        ///根据所选的模块类型，添加至指定列表
        /// </summary>
        public void CreateBoxIOBySelectedItem()
        {
            try
            {
                // The null-conditional makes both a missing selection and an item with an empty ID
                // give the same message.
                if (string.IsNullOrEmpty(SelectDevAccessPointItem?.ItemID))
                {
                    AIOMessage.Send(new CreateNewBoxVMShowErrMessage(LanguageSetting.AIOStringInfo.Tip_W_SelectCommboard));
                    return;
                }

                // The COM port is required only in serial mode; for example, Ethernet with an
                // empty COM passes. The non-short-circuit & evaluates both sides, which has no
                // side effect here.
                if (string.IsNullOrEmpty(SelectedCOM) & SelectInterface == LanguageSetting.AIOStringInfo.SerialPort)
                {
                    AIOMessage.Send(new CreateNewBoxVMShowErrMessage(LanguageSetting.AIOStringInfo.Tip_W_SelectPort));

                    return;
                }

                // Both the COM port and the IP address are passed regardless of the chosen
                // interface.
                _projectsManager.CreateModule(SelectDevAccessPointItem.ItemID, SelectInterface, SelectedCOM,DeviceIP, SelectDevAccessPointItem.DisplayName);

                // Reached only if CreateModule returned without throwing.
                DialogResult = true;
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; DialogResult keeps its previous value.
                LoggerFactory.GetLogger().Error(ex.Message, ex);
            }
        }


        private DevAccessPointItem selectDevAccessPointItem;


        public DevAccessPointItem SelectDevAccessPointItem
        {
            get { return selectDevAccessPointItem; }
            // Choosing an item without TCP support forces the interface back to serial through the
            // field and raises SelectInterface by hand. Choosing a TCP-capable item leaves the
            // current interface unchanged.
            set
            {

                this.selectDevAccessPointItem = value;
                if (selectDevAccessPointItem != null && !selectDevAccessPointItem.ConfigTCP)
                {
                    selectInterface = LanguageSetting.AIOStringInfo.SerialPort;
                    RaisePropertyChanged("SelectInterface");
                }

                RaisePropertyChanged("IsNotComEnable");//串口的IP地址控件
            }
        }

        /// <summary>
        /// 可用背板列表
        /// </summary>

        private ObservableCollection<DevAccessPointItem> _devAccessPointItemList;
        /// <summary>
        /// Get-only, so bindings keep the same collection instance while its contents change.
        /// </summary>
        public ObservableCollection<DevAccessPointItem> DevAccessPointItemList
        {
            get { return _devAccessPointItemList; }


        }

        private string selectedCOM;

        public string SelectedCOM
        {
            get { return selectedCOM; }
            set
            {
                selectedCOM = value;

                RaisePropertyChanged(() => SelectedCOM);
            }
        }

        private string _deviceIP;


        public string DeviceIP
        {
            get { return _deviceIP; }
            set
            {
                _deviceIP = value;
                RaisePropertyChanged(() => DeviceIP);
            }
        }

        private string selectInterface;

        /// <summary>
        /// 扩展口类型
        /// </summary>
        public string SelectInterface
        {
            get { return selectInterface; }
            set
            {
                // The first else pairs with the inner if and the second with the outer one. With
                // no selection, or with a TCP-capable item, any value is stored. Otherwise every
                // value becomes serial; for example, asking for Ethernet on such an item shows a
                // message box and stores SerialPort.
                if (SelectDevAccessPointItem != null)
                    if (SelectDevAccessPointItem.ConfigTCP)
                    {
                        selectInterface = value;
                    }
                    else
                    {
                        if (value == LanguageSetting.AIOStringInfo.Ethernet)
                        {
                            System.Windows.Forms.MessageBox.Show(LanguageSetting.AIOStringInfo.NotSupportTCPConfig, SelectDevAccessPointItem.DisplayName);
                        }
                        selectInterface = LanguageSetting.AIOStringInfo.SerialPort;


                    }
                else
                {
                    selectInterface = value;
                }


                // Raised even when the value was replaced, so bindings pick up the coerced value.
                RaisePropertyChanged(() => SelectInterface);
            }
        }


        private bool? dialogResult;
        /// <summary>
        /// Null until set; false after Cancel or a failed load, true after a successful creation.
        /// </summary>
        public bool? DialogResult
        {
            get { return dialogResult; }
            set { dialogResult = value; RaisePropertyChanged("DialogResult"); }
        }


        private bool _isBusy;

        /// <summary>
        /// 忙碌状态
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                RaisePropertyChanged(() => IsBusy);
            }
        }


        public RelayCommand OKCommand { get; private set; }

        public RelayCommand CancelCommand
        {
            get
            {
                // Each read returns a new command that only sets DialogResult to false.
                return new RelayCommand(() =>
                {
                    DialogResult = false;
                });
            }
        }

    }
}
