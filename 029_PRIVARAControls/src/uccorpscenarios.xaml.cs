/*
 * Lists corporate scenarios from the shared scenario view model. When the host sets IsSelection, a
 * double-click reports the selected scenario's id through the view model's event manager.
 * Mouse-down remembers the list item under the pointer in _dragged, and mouse-move forgets it once
 * the left button is up.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.EventManager;
using PRIVARA.ViewModels;
using Infragistics.Windows.DataPresenter;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for UcCorpScenarios.xaml
    /// </summary>
    public partial class UcCorpScenarios : UserControl, IFormBuilderComponent
    {
        /// <summary>
        /// Set at mouse-down and cleared only by a mouse move with the left button released; while
        /// it is set, further mouse-downs capture nothing.
        /// </summary>
        ListBoxItem _dragged = null;
        /// <summary>
        /// The host must set this to true for double-clicks to report a scenario; when false they
        /// are ignored.
        /// </summary>
        public bool IsSelection;

        public UcCorpScenarios()
        {
            InitializeComponent();

            // Reads the designer flag from the property's default metadata, which is true only
            // when running inside a designer.
            if ((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue)
                return;

            DataContext = CorpScenarioViewModel.Instance;
        }

        public void Dispose()
        {

        }

        public void OnFormDeactivated()
        {
        }

        private void _MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //get the item for a dragging
            if ((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue)
                return;

            //check if the item is null
            if (_dragged != null)
                return;

            //get mouse position
            Point mousePosition = e.GetPosition(CorpScenariosListBox);

            //get element which was at the drag point
            UIElement element = CorpScenariosListBox.InputHitTest(mousePosition) as UIElement;

            //check if you get a proper drag element
            while (element != null)
            {
                //check if the element is a item type
                if (element is ListBoxItem)
                {
                    ListBoxItem item = (ListBoxItem)element;

                    _dragged = item;
                    break;
                }

                // Climbs from the hit element, for example text inside an item's template, to its
                // visual parents until a ListBoxItem is found; if none is found, element becomes
                // null and _dragged stays null.
                element = VisualTreeHelper.GetParent(element) as UIElement;
            }
        }

        private void _MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if ((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue)
                return;

            if (_dragged == null)
                return;

            if (e.LeftButton == MouseButtonState.Released)
            {
                // Releasing here lets the next mouse-down capture an item again.
                _dragged = null;
                return;
            }
        }

        private void _MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            //Get the current selected Corp Scenario
            if (!IsSelection)
                return;

            // fire an event of Selected_Corporate Scenario
            if (CorpScenariosListBox.SelectedItems.Records.Count <= 0)
                return;

            var vm = this.DataContext as CorpScenarioViewModel;
            if (vm == null)
                return;

            // Makes the first selected record's data item current in the work list; a record that
            // is not a DataRecord passes null.
            vm.WorkList.MoveCurrentTo((CorpScenariosListBox.SelectedItems.Records[0] as DataRecord)?.DataItem);

            // -1 is the id reported when the current object cannot be read.
            int corpScenarioId =- 1;
            try
            {
                // The cast throws when the current object is not a CorpScenarioCl, and a null
                // current object throws on the next line; either way the error is logged and the
                // id stays -1.
                var viewModel = (CorpScenarioCl)vm.WorkList.CurrentObject;
                corpScenarioId = viewModel.CorpScenarioId;
            }
            catch (Exception exc)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, 
                    "UcCorpScenarios._MouseDoubleClick", new StackFrame(0, fNeedFileInfo: true).GetFileLineNumber(), exc);
            }

            // Fires even after a logged failure, so listeners must be ready to receive -1.
            vm.EventMgr.Fire("Scenario_Selected", this,
                new PhdEventArgs<string>("Scenario Selected", corpScenarioId));
        }

    }
}
