/*
 * Builds the address-map grid for whichever view model is current and makes it the view's
 * DataContext. A new view model arrives either through the AddressMapViewModelObject dependency
 * property or through a Messenger message with the token "AutoGenControl". Both paths end in
 * OnAddressItemUpdate, which marshals onto the UI thread. There it either regenerates the grid or
 * empties it. The grid control type depends on the view model's Protocol and on how many address
 * items it holds.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;

namespace RenveLix.View.DockingManagerVMViews
{
    /// <summary>
    /// AddressMapView.xaml 的互動邏輯
    /// </summary>
    public partial class NewAddressMapView : UserControl
    {
        #region "Dependency Property"
        /// <summary>
        /// Default value is null. The callback runs on each value change, so setting the property
        /// through a binding also rebuilds the grid.
        /// </summary>
        public static readonly DependencyProperty AddressMapViewModelObjectProperty =
        DependencyProperty.Register("AddressMapViewModelObject", typeof(RenveLix.ViewModel.DockingManagerVMModules.AddressMapViewModel)
                , typeof(NewAddressMapView), new PropertyMetadata(null, AddressMapChangedCallback));

        
        public RenveLix.ViewModel.DockingManagerVMModules.AddressMapViewModel AddressMapViewModelObject
        {
            get { return (RenveLix.ViewModel.DockingManagerVMModules.AddressMapViewModel)GetValue(AddressMapViewModelObjectProperty); }
            set { SetValue(AddressMapViewModelObjectProperty, value); }
        }

        /// <summary>
        /// The new value is cast with "as". A value of any other type arrives as null and empties
        /// the grid instead of throwing.
        /// </summary>
        private static void AddressMapChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            //To handle when the dependency property changes
            var control = sender as NewAddressMapView;

            if (control != null)
            {
                control.OnAddressItemUpdate((e.NewValue) as RenveLix.ViewModel.DockingManagerVMModules.AddressMapViewModel);
            }
        }


        /// <summary>
        /// Shared by the property callback and the messenger handler. Dispatcher.Invoke blocks
        /// until the delegate has run on the UI thread, so a message sent from a worker thread can
        /// still touch grid.Children.
        /// </summary>
        public void OnAddressItemUpdate(RenveLix.ViewModel.DockingManagerVMModules.AddressMapViewModel addressMapViewModel)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                if (null != addressMapViewModel)
                {
                    AutoGenControl(addressMapViewModel);
                }
                else
                {
                    Clear();
                }
                
                // Assigned after the rebuild, and also when the model is null. Each generated grid
                // also gets the model as its own DataContext, so it does not rely on inheriting
                // this value.
                this.DataContext = addressMapViewModel;
            }));
        }



        #endregion

        /// <summary>
        /// Picks one of four protocol families and then a grouped or ungrouped grid. Only one child
        /// is ever added.
        /// </summary>
        private void AutoGenControl(RenveLix.ViewModel.DockingManagerVMModules.AddressMapViewModel addressMapViewModel)
        {
            
            // Clearing first keeps repeated updates from stacking several grids in the container.
            Clear();
            // ToLower makes the match case-insensitive. A null Protocol turns every comparison
            // false, so no branch runs and the grid stays empty after the Clear above.
            if (addressMapViewModel.Protocol?.ToLower()== "local")
            {
                if (null != addressMapViewModel)
                {
                    // Up to 500 items uses the grouped grid, and more than 500 uses the ungrouped
                    // one. For example, 500 items get AddressGridViewWithGroup and 501 items get
                    // AddressGridViewWithoutGroup.
                    if (addressMapViewModel.AddressItems.Count <= 500)
                    {
                        RenveLix.Controls.AddressGridViewWithGroup addressGridViewFromGroupModel = new RenveLix.Controls.AddressGridViewWithGroup();
                        addressGridViewFromGroupModel.DataContext = addressMapViewModel;
                        grid.Children.Add(addressGridViewFromGroupModel);
                    }
                    else
                    {
                        RenveLix.Controls.AddressGridViewWithoutGroup addressGridViewWithoutGroup = new RenveLix.Controls.AddressGridViewWithoutGroup();
                        addressGridViewWithoutGroup.DataContext = addressMapViewModel;
                        grid.Children.Add(addressGridViewWithoutGroup);
                    }
                }
            }
            else if (addressMapViewModel.Protocol?.ToLower() == "cclinkhel" || addressMapViewModel.Protocol?.ToLower() == "cclinkcie")
            {
                if (null != addressMapViewModel)
                {
                    if (addressMapViewModel.AddressItems.Count <= 500)
                    {
                        RenveLix.Controls.AddressGridViewWithGroup_CcLink addressGridViewFromGroupModel = new RenveLix.Controls.AddressGridViewWithGroup_CcLink();
                        addressGridViewFromGroupModel.DataContext = addressMapViewModel;
                        grid.Children.Add(addressGridViewFromGroupModel);
                    }
                    else
                    {
                        RenveLix.Controls.AddressGridViewWithoutGroup_CcLink addressGridViewWithoutGroup = new RenveLix.Controls.AddressGridViewWithoutGroup_CcLink();
                        addressGridViewWithoutGroup.DataContext = addressMapViewModel;
                        grid.Children.Add(addressGridViewWithoutGroup);
                    }
                }
            }
            else if (addressMapViewModel.Protocol?.ToLower() == "profiet" |
                     addressMapViewModel.Protocol?.ToLower() == "profinetio" |
                     addressMapViewModel.Protocol?.ToLower() == "profiibdp" |
                     addressMapViewModel.Protocol?.ToLower() == "profibusdp" |
                     addressMapViewModel.Protocol?.ToLower() == "profibusdpslv")
            {
                if (null != addressMapViewModel)
                {
                    if (addressMapViewModel.AddressItems.Count <= 500)
                    {
                        RenveLix.Controls.AddressGridViewWithGroup_PN addressGridViewFromGroupModel = new RenveLix.Controls.AddressGridViewWithGroup_PN();
                        addressGridViewFromGroupModel.DataContext = addressMapViewModel;
                        grid.Children.Add(addressGridViewFromGroupModel);
                    }
                    else
                    {
                        RenveLix.Controls.AddressGridViewWithoutGroup_PN addressGridViewWithoutGroup = new RenveLix.Controls.AddressGridViewWithoutGroup_PN();
                        addressGridViewWithoutGroup.DataContext = addressMapViewModel;
                        grid.Children.Add(addressGridViewWithoutGroup);
                    }
                }
            }
            else if (addressMapViewModel.Protocol?.ToLower() =="canopen")
            {
                if (null != addressMapViewModel)
                {
                    if (addressMapViewModel.AddressItems.Count <= 500)
                    {
                        RenveLix.Controls.AddressGridViewWithGroup_CanOpen addressGridViewFromGroupModel = new RenveLix.Controls.AddressGridViewWithGroup_CanOpen();
                        addressGridViewFromGroupModel.DataContext = addressMapViewModel;
                        grid.Children.Add(addressGridViewFromGroupModel);
                    }
                    else
                    {
                        RenveLix.Controls.AddressGridViewWithoutGroup_CanOpen addressGridViewWithoutGroup = new RenveLix.Controls.AddressGridViewWithoutGroup_CanOpen();
                        addressGridViewWithoutGroup.DataContext = addressMapViewModel;
                        grid.Children.Add(addressGridViewWithoutGroup);
                    }
                }
            }
            
        }
        private void Clear()
        {
            grid.Children.Clear();
        }

        /// <summary>
        /// The lambda routes messages through OnAddressItemUpdate, so they get the same UI-thread
        /// handling as property changes.
        /// </summary>
        public NewAddressMapView()
        {
            InitializeComponent();
            Messenger.Default.Register<RenveLix.ViewModel.DockingManagerVMModules.AddressMapViewModel>(this, "AutoGenControl",
                (model) => OnAddressItemUpdate(model));
        }


        /// <summary>
        /// Unregister(this) removes every Messenger registration made for this instance, including
        /// the "AutoGenControl" one. It runs only when the finalizer does.
        /// </summary>
        ~NewAddressMapView()
        {
            Messenger.Default.Unregister(this);
        }

        /// <summary>
        /// Broadcasts an empty string under the token "SaveProject_First". The save itself is done
        /// by whichever recipient has registered for that token.
        /// </summary>
        private void OneButtonSave(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send<string>("", "SaveProject_First");
        }
    }
}
