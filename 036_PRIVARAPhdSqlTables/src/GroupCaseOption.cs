/*
 * Supplies option lists for group cases, each read from a defaults label table and kept once it
 * has rows. GroupCasePropertyLists exposes five lists, and each is loaded on first read by
 * fillList with a different GroupCaseEnum value. The SumPlot value reads the group types table,
 * while the other four filter the case group types table by that value. Each row becomes a
 * GroupCaseOption. All reads share one data access object made in the constructor, and any failure
 * is wrapped in a single exception after the connection is closed.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables
{
  /// <summary>
  /// One selectable entry made of a numeric value, a label, a description and a tooltip; only the
  /// tooltip can be set from outside this assembly.
  /// </summary>
  public class GroupCaseOption
  {
    public int EnumValue { get; internal set; }
    public string Label { get; internal set; }
    public string Description { get; internal set; }
    public string TooTip { get; set; }

    public GroupCaseOption(int v, string lbl, string desc, string tt)
    {
      this.EnumValue = v;
      this.Label = lbl;
      this.Description = desc;
      this.TooTip = tt;
    }
  }

  public class GroupCasePropertyLists
  {
    /// <summary>
    /// Created once in the constructor and reused by every fillList call, which resets its
    /// parameters and command before each use.
    /// </summary>
    IPhdAdo ado;

    public GroupCasePropertyLists()
    {
      ado = phdSqlDalCl.CreatePhdSqlDal(true, "Group Case Property");
    }

    /// <summary>
    /// On finalization the data access object is handed to TableIdCl.removeFromList.
    /// </summary>
    ~GroupCasePropertyLists()
    {
      TableIdCl.removeFromList(ado);
    }

    List<GroupCaseOption> caseTypeList;
    public List<GroupCaseOption> CaseTypeList
    {
      get
      {
        // A list that came back empty is not kept, so every read of the property runs the query
        // again until it returns rows; the other four properties follow the same rule.
        if ((caseTypeList == null) || (caseTypeList.Count <= 0))
        {
          caseTypeList = fillList(GroupCaseEnum.SumPlot);
        }
        return caseTypeList;
      }
    }
    List<GroupCaseOption> economicLifeList;
    public List<GroupCaseOption> EconomicLifeList
    {
      get
      {
        if ((economicLifeList == null) || (economicLifeList.Count <= 0))
        {
          economicLifeList = fillList(GroupCaseEnum.EconomicLife);
        }
        return economicLifeList;
      }
    }

    List<GroupCaseOption> caseLifeList;
    public List<GroupCaseOption> CaseLifeList
    {
      get
      {
        if ((caseLifeList == null) || (caseLifeList.Count <= 0))
        {
          caseLifeList = fillList(GroupCaseEnum.CaseLife);
        }
        return caseLifeList;
      }
    }

    List<GroupCaseOption> volumeGatherList;
    public List<GroupCaseOption> VolumeGatherList
    {
      get
      {
        if ((volumeGatherList == null) || (volumeGatherList.Count <= 0))
        {
          volumeGatherList = fillList(GroupCaseEnum.VolumeGather);
        }
        return volumeGatherList;
      }
    }

    List<GroupCaseOption> volumeInterestList;
    public List<GroupCaseOption> VolumeInterestList
    {
      get
      {
        if ((volumeInterestList == null) || (volumeInterestList.Count <= 0))
        {
          volumeInterestList = fillList(GroupCaseEnum.VolumeInterest);
        }
        return volumeInterestList;
      }
    }

    /// <summary>
    /// Builds a new list from one query chosen by typeId and returns it; the caller stores the
    /// result in its field.
    /// </summary>
    private List<GroupCaseOption> fillList(GroupCaseEnum typeId)
    {
      List<GroupCaseOption> workList = new List<GroupCaseOption>();
      ado.clearParameters();
      ado.AddInputParameter<byte>("inTypeId", (byte)typeId);
      ado.CmdType = System.Data.CommandType.Text;
      // SumPlot reads group types with values below 50, drops two labels by name and orders the
      // rows by value.
      if (typeId == GroupCaseEnum.SumPlot)
      {
        ado.CmdText = @"select lcgt.EnumValue, lcgt.Label, lcgt.Description, lcgt.toolTip
          from PhdDefaults.Labels.GroupTypes lcgt
          where lcgt.enumvalue < 50  -- skip incremental and recompletion cases here
            AND lcgt.Label <> 'Non-GEL Allocation' -- Non-GEL Allocation should be removed
            AND lcgt.Label <> 'Income Tax' -- Income Tax should be removed for now
          order by lcgt.EnumValue; ";
      }
      else
      {
        // The fourth column is selected as an empty string, so every option from this query has an
        // empty tooltip.
        ado.CmdText = @"select lcgt.EnumValue, lcgt.Label, lcgt.Description, ''
          from PhdDefaults.Labels.CaseGrptypes lcgt
          where lcgt.GroupType = @inTypeId
          order by lcgt.Grouptype, lcgt.EnumValue;";
      }
      try
      {
        ado.openConnection();
        ado.ExecuteReader();

        while (ado.Read())
        {
          // Columns are read by position 0 to 3, so both query texts must keep this column order.
          workList.Add(new GroupCaseOption(ado.GetInt32(0), ado.GetString(1).Trim(), ado.GetString(2).Trim(), ado.GetString(3).Trim()));
        }
      }
      catch (Exception ex)
      {
        // The original error is kept as the inner exception.
        throw new Exception("Unable to load the list values.", ex);
      }
      finally
      {
        // Runs on success and on failure, and closes only a connection that is still open.
        if (ado.State != System.Data.ConnectionState.Closed)
          ado.closeConnection();
      }
      return workList;
    }

  }
}
