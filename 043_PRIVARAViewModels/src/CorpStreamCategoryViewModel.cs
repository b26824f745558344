/*
 * Wraps rows of the stream category table in a bindable entity and serves them through a lazily
 * built, shared view model. Each data property setter raises a change notification and marks the
 * entity as changed, and that status is stored inside the wrapped struct. LoadList fills a UI
 * collection from the table singleton's WorkList and marks every entry clean. Save writes dirty
 * entities back into that WorkList by status and calls setAll. The view model singleton loads once
 * on first access, and Clear drops it so the next access reloads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Constants;
using static PRIVARA.Constants.LogCl;
using static PRIVARA.Constants.LogLevelEnum;
using static PRIVARA.Constants.LogSubsysEnum;
using PRIVARA.Common;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.ViewModels
{
    public class CorpStreamCategoryCl : PhdBaseCl<CorpStreamCategoryCl>, IComparer<CorpStreamCategoryCl>
    {
        /// <summary>
        /// Holds every field value together with the record status, because Dirty reads and writes
        /// this value's Status.
        /// </summary>
        private CorpStreamCategoryStruc _workStruc;

        public Int32 StreamCategoryId
        {
            get { return _workStruc.StreamCategoryId; }
            // Every assignment overwrites the status with Change, whatever it was before.
            set { _workStruc.StreamCategoryId = value;RaisePropertyChanged("StreamCategoryId");Dirty = RecordStatus.Change; }
        }

        
        public String Label
        {
            get { return _workStruc.Label; }
            set { _workStruc.Label = value;RaisePropertyChanged("Label");Dirty = RecordStatus.Change; }
        }

        
        public String Abbr
        {
            get { return _workStruc.Abbr; }
            set { _workStruc.Abbr = value;RaisePropertyChanged("Abbr");Dirty = RecordStatus.Change; }
        }

        
        public String DisplayLabel
        {
            get { return _workStruc.DisplayLabel; }
            set { _workStruc.DisplayLabel = value;RaisePropertyChanged("DisplayLabel");Dirty = RecordStatus.Change; }
        }

        
        public Int32 CorpQualifierTypeId
        {
            get { return _workStruc.CorpQualifierTypeId; }
            set { _workStruc.CorpQualifierTypeId = value;RaisePropertyChanged("CorpQualifierTypeId");Dirty = RecordStatus.Change; }
        }

        
        public Boolean DoNotDelete
        {
            get { return _workStruc.DoNotDelete; }
            set { _workStruc.DoNotDelete = value;RaisePropertyChanged("DoNotDelete");Dirty = RecordStatus.Change; }
        }

        /// <summary>
        /// Because the status lives in the wrapped value, converting the entity back carries its
        /// status into the table's WorkList.
        /// </summary>
        public override RecordStatus Dirty
        {
            get { return _workStruc.Status; }
            set { _workStruc.Status = value; }
        }

        public CorpStreamCategoryCl()
        {
            // In a designer the wrapped value keeps its default and no new one is built.
            if (IsDesignMode())
                return;
            _workStruc = new CorpStreamCategoryStruc();
        }
        /// <summary>
        /// The object initializer replaces whatever the constructor stored, so the entity wraps
        /// exactly the given value without passing through the property setters.
        /// </summary>
        public static explicit operator CorpStreamCategoryCl(CorpStreamCategoryStruc x)
        {
            return new CorpStreamCategoryCl { _workStruc = x };
        }

        public static explicit operator CorpStreamCategoryStruc(CorpStreamCategoryCl x)
        {
            return x._workStruc;
        }

        public override void LoadList(SortableObservableCollection<CorpStreamCategoryCl> pList)
        {
            // The finally block pairs this with DecLoading even when getAll throws.
            IncLoading();
            try
            {
                pList.Clear();
                // getAll refreshes the table singleton's WorkList before it is enumerated.
                CorpStreamCategoryClass.CorpStreamCategoryClassInstance.getAll();
                foreach (var t in CorpStreamCategoryClass.CorpStreamCategoryClassInstance.WorkList)
                {
                    var ent = (CorpStreamCategoryCl) t;
                    // Converted rows keep whatever status they carried, so they are forced to
                    // Clean and a following Save skips them.
                    ent.Dirty = RecordStatus.Clean;
                    pList.Add(ent);
                }
            }
            catch (Exception e)
            {
                // The error is logged and not rethrown, so pList can be left partly filled.
                LogCl.Instance.GuiLogError(e, true);
            }
            finally
            {
                DecLoading();
            }
        }

        public override void Save(SortableObservableCollection<CorpStreamCategoryCl> pList)
        {
            CorpStreamCategoryStruc t;
            // Walk list of current Ui entities backwards, so we
            // can delete easily as we go.
            try
            {
                // Removing index i shifts only later items, and those have already been visited.
                for (int i = pList.Count - 1; i >= 0; i--)
                {
                    var ent = pList[i];
                    // Clean entries also skip the setAll call at the end of the loop body.
                    if (ent.Dirty == RecordStatus.Clean)
                        continue;
                    t = (CorpStreamCategoryStruc) ent;
                    switch (ent.Dirty)
                    {
                        case RecordStatus.Change: // Update
                            t.Status = RecordStatus.Change;
                            // Changed and deleted rows are written through WorkList's indexer with
                            // t as the key, while new rows are appended.
                            CorpStreamCategoryClass.CorpStreamCategoryClassInstance.WorkList[t] = t;
                            break;
                        case RecordStatus.Insert: // New
                            t.Status = RecordStatus.Insert;
                            CorpStreamCategoryClass.CorpStreamCategoryClassInstance.WorkList.Add(t);
                            break;
                        case RecordStatus.Delete: // Delete
                            t.Status = RecordStatus.Delete;
                            CorpStreamCategoryClass.CorpStreamCategoryClassInstance.WorkList[t] = t;
                            // The entity leaves the UI list at once, while its row stays in
                            // WorkList with Delete status for setAll.
                            pList.Remove(ent);
                            break;
                    }

                    // setAll runs once per dirty entity, so three dirty entries give three calls.
                    CorpStreamCategoryClass.CorpStreamCategoryClassInstance.setAll();
                }
            }
            catch (Exception ex)
            {
                // An exception ends the walk, but entries handled before it have already been
                // passed to setAll.
                LogCl.Instance.GuiLogError(ex, true);
            }
            
        }
        public override void Save()
        {
            try
            {
                var t = (CorpStreamCategoryStruc) this;
                switch (Dirty)
                {
                    case RecordStatus.Change: // Update
                        t.Status = RecordStatus.Change;
                        CorpStreamCategoryClass.CorpStreamCategoryClassInstance.WorkList[t] = t;
                        break;
                    case RecordStatus.Insert: // New
                        t.Status = RecordStatus.Insert;
                        CorpStreamCategoryClass.CorpStreamCategoryClassInstance.WorkList.Add(t);
                        break;
                    case RecordStatus.Delete: // Delete
                        // Unlike the list overload, this reads the stored row back from WorkList,
                        // removes the value returned by setById and then empties WorkList's
                        // DeletedList.
                        t = CorpStreamCategoryClass.CorpStreamCategoryClassInstance.WorkList[t];
                        t.Status = RecordStatus.Delete;
                        CorpStreamCategoryClass.CorpStreamCategoryClassInstance.WorkList.Remove(CorpStreamCategoryClass.CorpStreamCategoryClassInstance.setById(t));
                        CorpStreamCategoryClass.CorpStreamCategoryClassInstance.WorkList.DeletedList.Clear();
                        break;
                }
                // A Clean entity matches no case and skips setAll as well.
                if (Dirty != RecordStatus.Clean)
                {
                    CorpStreamCategoryClass.CorpStreamCategoryClassInstance.setAll();
                }
            }
            catch (Exception e)
            {
                LogCl.Instance.GuiLogError(e, true);
            }
        }
        /// <summary>
        /// Nulls sort first: (null, null) gives 0 and (null, a) gives -1. Otherwise the order
        /// follows StreamCategoryId, so ids 3 and 7 give a negative result.
        /// </summary>
        public int Compare(CorpStreamCategoryCl x, CorpStreamCategoryCl y)
        {
            if (x is null)
                return y is null ? 0 : -1;
            return y is null ? 1 : x.StreamCategoryId.CompareTo(y.StreamCategoryId);
        }
        public override int CompareTo(CorpStreamCategoryCl other)
        {
			// For non-null values this gives the same order as Compare.
			return StreamCategoryId.CompareTo(other.StreamCategoryId);
        }
    }

    public class CorpStreamCategoryViewModel : PhdBaseViewModel<CorpStreamCategoryCl>
    {
        private static readonly object StopLock = new object();
        /// <summary>
        /// volatile together with the lock gives double-checked lazy creation.
        /// </summary>
        private static volatile CorpStreamCategoryViewModel _csVm;
        public static CorpStreamCategoryViewModel Instance {
            get
            {
                if (_csVm != null) return _csVm;
                lock (StopLock)
                {
                    if (_csVm != null) return _csVm;
                    var model = new CorpStreamCategoryViewModel();
                    // _csVm is assigned only after loading and positioning finish, so a thread
                    // passing the unlocked check never sees a half-built model.
                    model.Load();
                    model.WorkList.MoveCurrentToFirst();
                    _csVm = model;
                }

                return _csVm;
            }
        }
        
        public static void Clear()
        {
            // After disposal the field is nulled, so the next Instance access builds and loads a
            // fresh model.
            _csVm?.Dispose(true);
            _csVm = null;
        }

        public CorpStreamCategoryViewModel()
        {
            // WorkStruct starts as a blank entity.
            WorkStruct = new CorpStreamCategoryCl();
            ViewModelName = "CorpStreamCategory";
        }

        public override CorpStreamCategoryCl this[CorpStreamCategoryCl index]
        {
            get
            {
                var found = new CorpStreamCategoryCl();
                // Returns the first entity with the same id. With no match it returns a new blank
                // entity rather than null, so asking for id 42 when none exists gives a fresh
                // CorpStreamCategoryCl.
                foreach (var q in _workList.Where(t =>  t.StreamCategoryId == index.StreamCategoryId))
                {
                    found = q;
                    break;
                }
                return found;
            }
            set
            {
                // With no match FirstOrDefault yields null, IndexOf then gives -1, and nothing is
                // stored.
                var pos = _workList.IndexOf(_workList.FirstOrDefault(t => t.StreamCategoryId == index.StreamCategoryId));
                if (pos >= 0) _workList[pos] = value;
            }
        }

   }
}
