/*
 * A list box that scrolls the last newly added item into view before running the base item-change
 * handling, so appended entries stay visible.
 */
using System.Collections.Specialized;
using System.Windows.Controls;

namespace VelveFen
{
    public class ExListBox : ListBox
    {
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                int iNum = e.NewItems.Count;
                if (iNum > 0)
                {
                    this.ScrollIntoView(e.NewItems[iNum - 1]);
                }
            }
            base.OnItemsChanged(e);
        }
    }
}
