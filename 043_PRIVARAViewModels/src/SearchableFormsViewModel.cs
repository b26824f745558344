/*
 * Builds a two-level tree of forms grouped by their group label, held in one lazily created shared
 * instance. OnWorkerThreadBegin loads every form, sorts by group label then label, and keeps
 * NonGraph forms as tree entries, while Tranche forms are added to the current case's fiscal terms
 * instead. It disposes the disposable keys and forms of the previous SourceData and then replaces
 * it with the new group dictionary. The two OnAddingNew hooks turn one group entry, and one
 * group-and-form pair, into the matching view models. Refresh reruns LoadData.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables;
using PRIVARA.Resources;

namespace PRIVARA.ViewModels
{
    public class SearchableFormsViewModel : SearchableTreeViewModel<TreenodeGroupsViewModel, FormnodeViewModel>, ISearchableViewModel, IHowItWorks
    {
        private static SearchableFormsViewModel _instance;

        /// <summary>
        /// Created on first read and reused afterwards; the constructor is private, so this is the
        /// only way to get an instance.
        /// </summary>
        public static SearchableFormsViewModel Instance { get { return _instance ?? (_instance = new SearchableFormsViewModel()); } }

        private SearchableFormsViewModel()
        {
            HiwGridName = "FormsHiw";
        }
        protected override void OnAddingNewTreenodeGroup(object sender, AddingNewEventArgs e)
        {
            // GroupSrcData must hold a KeyValuePair<object, List<object>>, the shape of the
            // SourceData entries built below; any other type makes this unboxing cast throw
            // InvalidCastException.
            var NewGroup = (KeyValuePair<object, List<object>>)GroupSrcData;
            // Id is the hash of the group key, and Text stays null when the key is not a string.
            var nextNewGroup = new TreenodeGroupsViewModel { Id = NewGroup.Key.GetHashCode(), Text = NewGroup.Key as string, TreeParent = this };
            nextNewGroup.Children = LoadDataWorkerThreadCreateTreeNodes(nextNewGroup, NewGroup.Value);
            e.NewObject = nextNewGroup;
        }

        protected override void OnAddingNewTreenode(object sender, AddingNewEventArgs e)
        {
            // NodeSrcData pairs the parent group with one form; if the form is not a ViewFormsCl,
            // FormView is null and reading Label throws.
            var NewNode = (KeyValuePair<TreenodeGroupsViewModel, object>)NodeSrcData;
            var FormView = NewNode.Value as ViewFormsCl;
            // Forms with equal labels get equal Ids because Id is the label's hash.
            e.NewObject = new FormnodeViewModel
            {
                Id = FormView.Label.GetHashCode(),
                CanDelete = !FormView.DoNotDelete,
                Text = FormView.Label,
                Model = FormView,
                Parent = NewNode.Key,
                Children = new ObservableCollection<TreenodeViewModel>(),
            };
        }

        protected override void OnWorkerThreadEnd()
        {
        }

        public override void Refresh()
        {
            LoadData();
        }

        protected override void OnWorkerThreadBegin()
        {
            var tForms = new ViewFormsCl();
            var list = new SortableObservableCollection<ViewFormsCl>();
            tForms.LoadList(list);

            // Sorting by group label first makes each group's forms contiguous, which the
            // change-of-name test below relies on.
            var FormsByGroup = list.OrderBy(item => item.GroupLabel)
                .ThenBy(item => item.Label).Select(item => new { item.GroupLabel, item })
                .ToList();
            var grpList = new Dictionary<object, List<object>>();
            List<object> formList = new List<object>();
            string lastGroupName = string.Empty;
            foreach (var item in FormsByGroup)
            {
                // Only NonGraph and Tranche forms go further; every other form type is dropped.
                if (item.item.FormType != FormTypeEnum.NonGraph && item.item.FormType != FormTypeEnum.Tranche)
                    continue;
                if (item.item.FormType == FormTypeEnum.Tranche)
                {
                    int modelId;
                    // A non-numeric Description leaves modelId at 0, for example "12" gives 12 but
                    // "abc" gives 0.
                    int.TryParse(item.item.Description, out modelId);
                    item.item.ModelId = modelId;
                    CurrentCaseCl.Instance.FiscalTerms.Add(item.item);
                    continue;
                }
                // A new list is started for the first form and when the group name changes, so
                // forms with an empty group label are shown too. Because of the sort above,
                // grpList.Add never sees the same key twice.
                if (formList.Count == 0 || item.GroupLabel != lastGroupName)
                {
                    formList = new List<object>();
                    lastGroupName = item.GroupLabel;
                    // A null group label reaching this line throws ArgumentNullException, because
                    // dictionary keys cannot be null.
                    grpList.Add(lastGroupName, formList);
                }
                formList.Add(item.item);
            }

            // The old tree entries are disposed before the swap below, so nothing keeps using them
            // afterwards.
            if (SourceData != null)
            {
                foreach (KeyValuePair<object, List<object>> node1 in SourceData)
                {
                    if (node1.Key is IDisposable item)
                        item.Dispose();
                    foreach (var node2 in node1.Value)
                        if (node2 is IDisposable nextItem)
                            nextItem.Dispose();
                }
            }

            SourceData = grpList;
        }

        private object _hiwVisibility = new object();
        public object HiwVisibility
        {
            get { return _hiwVisibility; }
            set
            {
                _hiwVisibility = value;
                // The name passed matches the property, so bindings on HiwVisibility are
                // refreshed.
                OnPropertyChanged("HiwVisibility");
            }
        }
        private string _hiwGridName = "";
        public string HiwGridName
        {
            get { return _hiwGridName; }
            set { _hiwGridName = value; OnPropertyChanged("HiwGridName"); }
        }
    }
}
