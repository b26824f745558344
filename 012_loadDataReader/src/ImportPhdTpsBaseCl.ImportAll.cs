/*
 * Runs one complete import pass and writes its report. It first reads per-user registry switches
 * and prepares the session with cleanup queries. It then runs the corporate-level import and, if
 * that succeeds, the case-level import. Next it runs set-based SQL fix-ups against the cases
 * listed in the #CaseJoin temp table, or deletes those cases if the import was aborted. It writes
 * a text log of errors, warnings, skipped cases, the ID mapping and timers. Finally it runs a
 * closing stored procedure, calls endPhdImport, and may open the log for the user.
 */
using System;
using System.Linq;
using Clarion;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Tbm;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Corp;
using EcoIface;
using System.Data;
using System.Data.SqlClient;
namespace loadDataReader
{
  public partial class ImportPhdTpsBaseCl
  {
    /// <summary>
    /// Control passes through beginPhdImport, importCorpLevel, ImportCaseLevel and endPhdImport in
    /// that order. The shared queues in GlobalFileDefine (lsedata, UserErrorQ, UserWarnQ,
    /// SkipCaseQ) are filled by those calls and read here afterwards. GlobAbortImport decides
    /// whether the fix-ups run or the imported cases are deleted instead.
    /// </summary>
    [NonProc] public void ImportAll()
    {
      System.IO.StreamWriter logWriter;
      TimeSpan elapsed = default(TimeSpan);
      ClaString folder = new ClaString(ClaString.EStringKind.Normal);
      ClaString logPath = new ClaString(ClaString.EStringKind.Normal);
      ClaString baseName = new ClaString(ClaString.EStringKind.Normal);
      int index = 0;
      int corpResult = 0;
      string setting;
      ClaString devEnv = new ClaString(ClaString.EStringKind.Normal);
      string regKey;
      int result = 0;
      string sql;
      int number = 0;
      ClaString message = new ClaString(ClaString.EStringKind.Normal);
      string regText;
      int timerIndex = 0;
      bool deadlockFound = false;
      bool openedHere = false;
      regKey = ("HKEY_CURRENT_USER" + "\\" + "Software" + "\\" + "PRIVARA Consultants" + "\\" + "PHD");
      // TimerOn turns on only when DONONLY reads "YES" after trimming and upper-casing. Any other
      // value, including a missing one that yields the "" default, leaves it off.
      regText = RTLSupport.CastObjectToString(Microsoft.Win32.Registry.GetValue(regKey, ("DONONLY"), ("")));
      TimerOn = false;
      if (RTLSupport.StringEqual((regText.Trim().ToUpper()), ("YES")))
      {
        TimerOn = true;
      }
      regText = RTLSupport.CastObjectToString(Microsoft.Win32.Registry.GetValue(regKey, ("SkipEco"), ("")));
      SkipEco = false;
      // SkipEco is set only when the value, trimmed and upper-cased, equals "TRUE". "1" or "yes"
      // leave it false.
      if (RTLSupport.StringEqual((RTLProcs.UPPER(regText.Trim())), ("TRUE")))
      {
        SkipEco = true;
      }
      regKey = ("HKEY_CURRENT_USER" + "\\" + "Software" + "\\" + "PRIVARA Consultants" + "\\" + "PHD");
      regText = RTLSupport.CastObjectToString(Microsoft.Win32.Registry.GetValue(regKey, ("BATCHCASE"), ("")));
      // BATCHCASE overrides GlobMaxCaseCount only when it parses to a value from 1 to 100000. For
      // example, "250" sets 250 and logs a warning. "0" or "200000" are ignored. Text that does
      // not parse is caught, and number falls back to 0.
      if (RTLSupport.StringNotEqual((regText.Trim()), ("")))
      {
        try
        {
          number = int.Parse(regText);
          if (number > 0 && number < 100001)
          {
            GlobalFileDefine.GlobMaxCaseCount = number;
            LogWarn (0, new ClaString("Case Batch count set to " + number.ToString(), ClaString.EStringKind.Normal));
          }
        }
        catch (Exception)
        {
          number = 0;
        }
      }
      setting = RTLSupport.CastObjectToString(Microsoft.Win32.Registry.GetValue(regKey, ("DebugImport"), ("")));
      // Unlike the other switches, DebugImport is only clipped and not upper-cased, so it must
      // read "ON" as written to keep the temp tables.
      if (RTLSupport.StringEqual (RTLProcs.CLIP(setting), ("ON")))
        LeaveTempTables = true;
      else
        LeaveTempTables = false;
      ConvProcId = System.Diagnostics.Process.GetCurrentProcess().Id;
      folder.AssignString(System.IO.Path.GetDirectoryName(((string) (OrigPath))));
      // The status file is prog<pid>.txt beside the source file. Using the process id keeps
      // concurrent runs from writing to the same status file.
      statuspath.AssignString(((string) (folder)) + ("\\" + "\\") + "prog" + ConvProcId.ToString() + ".txt");
      writestatus(0);
      GlobalFileDefine.GlobAbortImport = false;
      // Opens the import phase. endPhdImport near the end closes it, and the code between runs
      // only once that has happened.
      beginPhdImport();
      try
      {
        if (TimerOn)
          LogMemoryPressure(new ClaString("Start", ClaString.EStringKind.Normal));
        // Cleanup runs before any data is loaded, so stale unique labels and metadata columns that
        // point at deleted corp ID codes cannot collide with the new rows.
        iAdo.CmdText = "exec dbo.import_DelBadUniqueLabels";
        result = iAdo.ExecuteNonQuery();
        sql = ("delete cl from metaData.Columns cl where not exists (select 1 from Corp.IdCodes cic where cic.CorpIdCodeId = cl.IdCodeId) and cl.IdCodeId > 0 ");
        result = NonQuery(sql);
        this.writestatus(5);
        // context_info and sp_set_session_context values last only for the current session. Later
        // statements must share this connection to see them.
        sql = ("set context_info 0x01010101");
        result = this.NonQuery(sql);
        sql = ("exec sys.sp_set_session_context N'UpdatePRMS',1");
        result = this.NonQuery(sql);
        sql = ("select top 1 CaseCaseId from Cases.Cases");
        // If the probe for any case row returns 0 or less, the database is treated as holding no
        // cases. Scenario-specific hurdles (ScenarioId > 0) are then cleared.
        result = this.QuerySingleValue(sql);
        if (result <= 0)
        {
          sql = ("delete from Corp.Hurdles where ScenarioId > 0");
          result = this.NonQuery(sql);
        }
        this.PreQueries = true;
        this.PreQueries = false;
        writestatus(6);
      }
      catch (Exception)
      {
        // A failure in any pre-import step skips the rest of that block. It is only logged, and
        // the corp import still runs.
        LogError(new ClaString("Error running pre-import queries.", ClaString.EStringKind.Normal));
      }
      // Case data is imported only when the corp import returns a positive result and AsOfDate is
      // greater than 1. Otherwise lsedata stays as the corp step left it.
      corpResult = importCorpLevel();
      if (corpResult > 0 && GlobalFileDefine.AsOfDate > 1)
        ImportCaseLevel();
      // Pauses for one second when more than 9 cases were loaded, before the error queue is
      // inspected.
      if (RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_lsedata) > 9)
        System.Threading.Thread.Sleep(1000);
      deadlockFound = false;
      if (RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_UserErrorQ) > 0)
      {
        index = 1;
        // Stops at the first error whose text contains the lowercase word "deadlock". INSTRING
        // returns its position, so any value above 0 counts as a match.
        for (int errorCount = RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_UserErrorQ); index <= errorCount; index++)
        {
          RTLProcs.GET(GlobalFileDefine.__CLA_CVar_UserErrorQ, index);
          int found = RTLProcs.INSTRING(("deadlock"), ((string) (GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.errstr)));
          if (found > 0)
          {
            deadlockFound = true;
            break;
          }
        }
      }
      if (deadlockFound)
      {
        message.AssignString(("*** A Deadlock error occured in SQL, possibly from cases still being deleted. Wait a while and restart the import. ***"));
        LogError(message);
        GlobalFileDefine.GlobAbortImport = true;
      }
      // On abort, every case listed in #CaseJoin is deleted. Exceptions are swallowed, so a
      // missing temp table or a failed delete does not stop the log from being written.
      if (GlobalFileDefine.GlobAbortImport)
      {
        try
        {
          sql = ("delete cc from Cases.Cases cc inner join #CaseJoin cj on cj.CaseCaseId = cc.CaseCaseId");
          result = NonQuery(sql);
        }
        catch (Exception)
        {
        }
        LogTime(new ClaString("q1", ClaString.EStringKind.Normal));
        System.Threading.Thread.Sleep(1000);
      }
      // The fix-ups run only for a non-aborted import that produced at least one case. All of them
      // are scoped through #CaseJoin, except the deck sequence update. Any exception skips the
      // remaining steps in the block.
      if (RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_lsedata) > 0 && GlobalFileDefine.GlobAbortImport == false)
      {
        try
        {
          // ADO.NET command timeouts are in seconds, so 6000 allows each statement up to 100
          // minutes.
          iAdo.Command.CommandTimeout = 6000;
          System.Threading.Thread.Sleep(1000);
          iAdo.clearParameters();
          // Adds a Cases.IdCodeEntry row for each pair of imported case and case-level corp ID
          // code that lacks one. The "not matched by target" clause only inserts, so existing
          // pairs are left as they are.
          sql = ("merge Cases.IdCodeEntry as tgt using (select cc.CaseCaseId as caseid, cic.CorpIdCodeId as idid from Cases.Cases cc inner" +
                        " join #CaseJoin cj on cj.CaseCaseId = cc.CaseCaseid inner join Corp.IdCodes cic on cic.IdCodeLevel" +
                        " = dbo.getIdCodeLevelId('Case') left outer join Cases.IdCodeEntry ice on ice.CaseCaseId =" +
                        " cc.CaseCaseId and ice.CorpIdCodeId = cic.CorpIdCodeId) as src on tgt.CaseCaseId  = src.caseid" +
                        " and tgt.CorpIdCodeId = src.idid when not matched by target then insert (CaseCaseId, CorpIdCodeId) values " +
                        "(src.caseid,src.idid);");
          result = NonQuery(sql);
          LogTime(new ClaString("q2", ClaString.EStringKind.Normal));
          System.Threading.Thread.Sleep(1000);
          iAdo.clearParameters();
          // Removes product streams of imported cases that have no deck rows in
          // Model.ProdStreamDeck. Only streams with a corp stream id above 0 are removed.
          sql = ("delete cps from Cases.ProductStream cps inner join #CaseJoin cj on cps.CaseId = cj.CaseCaseId" +
                        " where not exists (select 1 from Model.ProdStreamDeck psd where psd.CaseProductStreamId = cps.CaseProductStreamId)" +
                        " and cps.CorpStreamId > 0");
          result = NonQuery(sql);
          iAdo.clearParameters();
          // Copies the deck set sequence onto every deck row whose Sequence is below 100. This
          // statement is not limited to #CaseJoin.
          sql = ("update psd set Sequence = cds.DeckSequence from Model.ProdStreamDeck psd inner join " +
                        " Corp.DeckSet cds on cds.DeckTypeId = psd.CorpDeckTypesId where psd.Sequence < 100");
          result = NonQuery(sql);
          iAdo.clearParameters();
          // Changes configuration 7 to 8 only for imported cases whose MajorPhaseId is 2.
          sql = ("update cpq set cpq.modelphaseconfigurationid = 8 from Cases.ProjectionQualifier cpq" +
                        " inner join #CaseJoin cj on cj.CaseCaseId = cpq.casecaseid inner join cases.cases" +
                        " cc on cc.casecaseid = cj.casecaseid where cpq.modelphaseconfigurationid = 7 and" +
                        " cc.MajorPhaseId = 2");
          result = NonQuery(sql);
          iAdo.clearParameters();
          // The three ScenarioReport updates must stay in this order because later ones overwrite
          // earlier ones. For example, a report first set to exclude all three for a SumPlot code
          // ends with only ExcludeVol = 1 if its settings carry attribute 1 or 26. With attribute
          // 6 or 4 it ends with all three cleared.
          sql = ("update sr set sr.ExcludeSum = 1, sr.ExcludeVol = 1, sr.ExcludeCash = 1 from cases.ScenarioReport sr " +
                        "inner join groups.CaseProperty cp on cp.CaseId = sr.CaseId and cp.CorpScenarioId = sr.ScenarioId " +
                        "inner join #CaseJoin cj on cj.CaseCaseId = sr.CaseId " +
                        "where cp.SumPlot = 3 or cp.SumPlot = 23 or cp.SumPlot = 20");
          result = NonQuery(sql);
          iAdo.clearParameters();
          sql = ("update sr set sr.ExcludeSum = 0, sr.ExcludeVol = 0,sr.ExcludeCash = 0 from Cases.ScenarioReport sr inner join" +
                        " Cases.ScenarioSettings css on css.CaseCaseId = sr.CaseId and css.CorpScenarioId = sr.ScenarioId" +
                        " inner join #CaseJoin cj on cj.CaseCaseId = css.CaseCaseId where css.CaseAttributes = 6 or css." +
                        "CaseAttributes = 4");
          result = NonQuery(sql);
          iAdo.clearParameters();
          sql = ("update sr set sr.ExcludeSum = 0, sr.ExcludeVol = 1,sr.ExcludeCash = 0 from Cases.ScenarioReport sr inner join" +
                        " Cases.ScenarioSettings css on css.CaseCaseId = sr.CaseId and css.CorpScenarioId = sr.ScenarioId" +
                        " inner join #CaseJoin cj on cj.CaseCaseId = css.CaseCaseId where css.CaseAttributes = 1" +
                        " or css.CaseAttributes = 26");
          result = NonQuery(sql);
          iAdo.clearParameters();
          // Graphs in #GraphJoin get TitlePosition 1 on products with an odd ProductOrder. For
          // example, orders 1 and 3 are changed, while 2 is not.
          sql = ("update  gp set TitlePosition = 1 from PhdGrp.Product gp inner join #GraphJoin gj" +
                        " on gj.GraphId = gp.GraphId where (ProductOrder % 2) <> 0");
          result = NonQuery(sql);
          iAdo.clearParameters();
          // Scenario settings are marked incremental only where an imported case has a group link
          // with GroupType 8 at LinkLevel 4.
          sql = ("update  css set IsIncremental = 1 from Cases.ScenarioSettings css" +
                        " inner join Cases.LinksCaseGroup lcg on lcg.CorpScenarioId = css.CorpScenarioId" +
                        " and lcg.CaseId = css.CaseCaseId inner join #CaseJoin cj " +
                        " on cj.CaseCaseId = lcg.CaseId where lcg.GroupType = 8 and lcg.LinkLevel = 4");
          result = NonQuery(sql);
          iAdo.clearParameters();
          sql = ("exec dbo.import_FixEmptyCPQ");
          result = NonQuery(sql);
          // DeleteJunkCases runs after the SQL fix-ups and before AddLinkedScenarios. LogTime
          // marks q3 and q4 bracket these two calls.
          DeleteJunkCases();
          LogTime(new ClaString("q3", ClaString.EStringKind.Normal));
          AddLinkedScenarios();
          LogTime(new ClaString("q4", ClaString.EStringKind.Normal));
          if (TimerOn)
            LogMemoryPressure(new ClaString("End", ClaString.EStringKind.Normal));
        }
        catch (Exception Excep)
        {
          // The exception message is appended so that the failing step can be identified from the
          // log.
          LogError(new ClaString("error running post import queries. " + Excep.Message, ClaString.EStringKind.Normal));
        }

      }
      folder.AssignString(System.IO.Path.GetDirectoryName(((string) (OrigPath))));
      baseName.AssignString(System.IO.Path.GetFileNameWithoutExtension(((string) (OrigPath))).Trim());
      // CLOCK() is divided by 1000 and truncated, then appended after TODAY() to vary the log name
      // between runs. For example, a clock of 4567890 gives 4567.
      number = (int) (RTLProcs.CLOCK() / 1000m);
      // The log sits beside the source file and is named Conv_<base name>_<today><number>.txt.
      logPath.AssignString(((string) (folder)) + ("\\" + "\\Conv_") + ((string) (baseName)) + "_" + RTLProcs.TODAY().ToString() + number.ToString() + ".txt");
      elapsed = DateTime.Now - this.StartTime;
      logWriter = new System.IO.StreamWriter(((string) (logPath)));
      logWriter.WriteLine(("PHDConversion version 1.0.0.1"));
      // Fields are written unpadded as days:hours:minutes:seconds. For example, 1 hour, 5 minutes
      // and 7 seconds prints as 0:1:5:7.
      logWriter.WriteLine(("Time elapsed= " + elapsed.Days.ToString() + ":" + elapsed.Hours.ToString() + ":" + elapsed.Minutes.ToString() + ":" + elapsed.Seconds.ToString()));
      logWriter.WriteLine(("For server: " + connectStr.SrvLabel + " and DB of: " + connectStr.DataBaseLabel));
      logWriter.WriteLine(("Importing file " + ((string) (OrigPath))));
      if (RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_lsedata) > 0)
        logWriter.WriteLine(("Rate = " + RTLProcs.ROUND(elapsed.TotalSeconds / RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_lsedata), .001d).ToString(RTLSupport.ClaCulture) + " seconds per case"));

      if (RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_UserErrorQ) > 0)
      {
        logWriter.WriteLine(("---------------------Start Errors------------------------"));
        logWriter.WriteLine(("Recorded " + RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_UserErrorQ).ToString() + " errors."));
        index = 1;
        for (int errorCount = RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_UserErrorQ); index <= errorCount; index++)
        {
          RTLProcs.GET(GlobalFileDefine.__CLA_CVar_UserErrorQ, index);
          // For case-level errors, a note is written through SetCaseNote when GetLseData returns
          // false. Otherwise the looked-up CaseCaseId is zeroed, so the line shows CaseId = 0.
          // Entries with casecaseid 0 or less are reported as corp data errors.
          if (GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.casecaseid > 0)
          {
            if (GetLseData(GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.casecaseid) == false)
            {
              SetCaseNote(GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId, ("Import Error: " + ((string) (GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.errstr))));
            }
            else
            {
              GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId = 0;
            }
            message.AssignString(("PhdWinID = " + GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.casecaseid.ToString() + " : CaseId = " + GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId.ToString() + " : " + ((string) (GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.errstr))));
          }
          else
          {
            message.AssignString(("CorpData : " + ((string) (GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.errstr))));
          }
          logWriter.WriteLine(((string) (message)));
        }
        logWriter.WriteLine(("---------------------End Errors------------------------"));
      }
      // Warnings use the same case and note handling as errors, but are written only when the
      // import was not aborted. Errors are written in every case.
      if (RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_UserWarnQ) > 0 && GlobalFileDefine.GlobAbortImport == false)
      {
        logWriter.WriteLine(("---------------------Start Warnings------------------------"));
        logWriter.WriteLine(("Recorded " + RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_UserWarnQ).ToString() + " warnings."));
        logWriter.WriteLine(("These can usually be resolved after import by the user."));
        index = 1;
        for (int warnCount = RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_UserWarnQ); index <= warnCount; index++)
        {
          RTLProcs.GET(GlobalFileDefine.__CLA_CVar_UserWarnQ, index);
          if (GlobalFileDefine.__CLA_CVar_UserWarnQ.__CLA_RECORD.casecaseid > 0)
          {
            if (GetLseData(GlobalFileDefine.__CLA_CVar_UserWarnQ.__CLA_RECORD.casecaseid) == false)
            {
              SetCaseNote(GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId, ("Import Warning: " + ((string) (GlobalFileDefine.__CLA_CVar_UserWarnQ.__CLA_RECORD.errstr))));
            }
            else
            {
              GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId = 0;
            }
            message.AssignString(("PhdWinID = " + GlobalFileDefine.__CLA_CVar_UserWarnQ.__CLA_RECORD.casecaseid.ToString() + "  : CaseId = " + GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId.ToString() + " : " + ((string) (GlobalFileDefine.__CLA_CVar_UserWarnQ.__CLA_RECORD.errstr))));
          }
          else
            message.AssignString(("CorpData : " + ((string) (GlobalFileDefine.__CLA_CVar_UserWarnQ.__CLA_RECORD.errstr))));
          logWriter.WriteLine(((string) (message)));
        }
        logWriter.WriteLine(("---------------------End Warnings------------------------"));
      }
      if (RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_SkipCaseQ) > 0 && GlobalFileDefine.GlobAbortImport == false)
      {
        logWriter.WriteLine(("---------------------Start Skipped Cases------------------------"));
        logWriter.WriteLine((RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_SkipCaseQ).ToString() + " cases skipped."));
        index = 1;
        for (int skipCount = RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_SkipCaseQ); index <= skipCount; index++)
        {
          RTLProcs.GET(GlobalFileDefine.__CLA_CVar_SkipCaseQ, index);
          // Entries without a positive casecaseid do not set message, so the line written below
          // repeats whatever message held before.
          if (GlobalFileDefine.__CLA_CVar_SkipCaseQ.__CLA_RECORD.casecaseid > 0)
            message.AssignString(("PhdWinID = " + GlobalFileDefine.__CLA_CVar_SkipCaseQ.__CLA_RECORD.casecaseid.ToString() + " : " + ((string) (GlobalFileDefine.__CLA_CVar_SkipCaseQ.__CLA_RECORD.errstr))));
          logWriter.WriteLine(((string) (message)));
        }
        logWriter.WriteLine(("---------------------End Skipped Cases------------------------"));
      }
      if (!GlobalFileDefine.GlobAbortImport)
        logWriter.WriteLine(("Imported " + RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_lsedata).ToString() + " cases."));
      // Writes a two-column CSV block that maps each source lse_id to the CaseCaseId it received.
      if (RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_lsedata) > 0 && GlobalFileDefine.GlobAbortImport == false)
      {
        logWriter.WriteLine(("Mapping from old PhdWin ID to CaseCaseId"));
        logWriter.WriteLine(("PhdWin ID,CaseCaseId"));
        index = 1;
        for (int caseCount = RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_lsedata); index <= caseCount; index++)
        {
          RTLProcs.GET(GlobalFileDefine.__CLA_CVar_lsedata, index);
          logWriter.WriteLine(GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.lse_id.ToString() + "," + GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId.ToString());
        }
      }
      if (TimerOn)
      {
        logWriter.WriteLine(("Count1 = " + Count1.ToString()));
        logWriter.WriteLine(("Count2 = " + Count2.ToString()));
        logWriter.WriteLine(("Count3 = " + Count3.ToString()));
        logWriter.WriteLine(("Count4 = " + Count4.ToString()));
        // TimeCumQ is sorted first, so TimerQ receives its entries in sorted order. A nonzero
        // ERRORCODE from GET ends the scan early.
        RTLProcs.SORT(this.__CLA_CVar_TimeCumQ, new int[] { -4 });
        timerIndex = 1;
        for (int cumCount = RTLProcs.RECORDS(__CLA_CVar_TimeCumQ); timerIndex <= cumCount; timerIndex++)
        {
          RTLProcs.GET(this.__CLA_CVar_TimeCumQ, timerIndex);
          int errorCode = RTLProcs.ERRORCODE();
          if (RTLSupport.CastNumToBool(errorCode))
            break;
          // Only timers whose total exceeds 3 seconds are copied, as "name,seconds", into TimerQ
          // for the log.
          if (this.__CLA_CVar_TimeCumQ.__CLA_RECORD.timespan.TotalSeconds > 3)
          {
            this.__CLA_CVar_TimerQ.__CLA_RECORD.timestr.AssignString(((string) (this.__CLA_CVar_TimeCumQ.__CLA_RECORD.timestr)) + ("," + this.__CLA_CVar_TimeCumQ.__CLA_RECORD.timespan.TotalSeconds.ToString(RTLSupport.ClaCulture)));
            this.__CLA_CVar_TimerQ.__CLA_RECORD.timespan = this.__CLA_CVar_TimeCumQ.__CLA_RECORD.timespan;
            RTLProcs.ADD(this.__CLA_CVar_TimerQ);
          }
        }
        if (RTLProcs.RECORDS(this.__CLA_CVar_TimerQ) > 0)
        {
          logWriter.WriteLine(("Timer values for debugging purposes."));
          index = 1;
          for (int timerCount = RTLProcs.RECORDS(__CLA_CVar_TimerQ); index <= timerCount; index++)
          {
            RTLProcs.GET(this.__CLA_CVar_TimerQ, index);
            logWriter.WriteLine(((string) (this.__CLA_CVar_TimerQ.__CLA_RECORD.timestr)));
          }
          logWriter.WriteLine(("---------------------End Timers------------------------"));
        }
      }
      // The log is closed before corp.clearIsEnergy runs, so a failure there does not lose the
      // written report.
      logWriter.Close();
      logWriter.Dispose();
      iAdo.clearParameters();
      // CmdType stays set to StoredProcedure on iAdo after this call.
      iAdo.CmdType = CommandType.StoredProcedure;
      iAdo.CmdText = "corp.clearIsEnergy";
      // The connection is closed only if it was opened here. A connection that was already open
      // stays open for endPhdImport.
      if (iAdo.State != ConnectionState.Open)
      {
        iAdo.openConnection();
        openedHere = true;
      }
      iAdo.ExecuteNonQuery();
      if (openedHere)
        iAdo.closeConnection();

      endPhdImport();
      setting = null;
      setting = RTLSupport.CastObjectToString(Microsoft.Win32.Registry.GetValue(regKey, ("DEVENV"), ("")));
      devEnv.AssignString(setting);
      // When DEVENV is empty or NEVER, the log is not opened. When it is ERROR, the log is opened
      // only if errors were recorded. Any other value always opens it by handing the log path to
      // Process.Start.
      if (RTLSupport.StringNotEqual((RTLProcs.CLIP(((string) (devEnv)))), ("")) && RTLSupport.StringNotEqual((RTLProcs.UPPER(RTLProcs.CLIP(((string) (devEnv))))), ("NEVER")))
      {
        if (((RTLSupport.StringEqual((RTLProcs.UPPER(RTLProcs.CLIP(((string) (devEnv))))), ("ERROR"))) && (RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_UserErrorQ) > 0)) || (RTLSupport.StringNotEqual((RTLProcs.UPPER(RTLProcs.CLIP(((string) (devEnv))))), ("ERROR"))))
          System.Diagnostics.Process.Start(((string) (logPath)));
      }
      // Writing status 100 is the last step. It follows earlier writes of 0, 5 and 6, so progress
      // readers see the import finish only after everything above is done.
      writestatus(100);
    }
  }
}
