using System.Globalization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;

namespace PRIVARA.Utilities
{
    /// <summary>
    /// Helpers of the WPF screens: resource images, keyboard state, screen bounds, and date masks
    /// and formats put in the order of the current culture.
    /// </summary>
    public static partial class PHDWinWPFHelper
    {
        public static bool ShiftKeyIsDown => Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);

        public static bool ControlKeyIsDown => Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);

        /// <summary>
        /// The image of the application's resources under the key; null when there is none.
        /// </summary>
        public static ImageSource GetIconImageFromResource(string resourceKey)
        {
            return Application.Current?.TryFindResource(resourceKey) as ImageSource;
        }

        /// <summary>
        /// The working area of the screen that shows the window.
        /// </summary>
        public static Rect GetWindowScreenBounds(this Window window)
        {
            var screen = System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(window).Handle);
            var area = screen.WorkingArea;
            return new Rect(area.Left, area.Top, area.Width, area.Height);
        }

        /// <summary>
        /// A month-first date mask such as "mm/dd/yyyy" in the current culture's order and
        /// separator, for example "dd.mm.yyyy".
        /// </summary>
        public static string GetCurrentCultureMask(string mask)
        {
            return Reorder(mask, 'm', 'd');
        }

        /// <summary>
        /// A month-first date format such as "M/d/yyyy" in the current culture's order and
        /// separator, for example "d.M.yyyy".
        /// </summary>
        public static string GetCurrentCultureFormat(this string format)
        {
            return Reorder(format, 'M', 'd');
        }

        private static string Reorder(string pattern, char month, char day)
        {
            if (string.IsNullOrEmpty(pattern)) return pattern;
            var dateFormat = CultureInfo.CurrentCulture.DateTimeFormat;
            string shortPattern = dateFormat.ShortDatePattern.ToUpperInvariant();
            bool dayFirst = shortPattern.IndexOf('D') >= 0 && shortPattern.IndexOf('D') < shortPattern.IndexOf('M');
            string[] parts = pattern.Split('/');
            if (dayFirst && parts.Length == 3 && parts[0].Length > 0 && parts[0][0] == month && parts[1].Length > 0 && parts[1][0] == day)
            {
                string first = parts[0];
                parts[0] = parts[1];
                parts[1] = first;
            }
            return string.Join(dateFormat.DateSeparator, parts);
        }
    }
}
