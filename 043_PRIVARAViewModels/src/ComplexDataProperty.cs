/*
 * Wraps a CaseIdCodeEntryCl so views can read and write it as Text, Number or Date, and renders it
 * as invariant-culture text chosen by the entry's Type. Every setter writes straight into the
 * wrapped entry and calls its BaseChanged only when the stored value changes, so an equal write
 * has no side effects. A separate comparer orders entries by CorpIdCodeLabel.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using PRIVARA.Common;

namespace PRIVARA.ViewModels
{
    public class ComplexDataProperty
    {
        /// <summary>
        /// Every property reads from and writes to this entry; the wrapper keeps no value of its
        /// own.
        /// </summary>
        private readonly CaseIdCodeEntryCl _idcode;

        public ComplexDataProperty(CaseIdCodeEntryCl pIdcode)
        {
            _idcode = pIdcode;
        }

        public override string ToString()
        {
            switch (_idcode.Type)
            {
                case DataType.String:
                    return Text;
                case DataType.Double:
                    // Null and NaN both render as empty. Other values use the invariant culture,
                    // so 1234.5 gives "1234.5" with a dot whatever the user's locale.
                    return Number != null && !double.IsNaN(Number.Value) ? Number.Value.ToString(CultureInfo.InvariantCulture) : string.Empty;
                case DataType.DateTime:
                    // Dates at or before the cutoff count as no value and render as empty. Later
                    // dates use the invariant short date pattern, month/day/year.
                    return Date != null && Date > new DateTime(1800, 1, 2)
                        ? ((DateTime)Date).ToString("d", DateTimeFormatInfo.InvariantInfo)
                        : string.Empty;
                default:
                    return string.Empty;
            }
        }

        public string Text
        {
            get { return _idcode.StringValue; }
            set
            {
                // Null is stored as empty, so writing null over an empty value changes nothing and
                // skips BaseChanged.
                if (_idcode.StringValue == (value ?? string.Empty))
                    return;
                _idcode.StringValue = value ?? string.Empty;
                _idcode.HasValue = !string.IsNullOrEmpty(value);
                // Clearing the text, for example writing "" over "abc", leaves StringValue empty,
                // HasValue false and the entry marked Delete before BaseChanged runs.
                if (string.IsNullOrEmpty(value))
                    _idcode.Dirty = RecordStatus.Delete;
                _idcode.BaseChanged();
            }
        }

        public double? Number
        {
            get { return _idcode.DoubleValue; }
            set
            {
                // Null writes are ignored. Two distinct finite doubles never differ by less than
                // double.Epsilon, so only an exactly equal value is skipped. A stored NaN never
                // passes this test and is always overwritten.
                if (value == null || Math.Abs(_idcode.DoubleValue - (double)value) < double.Epsilon)
                    return;
                _idcode.DoubleValue = (double)value;
                _idcode.BaseChanged();
            }
        }

        public DateTime? Date
        {
            get { return _idcode.DateValue; }
            set
            {
                // Null is ignored, so Date cannot be cleared through this property.
                if (value == null || _idcode.DateValue == value)
                    return;
                _idcode.DateValue = value;
                _idcode.BaseChanged();
            }
        }
    }
    public class CaseIdCodeLabelComparer : IComparer<CaseIdCodeEntryCl>
    {
        public int Compare(CaseIdCodeEntryCl x, CaseIdCodeEntryCl y)
        {
            if (x == null)
            {
                // Nulls sort before any entry, and two nulls are equal.
                return (y == null) ? 0 : -1;
            }

            // Ordinal comparison is case-sensitive and goes by char code, so "Zeta" sorts before
            // "alpha".
            return (y != null ? String.CompareOrdinal(x.CorpIdCodeLabel, y.CorpIdCodeLabel) : 1);
        }
    }
}
