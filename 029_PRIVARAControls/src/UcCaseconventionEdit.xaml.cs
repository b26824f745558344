/*
 * Edits the current case's corporate convention through CboCaseConvention, whose items come from
 * CorpConventionViewModel.Instance.WorkList. The binding and data context are set when the control
 * loads, and the case's convention properties are refreshed afterwards. A selection handler
 * restores the case's stored convention whenever the combo is left with nothing selected. On each
 * "Case_Changed" event the control is disabled while general info is incremental.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Caliburn.Micro;
using PRIVARA.ViewModels;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.CurrentCase;

namespace PRIVARA.Controls
{
    public partial class UcCaseconventionEdit : FormBuilderClass
    {
        [SuppressMessage("ReSharper", "FieldCanBeMadeReadOnly.Local")]
        private Func<object, PhdEventArgs<string>, bool> _onCaseChanging;
        private localEventCl _lclEvent;

        public UcCaseconventionEdit()
        {
            InitializeComponent();
            // Designer instances stop here and register no event handler.
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            _lclEvent = new localEventCl();
            _onCaseChanging = OnCaseChanging;
            _lclEvent.addEventItem("Case_Changed", _onCaseChanging);
        }
        public override void Dispose()
        {
            // Behaviors on the combo are detached before base.Dispose and before the data context
            // is cleared.
            Custom_Controls.DialogWindow.DetachBehaviors(CboCaseConvention);
            base.Dispose();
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
        [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
        private void CheckForIncrementalDisable()
        {
            // Only the general info flag matters here; projection does not affect this control.
            IsEnabled = !CurrentCaseClass.CurrentCaseClassInstance.GenInfoIsIncremental;
            // When enabled, returns without clearing a tooltip set earlier.
            if (IsEnabled) return;
            ClearValue(ToolTipProperty);
            ToolTip = "General info data is linked to the incremental base case.";
            SetValue(ToolTipService.ShowOnDisabledProperty, true);
        }
        private void CaseConventionEdit_Loaded(object Sender, RoutedEventArgs e)
        {
            {
                this.DataContext = CurrentCaseCl.Instance;
                CboCaseConvention.DataContext = CurrentCaseCl.Instance;
               // ItemsSource comes from the convention view model, while the combo's own
               // DataContext is the case instance, so the list and the selected value come from
               // two different objects.
               CboCaseConvention.SetBinding(ItemsControl.ItemsSourceProperty,
                    new Binding(nameof(CorpConventionViewModel.WorkList)){Source = CorpConventionViewModel.Instance});
            }
            // Runs after the list is bound, so any resulting property changes reach a combo that
            // already has its items.
            CurrentCaseCl.Instance.UpdateConventionProperties();
        }

        private void OnConventionSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Applies only with no selection, a non-empty work list and a nonzero CorpConventionId
            // on the case; otherwise the handler does nothing.
            if (CboCaseConvention.SelectedIndex == -1 && CorpConventionViewModel.Instance.WorkList != null &&
                CorpConventionViewModel.Instance.WorkList.Any() &&
                CurrentCaseCl.Instance.CorpConventionId != 0)
            {
                // Example: the case holds id 7 and the list contains an item with id 7; that item
                // is selected, which raises this handler again with index 0 or above, so it stops
                // there.
                CorpConventionCl result = CorpConventionViewModel.Instance.WorkList
                    .FirstOrDefault(c => c.CorpConventionId == CurrentCaseCl.Instance.CorpConventionId);
                if(result != null)
                    CboCaseConvention.SelectedItem = result;
            }
        }
    }
}
