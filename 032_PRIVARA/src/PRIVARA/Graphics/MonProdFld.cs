namespace PRIVARA.Graphics
{
    // Please note that these enums are used to access indexes in PhdDataReader in this project (Event Manager)
    // and also in Excel and other programs. Please use tables for index, so if change is needed
    // it is accessed by col_xxx e.g
    // int indx = table.Cols["col_cumtodate"].Index;
    // double val = (double)table.Rows[i][indx];
    // It would be best if we can get rid of these enums
    // 18Jul2012 - Pascal VB6 Code PEEventManager/uDbGraphs.pas use index 4,5,6 to return DB values. In the Pascal code(PEEventManager/uDbGraphs.pas) there are too
    // many methods, no alternative decision here. There are also too many places where the code uses too specific logic by referencing indexing directly
    // i.e. QueryResult.GetCellText(5), etc.
    internal enum MonProdFld
    {
        /// <summary>
        /// These numbers are column positions in query results that other programs read, so they
        /// must not be renumbered.
        /// </summary>
        productid = 0,
        prodyear = 1,
        prodmonth = 2,
        prodvalue = 3,
    }
}
