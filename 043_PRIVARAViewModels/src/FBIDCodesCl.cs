/*
 * Builds a grouped, filterable WPF collection view over the current case's ID code entries and
 * exposes it for data binding. The constructor and the two list getters pass a
 * CaseIdCodeEntryViewModel's WorkList and
 * CurrentCaseClass.CurrentCaseClassInstance.CaseIdCodesList to CaseIdCodeEntryCl.LoadList. They
 * then group the view by GroupLabel and attach IdCodeFilter. The getters rebuild the list whenever
 * it is null or empty. Setting the filter text or the display mode refreshes the view, which runs
 * IdCodeFilter again for every entry against the shared _idCodefilterString and _filterDisplayMode
 * fields. Dispose passes the cleanup on to the held list view model.
 */
#region

using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.CurrentCase;

#endregion

namespace PRIVARA.ViewModels
{
    public class FbidCodesCl : IIDCode, INotifyPropertyChanged, IDisposable
    {
        #region Other Id code stuff
        /// <summary>
        /// The single list model that the constructor, both getters, the filter and Dispose all
        /// work on; a getter replaces it when its WorkList is empty.
        /// </summary>
        private CaseIdCodeEntryViewModel _idCodesList;

        /// <summary>
        /// Filter text matched case-insensitively through ToUpper; when null or empty, only the
        /// display mode decides what is shown.
        /// </summary>
        private string _idCodefilterString;
        /// <summary>
        /// Display mode as used by IdCodeFilter: 1 shows all, 2 shows entries with data, 3 shows
        /// entries without data; starts at 2.
        /// </summary>
        private int _filterDisplayMode = 2;

        public FbidCodesCl()
        {
            _idCodesList = new CaseIdCodeEntryViewModel();
            CaseIdCodeEntryCl newEntryCl = new CaseIdCodeEntryCl();
            newEntryCl.LoadList(_idCodesList.WorkList, CurrentCaseClass.CurrentCaseClassInstance.CaseIdCodesList);
            // DeferRefresh holds back view updates while the grouping and filter change, so the
            // view refreshes once when the using block ends rather than after each change.
            using (_idCodesList.WorkList.CollectionView.DeferRefresh())
            {
                // Only the constructor checks GroupDescriptions for null; the getters below clear
                // it directly.
                if (_idCodesList.WorkList.CollectionView.GroupDescriptions != null)
                {
                    _idCodesList.WorkList.CollectionView.GroupDescriptions.Clear();
                    _idCodesList.WorkList.CollectionView.GroupDescriptions.Add(new PropertyGroupDescription
                        { PropertyName = "GroupLabel" });
                }

                // The view calls IdCodeFilter once per item on every refresh to decide whether
                // that item stays visible.
                _idCodesList.WorkList.CollectionView.Filter = IdCodeFilter;
            }
        }

        ~FbidCodesCl()
        {
            // Dispose(bool) ignores its flag, so the finalizer runs the same list cleanup as an
            // explicit Dispose.
            Dispose(false);
        }
        public CaseIdCodeEntryViewModel IdCodesList
        {
            get
            {
                // An empty WorkList also triggers a reload, so if the case has no ID codes, every
                // read of this property rebuilds the list.
                if(_idCodesList == null || _idCodesList.WorkList.Count == 0)
                {
                    _idCodesList = new CaseIdCodeEntryViewModel();
                    CaseIdCodeEntryCl newEntryCl = new CaseIdCodeEntryCl();
                    newEntryCl.LoadList(_idCodesList.WorkList, CurrentCaseClass.CurrentCaseClassInstance.CaseIdCodesList);
                    using (_idCodesList.WorkList.CollectionView.DeferRefresh())
                    {   
                        _idCodesList.WorkList.CollectionView.GroupDescriptions.Clear();
                        _idCodesList.WorkList.CollectionView.GroupDescriptions.Add(new PropertyGroupDescription
                            { PropertyName = "GroupLabel" });

                        _idCodesList.WorkList.CollectionView.Filter = IdCodeFilter;
                    }
                }
            
                return _idCodesList;
            }
        }
      
        
        public ListCollectionView IdCodesView
        {
            get
            {
                if (_idCodesList == null || _idCodesList.WorkList.Count == 0)
                {
                    // Loads into a local first and assigns the field only after LoadList returns,
                    // so an exception during loading leaves the previous list in place.
                    var tmpList = new CaseIdCodeEntryViewModel();
                    CaseIdCodeEntryCl newEntryCl = new CaseIdCodeEntryCl();
                    newEntryCl.LoadList(tmpList.WorkList, CurrentCaseClass.CurrentCaseClassInstance.CaseIdCodesList);
                    _idCodesList = tmpList;
                    using (_idCodesList.WorkList.CollectionView.DeferRefresh())
                    {
                        _idCodesList.WorkList.CollectionView.GroupDescriptions.Clear();
                        _idCodesList.WorkList.CollectionView.GroupDescriptions.Add(new PropertyGroupDescription
                            { PropertyName = "GroupLabel" });

                        _idCodesList.WorkList.CollectionView.Filter = IdCodeFilter;
                    }
                }
              
                // This is the same view object that IdCodesList.WorkList.CollectionView returns,
                // so grouping and filter settings are shared between the two properties.
                return _idCodesList.WorkList.CollectionView;
            }
        }
        
        public string IdCodefilterString
        {
            get => _idCodefilterString;
            set
            {
                _idCodefilterString = value;
                RaisePropertyChanged("IDCodefilterString");

                // Goes through the IdCodesView getter, which may reload an empty list before the
                // refresh runs the filter again with the new text.
                IdCodesView.Refresh();
            }
        }
        

        public int FilterDisplayMode
        {
            get 
            {
                // An out-of-range value is reset to 2 and stored. IdCodeFilter reads the field
                // directly, though, so this correction only takes effect after the getter has been
                // read.
                if (_filterDisplayMode < 1 || _filterDisplayMode > 3)
                {
                    _filterDisplayMode = 2;
                }
                return _filterDisplayMode; 
            }
            set
            {
                _filterDisplayMode = value;
                RaisePropertyChanged("FilterDisplayMode");
                // The SetCursor calls bracket the refresh, which runs IdCodeFilter on every item
                // and can take noticeable time on long lists.
                MouseManager.SetCursor(true);
                IdCodesView.Refresh();
                MouseManager.SetCursor(false);
            }
        }
        
        
        /// <summary>
        /// Returns true when the item should be visible. Non-entries are hidden. With empty text,
        /// only the mode decides. Otherwise the text is tried against the label, the group label,
        /// the string value, the double's text and the date's text, in that order. A text match
        /// still needs the mode test to pass, and a failed test falls through to the next check.
        /// </summary>
        private bool IdCodeFilter(object item)
        {
            var cl = item as CaseIdCodeEntryCl;
            if (cl == null)
            {
                return false;
            }

            #region TextFilter is Empty
            // With no text, mode 2 keeps non-empty strings, doubles above zero and set dates, and
            // mode 3 keeps the opposite. For example, a Double entry holding 0 shows only in modes
            // 1 and 3. Entries of any other type show only in mode 1.
            if (string.IsNullOrEmpty( _idCodefilterString))
            {

                // All
                if (_filterDisplayMode == 1)
                {
                    return true;
                }

                // With Data
                if (_filterDisplayMode == 2 && cl.CorpIdCodeType == PhdVariantType.String &&
                    !string.IsNullOrEmpty(cl.StringValue))
                {
                    return true;
                }

                // Without Data
                if (_filterDisplayMode == 3 && cl.CorpIdCodeType == PhdVariantType.String &&
                    string.IsNullOrEmpty(cl.StringValue))
                {
                    return true;
                }

                // With Data
                if (_filterDisplayMode == 2 && cl.CorpIdCodeType == PhdVariantType.Double && cl.DoubleValue > 0)
                {
                    return true;
                }

                // Without Data
                if (_filterDisplayMode == 3 && cl.CorpIdCodeType == PhdVariantType.Double && cl.DoubleValue <= 0)
                {
                    return true;
                }
            
                // With Data
                if (_filterDisplayMode == 2 && cl.CorpIdCodeType == PhdVariantType.DateTime && cl.DateValue.HasValue)
                {
                    return true;
                }

                // Without Data
                if (_filterDisplayMode == 3 && cl.CorpIdCodeType == PhdVariantType.DateTime && !cl.DateValue.HasValue)
                {
                    return true;
                }
            
                return false;
            }
            #endregion
            
            // A substring match after upper-casing both sides, so filter "ab" matches the label
            // "Lab"; the mode test that follows is the same one used for empty text.
            if (cl.CorpIdCodeLabel.ToUpper().Contains(_idCodefilterString.ToUpper()))
            {
                // All
                if (_filterDisplayMode == 1)
                {
                    return true;
                }

                // With Data
                if (_filterDisplayMode == 2 && cl.CorpIdCodeType == PhdVariantType.String &&
                    !string.IsNullOrEmpty(cl.StringValue))
                {
                    return true;
                }

                // Without Data
                if (_filterDisplayMode == 3 && cl.CorpIdCodeType == PhdVariantType.String &&
                    string.IsNullOrEmpty(cl.StringValue))
                {
                    return true;
                }

                // With Data
                if (_filterDisplayMode == 2 && cl.CorpIdCodeType == PhdVariantType.Double && cl.DoubleValue > 0)
                {
                    return true;
                }

                // Without Data
                if (_filterDisplayMode == 3 && cl.CorpIdCodeType == PhdVariantType.Double && cl.DoubleValue <= 0)
                {
                    return true;
                }
            
                // With Data
                if (_filterDisplayMode == 2 && cl.CorpIdCodeType == PhdVariantType.DateTime && cl.DateValue.HasValue)
                {
                    return true;
                }

                // Without Data
                if (_filterDisplayMode == 3 && cl.CorpIdCodeType == PhdVariantType.DateTime && !cl.DateValue.HasValue)
                {
                    return true;
                }
            }

            // Same check as for the label but against GroupLabel, so typing a group name shows
            // every entry in that group that passes the mode test.
            if (cl.GroupLabel.ToUpper().Contains(_idCodefilterString.ToUpper()))
            {
                // All
                if (_filterDisplayMode == 1)
                {
                    return true;
                }

                // With Data
                if (_filterDisplayMode == 2 && cl.CorpIdCodeType == PhdVariantType.String &&
                    !string.IsNullOrEmpty(cl.StringValue))
                {
                    return true;
                }

                // Without Data
                if (_filterDisplayMode == 3 && cl.CorpIdCodeType == PhdVariantType.String &&
                    string.IsNullOrEmpty(cl.StringValue))
                {
                    return true;
                }

                // With Data
                if (_filterDisplayMode == 2 && cl.CorpIdCodeType == PhdVariantType.Double && cl.DoubleValue > 0)
                {
                    return true;
                }

                // Without Data
                if (_filterDisplayMode == 3 && cl.CorpIdCodeType == PhdVariantType.Double && cl.DoubleValue <= 0)
                {
                    return true;
                }
            
                // With Data
                if (_filterDisplayMode == 2 && cl.CorpIdCodeType == PhdVariantType.DateTime && cl.DateValue.HasValue)
                {
                    return true;
                }

                // Without Data
                if (_filterDisplayMode == 3 && cl.CorpIdCodeType == PhdVariantType.DateTime && !cl.DateValue.HasValue)
                {
                    return true;
                }
            }
        
        
            // Here the with-data and without-data tests trim the value first, so a string of only
            // spaces counts as without data. The earlier blocks do not trim.
            if (cl.CorpIdCodeType == PhdVariantType.String && cl.StringValue != null && cl.StringValue.ToUpper()
                    .Contains(_idCodefilterString.ToUpper()))
            {
                // All
                if (_filterDisplayMode == 1)
                {
                    return true;
                }

                // With Data
                if (_filterDisplayMode == 2 && !string.IsNullOrEmpty(cl.StringValue.Trim()))
                {
                    return true;
                }

                // Without Data
                if (_filterDisplayMode == 3 && string.IsNullOrEmpty(cl.StringValue.Trim()))
                {
                    return true;
                }
            }

            if (cl.CorpIdCodeType == PhdVariantType.Double)
            {
                // The invariant culture always writes a dot as the decimal separator, so 12.5
                // becomes "12.5" and the filter "2.5" matches, while "2,5" does not.
                if (cl.DoubleValue.ToString(CultureInfo.InvariantCulture).ToUpper()
                    .Contains(_idCodefilterString.ToUpper()))
                {
                    // All
                    if (_filterDisplayMode == 1)
                    {
                        return true;
                    }

                    // With Data
                    if (_filterDisplayMode == 2 && cl.DoubleValue > 0)
                    {
                        return true;
                    }

                    // Without Data
                    if (_filterDisplayMode == 3 && cl.DoubleValue <= 0)
                    {
                        return true;
                    }
                }
                
            }

            if (cl.CorpIdCodeType == PhdVariantType.DateTime)
            {
                if (cl.DateValue.HasValue)
                {
                    // The invariant culture formats the date as month/day/year followed by the
                    // time, so the filter text must use that form to match.
                    if (cl.DateValue.Value.ToString(CultureInfo.InvariantCulture).ToUpper()
                           .Contains(_idCodefilterString.ToUpper()))
                    {
                        // All
                        if (_filterDisplayMode == 1)
                        {
                            return true;
                        }

                        // With Data
                        if (_filterDisplayMode == 2)
                        {
                            return true;
                        }

                        // Without Data
                        if (_filterDisplayMode == 3 && !cl.DateValue.HasValue)
                        {
                            return true;
                        }
                    }
                }
            }
            
            
            // No text match combined with a passing mode test was found, so the entry is hidden.
            return false;
        }

        #endregion
        #region INotifyPropertyChanged Members
        public virtual event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            // Copies the delegate to a local first, so a handler that unsubscribes between the
            // null check and the call cannot cause a null reference.
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
        public virtual void BaseChanged()
        {
            // Raises a change for every public property found by reflection, so bindings re-read
            // all of them. Re-reading IdCodesList or IdCodesView can trigger a reload.
            foreach (var pinfo in GetType().GetProperties())
            {
                RaisePropertyChanged(pinfo.Name);
            }
        }


        public void Dispose()
        {
            Dispose(true);
            // Stops the finalizer from calling Dispose(false) again after an explicit Dispose has
            // already run.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool native)
        {
            // Disposes the current list view model whether the call comes from Dispose or from the
            // finalizer.
            _idCodesList.Dispose();
        }
        #endregion
    }
}
