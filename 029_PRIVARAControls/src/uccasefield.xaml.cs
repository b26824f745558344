/*
 * Case field selector bound to the current case singleton. It is disabled, with an explanatory
 * tooltip, while the case's general info is incremental. OnCaseChanging is registered under
 * "Case_Changed", so each case change reruns CheckForIncrementalDisable, and Dispose drops the
 * binding and the registration. Leaving the box with unmatched text resets the selection to an
 * "Unknown" entry.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls
{
    public partial class UcCaseField : FormBuilderClass
    {
        private Func<object, PhdEventArgs<string>, bool> _onCaseChanging;
        private localEventCl _lclEvent;

        #region Lifecycle Routines

        public UcCaseField()
        {
            InitializeComponent();

            // In the designer the constructor stops here, leaving both event fields null; Dispose
            // copes through the null-conditional call.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            //LECLEvent Initialization
            _lclEvent = new localEventCl();
            _onCaseChanging = OnCaseChanging;
            _lclEvent.addEventItem("Case_Changed", _onCaseChanging);

            DataContext = CurrentCaseCl.Instance;
            CaseFieldsViewModel.Instance.InitializeViewModel();

            CheckForIncrementalDisable();
        }

        public override void Dispose()
        {
            DataContext = null;

            // Dispose lclEvent
            _lclEvent?.Dispose();
            _onCaseChanging = null;
            _lclEvent = null;
        }

        #endregion
        private bool OnCaseChanging(object sender, PhdEventArgs<string> ea)
        {
            CheckForIncrementalDisable();
            return false;
        }


        /// <summary>
        /// Checks to see if the GenInfo selections should be enabled based off of the CurrentCase
        /// isIncremental flag
        /// </summary>
        private void CheckForIncrementalDisable()
        {
            IsEnabled = !CurrentCaseClass.CurrentCaseClassInstance.GenInfoIsIncremental;
            // Cleared first so a control re-enabled after a case change does not keep the
            // incremental message.
            ClearValue(ToolTipProperty);

            if (IsEnabled)
                return;

            ToolTip = "General info data is linked to the incremental base case.";
            // WPF hides tooltips on disabled elements unless ShowOnDisabled is set.
            SetValue(ToolTipService.ShowOnDisabledProperty, true);
            return;
        }


        private void OnCaseFieldPreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // The label match is exact and case sensitive, so typed "field a" against a label
            // "Field A" counts as unmatched; blank or whitespace text also triggers the reset.
            if (string.IsNullOrWhiteSpace(CaseFieldBox.Text) || CaseFieldsViewModel.Instance.WorkList.All(c => c.Label != CaseFieldBox.Text))
            {
                {
                    // Takes the first label containing "Unknown" in that exact casing, e.g. typed
                    // "Foo" becomes "Unknown Field"; if no such label exists the typed text is
                    // left as is.
                    var activereservoir = CaseFieldsViewModel.Instance.WorkList.FirstOrDefault(i => i.Label.Contains("Unknown"));
                    if (activereservoir != null)
                    {
                        CaseFieldsViewModel.Instance.ActiveField = activereservoir;
                        CaseFieldBox.Text = CaseFieldsViewModel.Instance.ActiveField.Label;

                    }
                }
            }
        }

    }
}
