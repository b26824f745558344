/*
 * Holds one column group with its id, application label, label, description and column list, and
 * tracks edits through Dirty, which the public Label and Description setters raise only when they
 * receive a different value. Groups order by Label in both CompareTo and Compare, using
 * culture-sensitive string comparison.
 */
using System;
using System.Collections.Generic;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.CaseList
{
    public class C_ListColumnGroupsStruc : IComparer<C_ListColumnGroupsStruc>, IComparable<C_ListColumnGroupsStruc>
    {
        private string appLabel;
        private string description;
        private string label;

        /// <summary>
        /// Raised by the Label and Description setters and lowered only by Clear.
        /// </summary>
        public bool Dirty { get; internal set; }

        public int C_ListColumnGroupsId { get; internal set; }

        public string AppLabel 
        { 
            get { return appLabel; }
            internal set { this.appLabel = value; } 
        }

        public string Label 
        {
            get {return label;}
            set 
            { 
                if (label != value)
                    Dirty = true;
                label = value; 
            }
        }

        public string Description 
        {
            get { return description; }
            set 
            {
                if (description != value)
                    Dirty = true;
                description = value; 
            }
        }

        public phdBaseListCl<C_ListColumnsStruc> ColumnsList;
        /// <summary>
        /// Clear the structure.
        /// </summary>
        public void Clear()
        {
            this.C_ListColumnGroupsId = -1;
            appLabel = String.Empty;
            Label = String.Empty;
            description = String.Empty;
            // Dirty is reset last because the Label assignment above goes through its setter,
            // which raises Dirty whenever Label was not already empty.
            Dirty = false;
        }

        public int CompareTo(C_ListColumnGroupsStruc inStruc)
        {
            return (this.Label.CompareTo(inStruc.Label));
        }

        public int Compare(C_ListColumnGroupsStruc ls, C_ListColumnGroupsStruc rs)
        {
            return(ls.Label.CompareTo(rs.Label));
        }
    }
}
