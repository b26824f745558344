using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for ucInvestmentLandscapeEditorDetails.xaml
    /// </summary>
    public partial class ucInvestmentLandscapeEditorDetails : UserControl
    {
        public ucInvestmentLandscapeEditorDetails()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Selecting the entry with Id -2 shows the add-category area and moves keyboard focus to
        /// its name box; any other selection leaves it unchanged.
        /// </summary>
        private void ReportCategoryComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboKeyValuePair comboKeyValuePair = null;
            if (e.AddedItems.Count > 0)
                comboKeyValuePair = e.AddedItems[0] as ComboKeyValuePair;
            if ((comboKeyValuePair != null) && (comboKeyValuePair.Id == -2))
            {
                // Skip when the add-category grid does not exist yet, so selection changes during
                // load neither throw nor steal focus.
                if (this.ReportInvestmentCatAddGrid != null)
                {
                    ((sender as ComboBox).DataContext as CaseInvestmentCl).ReportInvestmentCatVisibility = Visibility.Visible;

                    // set focus on name box
                    Keyboard.Focus(this.ReportCategoryTextBox);
                }
            }
        }

        //OnGotFocus method for the InService textbox
        private void InServiceTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            //Bind the TextProperty
            if (InServiceTextBox.GetBindingExpression(TextBox.TextProperty) == null)
            {
                // Built on first focus only, since the null check prevents stacking a second
                // binding on later focus events.
                Binding bind = new Binding("DataContext.InService");
                bind.Mode = BindingMode.TwoWay;
                bind.Source = this.InServiceTextBox;
                // Input failing InServiceValidationRule is not written back to InService.
                bind.ValidationRules.Add(new InServiceValidationRule());
                bind.Converter = new PRIVARA.Converters.NullToIntConverter();
                InServiceTextBox.SetBinding(TextBox.TextProperty, bind);
            }
            // Foreground is set from the resource on every focus, so it follows
            // MainFontForegroundBrush if that resource changes.
            InServiceTextBox.SetResourceReference(TextBox.ForegroundProperty, "MainFontForegroundBrush");
            InServiceTextBox.SelectAll();        }

        private void DescriptionTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            //Fix for the issue where the Name Field seems to be out of focus , when a new case is created, where the user directly click on the save .
            //Check whether the description field does not have the focus and the source is not null.
            if (!this.DescriptionTextBox.IsKeyboardFocused && (this.DescriptionTextBox.DataContext != null))
            {
                // Any text change while the box lacks focus pulls focus back here, so typing lands
                // in the description.
                System.Windows.Input.Keyboard.Focus(this.DescriptionTextBox);
                if ((this.DescriptionTextBox.DataContext as CaseInvestmentCl).IsNewInvestment == true)
                {
                    //If its new Investment ,select the text and focus on the desciption , so the user can directly type.
                    this.DescriptionTextBox.SelectAll();
                }
                else
                {
                    // Existing entries keep their text unselected, so typing does not replace it.
                    this.DescriptionTextBox.SelectionLength = 0;
                }
            }
        }


        //OnKeyUp Event .Check for Enter Key.
        private void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Checked on key up, not key down, so the same Enter press does not reach the next
            // control.
            if (e.Key == Key.Return)
            {
                (sender as UIElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }
    }
}
