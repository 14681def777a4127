/*
 * Relabels property-grid rows as the grid prepares each one. Most names are replaced by the string
 * resource that has the same key, when one is found. Names that hold "resource", or that equal
 * "PropMudb", get the module or adapter text added in parentheses instead. Both texts are read
 * once for each grid instance, when it is constructed.
 */
using System;
using System.Linq;
using System.Windows;
using LanguageSetting;
using Xceed.Wpf.Toolkit.PropertyGrid;

namespace RenveLix.Controls
{
    public class AIoPropertyGird : PropertyGrid
    {
        public AIoPropertyGird()
        {
            // Subscribing here means every item the grid builds passes through the handler below
            // before it is shown.
            this.PreparePropertyItem += AIoPropertyGird_PreparePropertyItem;
            module = AIOStringInfo.Module;
            adapter = AIOStringInfo.Adapter;
        }
        private string module = string.Empty;
        private string adapter = string.Empty;
        private void AIoPropertyGird_PreparePropertyItem(object sender, PropertyItemEventArgs e)
        {
            var PropertyItem = e.PropertyItem as Xceed.Wpf.Toolkit.PropertyGrid.PropertyItem;
            if (PropertyItem != null)
            {
                if (PropertyItem.DisplayName == "Item")
                {
                    PropertyItem.DisplayName = "";
                }
                //判断是否是资源字典
                if (!PropertyItem.DisplayName.Contains("resource") && PropertyItem.DisplayName != "PropMudb")
                {
                    //多语言资源从字典中取值
                    try
                    {
                        // The "resource" test above is case-sensitive. A lookup that finds no key,
                        // or finds a resource that is not a string, throws here, and the empty
                        // catch keeps the current name.
                        string value = (string)System.Windows.Application.Current.FindResource(PropertyItem.DisplayName);
                        if (!string.IsNullOrEmpty(value))
                        {
                            PropertyItem.DisplayName = value;
                        }
                    }
                    catch
                    {
                    }
                }
                else
                {
                    //模块中的属性，判断一下
                    if (PropertyItem.DisplayName == "PropMudb")
                    {
                        PropertyItem.DisplayName = PropertyItem.DisplayName + "(" + adapter + ")";
                    }
                    else
                    {
                        PropertyItem.DisplayName = PropertyItem.DisplayName + "(" + module + ")";
                    }
                }
            }
        }
    }
}
