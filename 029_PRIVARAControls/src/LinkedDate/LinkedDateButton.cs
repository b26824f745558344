using System;
using System.Windows;
using System.Windows.Controls;
using PRIVARA.Core;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Shows a link date as text; a click opens the link date editor in a small window, and an
    /// accepted edit is handed to UpdateHandler.
    /// </summary>
    public class LinkedDateButton : Button
    {
        public static readonly DependencyProperty LinkDateProperty = DependencyProperty.Register(
            "LinkDate", typeof(CorpLinkDateCl), typeof(LinkedDateButton), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnLinkDateChanged));

        public static readonly DependencyProperty LinkDateTypeProperty = DependencyProperty.Register(
            "LinkDateType", typeof(LinkDateType), typeof(LinkedDateButton), new PropertyMetadata(LinkDateType.Investment));

        public static readonly DependencyProperty UpdateHandlerProperty = DependencyProperty.Register(
            "UpdateHandler", typeof(Action<CorpLinkDateCl>), typeof(LinkedDateButton), new PropertyMetadata(null));

        public static readonly DependencyProperty UpdateTextProperty = DependencyProperty.Register(
            "UpdateText", typeof(string), typeof(LinkedDateButton), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnUpdateTextChanged));

        public CorpLinkDateCl LinkDate
        {
            get { return (CorpLinkDateCl)GetValue(LinkDateProperty); }
            set { SetValue(LinkDateProperty, value); }
        }

        public LinkDateType LinkDateType
        {
            get { return (LinkDateType)GetValue(LinkDateTypeProperty); }
            set { SetValue(LinkDateTypeProperty, value); }
        }

        public Action<CorpLinkDateCl> UpdateHandler
        {
            get { return (Action<CorpLinkDateCl>)GetValue(UpdateHandlerProperty); }
            set { SetValue(UpdateHandlerProperty, value); }
        }

        /// <summary>
        /// The text shown, which is also what the user typed for the date.
        /// </summary>
        public string UpdateText
        {
            get { return (string)GetValue(UpdateTextProperty); }
            set { SetValue(UpdateTextProperty, value); }
        }

        /// <summary>
        /// The tool tip telling what the link date is linked to.
        /// </summary>
        public object LinkDateToolTip
        {
            get { return ToolTip; }
            set { ToolTip = value; }
        }

        /// <summary>
        /// Runs before the editor opens.
        /// </summary>
        public Action OnOpenLinkDateEditor { get; set; }

        /// <summary>
        /// The case whose dates a recompletion link reads, in place of the current case.
        /// </summary>
        public int? RecompletionCaseIdOverride { get; set; }

        private static void OnLinkDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = (LinkedDateButton)d;
            button.UpdateText = (e.NewValue as CorpLinkDateCl)?.LinkText ?? string.Empty;
        }

        private static void OnUpdateTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LinkedDateButton)d).Content = e.NewValue;
        }

        protected override void OnClick()
        {
            base.OnClick();
            Open();
        }

        /// <summary>
        /// Opens the link date editor on a copy of the button's link date; accepting copies the
        /// edit back, cancelling leaves the link date as it was. The editor's window is not modal,
        /// so a case can be dragged from the case list onto its case box.
        /// </summary>
        public void Open()
        {
            OnOpenLinkDateEditor?.Invoke();

            CorpLinkDateCl linkDate = LinkDate ?? new CorpLinkDateCl();
            linkDate.LinkDateType = LinkDateType;
            if (RecompletionCaseIdOverride.HasValue)
            {
                linkDate.RecompletionCaseIdOverride = RecompletionCaseIdOverride;
            }
            CorpLinkDateCl edited = CorpLinkDateCl.CopyLinkDate(linkDate);
            edited.RecompletionCaseIdOverride = linkDate.RecompletionCaseIdOverride;
            edited.LinkDateType = LinkDateType;

            var editor = new LinkedDateEditor { ViewModel = edited };
            var window = new Window
            {
                Content = editor,
                Owner = Window.GetWindow(this),
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.Manual
            };

            Point origin = PointToScreen(new Point(0, ActualHeight));
            window.Left = origin.X;
            window.Top = origin.Y;

            editor.AcceptCommand = new DelegateCommand(() =>
            {
                CorpLinkDateCl.CopyLinkDateData(edited, linkDate);
                // SetCurrentValue keeps a binding on LinkDate in place.
                SetCurrentValue(LinkDateProperty, linkDate);
                UpdateText = linkDate.LinkText;
                UpdateHandler?.Invoke(linkDate);
                window.Close();
            });
            editor.CancelCommand = new DelegateCommand(window.Close);
            window.Closed += (s, e) => editor.Clear();

            window.Show();
        }
    }
}
