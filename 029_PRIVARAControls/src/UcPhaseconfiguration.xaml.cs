/*
 * Selects a phase configuration for the current case through CboPhaseConfig, with
 * CurrentCaseCl.Instance as the data context once the control loads. Each "Case_Changed" event
 * re-evaluates whether the control is enabled: general info and projection must both be
 * non-incremental. Each selection is checked against the case's phase id, and a mismatch is shown
 * as a validation error and a tooltip on the combo.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Caliburn.Micro;
using PRIVARA.ViewModels;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.CurrentCase;
using System.Diagnostics.CodeAnalysis;

namespace PRIVARA.Controls
{
    public partial class UcPhaseconfiguration : FormBuilderClass
    {
        [SuppressMessage("ReSharper", "FieldCanBeMadeReadOnly.Local")]
        private Func<object, PhdEventArgs<string>, bool> _onCaseChanging;
        private localEventCl _lclEvent;

        public UcPhaseconfiguration()
        {
            InitializeComponent();
            // In the designer the constructor stops before any event registration.
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            _lclEvent = new localEventCl();
            _onCaseChanging = OnCaseChanging;
            _lclEvent.addEventItem("Case_Changed", _onCaseChanging);
        }
        public override void Dispose()
        {
            DataContext = null;
            _lclEvent?.Dispose();
            _onCaseChanging = null;
            _lclEvent = null;
        }
        private bool OnCaseChanging(object sender, PhdEventArgs<string> ea)
        {
            CheckForIncrementalDisable();
            return false;
        }
        private void CheckForIncrementalDisable()
        {
            // Enabled only when both flags are false; a true value in either one disables the
            // control.
            IsEnabled = !CurrentCaseClass.CurrentCaseClassInstance.GenInfoIsIncremental
                        && !CurrentCaseClass.CurrentCaseClassInstance.ProjectionIsIncremental;
            // When enabled, the existing tooltip is left in place.
            if (IsEnabled) return;
            ClearValue(ToolTipProperty);
            // When both flags are true, the general info message wins.
            var toolTip = CurrentCaseClass.CurrentCaseClassInstance.GenInfoIsIncremental
                ? "General info data is linked to the incremental base case." : "Phase configuration is linked to the incremental base case.";
            ToolTip = toolTip;
            SetValue(ToolTipService.ShowOnDisabledProperty, true);
        }
        private void PhaseControl_Loaded(object Sender, RoutedEventArgs e)
        {
            // Set on load rather than in the constructor.
            this.DataContext = CurrentCaseCl.Instance;
        }

        private void ConfigWarning(object sender, ValidationErrorEventArgs e)
        {
        }

        private void CboPhaseConfig_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selected item is cast to DisplayPhaseConfig and its MajorPhaseId compared with
            // the case's phase id. Example: MajorPhaseId 2 against CasePhaseId 1 marks the combo
            // invalid; equal ids or no selection clear the error.
            if (CboPhaseConfig.SelectedItem != null && ((DisplayPhaseConfig)CboPhaseConfig.SelectedItem).MajorPhaseId != CurrentCaseCl.Instance.CasePhaseId)
            {
                // The error is attached to the SelectedItem binding, so WPF's validation template
                // and Validation.HasError reflect the mismatch until ClearInvalid runs.
                ValidationError validationError = new ValidationError(new ComboBoxError(),
                    CboPhaseConfig.GetBindingExpression(Selector.SelectedItemProperty), ComboBoxError.PhaseMismatch, null);
                Validation.MarkInvalid(CboPhaseConfig.GetBindingExpression(Selector.SelectedItemProperty),
                    validationError);
                CboPhaseConfig.ToolTip = ComboBoxError.PhaseMismatch;
            }
            else
            {
                // Clears both the tooltip and the error, so a fixed mismatch leaves no leftover
                // marking.
                CboPhaseConfig.ToolTip = null;
                Validation.ClearInvalid(CboPhaseConfig.GetBindingExpression(Selector.SelectedItemProperty));
            }
        }
    }
}
