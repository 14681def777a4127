/*
 * Builds a toolbar of icon buttons from a ToolMenuViewModel, which arrives either through the
 * MenuButtonsChangeObject binding or through a "ToolMenuUpdate" message registered in the
 * constructor. Both routes go through OnMenuButtonsVMPropertyUpdate, which runs on the UI
 * dispatcher, sets the panel's DataContext, and then rebuilds the panel's children or clears them.
 * A rebuild adds a logo when the list has at least one button. It then adds one MyMenuButton for
 * each enabled button whose icon file exists, and a clickable text label for eight fixed tooltip
 * strings.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using RenveLix.ViewModel.DockingManagerVMModules;
using System.Windows.Threading;
using LanguageSetting;

namespace RenveLix.View.DockingManagerVMViews
{
    /// <summary>
    /// ToolMenuViewChange.xaml 的交互逻辑
    /// </summary>
    public partial class ToolMenuViewChange : UserControl
    {
        /// <summary>
        /// The toolbar can be fed two ways: by binding this property, or by a messenger message
        /// under the "ToolMenuUpdate" token. Both paths end in OnMenuButtonsVMPropertyUpdate.
        /// </summary>
        public static readonly DependencyProperty MenuButtonsChangeObjectProperty = DependencyProperty.Register(
            "MenuButtonsChangeObject", typeof(ToolMenuViewModel), typeof(ToolMenuViewChange),
            new PropertyMetadata(null, new PropertyChangedCallback(MenuButtonsPropertyChangedCallback)));

        public ToolMenuViewChange()
        {
            InitializeComponent();
            // The messenger runs the handler on the sending thread, which is why
            // OnMenuButtonsVMPropertyUpdate marshals its work through the Dispatcher.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<ToolMenuViewModel>(
                this, "ToolMenuUpdate", OnMenuButtonsVMPropertyUpdate);
        }

        ~ToolMenuViewChange()
        {
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister(this);
        }

        public ToolMenuViewModel MenuButtonsChangeObject
        {
            get
            {
                return (ToolMenuViewModel)this.GetValue(MenuButtonsChangeObjectProperty);
            }
            set
            {
                this.SetValue(MenuButtonsChangeObjectProperty, value);
            }
        }

        private static void MenuButtonsPropertyChangedCallback(DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            ToolMenuViewChange m = sender as ToolMenuViewChange;
            if (m != null)
            {
                // Setting the property to null passes null on, and that clears the panel.
                m.OnMenuButtonsVMPropertyUpdate((ToolMenuViewModel)e.NewValue);
            }
        }

        public void OnMenuButtonsVMPropertyUpdate(ToolMenuViewModel toolMenuView)
        {
            // Invoke is synchronous, so the binding or message sender waits until the panel has
            // been rebuilt.
            this.Dispatcher.Invoke(new System.Action(() =>
            {
                // DataContext is assigned even when the model is null, so the panel's bindings
                // drop the old model before Clear runs.
                StackPanel_Button.DataContext = toolMenuView;
                if (toolMenuView != null)
                {
                    AutoGenControl(toolMenuView);
                }
                else
                {
                    Clear();
                }
            }));
        }

        private void AutoGenControl(ToolMenuViewModel MenuViewModel)
        {
            if (MenuViewModel.toolMenuButtonModels != null)
            {
                // Clearing first means repeated updates replace the buttons instead of stacking
                // duplicates.
                StackPanel_Button.Children.Clear();
                // Icons are loaded from the Images\Buttons folder beside the executable, by file
                // name, where MyMenuButton reads them too.
                string basePath = AppDomain.CurrentDomain.BaseDirectory + "\\Images\\Buttons\\";
                //logo
                if (MenuViewModel.toolMenuButtonModels.Count > 0)
                {
                    // Reached only for a non-empty list, so an empty list leaves a blank panel;
                    // the logo is skipped without error if its file is absent.
                    string path1 = basePath + "title_logo.png";
                    if (File.Exists(path1))
                    {
                        Image png = new Image();
                        BitmapImage image = new BitmapImage();
                        // BitmapImage only accepts UriSource between BeginInit and EndInit, and
                        // the load happens at EndInit.
                        image.BeginInit();
                        image.UriSource = new Uri(path1);
                        image.EndInit();
                        png.Source = image;
                        StackPanel_Button.Children.Add(png);
                        png.Height = 24;
                        png.Width = 8;
                    }
                }
                //按鈕
                foreach (var item in MenuViewModel.toolMenuButtonModels)
                {
                    // Disabled buttons are left out entirely, and so are buttons with no icon
                    // file; for example, PicNane "open" needs Images\Buttons\open.png.
                    if (item.Enable == true)
                    {
                        string path = basePath + item.PicNane + ".png";

                        if (File.Exists(path))
                        {
                            RenveLix.Controls.MyMenuButton mybutton = new Controls.MyMenuButton(item);
                            StackPanel_Button.Children.Add(mybutton);


                            //获取按钮注释
                            if ((item.ToolTip == AIOStringInfo.New_Project)
                                || (item.ToolTip == AIOStringInfo.SaveProject)
                                || (item.ToolTip == AIOStringInfo.SearchDevice)
                                || (item.ToolTip == AIOStringInfo.MainMenuOnlineUpdate)
                                || (item.ToolTip == AIOStringInfo.Online)
                                || (item.ToolTip == AIOStringInfo.CommboardDisConnect)
                                || (item.ToolTip == AIOStringInfo.CommboardUploadConfig)
                                || (item.ToolTip == AIOStringInfo.CommboardDownloadConfig))
                            {
                                // Only a tooltip equal to one of these eight AIOStringInfo strings
                                // gets a visible text label beside its button.
                                TextBlock textBlock = new TextBlock();
                                textBlock.Text = item.ToolTip;
                                textBlock.HorizontalAlignment = HorizontalAlignment.Center;
                                textBlock.VerticalAlignment = VerticalAlignment.Center;
                                textBlock.Margin = new Thickness() { Right = 4 };
                                // The label runs the same MenuButtonUp_Do handler as the item, so
                                // clicking the text acts like clicking the button.
                                textBlock.MouseLeftButtonUp += new MouseButtonEventHandler(item.MenuButtonUp_Do);
                                textBlock.Cursor = Cursors.Hand;
                                StackPanel_Button.Children.Add(textBlock);
                            }
                        }
                    }

                }
            }
            else
            {
                // A non-null model with a null button list empties the panel, just as a null model
                // does.
                Clear();
            }

        }

        private void Clear()
        {
            StackPanel_Button.Children.Clear();
        }
    }
}
