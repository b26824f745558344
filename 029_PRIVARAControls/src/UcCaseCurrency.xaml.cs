/*
 * Binds a case-currency control to the current case singleton and fills its currency combo box
 * from the report view model's currency options. Outside design mode, the constructor registers a
 * Case_Changed handler with a local event object. That handler and the Loaded handler both point
 * DataContext at CurrentCaseCl.Instance. Dispose clears the DataContext and releases the event
 * object.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.ViewModels.Reports;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for UcCaseCurrency.xaml
    /// </summary>
    public partial class UcCaseCurrency : FormBuilderClass
    {
        #region Fields

        private Func<object, PhdEventArgs<string>, bool> _onCaseChanging = null;
        private localEventCl _lclEvent = null;

        #endregion

        #region ctor

        public UcCaseCurrency()
        {
            InitializeComponent();

            // In the designer the event object is never created, so Dispose later finds _lclEvent
            // null and only clears the other fields.
            if ((DesignerProperties.GetIsInDesignMode(this)))
            {
                return;
            }
            _lclEvent = new localEventCl();
            _onCaseChanging = OnCaseChanging;
            _lclEvent.addEventItem("Case_Changed", _onCaseChanging);
        }

        #endregion

        #region IDisposable

        public override void Dispose()
        {
            this.DataContext = null;
            if (_lclEvent != null)
            {
                _lclEvent.Dispose();
            }
            _onCaseChanging = null;
            _lclEvent = null;
        }

        #endregion

        #region EventHandlers

        private bool OnCaseChanging(object sender, PhdEventArgs<string> ea)
        {
            // Reassigning the context after each case change rebinds the control to the singleton
            // for the newly loaded case.
            this.DataContext = PRIVARA.ViewModels.CurrentCaseCl.Instance;
            return false;
        }

        private void CaseCurrency_Loaded(object sender, RoutedEventArgs e)
        {
            this.DataContext = PRIVARA.ViewModels.CurrentCaseCl.Instance;
            CboCaseCurrency.ItemsSource = ReportViewModel.Instance.CurrencyOptions;
        }

        #endregion
    }
}
