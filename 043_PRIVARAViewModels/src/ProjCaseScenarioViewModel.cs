/*
 * Wraps a ProjCaseScenarioStruc record in a bindable class and adds a view model that holds a list
 * of these records. Each property reads and writes a field of the wrapped struc. When the value
 * differs, the setter raises a change notification and marks the record Change, and that status
 * lives in the struc's Status field. Explicit casts let data-access code move between the struc
 * and the wrapper. The view model's Load clears its list before refilling it through LoadList on a
 * template instance, and its indexer finds entries by ProjCaseScenarioId.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Projects;
using PRIVARA.Constants;

namespace PRIVARA.ViewModels
{
    #region Class: ProjCaseScenarioCl
    /// <summary>
    /// Compare and CompareTo both order records by ProjCaseScenarioId alone, so two records with
    /// the same id compare equal whatever their other fields hold.
    /// </summary>
    public class ProjCaseScenarioCl : PhdBaseCl<ProjCaseScenarioCl>, IComparer<ProjCaseScenarioCl>, IComparable<ProjCaseScenarioCl>
    {
        /// <summary>
        /// Backing record for every property and for Dirty. The struc-to-class cast sets it
        /// directly, and the class-to-struc cast hands it back.
        /// </summary>
        private ProjCaseScenarioStruc _workStruc;

        #region --> Properties

        /// <summary>
        /// Every property below follows this setter pattern. The equality test skips both the
        /// notification and the dirty mark when the value is unchanged, so assigning the same value
        /// leaves a Clean record Clean. Any real change sets Dirty to Change, which also overwrites
        /// an Insert status set earlier.
        /// </summary>
        public int ProjCaseScenarioId
        {
            get { return _workStruc.ProjCaseScenarioId; }
            set
            {
                if (_workStruc.ProjCaseScenarioId != value)
                {
                    _workStruc.ProjCaseScenarioId = value;
                    RaisePropertyChanged("ProjCaseScenarioId");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        public int ProjProjectCaseId
        {
            get { return _workStruc.ProjProjectCaseId; }
            set
            {
                if (_workStruc.ProjProjectCaseId != value)
                {
                    _workStruc.ProjProjectCaseId = value;
                    RaisePropertyChanged("ProjProjectCaseId");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        public int CorpScenarioId
        {
            get { return _workStruc.CorpScenarioId; }
            set
            {
                if (_workStruc.CorpScenarioId != value)
                {
                    _workStruc.CorpScenarioId = value;
                    RaisePropertyChanged("CorpScenarioId");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        /// <summary>
        /// DateTime equality compares ticks only, so assigning the same instant with a different
        /// Kind does not count as a change.
        /// </summary>
        public DateTime ReportDate
        {
            get { return _workStruc.ReportDate; }
            set
            {
                if (_workStruc.ReportDate != value)
                {
                    _workStruc.ReportDate = value;
                    RaisePropertyChanged("ReportDate");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        public int ExcludeSum
        {
            get { return _workStruc.ExcludeSum; }
            set
            {
                if (_workStruc.ExcludeSum != value)
                {
                    _workStruc.ExcludeSum = value;
                    RaisePropertyChanged("ExcludeSum");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        public int ExclideVol
        {
            get { return _workStruc.ExclideVol; }
            set
            {
                if (_workStruc.ExclideVol != value)
                {
                    _workStruc.ExclideVol = value;
                    RaisePropertyChanged("ExclideVol");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        public int ExcludeCash
        {
            get { return _workStruc.ExcludeCash; }
            set
            {
                if (_workStruc.ExcludeCash != value)
                {
                    _workStruc.ExcludeCash = value;
                    RaisePropertyChanged("ExcludeCash");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        public int CorpLinkId
        {
            get { return _workStruc.CorpLinkId; }
            set
            {
                if (_workStruc.CorpLinkId != value)
                {
                    _workStruc.CorpLinkId = value;
                    RaisePropertyChanged("CorpLinkId");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        public DateTime ECLDate
        {
            get { return _workStruc.ECLDate; }
            set
            {
                if (_workStruc.ECLDate != value)
                {
                    _workStruc.ECLDate = value;
                    RaisePropertyChanged("ECLDate");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        /// <summary>
        /// Doubles are compared exactly, so 0.1 + 0.2 assigned over 0.3 counts as a change.
        /// Assigning NaN always counts as one because NaN never equals itself.
        /// </summary>
        public double DepletionBasis
        {
            get { return _workStruc.DepletionBasis; }
            set
            {
                if (_workStruc.DepletionBasis != value)
                {
                    _workStruc.DepletionBasis = value;
                    RaisePropertyChanged("DepletionBasis");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        public int DisableDefaultFedTax
        {
            get { return _workStruc.DisableDefaultFedTax; }
            set
            {
                if (_workStruc.DisableDefaultFedTax != value)
                {
                    _workStruc.DisableDefaultFedTax = value;
                    RaisePropertyChanged("DisableDefaultFedTax");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        public int AllowPercentDepletion
        {
            get { return _workStruc.AllowPercentDepletion; }
            set
            {
                if (_workStruc.AllowPercentDepletion != value)
                {
                    _workStruc.AllowPercentDepletion = value;
                    RaisePropertyChanged("AllowPercentDepletion");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        public int AllowNegFedTax
        {
            get { return _workStruc.AllowNegFedTax; }
            set
            {
                if (_workStruc.AllowNegFedTax != value)
                {
                    _workStruc.AllowNegFedTax = value;
                    RaisePropertyChanged("AllowNegFedTax");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        public double CaseDiscountFactor
        {
            get { return _workStruc.CaseDiscountFactor; }
            set
            {
                if (_workStruc.CaseDiscountFactor != value)
                {
                    _workStruc.CaseDiscountFactor = value;
                    RaisePropertyChanged("CaseDiscountFactor");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        public int MaxEcoYears
        {
            get { return _workStruc.MaxEcoYears; }
            set
            {
                if (_workStruc.MaxEcoYears != value)
                {
                    _workStruc.MaxEcoYears = value;
                    RaisePropertyChanged("MaxEcoYears");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        public DateTime KillDate
        {
            get { return _workStruc.KillDate; }
            set
            {
                if (_workStruc.KillDate != value)
                {
                    _workStruc.KillDate = value;
                    RaisePropertyChanged("KillDate");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        public int InvestInflationId
        {
            get { return _workStruc.InvestInflationId; }
            set
            {
                if (_workStruc.InvestInflationId != value)
                {
                    _workStruc.InvestInflationId = value;
                    RaisePropertyChanged("InvestInflationId");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        public int ExpenseInflationId
        {
            get { return _workStruc.ExpenseInflationId; }
            set
            {
                if (_workStruc.ExpenseInflationId != value)
                {
                    _workStruc.ExpenseInflationId = value;
                    RaisePropertyChanged("ExpenseInflationId");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        /// <summary>
        /// The status is kept in the struc rather than the wrapper, so it travels with the struc
        /// when it is cast out. It also comes back in as the wrapper's status when a struc is cast
        /// in.
        /// </summary>
        public override RecordStatus Dirty
        {
            get { return _workStruc.Status; }
            set { _workStruc.Status = value; }
        }
        #endregion

        #region --> Constructor / Destructor


        public ProjCaseScenarioCl()
        {
            IsDesignMode();
        }
        #endregion

        #region --> Explicit operator overloads
        // we cannot serialize the wrkStruct that contains the base class so we explicitly define
        // the operators so that the method in the DAL can serialize the structure.
        static public explicit operator ProjCaseScenarioCl(ProjCaseScenarioStruc x)
        {
            // A null struc is rejected with InvalidOperationException rather than producing a
            // wrapper with no backing record.
            if (x == null)
            {
                throw new InvalidOperationException();
            }

            // The initializer sets _workStruc after the parameterless constructor runs. No
            // property setter runs, so no notification is raised, and Dirty at once reports
            // whatever Status the incoming struc carries.
            ProjCaseScenarioCl newObject = new ProjCaseScenarioCl() { _workStruc = x };

            return newObject;
        }

        static public explicit operator ProjCaseScenarioStruc(ProjCaseScenarioCl x)
        {
            if (x == null)
            {
                throw new InvalidOperationException();
            }

            // Returns the backing field itself; no setter or notification is involved.
            return x._workStruc;
        }
        #endregion

        #region --> IComparer compatible methods
        /// <summary>
        /// Nulls sort before any record and two nulls compare equal, so Compare(null, r) is -1 and
        /// Compare(r, null) is 1. Non-null records compare by ProjCaseScenarioId, so ids 3 and 7
        /// give a negative result.
        /// </summary>
        public int Compare(ProjCaseScenarioCl x, ProjCaseScenarioCl y)
        {
            // Start with the most common case
            if (x != null)
                if (y != null)
                    return x.ProjCaseScenarioId.CompareTo(y.ProjCaseScenarioId);
                else
                    return 1;
            else if (y != null)
                return -1;
            else
                return 0;
        }

        /// <summary>
        /// Unlike Compare, this reads other directly, so other must not be null.
        /// </summary>
        public override int CompareTo(ProjCaseScenarioCl other)
        {
            return ProjCaseScenarioId.CompareTo(other.ProjCaseScenarioId);
        }


        #endregion


        /// <summary>
        /// Copies only the id from cv into the caller's struc through the ref parameter, leaving
        /// every other field of that struc as it was.
        /// </summary>
        public void PrimeUnique(ref ProjCaseScenarioStruc workStruc, ProjCaseScenarioCl cv)
        {
            workStruc.ProjCaseScenarioId = cv.ProjCaseScenarioId;
        }

    }
    #endregion

    #region Class: ProjCaseScenarioViewModel
    public class ProjCaseScenarioViewModel : PhdBaseViewModel<ProjCaseScenarioCl>
    {
        public ProjCaseScenarioViewModel()
        {
            WorkStruct = new ProjCaseScenarioCl();
            ViewModelName = "ProjCaseScenario";
        }

        public override void Load()
        {
            // Clearing first means repeated Load calls replace the list contents instead of
            // stacking entries. The null-conditional skips the clear when _workList is null.
            _workList?.Clear();
            WorkStruct.LoadList(_workList);
        }

        #region Public methods 

        public override ProjCaseScenarioCl this[ProjCaseScenarioCl index]
        {
            get
            {
                // A miss returns this fresh empty wrapper rather than null, so callers cannot
                // detect a miss with a null check.
                ProjCaseScenarioCl retVal = new ProjCaseScenarioCl();
                // Linear scan by id; the first match in list order wins.
                for (int i = 0; i < _workList.Count; i++)
                {
                    if (_workList[i].ProjCaseScenarioId == index.ProjCaseScenarioId)
                    {
                        retVal = _workList[i];
                        break;
                    }
                }

                return retVal;
            }

            set
            {
                // On a miss FirstOrDefault gives null and IndexOf yields no valid position, so the
                // pos check skips the write. The setter therefore only replaces existing entries.
                var pos = _workList.IndexOf(_workList.FirstOrDefault(t => t.ProjCaseScenarioId == index.ProjCaseScenarioId));
                if (pos >= 0) _workList[pos] = value;
            }
        }
        #endregion
    }
    #endregion
}
