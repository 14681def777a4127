/*
 * Chooses a row template for each DataItemObject: items with UseAsBits set get the
 * "DataItemViewBoolDataTemplate" resource and the rest get "DataItemViewDataTemplate", both looked
 * up from the container. Any other item falls back to the base selector.
 */
using System.Windows;
using System.Windows.Controls;
using RenveLix.Model;

namespace RenveLix.View.DockingManagerVMViews
{
    public class DataItemViewValueTempSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            DataItemObject dataItem = item as DataItemObject;
            if (dataItem != null)
            {
                var content = container as ContentPresenter;
                if (!dataItem.UseAsBits)
                {
                    return content.FindResource("DataItemViewDataTemplate") as DataTemplate;
                }
                else
                {
                    return content.FindResource("DataItemViewBoolDataTemplate") as DataTemplate;
                }
            }

            return base.SelectTemplate(item, container);
        }
    }
}
