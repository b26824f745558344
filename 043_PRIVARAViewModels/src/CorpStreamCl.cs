/*
 * Wraps one corporate stream record so the UI can edit it, and saves edits as soon as they are
 * made. Each property setter writes into the wrapped record, raises PropertyChanged and sets Dirty
 * to Change. The Dirty setter then calls Save() and fires the Streams.Updated event, but only when
 * TypeLabel is non-null. Label and Abbr are first passed through CorpStreamViewModel.Instance,
 * which decides the value actually stored. LoadList and Save(pList) move whole lists between the
 * UI collection and the shared CorpStreamClass work list; the single-item Save() also updates that
 * work list and then reloads its record with setById.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.EventManager;
using Caliburn.Micro;
using PRIVARA.Common;
using Events = PRIVARA.Common.Events;
using PRIVARA.Utilities.Extensions;
using System.Data.SqlClient;
using System.Windows;
using System.ComponentModel;



using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Utilities.Extensions;
using PRIVARA.Common;
using PRIVARA.Constants;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// Instances order by StreamId in two ways: through IComparer.Compare, which also accepts
    /// nulls, and through CompareTo.
    /// </summary>
    public class CorpStreamCl : PhdBaseCl<CorpStreamCl>, IComparer<CorpStreamCl>
    {
        /// <summary>
        /// Backing record for every property, and its Status field doubles as the Dirty state. The
        /// parameterless constructor leaves it null in design mode.
        /// </summary>
        private CorpStreamStruc _workStruc;
        /// <summary>
        /// Holds the last Streams result and is overwritten on every read of Streams.
        /// </summary>
        private List<CorpStreamCl> _streams;

        public int StreamId
        {
            get { return _workStruc.StreamId; }
            set
            {
                _workStruc.StreamId = value;
                RaisePropertyChanged("StreamId");
                Dirty = RecordStatus.Change;
            }
        }
        public string Label
        {
            get { return _workStruc.Label; }
            set
            {
                string userValue = value ?? string.Empty;
                string temp;
                // Null is treated as an empty string. Assigning the current label again returns
                // early, so no save or event happens.
                if (userValue == _workStruc.Label) return;
                // GetUniquelabel decides the stored value from the requested and current labels.
                // When it returns the current label, the set is dropped with no notification or
                // save.
                temp = CorpStreamViewModel.Instance.GetUniquelabel(userValue, _workStruc.Label);
                if (temp != _workStruc.Label)
                {
                    _workStruc.Label = temp;     
                    RaisePropertyChanged("Label");
                    Dirty = RecordStatus.Change;
                }
            }
        }
        public string Abbr
        {
            get
            {
                return _workStruc.Abbr;
            }
            set
            {
                string userValue = value ?? string.Empty;
                string temp;
                // Same pattern as Label: null becomes empty, and the stored value is whatever
                // GetUniqueAbbr returns.
                if (userValue == _workStruc.Abbr) return;
                temp = CorpStreamViewModel.Instance.GetUniqueAbbr(userValue, _workStruc.Abbr);
                if (temp != _workStruc.Abbr)
                {
                    _workStruc.Abbr = temp;
                    RaisePropertyChanged("Abbr");
                    Dirty = RecordStatus.Change;
                }
            }  
        }
        public Ownership_InterestEnum NetInterest
        {
            get
            {
                // The stored int is mapped back to the enum by scanning its defined values. A
                // number with no matching member falls through to Own_WI instead of producing an
                // undefined enum value.
                foreach (var item in Enum.GetValues(typeof(Ownership_InterestEnum)))
                {
                    if ((int)item == _workStruc.NetInterest)
                        return (Ownership_InterestEnum)item;
                }
                return Ownership_InterestEnum.Own_WI;
            }
            set
            {
                // Every set rewrites ECLInterest and replaces any value assigned to it earlier.
                _workStruc.NetInterest = (int)value;

                //We need to auto-set the Escalation interest here
                _workStruc.ECLInterest = (_workStruc.NetInterest == (int)Ownership_InterestEnum.Own_Ri ? 4 : 1);

                RaisePropertyChanged("NetInterest");
                Dirty = RecordStatus.Change;
            }
        } 
        public int InputInterest 
        {
            get { return _workStruc.InputInterest; } 
            set
            {
                _workStruc.InputInterest = value;
                RaisePropertyChanged("InputInterest");
                Dirty = RecordStatus.Change;
            }
        }
        public int InputStream 
        {
            get { return _workStruc.InputStream; } 
            set
            {
                _workStruc.InputStream = value;
                RaisePropertyChanged("InputStream");
                Dirty = RecordStatus.Change;
            }
        }
        /// <summary>
        /// Rebuilt from the view model's WorkList on every get, so each read reflects the list's
        /// current order.
        /// </summary>
        public List<CorpStreamCl> Streams                 
        {
            get
            {
                _streams = BuildStreams(); 
                return _streams;            
            }
        }
        public int StreamCategoryId 
        {
            get { return _workStruc.StreamCategoryId; } 
            set
            {
                _workStruc.StreamCategoryId = value;
                RaisePropertyChanged("StreamCategoryId");
                Dirty = RecordStatus.Change;
            }
        }
        public int DoNotDelete 
        {
            get { return _workStruc.DoNotDelete; } 
            set
            {
                _workStruc.DoNotDelete = value;
                RaisePropertyChanged("DoNotDelete");
                Dirty = RecordStatus.Change;
            }
        }
        public string TypeLabel 
        {
            get { return _workStruc.TypeLabel; } 
            set
            {
                _workStruc.TypeLabel = value;
                RaisePropertyChanged("TypeLabel");
                Dirty = RecordStatus.Change;
            }
        }
        /// <summary>
        /// Both the getter and the setter go through the record's Status. So LoadList marking items
        /// Clean does not save, while Change saves at once.
        /// </summary>
        public override RecordStatus Dirty
        {
            get { return _workStruc.Status; }
            set
            {
                _workStruc.Status = value;

                // A null TypeLabel suppresses the immediate save and event. Insert and Delete
                // statuses are stored here and acted on only when Save() or Save(pList) runs.
                if(_workStruc.TypeLabel != null && _workStruc.Status == RecordStatus.Change)
                {
                    Save();

                    EventMgr.Fire(Events.EventList.Streams.Updated, this,
                        new PhdEventArgs<CorpStreamCl>("Stream Updated", this));
                }
            }
        }
        public bool AnnualSum
        {
            get
            {
                return _workStruc.AnnualSum;
            }
            set
            {
                _workStruc.AnnualSum = value;
                RaisePropertyChanged("AnnualSum");
                Dirty = RecordStatus.Change;
            }
        }
        #region Constructors
        public CorpStreamCl()
        {
            // Outside design mode the record starts new; in the designer no record is created.
            if (!(IsDesignMode()))
            {
                _workStruc = new CorpStreamStruc();
            }
        }
        /// <summary>
        /// Fields are set on the record directly. This bypasses the uniqueness lookups, the
        /// notifications and the auto-save in Dirty.
        /// </summary>
        public CorpStreamCl(int streamId, string label, string abbr)
        {
            _workStruc = new CorpStreamStruc()
            {
                StreamId = streamId,
                Label = label, 
                Abbr = abbr               
            };
        }

        #endregion
        /// <summary>
        /// Returns item 0 of the view model's WorkList, then items 1 up to but not including this
        /// stream's index. Example: at index 3 the result is items 0, 1 and 2. At index 0, or at -1
        /// when this stream is not in the list, only item 0 is returned. An empty WorkList gives an
        /// empty list.
        /// </summary>
        private List<CorpStreamCl> BuildStreams()
        {
            List<CorpStreamCl> list = new List<CorpStreamCl>();
            if (CorpStreamViewModel.Instance.WorkList.Any())
            {
                list.Add((CorpStreamCl)CorpStreamViewModel.Instance.WorkList.GetItemAt(0));

                int idx = CorpStreamViewModel.Instance.WorkList.IndexOf(this);
                if (idx > 0)
                {
                    for (int i = 1; i < idx; i++)
                    {
                        list.Add((CorpStreamCl)CorpStreamViewModel.Instance.WorkList.GetItemAt(i));
                    }
                }
            }

            return list;
        }
        #region Type Changing

        /// <summary>
        /// Wraps x through an object initializer. The parameterless constructor runs first, so
        /// outside design mode the new record it creates is replaced by x.
        /// </summary>
        public static explicit operator CorpStreamCl(CorpStreamStruc x)
        {
            return new CorpStreamCl
            {
                _workStruc = x,
            };
        }
        /// <summary>
        /// Returns the wrapped record itself; Save(pList) uses this to push each item's record into
        /// the shared work list.
        /// </summary>
        public static explicit operator CorpStreamStruc(CorpStreamCl x)
        {
            return x._workStruc;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Replaces pList's contents with what getAll loads into the shared CorpStreamClass work
        /// list. Inc/DecLoading bracket the work, and the finally block also runs after the early
        /// return.
        /// </summary>
        public override void LoadList(SortableObservableCollection<CorpStreamCl> pList)
        {
            IncLoading();
            try
            {
                pList.Clear();
                // Both lists are cleared before the reload, so rows are not duplicated. If getAll
                // throws, the error is only logged and pList stays empty.
                CorpStreamClass.CorpStreamClassInstance.WorkList.ClearList();

                CorpStreamClass.CorpStreamClassInstance.getAll();

                IEnumerable<CorpStreamCl> tempList = from workClass in CorpStreamClass.CorpStreamClassInstance.WorkList
                                                          select (CorpStreamCl)workClass;
                foreach (CorpStreamCl item in tempList)
                {
                    // Setting Clean through the Dirty setter records the status without saving,
                    // because the save fires only for Change.
                    item.Dirty = RecordStatus.Clean;
                    pList.Add(item);
                }
                // Sorted by StreamId ascending, whatever order getAll produced.
                pList.Sort(s => s.StreamId, ListSortDirection.Ascending);

                return;
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex);
            }
            finally
            {
                DecLoading();
            }
        }
        /// <summary>
        /// Pushes each non-Clean item into the shared work list and calls setAll after each one. An
        /// exception is logged and skips all remaining items.
        /// </summary>
        public override void Save(SortableObservableCollection<CorpStreamCl> pList)
        {
            try
            {
                // Walks backwards so that removing a deleted item from pList does not shift the
                // indexes still to be visited.
                for (int i = (pList.Count - 1); i >= 0; --i)
                {
                    CorpStreamCl item = pList[i];
                    if (item.Dirty != RecordStatus.Clean)
                    {
                        CorpStreamStruc tempStruct = (CorpStreamStruc)item;
                        switch (item.Dirty)
                        {
                            case RecordStatus.Change:
                                tempStruct.Status = RecordStatus.Change;
                                // Change and Delete overwrite the matching entry through the work
                                // list's indexer, which is keyed by the record; Insert appends it
                                // instead.
                                CorpStreamClass.CorpStreamClassInstance.WorkList[tempStruct] = tempStruct;
                                break;
                            case RecordStatus.Insert:
                                tempStruct.Status = RecordStatus.Insert;
                                CorpStreamClass.CorpStreamClassInstance.WorkList.Add(tempStruct);
                                break;
                            case RecordStatus.Delete:
                                tempStruct.Status = RecordStatus.Delete;
                                CorpStreamClass.CorpStreamClassInstance.WorkList[tempStruct] = tempStruct;
                                // A deleted item leaves the UI list only after its record has been
                                // marked Delete in the work list.
                                pList.Remove(item);
                                break;
                        }
                        CorpStreamClass.CorpStreamClassInstance.setAll();
                    }
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex);
            }
        }
        /// <summary>
        /// Persists this one record. Insert adds it to the shared work list and Delete removes it,
        /// both before setById runs; for Change only the setById step applies.
        /// </summary>
        public override void Save()
        {
            try
            {
                switch (Dirty)
                {
                    case RecordStatus.Insert:
                        _workStruc.Status = RecordStatus.Insert;
                        CorpStreamClass.CorpStreamClassInstance.WorkList.Add(_workStruc);
                        break;
                    case RecordStatus.Delete:
                        _workStruc.Status = RecordStatus.Delete;
                        CorpStreamClass.CorpStreamClassInstance.WorkList.Remove(CorpStreamClass.CorpStreamClassInstance.setById(_workStruc));
                        CorpStreamClass.CorpStreamClassInstance.WorkList.DeletedList.Clear();
                        break;
                }

                if(Dirty != RecordStatus.Clean)
                {
                    // setById's result replaces the wrapped record for any non-Clean status;
                    // BaseChanged is skipped for deletes.
                    _workStruc = CorpStreamClass.CorpStreamClassInstance.setById(_workStruc);
                    if(Dirty != RecordStatus.Delete)
                    {
                        BaseChanged();
                    }
                }
            }
            catch (Exception ex)
            {
                // A foreign-key conflict from the database is recognised by its message text and
                // shown as a warning that the stream is in use; any other error is logged.
                if (ex.Message.Contains("The DELETE statement conflicted with the REFERENCE constraint"))
                {
                    Classes.DialogService.Instance.ShowMessage("The stream is in use and cannot be deleted.",
                        "Stream In Use", false, null, null, Classes.PrivaraMessageBoxModes.Warning, null);
                }
                else
                {
                    LogCl.Instance.GuiLogError(ex);
                }
            }
        }

        #region IComparable
        /// <summary>
        /// Null sorts before any stream, and two nulls compare equal; otherwise StreamId decides.
        /// Example: Compare(null, s) is -1 and Compare(s, null) is 1.
        /// </summary>
        public int Compare(CorpStreamCl x, CorpStreamCl y)
        {
            if (x != null)
            {
                if (y != null)
                {
                    return x.StreamId.CompareTo(y.StreamId);
                }
                return 1;
            }
            if (y != null)
            {
                return -1;
            }
            return 0;
        }

        public override int CompareTo(CorpStreamCl other)
        {
            return StreamId.CompareTo(other.StreamId);
        }

        #endregion
        #endregion
    }
}
