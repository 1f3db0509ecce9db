/*
 * A ListBox that pages its items sideways, one item width per step, through two routed commands
 * shared by all instances. Each instance binds those commands to its own handlers in the
 * constructor, and OnApplyTemplate finds the scroll viewer that the handlers read and move. Until
 * a template supplying PART_ScrollViewer is applied, both commands report that they cannot run.
 * Generated containers take their size and background from the list's item properties.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Telratix.UI
{
    [TemplatePart(Name = "PART_ScrollViewer", Type = typeof(ScrollViewer))]
    public class SlideListBox : ListBox
    {
        #region 字段



        private ScrollViewer m_ScrollViewer;

        /// <summary>
        /// Static and shared by every SlideListBox; an instance handles it when the command is
        /// routed to it or one of its descendants.
        /// </summary>
        public static RoutedCommand TransLeftCommand = new RoutedCommand();

        public static RoutedCommand TransRightCommand = new RoutedCommand();


        #endregion


        #region 依赖属性



        public static readonly DependencyProperty ItemBackgroundProperty;

        public static readonly DependencyProperty ItemSelectedBackgroundProperty;

        public static readonly DependencyProperty ItemHeightProperty;

        /// <summary>
        /// 宽度依赖属性
        /// </summary>
        public static readonly DependencyProperty ItemWidthProperty;
        #endregion

        static SlideListBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SlideListBox), new FrameworkPropertyMetadata(typeof(SlideListBox)));
            // Registered without defaults, so ItemWidth and ItemHeight start at 0 and the brushes
            // at null; with ItemWidth 0 the commands move nothing.
            ItemWidthProperty = DependencyProperty.Register("ItemWidth", typeof(int), typeof(SlideListBox));
            ItemHeightProperty = DependencyProperty.Register("ItemHeight", typeof(int), typeof(SlideListBox));
            ItemBackgroundProperty = DependencyProperty.Register("ItemBackground", typeof(Brush), typeof(SlideListBox));
            ItemSelectedBackgroundProperty = DependencyProperty.Register("ItemSelectedBackground", typeof(Brush), typeof(SlideListBox));

        }

        public SlideListBox()
        {
            CommandBindings.Add(new CommandBinding(SlideListBox.TransLeftCommand, TransLeftCommandExecute, TransLeftCommandCanExecute));
            CommandBindings.Add(new CommandBinding(SlideListBox.TransRightCommand, TransRightCommandExecute, TransRightCommandCanExecute));
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Values are copied when the container is made, so later changes to ItemWidth,
            // ItemHeight or ItemBackground do not reach containers that already exist.
            return new SlideListBoxItem() { Width = ItemWidth, Height = ItemHeight, Background = this.ItemBackground };
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Items that are already SlideListBoxItem serve as their own containers and so skip
            // the size and background set above.
            return (item is SlideListBoxItem);
        }
        public void ForceUpdate()
        {
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Stays null when the template has no such part, which keeps both commands disabled.
            m_ScrollViewer = this.Template.FindName("PART_ScrollViewer", this) as ScrollViewer;
        }

        private void TransLeftCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Integer division: with ItemWidth 100 an offset of 40 leaves the command disabled and
            // 60 enables it, so a step starts only with more than half an item hidden on the left.
            if (m_ScrollViewer != null && m_ScrollViewer.HorizontalOffset > 0 && m_ScrollViewer.HorizontalOffset > (ItemWidth / 2))
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }

        protected virtual void TransLeftCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // Moves back one item width from the current offset, e.g. 260 to 160 with ItemWidth
            // 100.
            if (m_ScrollViewer.HorizontalOffset > 0)
                m_ScrollViewer.ScrollToHorizontalOffset(m_ScrollViewer.HorizontalOffset - ItemWidth);
        }

        private void TransRightCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only when more than half an item is left to the right of the current offset,
            // mirroring the left command.
            if (m_ScrollViewer != null && m_ScrollViewer.ScrollableWidth - m_ScrollViewer.HorizontalOffset > 0 && m_ScrollViewer.ScrollableWidth - m_ScrollViewer.HorizontalOffset > (ItemWidth / 2))
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }

        protected virtual void TransRightCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // Moves forward one item width, e.g. 160 to 260 with ItemWidth 100.
            if (m_ScrollViewer.ScrollableWidth > 0)
                m_ScrollViewer.ScrollToHorizontalOffset(m_ScrollViewer.HorizontalOffset + ItemWidth);
        }

        public int ItemWidth
        {
            get { return (int)GetValue(ItemWidthProperty); }
            set { SetValue(ItemWidthProperty, value); }
        }

        public int ItemHeight
        {
            get { return (int)GetValue(ItemHeightProperty); }
            set { SetValue(ItemHeightProperty, value); }
        }


        public Brush ItemBackground
        {
            get { return (Brush)GetValue(ItemBackgroundProperty); }
            set { SetValue(ItemBackgroundProperty, value); }
        }
        public Brush ItemSelectedBackground
        {
            get { return (Brush)GetValue(ItemSelectedBackgroundProperty); }
            set { SetValue(ItemSelectedBackgroundProperty, value); }
        }
    }

}
