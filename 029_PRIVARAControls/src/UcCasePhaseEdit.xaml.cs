/*
 * Edits the current case's phase through PhaseComboBox, whose SelectedValue is two-way bound to
 * CurrentCaseCl.CasePhaseLabel once the control loads. On each "Case_Changed" event the combo is
 * realigned with the case's phase label and the control is enabled only if neither general info
 * nor projection is incremental. Every selection change clears the case's model phase
 * configuration list and flags the combo when the case's major phase differs from its phase id.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Caliburn.Micro;
using PRIVARA.ViewModels;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.CurrentCase;
using System.Diagnostics.CodeAnalysis;

namespace PRIVARA.Controls
{
    public partial class UcCasePhaseEdit : FormBuilderClass
    {
        [SuppressMessage("ReSharper", "FieldCanBeMadeReadOnly.Local")]
        private Func<object, PhdEventArgs<string>, bool> _onCaseChanging;
        private localEventCl _lclEvent;

        public UcCasePhaseEdit()
        {
            InitializeComponent();
            // In the designer only the XAML is built; no event registration happens.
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
            // Finds the product whose Label matches the case's phase label; if none matches, the
            // current selection is left as it is.
            CasePhaseProductsCl obj =
                  CurrentCaseCl.Instance.CaseProductList.FirstOrDefault(x => x.Label ==
                                                                             CurrentCaseCl.Instance.CasePhaseLabel);
            if (obj != null)
                PhaseComboBox.SelectedIndex = PhaseComboBox.Items.IndexOf(obj);
            CheckForIncrementalDisable();
            return false;
        }
        private void CheckForIncrementalDisable()
        {
            // Both flags must be false to enable. Example: GenInfoIsIncremental false and
            // ProjectionIsIncremental true gives a disabled control.
            IsEnabled = !CurrentCaseClass.CurrentCaseClassInstance.GenInfoIsIncremental
                         && !CurrentCaseClass.CurrentCaseClassInstance.ProjectionIsIncremental;
            // When enabled, returns without touching the tooltip.
            if (IsEnabled) return;
            ClearValue(ToolTipProperty);
            // General info takes priority: if both flags are true, the general info message is
            // shown; the phase configuration message appears only when projection alone is
            // incremental.
            var toolTip = CurrentCaseClass.CurrentCaseClassInstance.GenInfoIsIncremental
                ? "General info data is linked to the incremental base case.": "Phase configuration is linked to the incremental base case.";
            ToolTip = toolTip;
            SetValue(ToolTipService.ShowOnDisabledProperty, true);
        }
        
        private void PhaseControl_Loaded(object Sender, RoutedEventArgs e)
        {
            // DataContext and the SelectedValue binding are set at load time, not in the
            // constructor.
            this.DataContext = CurrentCaseCl.Instance;
            PhaseComboBox.SetBinding(Selector.SelectedValueProperty, new Binding
            {
                Source = CurrentCaseCl.Instance, Path = new PropertyPath(nameof(CurrentCaseCl.CasePhaseLabel))
            });
        }

        private void PhaseComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Reset on every selection change, including a mismatch.
            CurrentCaseCl.Instance.ModelPhaseConfigurationList = null;
            // A mismatch needs a selected item and MajorPhase differing from CasePhaseId; clearing
            // the selection always takes the else branch.
            if (PhaseComboBox.SelectedItem != null && CurrentCaseCl.Instance.MajorPhase != CurrentCaseCl.Instance.CasePhaseId)
            {
                // A ComboBoxError instance is passed as the rule in error, and PhaseMismatch is
                // the error content that the validation template and the tooltip show.
                ValidationError validationError = new ValidationError(new ComboBoxError(),
                    PhaseComboBox.GetBindingExpression(Selector.SelectedValueProperty), ComboBoxError.PhaseMismatch, null);
                Validation.MarkInvalid(PhaseComboBox.GetBindingExpression(Selector.SelectedValueProperty),
                    validationError);
                PhaseComboBox.ToolTip = ComboBoxError.PhaseMismatch;
            }
            else
            {
                PhaseComboBox.ToolTip = null;
                Validation.ClearInvalid(PhaseComboBox.GetBindingExpression(Selector.SelectedValueProperty));
            }
        }
    }
}
