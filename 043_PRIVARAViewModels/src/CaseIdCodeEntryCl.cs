/*
 * Wraps one CaseIdCodeEntryStruc row in a bindable entry whose typed properties write straight
 * into that struct, raise change notifications and mark the row's status. The explicit conversions
 * move rows between the struct and this class, and because the row is a struct each conversion
 * copies it. LoadList fills a collection from the shared CaseIdCodeEntryClass instance after
 * getAll. The two Save methods push entries back into that instance's WorkList according to their
 * status, calling setAll or setById. Entries sort by their cleaned label, ordinally.
 */
using System;
using System.Collections.Generic;
using PRIVARA.PhdSql.Tables;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.EventManager;
using PRIVARA.Constants;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.ViewModels
{
    public partial class CaseIdCodeEntryCl : PhdBaseCl<CaseIdCodeEntryCl>, IComparer<CaseIdCodeEntryCl>
    {
        /// <summary>
        /// Holds every stored value and the record status. Dirty reads and writes its Status, so
        /// edits and status travel together.
        /// </summary>
        CaseIdCodeEntryStruc _workStruc;

        public string GroupLabel
        {
            get { return _workStruc.GroupLabel; }
        }

        public string CorpIdCodeLabel
        {
            get
            {
                // The struct's label is cached on first read; a label set through the setter takes
                // precedence unless it is null or empty.
                if (string.IsNullOrEmpty(_corpIdCodeLabel))
                {
                    _corpIdCodeLabel = _workStruc.CorpIdCodeLabel;
                }
                // Display form: trimmed, with underscores turned into spaces and each # into a
                // backslash, so " Case_ID " reads "Case ID".
                return _corpIdCodeLabel.Trim().Replace("_", " ").Replace("#", "\\");
            }
            set { _corpIdCodeLabel = value; }
        }

        string _corpIdCodeLabel;

        public string StringValue
        {
            get { return _workStruc.StringValue; }
            set
            {
                // Null is ignored here, so clearing a string goes through EditValue instead; an
                // unchanged value raises no notifications.
                if (value != null)
                {
                    if (_workStruc.StringValue != value)
                    {
                        _workStruc.StringValue = value;
                        _workStruc.HasValue = true;
                        UpdateValues();
                        Dirty = RecordStatus.Change;
                    }
                }
            }
        }

        public DateTime? DateValue
        {
            get
            {
                // Null means no value: either HasValue is false, or the date falls on the same
                // calendar day as the user's default date, which serves as the empty marker. Time
                // of day plays no part in that check.
                DateTime? _tDate = null;
                if (_workStruc.HasValue)
                {
                    var tDate = CurrentUserClass.DefaultDate;

                    if (_workStruc.DateValue.Day != tDate.Day || _workStruc.DateValue.Month != tDate.Month || _workStruc.DateValue.Year != tDate.Year)
                    {
                        _tDate = _workStruc.DateValue;
                    }
                }
                return _tDate;
            }
            set
            {
                // Clearing keeps the old date in the struct and only drops HasValue, then still
                // notifies and flags the row.
                if (value == null)
                {
                    _workStruc.HasValue = false;
                }
                else
                {
                    // A date equal to the stored one is skipped only when HasValue is already
                    // true, so re-entering the same date after a clear brings it back.
                    if (_workStruc.DateValue != value.GetValueOrDefault() || !_workStruc.HasValue)
                    {
                        _workStruc.DateValue = value.Value;
                        _workStruc.HasValue = true;
                    }
                    else
                    {
                        return;
                    }
                }

                UpdateValues();
                Dirty = RecordStatus.Change;
            }
        }

        public double DoubleValue
        {
            get
            {
                return _workStruc.DoubleValue;
            }
            set
            {
                // NaN is ignored, so clearing a number goes through EditValue; any change larger
                // than double.Epsilon is stored, notified and flagged.
                if (!Double.IsNaN(value))
                {
                    if (!(Math.Abs(_workStruc.DoubleValue - value) < double.Epsilon))
                    {
                        _workStruc.DoubleValue = value;
                        _workStruc.HasValue = true;
                        UpdateValues();
                        Dirty = RecordStatus.Change;
                    }
                }
            }
        }

        /// <summary>
        /// Raises change for every view of the value, including the Data.Text, Data.Number and
        /// Data.Date paths, so bindings routed through Data refresh too.
        /// </summary>
        public void UpdateValues()
        {
            this.RaisePropertyChanged(nameof(CaseIdCodeEntryCl.StringValue));
            this.RaisePropertyChanged(nameof(CaseIdCodeEntryCl.DateValue));
            this.RaisePropertyChanged(nameof(CaseIdCodeEntryCl.DoubleValue));
            this.RaisePropertyChanged(nameof(CaseIdCodeEntryCl.DisplayValue));
            this.RaisePropertyChanged(nameof(CaseIdCodeEntryCl.EditValue));
            this.RaisePropertyChanged(nameof(CaseIdCodeEntryCl.Data));
            this.RaisePropertyChanged(nameof(CaseIdCodeEntryCl.Data) + ".Text");
            this.RaisePropertyChanged(nameof(CaseIdCodeEntryCl.Data) + ".Number");
            this.RaisePropertyChanged(nameof(CaseIdCodeEntryCl.Data) + ".Date");

        }

        /// <summary>
        /// The id setters notify only their own property, and flag the row only when the value
        /// differs.
        /// </summary>
        public int CaseIdCodeEntryId
        {
            get { return _workStruc.CaseIdCodeEntryId; }
            set
            {
                if (_workStruc.CaseIdCodeEntryId != value)
                {
                    _workStruc.CaseIdCodeEntryId = value;
                    this.RaisePropertyChanged(nameof(CaseIdCodeEntryCl.CaseIdCodeEntryId));
                    Dirty = RecordStatus.Change;
                }
            }
        }
        public int CaseCaseId
        {
            get { return _workStruc.CaseCaseId; }
            set
            {
                if (_workStruc.CaseCaseId != value)
                {
                    _workStruc.CaseCaseId = value;
                    this.RaisePropertyChanged(nameof(CaseIdCodeEntryCl.CaseCaseId));
                    Dirty = RecordStatus.Change;
                }
            }
        }
        public int CorpIdCodeId
        {
            get { return _workStruc.CorpIdCodeId; }
            set
            {
                if (_workStruc.CorpIdCodeId != value)
                {
                    _workStruc.CorpIdCodeId = value;
                    this.RaisePropertyChanged(nameof(CaseIdCodeEntryCl.CorpIdCodeId));
                    Dirty = RecordStatus.Change;
                }
            }
        }
        public PhdVariantType CorpIdCodeType
        {
            get { return _workStruc.CorpIdCodeType; }
        }
        /// <summary>
        /// Kept on the struct, so the status is carried along by every conversion to
        /// CaseIdCodeEntryStruc.
        /// </summary>
        public override RecordStatus Dirty
        {
            get { return _workStruc.Status; }
            set { _workStruc.Status = value; }
        }

        /// <summary>
        /// A null row throws InvalidOperationException; otherwise the row is copied into a new
        /// entry whose view state, such as IsReadOnly, starts at defaults.
        /// </summary>
        public static explicit operator CaseIdCodeEntryCl(CaseIdCodeEntryStruc? x)
        {
            if (x is null)
                throw new System.InvalidOperationException();
            else
            {
                var t = new CaseIdCodeEntryCl();

                t._workStruc = x.Value;
                return t;
            }

        }
        /// <summary>
        /// Returns a copy of the row, so setting Status on the result, as Save does, leaves this
        /// entry unchanged.
        /// </summary>
        public static explicit operator CaseIdCodeEntryStruc(CaseIdCodeEntryCl x)
        {
            if (x is null)
                throw new System.InvalidOperationException();
            else
            {
                return x._workStruc;
            }
        }

        public override void LoadList(SortableObservableCollection<CaseIdCodeEntryCl> pList)
        {
            IncrementLoading();
            try
            {
                pList.Clear();

                // getAll refreshes WorkList before it is enumerated; each row is then converted
                // into a new entry.
                CaseIdCodeEntryClass.CaseIdCodeEntryClassInstance.getAll();

                foreach (var item in CaseIdCodeEntryClass.CaseIdCodeEntryClassInstance.WorkList)
                {
                    var cv = (CaseIdCodeEntryCl)item;
                    cv.Dirty = RecordStatus.Change;
                    // Unlike the other LoadList, this match is exact and case-sensitive, and it
                    // also requires code id 8.
                    if (cv.CorpIdCodeLabel == "Unique ID" && cv.CorpIdCodeId == 8)
                    {
                        cv.IsReadOnly = true;
                    }
                    pList.Add(cv);
                }
            }
            catch (Exception e)
            {
                LogCl.Instance.GuiLogError(e);
            }
            finally
            {
                DecrementLoading();
            }
        }


        public override void Save(SortableObservableCollection<CaseIdCodeEntryCl> pList)
        {
            try
            {
                // Walks backwards so that removing a deleted entry from pList does not shift
                // entries not yet visited.
                for (int i = pList.Count - 1; i >= 0; i--)
                {
                    var cv = pList[i];
                    // Entries flagged Change are passed over. For the rest, Insert adds a copy to
                    // WorkList, and Delete marks the matching WorkList row and drops the entry
                    // from pList.
                    if (cv.Dirty != RecordStatus.Change)
                    {
                        CaseIdCodeEntryStruc t;
                        switch (cv.Dirty)
                        {
                            case RecordStatus.Insert:
                                t = (CaseIdCodeEntryStruc)cv;
                                t.Status = RecordStatus.Insert;
                                CaseIdCodeEntryClass.CaseIdCodeEntryClassInstance.WorkList.Add(t);
                                break;
                            case RecordStatus.Change:
                                t = (CaseIdCodeEntryStruc)cv;
                                t.Status = RecordStatus.Change;
                                CaseIdCodeEntryClass.CaseIdCodeEntryClassInstance.WorkList[t] = t;
                                break;
                            default:
                                break;

                        }

                        if (cv.Dirty == RecordStatus.Delete)
                        {
                            t = (CaseIdCodeEntryStruc)cv;
                            t.Status = RecordStatus.Delete;
                            CaseIdCodeEntryClass.CaseIdCodeEntryClassInstance.WorkList[t] = t;
                            pList.Remove(cv);
                        }

                        // setAll runs once for each handled entry, not once after the loop.
                        CaseIdCodeEntryClass.CaseIdCodeEntryClassInstance.setAll();
                    }
                }
            }
            catch (Exception e)
            {
                LogCl.Instance.GuiLogError(e);
            }
        }

        public override void Save()
        {

            try
            {
                // Handles one entry the way the list Save does, but routes each row through
                // setById and stores what setById returns.
                if (Dirty != RecordStatus.Change)
                {
                    CaseIdCodeEntryStruc t = default;
                    switch (Dirty)
                    {
                        case RecordStatus.Change:
                            t = (CaseIdCodeEntryStruc)this;
                            t.Status = RecordStatus.Change;
                            CaseIdCodeEntryClass.CaseIdCodeEntryClassInstance.WorkList[t] = CaseIdCodeEntryClass.CaseIdCodeEntryClassInstance.setById(t);
                            break;
                        case RecordStatus.Insert:
                            t = (CaseIdCodeEntryStruc)this;
                            t.Status = RecordStatus.Insert;
                            CaseIdCodeEntryClass.CaseIdCodeEntryClassInstance.WorkList.Add(CaseIdCodeEntryClass.CaseIdCodeEntryClassInstance.setById(t));
                            break;

                        default:
                            break;
                    }

                    if (Dirty == RecordStatus.Delete)
                    {
                        // For a delete, t is still default at this point, so the lookup uses
                        // this row as the key.
                        t = CaseIdCodeEntryClass.CaseIdCodeEntryClassInstance.WorkList[(CaseIdCodeEntryStruc)this];
                        t.Status = RecordStatus.Delete;
                        // The row returned by setById is removed from WorkList, and DeletedList is
                        // emptied afterwards.
                        CaseIdCodeEntryClass.CaseIdCodeEntryClassInstance.WorkList.Remove(CaseIdCodeEntryClass.CaseIdCodeEntryClassInstance.setById(t));
                        CaseIdCodeEntryClass.CaseIdCodeEntryClassInstance.WorkList.DeletedList.Clear();
                    }

                }
            }
            catch (Exception e)
            {
                LogCl.Instance.GuiLogError(e);
            }
        }

        /// <summary>
        /// Null entries sort before all others, and two nulls are equal. Otherwise labels compare
        /// ordinally, so "Case ID" sorts before "case id" because capitals have lower code points.
        /// </summary>
        public int Compare(CaseIdCodeEntryCl x, CaseIdCodeEntryCl y)
        {
            if (x is null)
            {
                if (y is null)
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
                if (y is null)
                {
                    return 1;
                }
                else
                {
                    return string.CompareOrdinal(x.CorpIdCodeLabel, y.CorpIdCodeLabel);
                }
            }

        }

        /// <summary>
        /// Uses the same ordinal label order as Compare, without the null handling.
        /// </summary>
        public override int CompareTo(CaseIdCodeEntryCl other)
        {
            return (string.CompareOrdinal(this.CorpIdCodeLabel, other.CorpIdCodeLabel));
        }

        /// <summary>
        /// ref lets the caller's struct receive the id; a plain struct parameter would only change
        /// a local copy.
        /// </summary>
        public void PrimeUnique(ref CaseIdCodeEntryStruc workStruc, CaseIdCodeEntryCl cv)
        {
            workStruc.CaseIdCodeEntryId = cv.CaseIdCodeEntryId;
        }
    }
}
