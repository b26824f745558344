using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using System.Data;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.GridEditor;

namespace PRIVARA.GridEditor
{
  /// <summary>
  /// Builds the grid query that shows each case with one date and one amount column pair per
  /// monthly product.
  /// </summary>
  internal class GridEditSelects
  {
    private const string monMonth = "ProductionMonth";
    private const string monAmount = "ProductionAmount";
    private IPhdAdo ado;
    private StringBuilder sb;
    /// <summary>
    /// Refilled by MonthlyProducts on every buildMonthlySelect call, so its contents always match
    /// the last query built.
    /// </summary>
    private List<baseIdClass> productIds;

    /// <summary>
    /// Constructor.
    /// </summary>
    internal GridEditSelects()
    {
      sb = new StringBuilder();
      // Private connection used only to read the product list, separate from the caller's working
      // connection.
      ado = phdSqlDalCl.CreatePhdSqlDal(true, "");
    }
    /// <summary>
    /// Supplies the select statement to query the db for the monthly production values of the cases in the current imput data set.
    /// </summary>
    /// <param name="workingAdo">
    /// This Ado has to be as workingAdo and not just an Ado. It must be the same Ado object used to create the table tableName in the calling procedure.
    /// </param>
    /// <param name="selectStatement">Returns the constructed select statement.</param>
    /// <param name="tableName">Create table name. Since the Grid Editor has two set of tables, one for normal case oriented and one for imput set oriented data,
    /// it has to be passed in.</param>
    internal void buildMonthlySelect(IPhdAdo workingAdo, out string selectStatement, string tableName)
    {
      string txtitem;
      string tableItem;
      string labelItem;
      int i;
      List<string> tableList = new List<string>();

      // Make sure the string builder object does not have any stale stuff in it.
      if (sb.Length > 0)
      {
        sb.Remove(0, sb.Length);
      }

      // This has to be done up front.
      MonthlyProducts();

      // clear the ado for reuse.
      workingAdo.clearParameters();

      sb.Append("select cc.CaseCaseId [Case ID], cc.Label [Case Name]" + (productIds.Count > 0 ? ", " : ""));
      for (i = 0; i < productIds.Count; i++)
      {
        // Each product gets its own join alias, e.g. product 12 becomes alias cmp12 and parameter
        // @inParam12.
        tableItem = "cmp" + productIds[i].id.ToString();
        workingAdo.AddInputParameter<int>("inParam" + productIds[i].id.ToString(), productIds[i].id);
        labelItem = productIds[i].label;

        // Add date.
        sb.Append("isnull(convert(varchar(12), " + tableItem + "." + monMonth + ", 101), '') [Date " + labelItem + "], ");

        // Add amount column.
        sb.Append("isnull(" + tableItem + "." + monAmount + ", 0) [" + labelItem + "]");

        // Add comma.
        if (i <= productIds.Count - 2)
        {
          sb.Append(", ");
        }

        // Add the outer joins while we are at it.
        txtitem = "left outer join Cases.MonthlyProduction " + tableItem + " on " + tableItem + ".CaseCaseId = cc.CaseCaseId " +
          "and " + tableItem + ".CorpProductId = @inParam" + productIds[i].id.ToString() + " ";
        tableList.Add(txtitem);
      }

      sb.Append(" from " + tableName + " grid ");
      sb.Append("inner join Cases.Cases cc on cc.CaseCaseId = grid.CaseId ");
      for (i = 0; i < tableList.Count; i++)
      {
        sb.Append(tableList[i]);
      }

      // Bind.
      selectStatement = sb.ToString();
    }
    /// <summary>
    /// Build the monthly products table.
    /// </summary>
    internal void MonthlyProducts()
    {
      // make sure the productIds list is initialized.
      if (productIds == null)
      {
        productIds = new List<baseIdClass>();
      }
      else
      {
        productIds.Clear();
      }

      ado.clearParameters();

      // Bit 4 of UsedBy marks the products for monthly history; the same mask is checked again on
      // each row read.
      ado.AddInputParameter<int>("inBaseType", 4);
      ado.CmdType = CommandType.Text;
      ado.CmdText = "select cp.CorpProductId, cp.Label, cp.usedBy\r\n" +
                    "          from Corp.product cp\r\n" +
                    "          where ((cp.UsedBy & 4) = 4);";

      try
      {
        ado.openConnection();
        ado.ExecuteReader();
        while (ado.Read())
        {
          if ((ado.GetInt32(2) & 4) == 4)
          {
            baseIdClass bic = new baseIdClass();

            bic.id = ado.GetInt32(0);
            bic.label = ado.GetString(1).Trim();
            productIds.Add(bic);
          }
        }
      }
      catch (Exception e)
      {
        // Wraps any read failure so the caller sees a grid-specific message; the connection is
        // still closed in finally.
        throw new Exception("Cannot load product list for the Grid Editor display.", e);
      }
      finally
      {
        if (ado.State != ConnectionState.Closed)
        {
          ado.closeConnection();
        }
      }
    }

  }
}
