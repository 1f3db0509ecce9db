/*
 * Message that wraps the original MouseWheelEventArgs so a wheel event can be passed on as an
 * IMessenger.
 */
using System.Windows.Input;

namespace TalviRix.Client
{
    public sealed class MouseWheelMessenger : IMessenger
    {
        public MouseWheelMessenger(MouseWheelEventArgs args)
        {
            Args = args;
        }

        public MouseWheelEventArgs Args { get; }
    }
}
