/*
 * Code-behind for a toast that shows a plain message, or a message with a clickable hyperlink, and
 * closes itself after a set number of seconds. Show starts a BackgroundWorker that polls the time
 * elapsed since _startTime. When the worker completes, it runs the animated close if the toast is
 * still open. Close is shadowed so that it plays a hide storyboard instead of closing the
 * underlying Window, which lets the same instance be shown again. _isOpen tracks whether the toast
 * is currently showing.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace PRIVARA.ViewModels;

public partial class ToastNotificationWindow : Window
{
    private readonly int _totalSeconds;

    private DateTime _startTime;

    private bool _isOpen;

    private Action _hyperlinkAction;

    private readonly BackgroundWorker _worker;

    public string Message
    {
        get
        {
            return MessageBlock.Text;
        }
        set
        {
            MessageBlock.Text = value;
            MessageBlock.Visibility = Visibility.Visible;
            HyperlinkBlock.Visibility = Visibility.Collapsed;
        }
    }

    public ToastNotificationWindow(int seconds = 7)
    {
        InitializeComponent();
        _totalSeconds = seconds;
        _worker = new BackgroundWorker
        {
            WorkerSupportsCancellation = true
        };
        _worker.DoWork += OnTaskDoWork;
        _worker.RunWorkerCompleted += OnTaskCompleted;
    }

    /// <summary>
    /// A second Show while the toast is open is ignored. A worker still running from an earlier
    /// showing is not restarted; resetting _startTime makes that loop time the new showing instead.
    /// </summary>
    public new void Show()
    {
        if (_isOpen)
        {
            return;
        }
        _startTime = DateTime.Now;
        base.Show();
        if (TryFindResource("ShowWindowStoryboard") is Storyboard storyboard)
        {
            storyboard.Begin();
        }
        _isOpen = true;
        if (!_worker.IsBusy)
        {
            _worker.RunWorkerAsync();
        }
    }

    public new void Close()
    {
        Close(skipAnimation: false);
    }

    /// <summary>
    /// _isOpen is cleared first, so a later timer completion will not close the toast again.
    /// Without animation the window is hidden at once; with animation, only the storyboard is
    /// started here.
    /// </summary>
    public void Close(bool skipAnimation)
    {
        _isOpen = false;
        if (TryFindResource((!skipAnimation) ? "HideWindowStoryboard" : "HideWindowNowStoryboard") is Storyboard storyboard)
        {
            storyboard.Begin();
        }
        if (skipAnimation)
        {
            Hide();
        }
    }

    /// <summary>
    /// An empty message collapses the message block, so only the hyperlink shows.
    /// </summary>
    public void SetHyperlink(string message, string hyperlinkText, Action hyperlinkAction)
    {
        if (string.IsNullOrEmpty(message))
        {
            MessageBlock.Visibility = Visibility.Collapsed;
        }
        else
        {
            MessageBlock.Text = message;
            MessageBlock.Visibility = Visibility.Visible;
        }
        _hyperlinkAction = hyperlinkAction;
        HyperlinkTextBlock.Text = hyperlinkText;
        HyperlinkBlock.Visibility = Visibility.Visible;
    }

    private void OnCloseWindow(object sender, RoutedEventArgs e)
    {
        Close();
    }

    private void OnHideWindowStoryboardCompleted(object sender, EventArgs e)
    {
        Hide();
    }

    private void OnWindowTitleClick(object sender, MouseButtonEventArgs e)
    {
        DragMove();
    }

    /// <summary>
    /// A click on the body runs the hyperlink action when a hyperlink is shown; for a plain message
    /// it brings the main window forward instead.
    /// </summary>
    private void OnWindowBodyClick(object sender, MouseButtonEventArgs e)
    {
        if (HyperlinkBlock.IsVisible && _hyperlinkAction != null)
        {
            ExecuteHyperlinkAction();
        }
        else if (MessageBlock.IsVisible)
        {
            ActivateMainWindow();
        }
    }

    private void ActivateMainWindow()
    {
        if (Application.Current == null || Application.Current.MainWindow == null || Application.Current.MainWindow.IsActive)
        {
            return;
        }
        var mainWindow = Application.Current.MainWindow;
        if (mainWindow.WindowState == WindowState.Minimized)
        {
            mainWindow.WindowState = WindowState.Normal;
        }
        mainWindow.Activate();
    }

    private void OnHyperlinkClick(object sender, RoutedEventArgs e)
    {
        ExecuteHyperlinkAction();
    }

    /// <summary>
    /// The toast is closed before the action is invoked, so the action runs with _isOpen already
    /// false.
    /// </summary>
    private void ExecuteHyperlinkAction()
    {
        Close();
        if (_hyperlinkAction != null)
        {
            _hyperlinkAction();
        }
    }

    /// <summary>
    /// Reached only through the base Window close path, because Close is shadowed here; it asks the
    /// timer worker to stop.
    /// </summary>
    protected override void OnClosing(CancelEventArgs e)
    {
        base.OnClosing(e);
        _worker.CancelAsync();
    }

    /// <summary>
    /// Runs on a worker thread and loops without sleeping. It stops on cancellation, or once the
    /// Seconds component of the elapsed time reaches _totalSeconds.
    /// </summary>
    private void OnTaskDoWork(object sender, DoWorkEventArgs e)
    {
        while (true)
        {
            if (_worker.CancellationPending)
            {
                e.Cancel = true;
                return;
            }
            TimeSpan timeSpan = DateTime.Now - _startTime;
            if (timeSpan.Seconds >= _totalSeconds)
            {
                break;
            }
        }
    }

    private void OnTaskCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        if (_isOpen)
        {
            Close(skipAnimation: false);
        }
    }
}
