/*
 * Case well control bound to the current case singleton. It is disabled, with an explanatory
 * tooltip, while the case's general info is flagged incremental. OnCaseChanging is registered
 * under "Case_Changed", so each case change reruns CheckForIncrementalDisable; Dispose clears the
 * binding and releases the event object.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls
{
    public partial class UcCaseWell : FormBuilderClass
    {
        private Func<object, PhdEventArgs<string>, bool> _onCaseChanging;
        private localEventCl _lclEvent;

        #region Lifecycle Routines

        public UcCaseWell()
        {
            InitializeComponent();

            // In design mode the event fields stay null, which Dispose's null-conditional call
            // tolerates.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            //LECLEvent Initialization
            _lclEvent = new localEventCl();
            _onCaseChanging = OnCaseChanging;
            _lclEvent.addEventItem("Case_Changed", _onCaseChanging);

            DataContext = CurrentCaseCl.Instance;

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
            // Cleared first so enabling the control again drops the incremental tooltip.
            ClearValue(ToolTipProperty);

            if (IsEnabled)
                return;

            ToolTip = "General info data is linked to the incremental base case.";
            // Without this, WPF would not show the tooltip while the control is disabled.
            SetValue(ToolTipService.ShowOnDisabledProperty, true);
            return;
        }
    }
}
