/*
 * Hosts a ListParameterItem in a grid and keeps row selection and text edits in step with the
 * model. The ParameterItem dependency property hands each new item to the gv element as its
 * DataContext. Mouse wheel input inside the DataGrid is raised again from the grid as a bubbling
 * MouseWheel event unless it comes from a ComboBox. Key releases in a TextBox push the text to its
 * binding source at once. Selecting a row marks its RefModel selected and clears the flag on the
 * other entries in RefList.
 */
using RenveLix.Model;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace RenveLix.View.DockingManagerVMViews
{
    /// <summary>
    /// ParameterItemView.xaml 的交互逻辑
    /// </summary>
    public partial class ParameterItemView : UserControl
    {
        public ParameterItemView()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty ParameterItemProperty = DependencyProperty.Register(
            "ParameterItem", typeof(ListParameterItem), typeof(ParameterItemView), new PropertyMetadata(null, new PropertyChangedCallback(ParameterChangedCallback)));

        public ListParameterItem ParameterItem
        {
            get { return (ListParameterItem)GetValue(ParameterItemProperty); }
            set { SetValue(ParameterItemProperty, value); }
        }

        /// <summary>
        /// The callback is static; the type test recovers the view and forwards the new value,
        /// which may be null.
        /// </summary>
        private static void ParameterChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is ParameterItemView view)
            {
                view.OnParameterItemChanged((ListParameterItem)e.NewValue);
            }
        }

        private void OnParameterItemChanged(ListParameterItem listParameter)
        {
            // Only gv receives the item; the control's own DataContext is left as inherited.
            this.gv.DataContext = listParameter;
        }

        private void DataGrid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Wheel events from inside a ComboBox or ComboBoxItem are left to that control and not
            // raised again.
            if (IsChildOfComboBox(e.OriginalSource as DependencyObject))
            {
                return;
            }
            // The copy keeps the original device, timestamp and delta but is routed as the
            // bubbling MouseWheelEvent with the grid as source, so it travels from the grid up
            // through its ancestors. The preview event is not marked handled, so the original
            // wheel event also continues.
            var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            eventArg.RoutedEvent = MouseWheelEvent;
            eventArg.Source = sender;
            if (sender is DataGrid grid)
            {
                grid.RaiseEvent(eventArg);
            }
        }

        private bool IsChildOfComboBox(DependencyObject element)
        {
            // Walks parents from the hit element up to the root and stops at the first ComboBox or
            // ComboBoxItem; null input returns false.
            while (element != null)
            {
                if (element is ComboBox || element is ComboBoxItem)
                {
                    return true;
                }
                element = VisualTreeHelper.GetParent(element);
            }
            return false;
        }

        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            // Pushes the current text to the bound property on every key release instead of
            // waiting for the binding's own update trigger.
            if (sender is TextBox)
            {
                TextBox textBox = sender as TextBox;
                var bingdingExpress = textBox.GetBindingExpression(TextBox.TextProperty);
                bingdingExpress.UpdateSource();
            }
        }

        private void DataGridRow_Selected(object sender, RoutedEventArgs e)
        {
            if (sender is DataGridRow)
            {
                DataGridRow row = sender as DataGridRow;
                // Only rows bound to a RefModel take part; other rows are ignored.
                if (row.DataContext is RefModel)
                {
                    var model = row.DataContext as RefModel;
                    model.IsSelect = true;
                    // The row index is used as the position in RefList, so this relies on the grid
                    // listing RefList in the same order, with no sorting or filtering.
                    var index = row.GetIndex();
                    if (Grid.DataContext is ListParameterItem)
                    {
                        var view = Grid.DataContext as ListParameterItem;
                        // Every other entry is cleared so that only the chosen row stays selected.
                        // For example, selecting row 2 of 4 clears entries 0, 1 and 3.
                        for (int iIndex = 0; iIndex < view.RefList.Count; iIndex++)
                        {
                            if (iIndex != index)
                            {
                                view.RefList[iIndex].IsSelect = false;
                            }
                        }
                        // Assigns the same item back to Grid's DataContext after the flags change.
                        Grid.DataContext = view;
                    }
                }
            }
        }
    }
}
