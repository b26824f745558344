/*
 * Builds a lazily created singleton tree of the fiscal forms. OnWorkerThreadBegin loads every
 * form, keeps the Tranche ones and groups them by GroupLabel into SourceData. Each SourceData
 * entry comes back through GroupSrcData to OnAddingNewTreenodeGroup, which builds a group and
 * hands that group's forms to LoadDataWorkerThreadCreateTreeNodes. Each form then arrives in
 * OnAddingNewTreenode as NodeSrcData, paired with its group. Refresh loads again through LoadData.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using PRIVARA.Common;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// Singleton tree of the cash template (fiscal) forms grouped by GroupLabel; a new form made from
    /// this list is a fiscal form.
    /// </summary>
    public class SearchableCashTemplateViewModel : SearchableTreeViewModel<TreenodeGroupsViewModel, FormnodeViewModel>, ISearchableViewModel
    {
        private static SearchableCashTemplateViewModel _instance;

        public static SearchableCashTemplateViewModel Instance { get { return _instance ?? (_instance = new SearchableCashTemplateViewModel()); } }

        private SearchableCashTemplateViewModel()
        {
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
            var form = (ViewFormsCl)newNode.Value;
            // Id is the label's hash code, so two forms with the same label get equal Ids;
            // CanDelete is the inverse of DoNotDelete.
            e.NewObject = new FormnodeViewModel
            {
                Id = form.Label.GetHashCode(),
                CanDelete = !form.DoNotDelete,
                Text = form.Label,
                Model = form,
                Parent = newNode.Key,
                Children = new ObservableCollection<TreenodeViewModel>(),
            };
        }

        protected override void OnWorkerThreadBegin()
        {
            var forms = new SortableObservableCollection<ViewFormsCl>();
            new ViewFormsCl().LoadList(forms);

            // A null GroupLabel becomes the empty string because ToDictionary rejects null keys.
            // Sorting before GroupBy keeps each group's forms in Label order, since GroupBy
            // preserves source order.
            SourceData = forms.Where(form => form.FormType == FormTypeEnum.Tranche)
                .OrderBy(form => form.GroupLabel).ThenBy(form => form.Label)
                .GroupBy(form => form.GroupLabel ?? string.Empty)
                .ToDictionary(group => (object)group.Key, group => group.Cast<object>().ToList());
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
