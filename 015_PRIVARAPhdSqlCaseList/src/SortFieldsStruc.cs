using System;
using System.Linq;

using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.CaseList
{
    /// <summary>
    /// One sort or grouping field of a case listing; its Status tracks user changes so the field
    /// can be saved, and it sorts by Sequence.
    /// </summary>
    public class SortFieldsStruc : System.IComparable<SortFieldsStruc>
    {
        private int level;
        private bool place;
        private bool groupField;
        private int sequence;
        private bool totals;
        private PhdSortDirEnum sortDir;
        private RecordStatus status;

        /// <summary>
        /// Clear guarantees this is non-null afterwards; before the first Clear it may be null.
        /// </summary>
        public phdBaseListCl<SubTotalStruc> SubTotalFields;
        
        #region Properties

        /// <summary>
        /// The Table_Column that we are actually getting the data from
        /// </summary>
        public int ActualListTablesId { get; internal set; }
        /// <summary>
        /// The column in the Table_Column - so we know if it is an Id or something else
        /// </summary>
        public string ActualColumnType { get; internal set; }
        /// <summary>
        /// The column in the actual table that we are using... that is found in the ActualListTablesId
        /// </summary>
        public string ActualSelectColumn { get; internal set; }
        /// <summary>
        /// note that this could be the same as the select column... as far as Id's go
        /// </summary>
        public string ActualSortColumn { get; internal set; }
        /// <summary>
        /// The join clause from the active list tables
        /// </summary>
        public string JoinClasue { get; internal set; }
        /// <summary>
        /// the table alias for the actual select column
        /// </summary>
        public string SelectTableAlias { get; internal set; }
        /// <summary>
        /// the table alias for the sort column... it could be the same as the select column
        /// </summary>
        public string SortTableAlias { get; internal set; }
        /// <summary>
        /// if this is not CaseListSpecial.None then it is a special case item
        /// </summary>
        public CaseListSpecial SpecialCase { get; internal set; }
        /// <summary>
        /// keep the sub-query in case it is necessary to sort on it
        /// </summary>
        public string SpecialCaseQuery { get; internal set; }
            
        #endregion

        #region ID references

        public int C_ListSortFieldsId { get; internal set; }
        public int C_ListSortOrderId { get; internal set; }
        /// <summary>
        /// the Id of the original column...
        /// </summary>
        public int C_ListColumnsId { get; set; }
        /// <summary>
        /// what we want the column label to be on screen
        /// </summary>
        public string ColumnLabel { get; set; }
        /// <summary>
        /// if the column is a Foreign Key from a coded table then we will keep the id here
        /// </summary>
        public int IdCodeId { get; internal set; }

        #endregion
                
        /// <summary>
        /// Asc /Desc
        /// </summary>
        public PhdSortDirEnum SortDir 
        { 
            get { return sortDir; }
            set
            {
                // Dirty is set only when the value really changes, so assigning the same direction
                // leaves a clean record clean.
                if (this.sortDir != value)
                {
                    this.Status = RecordStatus.Change;
                }
                this.sortDir = value;
            }
        }

        /// <summary>
        /// GroupHeader level
        /// </summary>
        public int Level 
        {
            get { return level; }
            set
            {
                if (this.level != value)
                {
                    this.Status = RecordStatus.Change;
                }
                this.level = value;
            }
        }

        /// <summary>
        /// should we put the totals on a group header
        /// </summary>
        public bool Totals 
        {
            get { return totals; }
            set
            {
                if (this.totals != value)
                {
                    this.Status = RecordStatus.Change;
                }
                this.totals = value;
            }
        }

        /// <summary>
        /// should we show a value change indicator for this field
        /// </summary>
        public bool Place 
        {
            get { return place; }
            set
            {
                if (this.place != value)
                {
                    this.Status = RecordStatus.Change;
                }
                this.place = value;
            }
        }

        /// <summary>
        /// should we group off this field
        /// </summary>
        public bool GroupField {
            get { return groupField; }
            set
            {
                if (this.groupField != value)
                {
                    this.Status = RecordStatus.Change;
                }
                this.groupField = value;
            }
        }

        /// <summary>
        /// the place in the scheme of things
        /// </summary>
        public int Sequence 
        {
            get { return sequence; }
            set
            {
                if (this.sequence != value)
                {
                    this.Status = RecordStatus.Change;
                }
                this.sequence = value;
            }
        }

        /// <summary>
        /// we don't want the user to delete this field... so we do not allow them access to this at this time
        /// </summary>
        public bool DoNotDelete { get; internal set; }

        /// <summary>
        /// this indicates we are using a field that can be treated as a group off of...
        /// </summary>
        public bool CanGroup { get; set; }

        /// <summary>
        /// this column can a Subtotal column... IE it is a number field to be subtotaled on
        /// </summary>
        public bool SubTotalColumn { get; internal set; }

        /// <summary>
        /// Every tracked setter below routes its change through here, so the New lock also applies
        /// to them.
        /// </summary>
        public RecordStatus Status 
        {
            get { return status; }
            set
            {
                // Once Status is New it is locked, so a later set such as Dirty or Empty is
                // ignored and a new row is never turned into an update; only forceStatus can move
                // it off New.
                if (this.status != RecordStatus.Insert)
                {
                    this.status = value;
                }
            }
        }

        /// <summary>
        /// Resets every field to its empty value. The setters mark the record Dirty along the way,
        /// then Status is set to Empty last so Empty is what remains, unless the record is New,
        /// which keeps New.
        /// </summary>
        public void Clear()
        {
            // -1 marks ids that have no database row yet.
            this.C_ListSortFieldsId = -1;
            this.C_ListSortOrderId = -1;
            this.C_ListColumnsId = -1;
            this.ColumnLabel = string.Empty;
            this.SortDir = PhdSortDirEnum.None;
            this.Level = 0;
            this.Totals = false;
            this.Place = false;
            this.GroupField = false;
            // -1 marks an unplaced field; CompareTo sorts such fields ahead of every field with
            // sequence 0 or higher.
            this.Sequence = -1;
            this.DoNotDelete = false;
            // This must come after the property resets above, otherwise their Dirty marking would
            // overwrite Empty.
            this.Status = RecordStatus.Clean;
            // An existing subtotal list is emptied in place rather than replaced, so anything
            // already holding that list sees it empty; the list is only created when it is null.
            if (this.SubTotalFields != null)
            {
                this.SubTotalFields.Clear();
            }
            else
            {
                this.SubTotalFields = new phdBaseListCl<SubTotalStruc>();
            }
            this.ActualSelectColumn = string.Empty;
            this.ActualSortColumn = string.Empty;
            this.ActualColumnType = string.Empty;

        }

        /// <summary>
        /// To make sure the object gets replaced with a non-dirty item from the database
        /// </summary>
        /// <param name="newStat"></param>
        internal void forceStatus(RecordStatus newStat)
        {
            // Writes the field directly, bypassing the Status setter, so this is the only way to
            // change a record out of New.
            this.status = newStat;
        }

        /// <summary>
        /// Orders by Sequence only, so fields with equal Sequence compare as equal and their order
        /// after a sort is not fixed. Passing null throws a NullReferenceException.
        /// </summary>
        public int CompareTo(SortFieldsStruc compStruc)
        {
            return this.Sequence.CompareTo(compStruc.Sequence);
        }
    }
}
