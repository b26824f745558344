/*
 * Wraps a CorpQualifierTypeStruc record in a change-tracking row and lists those rows in a view
 * model. Property setters write the record, raise a change notification and mark the row Change,
 * and Dirty itself is stored in the record. LoadList fetches every record through the shared
 * CorpQualifierTypeClass instance and marks each row Clean. The two Save methods write Change,
 * Insert or Delete rows back into that instance's work list and persist them with setAll or
 * setById. The view model's indexer finds rows by CorpQualifierTypeId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Utilities.Extensions;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.ViewModels
{
    public class CorpQualifierTypeCl : PhdBaseCl<CorpQualifierTypeCl>, IComparer<CorpQualifierTypeCl>, IComparable<CorpQualifierTypeCl>
    {
        /// <summary>
        /// Holds every value the properties read and write, including the Dirty status.
        /// </summary>
        private CorpQualifierTypeStruc _workStruc;
        public int CorpQualifierTypeId {
            get
            {
                return _workStruc.CorpQualifierTypeId;
            }
            set
            {
                // Only a real change notifies and marks the row. Assigning the same value leaves
                // Dirty as it was, and the other setters follow the same rule.
                if (_workStruc.CorpQualifierTypeId != value)
                {
                    _workStruc.CorpQualifierTypeId = value;
                    RaisePropertyChanged("CorpQualifierTypeId");
                    // This overwrites any earlier status, so a row marked Insert or Clean becomes
                    // Change after its first edit.
                    Dirty = RecordStatus.Change;
                }
            }
        }
        public string DisplayLabel {
            get
            {
                return _workStruc.DisplayLabel;
            }
            set
            {
                if (_workStruc.DisplayLabel != value)
                {
                    _workStruc.DisplayLabel = value;
                    RaisePropertyChanged("DisplayLabel");
                    Dirty = RecordStatus.Change;
                }
            }
        }
        public string Label {
            get
            {
                return _workStruc.Label;
            }
            set
            {
                if (_workStruc.Label != value)
                {
                    _workStruc.Label = value;
                    RaisePropertyChanged("Label");
                    Dirty = RecordStatus.Change;
                }
            }
        }
        public int DoNotDelete {
            get
            {
                return _workStruc.DoNotDelete;
            }
            set
            {
                if (_workStruc.DoNotDelete != value)
                {
                    _workStruc.DoNotDelete = value;
                    RaisePropertyChanged("DoNotDelete");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        /// <summary>
        /// Because the status lives in the record, it travels with the record through the explicit
        /// conversions below.
        /// </summary>
        public override RecordStatus Dirty
        {
            get
            {
                return _workStruc.Status;
            }

            set
            {

                _workStruc.Status = value;
            }
        }
        public CorpQualifierTypeCl() : base()
        {
            _workStruc = new CorpQualifierTypeStruc();
        }


        /// <summary>
        /// Wraps the given record in a new row. A null record throws instead of producing an empty
        /// row.
        /// </summary>
        static public explicit operator CorpQualifierTypeCl(CorpQualifierTypeStruc x)
        {
            if (x == null)
            {
                throw new InvalidOperationException();
            }

            return new CorpQualifierTypeCl {_workStruc = x };
        }

        /// <summary>
        /// Hands back the row's backing record, which is what the Save methods pass to the data
        /// layer.
        /// </summary>
        static public explicit operator CorpQualifierTypeStruc(CorpQualifierTypeCl x)
        {
            if (x == null)
            {
                throw new InvalidOperationException();
            }

            return x._workStruc;
        }



        public override void LoadList(SortableObservableCollection<CorpQualifierTypeCl> pList)
        {

                // In design mode the data layer is never touched and the list keeps its contents.
                if (IsDesignMode())
                {
                    return;
                }
                // This is paired with DecrementLoading in the finally block, so the loading count
                // drops again even when the fetch throws.
                IncrementLoading();
                try
                {
                    // The list is cleared before fetching, so a failure part-way leaves it empty
                    // or partly filled.
                    pList.Clear();
                    CorpQualifierTypeClass.CorpQualifierTypeClassInstance.getAll();
                    foreach (CorpQualifierTypeStruc x in CorpQualifierTypeClass.CorpQualifierTypeClassInstance.WorkList)
                    {
                        var t = (CorpQualifierTypeCl)x;
                        // Rows that were just loaded are marked Clean, so the Save methods skip
                        // them until they are edited.
                        t.Dirty = RecordStatus.Clean;
                        pList.Add(t);
                    }
                }
                catch (Exception ex)
                {
                    // The error is logged and swallowed, and the caller gets no exception.
                    LogCl.Instance.GuiLogError(ex, true, LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0);
                }
                finally
                {
                    DecrementLoading();
                }
            
        }

        public override void Save(SortableObservableCollection<CorpQualifierTypeCl> pList)
        {

                try
                {
                    // The loop walks backward because Delete rows are removed from pList inside
                    // it. Removing index 2 of three rows leaves indices 1 and 0, which are still
                    // to be visited, unchanged.
                    for (int i = pList.Count - 1; i >= 0; i--)
                    {
                        var item = pList[i];
                        // Clean rows are skipped. Each other row is written into the data-layer
                        // work list and setAll runs once per row, so five dirty rows mean five
                        // setAll calls.
                        if (item.Dirty != RecordStatus.Clean)
                        {
                            CorpQualifierTypeStruc wStruct = new CorpQualifierTypeStruc();
                            if (item.Dirty == RecordStatus.Change)
                            {
                                wStruct = (CorpQualifierTypeStruc)item;
                                wStruct.Status = RecordStatus.Change;
                                // A Change row replaces the matching entry through the work list's
                                // record-keyed indexer.
                                CorpQualifierTypeClass.CorpQualifierTypeClassInstance.WorkList[wStruct] = wStruct;
                            }
                            // add back so status is One
                            else if (item.Dirty == RecordStatus.Insert)
                            {
                                wStruct = (CorpQualifierTypeStruc)item;
                                wStruct.Status = RecordStatus.Insert;
                                // An Insert row is appended, not matched, so saving the same
                                // Insert row twice adds it twice.
                                CorpQualifierTypeClass.CorpQualifierTypeClassInstance.WorkList.Add(wStruct);
                            }
                            // This is a separate if rather than else-if. A Delete row skips both
                            // branches above and is handled only here.
                            if (item.Dirty == RecordStatus.Delete)
                            {
                                wStruct = (CorpQualifierTypeStruc)item;
                                wStruct.Status = RecordStatus.Delete;
                                CorpQualifierTypeClass.CorpQualifierTypeClassInstance.WorkList[wStruct] = wStruct;
                                // remove from this list, it won't be added back
                                pList.Remove(item);
                            }
                            // call setall to change status to Loaded
                            CorpQualifierTypeClass.CorpQualifierTypeClassInstance.setAll();
                        }
                
                    }
                }
                catch (Exception ex)
                {
                    // Rows handled before an exception have already been written. Later rows stay
                    // untouched, and the caller is not told.
                    LogCl.Instance.GuiLogError(ex, true, LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0);
                }
            
        }
        /// <summary>
        /// Save just one record (item) to the database
        /// </summary>
        public override void Save()
        {

                try
                {
                    // A Clean row does nothing here.
                    if (Dirty != RecordStatus.Clean)
                    {
                        CorpQualifierTypeStruc wStruct = new CorpQualifierTypeStruc();
                        if (Dirty == RecordStatus.Change)
                        {
                            wStruct = (CorpQualifierTypeStruc)this;
                            wStruct.Status = RecordStatus.Change;
                            // The record returned by setById replaces the work-list entry. The row
                            // then reads from that entry, so values the data layer set show
                            // through its properties.
                            CorpQualifierTypeClass.CorpQualifierTypeClassInstance.WorkList[wStruct] = CorpQualifierTypeClass.CorpQualifierTypeClassInstance.setById(wStruct);
                            _workStruc = CorpQualifierTypeClass.CorpQualifierTypeClassInstance.WorkList[wStruct];
                        }
                        // add back so status is One
                        else if (Dirty == RecordStatus.Insert)
                        {
                            wStruct = (CorpQualifierTypeStruc)this;
                            wStruct.Status = RecordStatus.Insert;
                            // The record that setById returned becomes this row's backing record
                            // before it is added to the work list.
                            wStruct = CorpQualifierTypeClass.CorpQualifierTypeClassInstance.setById(wStruct);
                            _workStruc = wStruct;
                            CorpQualifierTypeClass.CorpQualifierTypeClassInstance.WorkList.Add(wStruct);
                        }
                        if (Dirty == RecordStatus.Delete)
                        {
                            // Looks the struc up through this row's data.
                            wStruct = CorpQualifierTypeClass.CorpQualifierTypeClassInstance.WorkList[(CorpQualifierTypeStruc)this];
                            wStruct.Status = RecordStatus.Delete;
                // setById runs on the looked-up record first, and only its result is removed from
                // the work list. DeletedList is then cleared.
                CorpQualifierTypeClass.CorpQualifierTypeClassInstance.WorkList.Remove(CorpQualifierTypeClass.CorpQualifierTypeClassInstance.setById(wStruct));
                            CorpQualifierTypeClass.CorpQualifierTypeClassInstance.WorkList.DeletedList.Clear();
                        }
                    }
                   
                }
                catch (Exception ex)
                {
                    // As in the list Save, failures are logged rather than passed to the caller.
                    LogCl.Instance.GuiLogError(ex, true, LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0);
                }
            
        }
        /// <summary>
        /// Null sorts before any row. Otherwise rows are ordered by id, so ids 3 and 7 give a
        /// negative result.
        /// </summary>
        public int Compare(CorpQualifierTypeCl x, CorpQualifierTypeCl y)
        {
            if (x == null)
            {
                // If x is null and y is null, they're equal. 
                if (y == null)
                {
                    return 0;
                }
                // If x is null and y is not null, y is greater. 
                else
                {
                    return -1;
                }
            }
            // If x is not null...
            else
            {
                // ...and y is null, x is greater.
                if (y == null)
                
                    return 1;
            }
            // ...and y is not null, compare the values.
            return x.CorpQualifierTypeId.CompareTo(y.CorpQualifierTypeId);
        }
        public override int CompareTo(CorpQualifierTypeCl other)
        {
            // other must not be null, because it is dereferenced without the check that Compare
            // makes.
            return CorpQualifierTypeId.CompareTo(other.CorpQualifierTypeId);
        }
        /// <summary>
        /// Prime workStruc with the Unique part of the Primary Key
        /// </summary>
        /// <param name="workStruc">workStruc</param>
        /// <param name="cv">viewmodel row</param>
        public void PrimeUnique(ref CorpQualifierTypeStruc workStruc, CorpQualifierTypeCl cv)
        {

                    // Only the key id is copied, and every other field of workStruc keeps its
                    // value.
                    workStruc.CorpQualifierTypeId = cv.CorpQualifierTypeId;
                
        }
    }
    public class CorpQualifierTypeViewModel : PhdBaseViewModel<CorpQualifierTypeCl>
    {

        public CorpQualifierTypeViewModel()
        {
            // This blank row is the object Load calls LoadList on. LoadList then fills _workList.
            WorkStruct = new CorpQualifierTypeCl();
            ViewModelName = "CorpQualifierType";
        }
        public override void Load()
        {
            WorkStruct.LoadList(_workList);

        }
     
        public override CorpQualifierTypeCl this[CorpQualifierTypeCl index]
        {
            get
            {
                // A miss returns a new blank row, not null.
                CorpQualifierTypeCl retval = new CorpQualifierTypeCl();
                for (int i = 0; i < _workList.Count; i++)
                {
                    // This is a linear scan, and the first row with a matching id wins.
                    if (_workList[i].CorpQualifierTypeId == index.CorpQualifierTypeId)
                    {
                        retval = _workList[i];
                        break;
                    }
                }
                return retval;
            }

            set
            {
                // If the id is not found, the assignment does nothing.
                var pos = _workList.IndexOf(_workList.FirstOrDefault(t => t.CorpQualifierTypeId == index.CorpQualifierTypeId));
                if (pos >= 0) _workList[pos] = value;
            }

        }
    }
}
