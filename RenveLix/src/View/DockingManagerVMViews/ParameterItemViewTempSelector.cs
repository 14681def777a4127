/*
 * Chooses the DataTemplate for each RefModel cell from a resource looked up by key, testing the
 * model's flags in a fixed order; any item that isn't a RefModel falls back to the base selector.
 */
using RenveLix.Model;
using System.Windows;
using System.Windows.Controls;

namespace RenveLix.View.DockingManagerVMViews
{
    public class ParameterItemViewTempSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var listBaseParamItem = item as RefModel;
            if(listBaseParamItem != null)
            {
                var presenter = container as ContentPresenter;
                // The test order sets priority: a non-empty ValueItemTarget always gets the combo
                // box template, and after that octet string, IP, MAC and hex are tested in turn.
                // An item that is both an IP address and shown in hex therefore gets the IP
                // template. FindResource searches upward from the presenter and throws if the key
                // isn't found.
                if (!string.IsNullOrEmpty(listBaseParamItem.ValueItemTarget))
                {
                    return presenter.FindResource("ComboBoxTemp") as DataTemplate;
                }
                else if(listBaseParamItem.Is_OctetString)
                {
                    return presenter.FindResource("TextBoxTemplate_OctetString") as DataTemplate;
                }
                else if(listBaseParamItem.Is_IP_Address)
                {
                    return presenter.FindResource("TextBoxTemplate_IPAddress") as DataTemplate;
                }
                else if (listBaseParamItem.Is_MAC_Address)
                {
                    return presenter.FindResource("TextBoxTemplate_MacAddress") as DataTemplate;
                }
                else if (listBaseParamItem.HexDisplay)
                {
                    return presenter.FindResource("TextBoxTemplate_Hex") as DataTemplate;
                }
                else
                {
                    return presenter.FindResource("TextBoxTemplate_Normal") as DataTemplate;
                }
              
            }
            // Items that are not a RefModel get whatever the base selector returns.
            return base.SelectTemplate(item, container);
        }
    }
}
