/*
 * Shows installation pictures and a short text summary for an ImageViewModel. The view model
 * arrives either through the ImageObject dependency property or through a Messenger message sent
 * with the token "OnImageVMPropertyUpdate". Both routes end in OnImageVMPropertyUpdate, which, on
 * the UI thread, sets the DataContext and then rebuilds or empties two stack panels.
 * AutoGenControl fills StackPanel_Image with a MyBorderImage for each picture file it finds under
 * the application's InformationImage folder. It then fills StackPanel_Info with labels whose lines
 * depend on whether the install info is a coupler or a module; any other kind leaves both panels
 * empty.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using RenveLix.Controls;
using RenveLix.Model;
using RenveLix.ViewModel.DockingManagerVMModules;
using GalaSoft.MvvmLight.Messaging;
using LanguageSetting;

namespace RenveLix.View.DockingManagerVMViews
{
    /// <summary>
    ///     InstallationInformationImage.xaml 的交互逻辑
    /// </summary>
    public partial class InstallationInformationImage : UserControl
    {
        #region 附加依赖属性

        ///<summary>
        /// 图片路径列表
        ///</summary>
        public static readonly DependencyProperty ImageObjectProperty =
            DependencyProperty.Register(
                "ImageObject",
                typeof (ImageViewModel),
                typeof (InstallationInformationImage),
                new PropertyMetadata(null, ImageVMPropertyChangedCallback));

        #endregion

        #region CLR依赖属性

        /// <summary>
        /// CLR wrapper for ImageObjectProperty; setting it directly or through a binding raises
        /// ImageVMPropertyChangedCallback with the new value.
        /// </summary>
        public ImageViewModel ImageObject
        {
            get { return (ImageViewModel) GetValue(ImageObjectProperty); }
            set { SetValue(ImageObjectProperty, value); }
        }

        /// <summary>
        ///     属性变更触发的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void ImageVMPropertyChangedCallback(DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            // The cast guards against the callback being raised for another owner type; in that
            // case nothing happens.
            var view = sender as InstallationInformationImage;
            if (view != null)
                view.OnImageVMPropertyUpdate((ImageViewModel) e.NewValue);
        }

        /// <summary>
        ///     当Image发生了附加依赖属性 改变时变被通知 ，此时进行界面更新
        /// </summary>
        /// <param name="imageView"></param>
        public void OnImageVMPropertyUpdate(ImageViewModel imageView)
        {
            // Invoke runs the update synchronously on the control's UI thread, so a message sent
            // from a worker thread can still create and add controls.
            Dispatcher.Invoke(new Action(() =>
            {
                // DataContext is set before the panels are rebuilt, so XAML bindings follow the
                // new object and become null when the view is cleared.
                DataContext = imageView;
                if (imageView != null)
                    AutoGenControl(imageView);
                else
                    Clear();
            }));
        }

        #endregion

        #region CLR

        public InstallationInformationImage()
        {
            InitializeComponent();
            // The second path into the update: any ImageViewModel sent with this token is handled
            // like a property change, and derived message types are not received.
            Messenger.Default.Register<ImageViewModel>(this, "OnImageVMPropertyUpdate", OnImageVMPropertyUpdate, false);
        }

        ~InstallationInformationImage()
        {
            // Removes every Messenger registration of this instance, but only once the garbage
            // collector finalizes the control.
            Messenger.Default.Unregister(this);
        }

        /// <summary>
        ///     依据原始数据自动布局图片
        /// </summary>
        /// <param name="imgVM"></param>
        private void AutoGenControl(ImageViewModel imgVM)
        {
            // Both flags are read; an object that is neither a coupler nor a module clears both
            // panels instead.
            if (imgVM.InstallInfo.IsCoupler | imgVM.InstallInfo.IsModule)
            {
                // When the name list is null, the image panel is not touched and only the info
                // panel below is rebuilt.
                if (imgVM.InstallInfo.PicName != null)
                {
                    StackPanel_Image.Children.Clear();
                    var dir = AppDomain.CurrentDomain.BaseDirectory + @"InformationImage\";
                    foreach (var mainPic in imgVM.InstallInfo.PicName)
                    {
                        // Entries with a module name point to a picture folder; entries without
                        // one name a file directly.
                        if (!string.IsNullOrEmpty(mainPic.ModuleName))
                        {
                            // For example, a PicName of "AB" gives
                            // BaseDirectory\InformationImage\AB\image\1.png, captioned with the
                            // module name.
                            var path = dir + mainPic.PicName + @"\image\1.png";
                            if (File.Exists(path))
                            {
                                var child = new MyBorderImage(path, 199, mainPic.ModuleName);
                                StackPanel_Image.Children.Add(child);
                            }
                            else
                            {
                                // Retries with the folder name in upper case, so "ab" also finds
                                // AB\image\1.png; if neither file exists, the entry is skipped
                                // without a message.
                                path = dir + mainPic.PicName.ToUpper() + @"\image\1.png";
                                if (File.Exists(path))
                                {
                                    var child2 = new MyBorderImage(path, 199, mainPic.ModuleName);
                                    StackPanel_Image.Children.Add(child2);
                                }
                            }
                        }
                        else
                        {
                            // The name is used as a file right under the InformationImage folder,
                            // not as a subfolder.
                            var path = $@"{dir}\{mainPic.PicName}";
                            if (File.Exists(path))
                            {
                                var child = new MyBorderImage(path, 199, mainPic.PicName);
                                StackPanel_Image.Children.Add(child);
                            }
                            else
                            {
                                // Fallback by extension, case-insensitive: a name containing
                                // ".png" shows the generic image\1.png, and one containing ".csv",
                                // such as "x.csv", shows op\Scan.png. ".png" is tested first, and
                                // any other name keeps the missing path, so nothing is added.
                                if (mainPic.PicName.ToUpper().Contains(@".PNG"))
                                    path = dir + @"\image\1.png";
                                else if (mainPic.PicName.ToUpper().Contains(@".CSV"))
                                    path = dir + @"\op\Scan.png";
                                if (File.Exists(path))
                                {
                                    var child2 = new MyBorderImage(path, 199, mainPic.PicName);
                                    StackPanel_Image.Children.Add(child2);
                                }
                            }
                        }
                    }
                }

                // Coupler is tested first, so an object flagged as both coupler and module gets
                // the coupler layout, which adds residual current and total size lines.
                if (imgVM.InstallInfo.IsCoupler)
                {
                    StackPanel_Info.Children.Clear();
                    var label = new Label();
                    label.FontSize = 16;
                    label.Content = imgVM.AIoInfo.ModuleName ?? "";

                    StackPanel_Info.Children.Add(label);
                    var label2 = new Label();
                    label2.FontSize = 12;
                    label2.Content = AIOStringInfo.AIOBoxBase_Description + AIOStringInfo.Colon +
                                     imgVM.AIoInfo.Description;
                    StackPanel_Info.Children.Add(label2);

                    var label3 = new Label();
                    label3.FontSize = 12;
                    // A value that already holds "mA" is shown as output current, with the unit
                    // stripped and appended again, so "500mA" stays "500mA"; a bare "120" is shown
                    // as consumption, "120mA".
                    if (imgVM.AIoInfo.PowerConsumption.Contains("mA"))
                    {
                        label3.Content = AIOStringInfo.current_output + AIOStringInfo.Colon +
                                         imgVM.AIoInfo.PowerConsumption.Replace("mA", "") + "mA";
                    }
                    else
                    {
                        label3.Content = AIOStringInfo.Current_consumption + AIOStringInfo.Colon +
                                         imgVM.AIoInfo.PowerConsumption + "mA";
                    }
                    StackPanel_Info.Children.Add(label3);

                    var label4 = new Label();
                    label4.FontSize = 12;
                    label4.Content = AIOStringInfo.module_size + AIOStringInfo.Colon +
                                     imgVM.InstallInfo.LengthWidthHeight + "cm";
                    StackPanel_Info.Children.Add(label4);
                    var label5 = new Label();
                    label5.FontSize = 12;
                    label5.Content = AIOStringInfo.adapter_residual_current + AIOStringInfo.Colon +
                                     imgVM.InstallInfo.ModuleResidualCurrent + "mA";
                    StackPanel_Info.Children.Add(label5);
                    // This optional line is shown as raw text, with no caption or unit, and only
                    // when it is non-empty.
                    if (!string.IsNullOrEmpty(imgVM.InstallInfo.EachPowerModuleCurrent))
                    {
                        var label55 = new Label();
                        label55.FontSize = 12;
                        label55.Content = imgVM.InstallInfo.EachPowerModuleCurrent;
                        StackPanel_Info.Children.Add(label55);
                    }
                    var label6 = new Label();
                    label6.FontSize = 12;
                    label6.Content = AIOStringInfo.total_size + AIOStringInfo.Colon +
                                     imgVM.InstallInfo.AllLengthWidthHeight + "cm";
                    StackPanel_Info.Children.Add(label6);
                }
                else if (imgVM.InstallInfo.IsModule)
                {
                    // The module layout repeats the name, description and current lines, but has
                    // no total size line.
                    StackPanel_Info.Children.Clear();
                    var label = new Label();
                    label.FontSize = 16;
                    label.Content = imgVM.AIoInfo.ModuleName ?? "";

                    StackPanel_Info.Children.Add(label);
                    var label2 = new Label();
                    label2.FontSize = 12;
                    label2.Content = AIOStringInfo.AIOBoxBase_Description + AIOStringInfo.Colon +
                                     imgVM.AIoInfo.Description;
                    StackPanel_Info.Children.Add(label2);

                    var label3 = new Label();
                    label3.FontSize = 12;
                    if (imgVM.AIoInfo.PowerConsumption.Contains("mA"))
                    {
                        label3.Content = AIOStringInfo.current_output + AIOStringInfo.Colon +
                                         imgVM.AIoInfo.PowerConsumption.Replace("mA", "") + "mA";
                    }
                    else
                    {
                        label3.Content = AIOStringInfo.Current_consumption + AIOStringInfo.Colon +
                                         imgVM.AIoInfo.PowerConsumption + "mA";
                    }
                    StackPanel_Info.Children.Add(label3);
                    // Only power modules show residual current, under a caption different from the
                    // coupler's adapter residual current.
                    if (imgVM.InstallInfo.IsPowerModule)
                    {
                        var label5 = new Label();
                        label5.FontSize = 12;
                        label5.Content = AIOStringInfo.module_residual_current + AIOStringInfo.Colon +
                                         imgVM.InstallInfo.ModuleResidualCurrent + "mA";
                        StackPanel_Info.Children.Add(label5);
                    }
                    var label4 = new Label();
                    label4.FontSize = 12;
                    label4.Content = AIOStringInfo.module_size + AIOStringInfo.Colon +
                                     imgVM.InstallInfo.LengthWidthHeight + "cm";
                    StackPanel_Info.Children.Add(label4);
              
                }
            }
            else
                Clear();
        }

        /// <summary>
        ///     清空界面图片
        /// </summary>
        private void Clear()
        {
            // Used both when the view model is null and when it is neither coupler nor module.
            StackPanel_Image.Children.Clear();
            StackPanel_Info.Children.Clear();
        }

        #endregion
    }
}
