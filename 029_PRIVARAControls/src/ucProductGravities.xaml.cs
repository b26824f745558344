/*
 * Control that shows product gravities through a GravityViewModel. When the
 * "CurrentCaseIsInteractiveChanged" local event fires, it asks the view model to refresh whether
 * gravities can be edited. It copies DisplayAPI from CurrentUser at startup and writes changes
 * back. A button toggles the list between visible and collapsed.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for ucProductGravities.xaml
    /// </summary>
    public partial class UcProductGravities
    {
        /// <summary>
        /// Holds the delegate registered with _lclEvent for as long as the control exists.
        /// </summary>
        private Action<object, PhdEventArgs<string>> _onCaseReadOnlyChanged;
        private localEventCl _lclEvent;
        private Visibility _productGravityVisibility;
        public Visibility ProductGravityVisibility
        {
            get => _productGravityVisibility;
            set
            {
                // The toggle and grid are updated only when the value actually changes.
                if (value == _productGravityVisibility)
                    return;
                _productGravityVisibility = value;
                PART_ExpandedToggle.IsChecked = _productGravityVisibility == Visibility.Visible;
                ListGrid.Visibility = ProductGravityVisibility;
            }
        }

        public UcProductGravities()
        {
            // In design mode the constructor returns before InitializeComponent, so there is no
            // view model and no named parts.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;
            var vm = new GravityViewModel();
            vm.Loading++;
            _lclEvent = new localEventCl();
            _onCaseReadOnlyChanged = OnCaseReadOnlyChanged;
            _lclEvent.addEventItem("CurrentCaseIsInteractiveChanged", _onCaseReadOnlyChanged);
            vm.DisplayAPI = CurrentUser.DisplayAPI;
            vm.Loading--;
            // The handler is attached after DisplayAPI is first set, so copying the value from
            // CurrentUser is not written back to it.
            vm.PropertyChanged += UcProductGravities_PropertyChanged;
            DataContext = vm;
            InitializeComponent();
            // _productGravityVisibility still has its default value, Visible, so a checked toggle
            // matches the visible list and the first click collapses it.
            PART_ExpandedToggle.IsChecked = true;
        }

        private void OnCaseReadOnlyChanged(object sender, PhdEventArgs<string> ea)
        {
            ((GravityViewModel) DataContext).UpdateCanEditGravity();
        }

        private void UcProductGravities_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(GravityViewModel.DisplayAPI))
                CurrentUser.DisplayAPI = ((GravityViewModel) DataContext).DisplayAPI;
        }

        public override void Dispose()
        {
            // The view model is unsubscribed while DataContext can still be cast, before it is
            // cleared.
            if (DataContext != null)
                ((GravityViewModel) DataContext).PropertyChanged -= UcProductGravities_PropertyChanged;
            _lclEvent?.Dispose();
            DataContext = null;
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            ProductGravityVisibility = ProductGravityVisibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
