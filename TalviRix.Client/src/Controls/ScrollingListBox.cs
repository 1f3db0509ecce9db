/*
 * ListBox that scrolls its last newly added item into view whenever items are added.
 */
using System.Collections.Specialized;
using System.Windows.Controls;

namespace TalviRix.Client.Controls
{
    public class ScrollingListBox : ListBox
    {

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            // NewItems is null for changes such as Reset or Remove, so those never scroll.
            if (e.NewItems != null)
            {
                var count = e.NewItems.Count;
                if (count > 0)
                    ScrollIntoView(e.NewItems[count - 1]);
            }
            base.OnItemsChanged(e);
        }
    }
}
