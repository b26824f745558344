using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using PRIVARA.Common;
using PRIVARA.Common.HelpProvider;
using PRIVARA.Constants;
using PRIVARA.ViewModels.Dialog;
using PRIVARA.ViewModels.Interfaces;

namespace PRIVARA.ViewModels.Classes
{
    /// <summary>
    /// Dialogs that host a view (a user control) rather than a view model, and the lookups and
    /// closes by view and by title.
    /// </summary>
    public partial class DialogService
    {
        /// <summary>
        /// True once the main window has given the service its ControlFactory.
        /// </summary>
        public static bool ServiceIsAvailable => Instance.ControlFactory != null;

        /// <summary>
        /// Shows the view in a dialog titled title and waits until it closes. A NaN height or width
        /// sizes the dialog to the view. The handlers are attached to the dialog's Loaded, Closed and
        /// Closing events.
        /// </summary>
        public bool? Show(FrameworkElement content, string title, double height = double.NaN, double width = double.NaN, bool canResize = true,
                          double minHeight = 0, double minWidth = 0, RoutedEventHandler windowLoaded = null, EventHandler windowClosedHandler = null,
                          CancelEventHandler windowClosingHandler = null, HelpId? helpId = null, bool doNotAllowPersistence = false, Window owner = null)
        {
            if (content == null) throw new ArgumentNullException(nameof(content));

            var host = ControlFactory != null
                ? ControlFactory.GetDialogWindow(content, title, height, width, canResize, minHeight, minWidth, doNotAllowPersistence)
                : new WindowDialogHost(content, title, height, width, canResize, minHeight, minWidth);
            if (owner != null && host is Window window && !ReferenceEquals(window, owner)) window.Owner = owner;
            if (helpId.HasValue && host is DependencyObject element) Help.SetTopicId(element, helpId.Value);
            if (windowLoaded != null) host.Loaded += windowLoaded;
            if (windowClosingHandler != null) host.Closing += windowClosingHandler;
            host.Closed += (sender, e) =>
            {
                _openDialogs.RemoveAll(pair => ReferenceEquals(pair.Value, host));
                if (_openDialogs.Count == 0) LightBoxStackEmpty?.Invoke(this, EventArgs.Empty);
            };
            if (windowClosedHandler != null) host.Closed += windowClosedHandler;

            _openDialogs.Add(new System.Collections.Generic.KeyValuePair<object, IDialogHostControl>(content, host));
            if (_openDialogs.Count == 1) LightBoxStackPopulated?.Invoke(this, EventArgs.Empty);
            return host.ShowDialog();
        }

        /// <summary>
        /// Shows the view at its own size with the given load, closing and closed handlers.
        /// </summary>
        public bool? Show(FrameworkElement content, string title, RoutedEventHandler windowLoaded, CancelEventHandler windowClosing = null, EventHandler closed = null)
        {
            return Show(content, title, double.NaN, double.NaN, true, 0, 0, windowLoaded, closed, windowClosing);
        }

        /// <summary>
        /// Shows a dialog window of its own modally; a dialog host window is kept with the open
        /// dialogs while it shows.
        /// </summary>
        public bool? Show(Window window, HelpId? helpId = null)
        {
            if (window == null) throw new ArgumentNullException(nameof(window));
            if (helpId.HasValue) Help.SetTopicId(window, helpId.Value);
            if (window is IDialogHostControl host)
            {
                window.Closed += (sender, e) =>
                {
                    _openDialogs.RemoveAll(pair => ReferenceEquals(pair.Value, host));
                    if (_openDialogs.Count == 0) LightBoxStackEmpty?.Invoke(this, EventArgs.Empty);
                };
                _openDialogs.Add(new System.Collections.Generic.KeyValuePair<object, IDialogHostControl>(window, host));
                if (_openDialogs.Count == 1) LightBoxStackPopulated?.Invoke(this, EventArgs.Empty);
            }
            return window.ShowDialog();
        }

        /// <summary>
        /// As Show, but the dialog's size and place are not kept for the next time.
        /// </summary>
        public bool? ShowNonPersistant(FrameworkElement content, string title, double height = double.NaN, double width = double.NaN, bool canResize = true,
                                       double minHeight = 0, double minWidth = 0, RoutedEventHandler windowLoaded = null, EventHandler windowClosedHandler = null,
                                       CancelEventHandler windowClosingHandler = null)
        {
            return Show(content, title, height, width, canResize, minHeight, minWidth, windowLoaded, windowClosedHandler, windowClosingHandler, null, true);
        }

        /// <summary>
        /// A question with two buttons captioned yesText and noText: Yes for the first, No for the
        /// second, Cancel when closed otherwise.
        /// </summary>
        public PrivaraDialogResults ShowMultiButtonMessage(string message, string caption, bool isWarning, string yesText, string noText)
        {
            return ShowConfirm(new ConfirmViewModel
            {
                Message = message,
                DialogTitle = caption,
                MessageBoxButtons = PrivaraMessageBoxButtons.YesNo,
                Mode = isWarning ? PrivaraMessageBoxModes.Warning : PrivaraMessageBoxModes.Question,
                YesButtonText = yesText,
                NoButtonText = noText,
                DialogResult = PrivaraDialogResults.Cancel
            });
        }

        /// <summary>
        /// The view shown in the open dialog titled title, or null.
        /// </summary>
        public object GetDialogView(string title)
        {
            return _openDialogs.Select(pair => pair.Value).FirstOrDefault(host => host != null && host.Title == title)?.GetContent();
        }

        /// <summary>
        /// Closes the dialog that shows the view.
        /// </summary>
        public void CloseDialogView(FrameworkElement view)
        {
            var host = _openDialogs.FirstOrDefault(pair => ReferenceEquals(pair.Key, view) || ReferenceEquals(pair.Value?.GetContent(), view)).Value;
            if (host != null)
                host.Close();
            else if (view != null)
                Window.GetWindow(view)?.Close();
        }

        public void CloseDialogByTitle(string title)
        {
            _openDialogs.Select(pair => pair.Value).FirstOrDefault(host => host != null && host.Title == title)?.Close();
        }

        /// <summary>
        /// Closes every open dialog, the last opened first.
        /// </summary>
        public void CloseAllDialogs()
        {
            foreach (var host in _openDialogs.Select(pair => pair.Value).Reverse().ToList())
            {
                host?.Close();
            }
        }

        /// <summary>
        /// A plain window hosting a view, used while no ControlFactory is set.
        /// </summary>
        private class WindowDialogHost : Window, IDialogHostControl
        {
            public WindowDialogHost(FrameworkElement content, string title, double height, double width, bool resizable, double minHeight, double minWidth)
            {
                Content = content;
                Title = title;
                Height = height;
                Width = width;
                MinHeight = minHeight;
                MinWidth = minWidth;
                IsResizable = resizable;
                if (double.IsNaN(height) && double.IsNaN(width)) SizeToContent = SizeToContent.WidthAndHeight;
                else if (double.IsNaN(height)) SizeToContent = SizeToContent.Height;
                else if (double.IsNaN(width)) SizeToContent = SizeToContent.Width;
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
                var main = Application.Current?.MainWindow;
                if (main != null && main.IsLoaded) Owner = main;
            }

            public bool IsResizable
            {
                get => ResizeMode != ResizeMode.NoResize;
                set => ResizeMode = value ? ResizeMode.CanResize : ResizeMode.NoResize;
            }

            public Visibility CloseButtonVisibility { get; set; } = Visibility.Visible;

            /// <summary>
            /// A plain window is closed by its own close button unless Close was called.
            /// </summary>
            public bool CloseButtonPressed { get; private set; } = true;

            public object GetContent() => Content;

            public string AutomationId
            {
                get => System.Windows.Automation.AutomationProperties.GetAutomationId(this);
                set => System.Windows.Automation.AutomationProperties.SetAutomationId(this, value);
            }

            void IDialogHostControl.Close()
            {
                CloseButtonPressed = false;
                Close();
            }
        }
    }
}
