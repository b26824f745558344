/*
 * Static registry of windows shared across the application, with a current window that can be set
 * explicitly.
 */
using System.Collections.ObjectModel;
using System.Windows;

namespace VisualQueryBuilder.Managers
{
    public class WindowsManager
    {
        private static ObservableCollection<Window> _windows = new ObservableCollection<Window>();

        private static Window _currentWindow;

        public static ObservableCollection<Window> Windows
        {
            get { return WindowsManager._windows; }
            set { WindowsManager._windows = value; }
        }

        public static Window CurrentWindow
        {
            // Falls back to the first registered window when none was set, and to null when the
            // collection is empty.
            get { return WindowsManager._currentWindow ?? (WindowsManager.Windows.Count > 0 ? WindowsManager.Windows[0] : null); }
            set { WindowsManager._currentWindow = value; }
        }
    }
}
