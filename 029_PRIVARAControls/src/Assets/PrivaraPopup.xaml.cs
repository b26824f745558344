/*
 * WPF user control that frames a popup: it exposes a title and a resize flag as dependency
 * properties for binding, hands out its content presenter so callers can place content inside, and
 * on its button click asks the shared dialog service to close this instance.
 */
using System.Windows;
using System.Windows.Controls;
using PRIVARA.ViewModels.Classes;
using Point = System.Windows.Point;

namespace PRIVARA.Controls.Assets
{
    /// <summary>
    /// Interaction logic for PrivaraPopup.xaml
    /// </summary>
    public partial class PrivaraPopup : UserControl
    {
        public PrivaraPopup()
        {
            InitializeComponent();
        }

        #region CanResize Property

        /// <summary>
        /// Defaults to false, so a popup does not resize unless something sets it.
        /// </summary>
        public static readonly DependencyProperty CanResizeProperty = DependencyProperty.Register(
                    "CanResize",
                    typeof(bool),
                    typeof(PrivaraPopup),
                    new PropertyMetadata(false));

        #endregion

        #region Title Property

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title",
            typeof(string),
            typeof(PrivaraPopup),
            new PropertyMetadata("Title goes here..."));

        #endregion

        #region Public Properties

        /// <summary>
        /// Exposes the presenter named in XAML so outside code can set the popup's content.
        /// </summary>
        public ContentPresenter ContPresenter => contentPresenter;

        #endregion

        #region Event Handlers

        private void ButtonClick(object sender, RoutedEventArgs e)
        {
            // Passes this control itself to the dialog service's close call.
            DialogService.Instance.CloseDialogView(this);
        }

        #endregion Event Handlers

        #region Public Properties

        public bool CanResize
        {
            // Goes through the dependency property, so values from bindings, styles or XAML are
            // returned.
            get => (bool)GetValue(CanResizeProperty);
            set => SetValue(CanResizeProperty, value);
        }

        public string Title
        {
            get => (string) GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        #endregion
    }
}
