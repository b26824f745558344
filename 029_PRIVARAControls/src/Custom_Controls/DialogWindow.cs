using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Data;
using System.Windows.Interactivity;
using Infragistics.Windows.DataPresenter;
using PRIVARA.Common;
using PRIVARA.ViewModels.Interfaces;

namespace PRIVARA.Controls.Custom_Controls
{
    /// <summary>
    /// The window every dialog of the program is shown in, and the helpers that free a dialog's
    /// controls when it closes.
    /// </summary>
    public class DialogWindow : Window, IDialogHostControl
    {
        public static readonly DependencyProperty IsResizableProperty = DependencyProperty.Register("IsResizable", typeof(bool),
            typeof(DialogWindow), new PropertyMetadata(false, OnIsResizableChanged));

        public static readonly DependencyProperty ShowLoaderOverlayProperty = DependencyProperty.Register("ShowLoaderOverlay", typeof(bool),
            typeof(DialogWindow), new PropertyMetadata(false, OnShowLoaderOverlayChanged));

        public static readonly DependencyProperty CloseButtonVisibilityProperty = DependencyProperty.Register("CloseButtonVisibility",
            typeof(Visibility), typeof(DialogWindow), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Set while a window of the program's own (not a dialog) is open over the main window.
        /// </summary>
        public static bool CustomWindowIsOpen { get; set; }

        /// <summary>
        /// Opacity of the overlay laid over the main window behind a dialog.
        /// </summary>
        public static double BackgroundOverlayOpacity { get; set; } = 0.50;

        /// <summary>
        /// The application's style of a data grid listing static variables; null when it has none.
        /// </summary>
        public static Style XamDataGridWithStatVarsList => Application.Current?.TryFindResource("XamDataGridWithStatVarsList") as Style;

        private bool _closingFromCode;

        public DialogWindow()
        {
            ShowInTaskbar = false;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.Manual;
        }

        public bool IsResizable
        {
            get { return (bool)GetValue(IsResizableProperty); }
            set { SetValue(IsResizableProperty, value); }
        }

        public Visibility CloseButtonVisibility
        {
            get { return (Visibility)GetValue(CloseButtonVisibilityProperty); }
            set { SetValue(CloseButtonVisibilityProperty, value); }
        }

        /// <summary>
        /// Set while a loader runs in the dialog: the dialog's content is disabled and the cursor waits.
        /// </summary>
        public bool ShowLoaderOverlay
        {
            get { return (bool)GetValue(ShowLoaderOverlayProperty); }
            set { SetValue(ShowLoaderOverlayProperty, value); }
        }

        /// <summary>
        /// True when the user closed the dialog from its close button rather than code closing it.
        /// </summary>
        public bool CloseButtonPressed { get; private set; }

        /// <summary>
        /// Keeps the persistence service from storing the dialog's place and size.
        /// </summary>
        public bool DoNotAllowPersistence { get; set; }

        public string AutomationId
        {
            get { return AutomationProperties.GetAutomationId(this); }
            set { AutomationProperties.SetAutomationId(this, value); }
        }

        public virtual object GetContent()
        {
            return Content;
        }

        public virtual IDisposableComponent GetDisposableComponent()
        {
            return GetContent() as IDisposableComponent;
        }

        public new void Close()
        {
            _closingFromCode = true;
            base.Close();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            CloseButtonPressed = !_closingFromCode;
            _closingFromCode = false;
            base.OnClosing(e);
        }

        private static void OnShowLoaderOverlayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dialog = (DialogWindow)d;
            bool show = (bool)e.NewValue;
            dialog.Cursor = show ? System.Windows.Input.Cursors.Wait : null;
            if (dialog.GetContent() is UIElement content)
            {
                content.IsEnabled = !show;
            }
        }

        private static void OnIsResizableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Window)d).ResizeMode = (bool)e.NewValue ? ResizeMode.CanResize : ResizeMode.NoResize;
        }

        /// <summary>
        /// The open dialog showing the data context (as its own, or as its content or the content's).
        /// </summary>
        public static DialogWindow GetDialog(object dataContext)
        {
            if (dataContext == null || Application.Current == null)
            {
                return null;
            }

            return Application.Current.Windows.OfType<DialogWindow>().FirstOrDefault(w =>
                ReferenceEquals(w.DataContext, dataContext) ||
                ReferenceEquals(w.GetContent(), dataContext) ||
                (w.GetContent() is FrameworkElement fe && ReferenceEquals(fe.DataContext, dataContext)));
        }

        /// <summary>
        /// Detaches the behaviors and triggers attached to the element.
        /// </summary>
        public static void DetachBehaviors(DependencyObject element)
        {
            if (element == null)
            {
                return;
            }

            // Taking an item out of its collection detaches it.
            Interaction.GetBehaviors(element).Clear();
            Interaction.GetTriggers(element).Clear();
        }

        /// <summary>
        /// Frees a combo box or other control shown in a popup: its behaviors and its bindings.
        /// </summary>
        public static void DetachPopupControl(FrameworkElement element)
        {
            if (element == null)
            {
                return;
            }

            DetachBehaviors(element);
            BindingOperations.ClearAllBindings(element);
        }

        /// <summary>
        /// Drops the cell value presenter styles set on the grid and on its fields, so the styles
        /// no longer hold the grid's cells.
        /// </summary>
        public static void RemoveCustomCellValuePresenterStyles(DataPresenterBase grid)
        {
            if (grid == null)
            {
                return;
            }

            grid.FieldSettings.CellValuePresenterStyle = null;
            foreach (FieldLayout layout in grid.FieldLayouts)
            {
                layout.FieldSettings.CellValuePresenterStyle = null;
                foreach (Field field in layout.Fields)
                {
                    field.Settings.CellValuePresenterStyle = null;
                }
            }
        }
    }
}
