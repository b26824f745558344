/*
 * Code-behind for the scenario tree control, an Infragistics data grid of scenario rows with
 * qualifier children. On construction it refreshes the active graph's scenario tree and projection
 * list, then binds the shared ScenarioTreeViewModel and loads it. Checkbox edits arrive through
 * CellChanged, which keeps scenario and qualifier checks consistent, marks the view model dirty
 * and refreshes its check count; InitializeRecord expands scenarios that already have a checked
 * qualifier.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.DataPresenter;
using PRIVARA.Controls.Custom_Controls;
using PRIVARA.Constants;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels;

namespace PRIVARA.Graphics
{
    /// <summary>
    /// Interaction logic for ucScenarioTree.xaml
    /// </summary>
    public partial class UcScenarioTree: UserControl
    {
        public UcScenarioTree()
        {
            InitializeComponent();

            // reload always to make sure nothing is missing ScenarioManager
            if (GraphManager.ActiveGraph != null)
            {
                // Runs before the view model is bound and loaded, so LoadData comes after the
                // refresh; with no active graph this step is skipped.
                GraphManager.ActiveGraph.GraphData.UpdateScenarioTree();
                GraphManager.ActiveGraph.DisplayProjections.
                    BuildScenariosList(GraphManager.ActiveGraph.CaseData,
                    GraphManager.ActiveGraph.Output==GraphOutputMode.Default);
            }
            ViewModel = ScenarioTreeViewModel.Instance;
            ViewModel.LoadData();

        }

        //////////////////////////////////////////////////////////////////////
        // Public methods
        //////////////////////////////////////////////////////////////////////
        public void Dispose()
        {
            // Clears the binding, then removes the custom cell value presenter styles from the
            // grid through DialogWindow.
            this.DataContext = null;
            DialogWindow.RemoveCustomCellValuePresenterStyles(ScenarioQualifierTree);
        }


        /// <summary>
        /// The view model is the control's DataContext; reads give null when the context is
        /// anything else.
        /// </summary>
        public ScenarioTreeViewModel ViewModel
        {
            get { return DataContext as ScenarioTreeViewModel; }
            set { DataContext = value; }
        }

        //////////////////////////////////////////////////////////////////////
        // Callbacks
        //////////////////////////////////////////////////////////////////////
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // After unload CellChanged returns early, since ViewModel is then null.
            ViewModel = null;
        }

        private void ScenarioQualifierTree_CellChanged(object sender, CellChangedEventArgs e)
        {
            try
            {
                if (e.Cell == null || e.Cell.Record == null || ViewModel == null)
                    return;

                // Commits the editor's value into the record first, so the data item read below
                // already carries the new check.
                e.Cell.Record.SetCellValue(e.Cell.Field, e.Editor.Value, true);
                switch (e.Cell.Field.Name)
                {
                    case "IsSelectedScenario": // change checks for all non-default children.
                        ViewModel.IsDirty = true;

                        var scenarioTreeCl = e.Cell.Record.DataItem as ScenarioTreeCl;
                        // An indeterminate (null) scenario state changes no children. For the
                        // default scenario, non-default qualifiers copy the new state while
                        // default ones keep theirs; other scenarios leave their children
                        // unchanged.
                        if (scenarioTreeCl == null || scenarioTreeCl.IsSelectedScenario == null) return;

                        if (scenarioTreeCl.IsDefault && scenarioTreeCl.QualifierList != null)
                        {
                            foreach (var qual in scenarioTreeCl.QualifierList)
                            {
                                if (!qual.IsDefault)
                                {
                                    qual.IsSelected = (bool)scenarioTreeCl.IsSelectedScenario;
                                }
                            }
                        }

                        break;

                    case "IsSelected": // used when we pick the qualifier select/deselect
                        {
                            ViewModel.IsDirty = true;

                            var qual = e.Cell.Record.DataItem as QualifierTreeCl;
                            if (qual == null) return;

                            // The owning scenario is found by searching every display row's
                            // qualifiers for this object.
                            ScenarioTreeCl scen = ViewModel.ScenarioQualifierDisplayList.
                                FirstOrDefault(s => s.QualifierList != null &&
                                s.QualifierList.Contains(qual));
                            if (scen == null) return;

                            // Example: qualifier checks [true, true] give true, [false, false]
                            // give false, and [true, false] give null (indeterminate).
                            if (scen.QualifierList.All(q => q.IsSelected == true))
                                scen.IsSelectedScenario = true;
                            else if (scen.QualifierList.All(q => q.IsSelected == false))
                                scen.IsSelectedScenario = false;
                            else
                                scen.IsSelectedScenario = null;
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.GraphLogError(ex);
            }

            // Runs after the switch finishes or after a logged exception; the early returns inside
            // the try leave without refreshing the count.
            ViewModel.UpdateCheckCount();

        }

        private void ScenarioQualifierTree_InitializeRecord(object sender, InitializeRecordEventArgs e)
        {
            // Expands a scenario record when any of its qualifiers is already checked, so existing
            // selections show on load; a failed cell lookup or cast leaves it collapsed.
            if (e.Record is DataRecord)
            {
                DataRecord rec = (DataRecord)e.Record;
                if (rec.HasChildren)
                {
                    SortableObservableCollection<QualifierTreeCl> list;
                    try
                    {
                        list = (SortableObservableCollection<QualifierTreeCl>)rec.Cells["QualifierList"].Value;
                    }
                    catch
                    {
                        list = null;
                    }

                    if (list != null)
                    {
                        for (int i = 0; i < list.Count; i++)
                        {
                            if (list[i].IsSelected)
                            {
                                rec.IsExpanded = true;
                                break;
                            }

                        }
                    }

                }
            }
        }
    }
}
