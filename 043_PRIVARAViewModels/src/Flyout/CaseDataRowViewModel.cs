/*
 * Wraps a case DataRow and reads its id, name, classification and filtered flag from columns whose
 * names the caller passes in. Missing columns or unparseable values fall back to -1, an empty
 * string or false.
 */
using System;
using System.Data;

// ReSharper disable once CheckNamespace
namespace PRIVARA.ViewModels.Flyout
{
    public class CaseDataRowViewModel : DataRowViewModel
    {
        #region "Private Vars"

        private const int InvalidCaseId = -1;

        #endregion // Private Vars

        #region "Constructors"

        public CaseDataRowViewModel(DataRow row, string caseName, string caseClassification, string caseId, string caseFiltered) : base(row)
        {
            // A null row leaves the defaults in place: CaseId 0, null strings and FilteredOut
            // false. The column-name checks run only for a real row.
            if (row == null) { return; }

            if (String.IsNullOrWhiteSpace(caseName)) { throw new ArgumentNullException("caseName"); }
            if (String.IsNullOrWhiteSpace(caseClassification)) { throw new ArgumentNullException("caseClassification"); }
            if (String.IsNullOrWhiteSpace(caseId)) { throw new ArgumentNullException("caseId"); }

            // A missing column or an unparseable value both give -1.
            CaseId = (!Row.Table.Columns.Contains(caseId)) ? InvalidCaseId : GetInt(row[caseId]);
            // Values that are not strings, such as DBNull, become empty, so the name is never null
            // here.
            CaseName = (!Row.Table.Columns.Contains(caseName)) ? String.Empty : GetString(row[caseName]).Trim();
            CaseClassification = (!Row.Table.Columns.Contains(caseClassification)) ? String.Empty : GetString(row[caseClassification]);
            // The flag is true only when the column exists and its text parses as true.
            FilteredOut = Row.Table.Columns.Contains(caseFiltered) && GetBool(row[caseFiltered]);
        }

        #endregion // Constructors

        #region "Public Properties"

        public int CaseId { get; private set; }
        public string CaseName { get; private set; }
        public string CasenameTooltip
        {
            get
            {
                // For example, "Smith", then a new line, then "Case ID: 42".
                return $"{CaseName}{Environment.NewLine}Case ID: {CaseId}";
            }
        }
        public string CaseClassification { get; private set; }
        public bool FilteredOut { get; private set; }

        #endregion // Public Properties

        #region "Private Methods"

        private int GetInt(object value)
        {
            if (value == null) { return InvalidCaseId; }
            int iValue;
            // Parses the value's text, so 42 and "42" both give 42, while "4.2" gives -1.
            return Int32.TryParse(value.ToString(), out iValue) ? iValue : InvalidCaseId;
        }

        private bool GetBool(object value)
        {
            if (value == null) { return false; }
            bool boolValue;
            // Accepts "True" or "false" regardless of case; a numeric 1 reads as "1" and gives
            // false.
            return bool.TryParse(value.ToString(), out boolValue) ? boolValue : false;
        }

        private string GetString(object value)
        {
            return (!(value is string)) ? String.Empty : value.ToString();
        }
        
        #endregion // Private Methods
    }
}
