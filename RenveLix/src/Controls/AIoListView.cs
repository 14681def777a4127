/*
 * Whenever the list's items change, selects the item at the position where new items start,
 * scrolls it into view, then runs the base handling.
 */
using System.Collections.Specialized;
using System.Windows.Controls;

namespace RenveLix.Controls
{
    public class AIoListView : ListView
    {
         protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
         {
             base.SelectedIndex = e.NewStartingIndex;
             base.ScrollIntoView(base.SelectedItem);
             base.OnItemsChanged(e);
         }
    }
}
