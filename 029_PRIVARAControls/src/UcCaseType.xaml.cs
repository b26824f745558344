/*
 * Switches its data context to the GroupEconomicsViewModel singleton and reinitializes that view
 * model each time a "Case_Changed" event arrives. No data context is assigned in the constructor,
 * so bindings have no source until the first case change. Dispose clears the data context and the
 * event registration.
 */
using System;
using Caliburn.Micro;
using System.Windows;
using PRIVARA.ViewModels;
using PRIVARA.EventManager;
using System.ComponentModel;
using System.Windows.Controls;
using PRIVARA.ViewModels.GroupEconomics;

namespace PRIVARA.Controls
{
    public partial class UcCaseType : FormBuilderClass
    {
        private Func<object, PhdEventArgs<string>, bool> _onCaseChanging;
        private localEventCl _lclEvent;

        public UcCaseType()
        {
            InitializeComponent();
            // Skips the event registration when hosted in the designer.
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
            // The context is set before Initialize runs, so bindings are attached while the view
            // model refreshes.
            DataContext = GroupEconomicsViewModel.Instance;
            GroupEconomicsViewModel.Instance.Initialize();
            return false;
        }

        private void CaseType_Loaded(object Sender, RoutedEventArgs e)
        {
        }
    }
}
