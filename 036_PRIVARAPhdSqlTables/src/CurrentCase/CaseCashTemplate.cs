/*
 * Keeps, for the current user's case and scenario, the links between the case and model cash
 * templates, read through the fiscalModels.LoadCaseLinks stored procedure. CaseCashTemplateCl is
 * the outward face: it holds a list of model cash templates and hands link loading, lookup and
 * removal to a CaseTemplatesCl built on the same ado. CaseTemplatesCl fills its own link list, or
 * a fresh list for the status bar query, from reader rows, passing qualifier 0 for a full load or
 * a given qualifier id. Each read opens the connection only if it is not already open and closes
 * only what it opened. Single templates by id come from ModelCashTemplateClass.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.CreateDal;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
  public class CaseCashTemplateCl
  {
    /// <summary>
    /// Connection shared with caseTemplatesCl; reads run on it unless a load call is handed a
    /// different ado.
    /// </summary>
    IPhdAdo phdAdo;
    CurrentUserClass currentUser = CurrentUserClass.Instance;

    ModelCashTemplateClass modelCashTemplateCl;
    CaseTemplatesCl caseTemplatesCl;
    public phdBaseListCl<ModelCashTemplateStruc> cashTemplateList;

    /// <summary>
    /// Both this object and its link helper get the same ado, so a load called with a null ado
    /// argument runs on it.
    /// </summary>
    internal CaseCashTemplateCl(IPhdAdo ado)
    {
      phdAdo = ado;
      modelCashTemplateCl = new ModelCashTemplateClass();
      caseTemplatesCl = new CaseTemplatesCl(ado);
    }

    internal phdBaseListCl<MM_CaseCashTemplateStruc> CaseTemplateLinks
    {
      get { return caseTemplatesCl.caseTemplatesList; }
    }

    /// <summary>
    /// Null until a CaseLoad method or getCashTemplates(true) creates it; Clear empties it but
    /// leaves it in place.
    /// </summary>
    public phdBaseListCl<ModelCashTemplateStruc> CashTemplateList
    {
      get { return cashTemplateList; }
      internal set { cashTemplateList = value; }
    }

    /// <summary>
    /// Empties both the template list and the link list, including each DeletedList, so entries
    /// removed earlier are dropped as well.
    /// </summary>
    public void Clear()
    {
      if (cashTemplateList != null)
      {
        cashTemplateList.Clear();                   // clear the list
        cashTemplateList.DeletedList.Clear();       // clear the deleted list.  This is a public list that can be accessed from the object.
      }
      if (caseTemplatesCl != null
            && caseTemplatesCl.caseTemplatesList != null)
      {
        caseTemplatesCl.Clear();
      }
    }

    public phdBaseListCl<MM_CaseCashTemplateStruc> getCaseTemplates(qualifierStatusBarStruc sbStruc)
    {
      return (caseTemplatesCl.getCaseTemplatesSb(sbStruc));
    }

    /// <summary>
    /// Appends the links for one qualifier; the link list is not cleared first, so repeated calls
    /// add rows. Afterwards CashTemplateList is sure to be non-null.
    /// </summary>
    public void CaseLoadCaseTemplatesAlternate(int qualifierId, IPhdAdo ado)
    {
      caseTemplatesCl.getCaseTemplatesAlternate(qualifierId, ado);
      if (cashTemplateList == null)
      {
        cashTemplateList = new phdBaseListCl<ModelCashTemplateStruc>();
      }
    }

    /// <summary>
    /// Clears and reloads every link (qualifier 0), then makes sure CashTemplateList is non-null.
    /// </summary>
    public void CaseLoadCaseTemplates(IPhdAdo ado)
    {
      caseTemplatesCl.getCaseTemplates(ado);
      if (cashTemplateList == null)
      {
        cashTemplateList = new phdBaseListCl<ModelCashTemplateStruc>();
      }
    }

    /// <summary>
    /// Removes every link, walking from the end so index i still points at an existing entry after
    /// each RemoveAt.
    /// </summary>
    public void markForDeletion()
    {
      for (int i = CaseTemplateLinks.Count - 1; i >= 0; i--)
      {
        CaseTemplateLinks.RemoveAt(i);
      }
    }

    /// <summary>
    /// Only the id is read from struc; the ref argument itself is not changed here.
    /// </summary>
    public ModelCashTemplateStruc GetSingleById(ref ModelCashTemplateStruc struc)
    {
      return GetSingleById(struc.ModelCashTemplateId);
    }

    public ModelCashTemplateStruc GetSingleById(int id)
    {
      return modelCashTemplateCl.GetSingleById(id);
    }

    /// <summary>
    /// With loadIt false nothing is touched and a new empty list is returned. With true, both lists
    /// are cleared, CashTemplateList is replaced by an empty list, the links are reloaded on the
    /// stored ado, and that empty template list is returned.
    /// </summary>
    internal phdBaseListCl<ModelCashTemplateStruc> getCashTemplates(bool loadIt = false)
    {
      // Clear the object
      if (!loadIt)
      {
        return new phdBaseListCl<ModelCashTemplateStruc>();
      }

      Clear();

      cashTemplateList = new phdBaseListCl<ModelCashTemplateStruc>();
      if (cashTemplateList != null)
      {
        caseTemplatesCl.getCaseTemplates(null);
      }

      return cashTemplateList;
    }

    internal bool AddTemplateToCase(int caseScenarioId, int modelTemplateId)
    {
      bool retval = false;

      if (caseTemplatesCl != null)
      {
        var linked = caseTemplatesCl.caseTemplatesList;
      }

      return retval;
    }

    /// <summary>
    /// Returns false when there is no helper or link list, otherwise the helper's search result.
    /// </summary>
    internal bool IsTemplateInList(int modelTemplateId)
    {
      bool retval = false;

      if (caseTemplatesCl != null
          && caseTemplatesCl.caseTemplatesList != null)
      {
        retval = caseTemplatesCl.IsTemplateInList(modelTemplateId);
      }

      return retval;
    }

    internal bool DeleteTemplateFromList(int modelTemplateId)
    {
      return caseTemplatesCl.DeleteTemplateFromList(modelTemplateId);
    }
  }

  /// <summary>
  /// Holds the case-to-template link rows; the list is created in the constructor, so it is
  /// non-null from the start.
  /// </summary>
  internal class CaseTemplatesCl
  {
    IPhdAdo phdAdo;
    CurrentUserClass currentUser = CurrentUserClass.Instance;

    public phdBaseListCl<MM_CaseCashTemplateStruc> caseTemplatesList;

    internal CaseTemplatesCl(IPhdAdo ado)
    {
      phdAdo = ado;
      caseTemplatesList = new phdBaseListCl<MM_CaseCashTemplateStruc>();
    }

    internal void Clear()
    {
      if (caseTemplatesList != null)
      {
        caseTemplatesList.Clear();
        caseTemplatesList.DeletedList.Clear();
      }
    }

    /// <summary>
    /// Example: qualifierId 5 sends inScenarioId and inCaseId from the current user with
    /// inQualifierId 5, and each returned row is appended to caseTemplatesList.
    /// </summary>
    public void getCaseTemplatesAlternate(int qualifierId, IPhdAdo phdAdo = null)
    {
      // store off the phdAdo that we are using. 
      IPhdAdo ourAdo = this.phdAdo;
      // Set only when this call opened the connection, so a connection the caller left open stays
      // open afterwards.
      bool closeIt = false;

      // The parameter shadows the field; a non-null argument replaces this.phdAdo for this call
      // only, and the finally block puts the original back even when the read fails.
      if (phdAdo != null)
      {
        this.phdAdo = phdAdo;
      }

      try
      {
        if (this.phdAdo.State != ConnectionState.Open)
        {
          this.phdAdo.openConnection();
          closeIt = true;
        }

        this.phdAdo.clearParameters();
        this.phdAdo.AddInputParameter("inScenarioId", currentUser.ScenarioId);
        this.phdAdo.AddInputParameter("inCaseId", currentUser.CurrentCaseId);
        this.phdAdo.AddInputParameter("inQualifierId", qualifierId);

        this.phdAdo.CmdText = "fiscalModels.LoadCaseLinks";
        this.phdAdo.CmdType = CommandType.StoredProcedure;
        this.phdAdo.ExecuteReader();

        while (this.phdAdo.Read())
        {
          MM_CaseCashTemplateStruc workStruct = new MM_CaseCashTemplateStruc();

          // Column 0 of each row is not read; the fields come from columns 1 to 6, and TreePath is
          // trimmed.
          workStruct.ScenarioId = this.phdAdo.GetInt32(1);
          workStruct.CaseId = this.phdAdo.GetInt32(2);
          workStruct.QualifierId = this.phdAdo.GetInt32(3);
          workStruct.ModelCashtemplateId = this.phdAdo.GetInt32(4);
          workStruct.TreePath = this.phdAdo.GetString(5).Trim();
          workStruct.EndId = this.phdAdo.GetInt32(6);

          caseTemplatesList.AddFromRead(workStruct);
        }
      }

      catch (Exception e)
      {
        // Any failure, including one while opening the connection, is rethrown with this message
        // and the original as inner exception.
        throw new Exception("Unable to read Case Templates Link table.", e);
      }
      finally
      {
        if (closeIt && this.phdAdo.State != ConnectionState.Closed)
        {
          this.phdAdo.closeConnection();
        }

        // restore the phdAdo.
        this.phdAdo = ourAdo;
      }
    }

    internal void getCaseTemplates(IPhdAdo phdAdo = null)
    {
      // store off the phdAdo that we are using. 
      IPhdAdo ourAdo = this.phdAdo;
      bool closeIt = false;

      // Emptied before reading, so after the call the list holds only this load's rows.
      caseTemplatesList.Clear();

      if (phdAdo != null)
      {
        this.phdAdo = phdAdo;
      }

      try
      {
        if (this.phdAdo.State != ConnectionState.Open)
        {
          this.phdAdo.openConnection();
          closeIt = true;
        }

        this.phdAdo.clearParameters();
        this.phdAdo.AddInputParameter("inScenarioId", currentUser.ScenarioId);
        this.phdAdo.AddInputParameter("inCaseId", currentUser.CurrentCaseId);
        // Qualifier 0 is what this full load sends, where the other two readers send a specific
        // qualifier id.
        this.phdAdo.AddInputParameter("inQualifierId", 0);

        this.phdAdo.CmdText = "fiscalModels.LoadCaseLinks";
        this.phdAdo.CmdType = CommandType.StoredProcedure;
        this.phdAdo.ExecuteReader();

        while (this.phdAdo.Read())
        {
          MM_CaseCashTemplateStruc workStruct = new MM_CaseCashTemplateStruc();

          workStruct.ScenarioId = this.phdAdo.GetInt32(1);
          workStruct.CaseId = this.phdAdo.GetInt32(2);
          workStruct.QualifierId = this.phdAdo.GetInt32(3);
          workStruct.ModelCashtemplateId = this.phdAdo.GetInt32(4);
          workStruct.TreePath = this.phdAdo.GetString(5).Trim();
          workStruct.EndId = this.phdAdo.GetInt32(6);

          caseTemplatesList.AddFromRead(workStruct);
        }
      }

      catch (Exception e)
      {
        throw new Exception("Unable to read Case Templates Link table.", e);
      }
      finally
      {
        if (closeIt
            && this.phdAdo.State != ConnectionState.Closed)
        {
          this.phdAdo.closeConnection();
        }

        // restore the phdAdo.
        this.phdAdo = ourAdo;
      }
    }

    /// <summary>
    /// Runs the same procedure for the status bar's qualifier but returns the rows in a new list,
    /// leaving caseTemplatesList untouched; it always uses the stored ado.
    /// </summary>
    internal phdBaseListCl<MM_CaseCashTemplateStruc> getCaseTemplatesSb(qualifierStatusBarStruc sbStruc)
    {
      phdBaseListCl<MM_CaseCashTemplateStruc> retList = new phdBaseListCl<MM_CaseCashTemplateStruc>();

      // store off the phdAdo we are using.
      IPhdAdo ourAdo = phdAdo;

      // assume Closed
      bool closeIt = false;

      try
      {
        if (phdAdo.State != ConnectionState.Open)
        {
          phdAdo.openConnection();
          closeIt = true;
        }

        phdAdo.clearParameters();
        phdAdo.AddInputParameter("inScenarioId", currentUser.ScenarioId);
        phdAdo.AddInputParameter("inCaseId", currentUser.CurrentCaseId);
        phdAdo.AddInputParameter("inQualifierId", sbStruc.QualifierId);

        phdAdo.CmdText = "fiscalModels.LoadCaseLinks";
        phdAdo.CmdType = CommandType.StoredProcedure;
        phdAdo.ExecuteReader();

        while (phdAdo.Read())
        {
          MM_CaseCashTemplateStruc workStruct = new MM_CaseCashTemplateStruc();

          workStruct.ScenarioId = phdAdo.GetInt32(1);
          workStruct.CaseId = phdAdo.GetInt32(2);
          workStruct.QualifierId = phdAdo.GetInt32(3);
          workStruct.ModelCashtemplateId = phdAdo.GetInt32(4);
          workStruct.TreePath = phdAdo.GetString(5).Trim();
          workStruct.EndId = phdAdo.GetInt32(6);

          retList.AddFromRead(workStruct);
        }
      }

      catch (Exception e)
      {
        throw new Exception("Unable to read Case Templates Link table.", e);
      }
      finally
      {
        if (closeIt
            && phdAdo.State != ConnectionState.Closed)
        {
          phdAdo.closeConnection();
        }

        // restore the phdAdo object they gave you
        phdAdo = ourAdo;
      }

      return retList;
    }

    /// <summary>
    /// Searches with a probe struct that carries only the template id; a position of 0 or more
    /// counts as found.
    /// </summary>
    internal bool IsTemplateInList(int modelTemplateId)
    {
      bool retVal = false;

      MM_CaseCashTemplateStruc workStruct = new MM_CaseCashTemplateStruc();
      workStruct.ModelCashtemplateId = modelTemplateId;
      if (caseTemplatesList.BinarySearch(workStruct) >= 0)
      {
        retVal = true;
      }

      return retVal;
    }

    /// <summary>
    /// Uses the same probe search; when found, the entry at that position is removed and true
    /// returned, otherwise the list is unchanged and false returned.
    /// </summary>
    internal bool DeleteTemplateFromList(int modelTemplateId)
    {
      bool retVal = false;

      MM_CaseCashTemplateStruc workStruct = new MM_CaseCashTemplateStruc();
      workStruct.ModelCashtemplateId = modelTemplateId;
      int pos = caseTemplatesList.BinarySearch(workStruct);
      if (pos < 0)
      {
        retVal = false;  // not there
      }
      else
      {
        caseTemplatesList.RemoveAt(pos);
        retVal = true;
      }

      return retVal;
    }
  }
}
