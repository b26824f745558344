/*
 * Models a saved filter as a tree: FilterStruc owns a list of FilterGroupStruc, and each group
 * owns its FilterFieldsStruc conditions and may hold sub-groups. Fields, groups and filters each
 * carry a RecordStatus. Once a status is Insert, the public Status setters ignore later changes,
 * so only forceStatus or a direct write to the internal field can move it. The Label, Description
 * and FilterType setters of FilterStruc mark the filter Change when the value differs. Fields sort
 * by Sequence, groups by filter id and then Sequence, and filters by group label and then label.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

using PRIVARA.Common;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Rpt;

namespace PRIVARA.PhdSql.CaseList
{
    public class FilterFieldsStruc : IComparer<FilterFieldsStruc>, IComparable<FilterFieldsStruc>
    {
        internal int C_ListFilterFieldsId { get; set; }

        public int C_ListFilterId { get; internal set; }

        public int C_ListColumnsId { get; set; }

        internal string Label { get; set; }

        public byte Sequence { get; set; }

        public CompareOperatorEnum FilterOperator { get; set; }

        public FilterConjEnum FilterConjunction { get; set; }

        public string FilterValue { get; set; }

        internal string origFilterValue { get; set; }

        internal string origYMD { get; set; }

        public CaseListSpecial SpecialCase { get; internal set; }

        public int SpecialValue { get; set; }

        internal int C_ListTablesId { get; set; }

        internal string ColumnLabel { get; set; }

        internal string TableLabel { get; set; }

        internal string ColumnAlias { get; set; }

        internal string ColumnSchema { get; set; }

        public string ColumnType { get; set; }

        public int IdCodeId { get; set; }

        internal StringBuilder idJoinClause { get; set; }

        internal RecordStatus status { get; set; }

        public RecordStatus Status
        {
            get { return status; }
            set
            {
                // Once status is Insert the setter keeps it. For example, assigning Change to an
                // Insert record leaves it Insert, while Clean to Change does take effect.
                if (status != value && status != RecordStatus.Insert)
                    status = value;
            }
        }

        /// <summary>
        /// Clear sets the ids to -1 and writes the status field directly, so it also resets a
        /// record that is in Insert. Values such as FilterValue, FilterOperator, SpecialValue and
        /// IdCodeId are left as they were.
        /// </summary>
        public void Clear()
        {
            this.C_ListFilterFieldsId = -1;
            this.C_ListFilterId = -1;
            this.C_ListColumnsId = -1;
            this.Label = String.Empty;
            this.Sequence = 0;
            this.C_ListTablesId = -1;
            this.ColumnLabel = String.Empty;
            this.ColumnAlias = String.Empty;
            this.ColumnSchema = String.Empty;
            this.status = RecordStatus.Clean;
        }

        /// <summary>
        /// Gives the same order as Compare: ascending by Sequence, with equal sequences returning
        /// 0.
        /// </summary>
        public int CompareTo(FilterFieldsStruc struc)
        {
            int result = 0;

            if (Sequence > struc.Sequence)
                result = 1;
            else if (Sequence < struc.Sequence)
                result = -1;

            return result;
        }

        public int Compare(FilterFieldsStruc ls, FilterFieldsStruc rs)
        {
            return ls.Sequence.CompareTo(rs.Sequence);
        }
    }

    public class FilterGroupStruc : IComparable<FilterGroupStruc>
    {
        internal int C_ListFilterGroupId;

        public int FilterGroupId
        {
            get { return C_ListFilterGroupId; }
            internal set { this.C_ListFilterGroupId = value; }
        }

        public int ParentGroupId { get; set; }

        public int Sequence { get; set; }

        public int LinkLevel { get; internal set; }

        public FilterTypeEnum FilterType { get; set; }

        public byte Indent { get; set; }

        internal int C_ListFilterId;
        internal RecordStatus status;

        public RecordStatus Status 
        { 
            get { return status; }
            set
            {
                if (status != value && status != RecordStatus.Insert)
                    status = value;
            }
        }

        public phdBaseListCl<FilterFieldsStruc> filterFields;

        public phdBaseListCl<FilterGroupStruc> subGroups;

        public int CompareTo(FilterGroupStruc struc)
        {
            // Groups order first by the owning filter's id and then by Sequence. For example,
            // (filter 3, sequence 2) sorts before (filter 4, sequence 0).
            int result = C_ListFilterId.CompareTo(struc.C_ListFilterId);

            if (result == 0)
                result = Sequence.CompareTo(struc.Sequence);

            return result;
        }

        /// <summary>
        /// Writes the status field directly, so it can move a group out of isNew.
        /// </summary>
        internal void forceStatus(RecordStatus newStat)
        {
            this.status = newStat;
        }

        public void Clear()
        {
            C_ListFilterGroupId = -1;
            this.C_ListFilterId = -1;
            this.Sequence = 0;
            this.FilterType = FilterTypeEnum.All;
            this.Indent = 0;
            // This goes through the Status setter, so a group in Insert stays Insert.
            // ParentGroupId, LinkLevel and subGroups are not touched.
            this.Status = RecordStatus.Clean;

            // Clear creates the fields list when it is null. A new group has no list until Clear
            // runs or a list is assigned.
            if(filterFields != null)
                filterFields.Clear();
            else
                filterFields = new phdBaseListCl<FilterFieldsStruc>();
        }
    }

    public class FilterStruc : IComparable<FilterStruc>
    {
        internal List<SortParams> idCodeParams;

        internal bool _doNotDelete;

        public int FilterId { get; set; }

        public int C_ListFilterId { get; set; }

        internal bool IsFunction;
        internal string FunctionLabel;

        public bool DoNotDelete
        {
            get { return _doNotDelete; }
            internal set { this._doNotDelete = value; }
        }

        internal bool AllowFilterChange;

        internal RecordStatus status;

        internal string label;
        internal string description;
        internal FilterTypeEnum filterType;

        public FilterTypeEnum FilterType
        {
            get { return this.filterType; }
            set
            {
                // The status field is written directly, so a differing value marks Change even
                // when the filter was Insert.
                if (filterType != value)
                    this.status = RecordStatus.Change;
                this.filterType = value;
            }
        }

        public string GroupLabel { get; set; }

        public string Label
        {
            get { return this.label; }
            set
            {
                // The Label getter returns label, so this compares the stored value with the new
                // one.
                if (this.Label != value)
                    this.status = RecordStatus.Change;

                this.label = value;
            }
        }

        public string Description
        {
            get { return this.description; }
            set
            {
                if (value != this.description)
                    this.status = RecordStatus.Change;

                this.description = value;
            }
        }

        public RecordStatus Status
        {
            get { return this.status; }
            set
            {
                // An Insert record keeps Insert. After the assignment, FilterId becomes -1
                // whenever the status ends as Insert. For example, Clean to Insert resets
                // FilterId, and Insert to Change leaves Insert and also resets FilterId.
                if (this.status != value)
                {
                    if (this.status != RecordStatus.Insert)
                        this.status = value;

                    if (this.status == RecordStatus.Insert)
                        this.FilterId = -1;
                }
            }
        }

        public int UserId { get; set; }

        public PRIVARA.Common.ProtectionLevels ProtectionLevel { get; set; }

        internal int BaseGroupId;

        public phdBaseListCl<FilterGroupStruc> filterGroups;

        public int CompareTo(FilterStruc struc)
        {
            // Orders by GroupLabel and then by label, using culture-sensitive comparison. A null
            // GroupLabel throws.
            int result = this.GroupLabel.CompareTo(struc.GroupLabel);
            if (result == 0)
                result = this.label.CompareTo(struc.label);

            return result;
        }

        internal void forceStatus(RecordStatus newStat)
        {
            // This bypasses the Insert lock and, like the setter, resets FilterId to -1 when the
            // new status is Insert.
            this.status = newStat;
            if (newStat == RecordStatus.Insert)
                this.FilterId = -1;
        }

        public void Clear()
        {
            IsFunction = false;
            DoNotDelete = false;
            FunctionLabel = String.Empty;
            AllowFilterChange = true;
            // This goes through Status, so an Insert filter stays Insert and its FilterId becomes
            // -1. FilterId, C_ListFilterId, UserId, FilterType and BaseGroupId are not reset.
            this.Status = RecordStatus.Clean;
            // The label and description fields are written directly, so Clear does not mark the
            // filter Change.
            this.label = String.Empty;
            this.description = String.Empty;
            this.GroupLabel = String.Empty;

            // The groups list is created here when it is null.
            if (filterGroups != null)
                filterGroups.Clear();
            else
                filterGroups = new phdBaseListCl<FilterGroupStruc>();
        }
    }
}
