/*
 * Holds a filterable, grouped, sorted list of static variables for a fiscal template, for binding
 * in a WPF view. Load fills the list by merging the static variables of every fiscal model
 * applicable to the template, skipping repeated corporate ids, then sorts by label and attaches
 * IdCodeFilter to the collection view. The filter hides items that cannot be overridden and, when
 * FilterString is set, keeps only labels containing it. Setting FilterString refreshes the view.
 * BaseChanged raises a change notice for every public property.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Data;
using PRIVARA.Constants;
using PRIVARA.Core.Extensions;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.PhdSql.Tables;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.ViewModels
{
    public class FbStaticVariablesVm : INotifyPropertyChanged
    {
        private readonly MctStaticVariablesViewModel _workList;

        private SortableObservableCollection<StaticVariableDeckCl> _staticVariableList;

        private string _filterString;

        #region Constructors

        public FbStaticVariablesVm()
        {
            _workList = new MctStaticVariablesViewModel();
            _staticVariableList = new SortableObservableCollection<StaticVariableDeckCl>();

            // DeferRefresh batches the grouping and filter changes so the view rebuilds once, when
            // the using block ends.
            using (_staticVariableList.CollectionView.DeferRefresh())
            {
                if (_staticVariableList.CollectionView.GroupDescriptions != null)
                {
                    _staticVariableList.CollectionView.GroupDescriptions.Clear();
                    // Items appear in the bound view grouped under their GroupLabel value.
                    _staticVariableList.CollectionView.GroupDescriptions.Add(new PropertyGroupDescription() { PropertyName = "GroupLabel" });
                }
                _staticVariableList.CollectionView.Filter = IdCodeFilter;
            }
        }

        ~FbStaticVariablesVm() { _staticVariableList.Dispose(); }
        #endregion Constructors

        public SortableObservableCollection<StaticVariableDeckCl> StaticVariablesList
        {
            get
            {
                // Recreates the collection lazily with only the filter attached and no grouping.
                if (_staticVariableList == null)
                {
                    _staticVariableList = new SortableObservableCollection<StaticVariableDeckCl>();
                    using (_staticVariableList.CollectionView.DeferRefresh())
                    {
                        _staticVariableList.CollectionView.Filter = IdCodeFilter;
                    }
                }
                return _staticVariableList;
            }
        }
        public ListCollectionView StaticVariableView
        {
            get
            {
                if (_staticVariableList == null)
                {               _staticVariableList = new SortableObservableCollection<StaticVariableDeckCl>();                 
                    using (_staticVariableList.CollectionView.DeferRefresh())
                    {
                        _staticVariableList.CollectionView.Filter = IdCodeFilter;
                        RaisePropertyChanged("StaticVariableView");
                    }
                }
                return _staticVariableList.CollectionView;
            }
        }

        public string FilterString
        {
            get { return _filterString; }
            set
            {
                _filterString = value;
                RaisePropertyChanged("FilterString");
                // Refresh reruns IdCodeFilter over every item so the view reflects the new text at
                // once.
                StaticVariableView.Refresh();
            }
        }

        /// <summary>
        /// Hides items that are not deck entries and those whose corporate variable has CanOverride
        /// set to false. A null or empty filter shows all the rest. Matching is a case-insensitive
        /// substring test on Label: the filter "rate" becomes "RATE" and matches "Base Rate".
        /// </summary>
        private bool IdCodeFilter(object item)
        {
            if (!(item is StaticVariableDeckCl o))
            {
                return false;
            }
            if (o.CorpStaticVariable.CanOverride == false)
            {
                return false;
            }
            if (string.IsNullOrEmpty(_filterString))
            {
                return true;
            }
            return o.Label.ToUpper().Contains(_filterString.ToUpper());
        }

        private void AddStatic(int pTemplateId)
        {
            try
            {
                // Builds a new collection, so the grouping set in the constructor and any view
                // bound to the old list do not carry over. Load reattaches the filter afterwards.
                _staticVariableList = new SortableObservableCollection<StaticVariableDeckCl>();
                foreach (FiscalModelsCl model in FiscalModelsClassViewModel.Instance.GetAllApplicableToModel(pTemplateId))
                {
                    // Each model's static variables are reloaded before they are read.
                    model.ReloadStaticVariableslist();

                    foreach (var statVar in model.StaticVariableList)
                    {
                        // The first occurrence of a CorpStaticVariableId wins, so copies of that
                        // id from later models are skipped.
                        if (!_staticVariableList.Any(x => x.CorpStaticVariableId == statVar.CorpStaticVariableId))
                        {
                            _staticVariableList.Add(statVar);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged, and the partly filled collection is kept as it stands.
                LogCl.Instance.GuiLogError(ex, true);
            }
        }


        /// <summary>
        /// Loads the model list with corporate Fiscal Models for fiscal templates.
        /// </summary>
        public void Load(int pTemplateId)
        {
            _workList.Load(pTemplateId);
            AddStatic(pTemplateId);

            FiscalModelsClass.FiscalModelsClassInstance.getAll();

            //sorting/grouping
            _staticVariableList.Sort(x => x.Label, ListSortDirection.Ascending);
            // Reattaches the filter to the new collection's view, which AddStatic created without
            // one. The change notice that follows makes bindings pick up the new view.
            using (_staticVariableList.CollectionView.DeferRefresh())
            {
                _staticVariableList.CollectionView.Filter = IdCodeFilter;
            }
            RaisePropertyChanged("StaticVariableView");

        }

        #region INotifyPropertyChanged Implementation

        public virtual event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raise a property changed event with the specified property name
        /// </summary>
        /// <param name="propertyName">Name of the property to raise the event for</param>
        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public virtual void BaseChanged()
        {
            // Reflection covers every public property, so bindings to any of them re-read their
            // values.
            foreach (PropertyInfo Property in this.GetType().GetProperties())                
            {
                RaisePropertyChanged(Property.Name);
            }

        }

        #endregion

    }


}
