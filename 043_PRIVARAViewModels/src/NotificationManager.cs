/*
 * Shows toast notifications near the bottom-right of the main window by alternating between two
 * reusable ToastNotificationWindow instances. Each show call gets a window from GetNewWindow,
 * which closes the current toast and hands back the other one. SetToasterPosition then places that
 * window before it is shown. The static _activeWindow field records the current window as 0 for
 * none or 1 or 2, and the windows' IsVisibleChanged handler resets it to 0 once neither is
 * visible.
 */
using System;
using System.Windows;
using PRIVARA.Utilities;

namespace PRIVARA.ViewModels;

public static class NotificationManager
{
    private static ToastNotificationWindow? _notificationWindow1;

    private static ToastNotificationWindow? _notificationWindow2;

    private static int _activeWindow;

    private const double WindowTop = 114.0;

    private const double WindowLeft = 244.0;

    public static void ShowToastMessage(string message, int timerSeconds = 10)
    {
        // Nothing is shown without a loaded main window, because the toast is owned by that window
        // and positioned from its bounds.
        if (Application.Current == null || Application.Current.MainWindow == null || !Application.Current.MainWindow.IsLoaded)
        {
            return;
        }
        var newWindow = GetNewWindow(Application.Current.MainWindow, timerSeconds);
        SetToasterPosition(newWindow);
        newWindow.Message = message;
        newWindow.Show();
    }

    public static void ShowToastHyperlink(string message, string hyperlinkText, Action hyperlinkAction, int timerSeconds = 16)
    {
        if (Application.Current == null || Application.Current.MainWindow == null || !Application.Current.MainWindow.IsLoaded)
        {
            return;
        }
        var newWindow = GetNewWindow(Application.Current.MainWindow, timerSeconds);
        SetToasterPosition(newWindow);
        newWindow.SetHyperlink(message, hyperlinkText, hyperlinkAction);
        newWindow.Show();
    }

    public static void CloseToastWindows()
    {
        if (_notificationWindow1 != null && _notificationWindow1.IsVisible)
        {
            _notificationWindow1.Close();
        }
        if (_notificationWindow2 != null && _notificationWindow2.IsVisible)
        {
            _notificationWindow2.Close();
        }
        _activeWindow = 0;
    }

    /// <summary>
    /// With 0 or 2 active this returns window 1, and with 1 active it returns window 2. The current
    /// window is closed first, so its hide animation plays while the other appears. Each window is
    /// created once and then reused, so timerSeconds takes effect only on the call that creates
    /// that window.
    /// </summary>
    private static ToastNotificationWindow GetNewWindow(Window mainWindow, int timerSeconds)
    {
        if (_activeWindow == 1)
        {
            _notificationWindow1.Close();
            if (_notificationWindow2 == null)
            {
                _notificationWindow2 = new ToastNotificationWindow(timerSeconds)
                {
                    Owner = mainWindow
                };
                _notificationWindow2.IsVisibleChanged += OnToastNotificationWindowIsVisibleChanged;
            }
            _activeWindow = 2;
            return _notificationWindow2;
        }
        if (_activeWindow == 2)
        {
            _notificationWindow2.Close();
        }
        if (_notificationWindow1 == null)
        {
            _notificationWindow1 = new ToastNotificationWindow(timerSeconds)
            {
                Owner = mainWindow
            };
            _notificationWindow1.IsVisibleChanged += OnToastNotificationWindowIsVisibleChanged;
        }
        _activeWindow = 1;
        return _notificationWindow1;
    }

    /// <summary>
    /// Places the toast 244 left of and 114 above a bottom-right corner. That corner comes from the
    /// main window's screen bounds when maximized, its own frame when normal, or the desktop work
    /// area when minimized. For example, a normal window at Left 100 with ActualWidth 1200 gives
    /// the toast a Left of 1300 − 244 = 1056.
    /// </summary>
    private static void SetToasterPosition(ToastNotificationWindow window)
    {
        double num;
        double num2;
        var mainWindow = Application.Current.MainWindow;
        if (mainWindow.WindowState == WindowState.Maximized)
        {
            var windowScreenBounds = PHDWinWPFHelper.GetWindowScreenBounds(Application.Current.MainWindow);
            num2 = windowScreenBounds.Left + windowScreenBounds.Width - 244.0;
            num = windowScreenBounds.Top + windowScreenBounds.Height - 114.0;
        }
        else if (mainWindow.WindowState != WindowState.Minimized)
        {
            num2 = mainWindow.Left + mainWindow.ActualWidth - 244.0;
            num = mainWindow.Top + mainWindow.ActualHeight - 114.0;
        }
        else
        {
            num2 = SystemParameters.WorkArea.Right - 244.0;
            num = SystemParameters.WorkArea.Bottom - 114.0;
        }
        window.Top = num;
        window.Left = num2;
    }

    private static void OnToastNotificationWindowIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (_notificationWindow1 == null || !_notificationWindow1.IsVisible)
        {
            if (_notificationWindow2 == null || !_notificationWindow2.IsVisible)
            {
                _activeWindow = 0;
            }
        }
    }
}
