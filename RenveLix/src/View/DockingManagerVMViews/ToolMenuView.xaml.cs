/*
 * Fills a horizontal button strip from the tool-menu view model. It does this whenever the
 * MenuButtonsObject dependency property changes or a "ToolMenuUpdate" message arrives. Both routes
 * go through OnMenuButtonsVMPropertyUpdate on the UI thread. That method sets the strip's
 * DataContext and then regenerates or clears the strip's children. Each enabled button model is
 * shown only when its image file exists under the application's Images\Buttons folder. A few
 * chosen buttons also get a clickable text label.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using RenveLix.Controls;
using GalaSoft.MvvmLight.Messaging;

namespace RenveLix.View.DockingManagerVMViews
{
    /// <summary>
    /// ToolMenuView.xaml 的互動邏輯
    /// </summary>
    public partial class ToolMenuView : UserControl
    {

        #region "Dependency Property"
        /// <summary>
        /// Default value is null. Each change, including one made through a binding, triggers
        /// MenuButtonsPropertyChangedCallback.
        /// </summary>
        public static readonly DependencyProperty MenuButtonsObjectProperty =
        DependencyProperty.Register("MenuButtonsObject", typeof(RenveLix.ViewModel.DockingManagerVMModules.ToolMenuViewModel)
                , typeof(ToolMenuView), new PropertyMetadata(null, MenuButtonsPropertyChangedCallback));


        public RenveLix.ViewModel.DockingManagerVMModules.ToolMenuViewModel MenuButtonsObject
        {
            get
            {
                return (RenveLix.ViewModel.DockingManagerVMModules.ToolMenuViewModel)GetValue(MenuButtonsObjectProperty);
            }
            set
            {
                SetValue(MenuButtonsObjectProperty, value);
            }
        }
        /// <summary>
        /// A value that is not a ToolMenuViewModel is cast to null, so the strip is cleared.
        /// </summary>
        private static void MenuButtonsPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var control = sender as ToolMenuView; //To handle when the dependency property changes
            if (control != null)
            {
                control.OnMenuButtonsVMPropertyUpdate((e.NewValue) as RenveLix.ViewModel.DockingManagerVMModules.ToolMenuViewModel);
            }
        }

        /// <summary>
        /// Dispatcher.Invoke runs the rebuild synchronously on the UI thread. The DataContext is
        /// set before the children are rebuilt, so a null model also leaves the strip with no
        /// context.
        /// </summary>
        public void OnMenuButtonsVMPropertyUpdate(RenveLix.ViewModel.DockingManagerVMModules.ToolMenuViewModel toolMenuView)
        {
           Dispatcher.Invoke(new Action(() =>
            {
                StackPanel_Button.DataContext = toolMenuView;
                if (null != toolMenuView)
                {
                    AutoGenControl(toolMenuView);
                }
                else
                {
                    Clear();
                }
              
            })); ;
        }

        #endregion

        public ToolMenuView()
        {
            InitializeComponent();
            // Messages carrying the token "ToolMenuUpdate" take the same path as a property
            // change.
            Messenger.Default.Register<RenveLix.ViewModel.DockingManagerVMModules.ToolMenuViewModel>(this, "ToolMenuUpdate",
                (model) => OnMenuButtonsVMPropertyUpdate(model));
        }


        /// <summary>
        /// Regenerates the strip from scratch on every call. The order of toolMenuButtonModels
        /// decides the left-to-right order of the buttons.
        /// </summary>
        private void AutoGenControl(RenveLix.ViewModel.DockingManagerVMModules.ToolMenuViewModel MenuViewModel)
        {
            // A null button list clears the strip. An empty list also clears it, but adds no logo.
            if (null!= MenuViewModel.toolMenuButtonModels)
            {
                StackPanel_Button.Children.Clear();

                var basePath = AppDomain.CurrentDomain.BaseDirectory + "\\Images\\Buttons\\";
                // The logo is added whenever the list is non-empty, even if no model is enabled.
                // If logo.png is missing, the logo is skipped silently.
                if (MenuViewModel.toolMenuButtonModels.Count > 0)
                {
                    var logoPath = basePath + "logo.png";
                    if (File.Exists(logoPath))
                    {
                        Image image = new Image();
                        BitmapImage bitmapimage = new BitmapImage();
                        bitmapimage.BeginInit();
                        bitmapimage.UriSource = new Uri(logoPath);
                        bitmapimage.EndInit();
                        image.Source = bitmapimage;
                        StackPanel_Button.Children.Add(image);
                        // The logo is sized to 8 by 24, a narrow lead-in before the first button.
                        image.Height = 24;
                        image.Width = 8;
                    }
                }

                foreach (var FunctionModel in MenuViewModel.toolMenuButtonModels)
                {
                    if (FunctionModel.Enable)
                    {
                        // For example, a PicNane of "Save" looks for basePath + "Save.png". A
                        // disabled model or a missing image gets neither a button nor a label.
                        var picPath = basePath + FunctionModel.PicNane +".png";
                        if (File.Exists(picPath))
                        {
                            MyMenuButton myweburl = new MyMenuButton(FunctionModel);
                            StackPanel_Button.Children.Add(myweburl);
                            //簡單簡版 的 功能按鈕
                            if (FunctionModel.ToolTip == LanguageSetting.AIOStringInfo.New_Project ||
                            FunctionModel.ToolTip == LanguageSetting.AIOStringInfo.SaveProject ||
                            FunctionModel.ToolTip == LanguageSetting.AIOStringInfo.SearchDevice ||
                            FunctionModel.ToolTip == LanguageSetting.AIOStringInfo.MainMenuOnlineUpdate ||
                            FunctionModel.ToolTip == LanguageSetting.AIOStringInfo.Online ||
                            FunctionModel.ToolTip == LanguageSetting.AIOStringInfo.CommboardDisConnect ||
                            FunctionModel.ToolTip == LanguageSetting.AIOStringInfo.CommboardUploadConfig ||
                            FunctionModel.ToolTip == LanguageSetting.AIOStringInfo.CommboardDownloadConfig)
                            {
                                // The label is added only when ToolTip equals one of eight
                                // localized strings, so matching follows the current language's
                                // text. It sits right after its button.
                                TextBlock text = new TextBlock();
                                text.Text = FunctionModel.ToolTip;
                                text.HorizontalAlignment = HorizontalAlignment.Center;
                                text.VerticalAlignment = VerticalAlignment.Center;
                                text.Margin = new Thickness { Right = 4 };
                                // Clicking the label runs the model's own MenuButtonUp_Do handler,
                                // the same action object the button is built from.
                                text.MouseLeftButtonUp += FunctionModel.MenuButtonUp_Do;
                                text.Cursor = System.Windows.Input.Cursors.Hand;
                                StackPanel_Button.Children.Add(text);
                            }
                        }
                    }
                 }
            }
            else
            {
                Clear();
            }
            
        }
        /// <summary>
        /// Empties the strip. It is used when the view model or its button list is null.
        /// </summary>
        private void Clear()
        {
            StackPanel_Button.Children.Clear();
        }
    }
}
