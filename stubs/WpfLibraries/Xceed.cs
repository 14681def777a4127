// Stand-in for the called members of Xceed.Wpf.Toolkit, which is not served here: the property
// grid keeps the object it is given and draws nothing; the message box is the WPF one.
using System;
using System.Windows;
using System.Windows.Controls;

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
    /// The grid of an object's properties.
    /// </summary>
    public class PropertyGrid : Control
    {
        public static readonly DependencyProperty SelectedObjectProperty =
            DependencyProperty.Register("SelectedObject", typeof(object), typeof(PropertyGrid));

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
