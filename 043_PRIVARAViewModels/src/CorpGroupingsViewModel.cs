/*
 * Wraps grouping records, an enum id and a label, in bindable CorpGroupingsCl objects and serves
 * them through a lazily created, preloaded singleton view model. Setters write into the wrapped
 * struct and mark it Change. The struct's Status field holds the record state, and a wrapper built
 * outside the designer starts as Insert. LoadList copies the shared CorpGroupingsClass work list
 * into an observable collection as Clean rows, while the two Save methods push Insert, Change or
 * Delete records back through WorkList, setById and setAll, and the view model finds rows by
 * CorpGroupingsId and maps a label back to its numeric id.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Serialization;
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
    /// Ordering uses CorpGroupingsId, an enum, so rows sort by its underlying numeric value.
    /// </summary>
    public class CorpGroupingsCl : PhdBaseCl<CorpGroupingsCl>, System.Collections.Generic.IComparer<CorpGroupingsCl>
    {
        
        private CorpGroupingsStruc _workStruc;
        #region Element Properties
        //  Generated Property
        # region Wrappers for Structure Properties

        public GroupTablesEnum CorpGroupingsId
        {
            get { return _workStruc.CorpGroupingsId; }
            set
            {
                // Setting the same value again neither notifies nor marks the record Change.
                if (_workStruc.CorpGroupingsId != value)
                {
                    _workStruc.CorpGroupingsId = value;
                    RaisePropertyChanged("CorpGroupingsId");
                    Dirty = RecordStatus.Change;
                   
                }
            }
        }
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

        #endregion Wrappers for Structure Properties

        #endregion
        /// <summary>
        /// Record state is stored in the struct's Status, so it travels with the struct when it is
        /// converted.
        /// </summary>
        public override RecordStatus Dirty
        {
            get { return _workStruc.Status; }
            set { _workStruc.Status = value; }
        }

        #region Constructors/Destructors
        public CorpGroupingsCl()
        {
            // Outside the designer a new wrapper starts as an unsaved Insert with an empty label,
            // so saving it adds it rather than updating an entry.
            if (!IsDesignMode())
            {
                _workStruc = new CorpGroupingsStruc { Label = string.Empty, Status = RecordStatus.Insert };
                
            }
        }

        public static explicit operator CorpGroupingsCl(CorpGroupingsStruc x)
        {
            if (x == null)
                throw new InvalidOperationException();

            // Wraps the given struct as the backing field; a null struct throws.
            return new CorpGroupingsCl{ _workStruc = x };
        }

        public static explicit operator CorpGroupingsStruc(CorpGroupingsCl x)
        {
            if (x == null)
                throw new InvalidOperationException();

            return x._workStruc;
            
        }
        #endregion

        #region Interface methods
        public override void LoadList(SortableObservableCollection<CorpGroupingsCl> pList)
        {
            // IncLoading and DecLoading bracket the fetch, with the decrement in finally so an
            // exception still balances them.
            IncLoading();
            try
            {
                pList.Clear();
                CorpGroupingsClass.CorpGroupingsClassInstance.getAll();
                foreach (CorpGroupingsStruc cs in CorpGroupingsClass.CorpGroupingsClassInstance.WorkList)
                {
                    CorpGroupingsCl c = (CorpGroupingsCl)cs;
                    
                    // Loaded rows are Clean, so Save ignores them until a setter marks them.
                    c.Dirty = RecordStatus.Clean;
                    pList.Add(c);
                }
            }
            catch (Exception e)
            {
                // Failures are logged and swallowed; pList may then hold a partial load.
                PRIVARA.Constants.LogCl.Instance.GuiLogError(e);
            }
            finally
            {
                DecLoading();
            }
        }

        public override void Save(SortableObservableCollection<CorpGroupingsCl> pList)
        {
            try
            {
               
                // Iterates from the end so removing a Delete row from pList does not skip the row
                // after it.
                for (int i = pList.Count - 1; i >= 0; i--)
                {
                    CorpGroupingsCl c = pList[i];
                    if (c.Dirty != RecordStatus.Clean)
                    {
                        var cs = (CorpGroupingsStruc)c;
                       
                        // Insert adds the struct to the work list and Delete only drops the
                        // wrapper from pList; a Change row goes straight on to setAll.
                        switch (c.Dirty)
                        {
                            case RecordStatus.Insert:
                                CorpGroupingsClass.CorpGroupingsClassInstance.WorkList.Add(cs);
                                break;


                            case RecordStatus.Delete:
                                pList.Remove(c);
                                    break;



                        }
                        // setAll is called once for each dirty row, after that row's case is
                        // handled.
                        CorpGroupingsClass.CorpGroupingsClassInstance.setAll();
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
                // The backing struct is what setById receives in each of the three cases.
                CorpGroupingsStruc cs = (CorpGroupingsStruc)this;

                switch (Dirty)
                {
                    case RecordStatus.Change:
                        // Change replaces the matching work-list entry with the struct setById
                        // returns.
                        CorpGroupingsClass.CorpGroupingsClassInstance.WorkList[cs] = (CorpGroupingsClass.CorpGroupingsClassInstance.setById(cs));
                        break;
                    case RecordStatus.Insert:
                        // Insert adds setById's result, not the struct passed in, to the work
                        // list.
                        CorpGroupingsClass.CorpGroupingsClassInstance.WorkList.Add(CorpGroupingsClass.CorpGroupingsClassInstance.setById(cs));
                        break;
                    case RecordStatus.Delete:
                        // Delete removes setById's result from the work list and then empties
                        // DeletedList.
                        CorpGroupingsClass.CorpGroupingsClassInstance.WorkList.Remove(CorpGroupingsClass.CorpGroupingsClassInstance.setById(cs));
                        CorpGroupingsClass.CorpGroupingsClassInstance.WorkList.DeletedList.Clear();
                        break;

                }

                // setAll follows whichever case ran; a Clean record skips both steps.
                if (Dirty != RecordStatus.Clean)
                {

                    CorpGroupingsClass.CorpGroupingsClassInstance.setAll();
                }
            }
            catch (Exception e)
            {
                PRIVARA.Constants.LogCl.Instance.GuiLogError(e);
            }
        }
        #endregion
        #region IComparer<CorpGroupingsCl> Members

        /// <summary>
        /// Null ordering: null comes before any record and two nulls are equal; otherwise the enum
        /// ids compare, so the lower underlying value comes first.
        /// </summary>
        public int Compare(CorpGroupingsCl x, CorpGroupingsCl y)
        {
            if (x != null)
            {
                if (y != null)
                {
                    return x.CorpGroupingsId.CompareTo(y.CorpGroupingsId);
                }
                else
                    return 1;
            }
            else
            {
                if (y != null)
                    return -1;
            }
            return 0;
        }

        #endregion

        #region IComparable<CorpGroupingsCl> Members

        public override int CompareTo(CorpGroupingsCl other)
        {
            // other must not be null, as it is dereferenced without a check.
            return CorpGroupingsId.CompareTo(other.CorpGroupingsId);
        }

        #endregion

        /// <summary>
        /// Copies the unique key of cv into workStruc.
        /// </summary>
        public void PrimeUnique(ref CorpGroupingsStruc workStruc, CorpGroupingsCl cv)
        {
            workStruc.CorpGroupingsId = cv.CorpGroupingsId;

        }

    }
    public class CorpGroupingsViewModel : PhdBaseViewModel<CorpGroupingsCl>
    {
        //  Singleton

        #region Constructors/Destructors
        public CorpGroupingsViewModel()
        {
            // WorkStruct is an Insert-state placeholder used to reach LoadList.
            WorkStruct = new CorpGroupingsCl();
            
            

            ViewModelName = "CorpGroupings";
        }
        #endregion
        #region IphSQLViewModel methods
        public override void Load()
        {
            // The list is cleared here and again inside LoadList, so Load replaces its contents
            // with freshly fetched rows.
            _workList.Clear();
            WorkStruct.LoadList(_workList); 
        }
        #endregion

        #region IphDataDict methods

        public override CorpGroupingsCl this[CorpGroupingsCl index]
        {
            get
            {
                //  Get the value based on the id of the pass struc.
                CorpGroupingsCl c2 = new CorpGroupingsCl();
                // The first row whose CorpGroupingsId matches wins; with no match a new
                // Insert-state CorpGroupingsCl is returned, not null.
                foreach (CorpGroupingsCl c in _workList.Where(t => t.CorpGroupingsId == index.CorpGroupingsId))
                {
                    c2 = c;
                    break;
                }
                return c2;
            }
            set
            {
                // Only an existing row is replaced; an unknown id leaves the list unchanged.
                CorpGroupingsCl c = _workList.FirstOrDefault(t => t.CorpGroupingsId == index.CorpGroupingsId);
                if (c != null)
                    _workList[_workList.IndexOf(c)] = value;
            }

        }
        #endregion

        //  Singleton
        private static volatile CorpGroupingsViewModel _csVm;

        /// <summary>
        /// Lock object for the double-checked creation in Instance.
        /// </summary>
        private static readonly object StopLock = new object();

        public static CorpGroupingsViewModel Instance
        {
            get
            {
                if (_csVm == null)
                {
                    lock (StopLock)
                    {
                        if (_csVm == null)
                        {
                            var csVm = new CorpGroupingsViewModel();
                            // Load runs before the instance is stored in the volatile field, so
                            // other threads only see a view model that has been loaded.
                            csVm.Load();
                            _csVm = csVm;
                        }
                    }
                }
                return _csVm;
            }
        }

        public static void Clear()
        {
            // Disposes and drops the singleton; the next Instance call creates and loads a new
            // one.
            _csVm?.Dispose(true);
            _csVm = null;
        }

        public int GetIdByLabel(string pGroup)
        {
           
            // Exact, case-sensitive ordinal match on Label, so with labels "A" and "B" a pGroup of
            // "a" finds nothing and the method returns 0.
            var l = WorkList.Where(x => string.CompareOrdinal(x.Label, pGroup) == 0);
            // Where yields a lazy sequence; materialising it once keeps Any and FirstOrDefault
            // from running the filter twice.
            IList<CorpGroupingsCl> ll = l as IList<CorpGroupingsCl> ?? l.ToList();
            if (ll.Any())
            {
               
                CorpGroupingsCl lll = ll.FirstOrDefault();
                // The first matching row wins when several share a label, and its enum id is
                // returned as its underlying int value.
                if (lll != null) return (int)lll.CorpGroupingsId;
            }
            return 0;

        }
    }

}
