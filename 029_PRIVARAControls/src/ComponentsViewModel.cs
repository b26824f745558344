/*
 * Holds the list of component entries shown in the available fields area and exposes a filtered
 * view of it for binding, built on first use. Setting FilterString refreshes that view, which then
 * keeps only entries whose ShowField or TreeSortFld contains the text, ignoring case, and expands
 * the list when the text is non-empty. Entries can be read or replaced by matching TreeSortFld
 * through the indexer, looked up by TypeField through GetComponent, and ordered by the ordinal
 * Compare.
 */
using PRIVARA.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;

namespace PRIVARA.Controls
{
    /// <summary>
    /// This viewmodel relates a list of components(controls) to display in the available fields area
    /// </summary>
    public sealed class ComponentsViewModel : PhdBaseViewModel<Windows.Surface.ComponentsCl>, IComparer<Windows.Surface.ComponentsCl>
    {
        #region Properties
        private string _filterString;
        [Bindable(true)]
        public ListCollectionView WorkView
        {
            get
            {
                // The view is built on first read. DeferRefresh holds back the refresh until the
                // using block ends, so setting the filter causes a single refresh.
                if (_workView == null)
                {
                    _workView = WorkList.CollectionView;
                    using (_workView.DeferRefresh())
                    {
                        _workView.Filter = ComponentFilter;
                    }
                }

                return _workView;
            }
        }

        private ListCollectionView _workView;
        [Bindable(true)]
        public bool ComponentsListIsExpanded
        {
            get => _componentsListIsExpanded;
            set
            {
                _componentsListIsExpanded = value;
                RaisePropertyChanged("ComponentsListIsExpanded");
            }
        }

        public override Windows.Surface.ComponentsCl this[Windows.Surface.ComponentsCl index]
        {
            get
            {
                var comparer = new AvaliableFieldsComparer();
                // A hit from the binary search is returned directly. A miss gives a negative index
                // and falls back to a linear scan for an equal TreeSortFld, returning null if none
                // matches.
                var idx = _workList.BinarySearch(index, comparer);
                if (idx >= 0)
                {
                    return (idx >= 0 && (idx < _workList.Count)) ? _workList[idx] : null;
                }
                for (var i = 0; i < _workList.Count; i++)
                {
                    var item = _workList[i];
                    if (index.TreeSortFld != item.TreeSortFld)
                        continue;
                    idx = i;
                    break;
                }
                return (idx >= 0 && (idx < _workList.Count)) ? _workList[idx] : null;
            }
            set
            {
                // Same search as the getter. When neither the binary search nor the scan finds the
                // key, the assignment is ignored and nothing is stored.
                var idx = _workList.BinarySearch(index,new Windows.Surface.ComponentsCl());
                if (idx < 0)
                {
                    for (var i = 0; i < _workList.Count; i++)
                    {
                        var item = _workList[i];
                        if (index.TreeSortFld != item.TreeSortFld)
                            continue;
                        idx = i;
                        break;
                    }
                }

                if (idx < 0 || (idx >= _workList.Count))
                    return;
                _workList[idx] = value;


            }
        }

        [Bindable(true)]
        public string FilterString
        {
            get => _filterString;
            set
            {
                _filterString = value;
                RaisePropertyChanged("FilterString");
                // Refresh re-runs ComponentFilter over every item. Non-empty text expands the
                // list, but clearing the text does not collapse it here.
                WorkView.Refresh();
                if (!string.IsNullOrEmpty(_filterString))
                {
                    ComponentsListIsExpanded = true;
                }
            }
        }

        private bool ComponentFilter(object item)
        {
            var f = item as Windows.Surface.ComponentsCl;
            if (f == null) return false;
            // An empty filter keeps every component. Otherwise both sides are upper-cased, so the
            // filter "abc" keeps an entry whose ShowField is "xABCy".
            if (string.IsNullOrEmpty(_filterString)) return true;
            if (f.ShowField.ToUpper().Contains(_filterString.ToUpper())) return true;
            return f.TreeSortFld.ToUpper().Contains(_filterString.ToUpper());
        }

        private bool _componentsListIsExpanded;
        #endregion

        public ComponentsViewModel(bool pIsTemplate)
        {
            
            WorkStruct = new Windows.Surface.ComponentsCl();
            WorkStruct.LoadList(WorkList,pIsTemplate);
        }

        /// <summary>
        /// Nulls sort before any entry, and two nulls are equal. Otherwise TreeSortFld is compared
        /// ordinally, so "B" (66) sorts before "a" (97).
        /// </summary>
        public int Compare(Windows.Surface.ComponentsCl x, Windows.Surface.ComponentsCl y)
        {
            if (x != null)
            {
                if (y != null)
                    return string.CompareOrdinal(x.TreeSortFld, y.TreeSortFld);
                return 1;
            }
            if (y != null)
            {
                return -1;
            }
            return 0;
        }

        public Windows.Surface.ComponentsCl GetComponent(Type t)
        {
            // Returns the first entry whose TypeField equals t. When none does, it returns a new
            // empty entry instead of null.
            foreach (var item in WorkList.Where(o => o.TypeField == t))
                return item;
            return new Windows.Surface.ComponentsCl();
        }


    }
}
