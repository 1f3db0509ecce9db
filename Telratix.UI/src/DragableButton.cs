using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Telratix.UI
{
    /// <summary>
    /// A drag does not leave the button pressed. Every move until the release clears IsPressed
    /// again after the base handler has set it, so releasing after a move raises no Click.
    /// </summary>
    public class DragableButton:ButtonBase
    {

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            needCancelPress = true;
            base.OnMouseLeftButtonDown(e);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            needCancelPress = false;
            base.OnMouseLeftButtonUp(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (needCancelPress)
            {
                this.IsPressed = false;
            }
        }

        private bool needCancelPress = false; 
    }
}
