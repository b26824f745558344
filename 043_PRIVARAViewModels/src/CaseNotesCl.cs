using System;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Tables;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.ViewModels
{
    /// <remarks/>
    public class CaseNotesCl : PhdBaseCl<CaseNotesCl>, IComparer<CaseNotesCl>, IComparable<CaseNotesCl>
    {
        /// <summary>
        /// The struture that contains the Notes record
        /// </summary>
        private CaseNotesStruc _workStruc;

        #region Properties

        /// <remarks/>
        public int CaseNotesId
        {
            get { return _workStruc.CaseNotesId; }
            set
            {
                // Only a real change raises the event and marks the record dirty, so setting an
                // equal value leaves a clean note clean.
                if (_workStruc.CaseNotesId != value)
                {
                    _workStruc.CaseNotesId = value;
                    RaisePropertyChanged((nameof(CaseNotesId)));
                    Dirty = RecordStatus.Change;
                }
            }
        }

        /// <remarks/>
        public int CaseCaseId
        {
            get { return _workStruc.CaseCaseId; }
            set
            {
                if (_workStruc.CaseCaseId != value)
                {
                    _workStruc.CaseCaseId = value;
                    RaisePropertyChanged((nameof(CaseCaseId)));
                    Dirty = RecordStatus.Change;
                }
            }
        }

        /// <remarks/>
        public DateTime NoteDate
        {
            get { return _workStruc.NoteDate; }
            set
            {
                if (_workStruc.NoteDate != value)
                {
                    _workStruc.NoteDate = value;
                    RaisePropertyChanged((nameof(NoteDate)));
                    Dirty = RecordStatus.Change;
                }
            }
        }

        /// <remarks/>
        public string Note
        {
            get { return _workStruc.Note; }
            set
            {
                if (_workStruc.Note != value)
                {
                    _workStruc.Note = value;
                    RaisePropertyChanged(nameof(Note));
                    Dirty = RecordStatus.Change;
                }
            }
        }

        public override RecordStatus Dirty
        {
            get { return _workStruc.Status;}
            set
            {
                // A new note stays marked for insert when it is edited; moving it to update would
                // try to update a row that does not exist yet.
                if (_workStruc.Status == RecordStatus.Insert && value == RecordStatus.Change)
                {
                    return;
                }
                _workStruc.Status = value;
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Flag telling us if we are in design mode. Use only in NG files
        /// </summary>
        public CaseNotesCl()
        {
            IsDesignMode();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Convert the struct to the viewmodel
        /// </summary>
        /// <param name="x">The struct that we are converting</param>
        /// <returns>The converted viewmodel</returns>
        public static explicit operator CaseNotesCl(CaseNotesStruc x)
        {
            // A struct that boxes to null cannot be wrapped.
            if (ReferenceEquals(x,null))
            {
                throw new InvalidOperationException();
            }
            CaseNotesCl _tempView = new CaseNotesCl();
            // The view takes this struct as its record, including its status.
            _tempView._workStruc = x;
            return _tempView;
        }

        /// <summary>
        /// Convert the viewmodel to the struct
        /// </summary>
        /// <param name="x">The viewmodel that we are converting</param>
        /// <returns>The converted struct</returns>
        public static explicit operator CaseNotesStruc(CaseNotesCl x)
        {
            if (ReferenceEquals(x, null))
            {
                throw new InvalidOperationException();
            }
            return x._workStruc;
        }

        /// <summary>
        /// This method is required to work with Sortable collections. It will 
        /// compare on the primary keys.
        /// </summary>
        /// <param name="x">The left side of the compare</param>
        /// <param name="y">The right side of the compare</param>
        /// <returns>The results of the comparison</returns>
        public int Compare(CaseNotesCl x, CaseNotesCl y)
        {
            // Nulls sort before any note, and two nulls compare equal.
            if (ReferenceEquals(x, null))
            {
                if (ReferenceEquals(y, null))
                {
                    return 0;
                }

//X Y is greater
                return -1;
            }
            else
            {
                if (ReferenceEquals(y, null))
                {
                    //X x is greater
                    return 1;
                }
            }
//X got this far then neither x nor y are null
            return x.CaseNotesId.CompareTo(y.CaseNotesId);
        }
        /// <summary>
        /// This method is required to work with Sortable collections. It will 
        /// compare on the primary keys.
        /// </summary>
        /// <param name="other">The other item to compare to</param>
        /// <returns>The result of the comparison</returns>
        public override int CompareTo(CaseNotesCl other)
        {
            // The other note must not be null.
            return CaseNotesId.CompareTo(other.CaseNotesId);
        }

        /// <summary>
        /// Given a structure and a viewmodel, this method sets the values for the
        /// unique index fields of the table
        /// </summary>
        /// <param name="workStruc">The structure to prime</param>
        /// <param name="cv">The viewmodel holding the data</param>
        public void PrimeUnique(ref CaseNotesStruc workStruc, CaseNotesCl cv)
        {
            // Only the key is copied; the rest of the struct is kept.
            workStruc.CaseNotesId = cv.CaseNotesId;
        }
        #endregion
    }
}
