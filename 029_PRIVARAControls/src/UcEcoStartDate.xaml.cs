/*
 * Shows the current case's eco start date and disables itself while eco options are linked to the
 * incremental base case. It subscribes to "Case_Changed" so that every case change repeats the
 * enable check. An accepted date edit is passed to CurrentCaseCl.Instance.ListChanged. Dispose
 * drops the data context and the subscription.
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
    /// <summary>
    /// Interaction logic for ucEcoStartDate.xaml
    /// </summary>
    public partial class UcEcoStartDate 
    {
        #region Declarations

        private Func<object, PhdEventArgs<string>, bool> _onCaseChanging;
        private localEventCl _lclEvent;


        #endregion //Declarations

        public UcEcoStartDate()
        {
            InitializeComponent();
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            _lclEvent = new localEventCl();

            // The delegate is kept in a field so that Dispose can release it together with the
            // event object.
            _onCaseChanging = OnCaseChanging;
            _lclEvent.addEventItem( "Case_Changed", _onCaseChanging );

            DataContext = CurrentCaseCl.Instance;
            // An accepted date edit marks the case changed; the scenario row writes the date.
            DateButton.UpdateHandler = linkDate => CurrentCaseCl.Instance.ListChanged(linkDate, null);

            // Sets the starting enabled state before any case change arrives.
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

        private bool OnCaseChanging( object sender, PhdEventArgs<string> ea )
        {
            CheckForIncrementalDisable();
            return false;
        }

        private void CheckForIncrementalDisable()
        {
            IsEnabled = !CurrentCaseClass.CurrentCaseClassInstance.EcoOptionsIsIncremental;

            // Cleared first, so an enabled control keeps no leftover incremental tooltip.
            ClearValue(ToolTipProperty);
            if ( IsEnabled )
            {
                return;
            }
            // Clears the date button's own tooltip so that only the incremental message shows.
            DateButton.LinkDateToolTip = null;
            ToolTip = "Eco Options are linked to the incremental base case.";
            // WPF hides tooltips on disabled elements unless ShowOnDisabled is set.
            SetValue(ToolTipService.ShowOnDisabledProperty, true);
        }

        #endregion
    }
}
