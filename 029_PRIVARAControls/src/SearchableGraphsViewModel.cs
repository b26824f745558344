/*
 * Builds a lazily created singleton tree holding the current case's graphs under one group, titled
 * by the Graphs resource. OnWorkerThreadBegin fills SourceData with that single entry.
 * OnAddingNewTreenodeGroup turns the entry into a group and passes its graphs to
 * LoadDataWorkerThreadCreateTreeNodes, after which each graph comes back through NodeSrcData to
 * OnAddingNewTreenode. NewRTCmd and NewRCCmd are made once, in the private constructor, and both
 * go through NewGraph.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.PhdSql.Tables;
using PRIVARA.Resources.Properties;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// Singleton tree of the current case's graphs, in one group; its commands start a new rate-time
    /// or rate-cum graph in the main window.
    /// </summary>
    public class SearchableGraphsViewModel : SearchableTreeViewModel<TreenodeGroupsViewModel, GraphnodeViewModel>, ISearchableViewModel
    {
        private static SearchableGraphsViewModel _instance;

        public static SearchableGraphsViewModel Instance { get { return _instance ?? (_instance = new SearchableGraphsViewModel()); } }

        private SearchableGraphsViewModel()
        {
            NewRTCmd = new DelegateCommand(() => NewGraph(GraphStyleEnum.rateTime));
            NewRCCmd = new DelegateCommand(() => NewGraph(GraphStyleEnum.rateCum));
        }

        /// <summary>New rate-time graph.</summary>
        public ICommand NewRTCmd { get; }

        /// <summary>New rate-cum graph.</summary>
        public ICommand NewRCCmd { get; }

        /// <summary>
        /// Does nothing when there is no current application, no main window, or a main window that
        /// does not implement IGraphLoader. The new graph has no specialty and is passed the
        /// NewGraph resource string.
        /// </summary>
        private static void NewGraph(GraphStyleEnum graphStyle)
        {
            (Application.Current?.MainWindow as IGraphLoader)?.NewGraph(graphStyle, SpecialtyGraphEnum.None, UIResources.NewGraph);
        }

        protected override void OnAddingNewTreenodeGroup(object sender, AddingNewEventArgs e)
        {
            var newGroup = (KeyValuePair<object, List<object>>)GroupSrcData;
            var group = new TreenodeGroupsViewModel { Id = newGroup.Key.GetHashCode(), Text = newGroup.Key as string, TreeParent = this };
            group.Children = LoadDataWorkerThreadCreateTreeNodes(group, newGroup.Value);
            e.NewObject = group;
        }

        protected override void OnAddingNewTreenode(object sender, AddingNewEventArgs e)
        {
            var newNode = (KeyValuePair<TreenodeGroupsViewModel, object>)NodeSrcData;
            var graph = (GraphStruc)newNode.Value;
            e.NewObject = new GraphnodeViewModel
            {
                Id = graph.GraphId,
                Text = graph.Label,
                Model = graph,
                Parent = newNode.Key,
                Children = new ObservableCollection<TreenodeViewModel>(),
            };
        }

        protected override void OnWorkerThreadBegin()
        {
            var graphs = new List<object>();
            // With no open case (CaseId 0 or below) the list stays empty, so the tree still shows
            // its one group, with no graphs under it.
            if (CurrentCaseCl.Instance.CaseId > 0)
            {
                // Graphs are those of this case for the current user, in GraphOrder.
                graphs.AddRange(GraphClass.GraphClassInstance.getAll(CurrentCaseCl.Instance.CaseId, CurrentUserClass.Instance.CurrentUserId)
                    .OrderBy(g => g.GraphOrder).Cast<object>());
            }

            SourceData = new Dictionary<object, List<object>> { { UIResources.Graphs, graphs } };
        }

        protected override void OnWorkerThreadEnd()
        {
        }

        public override void Refresh()
        {
            LoadData();
        }
    }
}
