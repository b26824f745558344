using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;

namespace PRIVARA.Utilities
{
    /// <summary>
    /// Pointer position read from the system cursor, which stays right during a drag while
    /// Mouse.GetPosition does not.
    /// </summary>
    public static class MouseUtilities
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct Win32Point
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetCursorPos(ref Win32Point pt);

        /// <summary>
        /// The pointer in screen pixels.
        /// </summary>
        public static Point GetMousePosition()
        {
            var point = new Win32Point();
            GetCursorPos(ref point);
            return new Point(point.X, point.Y);
        }

        /// <summary>
        /// The pointer relative to the visual.
        /// </summary>
        public static Point CorrectGetPosition(Visual relativeTo)
        {
            return relativeTo.PointFromScreen(GetMousePosition());
        }
    }
}
