/*
 * Backs a dialog for editing three lists of graph definitions: database graph templates, instance
 * graphs that hold a slot, and instance graphs without one. The constructor loads the templates,
 * sorted by label, into DatabaseGraphs. It splits the stored default graphs by the sign of
 * GraphOrder into DefaultGraphs and NoSlotDefaultGraphs. Drag-and-drop commands then insert,
 * overwrite, move or copy entries between the lists, and ResetGraphPositions keeps SlotNumber
 * equal to each entry's index in DefaultGraphs. Database additions and removals are only recorded
 * until Apply runs SaveData, which writes instance graphs, deletes, adds and renames templates,
 * then clears those records.
 */
using Infragistics.Windows.DataPresenter;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.TableClasses;
using PRIVARA.Resources.Properties;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Dialog;
using PRIVARA.ViewModels.ViewModels;

namespace PRIVARA.Graphics.DefaultGraphs
{
    /// <summary>
    /// Dialog view model; the three public collections are bound to grids, and every change is kept
    /// in memory until ApplyChanges.
    /// </summary>
    public class DefaultGraphsViewModel : DialogViewModel
    {
        private DefaultGraphsClass _defaultGraphsDal = null;
        /// <summary>
        /// The data-access object is created on first use, which is the ReadDefaultGraphs call in
        /// LoadData.
        /// </summary>
        public DefaultGraphsClass DefaultGraphsDal { get { if (_defaultGraphsDal == null) _defaultGraphsDal = new DefaultGraphsClass(); return _defaultGraphsDal; } }

        /// <summary>
        /// Snapshot of the default graphs as read at load. It stays null when loading threw, and a
        /// null snapshot makes DefaultGraphsHaveChanged report no change, so no instance graphs get
        /// written.
        /// </summary>
        private List<GraphStruc> _initialDefaultGraphs = null;

        public ObservableCollection<DefaultGraphViewModel> DatabaseGraphs { get; }
        public ObservableCollection<DefaultGraphViewModel> DefaultGraphs { get; }
        public ObservableCollection<DefaultGraphViewModel> NoSlotDefaultGraphs { get; }
        /// <summary>
        /// Every template that copied successfully, including those with blank labels that are left
        /// out of DatabaseGraphs. SaveData walks this list to find renamed templates.
        /// </summary>
        private List<GraphStruc> _databaseGraphsList = null;

        /// <summary>
        /// Database graphs created in this session by CopyToDatabaseGraphs; SaveData writes them as
        /// new templates.
        /// </summary>
        private List<DefaultGraphViewModel> AddedDatabaseGraphList { get; set; }
        /// <summary>
        /// Database graphs removed in this session. An entry that is also in AddedDatabaseGraphList
        /// was never stored, so SaveData skips it in both the delete and the add loop.
        /// </summary>
        private List<DefaultGraphViewModel> DeletedDatabaseGraphList { get; set; }

        private DefaultGraphViewModel _selectedDefaultGraph;
        private DefaultGraphViewModel _selectedNonSlotGraph;

        /// <summary>
        /// Also set by CanDropOnGraph while a drag hovers over a row, so the row under the pointer
        /// becomes selected.
        /// </summary>
        public DefaultGraphViewModel SelectedDefaultGraph
        {
            get => _selectedDefaultGraph;
            set
            {
                _selectedDefaultGraph = value;
                OnPropertyChanged(nameof(SelectedDefaultGraph));
            }
        }

        public DefaultGraphViewModel SelectedNonSlotGraph
        {
            get => _selectedNonSlotGraph;
            set
            {
                _selectedNonSlotGraph = value;
                OnPropertyChanged(nameof(SelectedNonSlotGraph));
            }
        }

        public DelegateCommand ApplyCommand { get; }
        public DelegateCommand CancelCommand { get; }

        //////Gets the command to drop a graph onto the Instance Graphs.
        public System.Windows.Input.ICommand DropOnGraphCommand { get; }

        //////Gets the command to move Instance Graph rows to new position.
        public System.Windows.Input.ICommand ReorderGraphCommand { get; }

        //////Gets the command to add a graph to the Database Graphs.
        public System.Windows.Input.ICommand AddDatabaseGraphCommand { get; }


        /// <summary>
        /// Gets the command to remove Database Graph row.
        /// </summary>
        public DelegateCommand<DefaultGraphViewModel> RemoveDatabaseGraphCommand { get; }

        /// <summary>
        /// Gets the command to remove Instance Graph row.
        /// </summary>
        public DelegateCommand<DefaultGraphViewModel> RemoveInstanceGraphCommand { get; }

        /// <summary>
        /// Rename callback handed to every DefaultGraphViewModel. An unchanged name (IsMatch) or a
        /// null graph passes through as given. Any other name is trimmed and made unique within the
        /// graph's family: the database list, or both instance lists together. No entry is excluded
        /// from the comparison.
        /// </summary>
        private string OnRenameGraph(DefaultGraphViewModel graph, string graphName)
        {
            if (graph == null || graph.IsMatch(graphName))
                return graphName;

            return RenameIfDuplicate(graphName.Trim(), DatabaseGraphs.Contains(graph));
        }

        /// <summary>
        /// The collections and commands must exist before LoadData, because LoadData fills the
        /// collections and passes OnRenameGraph to each new row.
        /// </summary>
        public DefaultGraphsViewModel()
        {
            DefaultGraphs = new ObservableCollection<DefaultGraphViewModel>();
            NoSlotDefaultGraphs = new ObservableCollection<DefaultGraphViewModel>();
            DatabaseGraphs = new ObservableCollection<DefaultGraphViewModel>();
            AddedDatabaseGraphList = new List<DefaultGraphViewModel>();
            DeletedDatabaseGraphList = new List<DefaultGraphViewModel>();
            ApplyCommand = new DelegateCommand(ApplyChanges, CanApplyChanges);
            CancelCommand = new DelegateCommand(CancelChanges);

            RemoveInstanceGraphCommand = new DelegateCommand<DefaultGraphViewModel>(RemoveGraph, CanRemoveGraph);

            RemoveDatabaseGraphCommand = new DelegateCommand<DefaultGraphViewModel>(RemoveDatabaseGraph, CanRemoveDatabaseGraph);

            DropOnGraphCommand = new DelegateCommand<DropCommandParameterNew>(DropOnGraph, CanDropOnGraph);

            ReorderGraphCommand = new DelegateCommand<DropCommandParameter>(ReorderGraph, CanReorderGraph);

            AddDatabaseGraphCommand = new DelegateCommand<DropCommandParameter>(AddDatabaseGraph, CanAddDatabaseGraph);

            ApplyDialogDefaults();

            LoadData();
        }

        private void ApplyDialogDefaults()
        {
            DialogTitle = UIResources.DefaultGraphsHeader;
            CanResize = true;
            DefaultHeight = 415;
            MinimumHeight = 415;
            DefaultWidth = 760;
            MinimumWidth = 760;
            // Starts as Cancel; only ApplyChanges switches it to Yes.
            DialogResult = PrivaraDialogResults.Cancel;

        }

        #region Command Handlers
        /// <summary>
        /// Always true, yet ApplyChanges still consults it, so a future condition only needs to go
        /// here.
        /// </summary>
        private bool CanApplyChanges()
        {
            return true;
        }
        private void CancelChanges()
        {
            DialogResult = PrivaraDialogResults.Cancel;
            DialogService.Instance.CloseDialogByViewModel(this);
        }
        private void ApplyChanges()
        {
            if (!CanApplyChanges())
                return;

            SaveData();
            DialogResult = PrivaraDialogResults.Yes;
            DialogService.Instance.CloseDialogByViewModel(this);
        }

        /// <summary>
        /// Accepts a source given either as a grid DataRecord wrapping a DefaultGraphViewModel or
        /// as the view model itself. Two kinds of target are valid: a named row in one of the two
        /// instance lists, which also gets selected, or this dialog view model when the argument is
        /// one of the two instance grids (a drop onto empty grid space). Anything else, including a
        /// row from DatabaseGraphs, is refused.
        /// </summary>
        private bool CanDropOnGraph(DropCommandParameterNew parameter)
        {
            if (parameter == null || parameter.Data == null || parameter.TargetObject == null)
                return false;

            //Source
            DefaultGraphViewModel sourceGraph = null;
            if (parameter.Data is DataRecord record)
            {
                sourceGraph = record.DataItem as DefaultGraphViewModel;
            }
            else if (parameter.Data is DefaultGraphViewModel viewModel)
            {
                sourceGraph = viewModel;
            }
            if (sourceGraph == null)
                return false;

            //Target
            if (parameter.TargetObject is DefaultGraphViewModel targetGraph)
            {
                if (string.IsNullOrWhiteSpace(targetGraph.GraphName))
                    return false;

                if (DefaultGraphs.Contains(targetGraph))
                    SelectedDefaultGraph = targetGraph;
                else if (NoSlotDefaultGraphs.Contains(targetGraph))
                    SelectedNonSlotGraph = targetGraph;
                else
                    return false;
                return true;
            }

            if (parameter.TargetObject is DefaultGraphsViewModel)
            {
                if (parameter.Arguments is FrameworkElement fe)
                {
                    if(fe.Name == "InstanceGraphsDataGrid" || fe.Name == "NonSlotInstanceGraphsDataGrid")
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Repeats the source checks from CanDropOnGraph, because Execute can be called without a
        /// prior CanExecute.
        /// </summary>
        private void DropOnGraph(DropCommandParameterNew parameter)
        {
            if (parameter == null || parameter.Data == null || parameter.TargetObject == null)
                return;

            //Source
            DefaultGraphViewModel sourceGraph = null;
            if (parameter.Data is DataRecord record)
            {
                sourceGraph = record.DataItem as DefaultGraphViewModel;
            }
            else if (parameter.Data is DefaultGraphViewModel viewModel)
            {
                sourceGraph = viewModel;
            }
            if (sourceGraph == null)
                return;

            //Target
            var dropLocation = parameter.Location;
            DefaultGraphViewModel targetGraph = null;
            ObservableCollection<DefaultGraphViewModel> dropCollection = null;
            // A drop onto the grid itself has no target row. The location is forced to None, so
            // the graph is appended.
            if (parameter.TargetObject is DefaultGraphsViewModel && parameter.Arguments is FrameworkElement fe)
            {
                if (fe.Name == "InstanceGraphsDataGrid")
                    dropCollection = DefaultGraphs;
                else if(fe.Name == "NonSlotInstanceGraphsDataGrid")
                    dropCollection = NoSlotDefaultGraphs;

                dropLocation = DropLocation.None;
            }
            else if (parameter.TargetObject is DefaultGraphViewModel)
            {
                targetGraph = (DefaultGraphViewModel)parameter.TargetObject;
                if (DefaultGraphs.Contains(targetGraph))
                    dropCollection = DefaultGraphs;
                else if (NoSlotDefaultGraphs.Contains(targetGraph))
                    dropCollection = NoSlotDefaultGraphs;
            }

            if (dropCollection == null)
                return;

            switch (dropLocation)
            {
                case DropLocation.Above:
                case DropLocation.Below:
                case DropLocation.None:
                    // InsertModel receives the original parameter.Location rather than
                    // dropLocation. With a null targetGraph it appends anyway, so a grid drop
                    // still ends up at the end.
                    InsertModel(sourceGraph, targetGraph, dropCollection, parameter.Location);
                    break;
                // Over only comes from a row target, because a grid drop was switched to None
                // above, so targetGraph is not null here.
                case DropLocation.Over:
                    //these 2 lines should make sure the other stuff happens after the drag and drop done by the pointer
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                new DispatcherOperationCallback(delegate { OverwriteModel(sourceGraph, targetGraph, dropCollection); return null; }), null);
                    break;
            }
        }

        /// <summary>
        /// Replaces a target row's definition with a copy of the source definition, after the user
        /// confirms. A blank label on either side aborts. If the labels differ, the source label is
        /// made unique across both instance lists while ignoring the target itself. Example:
        /// overwriting "Flow" with "Temp", while another "Temp" row exists, renames the result
        /// "Temp 1". The target keeps its list and position.
        /// </summary>
        private void OverwriteModel(DefaultGraphViewModel sourceGraph, DefaultGraphViewModel targetGraph, ObservableCollection<DefaultGraphViewModel> dropCollection)
        {
            string sourceGraphLabel = sourceGraph.GetCurrentGraphLabel();
            string targetGraphLabel = targetGraph.GetCurrentGraphLabel();
            if (String.IsNullOrWhiteSpace(sourceGraphLabel) || String.IsNullOrWhiteSpace(targetGraphLabel))
                return;

             PrivaraDialogResults dr = DialogService.Instance.ShowMultiButtonMessage($"Overwrite the Graph Definition data in '{targetGraphLabel}' with the database Graph Definition?", "Overwrite Model?", isWarning: true, "Overwrite", "Cancel");
            if (dr == PrivaraDialogResults.Cancel)
                return;

            //if name does not match, get valid name
            if (!targetGraphLabel.Equals(sourceGraphLabel))
                sourceGraphLabel = RenameIfDuplicate(sourceGraphLabel, false, targetGraph);
           
            
            //update instance Graph
            var workItem = sourceGraph.WorkItem; //copy
            // The GraphId is reset as in InsertModel, so the overwritten row no longer carries the
            // source's id.
            workItem.GraphId = -1;
            targetGraph.WorkItem = workItem;
            targetGraph.GraphName = sourceGraphLabel;

            // Renumbers the slots as the other edits do, even though the row's position does not
            // change.
            ResetGraphPositions();
        }

        /// <summary>
        /// Inserts a new row built from the source definition, positioned next to the target row.
        /// Example: target at index 2 and Below gives 3. That is inserted at 3 if the list has more
        /// than 3 rows, or appended if it has exactly 3. Above inserts at 2 and pushes the target
        /// down. A null target, a None location or a target not found all append. The source row
        /// itself is left where it was.
        /// </summary>
        private void InsertModel(DefaultGraphViewModel sourceGraph, DefaultGraphViewModel targetGraph, ObservableCollection<DefaultGraphViewModel> dropCollection, DropLocation dropLocation)
        {
            if (String.IsNullOrWhiteSpace(sourceGraph.GraphName))
                return;

            int? newDefaultIndex = null;
            if (targetGraph != null && dropLocation != DropLocation.None)
            {
                int existingPosition = dropCollection.IndexOf(targetGraph);
                if (existingPosition >= 0)
                {
                    if (dropLocation == DropLocation.Below)
                        existingPosition += 1;

                    if (existingPosition < dropCollection.Count)
                        newDefaultIndex = existingPosition;
                    else
                        newDefaultIndex = null;
                }
            }

            // The name must be unique across both instance lists, so dropping "Flow" twice yields
            // "Flow" and then "Flow 1".
            string graphName = RenameIfDuplicate(sourceGraph.GraphName);
            var workItem = sourceGraph.WorkItem; //copy
            workItem.GraphId = -1;
            // GraphOrder -1 is the same value LoadData reads as "no slot".
            workItem.GraphOrder = -1;
            if (workItem.Label != graphName)
                workItem.Label = graphName;

            targetGraph = new DefaultGraphViewModel(workItem, OnRenameGraph);
            if (newDefaultIndex.HasValue)
                dropCollection.Insert(newDefaultIndex.Value, targetGraph);
            else
                dropCollection.Add(targetGraph);

            ResetGraphPositions();

            // The new row becomes the selection in whichever grid received it.
            if (DefaultGraphs == dropCollection)
                SelectedDefaultGraph = targetGraph;
            else
                SelectedNonSlotGraph = targetGraph;
        }

        /// <summary>
        /// Returns a blank input as empty. Otherwise it appends " 1", " 2", and so on to the
        /// original base name until no label in the chosen family matches, ignoring case. Example:
        /// with "Flow" and "flow 1" present, "Flow" becomes "Flow 1", which matches "flow 1", and
        /// then "Flow 2". The suffix is always applied to the base name, never stacked.
        /// </summary>
        private string RenameIfDuplicate(string graphName, bool isDatabaseGraph = false, DefaultGraphViewModel ignoreTargetGraph = null)
        {
            if (String.IsNullOrWhiteSpace(graphName))
                return string.Empty;

            int i = 1;
            var name = graphName;

            // Database names are checked only against DatabaseGraphs; instance names are checked
            // against both instance lists.
            var collection = isDatabaseGraph ? DatabaseGraphs.ToList() : DefaultGraphs.ToList();
            if (!isDatabaseGraph)
                collection.AddRange(NoSlotDefaultGraphs.ToList());

            //Test if name needs to be changed
            if (collection.Any())
            {
                //ignore target
                if (ignoreTargetGraph != null && collection.Contains(ignoreTargetGraph))
                    collection.Remove(ignoreTargetGraph);

                // The comparison uses each row's current label, so pending renames count.
                while (collection.Any(g => graphName.Equals(g.GetCurrentGraphLabel(), StringComparison.InvariantCultureIgnoreCase)))
                {
                    graphName = string.Format("{0} {1}", name, i++);
                }
            }

            return graphName;
        }
        /// <summary>
        /// Takes the row out of DatabaseGraphs and records it for deletion on Apply. It then passes
        /// the same object to RemoveGraph, which only removes it from an instance list if it is
        /// that exact object and CanRemoveGraph allows it.
        /// </summary>
        private void RemoveDatabaseGraph(DefaultGraphViewModel graph)
        {
            if (graph == null)
                return;

            try
            {
                DatabaseGraphs.Remove(graph);
                DeletedDatabaseGraphList.Add(graph);
                RemoveGraph(graph);
                // Re-evaluated so the remove button turns off once the database list is empty.
                RemoveDatabaseGraphCommand.RaiseCanExecuteChanged();
            }
            catch {

            }
        }
        /// <summary>
        /// Only the first dropped item is checked and used; the others are ignored.
        /// </summary>
        private bool CanAddDatabaseGraph(DropCommandParameter parameter)
        {
            if (parameter == null || parameter.DroppedItems == null || parameter.DroppedItems.Count == 0)
                return false;

            if (!(parameter.DroppedItems.FirstOrDefault() is DefaultGraphViewModel))
                return false;

            return true;
        }

        private void AddDatabaseGraph(DropCommandParameter parameter)
        {
            if (parameter == null || parameter.DroppedItems == null || parameter.DroppedItems.Count == 0)
                return;

            CopyToDatabaseGraphs(parameter.DroppedItems[0] as DefaultGraphViewModel);
        }
        /// <summary>
        /// Adds a copy of the graph's definition to the database list under a label unique among
        /// database graphs. The copy is recorded for creation on Apply. The source row is
        /// unchanged.
        /// </summary>
        private void CopyToDatabaseGraphs(DefaultGraphViewModel graph)
        {
            if (graph == null)
                return;

            var dataItem = graph.WorkItem; //copy
            dataItem.Label = RenameIfDuplicate(graph.GetCurrentGraphLabel(), true);
            DefaultGraphViewModel db = new DefaultGraphViewModel(dataItem, OnRenameGraph);
            AddedDatabaseGraphList.Add(db);
            DatabaseGraphs.Add(db);
            // ObservableCollection cannot sort in place, so the list is rebuilt in label order
            // with the default string comparer.
            var temp = DatabaseGraphs.OrderBy(i => i.GetCurrentGraphLabel()).ToList();
            DatabaseGraphs.Clear();
            foreach (var t in temp)
            {
                DatabaseGraphs.Add(t);
            }
        }

        /// <summary>
        /// Ignores its argument; enabled whenever the database list has any row.
        /// </summary>
        private bool CanRemoveDatabaseGraph(DefaultGraphViewModel graph)
        {
            return DatabaseGraphs != null && DatabaseGraphs.Any();
        }

        private bool CanRemoveGraph(DefaultGraphViewModel graph)
        {
            if (graph == null)
                return false;

            // DefaultGraphs must keep at least one row. Rows from the no-slot list can always be
            // removed.
            return !DefaultGraphs.Contains(graph) || DefaultGraphs.Count > 1;
        }

        private void RemoveGraph(DefaultGraphViewModel graph)
        {
            if (!CanRemoveGraph(graph))
                return;

            if (DefaultGraphs.Contains(graph))
                DefaultGraphs.Remove(graph);
            else if (NoSlotDefaultGraphs.Contains(graph))
                NoSlotDefaultGraphs.Remove(graph);

            RemoveInstanceGraphCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Makes SlotNumber equal the list index. Example: inserting X at 1 into [A,B,C] gives A=0,
        /// X=1, B=2, C=3. No-slot rows are not touched.
        /// </summary>
        private void ResetGraphPositions()
        {
            for (int i = 0; i < DefaultGraphs.Count; i++)
            {
                DefaultGraphs[i].SlotNumber = i;
            }
        }

        private bool CanReorderGraph(DropCommandParameter parameter)
        {
            if (parameter == null || parameter.DroppedItems == null || parameter.DroppedItems.Count == 0)
                return false;

            var sourceGraph = parameter.DroppedItems.FirstOrDefault() as DefaultGraphViewModel;
            if (sourceGraph == null)
                return false;

            // Only rows already in one of the instance lists can be dragged with this command.
            if (!DefaultGraphs.Contains(sourceGraph) && !NoSlotDefaultGraphs.Contains(sourceGraph))
                return false;

            return true;
        }

        /// <summary>
        /// Rearranges the Graph models within and between the instance collections.
        /// If the target is the database collection, the graph is copied into it.
        /// </summary>
        /// <param name="parameter"></param>
        private void ReorderGraph(DropCommandParameter parameter)
        {
            if (parameter == null || parameter.DroppedItems == null || parameter.DroppedItems.Count == 0)
                return;

            var sourceGraph = parameter.DroppedItems[0] as DefaultGraphViewModel;
            if (sourceGraph == null)
                return;

            //Get Target Collection
            ObservableCollection<DefaultGraphViewModel> targetCollection = null;
            // The target is either a collection, for a drop onto a grid, or a row, whose
            // containing instance list becomes the target.
            if (parameter.TargetObject is ObservableCollection<DefaultGraphViewModel>)
                targetCollection = parameter.TargetObject as ObservableCollection<DefaultGraphViewModel>;
            else if (parameter.TargetObject is DefaultGraphViewModel)
            {
                var targetGraph = (DefaultGraphViewModel)parameter.TargetObject;
                if (DefaultGraphs.Contains(targetGraph))
                    targetCollection = DefaultGraphs;
                else if (NoSlotDefaultGraphs.Contains(targetGraph))
                    targetCollection = NoSlotDefaultGraphs;
            }

            if (targetCollection == null)
                return;

            //Copy from database collection
            if (targetCollection == DatabaseGraphs)
            {
                CopyToDatabaseGraphs(sourceGraph);
                return;
            }

            //Reorder internally
            ObservableCollection<DefaultGraphViewModel> sourceCollection = null;
            if (DefaultGraphs.Contains(sourceGraph))
                sourceCollection = DefaultGraphs;
            else if (NoSlotDefaultGraphs.Contains(sourceGraph))
                sourceCollection = NoSlotDefaultGraphs;
            else //no Update Collection
                return;

            int insertIndex = parameter.InsertIndex;
            if (sourceCollection == targetCollection)
            {
                int oldIndex = sourceCollection.IndexOf(sourceGraph);
                if (oldIndex < 0)
                    return;

                // Within one list, Move removes the item first, so a later index shifts down by
                // one. Example: in [A,B,C,D], dragging A (index 0) to insert index 3, just before
                // D, gives 2 and then [B,C,A,D]. An index of -1 or one past the end means last.
                if (insertIndex == -1 || insertIndex >= targetCollection.Count)
                    insertIndex = targetCollection.Count - 1;
                else if (oldIndex < insertIndex)
                    insertIndex--;

                if (oldIndex == insertIndex)
                    return;

                targetCollection.Move(oldIndex, insertIndex);

                if (DefaultGraphs == targetCollection)
                    ResetGraphPositions();
            }
            else
            {
                // Between lists no adjustment is needed: the index refers to the target list, and
                // removing the row does not change that list.
                if (DefaultGraphs == targetCollection)
                {
                    //move Graph from non-slot Graphs
                    sourceCollection.Remove(sourceGraph);
                    // A negative index or an empty target list appends.
                    if (insertIndex < 0 || !DefaultGraphs.Any())
                        DefaultGraphs.Add(sourceGraph);
                    else
                        DefaultGraphs.Insert(insertIndex, sourceGraph);

                    ResetGraphPositions();

                    SelectedDefaultGraph = sourceGraph;
                }
                else if (NoSlotDefaultGraphs == targetCollection)
                {
                    //move Graph from Graphs
                    sourceCollection.Remove(sourceGraph);
                    var wItem = sourceGraph.WorkItem;
                    // Marks the moved row as slotless, matching the GraphOrder < 0 test LoadData
                    // uses.
                    wItem.GraphOrder = -1;
                    sourceGraph.WorkItem = wItem;

                    if (insertIndex < 0 || !NoSlotDefaultGraphs.Any())
                        NoSlotDefaultGraphs.Add(sourceGraph);
                    else
                        NoSlotDefaultGraphs.Insert(insertIndex, sourceGraph);

                    // Called so DefaultGraphs closes the gap left by the removed row.
                    ResetGraphPositions();
                    SelectedNonSlotGraph = sourceGraph;
                }
            }
        }
        #endregion Command Handlers

        #region Load Data
        /// <summary>
        /// Rebuilds all three lists. Database rows come from FillGraphTemplateList; rows with blank
        /// labels are left out and the rest are sorted by label. Stored default graphs are then
        /// added in the order read: negative GraphOrder goes to the no-slot list, anything else to
        /// DefaultGraphs. Entries with an empty label, or a label that matches a row already added,
        /// are skipped, so the first one wins.
        /// </summary>
        private void LoadData()
        {
            try
            {
                DatabaseGraphs.Clear();
                DefaultGraphs.Clear();
                NoSlotDefaultGraphs.Clear();

                //load all database data first
                FillGraphTemplateList();
                foreach (var dataItem in _databaseGraphsList.Where(w => !string.IsNullOrWhiteSpace(w.Label)).OrderBy(i => i.Label))
                {
                    DatabaseGraphs.Add(new DefaultGraphViewModel(dataItem, OnRenameGraph));
                }

                //load default graph
                _initialDefaultGraphs = DefaultGraphsDal.ReadDefaultGraphs();
                // A null read is treated as an empty list, so the snapshot is non-null and a later
                // Apply can save.
                if (_initialDefaultGraphs == null)
                    _initialDefaultGraphs = new List<GraphStruc>();

                //match Default Graphs with Database Graphs
                foreach (var graph in _initialDefaultGraphs)
                {
                    if (String.IsNullOrEmpty(graph.Label))
                        continue;

                    if (DefaultGraphs.Any(g => g.IsMatch(graph.Label)) || NoSlotDefaultGraphs.Any(g => g.IsMatch(graph.Label)))
                        continue;

                    DefaultGraphViewModel viewableDbGraph = new DefaultGraphViewModel(graph, OnRenameGraph);
                    if (graph.GraphOrder < 0)
                        NoSlotDefaultGraphs.Add(viewableDbGraph);
                    else
                    {
                        DefaultGraphs.Add(viewableDbGraph);
                        // Renumbering after each append gives the same result as doing it once.
                        // Slots follow read order, not the stored GraphOrder values.
                        ResetGraphPositions();
                    }
                }
            }
            catch (Exception ex)
            {
                // Clearing the snapshot makes SaveData skip writing instance graphs after a failed
                // load.
                _initialDefaultGraphs = null;
                LogCl.Instance.GraphLogError(ex, true);
            }
        }

        /// <summary>
        /// Runs as two independent try blocks, so a failure saving instance graphs does not stop
        /// the database updates. The instance list is DefaultGraphs followed by the no-slot rows
        /// and is compared position by position with the snapshot. Skipped duplicates at load make
        /// the counts differ, so such data is rewritten on Apply even without edits.
        /// </summary>
        private void SaveData()
        {
            try
            {
                //DefaultGraphs, only save if data actually changed
                var modifiedGraphs = DefaultGraphs.Select(d => d.GetUpdatedGraphStruc()).ToList();
                if (NoSlotDefaultGraphs.Any())
                    modifiedGraphs.AddRange(NoSlotDefaultGraphs.Select(d => d.GetUpdatedGraphStruc()).ToList());

                if (DefaultGraphsHaveChanged(modifiedGraphs))
                {
                    DefaultGraphsDal.SaveDefaultGraphs(modifiedGraphs);
                }
            }
            catch (Exception ex)
            {
                DialogService.Instance.ShowExceptionError(ex, "Saving Instance Graphs Error");
            }

            try
            {
                //Delete removed database graphs if needed
                foreach (var graph in DeletedDatabaseGraphList)
                {
                    // A graph both added and removed this session never reached storage, so there
                    // is nothing to delete.
                    if (AddedDatabaseGraphList.Contains(graph))
                        continue;

                    var graphName = graph.GetCurrentGraphLabel();
                    if (String.IsNullOrWhiteSpace(graphName))
                        continue;

                    if (!GraphTemplateManager.DeleteTemplateById(graph.WorkItem.GraphTemplateId))
                        DialogService.Instance.ShowMessage(String.Format("There was an error deleting Model '{0}'.", graphName), "Model Error");
                }

                //Add new database graphs if needed
                foreach (var dbGraph in AddedDatabaseGraphList)
                {
                    if (DeletedDatabaseGraphList.Contains(dbGraph))
                        continue;

                    string dbGraphName = dbGraph.GetCurrentGraphLabel();
                    if (String.IsNullOrWhiteSpace(dbGraphName))
                        continue;

                    int newetGraphTemplateId = -1;
                    // Stored with ProtectionLevels.All. The last argument is true only when the
                    // definition has a non-empty product list.
                    if (!GraphTemplateManager.CopyGraphStructToTemplate(dbGraph.GetUpdatedGraphStruc(true), dbGraphName, ProtectionLevels.All, ref newetGraphTemplateId,
                        dbGraph.WorkItem.productList != null && dbGraph.WorkItem.productList.Any()))
                        DialogService.Instance.ShowMessage(String.Format("There was an error saving Model '{0}'.", dbGraphName), "Model Error");
                }

                //Save the label, if the actual name has changed.
                foreach (var dbGraph in _databaseGraphsList)
                {
                    var dbGraphToSave = DatabaseGraphs.FirstOrDefault(g => g.WorkItem.GraphTemplateId == dbGraph.GraphTemplateId);
                    if (dbGraphToSave == null || AddedDatabaseGraphList.Contains(dbGraphToSave))
                        continue;

                    if (!dbGraphToSave.NameHasChanged())
                        continue;

                    var dbGraphName = dbGraphToSave.GetCurrentGraphLabel();
                    if (String.IsNullOrWhiteSpace(dbGraphName))
                        continue;

                    GraphTemplateManager.SaveTemplateNameToDisk(dbGraphToSave.WorkItem.GraphTemplateId, dbGraphName);
                }
            }
            catch (Exception ex)
            {
                DialogService.Instance.ShowExceptionError(ex, "Saving Database Graphs Error");
            }
            finally
            {
                // Cleared even after a failure, so a second Apply does not repeat the adds and
                // deletes.
                AddedDatabaseGraphList.Clear();
                DeletedDatabaseGraphList.Clear();
            }
        }

        /// <summary>
        /// Reports no change if the snapshot is missing, because loading failed. Otherwise reports a change if the count differs, or any position differs
        /// in label, GraphOrder or GraphId. Other fields of the definition are not compared.
        /// </summary>
        private bool DefaultGraphsHaveChanged(List<GraphStruc> updatedDefaultGraphs)
        {
            if (_initialDefaultGraphs == null)
                return false;

            int count = updatedDefaultGraphs.Count;
            if (_initialDefaultGraphs.Count != count)
                return true;

            // Order matters: swapping [A,B] to [B,A] mismatches at index 0 and counts as a change.
            for (int i = 0; i < count; i++)
            {
                if (!IsMatch(_initialDefaultGraphs[i], updatedDefaultGraphs[i]))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Label is compared with ==, which is case-sensitive, unlike the case-insensitive check in
        /// RenameIfDuplicate.
        /// </summary>
        public bool IsMatch(GraphStruc dataItem1, GraphStruc dataItem2)
        {
            return dataItem1.Label == dataItem2.Label &&
                dataItem1.GraphOrder == dataItem2.GraphOrder &&
                dataItem1.GraphId == dataItem2.GraphId;
        }
        #endregion Load and Save Data

        /// <summary>
        /// Builds _databaseGraphsList by copying each stored template into a fresh GraphStruc. The
        /// label is trimmed, GraphOrder is set to -1 and the template id is stamped on. A template
        /// is kept only when the copy reports TemplateCopied; failed copies are left out without
        /// any message.
        /// </summary>
        private void FillGraphTemplateList()
        {
            _databaseGraphsList = new List<GraphStruc>();

            var templateList = GraphTemplateClass.GraphTemplateClassInstance.getAll().ToList();
            foreach (var template in templateList)
            {
                new GraphTemplateCl(template, true);

                string name;
                int defaultProbeIndex;
                ProtectionLevels protectionLevel;
                GraphStruc swGs;
                var CopyResult = GraphTemplateManager.CopyTemplateToGraphStruct(new GraphStruc(), template.GraphTemplateId, out name, out defaultProbeIndex, out protectionLevel, calledFromApplyTemplateButton: true, printingMode: false, updatedGraph: out swGs, assingAsModel: false);
                swGs.Label = name.Trim();
                swGs.GraphOrder = -1;
                swGs.GraphTemplateId = template.GraphTemplateId;
                if (CopyResult == GraphTemplateManager.CopyTemplateResult.TemplateCopied)
                    _databaseGraphsList.Add(swGs);
            }
        }
    }
}
