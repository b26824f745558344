using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for ucEcokillDate.xaml
    /// </summary>
    public partial class UcEcoKillDate
    {
        #region Declarations

        private Func<object, PhdEventArgs<string>, bool> _onCaseChanging;
        /// <summary>
        /// The handler is kept in a field so the registered delegate stays referenced until Dispose
        /// releases it.
        /// </summary>
        private localEventCl _lclEvent;

        #endregion //Declarations

        public UcEcoKillDate()
        {
            InitializeComponent();

            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            _lclEvent = new localEventCl();

            _onCaseChanging = OnCaseChanging;
            // Each case change re-runs the incremental check, because the lock depends on the
            // newly loaded case.
            _lclEvent.addEventItem( "Case_Changed", _onCaseChanging );

            DataContext = CurrentCaseCl.Instance;
            // An accepted date edit marks the case changed; the scenario row writes the date.
            DateButton.UpdateHandler = linkDate => CurrentCaseCl.Instance.ListChanged(linkDate, null);

            // Runs once at construction so the initial case's lock state applies before any case
            // change arrives.
            CheckForIncrementalDisable();
        }

        public override void Dispose()
        {
            DataContext = null;
            _lclEvent?.Dispose();
            _onCaseChanging = null;
            _lclEvent = null;
        }

        #region Incremental Disable

        /// <summary>
        /// Returns false after only re-evaluating the lock.
        /// </summary>
        private bool OnCaseChanging( object sender, PhdEventArgs<string> ea )
        {
            CheckForIncrementalDisable();
            return false;
        }

        private void CheckForIncrementalDisable()
        {
                //Kill Date does not have it's own Starting Property so the code in the user controller does not know about incremental.  Therefore check
                //for the current case property here and simply disable the property.
            IsEnabled = !CurrentCaseClass.CurrentCaseClassInstance.EcoOptionsIsIncremental;

            // Cleared first so a tooltip from an earlier locked state does not linger once the
            // panel is enabled again.
            ClearValue(ToolTipProperty);
            if ( IsEnabled )
            {
                return;
            }

            ToolTip = "Eco Options are linked to the incremental base case.";
            // Disabled elements show no tooltip by default, so this is needed for the explanation
            // to appear.
            SetValue(ToolTipService.ShowOnDisabledProperty, true);
        }

        #endregion
    }
}
