/*
 * Loads and saves the current user's two graph display flags through stored procedures.
 * ReadGraphSettings fetches the row for the current user and, when none comes back, writes a
 * default row through WriteGraphSettingValues so later reads find one. Each call builds its own
 * data access object and closes its connection in a finally block.
 */
using System;
using System.Data;
using PRIVARA.Common;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables.Users {
  public class GraphSettings {
    public GraphSettings() {
    }
    public GraphSettingsStruc ReadGraphSettings() {
      IPhdAdo phdAdo = phdSqlDalCl.CreatePhdSqlDal(false, "");
      phdAdo.AddInputParameter<int>("inUserId", CurrentUserClass.Instance.CurrentUserId);
      phdAdo.CmdType = CommandType.StoredProcedure;
      phdAdo.CmdText = "phdUsers.phdGrp.readGraphSettings";
      GraphSettingsStruc settings = null;
      try {
        phdAdo.openConnection();
        phdAdo.ExecuteReader();
        // Primed on the open reader before any row is read; fillGraphSettings then reads columns
        // at the positions GraphSettingsConst exposes.
        GraphSettingsConst.PrimeOrdinals(phdAdo);
        // If several rows come back, the last one read wins.
        while(phdAdo.Read()) {
          settings = fillGraphSettings(phdAdo);
        }
        // With no stored row, defaults with both flags false are returned and also saved, so the
        // next read finds a row. A failure in that save is rethrown as a read failure.
        if (settings == null) {
          settings = new GraphSettingsStruc() {
            UserId = CurrentUserClass.Instance.CurrentUserId,
            AlwaysDispRptDtAndEclLines = false,
            TruncForecastAtECL = false,
          };
          WriteGraphSettingValues(settings);
        } 
      } catch (Exception e) {
        throw new Exception("Read of the Graph Settings values failed.", e);
      } finally {
        phdAdo.closeConnection();
      }
      return settings;
    }

    public void WriteGraphSettingValues(GraphSettingsStruc settings) {
      IPhdAdo phdAdo = phdSqlDalCl.CreatePhdSqlDal(false, "");
      // Fills in the current user id on the caller's object when it has none, so the caller's
      // settings and the saved row agree.
      if (settings.UserId <= 0) {
        settings.UserId = CurrentUserClass.Instance.CurrentUserId;
      }
      setupParameters(settings, phdAdo);
      phdAdo.CmdType = CommandType.StoredProcedure;
      phdAdo.CmdText = "phdUsers.phdGrp.update_GraphSettings";
      try {
        phdAdo.openConnection();
        phdAdo.ExecuteNonQuery();
      } catch (Exception e) {
        // Only the server message text is carried into the new exception.
        throw new Exception("Update of Grpah Settings values failed.  Server Error -> " + e.Message);
      } finally {
        phdAdo.closeConnection();
      }
    }

    private GraphSettingsStruc fillGraphSettings(IPhdAdo ado) {
      return new GraphSettingsStruc() {
        UserId = ado.GetInt32(GraphSettingsConst.UserIdPos),
        AlwaysDispRptDtAndEclLines = ado.GetBoolean(GraphSettingsConst.AlwaysDispDtAndLinesPos),
        TruncForecastAtECL = ado.GetBoolean(GraphSettingsConst.TruncateForecastPos)
      };
    }
    private void setupParameters(GraphSettingsStruc settings, IPhdAdo ado) {
      ado.clearParameters();
      if (settings.UserId <= 0) {
        ado.AddInputParameter<int>("inUserId", CurrentUserClass.Instance.CurrentUserId);
      } else {
        ado.AddInputParameter<int>("inUserId", settings.UserId);
      }
      ado.AddInputParameter<bool>("inAlwaysDispDateAndEclLines", settings.AlwaysDispRptDtAndEclLines);
      ado.AddInputParameter<bool>("inTruncForecastAtEcl", settings.TruncForecastAtECL);
    }
    
  } // End GraphSettings
}
