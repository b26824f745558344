/*
 * A dialog for choosing one of four RCProjDrawMode values. The constructor checks the control that
 * matches the mode passed in. OK copies whichever control is checked back into the public field
 * and closes with DialogResult true. Callers read rcProjDrawMode after the dialog returns.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIVARA.Graphics
{
    /// <summary>
    /// Interaction logic for GetRCProjPrec.xaml
    /// </summary>
    public partial class GetRCProjPrec : Window
    {
        /// <summary>
        /// If the dialog closes any way other than OK, this keeps the value given to the
        /// constructor.
        /// </summary>
        public RCProjDrawMode rcProjDrawMode;
        public GetRCProjPrec(RCProjDrawMode rcProjDrawMode)
        {
            this.rcProjDrawMode = rcProjDrawMode;
            // This must run before the switch, because the named controls it sets are created
            // here.
            InitializeComponent();
            switch (rcProjDrawMode)
            {
                case RCProjDrawMode.alwaysTrue:
                    alwaysTrue.IsChecked = true;
                    break;
                case RCProjDrawMode.trueForXAxisProduct:
                    trueForXAxisProduct.IsChecked = true;
                    break;
                case RCProjDrawMode.xAxisPrecedenceNoShortCut:
                    xAxisPrecedenceNoShortCut.IsChecked = true;
                    break;
                case RCProjDrawMode.xAxisPrecedenceWithShortCut:
                    xAxisPrecedenceWithShortCut.IsChecked = true;
                    break;
                // Any other mode leaves every control unchecked.
                default:
                    break;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// The checks run in order, so if several controls are checked, the last one wins. If none
        /// is checked, the field keeps its current value.
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            if (alwaysTrue.IsChecked == true)
                rcProjDrawMode = RCProjDrawMode.alwaysTrue;
            if (trueForXAxisProduct.IsChecked == true)
                rcProjDrawMode = RCProjDrawMode.trueForXAxisProduct;
            if (xAxisPrecedenceNoShortCut.IsChecked == true)
                rcProjDrawMode = RCProjDrawMode.xAxisPrecedenceNoShortCut;
            if (xAxisPrecedenceWithShortCut.IsChecked == true)
                rcProjDrawMode = RCProjDrawMode.xAxisPrecedenceWithShortCut;
            this.DialogResult = true;
            this.Close();
        }
    }
}
