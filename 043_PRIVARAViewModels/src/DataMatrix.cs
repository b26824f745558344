using System;
using System.Collections.Generic;
using PRIVARA.Core;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// A grid of values for display: the columns, and the rows each holding one value per column.
    /// </summary>
    public class DataMatrix
    {
        public List<MatrixColumn> Columns { get; set; } = new List<MatrixColumn>();

        public MatrixRows Rows { get; set; } = new MatrixRows(new List<object[]>());
    }

    public class MatrixColumn
    {
        public string Name { get; set; }

        public bool IsReadOnly { get; set; }
    }

    public class MatrixRows : List<object[]>
    {
        public MatrixRows(IEnumerable<object[]> rows) : base(rows)
        {
        }
    }

    /// <summary>
    /// A matrix row shown behind a leading label column: Objects holds the row's values, one
    /// column behind the display.
    /// </summary>
    public class MatrixDetail
    {
        public object Objects { get; set; }
    }
}
