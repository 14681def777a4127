/*
 * Shows a collection of data items. Setting the DataItemObj dependency property fires a static
 * change callback, which hands the new collection to the view instance. The instance wraps the
 * collection in a fresh ListDataItem and makes that its DataContext, so the XAML binds against
 * ListDataItem rather than against the collection itself.
 */
using System.Windows;
using System.Windows.Controls;
using RenveLix.Model;
using System.Collections.ObjectModel;

namespace RenveLix.View.DockingManagerVMViews
{
    /// <summary>
    /// DataItemView.xaml 的交互逻辑
    /// </summary>
    public partial class DataItemView : UserControl
    {

        public static readonly DependencyProperty DataItemObjProperty = DependencyProperty.Register(
            "DataItemObj", typeof(ObservableCollection<DataItemObject>),typeof(DataItemView),
            new PropertyMetadata(null, new PropertyChangedCallback(dataItemchangedCallback)));
        public DataItemView()
        {
            InitializeComponent();
        }
        public ObservableCollection<DataItemObject> DataItemObj
        {
            get
            {
                return (ObservableCollection<DataItemObject>)this.GetValue(DataItemObjProperty);
            }
            set
            {
                this.SetValue(DataItemObjProperty, value);
            }
        }
        private static void dataItemchangedCallback(DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            DataItemView d = sender as DataItemView;
            if (d != null)
            {
                // Casting NewValue passes null through when the property is cleared, so
                // OnDataItemUpdate must cope with a null collection.
                d.OnDataItemUpdate((ObservableCollection<DataItemObject>)e.NewValue);
            }
        }
        private void OnDataItemUpdate(ObservableCollection<DataItemObject> dataItems)
        {
            // A new wrapper is built on every change, including a null one, so bindings see a
            // ListDataItem whose DataItemList is null rather than a null DataContext.
            this.DataContext = new ListDataItem()
            {
                DataItemList = dataItems
            };

        }
    }
}
