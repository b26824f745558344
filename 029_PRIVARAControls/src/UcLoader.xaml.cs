/*
 * Shows a loading indicator driven by the IsVisibleAndSpinning dependency property. Turning it on
 * begins a delayed-show storyboard and a spinning animation; turning it off stops both and plays a
 * hide storyboard, and FastLoad selects the fast variant of each. The storyboards are resources
 * looked up once in the constructor, and the completion handlers raise LoaderStarted and
 * LoaderCompleted and update ShowHideLoaderAnimationCompleted. Inside a DialogWindow, a dialog
 * loader switches the dialog's ShowLoaderOverlay instead of raising LoaderStarted. The loader can
 * also drag an assigned LoaderWindow.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using PRIVARA.Controls.Custom_Controls;
using PRIVARA.Utilities;

// ReSharper disable once CheckNamespace
namespace PRIVARA.Controls;

public partial class UcLoader
{
    public static readonly DependencyProperty FastLoadProperty =
        DependencyProperty.Register(nameof(FastLoad), typeof(bool), typeof(UcLoader), new PropertyMetadata(false));

    public static readonly DependencyProperty IsVisibleAndSpinningProperty =
        DependencyProperty.Register(nameof(IsVisibleAndSpinning), typeof(bool), typeof(UcLoader),
            new PropertyMetadata(false, OnIsVisibleAndSpinningPropertyChanged));

    /// <summary>
    /// When true, the loader looks for a DialogWindow ancestor on load and then drives that
    /// dialog's overlay.
    /// </summary>
    public static readonly DependencyProperty IsDialogLoaderProperty =
        DependencyProperty.Register(nameof(IsDialogLoader), typeof(bool), typeof(UcLoader), new PropertyMetadata(false));

    public static readonly DependencyProperty LoaderWindowProperty =
        DependencyProperty.Register(nameof(LoaderWindow), typeof(Window), typeof(UcLoader), new PropertyMetadata(null));
    
    public static readonly DependencyProperty MessageProperty =
        DependencyProperty.Register(nameof(Message), typeof(string), typeof(UcLoader), new PropertyMetadata("Loading"));
    
    public static readonly DependencyProperty ShowCancelProperty =
        DependencyProperty.Register(nameof(ShowCancel), typeof(bool), typeof(UcLoader), new PropertyMetadata(false));
    
    public static readonly DependencyProperty CancelCommandProperty =
        DependencyProperty.Register(nameof(CancelCommand), typeof(ICommand), typeof(UcLoader), new PropertyMetadata(null));
    
    private DialogWindow _dialog;
    private readonly Storyboard _delayedShowLoaderStoryboard;
    private readonly Storyboard _fastDelayedShowLoaderStoryboard;
    private readonly Storyboard _animationStoryboard;
    private readonly Storyboard _hideLoaderStoryboard;
    private readonly Storyboard _fastHideLoaderStoryboard;

    public event EventHandler LoaderStarted;
    public event EventHandler LoaderCompleted;

    /// <summary>
    /// False from the start of a show or hide until its storyboard finishes; true before any show
    /// has happened.
    /// </summary>
    public bool ShowHideLoaderAnimationCompleted { get; private set; } = true;

    public bool FastLoad
    {
        get => (bool)GetValue(FastLoadProperty);
        set => SetValue(FastLoadProperty, value);
    }

    public bool IsVisibleAndSpinning
    {
        get => (bool)GetValue(IsVisibleAndSpinningProperty);
        set => SetValue(IsVisibleAndSpinningProperty, value);
    }

    public bool IsDialogLoader
    {
        get => (bool)GetValue(IsDialogLoaderProperty);
        set => SetValue(IsDialogLoaderProperty, value);
    }

    public Window LoaderWindow
    {
        get => (Window)GetValue(LoaderWindowProperty);
        set => SetValue(LoaderWindowProperty, value);
    }

    public string Message
    {
        get => (string)GetValue(MessageProperty);
        set => SetValue(MessageProperty, value);
    }

    public bool ShowCancel
    {
        get => (bool)GetValue(ShowCancelProperty);
        set => SetValue(ShowCancelProperty, value);
    }

    public ICommand CancelCommand
    {
        get => (ICommand)GetValue(CancelCommandProperty);
        set => SetValue(CancelCommandProperty, value);
    }

    public UcLoader()
    {
        InitializeComponent();
        // TryFindResource yields null for a missing key, and Start and Stop both check for those
        // nulls.
        _delayedShowLoaderStoryboard = TryFindResource("DelayedShowLoader") as Storyboard;
        _fastDelayedShowLoaderStoryboard = TryFindResource("FastDelayedShowLoader") as Storyboard;
        _animationStoryboard = TryFindResource("LoaderAnimation") as Storyboard;
        _hideLoaderStoryboard = TryFindResource("HideLoader") as Storyboard;
        _fastHideLoaderStoryboard = TryFindResource("FastHideLoader") as Storyboard;
    }

    private void OnLoaderLoaded(object sender, RoutedEventArgs e)
    {
        if (IsDialogLoader)
        {
            // Once the dialog is found, the loader clears its own Background, leaving the dialog's
            // overlay to cover the content.
            _dialog = this.GetAncestorByType<DialogWindow>();

            if (_dialog is not null)
            {
                Background = null;
            }
        }
    }

    private static void OnIsVisibleAndSpinningPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not UcLoader loader)
        {
            return;
        }

        // WPF calls this only when the value actually changes, so setting the same value twice
        // does not restart or re-stop the loader.
        if ((bool)e.NewValue)
        {
            loader.Start();
        }
        else
        {
            loader.Stop();
        }
    }

    private void Start()
    {
        // If either the chosen show storyboard or the spin animation is missing, Start returns and
        // leaves ShowHideLoaderAnimationCompleted unchanged.
        if (FastLoad)
        {
            if (_fastDelayedShowLoaderStoryboard is null || _animationStoryboard is null)
            {
                return;
            }
        }
        else
        {
            if (_delayedShowLoaderStoryboard is null || _animationStoryboard is null)
            {
                return;
            }
        }

        ShowHideLoaderAnimationCompleted = false;

        BringIntoView();

        // Uses the same FastLoad choice as the checks above, which guarantee that the storyboard
        // is not null.
        Storyboard delayedShowLoaderStoryboard = FastLoad
            ? _fastDelayedShowLoaderStoryboard
            : _delayedShowLoaderStoryboard;

        delayedShowLoaderStoryboard!.Begin();
        _animationStoryboard!.Begin();
    }

    private void Stop()
    {
        // LoaderCompleted is raised here unless a hide storyboard starts, in which case
        // OnHideLoaderCompleted raises it.
        bool raiseLoaderCompletedEvent = true;

        try
        {
            ShowHideLoaderAnimationCompleted = false;

            Storyboard delayedShowLoaderStoryboard = FastLoad
                ? _fastDelayedShowLoaderStoryboard
                : _delayedShowLoaderStoryboard;

            delayedShowLoaderStoryboard?.Stop();

            _animationStoryboard?.Stop();

            Storyboard hideLoaderStoryboard = FastLoad
                ? _fastHideLoaderStoryboard
                : _hideLoaderStoryboard;
            
            if (hideLoaderStoryboard is not null)
            {
                raiseLoaderCompletedEvent = false;
                hideLoaderStoryboard.Begin();
            }
            else
            {
                // If there's no hide storyboard, assume the animation has finished
                ShowHideLoaderAnimationCompleted = true;
            }
        }
        finally
        {
            // The finally block raises LoaderCompleted even if stopping a storyboard throws, as
            // long as no hide storyboard was started.
            if (raiseLoaderCompletedEvent)
            {
                LoaderCompleted?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Handles completion of the show. Only if the loader is still wanted does it announce itself,
    /// through the dialog overlay for a dialog loader or through LoaderStarted otherwise. The
    /// completed flag is set in either case.
    /// </summary>
    private void OnDelayedShowLoaderCompleted(object sender, EventArgs e)
    {
        if (IsVisibleAndSpinning)
        {
            if (IsDialogLoader && _dialog is not null)
            {
                _dialog.ShowLoaderOverlay = true;
            }
            else
            {
                LoaderStarted?.Invoke(this, EventArgs.Empty);
            }
        }

        ShowHideLoaderAnimationCompleted = true;
    }

    private void OnHideLoaderCompleted(object sender, EventArgs e)
    {
        // The overlay stays on if spinning was turned back on while the hide storyboard was
        // running.
        if (IsDialogLoader && _dialog is not null && IsVisibleAndSpinning == false)
        {
            _dialog.ShowLoaderOverlay = false;
        }

        ShowHideLoaderAnimationCompleted = true;
        LoaderCompleted?.Invoke(this, EventArgs.Empty);
    }

    private void OnWindowDrag(object sender, MouseButtonEventArgs e)
    {
        // Window.DragMove requires the left button to be down, so the check avoids calling it
        // otherwise.
        if (LoaderWindow is not null && Mouse.LeftButton == MouseButtonState.Pressed)
        {
            LoaderWindow.DragMove();
        }
    }
}
