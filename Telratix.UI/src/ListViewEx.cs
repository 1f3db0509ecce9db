/*
 * Extends ListView so that, when its View is a GridView, AutoWidthGridViewColumn columns are
 * resized on each size change. Fixed columns take their AutoWidth value, and star columns split
 * the remaining width by weight. Clicking a header sorts the default collection view of
 * ItemsSource by that column's SortName. The last clicked header and its direction are kept
 * between clicks to toggle the order and move the arrow header template.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Telratix.UI
{
    /// <summary>
    /// 扩展ListView，增加了自适应宽度，鼠标点击列标头排序等功能
    /// </summary>
    public class ListViewEx : ListView
    {
        #region 构造函数...

        /// <summary>
        /// 构造函数
        /// </summary>
        public ListViewEx()
            : base()
        {
            // Widths are recomputed only on SizeChanged, so columns added or edited later keep
            // their widths until the next resize.
            SizeChanged += new SizeChangedEventHandler(ListViewEx_SizeChanged);

            // Registered on the ListView itself, so the bubbling Click from every
            // GridViewColumnHeader inside it reaches one handler.
            AddHandler(GridViewColumnHeader.ClickEvent, new RoutedEventHandler(GridViewColumnHeaderClickedHandler));
        }
        #endregion

        #region 成员变量...
        /// <summary>
        /// Holds the header sorted last and its direction, so a repeat click flips the order and a
        /// click elsewhere can clear the old arrow.
        /// </summary>
        GridViewColumnHeader _lastHeaderClicked = null;
        ListSortDirection _lastDirection = ListSortDirection.Ascending;
        #endregion

        #region ListView尺寸变化事件...

        /// <summary>
        /// ListView尺寸变化事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ListViewEx_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Example: ActualWidth 600 with columns of 100 (fixed), 1* and 2* gives
            // totalFixedWidth 100, available 500 and totalRatio 3, so the star columns get 166.7
            // and 333.3.
            GridView gv = View as GridView;
            if (gv != null)
            {
                // 计算出总权值...
                double totalRatio = 0;
                double totalFixedWidth = 0;
                // Columns that are not AutoWidthGridViewColumn are skipped in both passes, so
                // their widths are not subtracted from the space the star columns share.
                for (int i = 0; i < gv.Columns.Count; i++)
                {
                    AutoWidthGridViewColumn awcol = gv.Columns[i] as AutoWidthGridViewColumn;
                    if (awcol != null)
                    {
                        if (awcol.AutoWidth.GridUnitType == GridUnitType.Star)
                            totalRatio += awcol.AutoWidth.Value;
                        else
                            totalFixedWidth += awcol.AutoWidth.Value;
                    }
                }
                // 可分配的宽度...
                double availableWidth = ActualWidth;
                availableWidth -= totalFixedWidth;
                // 分配各列的宽度...
                for (int i = 0; i < gv.Columns.Count; i++)
                {
                    AutoWidthGridViewColumn awcol = gv.Columns[i] as AutoWidthGridViewColumn;
                    if (awcol != null)
                    {
                        // 按权分配宽度...
                        if (awcol.AutoWidth.GridUnitType == GridUnitType.Star)
                            awcol.Width = availableWidth * (awcol.AutoWidth.Value / totalRatio);
                        else
                            awcol.Width = awcol.AutoWidth.Value;
                    }
                }
            }
        }
        #endregion

        #region ListView标题栏被点击事件...
        /// <summary>
        /// ListView标题栏被点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader headerClicked = e.OriginalSource as GridViewColumnHeader;
            if (headerClicked != null)
            {
                // The padding header that fills the space right of the last column is ignored.
                if (headerClicked.Role != GridViewColumnHeaderRole.Padding)
                {
                    ListSortDirection direction;
                    // A different header always starts Ascending; clicking the same header again
                    // alternates the direction.
                    if (headerClicked != _lastHeaderClicked)
                    {
                        direction = ListSortDirection.Ascending;
                    }
                    else
                    {
                        if (_lastDirection == ListSortDirection.Ascending)
                        {
                            direction = ListSortDirection.Descending;
                        }
                        else
                        {
                            direction = ListSortDirection.Ascending;
                        }
                    }

                    AutoWidthGridViewColumn col = headerClicked.Column as AutoWidthGridViewColumn;
                    if (col != null)
                    {
                        // A column without a SortName returns before any state changes, so the
                        // previous sort and arrow stay as they were.
                        if (string.IsNullOrEmpty(col.SortName)) return;

                        Sort(col.SortName, direction);

                        if (direction == ListSortDirection.Ascending)
                        {
                            // Arrow templates are looked up by key in application resources; a
                            // missing key yields null through as, and the header falls back to its
                            // default look.
                            headerClicked.Column.HeaderTemplate = Application.Current.Resources["HeaderTemplateArrowUp"] as DataTemplate;
                        }
                        else
                        {
                            headerClicked.Column.HeaderTemplate = Application.Current.Resources["HeaderTemplateArrowDown"] as DataTemplate;
                        }
                        // Remove arrow from previously sorted header
                        if (_lastHeaderClicked != null && _lastHeaderClicked != headerClicked)
                        {
                            _lastHeaderClicked.Column.HeaderTemplate = null;
                        }

                        _lastHeaderClicked = headerClicked;
                        _lastDirection = direction;
                    }

                }
            }
        }
        #endregion

        #region Sorts a ListView . . .

        /// <summary>
        /// Sorts a ListView . . .
        /// </summary>
        /// <param name="sortBy">The column in which to sort by</param>
        /// <param name="direction">Ascending or descending . . .</param>
        private void Sort(string sortBy, ListSortDirection direction)
        {
            // Sorting the default view also reorders any other control bound to the same
            // collection through that view; with no ItemsSource, nothing happens.
            ICollectionView dataView = CollectionViewSource.GetDefaultView(ItemsSource);
            if (dataView != null)
            {
                // Clearing first keeps a single sort key, so the newest click replaces the old
                // order instead of adding a secondary one.
                dataView.SortDescriptions.Clear();
                SortDescription sd = new SortDescription(sortBy, direction);
                dataView.SortDescriptions.Add(sd);
                dataView.Refresh();
            }
            
        }
        #endregion
    }
}
