/*
 * Wraps a CmdProc command processor behind a case-level API: one lazily created shared instance is
 * reached through Instance, and further independent instances come from GetDynInstance. Each
 * CaseEco owns its own CmdProc, created when the object is constructed. Almost every public member
 * passes its arguments straight to the same-named CmdProc method and returns its bool result. On
 * the way through, Precedence, ActionType and DepBasis values are turned into ints, and fixed ids
 * or flags are supplied for shorter overloads. Open must succeed before the data calls are useful:
 * it connects to the command process and then opens the database. Close reverses this by closing
 * the database and then disconnecting, and CmdProc.Error, exposed as LastError, holds the message
 * after a false result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Common;
using PRIVARA.Common.Interfaces;
using PRIVARA.EventManager;
using PRIVARA.Constants;

namespace PRIVARA.PHD.EcoEngine
{
  // A singleton class
  public sealed class CaseEco
  {
    /// <summary>
    /// Holds the shared instance, created the first time Instance is read. Objects from
    /// GetDynInstance are never stored here, so GetConnectionInfo reports on this object no matter
    /// which instance it is called on.
    /// </summary>
    static CaseEco m_instance = null;

    /// <summary>
    /// Fixed at construction: false for the shared instance and true for objects made by
    /// GetDynInstance. Its only use is in Open, where its inverse is passed to CmdProc.Connect.
    /// </summary>
    private bool m_isDyn;
    /// <summary>
    /// This property and the two members below read live values from this instance's CmdProc, so
    /// they reflect whatever that processor currently holds.
    /// </summary>
    public int InteractiveCase { get { return m_cmd.InteractiveCase; } }
    public int InteractiveScen { get { return m_cmd.InteractiveScen; } }
    public int PVCmdPort() { return m_cmd.PVCmdPort; }
    /// <summary>
    /// The getter yields null if m_cmd is null. The setter silently does nothing in that case, so
    /// an assignment is not retained anywhere else.
    /// </summary>
    public PRIVARA.Common.Interfaces.IPetroToPhdWinAPIInterface PetroToPhdWinAPI
    {
      get { return m_cmd?.PetroToPhdWin; }
      set { if (m_cmd != null) m_cmd.PetroToPhdWin = value; }
    }

    /// <summary>
    /// Private, so Instance and GetDynInstance are the only ways to create objects. The m_cmd field
    /// initializer has already run when this body executes, so every instance starts with its own
    /// CmdProc.
    /// </summary>
    private CaseEco(bool isDyn)
    {
      m_isDyn = isDyn;
    }

    /// <summary>
    /// An instance method, so callers need an existing object, for example
    /// Instance.GetDynInstance(). Each call returns a new, uncached CaseEco with a fresh CmdProc
    /// that must be opened and closed by itself.
    /// </summary>
    public CaseEco GetDynInstance()
    {
      return new CaseEco(true);
    }

    /// <summary>
    /// Creates the shared instance on first access and returns the same object afterwards. Its
    /// isDyn is false, so its Open passes true to Connect.
    /// </summary>
    public static CaseEco Instance
    {
      get
      {
        if (m_instance == null)
          m_instance = new CaseEco(false);

        return m_instance;

      }

    }

    public int GetInstanceNum()
    {
      return m_cmd.InstanceNum;
    }

    /// <summary>
    /// Opens in two stages and returns true only if both succeed: CmdProc.Connect, then
    /// CmdProc.OpenDB with the server, database and credentials. After that, a successful PhdSql
    /// data-access-layer creation acts as a final check.
    /// </summary>
    public bool Open(String server, String database, String phdUser, String user="",String password="")
    {
      // A null user or password becomes an empty string, so CmdProc.OpenDB never receives null for
      // these. An empty value is reassigned to itself.
      if (String.IsNullOrEmpty(user))
        user = "";
      if (String.IsNullOrEmpty(password))
        password = "";
      // Always connects to "localhost"; the server argument is used only by OpenDB. The second
      // argument is true for the shared instance and false for a dynamic one. A failed connect
      // returns false before OpenDB runs, and nothing is closed on this path.
      if (!m_cmd.Connect("localhost", !m_isDyn))
        return false;

      // b carries the OpenDB result. It is only changed afterwards if the data-access-layer check
      // below fails.
      bool b = m_cmd.OpenDB(server, database, phdUser, user, password);
      
      if (b)
      {
        // Only the null/non-null outcome of this call is used. A null result means the open is
        // treated as failed.
        IPhdAdo phdSqlDal = PRIVARA.PhdSql.CreateDal.phdSqlDalCl.CreatePhdSqlDal(false, "");
        if (phdSqlDal == null)
        {
          b = false;
          // Undoes the successful OpenDB and Connect via Close, so a failed Open leaves this
          // instance disconnected.
          Close();
        }
      }

      return b;
    }
    public bool CaseSaved()
    {
      return m_cmd.CaseSaved();
    }
    /// <summary>
    /// Every out value is set to an empty string first, so callers get defined values even when
    /// false is returned. If Instance has never been read, the result is false with all outputs
    /// empty. Otherwise the shared instance's CmdProc fills them and decides the result.
    /// </summary>
    public bool GetConnectionInfo(out String server, out String database, out String phdUser, out String user, out String password)
    {
      server = String.Empty;
      database = String.Empty;
      phdUser = String.Empty;
      user = String.Empty;
      password = String.Empty;

      if ((m_instance == null) || (m_instance.m_cmd == null) )
        return false;

      return m_instance.m_cmd.GetConnectionInfo(out server, out database, out phdUser, out user, out password);
    }
    /// <summary>
    /// Tears down in reverse order of Open: the database is closed before the command connection is
    /// dropped.
    /// </summary>
    public void Close()
    {
      m_cmd.CloseDB();
      m_cmd.Disconnect();
    }

    /// <summary>
    /// Passes 0 as the case and qualifier ids, so only the scenario is named. CloseScenario uses
    /// the same zeros, so the two calls address the same target.
    /// </summary>
    public bool OpenScenario(int scenarioId, bool isInteractive)
    {
      return m_cmd.OpenCase(0, scenarioId, 0, isInteractive);
    }
    public bool CloseScenario(int scenarioId)
    {
      return m_cmd.CloseCase(0, scenarioId, 0);
    }
    public bool OpenCase(int caseId, int scenarioId, int qualifierId, bool isInteractive)
    {
      return m_cmd.OpenCase(caseId, scenarioId, qualifierId, isInteractive);
    }
    /// <summary>
    /// Compiles using a one-element list holding 0 rather than explicit case ids. disableForQC is
    /// passed through and defaults to false.
    /// </summary>
    public bool CompileGroup(bool disableForQC = false)
    {
      List<int> list = new List<int>() { 0 };
      return m_cmd.CompileGroup(list, disableForQC);
    }

    /// <summary>
    /// Uses the caller's case id list and always passes false for disableForQC.
    /// </summary>
    public bool CompileGroup(List<int> GroupCaseIds)
    {
      return m_cmd.CompileGroup(GroupCaseIds, false);
    }
    /// <summary>
    /// Takes the same three ids as OpenCase, so a case opened with given ids is closed by passing
    /// those ids again.
    /// </summary>
    public bool CloseCase(int caseId, int scenarioId, int qualifierId)
    {
      return m_cmd.CloseCase(caseId, scenarioId, qualifierId);
    }
    /// <summary>
    /// Note the scenario-first argument order, unlike OpenCase. Both ids must be positive: for
    /// example caseId 0 or scenarioId -1 returns false without calling CmdProc. qualifierId is not
    /// checked and defaults to 0.
    /// </summary>
    public bool ReloadCase(int scenarioId, int caseId, int qualifierId = 0)
    {
      if (caseId <= 0 || scenarioId <= 0)
        return false;

      return m_cmd.ReloadCase(scenarioId, caseId, qualifierId);
    }

    /// <summary>
    /// Returns CmdProc's success flag. deckValue is whatever CmdProc writes, and the compiler
    /// guarantees it is assigned.
    /// </summary>
    public bool GetResolvedDeckValue(int caseId, int scenarioId, int corpProductId, int corpStreamId, DateTime deckDate, out double deckValue)
    {
      return m_cmd.GetResolvedDeckValue(caseId, scenarioId, corpProductId, corpStreamId, deckDate, out deckValue);
    }

    /// <summary>
    /// Same as GetResolvedDeckValue but over a date range, returning an array of monthly deck
    /// values.
    /// </summary>
    public bool GetMonthlyDeckValues(int caseId, int scenarioId, int corpProductId, int corpStreamId, DateTime startDate, DateTime endDate, out double[] deckValues)
    {
      return m_cmd.GetMonthlyDeckValues(caseId, scenarioId, corpProductId, corpStreamId, startDate, endDate, out deckValues);
    }

    /// <summary>
    /// The Precedence enum is cast to its int value because CmdProc takes plain ints. The result
    /// covers the start to end range for one product, stream and intType.
    /// </summary>
    public bool GetProductValue(int caseId, int scenarioId, int qualifierId, int corpProductId, int stream, int intType, DateTime start, DateTime end, Precedence prec, out double val)
    {
      return m_cmd.GetProductValue(caseId, scenarioId, qualifierId, corpProductId, stream, intType, start, end, (int)prec, out val);
    }

    /// <summary>
    /// Same as the overload above, but also passes segInfoList by reference, so CmdProc may fill or
    /// replace the caller's segment list.
    /// </summary>
    public bool GetProductValue(int caseId, int scenarioId, int qualifierId, int corpProductId, int stream, int intType, DateTime start, DateTime end, Precedence prec, ref IList<IGraphInfo> segInfoList, out double val)
    {
      return m_cmd.GetProductValue(caseId, scenarioId, qualifierId, corpProductId, stream, intType, start, end, (int)prec, ref segInfoList, out val);
    }

    /// <summary>
    /// Takes two precedences, one for cumulative and one for rate values, both cast to int. dates
    /// and segInfoList are passed by reference, and the values come back as a list of MonthValue.
    /// </summary>
    public bool GetMonthlyValues(int caseId, int scenarioId, int qualifierId, int corpProductId, int stream, int intType, Precedence cumPrec, Precedence ratePrec, int valueTypes, ref IList<IGraphInfo> segInfoList, ref List<DateTime> dates, out List<MonthValue> vals)
    {
      return m_cmd.GetMonthlyValues(caseId, scenarioId, qualifierId, corpProductId, stream, intType, (int)cumPrec, (int)ratePrec, valueTypes, ref segInfoList, ref dates, out vals);
    }
    /// <summary>
    /// The defaults pass inclNetMult false and conventionId 0 unless the caller sets them. The
    /// values come back as a double array for the start to end range.
    /// </summary>
    public bool GetMonthlyValues(int caseId, int scenarioId, int qualifierId, int corpProductId, int stream, int intType, DateTime start, DateTime end, Precedence prec, out double[] vals, bool inclNetMult = false, int conventionId = 0)
    {
      return m_cmd.GetMonthlyValues(caseId, scenarioId, qualifierId, corpProductId, stream, intType, start, end, (int)prec, out vals, inclNetMult, conventionId);
    }

    /// <summary>
    /// Array-returning variant that also passes segInfoList by reference. It has no inclNetMult or
    /// conventionId parameters.
    /// </summary>
    public bool GetMonthlyValues(int caseId, int scenarioId, int qualifierId, int corpProductId, int stream, int intType, DateTime start, DateTime end, Precedence prec, ref IList<IGraphInfo> segInfoList, out double[] vals)
    {
      return m_cmd.GetMonthlyValues(caseId, scenarioId, qualifierId, corpProductId, stream, intType, start, end, (int)prec, ref segInfoList, out vals);
    }

    /// <summary>
    /// Produces two values in one call, techEUR and rptDateCum. includeNegBase is passed through
    /// unchanged.
    /// </summary>
    public bool GetProductEURs(int caseId, int scenarioId, int qualifierId, int corpProductId, bool includeNegBase, out double techEUR, out double rptDateCum)
    {
      return m_cmd.GetProductEURs(caseId, scenarioId, qualifierId, corpProductId, includeNegBase, out techEUR, out rptDateCum);
    }

    /// <summary>
    /// The values dictionary is keyed by int and built by CmdProc from the parent case and the
    /// supplied child list.
    /// </summary>
    public bool GetNormalizedValues(int parentCaseId, int corpProductId, ObservableCollection<int> childList, out SortedDictionary<int, List<double>> values)
    {
      return m_cmd.GetNormalizedValues(parentCaseId, corpProductId, childList, out values);
    }
    /// <summary>
    /// This and the three methods below act on a list of case ids at once and name a table to work
    /// with. Each returns CmdProc's single result for the whole batch.
    /// </summary>
    public bool AutofitMulti(List<int> cases, List<AutofitOptionsStruct> opts, string tableName)
    {
      return m_cmd.AutofitMulti(cases, opts, tableName);
    }
    public bool SetDMinMulti(List<int> cases, List<AutofitOptionsStruct> opts, string tableName)
    {
      return m_cmd.SetDMinMulti(cases, opts, tableName);
    }
    public bool SetYrsPastEOP(List<int> cases, List<YrsPastEOPStruct> prodYrs, string tableName)
    {
      return m_cmd.SetYrsPastEOP(cases, prodYrs, tableName);
    }
    public bool TruncateFirstSegment(List<int> cases, List<int> products, string tableName)
    {
      return m_cmd.TruncateFirstSegment(cases, products, tableName);
    }
    /// <summary>
    /// The three fits here work on the MonthValue list passed in plus a product id, with the fitted
    /// curve returned through the out struct.
    /// </summary>
    public bool AutofitLogCum(int CorpProductId, List<MonthValue> vals, out CumProjStruct cums)
    {
      return m_cmd.AutofitLogCum(CorpProductId, vals, out cums);
    }
    public bool AutofitLinTime(int CorpProductId, List<MonthValue> vals, out ProjectionStruct p)
    {
      return m_cmd.AutofitLinTime(CorpProductId, vals, out p);
    }

    public bool AutofitLinCum(int CorpProductId, List<MonthValue> vals, out CumProjStruct cums)
    {
      return m_cmd.AutofitLinCum(CorpProductId, vals, out cums);
    }

    /// <summary>
    /// Fits one segment of a product. It returns the projection and the list of edge dates CmdProc
    /// chose.
    /// </summary>
    public bool AutofitSEDM(int corpProductId, int segment, bool useHistory, AutofitOptionsStruct opts, out ProjectionStruct p, out List<DateTime> edges)
    {
      return m_cmd.AutofitSEDM(corpProductId, segment, useHistory, opts, out p, out edges);
    }

    /// <summary>
    /// Like AutofitSEDM but adds forceExp, and it is routed to CmdProc's current-case fit.
    /// </summary>
    public bool AutofitCurrentCase(int corpProductId, int segment, bool useHistory, bool forceExp, AutofitOptionsStruct opts, out ProjectionStruct p, out List<DateTime> edges)
    {
      return m_cmd.AutofitCurrentCase(corpProductId, segment, useHistory, forceExp, opts, out p, out edges);
    }
    /// <summary>
    /// Fits supplied monthly history of the given projection type rather than naming a product or
    /// segment.
    /// </summary>
    public bool AutofitCullData(List<MonHistStruct> data, Projection_TypesEnum projType, AutofitOptionsStruct opts, out ProjectionStruct p)
    {
      return m_cmd.AutofitCullData(data, projType, opts, out p);
    }

    public bool GetMonthlyCumValues(int caseId, int scenarioId, int qualifierId, int corpProductId, int streamId, int streamCatId,  int intType, DateTime start, DateTime end, int precedence, out double[] vals)
    {
      return m_cmd.GetMonthlyCumValues(caseId, scenarioId, qualifierId, corpProductId, streamId, streamCatId, intType, start, end, precedence, out vals);
    }

    /// <summary>
    /// Shorter overload that passes fixed values to the full one: streamId 0, streamCatId -1 and
    /// intType 0. precedence is already an int here, unlike most other methods.
    /// </summary>
    public bool GetMonthlyCumValues(int caseId, int scenarioId, int qualifierId, int corpProductId, DateTime start, DateTime end, int precedence, out double[] vals)
    {
      return m_cmd.GetMonthlyCumValues(caseId, scenarioId, qualifierId, corpProductId, 0, -1, 0, start, end, precedence, out vals);
    }

    /// <summary>
    /// Returns one prior-history value for the product in the given case, scenario and qualifier.
    /// </summary>
    public bool GetPriorHistory(int caseId, int scenarioId, int qualifierId, int corpProductId, out double val)
    {
      return m_cmd.GetPriorHistory(caseId, scenarioId, qualifierId, corpProductId, out val);
    }

    /// <summary>
    /// Single-month lookup by stream category; GetMonthlyStreamCatValues below is its range form.
    /// </summary>
    public bool GetStreamCatValue(int caseId, int scenarioId, int corpProductId, int streamCat, int intType, DateTime month, out double val)
    {
      return m_cmd.GetStreamCatValue(caseId, scenarioId, corpProductId, streamCat, intType, month, out val);
    }
    public bool GetMonthlyStreamCatValues(int caseId, int scenarioId, int corpProductId, int streamCat, int intType, DateTime start, DateTime end, out double[] vals)
    {
      return m_cmd.GetMonthlyStreamCatValues(caseId, scenarioId, corpProductId, streamCat, intType, start, end, out vals);
    }
    /// <summary>
    /// Four overloads follow: a single date, a single date with segment info, an array of dates,
    /// and an array with segment info. Precedence is cast to int in each.
    /// </summary>
    public bool GetCumVDate(int caseId, int scenarioId, int qualifierId, int corpProductId, DateTime cumDate, Precedence prec, out double cumVal)
    {
      return m_cmd.GetCumVDate(caseId, scenarioId, qualifierId, corpProductId, cumDate, (int)prec, out cumVal);
    }

    public bool GetCumVDate(int caseId, int scenarioId, int qualifierId, int corpProductId, DateTime cumDate, Precedence prec, ref IList<IGraphInfo> segInfoList, out double cumVal)
    {
      return m_cmd.GetCumVDate(caseId, scenarioId, qualifierId, corpProductId, cumDate, (int)prec, ref segInfoList, out cumVal);
    }

    /// <summary>
    /// cumDates is passed by reference, so CmdProc may change the date array the caller supplied.
    /// The values come back as a parallel array.
    /// </summary>
    public bool GetCumVDate(int caseId, int scenarioId, int qualifierId, int corpProductId, Precedence prec, ref DateTime[] cumDates, out double[] cumVals)
    {
      return m_cmd.GetCumVDate(caseId, scenarioId, qualifierId, corpProductId, (int)prec, ref cumDates, out cumVals);
    }

    public bool GetCumVDate(int caseId, int scenarioId, int qualifierId, int corpProductId, Precedence prec, ref DateTime[] cumDates, ref IList<IGraphInfo> segInfoList, out double[] cumVals)
    {
      return m_cmd.GetCumVDate(caseId, scenarioId, qualifierId, corpProductId, (int)prec, ref cumDates, ref segInfoList, out cumVals);
    }

    /// <summary>
    /// Follows the same four-overload pattern as GetCumVDate, taking cumulative values and
    /// producing dates.
    /// </summary>
    public bool GetDateAtCum(int caseId, int scenarioId, int qualifierId, int corpProductId, double cumVal, Precedence prec, out DateTime cumDate, bool isDrag = false)
    {
      return m_cmd.GetDateAtCum(caseId, scenarioId, qualifierId, corpProductId, cumVal, (int)prec, out cumDate);
    }

    public bool GetDateAtCum(int caseId, int scenarioId, int qualifierId, int corpProductId, double cumVal, Precedence prec, ref IList<IGraphInfo> segInfoList, out DateTime cumDate)
    {
      return m_cmd.GetDateAtCum(caseId, scenarioId, qualifierId, corpProductId, cumVal, (int)prec, ref segInfoList, out cumDate);
    }

    /// <summary>
    /// cumVals is passed by reference and may be altered by CmdProc. The dates come back through
    /// cumDates.
    /// </summary>
    public bool GetDateAtCum(int caseId, int scenarioId, int qualifierId, int corpProductId, Precedence prec, ref double[] cumVals, out DateTime[] cumDates)
    {
      return m_cmd.GetDateAtCum(caseId, scenarioId, qualifierId, corpProductId, (int)prec, ref cumVals, out cumDates);
    }

    public bool GetDateAtCum(int caseId, int scenarioId, int qualifierId, int corpProductId, Precedence prec, ref double[] cumVals, ref IList<IGraphInfo> segInfoList, out DateTime[] cumDates)
    {
      return m_cmd.GetDateAtCum(caseId, scenarioId, qualifierId, corpProductId, (int)prec, ref cumVals, ref segInfoList, out cumDates);
    }

    /// <summary>
    /// Returns dates for every product in one dictionary keyed by int. GetProdDates below returns
    /// them for a single product.
    /// </summary>
    public bool GetAllProdDates(int caseId, int scenarioId, int qualifierId, out Dictionary<int, ProdDates> dates)
    {
      return m_cmd.GetAllProdDates(caseId, scenarioId, qualifierId, out dates);
    }
    public bool GetProdDates(int caseId, int scenarioId, int qualifierId, int corpProductId, bool ignoreHist, out ProdDates dates)
    {
      return m_cmd.GetProdDates(caseId, scenarioId, qualifierId, corpProductId, ignoreHist, out dates);
    }

    /// <summary>
    /// Adds segInfoList by reference to the single-product date lookup.
    /// </summary>
    public bool GetProdDates(int caseId, int scenarioId, int qualifierId, int corpProductId, bool ignoreHist, ref IList<IGraphInfo> segInfoList, out ProdDates dates)
    {
      return m_cmd.GetProdDates(caseId, scenarioId, qualifierId, corpProductId, ignoreHist, ref segInfoList, out dates);
    }
    /// <summary>
    /// This and the five methods below each return one boundary date for a product. The history and
    /// projection bounds take no ignoreHist flag, while the formula bounds do.
    /// </summary>
    public bool GetMinHistDate(int caseId, int scenarioId, int qualifierId, int corpProductId, out DateTime minHistDate)
    {
      return m_cmd.GetMinHistDate(caseId, scenarioId, qualifierId, corpProductId, out minHistDate);
    }
    public bool GetMaxHistDate(int caseId, int scenarioId, int qualifierId, int corpProductId, out DateTime maxHistDate)
    {
      return m_cmd.GetMaxHistDate(caseId, scenarioId, qualifierId, corpProductId, out maxHistDate);
    }
    public bool GetMinProjDate(int caseId, int scenarioId, int qualifierId, int corpProductId, out DateTime minProjDate)
    {
      return m_cmd.GetMinProjDate(caseId, scenarioId, qualifierId, corpProductId, out minProjDate);
    }
    public bool GetMaxProjDate(int caseId, int scenarioId, int qualifierId, int corpProductId, out DateTime maxProjDate)
    {
      return m_cmd.GetMaxProjDate(caseId, scenarioId, qualifierId, corpProductId, out maxProjDate);
    }
    public bool GetMinFormDate(int caseId, int scenarioId, int qualifierId, int corpProductId, bool ignoreHist, out DateTime minFormDate)
    {
      return m_cmd.GetMinFormDate(caseId, scenarioId, qualifierId, corpProductId, ignoreHist, out minFormDate);
    }
    public bool GetMaxFormDate(int caseId, int scenarioId, int qualifierId, int corpProductId, bool ignoreHist, out DateTime maxFormDate)
    {
      return m_cmd.GetMaxFormDate(caseId, scenarioId, qualifierId, corpProductId, ignoreHist, out maxFormDate);
    }
    /// <summary>
    /// Returns a multiplicative factor for the product and model unit. Currency conversion below
    /// needs only the currency id.
    /// </summary>
    public bool GetUnitConversionFactor(int corpProductId, int modelUnitId, out Double convFactor)
    {
      return m_cmd.GetUnitConversionFactor(corpProductId, modelUnitId, out convFactor);
    }
    public bool GetCurrencyConversionFactor(int modelCurrencyId, out double convFactor)
    {
      return m_cmd.GetCurrencyConversionFactor(modelCurrencyId, out convFactor);
    }
    /// <summary>
    /// Produces a concrete date from a link type, offset, segment and cumulative value. The
    /// resolved date comes back in hardDate.
    /// </summary>
    public bool ResolveLinkedDate(int LinkType, int Offset, int corpProductId, int linkSegment, int caseId, double cumVal, out DateTime hardDate)
    {
      return m_cmd.ResolveLinkedDate(LinkType, Offset, corpProductId, linkSegment, caseId, cumVal, out hardDate);
    }

    /// <summary>
    /// Reads the formula text for one product of a case and scenario.
    /// </summary>
    public bool GetFormula(int caseId, int scenarioId, int corpProductId, out string formula)
    {
      return m_cmd.GetFormula(caseId, scenarioId, corpProductId, out formula);
    }

    /// <summary>
    /// The formula getters share CmdProc.GetModelFormula and differ only in arguments. A false flag
    /// gives the model formula and true the canonical one, by id. The string overload passes -1 as
    /// the id with the supplied XML.
    /// </summary>
    public bool GetModelFormula(int modelPhaseConfigProductId, out string formula)
    {
      return m_cmd.GetModelFormula(modelPhaseConfigProductId, false, null, out formula);
    }
    public bool GetCanonicalFormula(int modelPhaseConfigProductId, out string formula)
    {
      return m_cmd.GetModelFormula(modelPhaseConfigProductId, true, null, out formula);
    }
    public bool GetCanonicalFormula(string xmlForm, out string formula)
    {
      return m_cmd.GetModelFormula(-1, true, xmlForm, out formula);
    }

    /// <summary>
    /// Compiles formula text against the given product and model phase configuration product.
    /// </summary>
    public bool CompileModelFormula(int corpProductId, int modelPhaseConfigProductId, string formula)
    {
      return m_cmd.CompileModelFormula(corpProductId, modelPhaseConfigProductId, formula);
    }
    public bool GetStringForm(int modelTemplateId, out Dictionary<int, string> strForms)
    {
      return m_cmd.GetStringForm(modelTemplateId, out strForms);
    }
    /// <summary>
    /// Besides the success flag, returns the parsed formula structure and errorLoc for the failing
    /// position.
    /// </summary>
    public bool ValidateProdFormula(int corpProductId, string strForm, out CaseProductFormula prodFormStruct, out int errorLoc)
    {
      return m_cmd.ValidateProdFormula(corpProductId, strForm, out prodFormStruct, out errorLoc);
    }
    /// <summary>
    /// cashFormStruct is passed by reference, so CmdProc may replace the caller's object. errorLoc
    /// is reported as in ValidateProdFormula.
    /// </summary>
    public bool ValidateCashFormula(ref IModelCashFormula cashFormStruct, out int errorLoc)
    {
      return m_cmd.ValidateCashFormula(ref cashFormStruct, out errorLoc);
    }
    /// <summary>
    /// The Update methods here push changed data into CmdProc and report success.
    /// </summary>
    public bool UpdateCaseScenario(ICaseScenario cs)
    {
      return m_cmd.UpdateCaseScenario(cs);
    }
    public bool UpdateReportTables()
    {
      return m_cmd.UpdateReportTables();
    }
    public bool UpdatePriorCum(int corpProductId,double priorCum)
    {
      return m_cmd.UpdatePriorCum(corpProductId, priorCum);
    }
    public bool UpdateMonProduction(List<IMonthProduction> prodList)
    {
      return m_cmd.UpdateMonProduction(prodList);
    }

    public bool ReloadCashTemplate(int cashTemplateId)
    {
      return true;
    }
    public bool ModelsChanged()
    {
      return m_cmd.ModelsChanged();
    }
    public bool UpdateModelDeck(List<IModelDeck> deckList)
    {
      return m_cmd.UpdateModelDeck(deckList);
    }
    /// <summary>
    /// ActionType is cast to int for CmdProc. It defaults to Update; the same cast is used by the
    /// Update methods that follow.
    /// </summary>
    public bool UpdateCashFormula(IModelCashFormula cashFormStruct, ActionType action = ActionType.Update)
    {
      return m_cmd.UpdateCashFormula(cashFormStruct, (int)action );
    }

    public bool UpdateCashFormulaLabel(int CorpProductId, string Label)
    {
      return m_cmd.UpdateCashFormulaLabel(CorpProductId, Label);
    }
    public bool UpdateCaseCashTemplateLink(int ModelCashTemplateId, ActionType action )
    {
      return m_cmd.UpdateCaseCashTemplateLink(ModelCashTemplateId, (int)action);
    }
    /// <summary>
    /// own is passed by reference, so the caller's ownership object may be replaced after the
    /// update.
    /// </summary>
    public bool UpdateOwnership(ref ICaseOwnership own, ActionType action)
    {
      return m_cmd.UpdateOwnership(ref own, (int)action);
    }
    public bool UpdateInvestmentInflation(IModelDeck deckStruct)
    {
      return m_cmd.UpdateInvestmentInflation(deckStruct);
    }
    /// <summary>
    /// inv is passed by reference, as with UpdateOwnership.
    /// </summary>
    public bool UpdateInvestments(ref ICaseInvestement inv, ActionType action)
    {
      return m_cmd.UpdateInvestments(ref inv, (int)action);
    }

    /// <summary>
    /// The parameterless overload reloads corporate products via CmdProc.ReloadCorpProduct instead
    /// of updating a single one.
    /// </summary>
    public bool UpdateCorpProduct()
    {
      return m_cmd.ReloadCorpProduct();
    }

    /// <summary>
    /// Unlike the other update methods, ActionType is passed as the enum without an int cast. It
    /// defaults to Add.
    /// </summary>
    public bool UpdateCorpProduct(int corpProductId, Product_TypesEnum prodType, string label, ActionType action = ActionType.Add)
    {
      return m_cmd.UpdateCorpProduct(corpProductId, prodType, label, action);
    }

    /// <summary>
    /// lProds is passed by reference and may be altered by CmdProc. errorProds lists the products
    /// that failed validation.
    /// </summary>
    public bool ValidatePhaseConfig(string label, ref List<PhaseConfigProduct> lProds, int phaseAttr, out List<int> errorProds )
    {
      return m_cmd.ValidatePhaseConfig(label, ref lProds, phaseAttr, out errorProds);
    }

    /// <summary>
    /// phaseConfig is passed by reference, so the caller's list may be changed by the update.
    /// </summary>
    public bool UpdatePhaseConfig(ref List<PhaseConfigProduct> phaseConfig)
    {
      return m_cmd.UpdatePhaseConfig(ref phaseConfig);
    }
    public bool UpdateCorpStaticVariable()
    {
      return m_cmd.UpdateCorpStaticVariable();
    }
    public bool UpdateCashTemplate(IModelCashTemplate cashTempStruct, ActionType action = ActionType.Update)
    {
      return m_cmd.UpdateCashTemplate(cashTempStruct, (int)action);
    }
    /// <summary>
    /// The case and template static-variable updates share a signature and differ only in the
    /// CmdProc method called.
    /// </summary>
    public bool UpdateCaseStaticVariable(int templateId, IStaticVarDeck statVar, ActionType action)
    {
      return m_cmd.UpdateCaseStaticVariable(templateId, statVar, (int)action);
    }
    public bool UpdateTemplateStaticVariable(int templateId, IStaticVarDeck statVar, ActionType action)
    {
      return m_cmd.UpdateTemplateStaticVariable(templateId, statVar, (int)action);
    }
    public bool UpdateTemplateTranches(IModelTraunche tranche, ActionType action)
    {
      return m_cmd.UpdateTemplateTranches(tranche, (int)action);
    }
    public bool UpdateTemplatePools(IModelBalancePool pool, ActionType action)
    {
      return m_cmd.UpdateTemplatePools(pool, (int)action);
    }
    public bool UpdateDepreciation()
    {
      return m_cmd.UpdateDepreciation();
    }
    /// <summary>
    /// Forwards all eleven formula settings in the same order. Keep that order if either signature
    /// changes, because several adjacent bool and int parameters would still compile if swapped.
    /// </summary>
    public bool CompileCashFormula(int cashTemplateId, int corpProductId, bool affectECL, bool annualSum, bool convertCurrency, int interestType, bool isDisabled, int reportProduct, int reportStream, bool sumAcrossCases, string formula)
    {
      return m_cmd.CompileCashFormula(cashTemplateId, corpProductId, affectECL, annualSum, convertCurrency, interestType, isDisabled, reportProduct, reportStream, sumAcrossCases, formula);
    }
    /// <summary>
    /// Returns the segment boundary dates for one product.
    /// </summary>
    public bool GetSegmentDates(int caseId, int scenarioId, int qualifierId, int corpProductId, out DateTime[] dates)
    {
      return m_cmd.GetSegmentDates(caseId, scenarioId, qualifierId, corpProductId, out dates);
    }
    /// <summary>
    /// DepBasis is converted with Convert.ToInt32 and defaults to Projection. The antecedent lookup
    /// below works the same way.
    /// </summary>
    public bool GetDependentProducts(int caseId, int scenarioId, int qualifierId, int corpProductId, out int[] depProducts, DepBasis depBasis = DepBasis.Projection)
    {
      return m_cmd.GetDependentProducts(caseId, scenarioId, qualifierId, corpProductId, Convert.ToInt32(depBasis), out depProducts);
    }
    public bool GetAntecedentProducts(int caseId, int scenarioId, int qualifierId, int corpProductId, out int[] antProducts, DepBasis depBasis = DepBasis.Projection)
    {
      return m_cmd.GetAntecedentProducts(caseId, scenarioId, qualifierId, corpProductId, Convert.ToInt32(depBasis), out antProducts);
    }
    /// <summary>
    /// These two cash-flow lookups take a case, scenario and product, with no qualifier id.
    /// </summary>
    public bool GetDependentCFs(int caseId, int scenarioId, int corpProductId, out int[] depProducts, DepBasis depBasis = DepBasis.Projection)
    {
      return m_cmd.GetDependentCFs(caseId, scenarioId, corpProductId, out depProducts);
    }

    public bool GetAntecedentCFs(int caseId, int scenarioId, int corpProductId, out int[] antProducts, DepBasis depBasis = DepBasis.Projection)
    {
      return m_cmd.GetAntecedentCFs(caseId, scenarioId, corpProductId, out antProducts);
    }
    /// <summary>
    /// Returns the economic status for the case in an EcoStatusStruct.
    /// </summary>
    public bool GetECLDate(int caseId, int scenarioId, int qualifierId, out EcoStatusStruct eco)
    {
      return m_cmd.GetECLDate(caseId, scenarioId, qualifierId, out eco);
    }

    /// <summary>
    /// The report runners pass their settings straight through. theme defaults to "blue", and the
    /// multi-case form adds scenarioId, which defaults to 0.
    /// </summary>
    public bool RunCurrentCaseRpt(int reportId, int numYears, int yrsMonthly, int reportNamesId, int rptConventionId, int rptCurrency, int rptRevFactor, bool applyHurdles, string theme="blue")
    {
      return m_cmd.RunCurrentCaseRpt(reportId, numYears, yrsMonthly, reportNamesId, rptConventionId, rptCurrency, rptRevFactor, applyHurdles, theme);
    }

    public bool RunMultiCaseRpt(int reportId, int numYears, int yrsMonthly, int reportNamesId, int rptConventionId, int rptCurrency, int rptRevFactor, bool applyHurdles, string theme = "blue", int scenarioId = 0)
    {
      return m_cmd.RunMultiCaseRpt(reportId, numYears, yrsMonthly, reportNamesId, rptConventionId, rptCurrency, rptRevFactor, applyHurdles, theme, scenarioId);
    }

    /// <summary>
    /// Takes a list of per-scenario report requests plus the id of the final combined report.
    /// </summary>
    public bool RunMultiScenarioRpt(List<ScenarioRpt> r, int finalReportId, int numYears, int yrsMonthly, int reportNamesId, int rptConventionId, int rptCurrency, int rptRevFactor, bool applyHurdles, string theme)
    {
      return m_cmd.RunMultiScenarioRpt( r, finalReportId, numYears, yrsMonthly, reportNamesId, rptConventionId, rptCurrency, rptRevFactor, applyHurdles, theme);
    }

    /// <summary>
    /// Takes the same report id that was passed to a Run...Rpt method.
    /// </summary>
    public bool CancelReport(int reportId)
    {
      return m_cmd.CancelReport(reportId);
    }

    /// <summary>
    /// Both projStartDate and Seginfo are passed by reference, so CmdProc can update the caller's
    /// start date and segment list together.
    /// </summary>
    public bool ProjectionChanged(int corpProductId, ref ProjLinkDate projStartDate, ref IList<IGraphInfo> Seginfo)
    {
      return m_cmd.ProjectionChanged(corpProductId, ref projStartDate, ref Seginfo);
    }

    public bool DeleteAllProductSegments()
    {
      return m_cmd.DeleteAllProductSegments();
    }

    public bool UpdateLockMajEUR(int CorpProductId, bool lockMajEUR)
    {
      return m_cmd.UpdateLockMajEUR(CorpProductId, lockMajEUR);
    }

    /// <summary>
    /// Replaces the cutoffs for one case and scenario with the list given.
    /// </summary>
    public bool UpdateCaseCutoffs(int caseId, int scenarioId, List<CutoffStruct> cutoffs)
    {
      return m_cmd.UpdateCaseCutoffs(caseId, scenarioId, cutoffs);
    }

    /// <summary>
    /// Passes both a case-wide multiplier and a default multiplier along with per-item multipliers.
    /// </summary>
    public bool UpdateVolMults(int caseId, int scenarioId, double caseMult, double defaultVolMult, List<VolumeMultStruct> volMults)
    {
      return m_cmd.UpdateVolMults(caseId, scenarioId, caseMult, defaultVolMult, volMults);
    }

    /// <summary>
    /// ActionType is cast to int, as in the other update methods.
    /// </summary>
    public bool UpdateCaseGravity(int corpProductId, double gravityValue, ActionType action)
    {
      return m_cmd.UpdateCaseGravity(corpProductId, gravityValue, (int)(action));
    }
    /// <summary>
    /// Import and export use the same template id and file name parameters; file handling happens
    /// in CmdProc.
    /// </summary>
    public bool ImportCashFormulas(int cashTemplateId, string fileName)
    {
      return m_cmd.ImportCashFormulas(cashTemplateId, fileName);
    }
    public bool ExportCashFormulas(int cashTemplateId, string fileName)
    {
      return m_cmd.ExportCashFormulas(cashTemplateId, fileName);
    }
    /// <summary>
    /// The single-point form returns one smoothed value for Date. SmoothDataList fills the caller's
    /// list by reference for iMonthsToGet months.
    /// </summary>
    public bool SmoothDataPoint(int caseId, int scenarioId, int corpProductId, DateTime Date, int DateWidth, bool bUseLog, bool bTMA, out double SmoothPoint)
    {
      return m_cmd.SmoothDataPoint(caseId, scenarioId, corpProductId, Date, DateWidth, bUseLog, bTMA, out SmoothPoint);
    }
    public bool SmoothDataList(int caseId, int scenarioId, int corpProductId, DateTime Date, int iMonthsToGet, int DateWidth, bool bUseLog, bool bTMA, ref List<double> SmoothPoints)
    {
      return m_cmd.SmoothDataList(caseId, scenarioId, corpProductId, Date, iMonthsToGet, DateWidth, bUseLog, bTMA, ref SmoothPoints);
    }
    /// <summary>
    /// Network users and text messaging: users are keyed by int id, and SendAll takes only the
    /// text.
    /// </summary>
    public bool GetNetworkUsers( out Dictionary<int, UserStruct> users)
    {
      return m_cmd.GetNetworkUsers(out users);
    }
    public bool SendText(int userId, string textStr)
    {
      return m_cmd.SendText(userId, textStr);
    }
    public bool SendAll(string textStr)
    {
      return m_cmd.SendAll(textStr);
    }

    /// <summary>
    /// productsMap is applied to XMLForm, which is passed by reference and may be rewritten. The
    /// binary form comes back in binForm.
    /// </summary>
    public bool SearchReplaceFormulaProducts(Dictionary<int, int> productsMap, ref string XMLForm, out byte[] binForm)
    {
      return m_cmd.SearchReplaceFormulaProducts(productsMap, ref XMLForm, out binForm);
    }

    /// <summary>
    /// The license methods pass through. Most report a status through out parameters, while
    /// CheckoutLicense takes a day count.
    /// </summary>
    public bool GetLicense( out string systemId, out int daysLeft)
    {
      return m_cmd.GetLicense(out systemId, out daysLeft);
    }
    public bool DeleteLicense(out String releaseCode)
    {
      return m_cmd.DeleteLicense(out releaseCode);
    }
    public bool GetNetworkLicenseUsers( out String users)
    {
      return m_cmd.GetNetworkLicenseUsers(out users);
    }
    public bool CheckoutLicense(int days)
    {
      return m_cmd.CheckoutLicense(days);
    }
    public bool CheckinLicense()
    {
      return m_cmd.CheckinLicense();
    }
    public bool IsLicenseCheckedOut(out bool val)
    {
      return m_cmd.IsLicenseCheckedOut(out val);
    }
    public bool IsPetroVisualLicensed(out bool val)
    {
      return m_cmd.IsPetroVisualLicensed(out val);
    }
    /// <summary>
    /// Initializes logging in CmdProc and returns its result.
    /// </summary>
    public bool LogInit()
    {
      return m_cmd.LogInit();
    }

    /// <summary>
    /// Reads CmdProc.Error. Check it after a method returns false.
    /// </summary>
    public String LastError
    {
      get { return m_cmd.Error; }
    }
    /// <summary>
    /// This overload passes 0 for both scenario and case ids. The other one takes them explicitly,
    /// scenario first.
    /// </summary>
    public bool GetGraphTitles(ref GraphTitleStruct g)
    {
      return m_cmd.GetGraphTitles(0, 0, ref g);
    }
    public bool GetGraphTitles(int scenarioId, int caseId, ref GraphTitleStruct g)
    {
      return m_cmd.GetGraphTitles(scenarioId, caseId, ref g);
    }
    /// <summary>
    /// own is passed by reference and filled or replaced by CmdProc.
    /// </summary>
    public bool GetBlendedOwnership(ref List<BlendedOwn> own)
    {
      return m_cmd.GetBlendedOwnership(ref own);
    }

    public bool UpdateCorpConventions()
    {
      return m_cmd.UpdateCorpConventions();
    }
    /// <summary>
    /// The reversion and investment orders come back as lists of ids.
    /// </summary>
    public bool GetReversionOrder(out List<int> reversions)
    {
      return m_cmd.GetReversionOrder(out reversions);
    }
    public bool GetInvestmentOrder(out List<int> invs)
    {
      return m_cmd.GetInvestmentOrder(out invs);
    }
    /// <summary>
    /// Precedence is converted with Convert.ToInt32, which gives the same int as the casts used
    /// elsewhere in this class.
    /// </summary>
    public bool UpdatePrecedence(Precedence prec)
    {
      return m_cmd.UpdatePrecedence(Convert.ToInt32(prec));
    }

    /// <summary>
    /// This and the batch edits below apply one product change across a list of cases in the named
    /// table. Some take a date, and others an offset with an offset type.
    /// </summary>
    public bool CopyProjectionSegments(List<int> cases, int productIdToOverwrite, int sourceCaseId, int optionsInt, string tableName)
    {
      return m_cmd.CopyProjectionSegments(cases, productIdToOverwrite, sourceCaseId, optionsInt, tableName);
    }

    public bool ForceEndDate(List<int> cases, int productIdToEdit, DateTime date, string tableName)
    {
      return m_cmd.ForceEndDate(cases, productIdToEdit, date, tableName);
    }

    public bool TruncateStartDate(List<int> cases, int productIdToEdit, DateTime date, string tableName)
    {
      return m_cmd.TruncateStartDate(cases, productIdToEdit, date, tableName);
    }

    public bool ShiftStartDate(List<int> cases, int productIdToEdit, int offset, int offsetType, string tableName)
    {
      return m_cmd.ShiftStartDate(cases, productIdToEdit, offset,  offsetType, tableName);
    }

    /// <summary>
    /// Combines a link-date structure with an offset to set the start for the listed cases.
    /// </summary>
    public bool ForceStartDate(List<int> cases, int productIdToEdit, ProjLinkDate linkDateStruct, int offset, int offsetType, string tableName)
    {
      return m_cmd.ForceStartDate(cases, productIdToEdit, linkDateStruct, offset, offsetType, tableName);
    }

    public bool AlignStartToMajorPhase(List<int> cases, int productIdToEdit, string tableName)
    {
      return m_cmd.AlignStartToMajorPhase(cases, productIdToEdit, tableName);
    }

    public bool TruncateAtEOP(List<int> cases, int productIdToEdit, string tableName)
    {
      return m_cmd.TruncateAtEOP(cases, productIdToEdit, tableName);
    }

    /// <summary>
    /// Returns the constituent product types for one product id.
    /// </summary>
    public bool GetConstituentProductTypes(int productId, out List<ProductConstituent> productConstituents)
    {
      return m_cmd.GetConstituentProductTypes(productId, out productConstituents);
    }

    /// <summary>
    /// Passes the new projection start date for the case to CmdProc.
    /// </summary>
    public bool RecompletionOffsetChanged(int caseId, DateTime newProjectionStartDate)
    {
      return m_cmd.RecompletionOffsetChanged(caseId, newProjectionStartDate);
    }

    /// <summary>
    /// Initialized with the object, before the private constructor's body runs. Each CaseEco,
    /// shared or dynamic, therefore talks to its own CmdProc, and nothing in this class reassigns
    /// it.
    /// </summary>
    CmdProc m_cmd = new CmdProc();
  }
}
