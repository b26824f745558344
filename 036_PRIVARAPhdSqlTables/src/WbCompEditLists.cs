/*
 * Loads the three lists for the wellbore and completion edit dialog from one stored procedure
 * whose result sets arrive in a fixed order: datum, then status, then direction. LoadLists empties
 * all three lists and calls FillLists. FillLists reads each result set into its list through
 * AddRow and closes the connection in every case. LoadLists wraps any failure in one exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using PRIVARA.Common;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.PhdSql.Tables
{
  /// <summary>
  /// One list entry, an integer id and a trimmed label.
  /// </summary>
  public class wbCompOption
  {
    public int Id { get; set; }
    public String Label { get; set; }
  }

  public class WbCompEditLists
  {
    IPhdAdo ado;

    private List<wbCompOption> datumList;
    public List<wbCompOption> DatumList { get { return datumList; } }

    private List<wbCompOption> directionList;
    public List<wbCompOption> DirectionList { get { return directionList; } }

    private List<wbCompOption> statusList;
    public List<wbCompOption> StatusList { get { return statusList; } }

    public WbCompEditLists()
    {
      ado = phdSqlDalCl.CreatePhdSqlDal(true, "WbCompEditLists");
      datumList = new List<wbCompOption>();
      statusList = new List<wbCompOption>();
      directionList = new List<wbCompOption>();
    }

    /// <summary>
    /// On finalization the data access object is handed to TableIdCl.removeFromList.
    /// </summary>
    ~WbCompEditLists()
    {
      TableIdCl.removeFromList(ado);
    }

    public void LoadLists()
    {
      // Emptied before loading, so a reload never appends to old entries.
      datumList.Clear();
      statusList.Clear();
      directionList.Clear();
      try
      {
        FillLists();
      }
      catch (System.Exception ex)
      {
        throw new Exception("Unable to load the Lists for the Wellbore and Completion edit dialog.", ex);
      }

    }

    private void FillLists()
    {
      ado.clearParameters();
      ado.CmdType = CommandType.StoredProcedure;
      ado.CmdText = @"phdDefaults.labels.LoadWellCompLabels";

      try
      {
        ado.openConnection();
        ado.ExecuteReader();
        // The first result set always goes to the datum list.
        while (ado.Read())
        {
          AddRow(datumList);
        }
        // A missing status set leaves that list empty, as LoadLists cleared it.
        bool moreResults = ado.NextResultSet();
        if (moreResults)
        {
          while (ado.Read())
          {
            AddRow(statusList);
          }
        }
        // The third result set, when present, fills the direction list.
        moreResults = ado.NextResultSet();
        if (moreResults)
        {
          while (ado.Read())
          {
            AddRow(directionList);
          }
        }
      }
      finally
      {
        if (ado.State != ConnectionState.Closed)
          ado.closeConnection();
      }
    }
    
    /// <summary>
    /// Reads the current reader row, column 0 as an int id and column 1 as a trimmed label, and
    /// appends it to the given list.
    /// </summary>
    private void AddRow(List<wbCompOption> lst)
    {
      wbCompOption opt = new wbCompOption();
      opt.Id = ado.GetInt32(0);
      opt.Label = ado.GetString(1).Trim();
      lst.Add(opt);
    }
  }
}
