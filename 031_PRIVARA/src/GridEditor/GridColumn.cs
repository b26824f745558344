/*
 * Loads the grid editor's column metadata for one column group and keeps it as a list of
 * GridColumn records. LoadColumns runs one query that joins column, actual-column, table and join
 * metadata. FillAndAddColumn turns each reader row into a GridColumn, adds it to columnList and
 * passes the row's left table id to Joins. Joins is built on the same IPhdAdo instance, so both
 * objects work through one connection and command state.
 */
using System;
using System.Collections.Generic;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using System.Data;
using PRIVARA.Constants;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.GlobalEditor;

namespace PRIVARA.GridEditor
{
    /// <summary>
    /// One row of column metadata. Join-related numbers are 0 and JoinType is 254 when the column's
    /// table has no join, because the query replaces NULLs with those values.
    /// </summary>
    class GridColumn
    {
        internal int C_ListColumnsId;
        internal int C_ListColumnGroupsId;
        internal string DisplayLabel;
        internal byte SourceId;
        internal byte OperatorId;
        internal int GeActionId;
        internal int C_ListActualColumnId;
        internal int C_ListTablesId;
        internal string ColumnType;
        internal string alias { get; set; }
        internal string SelectColumn;
        internal int SelectColumnTableId;
        internal int C_ListJoinsId;
        internal int C_ListTablesIdLeft;
        internal byte JoinType;
    }

    class GridColumns
    {
        IPhdAdo ado;
        internal phdBaseListCl<GridColumn> columnList;
        internal C_ListJoinList Joins;
        internal List<int> joinList;

        /// <summary>
        /// Joins gets the same ado instance as this object rather than one of its own.
        /// </summary>
        internal GridColumns(IPhdAdo ado)
        {
            this.ado = ado;
            columnList = new phdBaseListCl<GridColumn>();
            joinList = new List<int>();
            Joins = new C_ListJoinList(this.ado);
        }

        /// <summary>
        /// The enum value is cast to int and used as the column-group filter. The inner join keeps
        /// only columns that have an actual-column row. The outer joins add table and join data
        /// where it exists, and isnull turns NULL into 0, an empty string or 254 so the typed
        /// getters in FillAndAddColumn never see DBNull. The connection is opened only if it is not
        /// already open and is closed in finally. Any failure is rethrown wrapped, with the
        /// original as the inner exception.
        /// </summary>
        internal void LoadColumns(GridTableEnum tableId)
        {
            ado.clearParameters();
            ado.AddInputParameter<int>("inColumnGroupid", (int)tableId);
            ado.CmdType = System.Data.CommandType.Text;
            ado.CmdText = @"select lc.C_ListColumnsId, lc.C_ListColumnGroupsId, lc.Label,
                 lc.SourceId, lc.OperatorId, lc.GeActionId,
                 isnull(lac.C_ListActualColumnId, 0), isnull(lac.C_ListTablesId, 0), isnull(lac.ColumnType, ''),
                 isnull(lac.SelectColumn, ''), isnull(lac.SelectColumnTableId,0),
                 isnull(lj.C_ListJoinsId, 0), isnull(lj.C_ListTablesIdLeft, 0), isnull(lj.C_ListTablesIdRight,0), 
                 isnull(lj.JoinType, 254), isnull(lj.JoinClause, ''), isnull(lt.Alias, '')
          from metaData.Columns lc 
          inner join metaData.ActualColumn lac on 
            lac.C_ListColumnsId = lc.C_ListColumnsId
          left outer join metaData.Tables lt on 
            lt.C_ListTablesId = lac.C_ListTablesId
          left outer join metaData.Joins lj on 
            lj.C_ListTablesId = lt.C_ListTablesId   
          left outer join metaData.JoinFields ljf on 
            ljf.C_ListJoinsId = lj.C_ListJoinsId   
          where lc.C_ListColumnGroupsId = @inColumnGroupid";
            try
            {
                if (ado.State != ConnectionState.Open)
                {
                    ado.openConnection();
                }
                ado.ExecuteReader();
                while (ado.Read())
                {
                    FillAndAddColumn();
                }
            }
            catch (Exception e)
            {
                throw new Exception("Unable to load Grid Editor Columns.", e);
            }
            finally
            {
                if (ado.State != ConnectionState.Closed)
                {
                    ado.closeConnection();
                }
            }
        }
        /// <summary>
        /// Must run while the reader is positioned on a row. Values are read by ordinal, so the
        /// order of the select list maps each value to its field. Ordinal 15 is not read.
        /// </summary>
        private void FillAndAddColumn()
        {
            GridColumn gc = new GridColumn();
            gc.C_ListColumnsId = ado.GetInt32(0);
            gc.C_ListColumnGroupsId = ado.GetInt32(1);
            gc.DisplayLabel = ado.GetString(2).Trim();
            gc.SourceId = ado.GetByte(3);
            gc.OperatorId = ado.GetByte(4);
            gc.GeActionId = ado.GetInt32(5);
            gc.C_ListActualColumnId = ado.GetInt32(6);
            gc.C_ListTablesId = ado.GetInt32(7);
            gc.ColumnType = ado.GetString(8).Trim();
            gc.SelectColumn = ado.GetString(9).Trim();
            gc.SelectColumnTableId = ado.GetInt32(10);
            gc.C_ListJoinsId = ado.GetInt32(11);
            gc.C_ListTablesIdLeft = ado.GetInt32(12);
            // Every row passes its left table id here, including rows with no join, where the id
            // is 0.
            Joins.AddGridTableId(gc.C_ListTablesIdLeft);
            gc.C_ListTablesId = ado.GetInt32(13);
            gc.JoinType = ado.GetByte(14);
            gc.alias = ado.GetString(16).Trim();
            columnList.AddFromRead(gc);
        }
    }
}
