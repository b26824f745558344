/*
 * Holds the volumetric record of the current case and moves it to and from the database through
 * one shared IPhdAdo. Reading happens either on its own through LoadCaseVolumetrics, which runs
 * dbo.Load_CaseVolumetrics for the current user's case id, or as one step of a larger multi-result
 * read through readCaseVolumetrics. Both paths end in readTheRow, which takes at most one row.
 * writeCaseVolumetrics first deletes pending ids, then upserts only the first list item. The list
 * also carries dirty flags, per-row statuses and a DeletedList that decide what gets written.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using PRIVARA.Common;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
  public class CaseVolumetrics
  {
    private IPhdAdo phdAdo;
		private CurrentUserClass currentUser;

    /// <summary>
    /// Starts empty; the CaseVolumetricsList getter loads it from the database the first time it is
    /// found empty.
    /// </summary>
    internal phdBaseListCl<CaseVolumetricsStruc> cvList;

    #region -- constructors ---
    public CaseVolumetrics(): this(phdSqlDalCl.CreatePhdSqlDal(true, ""))
    {
    }
    public CaseVolumetrics(IPhdAdo ado)
    {
			currentUser = CurrentUserClass.Instance;
      phdAdo = ado;
      cvList = new phdBaseListCl<CaseVolumetricsStruc>();
    }
    #endregion
    
    #region -- properties ---
    public phdBaseListCl<CaseVolumetricsStruc> CaseVolumetricsList
    {
      get
      {
        // Because an empty list counts as not loaded, a case with no stored row is queried again
        // on each access.
        if (cvList == null || cvList.Count <= 0)
          LoadCaseVolumetrics();
        return cvList;
      }
    }

    #endregion
    
    #region -- methods ---
    public void Clear()
    {
      if (cvList != null)
      {
        cvList.Clear();
        // Pending deletes are dropped too, so records removed before a reload are never deleted in
        // the database.
        cvList.DeletedList.Clear();
      }
    }

    /// <summary>
    /// Expects a reader that is already open on an earlier result set and moves it on to this one;
    /// a false result means the batch has no set left here.
    /// </summary>
    internal void readCaseVolumetrics()
    {
      if (!phdAdo.NextResultSet())
        throw new Exception("Call to Next Result Set Case Volumetric failed.");

      if (cvList == null)
				cvList = new phdBaseListCl<CaseVolumetricsStruc>();

      Clear();

      try
      {
        readTheRow();
			}
			catch (Exception e)
			{
				throw new Exception("Current Case, CaseVolumetrics ReadRows failed.", e);
			}
		}

    internal void LoadCaseVolumetrics()
    {

      // Set only when this method opened the connection, so a connection the caller already opened
      // is left open for the caller's later steps.
      bool shouldClose = false;
      // Runs before the connection is opened, so a missing case id throws without touching the
      // database.
      setupTheRead();
      try
      {
        if (phdAdo.State != ConnectionState.Open)
        {
          phdAdo.openConnection();
          shouldClose = true;
        }

        Clear();

        phdAdo.ExecuteReader();

        if (cvList == null)
          cvList = new phdBaseListCl<CaseVolumetricsStruc>();

        readTheRow();

        return;

      }
      catch (Exception err)
      {
        throw new Exception(err.Message);
      }
      finally
      {
        if (shouldClose)
        {
          if (phdAdo.State == ConnectionState.Open)
          {
            phdAdo.closeConnection();
          }
        }
      }
    }

    private void readTheRow()
    {
			CaseVolumetricsStruc cvStruc = new CaseVolumetricsStruc();


			// Only the first row is read; any further rows in the result set are ignored.
			if (phdAdo.Read())
      {
				fillWorkStruct(ref cvStruc);

				cvList.AddFromRead(cvStruc);

			}

      // Reset after filling so that freshly loaded data is not taken as an edit and written back.
      cvList.ListDirty = false;
    }

		/// <summary>
		/// Reads by ordinal, so the column order must match the stored procedure: 0 is the id, 1
		/// the case id, and 2 to 19 the eighteen doubles in the order shown, 20 columns in all.
		/// </summary>
		protected void fillWorkStruct(ref CaseVolumetricsStruc struc)
		{
			int li = 0;

			struc.CaseVolumetricsId = phdAdo.GetInt32(li++);
			struc.CaseCaseId = phdAdo.GetInt32(li++);
			struc.Sg = phdAdo.GetDouble(li++);
			struc.So = phdAdo.GetDouble(li++);
			struc.Sw = phdAdo.GetDouble(li++);
			struc.Bg = phdAdo.GetDouble(li++);
			struc.Bo = phdAdo.GetDouble(li++);
			struc.Rsi = phdAdo.GetDouble(li++);
			struc.Zi = phdAdo.GetDouble(li++);
			struc.Porosity = phdAdo.GetDouble(li++);
			struc.DrainArea = phdAdo.GetDouble(li++);
			struc.Thickness = phdAdo.GetDouble(li++);
			struc.ReservoirPressure = phdAdo.GetDouble(li++);
			struc.ReservoirTemp = phdAdo.GetDouble(li++);
			struc.GasRecovery = phdAdo.GetDouble(li++);
			struc.OilRecovery = phdAdo.GetDouble(li++);
			struc.GasUlt = phdAdo.GetDouble(li++);
			struc.OilUlt = phdAdo.GetDouble(li++);
			struc.GasInPlace = phdAdo.GetDouble(li++);
			struc.OilInPlace = phdAdo.GetDouble(li++);
		}

    private void setupTheRead()
    {

			// Zero or a negative value means no case is selected.
			if (currentUser.CurrentCaseId <= 0)
				throw new Exception("Attempt to load Case Volumetrics without a Current Case Id.");

      phdAdo.clearParameters();
			phdAdo.AddInputParameter<int>("InCaseId", currentUser.CurrentCaseId);
			phdAdo.CmdText = "dbo.Load_CaseVolumetrics";
      phdAdo.CmdType = CommandType.StoredProcedure;
    }

    internal void writeCaseVolumetrics()
    {
      if (cvList == null)
        return;

      // Nothing is written, not even pending deletes, unless the list is dirty and holds at least
      // one record.
      if (!cvList.ListDirty || cvList.Count <= 0)
        return;

			CaseVolumetricsStruc struc = new CaseVolumetricsStruc();
			DeleteByPk();

      if (cvList.Count > 0)
      {
        switch (cvList[0].Status)
        {
          case RecordStatus.Insert:
						struc = cvList[0];
						// For a new record the id returned by the procedure replaces the one held
						// in memory.
						struc.CaseVolumetricsId = upsertVolumetric(ref struc);
						cvList[0] = struc;
            break;
          case RecordStatus.Change:
						struc = cvList[0];
						// The returned id is not used here; the existing id stays.
						upsertVolumetric(ref struc);
						// The changed copy is stored back into slot 0 of the list.
						cvList[0] = struc;
            break;
        }
      }
    }

		private int upsertVolumetric(ref CaseVolumetricsStruc struc)
		{
      phdAdo.clearParameters();
			phdAdo.AddInputParameter<int>("inCaseVolumetricsId", struc.CaseVolumetricsId);
			phdAdo.AddInputParameter<int>("inCaseCaseId", struc.CaseCaseId);
			phdAdo.AddInputParameter<double>("inSg", struc.Sg);
			phdAdo.AddInputParameter<double>("inSo", struc.So);
			phdAdo.AddInputParameter<double>("inSw", struc.Sw);
			phdAdo.AddInputParameter<double>("inBg", struc.Bg);
			phdAdo.AddInputParameter<double>("inBo", struc.Bo);
			phdAdo.AddInputParameter<double>("inRsi", struc.Rsi);
			phdAdo.AddInputParameter<double>("inZi", struc.Zi);
			phdAdo.AddInputParameter<double>("inPorosity", struc.Porosity);
			phdAdo.AddInputParameter<double>("inDrainArea", struc.DrainArea);
			phdAdo.AddInputParameter<double>("inThickness", struc.Thickness);
			phdAdo.AddInputParameter<double>("inReservoirPressure", struc.ReservoirPressure);
			phdAdo.AddInputParameter<double>("inReservoirTemp", struc.ReservoirTemp);
			phdAdo.AddInputParameter<double>("inGasRecovery", struc.GasRecovery);
			phdAdo.AddInputParameter<double>("inOilRecovery", struc.OilRecovery);
			phdAdo.AddInputParameter<double>("inGasUlt", struc.GasUlt);
			phdAdo.AddInputParameter<double>("inOilUlt", struc.OilUlt);
			phdAdo.AddInputParameter<double>("inGasInPlace", struc.GasInPlace);
			phdAdo.AddInputParameter<double>("inOilInPlace", struc.OilInPlace);
			phdAdo.AddOutputParameter<int>("outAutoId");
			// The output parameter was added last, so its index is Count - 1: with 20 inputs and 1
			// output that is index 20, and its value becomes ret.
			int ret = phdAdo.ExecuteNonQueryOut("dbo.Upsert_CaseVolumetric", CommandType.StoredProcedure, phdAdo.Command.Parameters.Count - 1);

			return ret;
		}

		private void DeleteByPk()
    {
      StringBuilder sqlBld = new StringBuilder();

			// Ids of records already moved to DeletedList are collected first, for example 7 and
			// 12 giving "7, 12".
			for (int i = 0; i < CaseVolumetricsList.DeletedList.Count; i++)
			{
				if (sqlBld.Length > 0)
					sqlBld.Append(", ");
				sqlBld.Append(CaseVolumetricsList.DeletedList[i].CaseVolumetricsId.ToString());

			}
      // Walks backwards so RemoveAt does not shift the rows that have not been checked yet.
      for (int i = (CaseVolumetricsList.Count - 1); i >= 0; i--)
      {
        if (CaseVolumetricsList[i].Status == PRIVARA.Common.RecordStatus.Delete)
        {
          if (sqlBld.Length > 0)
            sqlBld.Append(", ");
          sqlBld.Append(CaseVolumetricsList[i].CaseVolumetricsId.ToString());
          CaseVolumetricsList.RemoveAt(i);
        }
      }

			if (sqlBld.Length > 0)
			{
				phdAdo.clearParameters();
				phdAdo.CmdType = CommandType.Text;
				// All ids travel as one string parameter, which dbo.DelimitedSplit splits on
				// commas for the join.
				phdAdo.AddInputParameter<string>("idStr", sqlBld.ToString());
				phdAdo.CmdText =
					@"delete from Cases.Volumetrics
          from Cases.Volumetrics t 
          inner join dbo.DelimitedSplit(@idStr, ',') ds on 
            ds.Item = t.CaseVolumetricsId; ";
				phdAdo.ExecuteNonQuery();
			}
			CaseVolumetricsList.DeletedList.Clear();

		}
    #endregion

  }
}
