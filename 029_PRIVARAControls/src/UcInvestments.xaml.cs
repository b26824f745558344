/*
 * Hosts the current case's investment data and disables itself while the case's investments are
 * incremental. It subscribes to the local "Case_Changed" event so the enabled state and tooltip
 * are recalculated on each case change. It sets the fiscal-form qualifier type id on itself.
 * Dispose removes the subscription.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.ComponentModel;
using PRIVARA;
using Infragistics.Windows;
using Infragistics.Windows.Ribbon.Events;
using PRIVARA.Behaviors;
using PRIVARA.Common;
using PRIVARA.PhdSql.ManageDatabase;
using PRIVARA.PhdSql.Tables;
using PRIVARA.Constants;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for UcInvestments.xaml
    /// </summary>
    public partial class UcInvestments : UserControl, IFormBuilderComponent
  {
        #region Private Members

        private EventManager.localEventCl _lclEvent;
        /// <summary>
        /// Kept as a field so Dispose can remove the same delegate instance that was registered.
        /// </summary>
        private Func<object, EventManager.PhdEventArgs<string>, bool> _onCaseChanged;

        #endregion

        #region Constructor

        public UcInvestments()
        {
            InitializeComponent();

            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            
            _lclEvent = new EventManager.localEventCl();
            _onCaseChanged = OnCaseChanged;
            // Subscribing in the constructor means the control is refreshed on each case change
            // until Dispose runs.
            _lclEvent.addEventItem("Case_Changed", _onCaseChanged);

          DataContext = ViewModels.CurrentCaseCl.Instance;

          // Sets the initial state for the case that is current when the control is created.
          CheckForIncrementalDisable();

          // Attaches qualifier type id 6 to this control for the FiscalFormEx behavior.
          this.SetValue(FiscalFormEx.QualifierTypeIdProperty, 6);
        }

        #endregion

        #region IDisposableComponent

        public void Dispose()
        {
          // A second call, or a call after construction in the designer, finds _lclEvent null and
          // returns.
          if (_lclEvent == null) return;
          _lclEvent.removeEventHandler(_onCaseChanged);
          _lclEvent.Dispose();
          _lclEvent = null;
          _onCaseChanged = null;
        }

        #endregion

        #region Q Events

           private bool OnCaseChanged(object sender, EventManager.PhdEventArgs<string> ea)
           {
             CheckForIncrementalDisable();

             // Returns true to the event manager after each refresh.
             return true;
           }

           private void CheckForIncrementalDisable()
        {
          // The whole control is disabled while the current case's investments are incremental.
          IsEnabled = !PhdSql.Tables.CurrentCase.CurrentCaseClass.CurrentCaseClassInstance.InvestmentIsIncremental;
          // The old tooltip is cleared first, so an enabled control shows none.
          ClearValue(ToolTipProperty);

          if (IsEnabled) return;
          ToolTip = "Investment data is linked to the incremental base case.";
          // A disabled control shows no tooltip by default; this setting makes the explanation
          // visible.
          SetValue(ToolTipService.ShowOnDisabledProperty, true);
        }
      #endregion

        #region Private

        #region IFormComponent

        public void OnFormDeactivated()
        {
            return;
        }

        #endregion

        #region Life Cycle

        private void UserControlUnloaded(object sender, RoutedEventArgs e)
        {
            return;
        }

        #endregion

        #region DataGrid Events

      private void _PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            return;
        }

        #endregion







        #endregion

        #region Interface Properties

        ControlTemplate IFormBuilderComponent.Template
        {
            get { return Template; }
            set { Template = value; }
        }

        #endregion
  }
}
