/*
 * Gives each case ID-code entry a type-aware face for the UI. DisplayValue renders the stored
 * value as text, and EditValue reads and writes it as whichever field matches CorpIdCodeType. Data
 * hands out a lazily built ComplexDataProperty over the same entry. Every write path updates the
 * wrapped row in _workStruc, flags it as changed and calls UpdateValues, so all these views
 * refresh together. The LoadList overload here wraps rows passed in by the caller instead of
 * fetching them, and locks entries whose label names a case or unique ID.
 */
using Caliburn.Micro;
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.Runtime.Serialization;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.IRR;
using PRIVARA.Resources;
using PRIVARA.Utilities.Extensions;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Rpt;
using System.Xml.Serialization;

namespace PRIVARA.ViewModels
{
    public partial class CaseIdCodeEntryCl : PhdBaseCl<CaseIdCodeEntryCl>
    {
        ComplexDataProperty _data;

        public CaseIdCodeEntryCl()
        {
            IsDesignMode();
        }

        public string DisplayValue
        {
            get
            {
                {
                    if (!HasValue)
                    {
                        return string.Empty;
                    }
                    // Only the field matching the declared type is shown; the other fields are
                    // ignored even if they hold data.
                    switch (_workStruc.CorpIdCodeType)
                    {
                        case PhdVariantType.DateTime:
                            // Dates on or before 2 Jan 1800 count as unset and show as empty. The
                            // "d" pattern with invariant info gives month/day/year, so 15 March
                            // 2021 shows as 03/15/2021.
                            if (_workStruc.DateValue > new DateTime(1800, 1, 2))
                            {
                                return _workStruc.DateValue.ToString("d",
                                    DateTimeFormatInfo.InvariantInfo);
                            }

                            break;

                        case PhdVariantType.Double:
                            if (!double.IsNaN(_workStruc.DoubleValue))
                            {
                                return _workStruc.DoubleValue.ToString(CultureInfo.InvariantCulture);
                            }

                            break;

                        case PhdVariantType.String:
                            return _workStruc.StringValue.Trim();
                    }

                    return string.Empty;
                }
            }
        }

        public object EditValue
        {
            get
            {
                // Returns the typed property, so a date that equals the default date comes back as
                // null and a string can be null; an unknown type yields an empty string.
                switch (_workStruc.CorpIdCodeType)
                {
                    case PhdVariantType.DateTime:
                        return DateValue;

                    case PhdVariantType.Double:
                        return DoubleValue;

                    case PhdVariantType.String:
                        return StringValue;
                }

                return string.Empty;
            }
            set
            {
                // A null clears the value for the current type: the date becomes the user's
                // default date, the number NaN and the string null, and HasValue turns false. An
                // unknown type leaves the entry untouched and unflagged.
                if (value == null)
                {
                    switch (_workStruc.CorpIdCodeType)
                    {
                        case PhdVariantType.DateTime:
                            _workStruc.DateValue =
                                CurrentUserClass.DefaultDate;
                            break;

                        case PhdVariantType.Double:
                            _workStruc.DoubleValue = Double.NaN;
                            break;

                        case PhdVariantType.String:
                            _workStruc.StringValue = null;
                            break;

                        default:
                            return;
                    }

                    _workStruc.Status = RecordStatus.Change;
                    _workStruc.HasValue = false;
                    UpdateValues();
                    return;
                }
                switch (_workStruc.CorpIdCodeType)
                {
                    case PhdVariantType.DateTime:
                        // DateTime.TryParse follows the current culture. Text that does not parse
                        // stores the default date, which DateValue then reports as null. An
                        // unchanged date returns early so the row is not flagged.
                        if (!DateTime.TryParse(value.ToString(), out DateTime tReturn))
                        {
                            tReturn = CurrentUserClass.DefaultDate;
                        }

                        if (_workStruc.DateValue == tReturn)
                        {
                            return;
                        }

                        _workStruc.DateValue = tReturn;
                        break;

                    case PhdVariantType.Double:
                        // Values within double.Epsilon of the stored number count as equal and are
                        // ignored. Text that does not parse, such as "abc", becomes NaN. If NaN is
                        // already stored nothing changes; otherwise NaN is stored and HasValue is
                        // still set true below.
                        if (double.TryParse(value.ToString(), out double dReturn))
                        {
                            if (Math.Abs(_workStruc.DoubleValue - dReturn) < double.Epsilon)
                            {
                                return;
                            }
                        }
                        else
                        {
                            dReturn = Double.NaN;
                            if (Double.IsNaN(_workStruc.DoubleValue))
                            {
                                return;
                            }
                        }

                        _workStruc.DoubleValue = dReturn;
                        break;

                    case PhdVariantType.String:
                        if (_workStruc.StringValue == value.ToString())
                        {
                            return;
                        }

                        _workStruc.StringValue = value.ToString();
                        break;

                    default:
                        return;
                }

                _workStruc.HasValue = true;
                _workStruc.Status = RecordStatus.Change;
                UpdateValues();
            }
        }

        public string TypeLabel { get { return _workStruc.CorpIdCodeType.ToString(); } }

        public bool HasValue
        {
            get { return _workStruc.HasValue; }
            set { _workStruc.HasValue = value; }
        }

        /// <summary>
        /// The cast maps by numeric value, so DataType must number its members the same way as
        /// PhdVariantType.
        /// </summary>
        public DataType Type { get { return (DataType)_workStruc.CorpIdCodeType; } }

        /// <summary>
        /// Set by LoadList for key-like labels; the setters in this class do not consult it.
        /// </summary>
        public bool IsReadOnly { get; set; } = false;

        [XmlIgnore]
        [IgnoreDataMember]
        public ComplexDataProperty Data
        {
            get
            {
                if (_data != null)
                {
                    return _data;
                }

                _data = new ComplexDataProperty(this);
                return _data;
            }
            set
            {
                // Null and the current instance are ignored; a new wrapper triggers UpdateValues
                // so bound views pick it up.
                if (value == null || _data == value)
                {
                    return;
                }
                _data = value;
                UpdateValues();
            }
        }

        public void LoadList(SortableObservableCollection<CaseIdCodeEntryCl> pList, PRIVARA.PhdSql.Tables.Base.phdBaseListCl<PRIVARA.PhdSql.Tables.CaseIdCodeEntryStruc> pIdCodes)
        {
            // The loading counter is raised for the whole fill and lowered in finally, even when
            // an exception is logged and swallowed.
            IncrementLoading();
            try
            {
                pList.Clear();
                foreach (CaseIdCodeEntryStruc item in pIdCodes)
                {
                    // The struct row is copied into the new entry, so edits change that copy, not
                    // the item held in pIdCodes.
                    var cv = new CaseIdCodeEntryCl { _workStruc = item };
                    // Matching uses the cleaned label in upper case. A stored "Case_ID" becomes
                    // "Case ID" and then "CASE ID", which matches and makes the entry read-only.
                    if (cv.CorpIdCodeLabel.ToUpper() == "UNIQUE ID" || cv.CorpIdCodeLabel.ToUpper() == "CASE ID" || cv.CorpIdCodeLabel.ToUpper() == "CASEID")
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
    }
}
