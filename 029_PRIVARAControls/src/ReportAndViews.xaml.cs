/*
 * Code-behind for a user control that adds one dependency property, TestButton, holding a Button;
 * the constructor only loads the XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for ReportAndViews.xaml
    /// </summary>
    public partial class ReportAndViews : UserControl
    {

        #region NewCode

        #region Properties
        /// <summary>
        /// Registered with a null default and no metadata options, so changing it triggers no
        /// layout pass and is not inherited.
        /// </summary>
        public static DependencyProperty TestButtonProperty
            = DependencyProperty.Register("TestButton", typeof(Button), typeof(ReportAndViews), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));
        public Button TestButton
        {
            get
            {
                return (Button)GetValue(TestButtonProperty);
            }
            set
            {
                SetValue(TestButtonProperty, value);
            }
        }
        #endregion

        #endregion


        public ReportAndViews()
        {
            this.InitializeComponent();

        }
      

    }
}
