/*
 * Wraps a deck-type record as a bindable view model, exposing its id and label with change
 * notification and marking the record dirty on edits. Its model-deck and product collections are
 * shown through filtered collection views that share one filter text, and setting FilterText
 * refreshes both. LoadList reads every record from the ModelDeckTypesClass singleton into the
 * caller's list, marked clean. The Save overloads push inserts and deletes back into that
 * singleton's work list and then call setAll. Explicit conversions move between the wrapper and
 * its record.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.ViewModels.ModelEditor;

namespace PRIVARA.ViewModels
{
    public class ModelDeckTypeCl : PhdBaseCl<ModelDeckTypeCl>, IComparer<ModelDeckTypeCl>
    {
        /// <summary>
        /// The record every property reads and writes; it stays null in design mode because the
        /// constructor skips creating it.
        /// </summary>
        private ModelDeckTypesStruc _workStruc;
        public int CorpDeckTypesId
        {
            get => _workStruc.ModelDeckTypesId;
            set
            {
                if (_workStruc.ModelDeckTypesId != value)
                {
                    _workStruc.ModelDeckTypesId = value;
                    RaisePropertyChanged(nameof(CorpDeckTypesId));
                    // An edit sets Change, which Save does not add or remove but still writes
                    // through setAll.
                    Dirty = RecordStatus.Change;
                }
            }
        }
        public string ModelDeckLabel
        {
            get => _workStruc.ModelDeckLabel;
            set
            {
                if (_workStruc.ModelDeckLabel != value)
                {
                    _workStruc.ModelDeckLabel = value;
                    RaisePropertyChanged(nameof(ModelDeckLabel));
                    Dirty = RecordStatus.Change;
                }
            }
        }
        private SortableObservableCollection<ModelDeckModelsCl> _modelDeckListStore;
        public void RaiseNotifyModelDeckList()
        {
            RaisePropertyChanged(nameof(ModelDeckList));
        }
        /// <summary>
        /// Built on first access from the record's ModelDeckList, casting each entry to
        /// ModelDeckModelsCl, and gets ModelDeckFilter attached once so later refreshes apply the
        /// current FilterText.
        /// </summary>
        public SortableObservableCollection<ModelDeckModelsCl> _modelDeckList
        {
            get
            {
                if (_modelDeckListStore == null)
                {
                    _modelDeckListStore = new SortableObservableCollection<ModelDeckModelsCl>();
                    foreach (var model in _workStruc.ModelDeckList)
                    {
                        _modelDeckListStore.Add((ModelDeckModelsCl) model);
                    }

                    _modelDeckListStore.CollectionView.Filter = ModelDeckFilter;
                }

                return _modelDeckListStore;
            }
        }

        public ListCollectionView ModelDeckList
        {
            get { return _modelDeckList.CollectionView; }
        }

        public ModelDeckTypeCl()
        {
            if (!IsDesignMode())
                _workStruc = new ModelDeckTypesStruc();
        }

        public static explicit operator ModelDeckTypeCl(ModelDeckTypesStruc x)
        {
            if (x == null) throw new InvalidOperationException();
            // The object initializer runs after the constructor, so the fresh record made there is
            // replaced by x.
            return new ModelDeckTypeCl { _workStruc = x };
        }

        public static explicit operator ModelDeckTypesStruc(ModelDeckTypeCl x)
        {
            if (x == null) throw new InvalidOperationException();
            return x._workStruc;
        }

        public override void LoadList(SortableObservableCollection<ModelDeckTypeCl> pList)
        {
            // Paired with DecLoading in finally, so the loading count is restored even when the
            // read throws.
            IncLoading();
            try
            {
                pList.Clear();
                // getAll refreshes WorkList from storage before it is copied.
                ModelDeckTypesClass.ModelDeckTypesClassInstance.getAll();
                foreach (var item in ModelDeckTypesClass.ModelDeckTypesClassInstance.WorkList)
                {
                    if (item == null) continue; // removes a null.
                    var x = (ModelDeckTypeCl)item;
                    // Marked Clean so a following Save skips these entries until they are edited.
                    x.Dirty = RecordStatus.Clean;
                    pList.Add(x); // not using auto setting to not call a database read (paperless is slow)
                }
            }
            catch (Exception exc)
            {
                // Errors are logged and not rethrown, so pList may be left partly filled.
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "ModelDeckTypeCl.LoadList", new StackFrame(0, true).GetFileLineNumber(), exc.ExceptionInfo());
            }
            finally
            {
                DecLoading();
            }
        }

        public override void Save(SortableObservableCollection<ModelDeckTypeCl> pList)
        {
            try
            {
                // Walks backward because a Delete removes the item from pList; with 3 items,
                // removing index 2 leaves indexes 0 and 1 unchanged for the next steps.
                for (int i = pList.Count - 1; i >= 0; i--)
                {
                    var item = pList[i];
                    if (item.Dirty != RecordStatus.Clean)
                    {
                        var x = (ModelDeckTypesStruc)item;
                        switch (item.Dirty)
                        {
                            case RecordStatus.Insert:
                                ModelDeckTypesClass.ModelDeckTypesClassInstance.WorkList.Add(x);
                                break;
                            case RecordStatus.Delete:
                                pList.Remove(item);
                                ModelDeckTypesClass.ModelDeckTypesClassInstance.WorkList.Remove(x);
                                break;
                        }
                       // Called once per dirty item inside the loop, so three dirty items mean
                       // three setAll calls.
                       ModelDeckTypesClass.ModelDeckTypesClassInstance.setAll();
                    }
                }
            }
            catch (Exception e)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "ModelDeckTypeCl.Save", new StackFrame(0, true).GetFileLineNumber(), e.ExceptionInfo());
            }
        }

        public override void Save()
        {
            try
            {
                var x = (ModelDeckTypesStruc)this; // fool the system. don't want to break MVVM right now.
                switch (Dirty)
                {
                    case RecordStatus.Insert:
                        ModelDeckTypesClass.ModelDeckTypesClassInstance.WorkList.Add(x);
                        break;
                    case RecordStatus.Delete:
                        // Unlike the list Save, this removes the entry returned by setById for the
                        // record and then empties DeletedList.
                        ModelDeckTypesClass.ModelDeckTypesClassInstance.WorkList.Remove(ModelDeckTypesClass.ModelDeckTypesClassInstance.setById(x));
                        ModelDeckTypesClass.ModelDeckTypesClassInstance.WorkList.DeletedList.Clear();
                        break;
                }
                // Change reaches here too, so edited records are written without being added or
                // removed.
                if (Dirty != RecordStatus.Clean)
                {
                    ModelDeckTypesClass.ModelDeckTypesClassInstance.setAll();
                }
            }
            catch (Exception e)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "ModelDeckTypeCl.Save", new StackFrame(0, true).GetFileLineNumber(), e.ExceptionInfo());
            }
        }
        /// <summary>
        /// Nulls sort first: Compare(null, y) is -1, two nulls are equal, otherwise ids are
        /// compared, so 3 against 7 gives a negative result.
        /// </summary>
        public int Compare(ModelDeckTypeCl x, ModelDeckTypeCl y)
        {
            if (x == null)
            {
                return y == null ? 0 : -1;
            }
            return y == null ? 1 : x.CorpDeckTypesId.CompareTo(y.CorpDeckTypesId);
        }

        public override int CompareTo(ModelDeckTypeCl other)
        {
            // other is not checked for null here, unlike Compare.
            return CorpDeckTypesId.CompareTo(other.CorpDeckTypesId);
        }

        public ICommand AddAllProductCommand { get; set; }

        private SortableObservableCollection<ModelProductViewModel> _productsStore;
        /// <summary>
        /// The setter attaches ProductsFilter to the new collection and notifies Products; Products
        /// must not be read before this is set, because its getter uses _products directly.
        /// </summary>
        public SortableObservableCollection<ModelProductViewModel> _products
        {
            get { return _productsStore; }
            set
            {
                _productsStore = value;
                _productsStore.CollectionView.Filter = ProductsFilter;
                RaisePropertyChanged(nameof(Products));
            }
        }

        public ListCollectionView Products
        {
            get { return _products.CollectionView; }
        }
        
        private System.Collections.ObjectModel.ObservableCollection<MenuItemViewModel> _addProductMenuItems;
        public System.Collections.ObjectModel.ObservableCollection<MenuItemViewModel> AddProductMenuItems
        {
            get { return _addProductMenuItems; }
            set
            {
                _addProductMenuItems = value;
                RaisePropertyChanged(nameof(AddProductMenuItems));
            }
        }

        /// <summary>
        /// Passes a product when the filter is empty, or when any of its models has a label or
        /// product label containing the filter, compared after trimming and upper-casing both
        /// sides, so " ab " matches "xABy".
        /// </summary>
        private bool ProductsFilter(object item)
        {
            var x = item as ModelProductViewModel;
            if (x == null) return false;
            if (String.IsNullOrEmpty(_filterText)) return true;

            foreach (ModelDeckModelsCl modelDeckModel in x.Models)
            {
                if (modelDeckModel.Label.Trim().ToUpper().Contains(_filterText.Trim().ToUpper()) || modelDeckModel.ProductLabel.Trim().ToUpper().Contains(_filterText.Trim().ToUpper()))
                {
                    // A match on a model passes the filter text to the product and expands that
                    // model, while a match only on the product label clears it.
                    x.FilterText = _filterText;
                    modelDeckModel.IsExpanded = true; //some situation with Multibinding to IsExpanded. 
                    return true;
                }
            }
            if (x.ProductLabel.Trim().ToUpper().Contains(_filterText.Trim().ToUpper()))
            {
                x.FilterText = String.Empty;
                return true;
            }
            return false;

        }

        public void SetStruc(ModelDeckTypesStruc newStruc)
        {
            _workStruc = newStruc;
        }

        /// <summary>
        /// Adds the model both to the record's list and to the displayed collection.
        /// </summary>
        public void AddModelDeck(ModelDeckModelsCl viewModel)
        {
            _workStruc.ModelDeckList.Add((ModelDeckModelsStruc)viewModel);
            _modelDeckList.Add(viewModel);
        }

        private string _filterText;
        public string FilterText
        {
            get { return _filterText; }
            set
            {
                // Both views are refreshed, so the product collection must already be set.
                _filterText = value;
                RaisePropertyChanged(nameof(FilterText));
                ModelDeckList.Refresh();
                Products.Refresh();
            }
        }

        /// <summary>
        /// Passes a model on an empty filter or a trimmed, case-insensitive label match, and
        /// expands each match.
        /// </summary>
        private bool ModelDeckFilter(object item)
        {
            var x = item as ModelDeckModelsCl;
            if (x == null) return false;
            if (String.IsNullOrEmpty(_filterText)) return true;
            
            if (x.Label.Trim().ToUpper().Contains(_filterText.Trim().ToUpper()))
            {
                x.IsExpanded = true;  // Note: not using a multibinding IsExpanded on Treeview for search here like on Prices tool
                return true;
            }

            return false;

        }
    }
}
