/*
 * Reservoir combo box bound to the current case singleton. It is disabled while the case's general
 * info is incremental. On construction and on each "Case_Changed" event,
 * CheckForIncrementalDisable refreshes the enabled state and realigns the selected reservoir with
 * the case's stored reservoir name. Leaving the box with unmatched text falls back to an "Unknown"
 * reservoir. Dispose also disposes the shared CaseFieldsViewModel.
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
    public partial class UcCaseReservoir : FormBuilderClass
    {
        private Func<object, PhdEventArgs<string>, bool> _onCaseChanging;
        private localEventCl _lclEvent;

        #region Lifecycle Routines

        public UcCaseReservoir()
        {
            InitializeComponent();

            // In the designer the control returns before event registration and view model setup.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            //LECLEvent Initialization
            _lclEvent = new localEventCl();
            _onCaseChanging = OnCaseChanging;
            _lclEvent.addEventItem("Case_Changed", _onCaseChanging);

            DataContext = CurrentCaseCl.Instance;
            // Must run before CheckForIncrementalDisable, which reads this view model's Reservoirs
            // and ActiveReservoir.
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

            // This control disposes the shared view model that it initialized in its constructor.
            CaseFieldsViewModel.Instance.DisposeViewModel();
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
            // Clearing first stops a re-enabled control from keeping the incremental tooltip.
            ClearValue(ToolTipProperty);
            // Mus be called after we check if incremental
            if (CaseReservoirComboBox.Text != CaseFieldsViewModel.Instance.ActiveReservoir.Label && !String.IsNullOrEmpty(CurrentCaseCl.Instance.Reservoir))
            {
                // Comparison ignores case and surrounding spaces, so a stored " sand a " selects
                // the label "Sand A". Sync happens whether or not the control ends up enabled;
                // when no label matches, the box keeps its current text.
                var ActiveReservoir = CaseFieldsViewModel.Instance.Reservoirs.FirstOrDefault(i => i.Label.Trim().ToUpper() == CurrentCaseCl.Instance.Reservoir.Trim().ToUpper());
                if (ActiveReservoir != null)
                {
                    CaseFieldsViewModel.Instance.ActiveReservoir = ActiveReservoir;
                    CaseReservoirComboBox.Text = CaseFieldsViewModel.Instance.ActiveReservoir.Label;
                }
            }

            if (IsEnabled)
                return;

            ToolTip = "General info data is linked to the incremental base case.";
            // WPF shows tooltips on disabled elements only with this set.
            SetValue(ToolTipService.ShowOnDisabledProperty, true);


            return;
        }


        private void OnCaseReservoirPreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // The mismatch test is exact and case sensitive, so typing "unknown" against a label
            // "Unknown" still counts as unmatched and resets to that label.
            if (string.IsNullOrWhiteSpace(CaseReservoirComboBox.Text) || CaseFieldsViewModel.Instance.Reservoirs.All(c => c.Label != CaseReservoirComboBox.Text))
            {
                {
                    // Upper-casing the label makes this search case-insensitive, unlike the exact
                    // test above; the first hit wins.
                    var activereservoir = CaseFieldsViewModel.Instance.Reservoirs.FirstOrDefault(i => i.Label.ToUpper().Contains("UNKNOWN"));
                    if (activereservoir != null)
                    {
                        CaseFieldsViewModel.Instance.ActiveReservoir = activereservoir;
                        CaseReservoirComboBox.Text = CaseFieldsViewModel.Instance.ActiveReservoir.Label;

                    }
                }
            }
        }
    }
}
