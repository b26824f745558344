/*
 * Reads and writes link-date rows for case ownership, investment, model deck and scenario records.
 * PrimeOrdinals looks up each column's position by name once and stores it in static fields, and
 * both fillWorkStruct overloads then read the current row by those positions, so PrimeOrdinals
 * must run on an open reader first. Each writeLinkDates overload takes the link date held inside
 * its owning record and passes it to the private writeLinkDates, which can force an insert.
 * UpsetCaseLinkDates hands it to the shared CorpLinkDateClass instance, and the written date, with
 * any new id, is copied back into the owner.
 */
#region class CaseLinkDates - used to load CaseOwnership, Investment, and Scenario CaseLinkDates
using System;
using System.Linq;
using System.Data;
using System.Text;

using PRIVARA.PhdSql.Framework.Dal;

using PRIVARA.Common;

using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.PhdSql.Tables
{
  /// <summary>
  /// The class has no instance state, and its ordinals are static, so priming through any one
  /// instance sets them for all instances.
  /// </summary>
  class CaseLinkDates
  {
    #region private variables and constants
    /// <summary>
    /// These are column positions in the current result set. They stay zero until PrimeOrdinals
    /// assigns them.
    /// </summary>
    internal static int cld_LinkDateIdPos = 0;
    internal static int cld_CaseCaseIdPos = 0;
    internal static int LinkDatePos = 0;
    internal static int LinkTypePos = 0;
    internal static int OffsetPos = 0;
    internal static int ProductIdPos = 0;
    internal static int LinkSegmentPos = 0;
    internal static int CumValPos = 0;

    /// <summary>
    /// PrimeOrdinals passes these names to GetOrdinal, so each must match a column name the
    /// reader's query returns.
    /// </summary>
    internal const String cld_LinkDateIdLbl = "cld_LinkDateId";
    internal const String cld_CaseCaseIdLbl = "cld_CaseCaseId";
    internal const String LinkDateLbl = "cld_LinkDate";
    internal const String LinkTypeLbl = "cld_LinkType";
    internal const String OffsetLbl = "cld_Offset";
    internal const String ProductIdLbl = "cld_ProductId";
    internal const String LinkSegmentLbl = "cld_LinkSegment";
    internal const String CumValLbl = "cld_CumVal";

    #endregion

    internal CaseLinkDates()
    {

    }

    #region load struc methods
    /// <summary>
    /// Call this after the reader is open and before either fillWorkStruct, because those read
    /// purely by the positions stored here.
    /// </summary>
    internal void PrimeOrdinals(IPhdAdo phdAdo)
    {
      cld_LinkDateIdPos = phdAdo.GetOrdinal(cld_LinkDateIdLbl);
      LinkDatePos = phdAdo.GetOrdinal(LinkDateLbl);
      LinkTypePos = phdAdo.GetOrdinal(LinkTypeLbl);
      LinkSegmentPos = phdAdo.GetOrdinal(LinkSegmentLbl);
      CumValPos = phdAdo.GetOrdinal(CumValLbl);
      cld_CaseCaseIdPos = phdAdo.GetOrdinal(cld_CaseCaseIdLbl);
      ProductIdPos = phdAdo.GetOrdinal(ProductIdLbl);
      OffsetPos = phdAdo.GetOrdinal(OffsetLbl);
    }
    
    /// <summary>
    /// Fills the caller's struct in place, so any field not read below keeps whatever value it
    /// already had.
    /// </summary>
    internal void fillWorkStruct(IPhdAdo phdAdo, ref CorpLinkDateStruc workStruct)
    {
      workStruct.LinkDateId = phdAdo.GetInt32(cld_LinkDateIdPos);
      workStruct.CaseCaseId = phdAdo.GetInt32(cld_CaseCaseIdPos);
      workStruct.LinkDate = phdAdo.GetDateTime(LinkDatePos);
      // The stored integer is cast directly to Link_DatesEnum.
      workStruct.LinkType = (Link_DatesEnum)phdAdo.GetInt32(LinkTypePos);
      workStruct.LinkSegment = phdAdo.GetInt32(LinkSegmentPos);
      workStruct.CumVal = phdAdo.GetDouble(CumValPos);
      workStruct.CaseCaseId = phdAdo.GetInt32(cld_CaseCaseIdPos);
      workStruct.ProductId = phdAdo.GetInt32(ProductIdPos);
      workStruct.Offset = phdAdo.GetInt32(OffsetPos);
    }
      
    /// <summary>
    /// Builds a fresh struct, so fields not read below keep the values the constructor gave them.
    /// </summary>
    internal CorpLinkDateStruc fillWorkStruct(IPhdAdo phdAdo)
    {
      CorpLinkDateStruc workStruct = new CorpLinkDateStruc();

      workStruct.LinkDateId = phdAdo.GetInt32(cld_LinkDateIdPos);
      workStruct.CaseCaseId = phdAdo.GetInt32(cld_CaseCaseIdPos);
      workStruct.LinkDate = phdAdo.GetDateTime(LinkDatePos);
      workStruct.LinkType = (Link_DatesEnum)phdAdo.GetInt32(LinkTypePos);
      workStruct.LinkSegment = phdAdo.GetInt32(LinkSegmentPos);
      workStruct.CumVal = phdAdo.GetDouble(CumValPos);
      workStruct.CaseCaseId = phdAdo.GetInt32(cld_CaseCaseIdPos);
      workStruct.ProductId = phdAdo.GetInt32(ProductIdPos);
      workStruct.Offset = phdAdo.GetInt32(OffsetPos);
      
      return workStruct;

    }
    #endregion

    #region write Struc methods
    
    //-------------------------------------------------------------------------------------
    // used by model decks
    //-------------------------------------------------------------------------------------
    internal int writeLinkDates(IPhdAdo phdAdo, ref ModelDeckEditorStruc struc)
    {
      // The start date is written through a local variable and then assigned back, so the owning
      // struct ends up with the written value, including an id assigned on insert.
      CorpLinkDateStruc cdStrc = struc.StartDate;

      // No updateHasData is passed, so the date's own Status decides between insert and update.
      int newId = writeLinkDates(phdAdo, ref cdStrc);

      struc.LinkDateId = cdStrc.LinkDateId;
      struc.StartDate = cdStrc;
      struc.LinkDateId = cdStrc.LinkDateId;

      return newId;
    }

    //-------------------------------------------------------------------------------------
    // used by invest forms
    //-------------------------------------------------------------------------------------
    internal int writeLinkDates(IPhdAdo phdAdo, ref CaseInvestmentStruc struc, bool updateHasData)
    {
      CorpLinkDateStruc cdStrc = struc.LinkDate;

      // With updateHasData true, the date gets id -1 and Insert status, so a new row is added even
      // if the date already had an id.
      int newId = writeLinkDates(phdAdo, ref cdStrc, updateHasData);

      struc.LinkDateId = cdStrc.LinkDateId;
      struc.LinkDate = cdStrc;
      struc.LinkDateId = cdStrc.LinkDateId;

      return newId;
    }

    //-------------------------------------------------------------------------------------
    // used by growth typecurve forms
    //-------------------------------------------------------------------------------------
    internal int writeLinkDates(IPhdAdo phdAdo, ref CaseOwnershipStruc struc, bool updateHasData)
    {
      CorpLinkDateStruc cdStrc = struc.LinkDate;

      int newId = writeLinkDates(phdAdo, ref cdStrc, updateHasData);

      struc.LinkDate = cdStrc;
      struc.LinkDateId = cdStrc.LinkDateId; ;

      return newId;
    }

    //-------------------------------------------------------------------------------------
    // used by variousfunctions
    //-------------------------------------------------------------------------------------
    public int writeLinkDates (IPhdAdo phdAdo, ref CaseScenarioStruc struc)
    {
      // Stays 0 when both the kill date and the start date are Clean.
      int newId = 0;
      CorpLinkDateStruc dateStruct;
      dateStruct = struc.KillDate;
      // The kill date is written first. Its id is returned only when the start date is Clean,
      // because a start-date write overwrites newId.
      if (dateStruct.Status != RecordStatus.Clean)
      {
        newId = writeLinkDates(phdAdo, ref dateStruct);
        struc.KillDate = dateStruct;
      }

      dateStruct = struc.StartDate;
      // The start date's own case id is saved here, and the date is then written under the
      // scenario's case id.
      int CaseCaseId = dateStruct.CaseCaseId;
      if (dateStruct.CaseCaseId != struc.CaseCaseId)
      {
        dateStruct.CaseCaseId = struc.CaseCaseId;
      }
      if (dateStruct.Status != RecordStatus.Clean)
      {
        newId = writeLinkDates(phdAdo, ref dateStruct);
        struc.StartDate = dateStruct;
        // Restores the saved case id on the stored start date after the write. If the start date
        // was Clean, the changed copy is discarded instead.
        struc.StartDate.CaseCaseId = CaseCaseId;
      }

      return newId;

    }


    /// <summary>
    /// Returns struc.LinkDateId, not the upsert result. For example, an update of id 42 returns 42,
    /// and a forced insert that gets 57 from UpsertTable returns 57.
    /// </summary>
    private int writeLinkDates(IPhdAdo phdAdo, ref CorpLinkDateStruc struc, bool updateHasData = false)
    {
      if (updateHasData)
      {
        // -1 marks the date as having no id yet, and Insert status routes it to the insert branch
        // of UpsetCaseLinkDates.
        struc.LinkDateId = -1;
        struc.Status = RecordStatus.Insert;
      }

      UpsetCaseLinkDates(phdAdo, ref struc);

      return struc.LinkDateId;
    }

    #endregion

    #region private functions
    /// <summary>
    /// Only on Insert is the return of UpsertTable used: a positive value becomes the new
    /// LinkDateId and is returned. Any other status returns 0.
    /// </summary>
    private int UpsetCaseLinkDates(IPhdAdo phdAdo, ref CorpLinkDateStruc struc)
    {
      CorpLinkDateClass phdTable;
      phdTable = CorpLinkDateClass.CorpLinkDateClassInstance;

      int retVal = 0;

      // Every status other than Insert, Delete and Clean included, goes to the else branch.
      if ((struc.Status == RecordStatus.Insert))
      {
        retVal = phdTable.UpsertTable(ref struc, phdAdo);

        // And fetch the CaseLinkDates next Id...
        if (retVal > 0)
        {
          struc.LinkDateId = retVal;
        }
      }
      else
      {
        phdTable.UpsertTable(ref struc, phdAdo);
      }

      return retVal;
    }

    /// <summary>
    /// Deletes, in one statement, every id that getDeleteIds collects. When nothing is collected,
    /// no command runs.
    /// </summary>
    private void deleteInvestments(IPhdAdo phdAdo,
                                      ref phdBaseListCl<CorpLinkDateStruc>
                                      linkDateList)
    {
      StringBuilder deleteIds = getDeleteIds(ref linkDateList);

      if (deleteIds.Length > 0)
      {
        phdAdo.clearParameters();
        // The ids come from integer ToString calls, so the IN list holds only digits and commas.
        string cmdStr = "delete from dbo.CorpLinkDate \r\n" +
                        "              where (LinkDateId in (" + deleteIds.ToString() + "));";
        phdAdo.CmdType = CommandType.Text;
        phdAdo.CmdText = cmdStr;
        phdAdo.ExecuteNonQuery();
        // DeletedList is cleared only after ExecuteNonQuery returns, so if it throws, the entries
        // stay in the list.
        linkDateList.DeletedList.Clear();
      }
    }

    /// <summary>
    /// Collects ids from DeletedList first, then from live items with Delete status, removing those
    /// from the list. For example, DeletedList ids 4 and 9 and live items [7 Clean, 12 Delete] give
    /// "4, 9, 12" and leave [7].
    /// </summary>
    private StringBuilder getDeleteIds(ref phdBaseListCl<CorpLinkDateStruc> linkDateList)
    {
      StringBuilder deleteString = new StringBuilder();
      if (linkDateList.DeletedList.Count > 0)
      {
        for (int i = 0; i < linkDateList.DeletedList.Count; i++)
        {
          // A separator is added only once something is already in the string, so there is no
          // leading comma.
          if (deleteString.Length > 0)
          { deleteString.Append(", "); }

          deleteString.Append(linkDateList.DeletedList[i].LinkDateId.ToString());
        }
      }

      for (int i = 0; i < linkDateList.Count; i++)
      {
        if (linkDateList[i].Status == RecordStatus.Delete)
        {
          if (deleteString.Length > 0)
          { deleteString.Append(", "); }
          deleteString.Append(linkDateList[i].LinkDateId.ToString());
          linkDateList.RemoveAt(i);
          // RemoveAt shifts the next item into index i, so stepping back keeps two consecutive
          // Delete items from skipping one.
          i--;
        }//if (linkDateList[i].Status == RecordStatus.Delete)
      } // for (int i = 0; i < linkDateList.Count; i++)

      return deleteString;
    }
    #endregion
  }
}
#endregion
