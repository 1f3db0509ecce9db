using System.Collections.Specialized;
using System.Windows.Controls;

namespace TalviRix.Client.Controls
{
    public class ScrollingListBox : ListBox
    {

        /// <summary>
        /// Scrolls to the last added item; removals and resets carry no NewItems, so they never
        /// scroll.
        /// </summary>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                var nindex = e.NewItems.Count;
                if (nindex > 0)
                    ScrollIntoView(e.NewItems[nindex - 1]);
            }
            base.OnItemsChanged(e);
        }
    }
}
