/*
 * Describes how grid columns appear and may be edited. A labeled group holds display elements, and
 * each element carries its position, label, edit status, control and data type. Two comparers sort
 * elements by Sequence or by label. A small record holds an id, label and description for
 * drop-down lists.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.ComponentModel;
using PRIVARA.Common;
using static PRIVARA.Constants.Extensions;
using PRIVARA.GlobalEditor;

using gridEditUpdate;

namespace PRIVARA.GridEditor
{
    public class GridUserDisplay
    {

        public string GroupLabel { get; set; }
        public List<GridUserDisplayElement> gridDisplayElement;
    }

    public class GridUserDisplayElement
    {
        public int BaseColumnId { get; set; } // baseParamId for the display column...
        public int Sequence { get; set; }
        public string DisplayLabel { get; set; }

        GridEditStatusEnum editStatus;
        public GridEditStatusEnum EditStatus { get { return editStatus; } set { editStatus = value; } }
        public Boolean AllowUserEdit { get; internal set; }
        public GridEditControlEnum EditControl { get; set; }
        public Byte DecimalPlaces { get; set; }
        public GridEditSourceEnum ControlSource { get; set; }

        /// <summary>
        /// True only when DataType holds the full type name, such as "System.Boolean"; a short name
        /// like "Boolean" gives false.
        /// </summary>
        public  Boolean IsBooleanData { get { return DataType == "System.Boolean"; } }
        public Boolean IsDateTimeData { get { return DataType == "System.DateTime"; } }

        internal int IdCodeId { get; set; }
        
        internal string IdCodeCol { get; set; }
        internal string DataType { get; set; }
        internal int MaxWidth { get; set; }
        public Boolean AllowIncrement { get; set; }
    }

    public class SortBySequence : IComparer<GridUserDisplayElement>
    {
        public int Compare(GridUserDisplayElement ls, GridUserDisplayElement rs)
        {
            // Sorts in ascending order of Sequence; for example, 3, 1, 2 sorts to 1, 2, 3.
            return ls.Sequence.CompareTo(rs.Sequence);
        }
    }

    public class SortByLabel : IComparer<GridUserDisplayElement>
    {
        public int Compare(GridUserDisplayElement ls, GridUserDisplayElement rs)
        {
            // Labels compare ignoring case, so "price" and "Price" sort as equal.
            return  string.Compare(ls.DisplayLabel, rs.DisplayLabel, true);
        }
    }

    public class DropListData
    {
        public int Id { get; set; }
        public string Label { get; set; }
        public string Description { get; set; }
    }

}
