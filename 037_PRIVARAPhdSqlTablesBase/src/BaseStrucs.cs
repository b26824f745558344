using System;
using System.Collections.Generic;

namespace PRIVARA.PhdSql.Tables.Base
{
    /// <summary>
    /// One message for the UI, with its position in the message list as id.
    /// </summary>
    public struct MessagesStruc
    {
        public int msgId { get; set; }
        public string msgText { get; set; }
    }

    /// <summary>
    /// One column of a table as read by TableMetaData.
    /// </summary>
    public struct TableMetaDataStruct
    {
        public string ColumnName { get; set; }
        public int ColumnId { get; set; }
        public short ColumnSize { get; set; }
        public string DataType { get; set; }
        public bool isPkColumn { get; set; }
    }

    /// <summary>
    /// One object of the schema change log, ordered by object name.
    /// </summary>
    public struct schemaChangedStruc : IComparable<schemaChangedStruc>
    {
        public string objectName { get; set; }
        public bool scratchTable { get; set; }

        public int CompareTo(schemaChangedStruc other)
        {
            return String.Compare(objectName, other.objectName, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// One qualifier shown on the status bar.
    /// </summary>
    public struct qualifierStatusBarStruc
    {
        public int QualifierId { get; set; }
        public int Sequence { get; set; }
        public bool IsPrimary { get; set; }
        public string Label { get; set; }
        public bool hasData { get; set; }
        public string typeLabel { get; set; }
    }

    /// <summary>
    /// One increment row of a case as read by IncrCaseNames.
    /// </summary>
    public struct IncrCaseNamesStruc
    {
        public int caseId { get; set; }
        public string caseName { get; set; }
        public int majorPhaseId { get; set; }
        public short LinkLevel { get; set; }
        public bool GeneralInfo { get; set; }
    }

    /// <summary>
    /// A case id and its row in the case list table, ordered by case id.
    /// </summary>
    public class CaseIdIndexCl : IComparable<CaseIdIndexCl>
    {
        public int caseId;
        public int index;

        public CaseIdIndexCl(int caseId, int index)
        {
            this.caseId = caseId;
            this.index = index;
        }

        public int CompareTo(CaseIdIndexCl other)
        {
            return caseId.CompareTo(other.caseId);
        }
    }
}
