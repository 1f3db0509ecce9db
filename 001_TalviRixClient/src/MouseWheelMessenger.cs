using System.Windows.Input;
using ObvoDex;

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
