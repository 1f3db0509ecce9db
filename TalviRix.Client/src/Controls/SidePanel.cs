/*
 * Stacks Expander children vertically and shares the height left by collapsed-header Expanders
 * equally among the expanded ones. Measure and arrange use the same formula: the height of visible
 * non-expanded Expanders is subtracted from the available height, and the rest is divided by the
 * number of visible expanded Expanders. For example, with 300 available, two closed Expanders of
 * 30 each and two open ones, each open one gets (300-60)/2 = 120. Hidden (Collapsed) children get
 * zero height. Children that are not Expanders are skipped in the layout loops.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace TalviRix.Client.Controls
{
    public class SidePanel : Panel
    {
        static SidePanel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SidePanel), new FrameworkPropertyMetadata(typeof(SidePanel)));
        }


        protected override Size MeasureOverride(Size constraint)
        {

            var children = InternalChildren;
            // Counts only visible expanded Expanders; if it is zero, expandHeight is never given
            // to any child.
            var expandCount = (InternalChildren.Cast<Expander>()).Count(item => item.Visibility != Visibility.Collapsed && item.IsExpanded);
            //被展开的 Expander 的期望高度
            var expandHeight = (constraint.Height - InternalChildren.Cast<Expander>().Where(item => item.Visibility != Visibility.Collapsed && !item.IsExpanded).Sum(item => item.DesiredSize.Height)) / expandCount;
            double width = 0, height = 0, w = 0, h = 0;
            for (int i = 0, count = children.Count; i < count; ++i)
            {
                if (!(children[i] is Expander child))
                {
                    continue;
                }
                // The default slot is what remains below the children measured so far, floored at
                // zero; a non-expanded header is measured with that.
                var cs = new Size(Math.Max(0, constraint.Width), Math.Max(0, constraint.Height - h));//组合 Expander Header 的高度和被展开的 Expander 的期望高度
                if (child.Visibility == Visibility.Collapsed)
                {
                    cs.Height = 0;
                }
                else if (child.IsExpanded)
                {
                    cs.Height = expandHeight;
                }
                child.Measure(cs);
                w = Math.Max(w, child.DesiredSize.Width);
                // Summed heights become the panel's desired height, and the widest child sets its
                // width.
                h += child.DesiredSize.Height;
            }

            width = Math.Max(width, w);
            height = Math.Max(height, h);
            return new Size(width, height);
        }
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            var children = InternalChildren;
            double top = 0;
            var expandCount = (InternalChildren.Cast<Expander>()).Count(item => item.Visibility != Visibility.Collapsed && item.IsExpanded);
            //被展开的Expander的期望高度
            var expandHeight = (arrangeSize.Height - InternalChildren.Cast<Expander>().Where(item => item.Visibility != Visibility.Collapsed && !item.IsExpanded).Sum(item => item.DesiredSize.Height)) / expandCount;
            for (int i = 0; i < children.Count; ++i)
            {
                if (!(children[i] is Expander child))
                {
                    continue;
                }
                var desired = child.DesiredSize;
                // top is the running vertical offset; each child starts where the previous one
                // ended.
                var rect = new Rect(0, top, Math.Max(0, arrangeSize.Width), Math.Max(0, arrangeSize.Height - top));
                if (child.Visibility == Visibility.Collapsed)
                {
                    rect.Height = 0;
                }
                else if (child.IsExpanded)
                {
                    rect.Height = expandHeight;
                }
                else
                {
                    // A visible non-expanded Expander gets exactly its measured header height.
                    rect.Height = desired.Height;
                }
                top += rect.Height;
                child.Arrange(rect);


            }
            // The panel claims the whole arrange size whatever the children's total.
            return arrangeSize;
        }

    }

}
