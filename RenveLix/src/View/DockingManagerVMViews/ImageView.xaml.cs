/*
 * Shows a module's identity and version details as key/value rows in AioListView, setting
 * configured values beside values read from an online device. The view receives its ImageViewModel
 * two ways: through a Messenger message under the ImageViewVMPropertyUpdate token, and through the
 * ImageObject dependency property. Both paths end in OnImageVMPropertyUpdate. That method moves
 * onto the UI thread and then either sets the DataContext and rebuilds the rows through
 * AutoGenControl, or empties the list when the model is null. Rows are rebuilt from scratch on
 * every update, so the list never holds rows from two models at once.
 */
using RenveLix.Model;
using RenveLix.ViewModel.DockingManagerVMModules;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows;
using System.Windows.Controls;

namespace RenveLix.View.DockingManagerVMViews
{
    /// <summary>
    /// ImageView.xaml 的交互逻辑
    /// </summary>
    public partial class ImageView : UserControl
    {
        public ImageView()
        {
            InitializeComponent();
            // Registration uses this instance as the recipient together with the token, so only
            // messages sent with that same token and an ImageViewModel payload reach
            // OnImageVMPropertyUpdate.
            Messenger.Default.Register<ImageViewModel>(this, LanguageSetting.RenveLixVMNotify.ImageViewVMPropertyUpdate, OnImageVMPropertyUpdate);
        }

        /// <summary>
        /// The finalizer removes every Messenger registration held for this instance. It runs only
        /// when the garbage collector finalizes the control, not when the control is unloaded.
        /// </summary>
        ~ImageView()
        {
            Messenger.Default.Unregister(this);
        }

        /// <summary>
        /// Every change to ImageObject, including one made through a binding, goes through
        /// ImageVMPropertyChangedCallback. The default is null, so the callback does not fire until
        /// a value is set.
        /// </summary>
        public static readonly DependencyProperty ImageObjectProperty = DependencyProperty.Register(
           "ImageObject", typeof(ImageViewModel), typeof(ImageView), new PropertyMetadata(null, new PropertyChangedCallback(ImageVMPropertyChangedCallback)));

        public ImageViewModel ImageObject
        {
            get { return (ImageViewModel)GetValue(ImageObjectProperty); }
            set { SetValue(ImageObjectProperty, value); }
        }

        /// <summary>
        /// The callback is static because dependency property callbacks receive the owner as a
        /// DependencyObject. The type test recovers the view before forwarding the new value, which
        /// may be null.
        /// </summary>
        private static void ImageVMPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is ImageView view)
            {
                view.OnImageVMPropertyUpdate((ImageViewModel)e.NewValue);
            }
        }

        /// <summary>
        /// Empties the rows only; DataContext still points at the last non-null model.
        /// </summary>
        private void Clear()
        {
            this.AioListView.Items.Clear();
        }

        public void OnImageVMPropertyUpdate(ImageViewModel imageView)
        {

            // Invoke runs synchronously on the UI thread and blocks the caller until it finishes.
            // This lets messages sent from a worker thread update controls, which WPF allows only
            // from their owning thread.
            this.Dispatcher.Invoke(new Action(() =>
            {
                // A null model clears the rows but leaves the previous DataContext in place.
                if (imageView != null)
                {
                    this.DataContext = imageView;
                    AutoGenControl(imageView);
                }
                else
                {
                    this.Clear();
                }
            }));
        }

        private void AutoGenControl(ImageViewModel imgVM)
        {
            // Clearing first makes each call a full rebuild, so repeated updates for the same
            // model don't stack duplicate rows. Items are added directly, which WPF allows only
            // while the list has no ItemsSource.
            this.AioListView.Items.Clear();
            if (imgVM != null)
            {
                // Online mode fills value_Online from OnlineModuleInfo and adds version rows that
                // exist only on the device. Offline mode shows the same identity rows with "-" in
                // the online column and skips the version rows.
                if (imgVM.IsOnline)
                {
                    // Submodules read SubDeviceName and SubModuleID from the device and label the
                    // ID row with Submodule_ID. Any other module type uses DeviceName and
                    // ModuleID.
                    if (imgVM?.AIoInfo.ModuleType != ModuleType.Submodule)
                    {
                        //模块名
                        if (!string.IsNullOrEmpty(imgVM?.AIoInfo.ModuleName))
                        {
                            // Each row is an anonymous object with key (the label), value (the
                            // configured value) and value_Online (the device value); "-" marks a
                            // column with nothing to show. A null OnlineModuleInfo leaves
                            // value_Online null rather than throwing.
                            AioListView.Items.Add(new
                            {
                                key = LanguageSetting.AIOStringInfo.AIOBoxBase_Name,
                                value = imgVM?.AIoInfo.ModuleName,
                                value_Online = imgVM?.OnlineModuleInfo?.DeviceName
                            });
                        }
                        if (!string.IsNullOrEmpty(imgVM?.AIoInfo.ModuleID))
                        {
                            //模块ID
                            AioListView.Items.Add(new
                            {
                                key = LanguageSetting.AIOStringInfo.AIOBoxBase_ID,
                                value = imgVM?.AIoInfo.ModuleID,
                                value_Online = imgVM?.OnlineModuleInfo?.ModuleID
                            });
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(imgVM?.AIoInfo.ModuleName))
                        {
                            // 子模块名
                            AioListView.Items.Add(new
                            {
                                key = LanguageSetting.AIOStringInfo.AIOBoxBase_Name,
                                value = imgVM?.AIoInfo.ModuleName,
                                value_Online = imgVM?.OnlineModuleInfo?.SubDeviceName
                            });
                        }
                        if (!string.IsNullOrEmpty(imgVM?.AIoInfo.ModuleID))
                        {
                            // 子模块ID
                            AioListView.Items.Add(new
                            {
                                key = LanguageSetting.AIOStringInfo.Submodule_ID,
                                value = imgVM?.AIoInfo.ModuleID,
                                value_Online = imgVM?.OnlineModuleInfo?.SubModuleID
                            });
                        }
                    }
                    //硬件版本
                    if (imgVM?.OnlineModuleInfo?.HardwareVersion != "-")
                    {
                        // A version row is skipped only when the device reports exactly "-". If
                        // OnlineModuleInfo is null, the test becomes null != "-", which is true,
                        // so the row is still added with a null online value.
                        AioListView.Items.Add(new
                        {
                            key = LanguageSetting.AIOStringInfo.AioBox_HardwareVersion,
                            value = "-",
                            value_Online = imgVM?.OnlineModuleInfo?.HardwareVersion
                        });
                    }
                    //软件版本
                    if (imgVM?.OnlineModuleInfo?.SoftwareVersion != "-")
                    {
                        // Same rule as the hardware version row: only an exact "-" suppresses it.
                        AioListView.Items.Add(new
                        {
                            key = LanguageSetting.AIOStringInfo.AioBox_SoftwareVersion,
                            value = "-",
                            value_Online = imgVM?.OnlineModuleInfo?.SoftwareVersion
                        });
                    }
                    //软件日期
                    if (imgVM?.OnlineModuleInfo?.SoftwareDate != "-")
                    {
                        AioListView.Items.Add(new
                        {
                            key = LanguageSetting.AIOStringInfo.SoftwareDate,
                            value = "-",
                            value_Online = imgVM?.OnlineModuleInfo?.SoftwareDate
                        });
                    }

                    //硬件版本编号
                    if (imgVM?.OnlineModuleInfo?.HardwareNum != "-")
                    {
                        AioListView.Items.Add(new
                        {
                            key = LanguageSetting.AIOStringInfo.AioBox_HardwareNum,
                            value = "-",
                            value_Online = imgVM?.OnlineModuleInfo?.HardwareNum
                        });
                    }
                    // OEM builds hide the vendor row in both online and offline mode; the
                    // description and current rows don't depend on this flag.
                    if (!CnifLibX.ProjectBill.IsOem)
                    {
                        //厂商名称
                        if (!string.IsNullOrEmpty(imgVM?.AIoInfo.VendorName))
                        {
                            AioListView.Items.Add(new
                            {
                                key = LanguageSetting.AIOStringInfo.AIOBoxVendorName,
                                value = imgVM?.AIoInfo.VendorName,
                                value_Online = "-"
                            });
                        }
                    }
                    //描述
                    if (!string.IsNullOrEmpty(imgVM?.AIoInfo.Description))
                    {
                        AioListView.Items.Add(new
                        {
                            key = LanguageSetting.AIOStringInfo.AIOBoxBase_Description,
                            value = imgVM?.AIoInfo.Description,
                            value_Online = "-"
                        });
                    }
                    //耗电电流
                    if (!string.IsNullOrEmpty(imgVM?.AIoInfo.PowerConsumption))
                    {
                        // The current value is stored without a unit and gets "mA" appended, so
                        // "120" shows as "120mA".
                        AioListView.Items.Add(new
                        {
                            key = LanguageSetting.AIOStringInfo.Current_consumption,
                            value = imgVM?.AIoInfo.PowerConsumption + "mA",
                            value_Online = "-"
                        });
                    }
                }
                else
                {
                    // The offline branch repeats the identity, vendor, description and current
                    // rows with every online column set to "-". A change to these rows in one
                    // branch usually needs the same change in the other.
                    if (imgVM?.AIoInfo.ModuleType != ModuleType.Submodule)
                    {
                        //模块名
                        if (!string.IsNullOrEmpty(imgVM?.AIoInfo.ModuleName))
                        {
                            AioListView.Items.Add(new
                            {
                                key = LanguageSetting.AIOStringInfo.AIOBoxBase_Name,
                                value = imgVM?.AIoInfo.ModuleName,
                                value_Online = "-"
                            });
                        }
                        if (!string.IsNullOrEmpty(imgVM?.AIoInfo.ModuleID))
                        {
                            //模块ID
                            AioListView.Items.Add(new
                            {
                                key = LanguageSetting.AIOStringInfo.AIOBoxBase_ID,
                                value = imgVM?.AIoInfo.ModuleID,
                                value_Online = "-"
                            });
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(imgVM?.AIoInfo.ModuleName))
                        {
                            // 子模块名
                            AioListView.Items.Add(new
                            {
                                key = LanguageSetting.AIOStringInfo.AIOBoxBase_Name,
                                value = imgVM?.AIoInfo.ModuleName,
                                value_Online = "-"
                            });
                        }
                        if (!string.IsNullOrEmpty(imgVM?.AIoInfo.ModuleID))
                        {
                            // 子模块ID
                            AioListView.Items.Add(new
                            {
                                key = LanguageSetting.AIOStringInfo.Submodule_ID,
                                value = imgVM?.AIoInfo.ModuleID,
                                value_Online = "-"
                            });
                        }
                    }
                    // Same OEM rule as in online mode.
                    if (!CnifLibX.ProjectBill.IsOem)
                    {
                        //厂商名称
                        if (!string.IsNullOrEmpty(imgVM?.AIoInfo.VendorName))
                        {
                            AioListView.Items.Add(new
                            {
                                key = LanguageSetting.AIOStringInfo.AIOBoxVendorName,
                                value = imgVM?.AIoInfo.VendorName,
                                value_Online = "-"
                            });
                        }
                    }
                    //描述
                    if (!string.IsNullOrEmpty(imgVM?.AIoInfo.Description))
                    {
                        AioListView.Items.Add(new
                        {
                            key = LanguageSetting.AIOStringInfo.AIOBoxBase_Description,
                            value = imgVM?.AIoInfo.Description,
                            value_Online = "-"
                        });
                    }
                    //耗电电流
                    if (!string.IsNullOrEmpty(imgVM?.AIoInfo.PowerConsumption))
                    {
                        AioListView.Items.Add(new
                        {
                            key = LanguageSetting.AIOStringInfo.Current_consumption,
                            value = imgVM?.AIoInfo.PowerConsumption + "mA",
                            value_Online = "-"
                        });
                    }
                }
            }
        }
    }
}
