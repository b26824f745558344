/*
 * Loads two label lists from stored procedures on a DAL created under the "gasEnergy" label:
 * energy factors and models. Both load when the object is built, and both turn a failed read into
 * an empty list instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Text;
using PRIVARA.PhdSql.CreateDal;
using System.Data;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Common;
using PRIVARA.Constants;


namespace PRIVARA.PhdSql.Tables.Corp
  {
  /// <summary>
  /// The constructor runs both queries, so each new instance means two database round trips.
  /// </summary>
  public class engeryFactorList
    {
    internal List<enrgryFactorLabels> enrgyFactorsList;
    public List<enrgryFactorLabels> modelsFactorsList;

    public engeryFactorList()
      {
      fillList(); //fills the energyFactorList
      fillModelList();
      }

    /// <summary>
    /// Empties the lists but keeps them non-null, so later Count checks still work.
    /// </summary>
    public void Clear()
      {
      if (enrgyFactorsList != null)
        {
        enrgyFactorsList.Clear();
        }
      if (modelsFactorsList != null)
        {
        modelsFactorsList.Clear();
        }
      }

    public void fillList()
      {
      enrgryFactorLabels labels;
      string connLabel;
      PhdSqlConnStrCl connInfo;
      IPhdAdo ado;

      connLabel = "gasEnergy"; ;
      connInfo = phdSqlDalCl.GetDefaultConnStr();
      ado = phdSqlDalCl.CreatePhdSqlDal(connLabel, connInfo);
      // Each call starts from a new list, so calling it again replaces the old entries rather than
      // duplicating them.
      enrgyFactorsList = new List<enrgryFactorLabels>();
      ado.clearParameters();
      ado.CmdType = CommandType.StoredProcedure;
      ado.CmdText = "corp.readEnergyfactorList";

      try
        {
        ado.openConnection();
        ado.ExecuteReader();

        while (ado.Read())
          {
          labels = new enrgryFactorLabels();
          labels.conventioId = ado.GetInt32(0);
          // The label joins two trimmed columns with a slash. For example, " BTU " and "scf" give
          // "BTU/scf".
          labels.label = ado.GetString(1).Trim() + @"/" + ado.GetString(2).Trim();
          labels.unitId = 0;
          enrgyFactorsList.Add(labels);
          }
        }
      catch (Exception)
        {
        // Any read failure leaves an empty list, which callers take as "refill later".
        enrgyFactorsList.Clear();
        }
      finally
        {
        // The named DAL is destroyed on every exit path, success or failure.
        phdSqlDalCl.DestroyPhdSqlDal(connLabel);
        if (ado.State != ConnectionState.Closed)
          {
          ado.closeConnection();
          }
        }
      }

    public void fillModelList()    
      {
      enrgryFactorLabels labels;
      string connLabel;
      PhdSqlConnStrCl connInfo;
      IPhdAdo ado;

      connLabel = "gasEnergy"; ;
      connInfo = phdSqlDalCl.GetDefaultConnStr();
      ado = phdSqlDalCl.CreatePhdSqlDal(connLabel, connInfo);
      // Unlike fillList, this reuses an existing list and appends to it, so it should run only
      // when the list is empty.
      if (modelsFactorsList == null)
        {
        modelsFactorsList = new List<enrgryFactorLabels>();
        }
      ado.clearParameters();
      ado.CmdType = CommandType.StoredProcedure;
      ado.CmdText = "corp.readModelsList";

      try
        {
        ado.openConnection();
        ado.ExecuteReader();

        while (ado.Read())
          {
          labels = new enrgryFactorLabels();
          labels.conventioId = ado.GetInt32(0);
          labels.label = ado.GetString(1).Trim() + @"/" + ado.GetString(2).Trim();
          labels.unitId = 0;
          modelsFactorsList.Add(labels);
          }
        }
      catch (Exception)
        {
        modelsFactorsList.Clear();
        }
      finally
        {
        phdSqlDalCl.DestroyPhdSqlDal(connLabel);
        if (ado.State != ConnectionState.Closed)
          {
          ado.closeConnection();
          }
        }
      }
    }
  }
