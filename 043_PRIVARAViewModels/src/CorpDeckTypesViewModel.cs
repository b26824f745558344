/*
 * Wraps each deck-type record struct in a bindable CorpDeckTypesCl and serves the whole set
 * through a lazily built singleton view model. Property setters write straight into the wrapped
 * struct, raise change notification and mark the record Change. The record status itself lives in
 * the struct's Status field. LoadList copies every struct from the shared CorpDeckTypesClass work
 * list into an observable collection as Clean rows. The two Save overloads push dirty records back
 * into that work list by their status and then call setAll or setById, and the view model finds
 * rows by CorpDeckTypesId, loading its list once when the singleton is first requested.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Projects;
using PRIVARA.Utilities;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// Record wrapper; Compare, CompareTo and the view model's indexer all identify a record by
    /// CorpDeckTypesId alone.
    /// </summary>
    public class CorpDeckTypesCl : PhdBaseCl<CorpDeckTypesCl>, System.Collections.Generic.IComparer<CorpDeckTypesCl>, System.IComparable<CorpDeckTypesCl>
    {
        /// <summary>
        /// Backing struct holding every field plus the record status; the parameterless constructor
        /// leaves it at its default, so loaded records come from the explicit conversion from
        /// CorpDeckTypesStruc.
        /// </summary>
        private CorpDeckTypesStruc _workStruc;

        #region Element Properties
        //  Generated Property
        public int CorpDeckTypesId
        {
            get { return _workStruc.CorpDeckTypesId; }
            set
            {
                // Only a real change raises PropertyChanged and marks the record Change; assigning
                // the current value leaves Dirty as it was.
                if (_workStruc.CorpDeckTypesId != value)
                {
                    _workStruc.CorpDeckTypesId = value;
                    RaisePropertyChanged("CorpDeckTypesId");
                    Dirty = RecordStatus.Change;
                }
            }
        }
        //  Generated Property
        public int CorpQualifierTypeId
        {
            get { return _workStruc.CorpQualifierTypeId; }
            set
            {
                if (_workStruc.CorpQualifierTypeId != value)
                {
                    _workStruc.CorpQualifierTypeId = value;
                    RaisePropertyChanged("CorpQualifierTypeId");
                    Dirty = RecordStatus.Change;
                }
            }
        }
        //  Generated Property
        public string DisplayLabel
        {
            get { return _workStruc.DisplayLabel; }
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
        //  Generated Property
        public string Abbr
        {
            get { return _workStruc.Abbr; }
            set
            {
                if (_workStruc.Abbr != value)
                {
                    _workStruc.Abbr = value;
                    RaisePropertyChanged("Abbr");
                    Dirty = RecordStatus.Change;
                }
            }
        }
        //  Generated Property
        public string Label
        {
            get { return _workStruc.Label; }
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
        //  Generated Property
        public bool DoNotDelete
        {
            get { return _workStruc.DoNotDelete; }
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


        #endregion

        /// <summary>
        /// Status is kept inside the struct, so converting the record to CorpDeckTypesStruc carries
        /// its pending Insert, Change or Delete state along with the data.
        /// </summary>
        public override RecordStatus Dirty
        {
            get { return _workStruc.Status; }
            set { _workStruc.Status = value; }
        }

        #region Constructors/Destructors

        public CorpDeckTypesCl()
        {
        }

        /// <summary>
        /// Wraps the given struct as the backing field; a null struct throws instead of producing a
        /// wrapper with nothing behind it.
        /// </summary>
        public static explicit operator CorpDeckTypesCl(CorpDeckTypesStruc x)
        {
            if (x == null)
                throw new InvalidOperationException();

            return new CorpDeckTypesCl { _workStruc = x };
        }

        /// <summary>
        /// Hands back the backing struct, which is what the Save methods pass to the work list and
        /// to setById.
        /// </summary>
        public static explicit operator CorpDeckTypesStruc(CorpDeckTypesCl x)
        {
            if (x == null)
                throw new InvalidOperationException();

            return x._workStruc;
        }

        #endregion

        #region Interface methods

        public override void LoadList(SortableObservableCollection<CorpDeckTypesCl> pList)
        {
            // In the designer nothing is fetched and pList is left untouched.
            if (IsDesignMode())
                return;

            // Paired with DecrementLoading in the finally block so a failure during the fetch
            // still balances the count.
            IncrementLoading();
            try
            {
                pList.Clear();
                // getAll fills the shared WorkList that the loop then reads; anything pList held
                // before has already been discarded.
                CorpDeckTypesClass.CorpDeckTypesClassInstance.getAll();

                foreach (var cs in CorpDeckTypesClass.CorpDeckTypesClassInstance.WorkList)
                {
                    CorpDeckTypesCl c = (CorpDeckTypesCl)cs;
                    // Freshly loaded rows are marked Clean so a later Save skips them until a
                    // property setter changes them.
                    c.Dirty = RecordStatus.Clean;
                    pList.Add(c);
                }
            }
            catch (Exception e)
            {
                // Errors are logged, not rethrown; pList keeps whatever rows were added before the
                // failure.
                PRIVARA.Constants.LogCl.Instance.GuiLogError(e);
            }
            finally
            {
                DecrementLoading();
            }
        }

        public override void Save(SortableObservableCollection<CorpDeckTypesCl> pList)
        {
            try
            {
                // Walks backwards because Delete rows are removed from pList inside the loop;
                // removing index i never shifts the indices still to be visited.
                for (int i = pList.Count - 1; i >= 0; i--)
                {
                    CorpDeckTypesCl c = pList[i];
                    if (c.Dirty != RecordStatus.Clean)
                    {
                        CorpDeckTypesStruc cs = new CorpDeckTypesStruc();
                        cs = (CorpDeckTypesStruc)c;
                        // Change replaces the work-list entry matched by cs with this wrapper's
                        // struct, stamped Change.
                        if (c.Dirty == RecordStatus.Change)
                        {
                            cs = CorpDeckTypesClass.CorpDeckTypesClassInstance.WorkList[cs];
                            cs = (CorpDeckTypesStruc)c;
                            cs.Status = RecordStatus.Change;
                            CorpDeckTypesClass.CorpDeckTypesClassInstance.WorkList[cs] = cs;
                        }
                        else if (c.Dirty == RecordStatus.Insert)
                        {
                            // Insert appends a new entry to the work list rather than replacing
                            // one.
                            cs = (CorpDeckTypesStruc)c;
                            cs.Status = RecordStatus.Insert;
                            CorpDeckTypesClass.CorpDeckTypesClassInstance.WorkList.Add(cs);
                        }

                        // Delete keeps the entry in the work list, stamped Delete, and drops the
                        // wrapper from the visible list.
                        if (c.Dirty == RecordStatus.Delete)
                        {
                            cs = (CorpDeckTypesStruc)c;
                            cs.Status = RecordStatus.Delete;
                            CorpDeckTypesClass.CorpDeckTypesClassInstance.WorkList[cs] = cs;
                            pList.Remove(c);
                        }

                        // setAll runs once per dirty record, inside the loop, after that record's
                        // status has been written to the work list.
                        CorpDeckTypesClass.CorpDeckTypesClassInstance.setAll();

                    }
                }
            }
            catch (Exception e)
            {
                PRIVARA.Constants.LogCl.Instance.GuiLogError(e);
            }
        }

        public override void Save()
        {
            try
            {
                // A Clean record makes Save do nothing.
                if (Dirty != RecordStatus.Clean)
                {
                    CorpDeckTypesStruc cs = new CorpDeckTypesStruc();

                    if (Dirty == RecordStatus.Change)
                    {
                        cs = (CorpDeckTypesStruc)this;
                        cs.Status = RecordStatus.Change;
                        // setById's result replaces the matching work-list entry and then becomes
                        // this wrapper's backing struct, so later edits act on what setById
                        // returned.
                        CorpDeckTypesClass.CorpDeckTypesClassInstance.WorkList[cs] = (CorpDeckTypesClass.CorpDeckTypesClassInstance.setById(cs));
                        _workStruc = CorpDeckTypesClass.CorpDeckTypesClassInstance.WorkList[cs];
                    }
                    else if (Dirty == RecordStatus.Insert)
                    {
                        cs = (CorpDeckTypesStruc)this;
                        cs.Status = RecordStatus.Insert;
                        // The struct returned by setById, not the one passed in, becomes the
                        // backing struct and is added to the work list.
                        cs = CorpDeckTypesClass.CorpDeckTypesClassInstance.setById(cs);
                        _workStruc = cs;
                        CorpDeckTypesClass.CorpDeckTypesClassInstance.WorkList.Add(cs);
                    }

                    if (Dirty == RecordStatus.Delete)
                    {
                        // Looks up the work-list entry matching this record, marks it Delete,
                        // removes the struct setById returns for it, then empties DeletedList.
                        cs = CorpDeckTypesClass.CorpDeckTypesClassInstance.WorkList[(CorpDeckTypesStruc)this];
                        cs.Status = RecordStatus.Delete;
                        CorpDeckTypesClass.CorpDeckTypesClassInstance.WorkList.Remove(CorpDeckTypesClass.CorpDeckTypesClassInstance.setById(cs));
                        CorpDeckTypesClass.CorpDeckTypesClassInstance.WorkList.DeletedList.Clear();
                    }
                }
            }
            catch (Exception e)
            {
                PRIVARA.Constants.LogCl.Instance.GuiLogError(e);
            }
        }
        #endregion

        /// <summary>
        /// Nulls sort first: two nulls are equal, null against a record gives -1, a record against
        /// null gives 1; otherwise ids decide, e.g. ids 3 and 7 give a negative result.
        /// </summary>
        public int Compare(CorpDeckTypesCl x, CorpDeckTypesCl y)
        {
            if (x == null)
            {
                if (y == null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                if (y == null)
                {
                    return 1;
                }
                else
                {
                    int nRet;
                    nRet = x.CorpDeckTypesId.CompareTo(y.CorpDeckTypesId);
                    return nRet;
                }
            }
        }

        public override int CompareTo(CorpDeckTypesCl other)
        {
            // Unlike Compare there is no null handling, so other must be non-null.
            return CorpDeckTypesId.CompareTo(other.CorpDeckTypesId);
        }

        public void PrimeUnique(ref CorpDeckTypesStruc workStruc, CorpDeckTypesCl cv)
        {
            // Only the key, CorpDeckTypesId, is copied from cv into the caller's struct.
            workStruc.CorpDeckTypesId = cv.CorpDeckTypesId;

        }

    }
    /// <summary>
    /// Singleton view model over the CorpDeckTypesCl list; Instance gives the shared, already
    /// loaded copy.
    /// </summary>
    public class CorpDeckTypesViewModel : PhdBaseViewModel<CorpDeckTypesCl>
    {
        //  Always Singleton

        #region Constructors/Destructors

        public CorpDeckTypesViewModel()
        {
            // WorkStruct is a placeholder record used to reach the instance method LoadList; it is
            // not added to the list.
            WorkStruct = new CorpDeckTypesCl();
            ViewModelName = "CorpDeckTypes";
        }
        #endregion

        #region IphDataDict methods
        public override void Load()
        {
            // LoadList clears the list first, so Load replaces its contents with freshly fetched
            // rows.
            WorkStruct.LoadList(_workList);
        }

        public override CorpDeckTypesCl this[CorpDeckTypesCl index]
        {
            get
            {
                //  Get the value based on the id of the pass struc.
                CorpDeckTypesCl c = new CorpDeckTypesCl();
                // Linear scan where the first row with a matching id wins; when none matches, a
                // new empty CorpDeckTypesCl is returned instead of null.
                for (int i = 0; i < _workList.Count; i++)
                    if (_workList[i].CorpDeckTypesId == index.CorpDeckTypesId)
                    {
                        c = _workList[i];
                        break;
                    }
                return c;
            }
            set
            {
                // With no matching id FirstOrDefault gives null, IndexOf finds no entry and
                // returns -1, and the assignment is skipped, so the setter never adds rows.
                var pos = _workList.IndexOf(_workList.FirstOrDefault(t => t.CorpDeckTypesId == index.CorpDeckTypesId));
                if (pos >= 0) _workList[pos] = value;
            }
        }

        #endregion

        //  Singleton
        private static volatile CorpDeckTypesViewModel _csVm;

        /// <summary>
        /// Guards first construction; together with the volatile field it lets the double-checked
        /// lock in Instance build only one view model.
        /// </summary>
        private static object StopLock = new object();

        public static CorpDeckTypesViewModel Instance
        {
            get
            {
                if (_csVm == null)
                {
                    lock (StopLock)
                    {
                        if (_csVm == null)
                        {
                            // The list is loaded before the instance is published to _csVm, so
                            // other threads never pick up a view model whose list has not been
                            // filled yet.
                            var vm = new CorpDeckTypesViewModel();
                            vm.WorkStruct.LoadList(vm.WorkList);
                            _csVm = vm;
                        }
                    }
                }
                return _csVm;
            }
        }

        public static void Clear()
        {
            // Disposes the current instance and forgets it; the next Instance access builds and
            // loads a fresh one.
            _csVm?.Dispose(true);
            _csVm = null;
        }
    }

}
