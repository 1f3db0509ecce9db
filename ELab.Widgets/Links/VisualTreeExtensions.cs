using System.Windows;
using System.Windows.Media;

namespace ELab.Widgets.Links
{
    public static class VisualTreeExtensions
    {
        /// <summary>
        /// The element itself when it is a T, else its nearest ancestor that is one, or null. A
        /// content element such as a Hyperlink is walked up through the logical tree.
        /// </summary>
        public static T FindAncestor<T>(this DependencyObject current) where T : DependencyObject
        {
            while (current != null && !(current is T))
                current = current is Visual ? VisualTreeHelper.GetParent(current) : LogicalTreeHelper.GetParent(current);
            return current as T;
        }
    }
}
