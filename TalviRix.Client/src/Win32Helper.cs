using System;
using System.Runtime.InteropServices;

namespace TalviRix.Client
{
    public static class Win32Helper
    {
        /// <summary>
        /// Sent through SendMessage with SC_MAXIMIZE as wParam, this asks a window to maximize.
        /// </summary>
        public const int WM_SYSCOMMAND = 0x0112;

        public const int SC_MAXIMIZE = 0xF030;

        /// <summary>
        /// Unicode binds the wide-character entry point. Returns IntPtr.Zero when no window
        /// matches.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindow(string className, string windowName);

        [DllImport("user32.dll")]
        public static extern bool MoveWindow(IntPtr hWnd, int x, int y, int width, int height, bool repaint);

        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, IntPtr lParam);
    }
}
