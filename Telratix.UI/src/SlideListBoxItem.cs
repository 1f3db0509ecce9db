/*
 * Container type that SlideListBox creates for each item; adds no behavior.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telratix.UI
{
    public class SlideListBoxItem : ListBoxItem
    {
        public SlideListBoxItem()
        {
        }
    }
}
