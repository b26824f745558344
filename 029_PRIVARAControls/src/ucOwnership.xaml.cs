/*
 * Outside the designer, the constructor sets the incremental lock type, builds the view model,
 * adds its commands to the drop button menu and makes it the DataContext. Dispose detaches the
 * grid behaviors and disposes that view model. The list box loses its selection when focus leaves,
 * unless focus moves to a CaseOwnershipCl item. Wheel events scroll a ScrollViewer cached on load
 * by one line.
 */
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.ExcelExporter;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PRIVARA.Behaviors;

using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Controls.Controls.CaseEdit;
using PRIVARA.Controls.Custom_Controls;
using PRIVARA.EventManager;
using PRIVARA.ViewModels;
using PRIVARA.Utilities;

namespace PRIVARA.Controls
{
    public partial class UcOwnership : UserControl, ISearchableFormComponent
    {
        public UcOwnership()
        {
            InitializeComponent();

            // In the designer the constructor stops here, so no lock, view model or DataContext is
            // set.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            IncrementalLock.SetLockType(this, StaticIncrementalPropertyEnum.Ownership);
            var model = new UcOwnershipViewModel();

            #region Drop Menu Items
            foreach (var item in model.Commands)
                DropButton.AddMenuItem(item);
            #endregion

            DataContext = model;
            SetValue(FiscalFormEx.QualifierTypeIdProperty, (int)CorpQualifierTypeEnum.HasInvestment);
        }

        public void Dispose()
        {
            DialogWindow.DetachBehaviors(BlendedOwnershipXamGrid);

            // Returns early once DataContext has been cleared, so a second Dispose call does
            // nothing further.
            if (!(DataContext is UcOwnershipViewModel vm))
                return;
            vm.Dispose();
            DataContext = null;
        }

        public void OnFormDeactivated() { }

        private ScrollViewer _ownershipListBoxScrollViewer;

        public bool ActivateSearch() { return SearchBox.ActivateSearch(); }

        #region Event Handlers

        private void ListBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var listBox = sender as ListBox;

            if (listBox == null)
                return;

            listBox.SelectedItem = null;
        }

        private void ListBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var newFocus = e.NewFocus as ListBoxItem;

            // Moving focus to another ownership row keeps the selection; any other target clears
            // it.
            if (newFocus != null && newFocus.DataContext is CaseOwnershipCl)
                return;

            var listBox = sender as ListBox;

            if (listBox == null)
                return;

            listBox.SelectedItem = null;
        }

        private void OnMouseWheelScroll(object sender, MouseWheelEventArgs e)
        {
            // Stays null until OnOwnershipListBoxLoaded runs; until then, wheel events pass
            // through unhandled.
            if(_ownershipListBoxScrollViewer == null)
                return;

            if (e.Delta > 0)
            {
                _ownershipListBoxScrollViewer.LineUp();
                // Scrolls one line per event whatever the delta's size; a zero delta leaves the
                // event unhandled.
                e.Handled = true;
            }
            if (e.Delta < 0)
            {
                _ownershipListBoxScrollViewer.LineDown();
                e.Handled = true;
            }

        }

        private void OnOwnershipListBoxLoaded(object sender, RoutedEventArgs e)
        {
            // Caches the ScrollViewer that FindVisualChild finds inside the list box, for
            // OnMouseWheelScroll.
            _ownershipListBoxScrollViewer = (sender as ListBox).FindVisualChild<ScrollViewer>();
        }

        #endregion
    }
}
