/*
 * List box that scrolls the last newly added item into view, so appended entries stay visible.
 */
using System.Collections.Specialized;
using System.Windows.Controls;

namespace RenveLix.Controls
{
    public class ExListBox : ListBox
    {
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            // A Reset change carries no NewItems, so clearing the list causes no scroll.
            if (e.NewItems != null)
            {
                int count = e.NewItems.Count;
                if (count > 0)
                    this.ScrollIntoView(e.NewItems[count - 1]);
            }
            base.OnItemsChanged(e);
        }
    }
}
