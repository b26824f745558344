/*
 * Wraps current-case completion records for display and editing. CompletionCl holds one record in
 * _workStruc and exposes its fields as properties that write straight into that record and raise
 * change notifications. CaseCompletionViewModel fills its work list through LoadList. LoadList
 * reads the completions of the current case instance and wraps each with the explicit conversion.
 * It drops records that have no API value and marks the rest Clean. Dirty keeps the record's own
 * Status in step with the base class's dirty state, with a special rule for records pending
 * insert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.ManageDatabase;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.PhdSql.Tables.Users;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.ViewModels
{
    public class CaseCompletionViewModel : PhdBaseViewModel<CompletionCl>
    {
        /// <summary>
        /// Passing load as false builds the helper but leaves WorkList alone, so the caller can
        /// fill it; otherwise LoadList replaces the list's contents from the current case.
        /// </summary>
        public CaseCompletionViewModel(bool load = true)
        {
            // WorkStruct wraps no record of its own here; it is only the object LoadList is called
            // on.
            WorkStruct = new CompletionCl();

            if (!load)
                return;

            WorkStruct.LoadList(WorkList);
        }

    }

    public class CompletionCl : PhdBaseCl<CompletionCl>
    {
        /// <summary>
        /// The wrapped record, which every property below reads and writes. It stays null in an
        /// instance built with the parameterless constructor, so such an instance needs the
        /// explicit conversion before its properties are used.
        /// </summary>
        private PRIVARA.PhdSql.Tables.CaseCompletionStrucSt _workStruc;
        /// <summary>
        /// Backing field for DisplayMatrix; may stay null.
        /// </summary>
        protected DataMatrix _displayMatrix;

        public int CompletionId
        {
            get { return _workStruc.C_CompletionId; }
            set
            {
                _workStruc.C_CompletionId = value;
                RaisePropertyChanged(nameof(CompletionId));
            }
        }

        public string CompletionApi
        {
            get { return _workStruc.C_CompletionAPI; }
            set
            {
                _workStruc.C_CompletionAPI = value;
                RaisePropertyChanged(nameof(CompletionApi));
            }
        }

        public string WellNumber
        {
            get { return _workStruc.W_Wellnumber; }
            set
            {
                _workStruc.W_Wellnumber = value;
                RaisePropertyChanged(nameof(WellNumber));
            }
        }

        public int CaseId
        {
            get { return _workStruc.C_CaseId; }
            set
            {
                _workStruc.C_CaseId = value;
                RaisePropertyChanged(nameof(CaseId));
            }
        }

        public int LowerPerf
        {
            get { return _workStruc.C_LowerPerf; }
            set
            {
                _workStruc.C_LowerPerf = value;
                RaisePropertyChanged(nameof(LowerPerf));
            }
        }

        public int UpperPerf
        {
            get { return _workStruc.C_Uppererf; }
            set
            {
                _workStruc.C_Uppererf = value;
                RaisePropertyChanged(nameof(UpperPerf));
            }
        }

        public double TubingDiameter
        {
            get { return _workStruc.C_TubingDiameter; }
            set
            {
                _workStruc.C_TubingDiameter = value;
                RaisePropertyChanged(nameof(TubingDiameter));
            }
        }

        public double FracProppant
        {
            get { return _workStruc.C_FracProppant; }
            set
            {
                _workStruc.C_FracProppant = value;
                RaisePropertyChanged(nameof(FracProppant));
            }
        }

        public DateTime CompletionDate
        {
            get { return _workStruc.C_CompletionDate; }
            set
            {
                _workStruc.C_CompletionDate = value;
                this.NotifyOfPropertyChange(nameof(CompletionDate));
            }
        }

        public DataMatrix DisplayMatrix
        {
            // When no matrix is set, each read returns a new empty matrix that is not stored, so
            // changes made to it are not kept.
            get { return _displayMatrix ?? new DataMatrix(); } 
            set
            {
                _displayMatrix = value;
                this.NotifyOfPropertyChange(nameof(DisplayMatrix));
            }
        }

        /// <summary>
        /// While the record is pending insert, only a Delete request has any effect, and it turns
        /// the state to Clean; any other request is ignored (Insert plus Change does nothing,
        /// Insert plus Delete gives Clean). Otherwise the value goes to the base state. In every
        /// case the record's Status is then set from base.Dirty, so the getter, which reads Status,
        /// agrees with the base.
        /// </summary>
        public override RecordStatus Dirty
        {
            get { return _workStruc.Status; }
            set
            {
                if (_workStruc.Status == RecordStatus.Insert)
                {
                    if (value == RecordStatus.Delete)
                        base.Dirty = RecordStatus.Clean;
                }
                else
                {
                    base.Dirty = value;
                }
                _workStruc.Status = base.Dirty;
            }
        }

        #region Page bindings

        public CompletionCl()
        {

        }

        private DataMatrix CreateEmptyMatrix()
        {
            var columns = new List<MatrixColumn> { new MatrixColumn { Name = "Day", IsReadOnly = true } };
            var rows = new List<object[]> { new object[] { DateTime.Now.ToString("MM/dd/yy") } };
            return new DataMatrix { Columns = columns, Rows = new MatrixRows(rows) };
        }

        public override void LoadList(SortableObservableCollection<CompletionCl> pList)
        {
            // IncrementLoading pairs with DecrementLoading in the finally block, so the loading
            // count is restored even when loading throws.
            IncrementLoading();
            try
            {
                pList.Clear();
                // The query form casts each item of Completions to the record type and then
                // applies the explicit conversion. A null item makes the conversion throw; the
                // catch logs it, and pList keeps the items added so far.
                foreach (var workClass in from PRIVARA.PhdSql.Tables.CaseCompletionStrucSt workClass in CurrentCaseClass.CurrentCaseClassInstance.Completions select (CompletionCl)workClass)
                {
                    if (string.IsNullOrEmpty(workClass.CompletionApi))
                        continue;

                    // Goes through the Dirty setter, so the pending-insert rule above also applies
                    // to loaded records.
                    workClass.Dirty = RecordStatus.Clean;
                    pList.Add(workClass);

                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex);
            }
            finally
            {
                DecrementLoading();
            }
        }

        public void AddCompletion(CompletionCl completion)
        {
        }

        #endregion

        #region Explicit Conversions

        /// <summary>
        /// Stores the given record as the wrapper's _workStruc, so the wrapper's properties act on
        /// it; a null record throws InvalidOperationException.
        /// </summary>
        public static explicit operator CompletionCl(PRIVARA.PhdSql.Tables.CaseCompletionStrucSt x)
        {
            if (x == null)
                throw new InvalidOperationException();
            return new CompletionCl { _workStruc = x };
        }
        /// <summary>
        /// Hands back the record held in _workStruc; a null wrapper throws
        /// InvalidOperationException.
        /// </summary>
        public static explicit operator PRIVARA.PhdSql.Tables.CaseCompletionStrucSt(CompletionCl x)
        {
            if (x == null)
                throw new InvalidOperationException();

            return x._workStruc;
        }

        #endregion

        /// <summary>
        /// Call this after changing the matrix's contents in place. The DisplayMatrix setter does
        /// not run then, so bindings re-read the matrix only on this notification.
        /// </summary>
        public void MatrixUpdated()
        {
            RaisePropertyChanged(nameof(DisplayMatrix));
        }
    }
}
