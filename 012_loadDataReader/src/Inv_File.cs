/*
 * Loads investment records from a Clarion file into an in-memory CaseInvestment DataTable and
 * bulk-inserts them into Cases.Investment through the parent import object. Import builds the
 * table schema, opens the file, sets a SQL session context, and then has loadTable walk the file
 * in ID order. loadTable groups consecutive records by lease, and ImportTables flushes the rows in
 * batches sized by GlobMaxCaseCount. Records whose group maps to qualifier 1 are also held in the
 * DefInvQ queue; when the lease changes, they are copied onto each linked group of that lease
 * found in the global part queues. After loading, follow-up SQL derives Cases.CustomInterest rows
 * and resets InService, and a separate global holder class keeps one shared InvCategory_File
 * instance.
 */
#define __ABSTRACT__
#define __EXECUTABLE__
#define __INTDLL__
#define __HASINITS__
#define __HASCTORS__
#define __HASDTORS__
#define __FIELDVALUETYPES__
#define __HASQUEUES__
#define __LATE__
#define __ADO2__
#define __ALTERNATIVESYNTAX__
#define __LATEDEBUG_OFF__
#define __LATEDEBUG_SUPPORT_OFF__
#define __ASSERT_OFF__
#define __INTERNALDEBUG_OFF__
#define __LANGUAGEEXTENSIONS__
#define __MEMO__
#define __ADVANCEDLEXER_OFF__
#define __FORWARDREF__
#define __UNICODE__
#define __NODEFSUFFIX__
#define __REMOTE__
#define __INTRIGA__
#define __PROC_CLASS__
#define __CLASSES__
#define __EDIT_CLASSES__
#define __GENERICFILES__
#define __COPYRIGHT__
#define __FILES__
#define __NOLINKMAP__
#define __PARENT__
#pragma warning disable 414
#pragma warning disable 165
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting;
using Clarion;
using SCG = System.Collections.Generic;
using System.Data;

namespace loadDataReader
{
  /// <summary>
  /// Reads one investment file through the claTableClass base and its iAdo connection.
  /// CaseInvestment and __CLA_CVar_DefInvQ are instance state shared by loadTable and ImportTables,
  /// while the current file record is always read from the global GlobalInv_FileCl buffer.
  /// </summary>
  public class Inv_FileCl: claTableClass 
  {

    /// <summary>
    /// Parent import object that supplies the scenario id, SQL execution, error logging, lease
    /// lookups and link-date resolution; the constructor sets it once.
    /// </summary>
    [ClaOffset(1)]
    public ImportPhdTpsBaseCl par;
		
    /// <summary>
    /// Points the file's PREFIX property at the clipped phdname with \!Invest appended. CLIP drops
    /// trailing spaces of the fixed-length name first, so a name padded as 'C:\Data   ' gives
    /// 'C:\Data\!Invest'.
    /// </summary>
    public Inv_FileCl(PRIVARA.PhdSql.Framework.Dal.IPhdAdo iAdo, [ParamType(Clarion.EParamType.ByAddress)] [ClaType(Clarion.EClaType.String)] Clarion.ClaString __CLA_phdname__CLA_ID_114, loadDataReader.ImportPhdTpsBaseCl mpar) : 
            base(iAdo,(Clarion.CFile)GlobalInv_FileCl.__CLA_CVar_Inv_File)
    {
      // Creates the DefInvQ queue first so that loadTable can FREE it and ADD to it.
      __CLA___ClaInit();
    Clarion.ClaString phdname = new Clarion.ClaString(__CLA_phdname__CLA_ID_114, false, Clarion.ClaString.EStringKind.ASCII);
    
    Clarion.ClaString phdname1 = new Clarion.ClaString( Clarion.ClaString.EStringKind.ASCII);
      (f[Clarion.PROP.PREFIX]) = (Clarion.RTLProcs.CLIP(phdname) + "\\!Invest")
    ;
      phdname1.AssignString(Clarion.RTLProcs.CLIP(phdname) + "\\!Invest");
      this.par =mpar;
    }

    /// <summary>
    /// Allocates a fresh, empty default-investment queue; only the constructor calls it.
    /// </summary>
    private void  __CLA___ClaInit () {
      this.__CLA_CVar_DefInvQ = new DefInvQ();
    }

    /// <summary>
    /// Runs the import in a fixed order. The schema must exist before rows are added, and if the
    /// file fails to open nothing else happens and no SQL runs. The file is closed only after
    /// ImportTables has flushed the final batch, and the CustomInterest SQL runs only once every
    /// investment row has been inserted.
    /// </summary>
    [NonProc]
    public void Import()
    {
    Clarion.ClaString curDir = new Clarion.ClaString( Clarion.ClaString.EStringKind.ASCII);

      this.buildtable();
      if (this.Open()!=0)
        return;
      // sp_set_session_context stores ScenID, appended through ToString, under the key 'Case
      // Investment' for this connection's session before any investment row is inserted.
      string delStr = "exec sys.sp_set_session_context N'Case Investment', " + this.par.ScenID.ToString();
      this.par.NonQuery(delStr);
      this.loadTable();
      this.ImportTables();
      this.close();
      // Creates one CustomInterest row per investment of the cases listed in #CaseJoin, pairing it
      // with the case's ownership row that has Sequence 1 and CorpProductId 0. CustomInterest and
      // CustomInterestEnabled both take the investment's InService value, which loadTable filled
      // from Inv_NetCost.
      delStr = "insert into Cases.CustomInterest (CaseInvestmentId,InvestmentQualifierId, ";
      delStr+="OwnershipQualifierId,CustomInterest,CustomInterestEnabled) select " ;
      delStr+="ci.CaseInvestmentId,ci.CorpQualifierId, co.CorpQualifierId,ci.InService,";
      delStr+="ci.InService from cases.Investment ci inner join cases.ownership co on ";
      delStr+="co.CaseCaseid = ci.CaseCaseId inner join #CaseJoin cj on cj.CaseCaseId = ci.CaseCaseId where ";
      delStr+="co.Sequence = 1 and co.CorpProductId = 0";
      this.par.NonQuery(delStr);
      // Must run after the insert above: InService is copied into CustomInterest first and only
      // then reset from 1 to 0 for the same cases. Swapping the two statements would copy zeros.
      delStr = "update ci set ci.InService = 0 from cases.Investment ci inner join #CaseJoin cj ";
      delStr+="on cj.CaseCaseId = ci.CaseCaseId where ci.InService = 1";
      this.par.NonQuery(delStr);
    }

    /// <summary>
    /// Bulk-inserts the rows gathered so far, then empties the table whether or not the insert
    /// succeeded. A failure is logged against the Lse_Id in the current file record buffer, and
    /// those rows are dropped, not retried. loadTable calls this mid-load to cap the batch size,
    /// and Import calls it once more for the remainder.
    /// </summary>
    [NonProc]
    public void ImportTables()
    {
      try 
      {
        this.ImportLocally();
      }
      catch (Exception e) 
      {
        par.LogError(GlobalInv_FileCl.__CLA_CVar_Inv_File.__CLA_CVar_Record.Lse_Id, new Clarion.ClaString("Error importing investment tables " + e.Message, Clarion.ClaString.EStringKind.ASCII));
      }
      // Clearing keeps the schema, so loadTable can go on adding rows; its caseInvColC keeps
      // counting, so ids stay distinct across batches.
      this.CaseInvestment.Rows.Clear();
    }

    /// <summary>
    /// Reads Inv_File in ID key order and turns each accepted record into a CaseInvestment row,
    /// treating each run of consecutive records with the same Lse_Id as one lease. lfRowC holds the
    /// lease of the last accepted record. When Lse_Id changes, or at end of file, the finished
    /// lease's queued defaults are expanded onto its linked groups before the new record is
    /// handled.
    /// </summary>
    [NonProc]
    public void loadTable()
    {
      int index = 0;
      DataRow recordOut;
      // Link offset truncated to int, passed to GetLinkDate for linked investments.
      int descrColC = 0;
      // Corp qualifier id for the row being built; 1 marks a default investment.
      int corpColC = 0;
      // Number of leases finished since the last flush, compared against GlobMaxCaseCount.
      int sORowColC = 0;
      int lfRowC = 0;
      int srownum = 0;
      int invColC = 0;
      // Running CaseInvestmentId, never reset within one call.
      int caseInvColC = 0;
      double LFactor = 0;
      bool eof = false;

      // Starts with an empty queue so that defaults left from an earlier call cannot be expanded
      // onto this file's first lease.
      Clarion.RTLProcs.FREE( __CLA_CVar_DefInvQ ) ;

                // -999 means no lease accepted yet. It suppresses the lease-change block on the
                // first record and makes an empty file return at once.
                lfRowC = -999;
                sORowColC = 0;
                caseInvColC = 0;
                index = 0;
                if (set() != 0)
                    return;
                // Positions on the ID key so next() returns records in ID order. The lease
                // grouping works only if the records of one lease are adjacent in that order.
                Clarion.RTLProcs.SET(GlobalInv_FileCl.__CLA_CVar_Inv_File.ID, GlobalInv_FileCl.__CLA_CVar_Inv_File.ID);
                while (true)
                {
                    // At end of file the last lease is flushed below before the loop returns, so
                    // its default investments are expanded onto its other groups.
                    if (next() != 0)
                    {
                        // No record was ever accepted, so there is no lease to flush.
                        if (lfRowC == -999)
                            return;
                        // The buffer still holds the last record here; eof goes through the flush
                        // block below and then returns.
                        eof = true;
                    }
                    LFactor = GlobalInv_FileCl.__CLA_CVar_Inv_File.__CLA_CVar_Record.RiskFactor;

                    // A zero risk factor becomes a multiplier of 1.0: RiskFactor 0 gives
                    // InvestmentMultiplier 1.0, while 1.5 stays 1.5.
                    if (GlobalInv_FileCl.__CLA_CVar_Inv_File.__CLA_CVar_Record.RiskFactor == 0.0)
                        LFactor = 1.0;

                    // Lease boundary: the previous lease lfRowC is complete, either because Lse_Id
                    // changed or because the file ended.
                    if ((eof || lfRowC != GlobalInv_FileCl.__CLA_CVar_Inv_File.__CLA_CVar_Record.Lse_Id) && (
                        lfRowC != -999))
                    {
                        index = 0;
                        sORowColC++;

                        // Once more than GlobMaxCaseCount leases have finished, the rows built so
                        // far are flushed and the count restarts. With a limit of 500, the flush
                        // happens as the 501st lease finishes, before its expanded rows are added.
                        if (sORowColC > GlobalFileDefine.GlobMaxCaseCount)
                        {
                            this.ImportTables();
                            sORowColC = 0;
                        }

                        srownum = 1;

                        // Walks every PartListQ entry looking for groups of the finished lease; a
                        // GET error stops the walk early.
                        for (int partCount = Clarion.RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_PartListQ); srownum <= partCount; srownum++)
                        {
                            Clarion.RTLProcs.GET(GlobalFileDefine.__CLA_CVar_PartListQ, srownum);

                            if (Clarion.RTLProcs.ERRORCODE() != 0)
                                break;

                            // PartQ is looked up by group id through key 4. Only groups found
                            // there with a nonzero LinkInv receive copies of the defaults, each
                            // with that group's CorpQualifierId.
                            if (GlobalFileDefine.__CLA_CVar_PartListQ.__CLA_RECORD.LseId == lfRowC)
                            {
                                GlobalFileDefine.__CLA_CVar_PartQ.__CLA_RECORD.Groupid = GlobalFileDefine.__CLA_CVar_PartListQ.__CLA_RECORD.Groupid;
                                int[] partKey = new int[]{4};

                                Clarion.RTLProcs.GET(GlobalFileDefine.__CLA_CVar_PartQ, partKey);

                                if (Clarion.RTLProcs.ERRORCODE() == 0 && GlobalFileDefine.__CLA_CVar_PartQ.__CLA_RECORD.LinkInv != 0)
                                {
                                    corpColC = GlobalFileDefine.__CLA_CVar_PartQ.__CLA_RECORD.CorpQualifierId;
                                    invColC = 1;

                                    // Each queued default becomes one extra row for this group, so
                                    // a lease with 2 defaults and 3 linked groups gains 6 rows.
                                    for (int invCount = Clarion.RTLProcs.RECORDS(__CLA_CVar_DefInvQ); invColC <= invCount; invColC++)
                                    {
                                        Clarion.RTLProcs.GET(__CLA_CVar_DefInvQ, invColC);

                                        if (Clarion.RTLProcs.ERRORCODE() == 0)
                                        {
                                            try
                                            {
                                                // GetLseData loads the lease into the global lsedata
                                                // record. When it returns true the record is
                                                // cleared, leaving CaseCaseId at 0, so the check
                                                // below skips the row.
                                                if (par.GetLseData(GlobalFileDefine.__CLA_CVar_PartListQ.__CLA_RECORD.LseId))
                                                {
                                                    Clarion.RTLProcs.CLEAR(GlobalFileDefine.__CLA_CVar_lsedata.__GetRecord());
                                                }

                                                descrColC = (int)__CLA_CVar_DefInvQ.__CLA_RECORD.LinkOffset;

                                                // A row is produced only for a known case and a
                                                // positive qualifier id.
                                                if (GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId > 0 && corpColC > 0)
                                                {
                                                    index++;
                                                    recordOut = CaseInvestment.NewRow();
                                                    // caseInvColC is incremented before use, so ids
                                                    // start at 1 and continue across flushes.
                                                    caseInvColC++;
                                                    // These indexes follow the column order of
                                                    // buildtable: 0 CaseInvestmentId, 1 CaseCaseId, 2
                                                    // CorpQualifierId, 3 DepreciationCatId, 4
                                                    // CorpLinkDateId, and so on up to 11
                                                    // InvestmentMultiplier.
                                                    recordOut[0] = caseInvColC;
                                                    recordOut[1] = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId;
                                                    recordOut[2] = corpColC;
                                                    recordOut[3] = __CLA_CVar_DefInvQ.__CLA_RECORD.CorpInvCatId;

                                                    // Linked investments resolve the date from the
                                                    // stored start date and offset; unlinked ones pass
                                                    // the literal None instead of a start date.
                                                    if (__CLA_CVar_DefInvQ.__CLA_RECORD.IsLinked > 0)
                                                    {
                                                        recordOut[4] = par.GetLinkDate(GlobalFileDefine.__CLA_CVar_PartListQ.__CLA_RECORD.LseId, __CLA_CVar_DefInvQ.__CLA_RECORD.HARDDATE, (double)descrColC, __CLA_CVar_DefInvQ.__CLA_RECORD.StrDate);
                                                    }
                                                    else
                                                    {
                                                        recordOut[4] = par.GetLinkDate(GlobalFileDefine.__CLA_CVar_PartListQ.__CLA_RECORD.LseId, __CLA_CVar_DefInvQ.__CLA_RECORD.HARDDATE, (double)__CLA_CVar_DefInvQ.__CLA_RECORD.LinkOffset, new Clarion.ClaString("None", Clarion.ClaString.EStringKind.ASCII));
                                                    }

                                                    recordOut[5] = Clarion.RTLSupport.CastClaStringToObject( __CLA_CVar_DefInvQ.__CLA_RECORD.Label);
                                                    recordOut[6] = __CLA_CVar_DefInvQ.__CLA_RECORD.EcoIndicators;
                                                    // IsNet fills the InService column, which Import
                                                    // later copies into CustomInterest and then resets.
                                                    recordOut[7] = __CLA_CVar_DefInvQ.__CLA_RECORD.IsNet;
                                                    recordOut[8] = __CLA_CVar_DefInvQ.__CLA_RECORD.InTanAmt;
                                                    recordOut[9] = __CLA_CVar_DefInvQ.__CLA_RECORD.TanAmt;
                                                    recordOut[10] = __CLA_CVar_DefInvQ.__CLA_RECORD.Seq;
                                                    recordOut[11] = __CLA_CVar_DefInvQ.__CLA_RECORD.Risk;
                                                    CaseInvestment.Rows.Add(recordOut);
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                // A failing row is logged with its group id and
                                                // skipped; the remaining defaults and groups are
                                                // still processed.
                                                par.LogError(GlobalFileDefine.__CLA_CVar_PartListQ.__CLA_RECORD.LseId, new Clarion.ClaString("Error Loading investment into datatable: " + GlobalFileDefine.__CLA_CVar_PartListQ.__CLA_RECORD.Groupid.ToString(), Clarion.ClaString.EStringKind.ASCII));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Defaults belong to one lease only, so the queue is emptied before the
                        // next lease's records can add to it.
                        Clarion.RTLProcs.FREE( __CLA_CVar_DefInvQ ) ;
                    }
                    // Returning here, after the flush, is what makes the last lease's defaults
                    // reach its linked groups.
                    if (eof)
                        return;
                    // Only records with AllocInv of zero or less are imported; any other record is
                    // passed over without updating lfRowC.
                    if (GlobalInv_FileCl.__CLA_CVar_Inv_File.__CLA_CVar_Record.AllocInv <= 0)
                    {
                        corpColC = 1;
                        // The CorpInvCatId used below is whatever the InvCatQ buffer holds after
                        // this GET by CatSeq through key 1.
                        GlobalFileDefine.__CLA_CVar_InvCatQ.__CLA_RECORD.Seq = GlobalInv_FileCl.__CLA_CVar_Inv_File.__CLA_CVar_Record.CatSeq;
                        int[] catKey = new int[]{1};

                        Clarion.RTLProcs.GET(GlobalFileDefine.__CLA_CVar_InvCatQ, catKey);
                        GlobalFileDefine.__CLA_CVar_PartQ.__CLA_RECORD.Groupid = GlobalInv_FileCl.__CLA_CVar_Inv_File.__CLA_CVar_Record.Grp_Id;
                        int[] groupKey = new int[]{4};

                        Clarion.RTLProcs.GET(GlobalFileDefine.__CLA_CVar_PartQ, groupKey);

                        // A group found in PartQ supplies its qualifier. An unknown group is
                        // skipped unless it is group 1, which keeps the default qualifier 1.
                        if (Clarion.RTLProcs.ERRORCODE() == 0)
                        {

                            corpColC = GlobalFileDefine.__CLA_CVar_PartQ.__CLA_RECORD.CorpQualifierId;
                        }
                        else if (GlobalInv_FileCl.__CLA_CVar_Inv_File.__CLA_CVar_Record.Grp_Id != 1)
                            continue;

                        // Records with qualifier 1 are the lease's default investments. They are
                        // queued with every value needed to rebuild a row, so the lease-change
                        // block can copy them onto each linked group.
                        if (corpColC == 1)
                        {

                            __CLA_CVar_DefInvQ.__CLA_RECORD.Seq = GlobalInv_FileCl.__CLA_CVar_Inv_File.__CLA_CVar_Record.SeqNo;
                            __CLA_CVar_DefInvQ.__CLA_RECORD.LseId = GlobalInv_FileCl.__CLA_CVar_Inv_File.__CLA_CVar_Record.Lse_Id;
                            __CLA_CVar_DefInvQ.__CLA_RECORD.IsLinked = GlobalInv_FileCl.__CLA_CVar_Inv_File.__CLA_CVar_Record.IsLinked;
                            // The offset is stored truncated to int, so an expanded copy always
                            // receives a whole-number offset.
                            __CLA_CVar_DefInvQ.__CLA_RECORD.LinkOffset = (int)GlobalInv_FileCl.__CLA_CVar_Inv_File.__CLA_CVar_Record.LinkOffset;
                            __CLA_CVar_DefInvQ.__CLA_RECORD.StrDate.AssignString( GlobalInv_FileCl.__CLA_CVar_Inv_File.__CLA_CVar_Record.STRDATE);
                            __CLA_CVar_DefInvQ.__CLA_RECORD.HARDDATE = GlobalInv_FileCl.__CLA_CVar_Inv_File.__CLA_CVar_Record.HARDDATE;
                            __CLA_CVar_DefInvQ.__CLA_RECORD.CorpInvCatId = GlobalFileDefine.__CLA_CVar_InvCatQ.__CLA_RECORD.CorpInvCatId;
                            __CLA_CVar_DefInvQ.__CLA_RECORD.Label.AssignString( GlobalInv_FileCl.__CLA_CVar_Inv_File.__CLA_CVar_Record.DESCR);
                            __CLA_CVar_DefInvQ.__CLA_RECORD.TanAmt = GlobalInv_FileCl.__CLA_CVar_Inv_File.__CLA_CVar_Record.Inv_Amnt;
                            __CLA_CVar_DefInvQ.__CLA_RECORD.InTanAmt = GlobalInv_FileCl.__CLA_CVar_Inv_File.__CLA_CVar_Record.Intang_Amnt;
                            __CLA_CVar_DefInvQ.__CLA_RECORD.EcoIndicators = GlobalInv_FileCl.__CLA_CVar_Inv_File.__CLA_CVar_Record.Inv_Initial;
                            __CLA_CVar_DefInvQ.__CLA_RECORD.Risk = LFactor;

                            if (GlobalInv_FileCl.__CLA_CVar_Inv_File.__CLA_CVar_Record.Intang_Amnt > 0.0)
                            {
                                __CLA_CVar_DefInvQ.__CLA_RECORD.IsTangible = 0;
                            }
                            else
                            {
                                __CLA_CVar_DefInvQ.__CLA_RECORD.IsTangible = 1;
                            }

                            __CLA_CVar_DefInvQ.__CLA_RECORD.IsNet = GlobalInv_FileCl.__CLA_CVar_Inv_File.__CLA_CVar_Record.Inv_NetCost;

                            Clarion.RTLProcs.ADD(__CLA_CVar_DefInvQ);

                        }

                        try
                        {
                            // The record's own row is built like the expanded rows but from the
                            // file record with corpColC as found above, so a default investment
                            // also gets a row for qualifier 1.
                            if (par.GetLseData(GlobalInv_FileCl.__CLA_CVar_Inv_File.__CLA_CVar_Record.Lse_Id))
                            {
                                Clarion.RTLProcs.CLEAR(GlobalFileDefine.__CLA_CVar_lsedata.__GetRecord());
                            }

                            // The linked branch passes this truncated value, while the unlinked
                            // branch passes the offset untruncated.
                            descrColC = (int)GlobalInv_FileCl.__CLA_CVar_Inv_File.__CLA_CVar_Record.LinkOffset;

                            if (GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId > 0 && corpColC > 0)
                            {
                                index++;
                                recordOut = CaseInvestment.NewRow();
                                caseInvColC++;
                                recordOut[0] = caseInvColC;
                                recordOut[1] = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId;
                                recordOut[2] = corpColC;
                                recordOut[3] = GlobalFileDefine.__CLA_CVar_InvCatQ.__CLA_RECORD.CorpInvCatId;

                                if (GlobalInv_FileCl.__CLA_CVar_Inv_File.__CLA_CVar_Record.IsLinked > 0)
                                {
                                    recordOut[4] = par.GetLinkDate(GlobalInv_FileCl.__CLA_CVar_Inv_File.__CLA_CVar_Record.Lse_Id, GlobalInv_FileCl.__CLA_CVar_Inv_File.__CLA_CVar_Record.HARDDATE, (double)descrColC, GlobalInv_FileCl.__CLA_CVar_Inv_File.__CLA_CVar_Record.STRDATE);
                                }
                                else
                                {
                                    recordOut[4] = par.GetLinkDate(GlobalInv_FileCl.__CLA_CVar_Inv_File.__CLA_CVar_Record.Lse_Id, GlobalInv_FileCl.__CLA_CVar_Inv_File.__CLA_CVar_Record.HARDDATE, (double)GlobalInv_FileCl.__CLA_CVar_Inv_File.__CLA_CVar_Record.LinkOffset, new Clarion.ClaString("None", Clarion.ClaString.EStringKind.ASCII));
                                }

                                recordOut[5] = Clarion.RTLSupport.CastClaStringToObject( GlobalInv_FileCl.__CLA_CVar_Inv_File.__CLA_CVar_Record.DESCR);
                                recordOut[6] = GlobalInv_FileCl.__CLA_CVar_Inv_File.__CLA_CVar_Record.Inv_Initial;
                                recordOut[7] = GlobalInv_FileCl.__CLA_CVar_Inv_File.__CLA_CVar_Record.Inv_NetCost;
                                recordOut[8] = GlobalInv_FileCl.__CLA_CVar_Inv_File.__CLA_CVar_Record.Intang_Amnt;
                                recordOut[9] = GlobalInv_FileCl.__CLA_CVar_Inv_File.__CLA_CVar_Record.Inv_Amnt;
                                recordOut[10] = GlobalInv_FileCl.__CLA_CVar_Inv_File.__CLA_CVar_Record.SeqNo;
                                recordOut[11] = LFactor;
                                CaseInvestment.Rows.Add(recordOut);
                            }

                            // lfRowC changes only after a record has been handled, so the next
                            // record with a different Lse_Id triggers the lease-change block for
                            // this lease.
                            lfRowC = GlobalInv_FileCl.__CLA_CVar_Inv_File.__CLA_CVar_Record.Lse_Id;
                        }
                        catch (Exception e)
                        {
                            par.LogError(GlobalInv_FileCl.__CLA_CVar_Inv_File.__CLA_CVar_Record.Lse_Id, new Clarion.ClaString("Error Loading investment into datatable: " + GlobalInv_FileCl.__CLA_CVar_Inv_File.__CLA_CVar_Record.SeqNo.ToString(), Clarion.ClaString.EStringKind.ASCII));
                        }
                    }
                }
    }

    /// <summary>
    /// Replaces CaseInvestment with a new, empty table whose 12 columns are added in the order that
    /// loadTable's row indexes rely on. Reordering these calls would shift every value into a
    /// different column.
    /// </summary>
    [NonProc]
    public void buildtable()
    {
      this.CaseInvestment = new System.Data.DataTable("CaseInvestment");
      this.iAdo.buildTableSchema("CaseInvestmentId", "int", ref this.CaseInvestment);
      this.iAdo.buildTableSchema("CaseCaseId", "int", ref this.CaseInvestment);
      this.iAdo.buildTableSchema("CorpQualifierId", "int", ref this.CaseInvestment);
      this.iAdo.buildTableSchema("DepreciationCatId", "int", ref this.CaseInvestment);
      this.iAdo.buildTableSchema("CorpLinkDateId", "int", ref this.CaseInvestment);
      this.iAdo.buildTableSchema("Label", "string", ref this.CaseInvestment);
      this.iAdo.buildTableSchema("EcoIndicators", "int", ref this.CaseInvestment);
      this.iAdo.buildTableSchema("InService", "int", ref this.CaseInvestment);
      this.iAdo.buildTableSchema("InTangibleValue", "float", ref this.CaseInvestment);
      this.iAdo.buildTableSchema("TangibleValue", "float", ref this.CaseInvestment);
      this.iAdo.buildTableSchema("Sequence", "int", ref this.CaseInvestment);
      this.iAdo.buildTableSchema("InvestmentMultiplier", "float", ref this.CaseInvestment);


    }
    /// <summary>
    /// Bulk-inserts the table into Cases.Investment when it has rows; an empty table issues no
    /// call. Exceptions propagate to ImportTables, which logs them.
    /// </summary>
    [NonProc]
    private void ImportLocally()
    {
      if (this.CaseInvestment.Rows.Count > 0)
      {
        this.iAdo.bulkInsert("Cases.Investment", this.CaseInvestment, false);
      }

    }

    #region Nested Classes
    #region DefInvQ
    /// <summary>
    /// Clarion queue of default investments for the lease being read. Its current record, exposed
    /// through __CLA_RECORD, is the buffer that GET fills and ADD appends.
    /// </summary>
    [ClassType( Clarion.EClassType.Queue )]
    [NotTypeOnly]
    public class DefInvQ: Clarion.CQueue,Clarion.IClaClass, SCG.IEnumerable<DefInvQ.__CLA_QGrp_DefInvQ>
    {
      #region Attributes
	  public static global::System.String[] __CLA____FldNames;
	  public static global::System.Collections.Hashtable __CLA____FldExtNames;
      #endregion

      #region Construction
      #region Constructors
      public DefInvQ()
	  {
        __CLA___ClaInit();
	  }

      #region ClaInit
      private void __CLA___ClaInit ()
	  {
        m_rec = new __CLA_QGrp_DefInvQ (null);
	  }
      #endregion
      #endregion
      #region Custom constructors
      /// <summary>
      /// The queue-level field-name list is empty; the field names are held on the record group.
      /// </summary>
      static DefInvQ ()
	  {
	    __CLA____FldNames = new global::System.String[0];
	    __CLA____FldExtNames = new global::System.Collections.Hashtable();
	  }
      #endregion
      #endregion    
      #region InnerTypes

      #region QGroup
      /// <summary>
      /// Record layout of one queued default investment. The ClaOffset values 1 to 14 give field
      /// positions, while __CLA___Compare numbers the same fields 0 to 13 in the same order.
      /// </summary>
      [ClassType( Clarion.EClassType.Group )]
      public class __CLA_QGrp_DefInvQ: Clarion.CGroup,Clarion.IClaClass,Clarion.IQRecord
      {
        #region Attributes
        public static System.String[] __CLA____FldNames;
        public static System.Collections.Hashtable __CLA____FldExtNames;
        
        [Clarion.ClaOffsetAttribute( 1 )]
        [Clarion.ClaGroupOffsetAttribute( 0 )]
        public int LseId;
        
        [Clarion.ClaOffsetAttribute( 2 )]
        [Clarion.ClaGroupOffsetAttribute( 0 )]
        public int IsLinked;
        
        [Clarion.ClaOffsetAttribute( 3 )]
        [Clarion.ClaGroupOffsetAttribute( 0 )]
        public int Seq;
        
        /// <summary>
        /// Held as int, because loadTable truncates the file's offset when queuing.
        /// </summary>
        [Clarion.ClaOffsetAttribute( 4 )]
        [Clarion.ClaGroupOffsetAttribute( 0 )]
        public int LinkOffset;
        
        [Clarion.ClaOffsetAttribute( 5 )]
        [Clarion.ClaGroupOffsetAttribute( 0 )]
        [Clarion.ClaTypeAttribute( Clarion.EClaType.String )]
        [Clarion.FieldValueTypeAttribute( Clarion.EFieldValueType.Any )]
        public Clarion.ClaString StrDate;
        
        [Clarion.ClaOffsetAttribute( 6 )]
        [Clarion.ClaGroupOffsetAttribute( 0 )]
        public int CorpInvCatId;
        
        [Clarion.ClaOffsetAttribute( 7 )]
        [Clarion.ClaGroupOffsetAttribute( 0 )]
        [Clarion.ClaTypeAttribute( Clarion.EClaType.String )]
        [Clarion.FieldValueTypeAttribute( Clarion.EFieldValueType.Any )]
        public Clarion.ClaString Label;
        
        [Clarion.ClaOffsetAttribute( 8 )]
        [Clarion.ClaGroupOffsetAttribute( 0 )]
        public double TanAmt;
        
        [Clarion.ClaOffsetAttribute( 9 )]
        [Clarion.ClaGroupOffsetAttribute( 0 )]
        public double InTanAmt;
        
        [Clarion.ClaOffsetAttribute( 10 )]
        [Clarion.ClaGroupOffsetAttribute( 0 )]
        public int EcoIndicators;
        
        [Clarion.ClaOffsetAttribute( 11 )]
        [Clarion.ClaGroupOffsetAttribute( 0 )]
        public int IsTangible;
        
        [Clarion.ClaOffsetAttribute( 12 )]
        [Clarion.ClaGroupOffsetAttribute( 0 )]
        public int IsNet;
        
        [Clarion.ClaOffsetAttribute( 13 )]
        [Clarion.ClaGroupOffsetAttribute( 0 )]
        public int HARDDATE;
        
        /// <summary>
        /// Multiplier as already adjusted by loadTable, so it is 1.0 rather than 0 when the file's
        /// RiskFactor is 0.
        /// </summary>
        [Clarion.ClaOffsetAttribute( 14 )]
        [Clarion.ClaGroupOffsetAttribute( 0 )]
        public double Risk;
        #endregion
        
        #region Construction
        #region Constructors
        public __CLA_QGrp_DefInvQ(string pre)
	    :base(pre)
	    {
          __CLA___ClaInit();
	    }

        public __CLA_QGrp_DefInvQ(string pre, ref uint offset, int sz)
	    :base(pre, ref offset, sz)
	    {
          __CLA___ClaInit();
	    }

        public __CLA_QGrp_DefInvQ ()
	    {
          __CLA___ClaInit();
	    }

        #region ClaInit
        /// <summary>
        /// Zeroes every number and allocates empty ASCII strings, so each constructor overload
        /// starts from the same blank record.
        /// </summary>
        private void __CLA___ClaInit ()
	    {
          LseId = 0;
          IsLinked = 0;
          Seq = 0;
          LinkOffset = 0;
          StrDate = new Clarion.ClaString( Clarion.ClaString.EStringKind.ASCII);
          CorpInvCatId = 0;
          Label = new Clarion.ClaString( Clarion.ClaString.EStringKind.ASCII);
          TanAmt = 0;
          InTanAmt = 0;
          EcoIndicators = 0;
          IsTangible = 0;
          IsNet = 0;
          HARDDATE = 0;
          Risk = 0;
	    }
        #endregion
        #endregion
        #region Custom constructors
        static __CLA_QGrp_DefInvQ ()
	    {
	      // Field names in declaration order; a name's array index matches the case number used by
	      // __CLA___Compare.
	      __CLA____FldNames = new global::System.String[]{
	    "LseId"
	    ,"IsLinked"
	    ,"Seq"
	    ,"LinkOffset"
	    ,"StrDate"
	    ,"CorpInvCatId"
	    ,"Label"
	    ,"TanAmt"
	    ,"InTanAmt"
	    ,"EcoIndicators"
	    ,"IsTangible"
	    ,"IsNet"
	    ,"HARDDATE"
	    ,"Risk"};
          __CLA____FldExtNames = new global::System.Collections.Hashtable();
          __CLA____FldExtNamesID = new global::System.Collections.Hashtable();
	    }
        #endregion
        #endregion    
        #region IClaClass
        /// <summary>
        /// Replaces the two string fields with clones after the base copy, so the new record does
        /// not share its StrDate or Label instances with this one.
        /// </summary>
        public override Clarion.CGroup __CLA____Clone()
	    {
          Inv_FileCl.DefInvQ.__CLA_QGrp_DefInvQ rec = (Inv_FileCl.DefInvQ.__CLA_QGrp_DefInvQ)base.__CLA____Clone();
          rec.StrDate = (Clarion.ClaString)StrDate.Clone();
          rec.Label = (Clarion.ClaString)Label.Clone();
          return rec;
	    }

        /// <summary>
        /// Copies all 14 fields by value; strings go into the existing ClaString instances through
        /// AssignString, not by reference.
        /// </summary>
        public override void ___CLA_CopyFrom(object grpFrom)
	    {
          Inv_FileCl.DefInvQ.__CLA_QGrp_DefInvQ grp2 = (Inv_FileCl.DefInvQ.__CLA_QGrp_DefInvQ)grpFrom;
          base.___CLA_CopyFrom(grpFrom);
		                    LseId = grp2.LseId;
                IsLinked = grp2.IsLinked;
                Seq = grp2.Seq;
                LinkOffset = grp2.LinkOffset;
                StrDate.AssignString( grp2.StrDate);
                CorpInvCatId = grp2.CorpInvCatId;
                Label.AssignString( grp2.Label);
                TanAmt = grp2.TanAmt;
                InTanAmt = grp2.InTanAmt;
                EcoIndicators = grp2.EcoIndicators;
                IsTangible = grp2.IsTangible;
                IsNet = grp2.IsNet;
                HARDDATE = grp2.HARDDATE;
                Risk = grp2.Risk;
	    }
        #endregion    
        #region IQRecord
        /// <summary>
        /// Compares one field chosen by its zero-based index in __CLA____FldNames, with strings
        /// compared by their text. For example, idx 2 compares Seq, and any index outside 0 to 13
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public int __CLA___Compare (Clarion.IQRecord grp, int idx)
	    {
          Inv_FileCl.DefInvQ.__CLA_QGrp_DefInvQ rec = (Inv_FileCl.DefInvQ.__CLA_QGrp_DefInvQ)grp;
          int gidx = idx;
          switch (gidx)
          {
            case 6 :
              return ((Clarion.ClaString)Label).ToString().CompareTo(((Clarion.ClaString)rec.Label).ToString());
            case 8 :
              return ((System.IComparable)InTanAmt).CompareTo(rec.InTanAmt);
            case 3 :
              return ((System.IComparable)LinkOffset).CompareTo(rec.LinkOffset);
            case 12 :
              return ((System.IComparable)HARDDATE).CompareTo(rec.HARDDATE);
            case 4 :
              return ((Clarion.ClaString)StrDate).ToString().CompareTo(((Clarion.ClaString)rec.StrDate).ToString());
            case 9 :
              return ((System.IComparable)EcoIndicators).CompareTo(rec.EcoIndicators);
            case 13 :
              return ((System.IComparable)Risk).CompareTo(rec.Risk);
            case 2 :
              return ((System.IComparable)Seq).CompareTo(rec.Seq);
            case 1 :
              return ((System.IComparable)IsLinked).CompareTo(rec.IsLinked);
            case 11 :
              return ((System.IComparable)IsNet).CompareTo(rec.IsNet);
            case 5 :
              return ((System.IComparable)CorpInvCatId).CompareTo(rec.CorpInvCatId);
            case 7 :
              return ((System.IComparable)TanAmt).CompareTo(rec.TanAmt);
            case 0 :
              return ((System.IComparable)LseId).CompareTo(rec.LseId);
            case 10 :
              return ((System.IComparable)IsTangible).CompareTo(rec.IsTangible);
            default:
              throw new System.ArgumentOutOfRangeException ();
          }
	    }
        
        
        /// <summary>
        /// Stores an auxiliary key number; this class does nothing with it except return it from
        /// __CLA___GetAuxKey.
        /// </summary>
        public void __CLA___SetAuxKey(int auxKey)
	    {
          __CLA___AuxKey = auxKey;
	    }

        public int __CLA___GetAuxKey()
	    {
          return __CLA___AuxKey;
	    }

        public Clarion.IQRecord __CLA___Clone()
	    {
          return ((Clarion.IQRecord)(__CLA____Clone()));
	    }
        /// <summary>
        /// Delegates to the base group copy, not to ___CLA_CopyFrom above.
        /// </summary>
        public void __CLA___CopyFrom(Clarion.IQRecord grp)
	    {
          base.__CLA_CopyFrom(((Clarion.CGroup)(grp)));
	    }
        #endregion    
        #region Privates
        void Clarion.IClaClass.__CLA_CopyFrom(object rec) 
        { 
          base.__CLA_CopyFrom(rec); 
        }
      
        private int __CLA___AuxKey;
	    #region QGroup Fields
	    
	    public static System.Collections.Hashtable __CLA____FldExtNamesID;
	    #endregion
        #endregion    
      }
      #endregion    
      #endregion    
      #region Properties
      /// <summary>
      /// Typed view of the queue's current record buffer m_rec.
      /// </summary>
      public __CLA_QGrp_DefInvQ __CLA_RECORD
	  {
        get
        {
          return ((__CLA_QGrp_DefInvQ)(m_rec));
        }
	  }
      #endregion
      #region Interface methods
      /// <summary>
      /// Enumerates the queue entries as typed records by wrapping the base enumerator.
      /// </summary>
      public virtual System.Collections.Generic.IEnumerator<__CLA_QGrp_DefInvQ> GetEnumerator()
	  {
        return Clarion.RTLSupport.GetTypedEnumerator<__CLA_QGrp_DefInvQ>(base.GetEnumerator());
	  }

      /// <summary>
      /// Copies the queue-level state, then the current record buffer, from another DefInvQ; an
      /// argument of any other type fails the cast with InvalidCastException.
      /// </summary>
      public override void __CLA_CopyFrom(object grpFrom)
	  {
	    DefInvQ grp2 = (DefInvQ)grpFrom;
        base.__CLA_CopyFrom(grpFrom); 
        ((Clarion.IClaClass)(m_rec)).__CLA_CopyFrom(grp2.m_rec); 
	  }
      
      public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp)
      {
        return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
      }
      #endregion
    }
    #endregion    
    #endregion    

    #region Properties
    /// <summary>
    /// Rows awaiting bulk insert: buildtable rebuilds the table, loadTable fills it, and
    /// ImportTables empties it after each flush.
    /// </summary>
    [ClaOffset(42)]
    public System.Data.DataTable CaseInvestment;
		
    /// <summary>
    /// Default investments of the lease currently being read; emptied at each lease boundary.
    /// </summary>
    [ClaOffset(43)]
    [FieldValueType(Clarion.EFieldValueType.Any)]
    public DefInvQ __CLA_CVar_DefInvQ;
		
    #endregion    
  }

  /// <summary>
  /// Holds one InvCategory_File instance in a static field created by the static constructor. The
  /// thread start and finish handlers it registers have empty bodies, so every thread uses the same
  /// instance.
  /// </summary>
  [Clarion.GlobalClass]
  public class GlobalInvCategory_FileCl
  {

    [ClaOffset(0)]
    [FieldValueType(Clarion.EFieldValueType.Any)]
    internal static loadDataReader.InvCategory_File __CLA_CVar_InvCategory_File;
		
    #region constructors

    static GlobalInvCategory_FileCl() 
    {
      Clarion.RTL.CThreadSupport.AddOnStartHandler(new EventHandler(__OnStartThread));
      Clarion.RTL.CThreadSupport.AddOnFinishHandler(new EventHandler(__OnFinishThread));
      __CLA_CVar_InvCategory_File = new loadDataReader.InvCategory_File();
    }
    #region Thread support

    private static void __OnStartThread(object sender, EventArgs args)
    {
    }

    private static void __OnFinishThread(object sender, EventArgs args)
    {
    }

    public static void __InitThreadSupport()
	{
    }
    #endregion Thread support

    public GlobalInvCategory_FileCl()
    {
    }
    #endregion
  }

}
