/*
 * Finds databases whose compatibility level is below 130 and whose names start with phd_ or match
 * one of the four support databases. If the login may alter databases, it raises them all to 130
 * in one batch. The outcome is a DatabaseUpgradeEnum: success when nothing needs changing or the
 * alter works, NoAlterDbPermission when the right is missing, and SetCompatabilityModeFailed on
 * any exception during the query.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.ManageDatabase
{
  /// <summary>
  /// find and update a database that is not a Sql2016 compatabiliy
  /// </summary>
  public class compatabilityMode
  {
    const string compatLevel = "130;";
    /// <summary>
    /// [_] makes the underscore literal in LIKE, so phd_sales matches but phdsales does not.
    /// </summary>
    const string readCompatLevels = "select d.name " + "\r\n" +
      "      from sys.databases d " + "\r\n" +
      "      where ((d.name like('phd[_]%')) or " + "\r\n" +
      "             (d.name in('phdusers', 'phddefaults', 'phdrules', 'phdreports'))) and" + "\r\n" +
      "              d.compatibility_level < 130;";

    PhdSqlConnStrCl connStr;

    public compatabilityMode(PhdSqlConnStrCl connStr)
    {
      this.connStr = connStr;
    }

    /// <summary>
    /// search and update phd databases not using Sql2016 compat
    /// </summary>
    /// <returns></returns>
    public DatabaseUpgradeEnum checkCompatability()
    {
      DatabaseUpgradeEnum retv = DatabaseUpgradeEnum.DatabaseUpgradeSuccess;
      List<string> dbsToUpdate = new List<string>();

      // Uses a DAL instance registered under the name tempDb and destroys it in finally, so the
      // next call starts with a fresh one.
      IPhdAdo ado = phdSqlDalCl.CreatePhdSqlDal("tempDb", connStr);
      ado.AddInputParameter("dummy", 0);
      ado.clearParameters();
      ado.CmdType = CommandType.Text;
      ado.CmdText = readCompatLevels;
      try
      {
        ado.openConnection();
        ado.ExecuteReader();
        while (ado.Read())
        {
          dbsToUpdate.Add(ado.GetString(0).Trim());
        }
        if (dbsToUpdate.Count > 0)
        {
          if (checkAlterDbPermission())
          {
            // The reader is closed before the alter batch runs on the same ado object.
            ado.CloseReader();
            retv = updateCompatability(ado, dbsToUpdate);
          }
          else
          {
            retv = DatabaseUpgradeEnum.NoAlterDbPermission;
          }
        }
      }
      catch (Exception)
      {
        retv = DatabaseUpgradeEnum.SetCompatabilityModeFailed;
      }
      finally
      {
        if (ado.State != ConnectionState.Closed)
        {
          ado.closeConnection();
        }
        phdSqlDalCl.DestroyPhdSqlDal("tempDb");
      }
      return retv;
    }

    DatabaseUpgradeEnum updateCompatability(IPhdAdo ado, List<string> dbNames)
    {
      DatabaseUpgradeEnum retv = DatabaseUpgradeEnum.DatabaseUpgradeSuccess;

      // Each name is bracketed with any ] doubled, so phd_a]b becomes [phd_a]]b]. All statements
      // are joined into one batch, so one failing statement reports failure for the whole call.
      string alterCompat = "alter database [#dbName#] set compatibility_level = 130;";
      StringBuilder command = new StringBuilder();
      for (int i = 0; i < dbNames.Count; i++)
      {
        command.Append(alterCompat.Replace("#dbName#", dbNames[i].Replace("]", "]]")));
      }

      ado.clearParameters();
      ado.CmdType = CommandType.Text;
      ado.CmdText = command.ToString();
      try
      {
        ado.ExecuteNonQuery();
      }
      catch (Exception)
      {
        retv = DatabaseUpgradeEnum.SetCompatabilityModeFailed;
      }
      return retv;
    }

    bool checkAlterDbPermission()
    {
      // Uses its own named DAL instance and destroys it straight after the check.
      DbPermissions permission = new DbPermissions(connStr.SrvLabel, connStr.DataBaseLabel, "compatabilityModeCheck");
      bool retv = permission.AlterDbPermissions();
      phdSqlDalCl.DestroyPhdSqlDal("compatabilityModeCheck");
      return retv;
    }

  }
}
