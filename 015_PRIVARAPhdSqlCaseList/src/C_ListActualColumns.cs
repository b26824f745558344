/*
 * Loads metadata rows for a set of list-column ids by joining metaData.ActualColumn with
 * metaData.Tables and returns them as a list of row objects. The caller passes the ids as a
 * comma-separated string. readActualColumns rebuilds that string from its integer pieces, puts it
 * into the SQL text, runs the query on the connection made in the constructor, and closes the
 * connection before it returns or throws.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.CaseList
{
   /// <summary>
   /// Holds one result row; TableName and TableAlias come from the joined metaData.Tables row.
   /// </summary>
   internal class C_ListActualColumnsStruc
   {
      internal int C_ListActualColumnsId;
      internal int C_ListColumnsId;
      internal int C_ListTablesId;

      internal string ColumnLabel;
      internal string ColumnAlias;
      internal string ColumnType;
      internal string TableName;
      internal string TableAlias;
   }

   internal class C_ListActualColumns
   {
      IPhdAdo ado;
      internal C_ListActualColumns()
      {
         ado = phdSqlDalCl.CreatePhdSqlDal(true);
      }

      internal
      List<C_ListActualColumnsStruc> readActualColumns(StringBuilder colIds)
      {
         List<C_ListActualColumnsStruc> C_Ret = new List<C_ListActualColumnsStruc>();

         StringBuilder safeIds = new StringBuilder();
         // Keeps only the pieces that parse as integers, so " 3, x,7" becomes "3,7".
         foreach (string part in colIds.ToString().Split(','))
         {
            int id;
            if (int.TryParse(part.Trim(), out id))
            {
               if (safeIds.Length > 0)
                  safeIds.Append(",");
               safeIds.Append(id);
            }
         }

         ado.clearParameters();
         // The id list is concatenated into the SQL text rather than passed as parameters, so only
         // the integers rebuilt above reach the query.
         ado.CmdText = @"select lac.C_ListActualColumnId, lac.C_ListColumnsId, 
                 lac.C_ListTablesId,
                 lac.ColumnLabel, lac.ColumnAlias, lac.ColumnType, 
                 lt.TableName, lt.Alias  
          from metaData.ActualColumn lac 
          inner join metaData.Tables lt on 
            lt.C_ListTablesId = lac.C_ListTablesId
          where (lac.C_ListColumnsId in (" + safeIds.ToString() + "));";

         ado.CmdType = CommandType.Text;
         try
         {
            ado.openConnection();
            ado.ExecuteReader();
            while (ado.Read())
            {
               C_ListActualColumnsStruc col = new C_ListActualColumnsStruc();
               // The ordinals follow the select list's column order, so reordering that list
               // breaks this mapping.
               col.C_ListActualColumnsId = ado.GetInt32(0);
               col.C_ListColumnsId = ado.GetInt32(1);
               col.C_ListTablesId = ado.GetInt32(2);
               col.ColumnLabel = ado.GetString(3).Trim();
               col.ColumnAlias = ado.GetString(4).Trim();
               col.ColumnType = ado.GetString(5).Trim();
               col.TableName = ado.GetString(6).Trim();
               col.TableAlias = ado.GetString(7).Trim();
               C_Ret.Add(col);
            }
         }
         catch (Exception exp)
         {
            // Any failure from opening, executing or reading is rethrown with the original
            // exception kept as the inner exception.
            throw new Exception("Unable to read the Actual Columns.", exp);
         }
         finally
         {
            // Runs on both success and failure, and closes the connection only when it is not
            // already closed.
            if (ado.State != ConnectionState.Closed)
               ado.closeConnection();
         }
         return C_Ret;
      }
   }
}
