// Stand-in for the called members of Xceed.Wpf.Toolkit, which is not served here: the property
// grid in its plainest form (a row for each browsable property of the selected object, in
// PropertyOrder order, its caption as PreparePropertyItem leaves it and its value in a text box
// bound two-way, read-only where the property can't be set); the message box is the WPF one.
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Attributes
{
    /// <summary>
    /// The place of a property in the property grid.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class PropertyOrderAttribute : Attribute
    {
        public PropertyOrderAttribute(int order)
        {
            Order = order;
        }

        public int Order { get; private set; }
    }
}

namespace Xceed.Wpf.Toolkit.PropertyGrid
{
    /// <summary>
    /// One row of the property grid.
    /// </summary>
    public class PropertyItem
    {
        public string DisplayName { get; set; }
    }

    public class PropertyItemEventArgs : RoutedEventArgs
    {
        public PropertyItem PropertyItem { get; set; }
    }

    public delegate void PropertyItemEventHandler(object sender, PropertyItemEventArgs e);

    /// <summary>
    /// The grid of an object's properties, rebuilt when another object is selected.
    /// </summary>
    public class PropertyGrid : ContentControl
    {
        public static readonly DependencyProperty SelectedObjectProperty =
            DependencyProperty.Register("SelectedObject", typeof(object), typeof(PropertyGrid),
                new PropertyMetadata(null, (d, e) => ((PropertyGrid)d).ShowProperties(e.NewValue)));

        public object SelectedObject
        {
            get { return GetValue(SelectedObjectProperty); }
            set { SetValue(SelectedObjectProperty, value); }
        }

        public event PropertyItemEventHandler PreparePropertyItem;

        protected void OnPreparePropertyItem(PropertyItemEventArgs e)
        {
            PreparePropertyItem?.Invoke(this, e);
        }

        private void ShowProperties(object selected)
        {
            Grid rows = new Grid();
            rows.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            rows.ColumnDefinitions.Add(new ColumnDefinition());
            if (selected != null)
            {
                var properties = TypeDescriptor.GetProperties(selected).Cast<PropertyDescriptor>().Where(p => p.IsBrowsable)
                    .OrderBy(p => (p.Attributes[typeof(PropertyOrderAttribute)] as PropertyOrderAttribute)?.Order ?? int.MaxValue);
                foreach (PropertyDescriptor property in properties)
                {
                    PropertyItem item = new PropertyItem { DisplayName = property.DisplayName };
                    OnPreparePropertyItem(new PropertyItemEventArgs { PropertyItem = item });
                    TextBlock caption = new TextBlock { Text = item.DisplayName, Margin = new Thickness(2, 2, 6, 2) };
                    TextBox value = new TextBox { IsReadOnly = property.IsReadOnly };
                    value.SetBinding(TextBox.TextProperty, new Binding(property.Name)
                    {
                        Source = selected,
                        Mode = property.IsReadOnly ? BindingMode.OneWay : BindingMode.TwoWay
                    });
                    rows.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    Grid.SetRow(caption, rows.RowDefinitions.Count - 1);
                    Grid.SetRow(value, rows.RowDefinitions.Count - 1);
                    Grid.SetColumn(value, 1);
                    rows.Children.Add(caption);
                    rows.Children.Add(value);
                }
            }
            Content = new ScrollViewer { Content = rows, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        }
    }
}

namespace Xceed.Wpf.Toolkit
{
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageText)
        {
            return System.Windows.MessageBox.Show(messageText);
        }
    }
}
