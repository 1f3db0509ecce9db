using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace ELab.Widgets.Controls
{
    /// <summary>
    /// The list box the material, template and hotspot views show their items in: each item stands
    /// on a canvas at its Left/Top with its Width/Height. While IsEditable and CanDiagramResize are
    /// both true the selected item is moved by dragging it and resized by the handle at its bottom
    /// right corner, and what the user does is written back to the item's properties.
    /// </summary>
    public class DiagramListBox : ListBox
    {
        public static readonly DependencyProperty IsEditableProperty = DependencyProperty.Register(
            nameof(IsEditable), typeof(bool), typeof(DiagramListBox), new PropertyMetadata(true, (d, e) => ((DiagramListBox)d).ShowHandle()));

        public static readonly DependencyProperty CanDiagramResizeProperty = DependencyProperty.Register(
            nameof(CanDiagramResize), typeof(bool), typeof(DiagramListBox), new PropertyMetadata(false, (d, e) => ((DiagramListBox)d).ShowHandle()));

        public DiagramListBox()
        {
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(Canvas)));
            HorizontalContentAlignment = HorizontalAlignment.Stretch;
            VerticalContentAlignment = VerticalAlignment.Stretch;
        }

        public bool IsEditable
        {
            get => (bool)GetValue(IsEditableProperty);
            set => SetValue(IsEditableProperty, value);
        }

        public bool CanDiagramResize
        {
            get => (bool)GetValue(CanDiagramResizeProperty);
            set => SetValue(CanDiagramResizeProperty, value);
        }

        private bool CanChange => IsEditable && CanDiagramResize;

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            var container = (FrameworkElement)element;
            container.SetBinding(Canvas.LeftProperty, new Binding("Left") { Mode = BindingMode.TwoWay });
            container.SetBinding(Canvas.TopProperty, new Binding("Top") { Mode = BindingMode.TwoWay });
            container.SetBinding(WidthProperty, new Binding("Width") { Mode = BindingMode.TwoWay });
            container.SetBinding(HeightProperty, new Binding("Height") { Mode = BindingMode.TwoWay });
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            ShowHandle();
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            dragged = ContainerFromElement((DependencyObject)e.OriginalSource) as ListBoxItem;
            lastPoint = e.GetPosition(this);
        }

        /// <summary>
        /// Moves the pressed item with the mouse once it is selected (the press itself selects it).
        /// SetCurrentValue keeps the bindings, so the new place reaches the item.
        /// </summary>
        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            if (dragged == null || e.LeftButton != MouseButtonState.Pressed || !CanChange || !dragged.IsSelected)
                return;
            var point = e.GetPosition(this);
            dragged.CaptureMouse();
            dragged.SetCurrentValue(Canvas.LeftProperty, Canvas.GetLeft(dragged) + point.X - lastPoint.X);
            dragged.SetCurrentValue(Canvas.TopProperty, Canvas.GetTop(dragged) + point.Y - lastPoint.Y);
            lastPoint = point;
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);
            dragged?.ReleaseMouseCapture();
            dragged = null;
        }

        /// <summary>
        /// Puts the resize handle on the selected item while the diagram can be changed, once layout
        /// has made the item's container.
        /// </summary>
        private void ShowHandle() => Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
        {
            layer?.Remove(handle);
            layer = null;
            if (CanChange && ItemContainerGenerator.ContainerFromItem(SelectedItem) is FrameworkElement container)
            {
                layer = AdornerLayer.GetAdornerLayer(container);
                handle = new ResizeHandle(container);
                layer?.Add(handle);
            }
        }));

        private ListBoxItem dragged;
        private Point lastPoint;
        private AdornerLayer layer;
        private Adorner handle;

        /// <summary>
        /// A thumb at the bottom right corner of an item; dragging it sets the item's Width/Height.
        /// </summary>
        private class ResizeHandle : Adorner
        {
            private readonly Thumb thumb = new Thumb { Width = 8, Height = 8, Cursor = Cursors.SizeNWSE };

            public ResizeHandle(FrameworkElement item) : base(item)
            {
                thumb.DragDelta += (s, e) =>
                {
                    item.SetCurrentValue(WidthProperty, Math.Max(thumb.Width, item.ActualWidth + e.HorizontalChange));
                    item.SetCurrentValue(HeightProperty, Math.Max(thumb.Height, item.ActualHeight + e.VerticalChange));
                };
                AddVisualChild(thumb);
            }

            protected override int VisualChildrenCount => 1;

            protected override Visual GetVisualChild(int index) => thumb;

            protected override Size ArrangeOverride(Size finalSize)
            {
                thumb.Arrange(new Rect(finalSize.Width - thumb.Width, finalSize.Height - thumb.Height, thumb.Width, thumb.Height));
                return finalSize;
            }
        }
    }
}
