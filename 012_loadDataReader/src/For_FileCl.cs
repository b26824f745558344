/*
 * Reads For_File in ID key order and turns each qualifying lease, archive and product record into
 * entries in in-memory queues, stream registrations (SetCPS) and rows of the ModelProjection
 * DataTable, with segments added through DoSegments. loadTable first filters each record by
 * archive, product code and curve type, and drops it if CaseProductProjection already holds a row
 * for the same lease, product and archive. It then remaps the product code and sends the record to
 * the formula, case-product, qualifier, shrink and projection steps. State carries across records:
 * the current lease and archive, the last archive whose lookup failed, and whether the previous
 * record had ArcSeq -3. doPhase runs at each lease change and once after the file is closed, and
 * doProjQual runs at every lease change after the first.
 */
using System;
using Clarion;
using System.Data;
using System.Data.Common;
namespace loadDataReader {
  public partial class For_FileCl : claTableClass {

    /// <summary>
    /// Projid is used only as the prefix of each generated ModelProjection id. An open failure
    /// throws. Exceptions inside the per-record try block are logged to UserErrorQ and the load
    /// continues, but exceptions raised in the filtering steps before that block propagate out of
    /// the method.
    /// </summary>
    [NonProc]
    public void loadTable(int Projid)
    {
      DataRow newRow;
      DataRow[] rows;
      // Holds the clipped text returned by GetFormula; blank or "NONE" means there is no formula
      // to queue.
      ClaString lseProdArc = new ClaString(ClaString.EStringKind.InitTypeImplicitEmptyString);
      int CurArcSeq = 0;
      int ProdNum = 0;
      int StreamProdNum = 0;
      ClaString lseStr = new ClaString(60, ClaString.EStringKind.InitTypeImplicitEmptyString);
      // Counts lease changes and is held at 1 after the first, so doProjQual fires on every later
      // lease change.
      int isFirstProj = 0;
      int CurLse = 0;
      int prodSum = 0;
      int refidcorpstream = 0;
      int idCaseCorp = 0;
      bool isConv = false;
      // Arc whose ArcQueue lookup last failed; records of that arc are skipped without repeating
      // the lookup.
      int LastArc = 0;
      string sSQLStr = null;
      // True when the last record that reached the formula step had ArcSeq -3; it is read once
      // before being reassigned, so its value carries over from one record to the next.
      bool WasLegal = false;
      bool isFlat = false;
      bool isCurArc = false;

      // dbgstr labels the current step. LogTimeCum is called with true right after each new label
      // and with false before the label changes, and the catch block reports the label so an error
      // names the step where it happened.
      dbgstr.AssignString("1");
      par.LogTimeCum("loadForFileSection" + dbgstr , true );
      nglyieldcorpprod = 0;
      nglyieldpcode = 0;
      // Falls back to the name "NGL_Yld" when nothing is found under "NGL_Yield"; a result of 0 or
      // less means not found.
      nglyieldcorpprod = par.GetCorpProdIdFromName("NGL_Yield");
      if (!((nglyieldcorpprod > 0)))
      {
        nglyieldcorpprod = par.GetCorpProdIdFromName("NGL_Yld");
      }
      if ((nglyieldcorpprod > 0))
      {
        // nglyieldpcode is read from the ProductNameQ record buffer only when a corporate product
        // was found; otherwise it stays 0.
        nglyieldpcode = GlobalFileDefine.ProductNameQ.__CLA_RECORD.Pcode;
      }
      CurveSubtraction = 0;
      // Empties these queues so entries from an earlier call do not carry into this load;
      // qualifierprojs and indq are emptied again at later lease changes.
      RTLProcs.FREE(__CLA_CVar_qualifierprojs);
      RTLProcs.FREE(__CLA_CVar_cpqdoneq);
      RTLProcs.FREE(__CLA_CVar_CaseProductQueue);
      // -777 marks "no arc seen yet" for both LastArc and CurArcSeq, as long as no record carries
      // ArcSeq -777.
      LastArc = -777;
      LoadPhaseConfigs(true);
      // Open returns non-zero on failure, and the text from ERROR() goes into the exception
      // message.
      if (Open() != 0)
      {
        throw ( new System.Exception("Unable to open file, For_File:" + RTLProcs.ERROR()));
      }
      // Primes the key fields and SETs on the ID key, so the NEXT calls below read records in ID
      // key order starting from LSE_ID 1, ArcSeq -3, ProductCode 1.
      GlobalFor_FileCl. For_File . Record.LSE_ID = 1;
      GlobalFor_FileCl. For_File . Record.ArcSeq = -3;
      GlobalFor_FileCl. For_File . Record.ProductCode = 1;
      RTLProcs.SET(GlobalFor_FileCl. For_File . ID,GlobalFor_FileCl. For_File . ID);
      // CurLse starts at 0, so the first record counts as a lease change unless its LSE_ID is 0.
      isFirstProj = 0;
      ModelNum = 0;
      CurLse = 0;
      prodSum = 0;
      CurArcSeq = -777;
      par.LogTimeCum("loadForFileSection" + dbgstr , false );
      while (true)
      {
        par.LogTimeCum("loadForFileSection" + dbgstr , false );
        dbgstr.AssignString("2");
        par.LogTimeCum("loadForFileSection" + dbgstr , true );
        // NEXT sets ERRORCODE at end of file or on a read error, and that is the only exit from
        // the loop.
        RTLProcs.NEXT(GlobalFor_FileCl. For_File );
        if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
        {
          break;
        }
        par.LogTimeCum("loadForFileSection" + dbgstr , false );
        dbgstr.AssignString("3");
        par.LogTimeCum("loadForFileSection" + dbgstr , true );
        // Reset for each record; the flattq lookup or the curve-type test may set it before
        // projection rows are built.
        isFlat = false;
        // Records with ArcSeq -1 fall through every nested block and are ignored entirely.
        if ((GlobalFor_FileCl. For_File . Record.ArcSeq != -1))
        {
          // Product codes 201 to 11499 are skipped; for example 250 is skipped, while 150 and
          // 11500 go on.
          if ((GlobalFor_FileCl. For_File . Record.ProductCode > 200))
          {
            if ((GlobalFor_FileCl. For_File . Record.ProductCode < 11500))
            {
              continue;
            }
          }
          // Codes 14 to 18 are skipped as read. 17 and 18 can still appear later, because
          // GetProdIdByType may remap the code.
          if ((GlobalFor_FileCl. For_File . Record.ProductCode >= 14))
          {
            if ((GlobalFor_FileCl. For_File . Record.ProductCode <= 18))
            {
              continue;
            }
          }
          // Curve type 2 records are ignored. Work continues only when GetLseData returns false
          // for the lease, and the lsedata.CurArcSeq read after each such call is compared with
          // this record's arc.
          if ((GlobalFor_FileCl. For_File . Record.TypeCurve != 2))
          {
            if (!(par.GetLseData(GlobalFor_FileCl. For_File . Record.LSE_ID)))
            {
              isCurArc = false;
              // isCurArc tells GetProdIdByType whether the record belongs to the lease's current
              // arc.
              if ((GlobalFileDefine.lsedata.__CLA_RECORD.CurArcSeq == GlobalFor_FileCl. For_File . Record.ArcSeq))
              {
                isCurArc = true;
              }
              // Builds a DataTable.Select filter; for LSE_ID 12, ProductCode 3 and ArcSeq 5 it
              // reads "Lse_Id = 12 AND Pcode = 3 AND ArcSeq = 5". Any matching
              // CaseProductProjection row means the combination is already loaded, so the record
              // is skipped.
              sSQLStr = "Lse_Id = " + GlobalFor_FileCl. For_File . Record.LSE_ID.ToString() + " " +
              "AND Pcode = " + GlobalFor_FileCl. For_File . Record.ProductCode.ToString() + " " +
              "AND ArcSeq = " + GlobalFor_FileCl. For_File . Record.ArcSeq.ToString() ;
              rows = CaseProductProjection.Select(sSQLStr);
              if ((rows.Length <= 0))
              {
                par.LogTimeCum("loadForFileSection" + dbgstr , false );
                dbgstr.AssignString("3AA");
                // Runs on the first record of each new lease and arc pair. CurArcSeq is updated
                // only further down, so a skipped record leaves the pair unchanged and the next
                // record repeats this check. For a missing arc, LastArc makes that repeated check
                // skip at once.
                if ((GlobalFor_FileCl. For_File . Record.LSE_ID != CurLse) || (GlobalFor_FileCl. For_File . Record.ArcSeq != CurArcSeq))
                {
                  par.LogTimeCum("loadForFileSection" + dbgstr , true );
                  if ((GlobalFor_FileCl. For_File . Record.ArcSeq == LastArc))
                  {
                    continue;
                  }
                  // Positive arcs must exist in ArcQueue, which is looked up by its second key. A
                  // missing arc is remembered in LastArc and its records are skipped, while arcs
                  // of 0 or below bypass the lookup.
                  if ((GlobalFor_FileCl. For_File . Record.ArcSeq > 0))
                  {
                    GlobalFileDefine.ArcQueue.__CLA_RECORD.ArcId = GlobalFor_FileCl. For_File . Record.ArcSeq;
                    RTLProcs.GET(GlobalFileDefine. ArcQueue ,new int[] { 2 });
                    if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
                    {
                      LastArc = GlobalFor_FileCl. For_File . Record.ArcSeq;
                      continue;
                    }
                  }
                  par.LogTimeCum("loadForFileSection" + dbgstr , false );
                  // doPhase runs before the first processed record of each new lease, and once
                  // more after the loop for the last lease.
                  if ((GlobalFor_FileCl. For_File . Record.LSE_ID != CurLse))
                  {
                    doPhase();
                  }
                  // Cleared on each lease or arc change, and set again below when a record of the
                  // lease's current arc is processed.
                  CurArcHasForRec = false;
                }
                dbgstr.AssignString("4");
                par.LogTimeCum("loadForFileSection" + dbgstr , true );
                // On the second and later lease changes, doProjQual handles the entries gathered
                // for the previous lease, and then qualifierprojs and indq are emptied. Example
                // with leases 5, 5, 8: the first 5 sets the counter to 1, and 8 raises it to 2,
                // runs doProjQual for lease 5 and sets it back to 1.
                if ((GlobalFor_FileCl. For_File . Record.LSE_ID != CurLse))
                {
                  isFirstProj = isFirstProj + 1;
                  if ((isFirstProj > 1))
                  {
                    doProjQual();
                    RTLProcs.FREE(__CLA_CVar_qualifierprojs);
                    RTLProcs.FREE(__CLA_CVar_indq);
                    isFirstProj = 1;
                  }
                }
                // For the lease's current arc, makes sure qualifierprojs holds one entry with the
                // -999 arc marker. The GET on keys 1 and 2 finds an existing entry, so repeated
                // records of the lease add no duplicates.
                if (!(par.GetLseData(GlobalFor_FileCl. For_File . Record.LSE_ID)) && (GlobalFileDefine.lsedata.__CLA_RECORD.CurArcSeq == GlobalFor_FileCl. For_File . Record.ArcSeq))
                {
                  __CLA_CVar_qualifierprojs.__CLA_RECORD.lse_id = GlobalFor_FileCl. For_File . Record.LSE_ID;
                  __CLA_CVar_qualifierprojs.__CLA_RECORD.ArcSeq = -999;
                  RTLProcs.GET(__CLA_CVar_qualifierprojs,1,2);
                  if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
                  {
                    // Key fields are set again before ADD, so the new entry carries this lease and
                    // -999 whatever the failed GET left in the buffer.
                    __CLA_CVar_qualifierprojs.__CLA_RECORD.lse_id = GlobalFor_FileCl. For_File . Record.LSE_ID;
                    __CLA_CVar_qualifierprojs.__CLA_RECORD.ArcSeq = -999;
                    __CLA_CVar_qualifierprojs.__CLA_RECORD.ProjHasPrecedence = 0;
                    __CLA_CVar_qualifierprojs.__CLA_RECORD.RecompletionOffset = 0;
                    RTLProcs.ADD(__CLA_CVar_qualifierprojs);
                  }
                }
                // Exceptions from here on are caught for this record only, logged with the step
                // label, and the loop moves on to the next record.
                try
                {
                  par.LogTimeCum("loadForFileSection" + dbgstr , false );
                  dbgstr.AssignString("5");
                  par.LogTimeCum("loadForFileSection" + dbgstr , true );
                  // GetProdIdByType may map the product code to another one using StreamSwitch[3],
                  // StreamSwitch[7] and isCurArc. The record buffer is overwritten with the result
                  // (cast to short), so every later step, including the error message, uses the
                  // mapped code.
                  ThisPCode = GetProdIdByType(GlobalFor_FileCl. For_File . Record.ProductCode,GlobalFor_FileCl. For_File . Record.StreamSwitch[ 3 ],GlobalFor_FileCl. For_File . Record.StreamSwitch[ 7 ],isCurArc);
                  if ((ThisPCode != GlobalFor_FileCl. For_File . Record.ProductCode))
                  {
                    GlobalFor_FileCl. For_File . Record.ProductCode = (short)ThisPCode;
                  }
                  CurFormProd = GlobalFor_FileCl. For_File . Record.ProductCode;
                  // This compares against CurLse before CurLse is updated below, so the order of
                  // the two steps matters. For any arc other than -3, a new lease and arc pair
                  // registers stream 7 under the "Case" corporate product, marks the lease as
                  // having a product and writes lsedata back with PUT.
                  if (GlobalFor_FileCl. For_File . Record.LSE_ID != CurLse || GlobalFor_FileCl. For_File . Record.ArcSeq != CurArcSeq)
                  {
                    CurArcSeq = GlobalFor_FileCl. For_File . Record.ArcSeq;
                    if ((GlobalFor_FileCl. For_File . Record.ArcSeq != -3))
                    {
                      idCaseCorp = par.GetCorpProdIdFromName("Case");
                      StreamProdNum = 7;
                      SetCPS(GlobalFor_FileCl. For_File . Record.LSE_ID,StreamProdNum,idCaseCorp,1,0,GlobalFor_FileCl. For_File . Record.ArcSeq);
                      GlobalFileDefine.lsedata.__CLA_RECORD.HasProduct = true;
                      RTLProcs.PUT(GlobalFileDefine. lsedata );
                    }
                  }
                  CurLse = GlobalFor_FileCl. For_File . Record.LSE_ID;
                  par.LogTimeCum("loadForFileSection" + dbgstr , false );
                  dbgstr.AssignString("6");
                  par.LogTimeCum("loadForFileSection" + dbgstr , true );
                  // Refreshes isConv and the lsedata fields; CurArcHasForRec is raised when this
                  // record belongs to the lease's current arc.
                  isConv = par.GetLseData(GlobalFor_FileCl. For_File . Record.LSE_ID);
                  if ((GlobalFileDefine.lsedata.__CLA_RECORD.CurArcSeq == GlobalFor_FileCl. For_File . Record.ArcSeq))
                  {
                    CurArcHasForRec = true;
                  }
                  // Curve type 11 records only register a scheduled-expense stream, and only for
                  // the current arc; they then skip all formula, queue and projection work below.
                  if ((GlobalFor_FileCl. For_File . Record.TypeCurve == 11))
                  {
                    if ((GlobalFileDefine.lsedata.__CLA_RECORD.CurArcSeq == GlobalFor_FileCl. For_File . Record.ArcSeq))
                    {
                      // CLEAR blanks the buffer so an entry added after a failed lookup carries
                      // only the fields set here.
                      RTLProcs.CLEAR(GlobalFileDefine. SchedExpQ ); 
                      GlobalFileDefine.SchedExpQ.__CLA_RECORD.pcode = GlobalFor_FileCl. For_File . Record.ProductCode;
                      RTLProcs.GET(GlobalFileDefine. SchedExpQ ,new int[] { 1 });
                      // A new SchedExpQ entry is added only for product codes above 35. Its label
                      // comes from the product's ShowDescr, and it is well-based unless
                      // StreamSwitch[3] is 2.
                      if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()) && (GlobalFor_FileCl. For_File . Record.ProductCode > 35))
                      {
                        GlobalFileDefine.SchedExpQ.__CLA_RECORD.pcode = GlobalFor_FileCl. For_File . Record.ProductCode;
                        GlobalFileDefine.ProductNameQ.__CLA_RECORD.Pcode = GlobalFor_FileCl. For_File . Record.ProductCode;
                        RTLProcs.GET(GlobalFileDefine. ProductNameQ ,new int[] { 1 });
                        GlobalFileDefine.SchedExpQ.__CLA_RECORD.label . AssignString(GlobalFileDefine.ProductNameQ.__CLA_RECORD.ShowDescr);
                        if ((GlobalFor_FileCl. For_File . Record.StreamSwitch[ 3 ] == 2))
                        {
                          GlobalFileDefine.SchedExpQ.__CLA_RECORD.wellbased = false;
                        }
                        else
                        {
                          GlobalFileDefine.SchedExpQ.__CLA_RECORD.wellbased = true;
                        }
                        RTLProcs.ADD(GlobalFileDefine. SchedExpQ );
                      }
                      // StreamSwitch[3] = 2 ties the stream to the "Case" corporate product, and
                      // any other value ties it to "Total_Wells"; GetSchedExpStream picks the
                      // stream number.
                      if ((GlobalFor_FileCl. For_File . Record.StreamSwitch[ 3 ] == 2))
                      {
                        idCaseCorp = par.GetCorpProdIdFromName("Case");
                      }
                      else
                      {
                        idCaseCorp = par.GetCorpProdIdFromName("Total_Wells");
                      }
                      StreamProdNum = par.GetSchedExpStream(GlobalFor_FileCl. For_File . Record.LSE_ID,GlobalFor_FileCl. For_File . Record.ProductCode);
                      SetCPS(GlobalFor_FileCl. For_File . Record.LSE_ID,StreamProdNum,idCaseCorp,1,0,GlobalFor_FileCl. For_File . Record.ArcSeq);
                    }
                    continue;
                  }
                  // WasLegal here still describes the previous record that reached the assignment
                  // below (false for the first). So CheckProdInConv runs for a current-arc record
                  // unless the record before it had ArcSeq -3.
                  if (((!(WasLegal)) && (GlobalFileDefine.lsedata.__CLA_RECORD.CurArcSeq == GlobalFor_FileCl. For_File . Record.ArcSeq)))
                  {
                    par.CheckProdInConv(GlobalFor_FileCl. For_File . Record.ProductCode,GlobalFor_FileCl. For_File . Record.UnitsN,GlobalFor_FileCl. For_File . Record.UnitsD);
                  }
                  par.LogTimeCum("loadForFileSection" + dbgstr , false );
                  dbgstr.AssignString("6AA");
                  par.LogTimeCum("loadForFileSection" + dbgstr , true );
                  // From here on WasLegal describes this record: ArcSeq -3 records take the
                  // cash-formula path and skip the case-product, qualifier and projection steps.
                  if ((GlobalFor_FileCl. For_File . Record.ArcSeq == -3))
                  {
                    WasLegal = true;
                  }
                  else
                  {
                    WasLegal = false;
                  }
                  prodSum++;
                  // Copies this record's formula entries into NumForG, which is cleared first so
                  // entries from the previous record are dropped. NumForGCount is the last index:
                  // NumCount 3 copies indices 0 to 2 and gives 2, while NumCount 0 gives -1 and
                  // copies nothing.
                  RTLProcs.CLEAR(__CLA_CVar_NumForG);
                  NumForGCount = GlobalFor_FileCl. For_File . Record.NumCount - 1;
                  ProdNum = 0;
                  for (int lastForm = GlobalFor_FileCl. For_File . Record.NumCount - 1; ProdNum <= lastForm; ProdNum++)
                  {
                    __CLA_CVar_NumForG[ProdNum].Action = GlobalFor_FileCl. For_File . Record.NumForm[ProdNum].Action;
                    __CLA_CVar_NumForG[ProdNum].DATEVAL = GlobalFor_FileCl. For_File . Record.NumForm[ProdNum].DATEVAL;
                    __CLA_CVar_NumForG[ProdNum].PCode = GlobalFor_FileCl. For_File . Record.NumForm[ProdNum].PCode;
                    __CLA_CVar_NumForG[ProdNum].ProdValType = GlobalFor_FileCl. For_File . Record.NumForm[ProdNum].ProdValType;
                    __CLA_CVar_NumForG[ProdNum].ValueReal = (double)GlobalFor_FileCl. For_File . Record.NumForm[ProdNum].ValueReal;
                    __CLA_CVar_NumForG[ProdNum].ValueType = GlobalFor_FileCl. For_File . Record.NumForm[ProdNum].ValueType;
                  }
                  par.LogTimeCum("loadForFileSection" + dbgstr , false );
                  dbgstr.AssignString("6BB");
                  par.LogTimeCum("loadForFileSection" + dbgstr , true );
                  // For ArcSeq -3 records with formula entries, CurLease and CurFormProd are set
                  // before GetFormula is called. A formula that clips to blank or "NONE" is not
                  // queued.
                  if (((WasLegal) && (GlobalFor_FileCl. For_File . Record.NumCount > 0)))
                  {
                    CurLease = GlobalFor_FileCl. For_File . Record.LSE_ID;
                    CurFormProd = GlobalFor_FileCl. For_File . Record.ProductCode;
                    lseProdArc.AssignString(GetFormula(false));
                    if ((((RTLSupport.StringNotEqual(RTLProcs.CLIP(lseProdArc),"")) && (RTLSupport.StringNotEqual(RTLProcs.CLIP(lseProdArc),"NONE")))))
                    {
                      __CLA_CVar_CashFormQ.__CLA_RECORD.lseid = GlobalFor_FileCl. For_File . Record.LSE_ID;
                      __CLA_CVar_CashFormQ.__CLA_RECORD.CorpProductId = par.GetCorpProdId(GlobalFor_FileCl. For_File . Record.ProductCode);
                      __CLA_CVar_CashFormQ.__CLA_RECORD.formstr.AssignString(RTLProcs.CLIP(lseProdArc));
                      // Bits of StreamSwitch[16] switch options off: bit 1 clears AnnualSum, bit 2
                      // clears ConvCurr and bit 8 clears sumAcrossCases. Example: the value 3
                      // gives AnnualSum false, ConvCurr false and sumAcrossCases true.
                      __CLA_CVar_CashFormQ.__CLA_RECORD.AnnualSum = ((GlobalFor_FileCl. For_File . Record.StreamSwitch[ 16 ] & 1) != 1);
                      __CLA_CVar_CashFormQ.__CLA_RECORD.ConvCurr = ((GlobalFor_FileCl. For_File . Record.StreamSwitch[ 16 ] & 2) != 2);
                      __CLA_CVar_CashFormQ.__CLA_RECORD.interestType = 1;
                      GlobalFileDefine.CashSwitchQ.__CLA_RECORD.lseId = GlobalFor_FileCl. For_File . Record.LSE_ID;
                      GlobalFileDefine.CashSwitchQ.__CLA_RECORD.ProductCode = GlobalFor_FileCl. For_File . Record.ProductCode;
                      // AffectEcl below is copied from the CashSwitchQ buffer after this lookup by
                      // lease and product.
                      RTLProcs.GET(GlobalFileDefine. CashSwitchQ ,1,2);
                      __CLA_CVar_CashFormQ.__CLA_RECORD.isDisabled = false;
                      __CLA_CVar_CashFormQ.__CLA_RECORD.TemplId = 0;
                      __CLA_CVar_CashFormQ.__CLA_RECORD.RepProduct = 0;
                      __CLA_CVar_CashFormQ.__CLA_RECORD.RepStream = GetCorpStream();
                      __CLA_CVar_CashFormQ.__CLA_RECORD.sumAcrossCases = ((GlobalFor_FileCl. For_File . Record.StreamSwitch[ 16 ] & 8) != 8);
                      __CLA_CVar_CashFormQ.__CLA_RECORD.AffectEcl = GlobalFileDefine.CashSwitchQ.__CLA_RECORD.AffectEcl;
                      RTLProcs.ADD(__CLA_CVar_CashFormQ);
                    }
                  }
                  else
                  {
                    // ProdFormQ is cleared first because its formstr is read again below to decide
                    // BinForm; without this, a formula left from an earlier record could be used.
                    RTLProcs.CLEAR(__CLA_CVar_ProdFormQ); 
                    if ((GlobalFor_FileCl. For_File . Record.NumCount > 0))
                    {
                      CurLease = GlobalFor_FileCl. For_File . Record.LSE_ID;
                      CurFormProd = GlobalFor_FileCl. For_File . Record.ProductCode;
                      lseProdArc.AssignString(GetFormula(false));
                      if ((((RTLSupport.StringNotEqual(RTLProcs.CLIP(lseProdArc),"")) && (RTLSupport.StringNotEqual(RTLProcs.CLIP(lseProdArc),"NONE")))))
                      {
                        __CLA_CVar_ProdFormQ.__CLA_RECORD.lseid = GlobalFor_FileCl. For_File . Record.LSE_ID;
                        __CLA_CVar_ProdFormQ.__CLA_RECORD.arcid = GlobalFor_FileCl. For_File . Record.ArcSeq;
                        __CLA_CVar_ProdFormQ.__CLA_RECORD.CorpProductId = par.GetCorpProdId(GlobalFor_FileCl. For_File . Record.ProductCode);
                        __CLA_CVar_ProdFormQ.__CLA_RECORD.formstr.AssignString(RTLProcs.CLIP(lseProdArc));
                        RTLProcs.ADD(__CLA_CVar_ProdFormQ);
                      }
                    }
                  }
                  par.LogTimeCum("loadForFileSection" + dbgstr , false );
                  dbgstr.AssignString("6CC");
                  par.LogTimeCum("loadForFileSection" + dbgstr , true );
                  // Records other than ArcSeq -3 make sure one CaseProductQueue entry exists per
                  // lease, product and arc, found with the three-key GET.
                  if (!(WasLegal))
                  {
                    CheckIndQ();
                    RTLProcs.CLEAR(__CLA_CVar_CaseProductQueue); 
                    __CLA_CVar_CaseProductQueue.__CLA_RECORD.lse_id = GlobalFor_FileCl. For_File . Record.LSE_ID;
                    __CLA_CVar_CaseProductQueue.__CLA_RECORD.Pcode = GlobalFor_FileCl. For_File . Record.ProductCode;
                    __CLA_CVar_CaseProductQueue.__CLA_RECORD.ArcSeq = GlobalFor_FileCl. For_File . Record.ArcSeq;
                    RTLProcs.GET(__CLA_CVar_CaseProductQueue,1,2,3);
                    if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
                    {
                      __CLA_CVar_CaseProductQueue.__CLA_RECORD.lse_id = GlobalFor_FileCl. For_File . Record.LSE_ID;
                      __CLA_CVar_CaseProductQueue.__CLA_RECORD.Pcode = GlobalFor_FileCl. For_File . Record.ProductCode;
                      __CLA_CVar_CaseProductQueue.__CLA_RECORD.ArcSeq = GlobalFor_FileCl. For_File . Record.ArcSeq;
                      // ProjBasis comes from the curve type and HistBasis from the history type.
                      // BinForm is set only when ProjBasis is 3 or HistBasis is 2.
                      __CLA_CVar_CaseProductQueue.__CLA_RECORD.ProjBasis = GetProjectionBasis(GlobalFor_FileCl. For_File . Record.TypeCurve);
                      __CLA_CVar_CaseProductQueue.__CLA_RECORD.HistBasis = GetHistoryBasis(GlobalFor_FileCl. For_File . Record.TypeHist);
                      if (((__CLA_CVar_CaseProductQueue.__CLA_RECORD.ProjBasis == 3) || (__CLA_CVar_CaseProductQueue.__CLA_RECORD.HistBasis == 2)))
                      {
                        // When there are no formula entries and the product is not the lease's
                        // MajorPhase, a default formula from GetBlankFormDefault is queued, or the
                        // buffer is cleared if that default is blank.
                        if (((GlobalFor_FileCl. For_File . Record.NumCount <= 0) && (GlobalFor_FileCl. For_File . Record.ProductCode != GlobalFileDefine.lsedata.__CLA_RECORD.MajorPhase)))
                        {
                          __CLA_CVar_ProdFormQ.__CLA_RECORD.lseid = GlobalFor_FileCl. For_File . Record.LSE_ID;
                          __CLA_CVar_ProdFormQ.__CLA_RECORD.arcid = GlobalFor_FileCl. For_File . Record.ArcSeq;
                          __CLA_CVar_ProdFormQ.__CLA_RECORD.CorpProductId = par.GetCorpProdId(GlobalFor_FileCl. For_File . Record.ProductCode);
                          __CLA_CVar_ProdFormQ.__CLA_RECORD.formstr.AssignString(GetBlankFormDefault(GlobalFor_FileCl. For_File . Record.ProductCode));
                          if ((RTLSupport.StringNotEqual(RTLProcs.CLIP(__CLA_CVar_ProdFormQ.__CLA_RECORD.formstr),"")))
                          {
                            RTLProcs.ADD(__CLA_CVar_ProdFormQ);
                          }
                          else
                          {
                            RTLProcs.CLEAR(__CLA_CVar_ProdFormQ); 
                          }
                        }
                        // At this point formstr holds this record's queued formula or default, or
                        // is blank after the clears above; a blank one gives an empty BinForm.
                        if ((RTLSupport.StringNotEqual(RTLProcs.CLIP(__CLA_CVar_ProdFormQ.__CLA_RECORD.formstr),"")))
                        {
                          __CLA_CVar_CaseProductQueue.__CLA_RECORD.BinForm = GetBinForm(__CLA_CVar_ProdFormQ.__CLA_RECORD.formstr);
                        }
                        else
                        {
                          __CLA_CVar_CaseProductQueue.__CLA_RECORD.BinForm = "";
                        }
                      }
                      RTLProcs.ADD(__CLA_CVar_CaseProductQueue);
                    }
                  }
                  par.LogTimeCum("loadForFileSection" + dbgstr , false );
                  dbgstr.AssignString("7");
                  par.LogTimeCum("loadForFileSection" + dbgstr , true );
                  // Records other than ArcSeq -3 also make sure one qualifierprojs entry exists
                  // for their lease and arc, added with precedence 0 and offset 0 when missing.
                  if (!(WasLegal))
                  {
                    __CLA_CVar_qualifierprojs.__CLA_RECORD.lse_id = GlobalFor_FileCl. For_File . Record.LSE_ID;
                    if ((GlobalFor_FileCl. For_File . Record.ArcSeq == -3))
                    {
                      __CLA_CVar_qualifierprojs.__CLA_RECORD.ArcSeq = -2;
                    }
                    else
                    {
                      __CLA_CVar_qualifierprojs.__CLA_RECORD.ArcSeq = GlobalFor_FileCl. For_File . Record.ArcSeq;
                    }
                    RTLProcs.GET(__CLA_CVar_qualifierprojs,1,2);
                    if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
                    {
                      __CLA_CVar_qualifierprojs.__CLA_RECORD.lse_id = GlobalFor_FileCl. For_File . Record.LSE_ID;
                      if ((GlobalFor_FileCl. For_File . Record.ArcSeq == -3))
                      {
                        __CLA_CVar_qualifierprojs.__CLA_RECORD.ArcSeq = -2;
                      }
                      else
                      {
                        __CLA_CVar_qualifierprojs.__CLA_RECORD.ArcSeq = GlobalFor_FileCl. For_File . Record.ArcSeq;
                      }
                      __CLA_CVar_qualifierprojs.__CLA_RECORD.ProjHasPrecedence = 0;
                      __CLA_CVar_qualifierprojs.__CLA_RECORD.RecompletionOffset = 0;
                      RTLProcs.ADD(__CLA_CVar_qualifierprojs);
                    }
                  }
                  par.LogTimeCum("loadForFileSection" + dbgstr , false );
                  dbgstr.AssignString("8");
                  par.LogTimeCum("loadForFileSection" + dbgstr , true );
                  // A matching flattq entry for this lease, arc and product marks the record flat.
                  __CLA_CVar_flattq.__CLA_RECORD.lse_id = GlobalFor_FileCl. For_File . Record.LSE_ID;
                  __CLA_CVar_flattq.__CLA_RECORD.arcseq = GlobalFor_FileCl. For_File . Record.ArcSeq;
                  __CLA_CVar_flattq.__CLA_RECORD.pcode = GlobalFor_FileCl. For_File . Record.ProductCode;
                  RTLProcs.GET(__CLA_CVar_flattq,2,1,3);
                  if (!(RTLSupport.CastNumToBool(RTLProcs.ERRORCODE())))
                  {
                    isFlat = true;
                  }
                  // A record is also flat when its curve type is 3 or 0 and its first segment date
                  // is before 1 Jan 1900, or when its curve type is 8. Flat records and ArcSeq -3
                  // records get no projection rows.
                  isFlat = (isFlat) || ((((GlobalFor_FileCl. For_File . Record.TypeCurve == 3) || (GlobalFor_FileCl. For_File . Record.TypeCurve == 0))) && (GlobalFor_FileCl. For_File . Record.SEGMENTDATE[1 - 1] < RTLProcs.DATE(1,1,1900))) || (GlobalFor_FileCl. For_File . Record.TypeCurve == 8);
                  if (((!(isFlat)) && (!(WasLegal))))
                  {
                    // The first segment must hold some data: a positive end, a non-zero Q_Beg or a
                    // positive Q_End.
                    if (((GlobalFor_FileCl. For_File . Record.SEGMENTEND[1 - 1] > 0) || RTLSupport.CastNumToBool(GlobalFor_FileCl. For_File . Record.Q_Beg[1 - 1])) || (GlobalFor_FileCl. For_File . Record.Q_End[1 - 1] > 0.00))
                    {
                      // Row columns: 0 lease, 1 product, 2 arc, 3 generated id, 4 corporate
                      // product of CumXProd, 5 link date, 6 beginning cum, 7 zero.
                      newRow = ModelProjection.NewRow();
                      newRow[0] = GlobalFor_FileCl. For_File . Record.LSE_ID;
                      newRow[1] = GlobalFor_FileCl. For_File . Record.ProductCode;
                      newRow[2] = GlobalFor_FileCl. For_File . Record.ArcSeq;
                      // The id is Projid followed by a new GUID string; for example Projid 42
                      // gives "42" plus 36 GUID characters, which fits the 60-character lseStr.
                      // The same string is passed to DoSegments, so the segments match this row.
                      lseStr.AssignString(Projid + Guid.NewGuid().ToString());
                      newRow[3] = RTLSupport.CastClaStringToObject(lseStr);
                      newRow[4] = par.GetCorpProdId(GlobalFor_FileCl. For_File . Record.CumXProd);
                      // Uses the first segment date when GoodDate accepts it, and otherwise the
                      // global AsOfDate.
                      if ((par.GoodDate(GlobalFor_FileCl. For_File . Record.SEGMENTDATE[1 - 1])))
                      {
                        newRow[5] = par.GetLinkDate(GlobalFor_FileCl. For_File . Record.LSE_ID,GlobalFor_FileCl. For_File . Record.SEGMENTDATE[1 - 1],0.00,"");
                      }
                      else
                      {
                        newRow[5] = par.GetLinkDate(GlobalFor_FileCl. For_File . Record.LSE_ID,GlobalFileDefine. AsOfDate,0.00,"");
                      }
                      newRow[6] = GlobalFor_FileCl. For_File . Record.BegCum[1 - 1];
                      newRow[7] = 0;
                      ModelProjection.Rows.Add(newRow);
                      // ModelNum is passed before it is incremented, so the models get 0, 1, 2 and
                      // so on in the order they are added.
                      DoSegments(ModelNum,lseStr,GlobalFor_FileCl. For_File . Record.ArcSeq);
                      ModelNum++;
                      // When GetLseData returns false and this is the lease's current arc, a
                      // second copy is added under the -999 arc marker, with a fresh id and the
                      // next ModelNum.
                      isConv = par.GetLseData(GlobalFor_FileCl. For_File . Record.LSE_ID);
                      if (!( isConv ) && (GlobalFileDefine.lsedata.__CLA_RECORD.CurArcSeq == GlobalFor_FileCl. For_File . Record.ArcSeq))
                      {
                        newRow = ModelProjection.NewRow();
                        newRow[0] = GlobalFor_FileCl. For_File . Record.LSE_ID;
                        newRow[1] = GlobalFor_FileCl. For_File . Record.ProductCode;
                        newRow[2] = -999;
                        lseStr.AssignString(Projid + Guid.NewGuid().ToString());
                        newRow[3] = RTLSupport.CastClaStringToObject(lseStr);
                        newRow[4] = par.GetCorpProdId(GlobalFor_FileCl. For_File . Record.CumXProd);
                        if ((par.GoodDate(GlobalFor_FileCl. For_File . Record.SEGMENTDATE[1 - 1])))
                        {
                          newRow[5] = par.GetLinkDate(GlobalFor_FileCl. For_File . Record.LSE_ID,GlobalFor_FileCl. For_File . Record.SEGMENTDATE[1 - 1],0.00,"");
                        }
                        else
                        {
                          newRow[5] = par.GetLinkDate(GlobalFor_FileCl. For_File . Record.LSE_ID,GlobalFileDefine. AsOfDate,0.00,"");
                        }
                        newRow[6] = GlobalFor_FileCl. For_File . Record.BegCum[1 - 1];
                        newRow[7] = 0;
                        ModelProjection.Rows.Add(newRow);
                        DoSegments(ModelNum,lseStr,-999);
                        ModelNum++;
                      }
                    }
                  }
                  par.LogTimeCum("loadForFileSection" + dbgstr , false );
                  dbgstr.AssignString("9");
                  par.LogTimeCum("loadForFileSection" + dbgstr , true );
                  ProdNum = 1;
                  isConv = par.GetLseData(GlobalFor_FileCl. For_File . Record.LSE_ID);
                  lseProdArc.AssignString(GlobalFileDefine.lsedata.__CLA_RECORD.CurArcSeq + " : " + GlobalFor_FileCl. For_File . Record.ArcSeq);
                  // Stream registration runs only for arcs above -3, and a negative GetCorpStream
                  // result skips the rest of this record.
                  if ((GlobalFor_FileCl. For_File . Record.ArcSeq > -3))
                  {
                    refidcorpstream = GetCorpStream();
                    if ((refidcorpstream < 0))
                    {
                      continue;
                    }
                    // Each such record adds a ShrQ entry whose shrinkon is true when
                    // StreamSwitch[4] is positive.
                    GlobalFileDefine.ShrQ.__CLA_RECORD.lseid = GlobalFor_FileCl. For_File . Record.LSE_ID;
                    GlobalFileDefine.ShrQ.__CLA_RECORD.arc = GlobalFor_FileCl. For_File . Record.ArcSeq;
                    GlobalFileDefine.ShrQ.__CLA_RECORD.pcode = GlobalFor_FileCl. For_File . Record.ProductCode;
                    if ((GlobalFor_FileCl. For_File . Record.StreamSwitch[ 4 ] > 0))
                    {
                      GlobalFileDefine.ShrQ.__CLA_RECORD.shrinkon = true;
                    }
                    else
                    {
                      GlobalFileDefine.ShrQ.__CLA_RECORD.shrinkon = false;
                    }
                    RTLProcs.ADD(GlobalFileDefine. ShrQ );
                    idCaseCorp = par.GetCorpProdId(GlobalFor_FileCl. For_File . Record.ProductCode);
                    // When StreamSwitch[3] is 1, each of StreamSwitch[0], [2], [1] and [5] that is
                    // positive registers stream 2, 4, 3 or 5 respectively for the product's
                    // corporate id, provided that id is positive.
                    if ((GlobalFor_FileCl. For_File . Record.StreamSwitch[ 3 ] == 1))
                    {
                      if (((GlobalFor_FileCl. For_File . Record.StreamSwitch[ 0 ] > 0) && (idCaseCorp > 0)))
                      {
                        StreamProdNum = 2;
                        SetCPS(GlobalFor_FileCl. For_File . Record.LSE_ID,StreamProdNum,idCaseCorp,GetAffectEcl(StreamProdNum),0,GlobalFor_FileCl. For_File . Record.ArcSeq);
                      }
                      if (((GlobalFor_FileCl. For_File . Record.StreamSwitch[ 2 ] > 0) && (idCaseCorp > 0)))
                      {
                        StreamProdNum = 4;
                        SetCPS(GlobalFor_FileCl. For_File . Record.LSE_ID,StreamProdNum,idCaseCorp,GetAffectEcl(StreamProdNum),0,GlobalFor_FileCl. For_File . Record.ArcSeq);
                      }
                      if (((GlobalFor_FileCl. For_File . Record.StreamSwitch[ 1 ] > 0) && (idCaseCorp > 0)))
                      {
                        StreamProdNum = 3;
                        SetCPS(GlobalFor_FileCl. For_File . Record.LSE_ID,StreamProdNum,idCaseCorp,GetAffectEcl(StreamProdNum),0,GlobalFor_FileCl. For_File . Record.ArcSeq);
                      }
                      if (((GlobalFor_FileCl. For_File . Record.StreamSwitch[ 5 ] > 0) && (idCaseCorp > 0)))
                      {
                        StreamProdNum = 5;
                        SetCPS(GlobalFor_FileCl. For_File . Record.LSE_ID,StreamProdNum,idCaseCorp,GetAffectEcl(StreamProdNum),0,GlobalFor_FileCl. For_File . Record.ArcSeq);
                      }
                    }
                    // Mapped codes 18 and 17 register under "Case" and "Total_Wells" instead of
                    // their own corporate product.
                    if ((GlobalFor_FileCl. For_File . Record.ProductCode == 18))
                    {
                      idCaseCorp = par.GetCorpProdIdFromName("Case");
                    }
                    else
                    {
                      if ((GlobalFor_FileCl. For_File . Record.ProductCode == 17))
                      {
                        idCaseCorp = par.GetCorpProdIdFromName("Total_Wells");
                      }
                    }
                    StreamProdNum = refidcorpstream;
                    // Stream 1 is registered only when StreamSwitch[4] is positive, while any
                    // other stream is always registered. Example: stream 1 with StreamSwitch[4] 0
                    // is skipped, and with StreamSwitch[4] 2 it is registered.
                    if ((refidcorpstream != 1 || GlobalFor_FileCl. For_File . Record.StreamSwitch[ 4 ] > 0))
                    {
                      SetCPS(GlobalFor_FileCl. For_File . Record.LSE_ID,StreamProdNum,idCaseCorp,GetAffectEcl(StreamProdNum),0,GlobalFor_FileCl. For_File . Record.ArcSeq);
                    }
                  }
                  par.LogTimeCum("loadForFileSection" + dbgstr , false );
                }
                catch(Exception ex)
                {
                  // The message names the product (after any remapping), the arc and the dbgstr
                  // step label current when the exception was thrown.
                  GlobalFileDefine.UserErrorQ.__CLA_RECORD.casecaseid = GlobalFor_FileCl. For_File . Record.LSE_ID;
                  GlobalFileDefine.UserErrorQ.__CLA_RECORD.errstr.AssignString("ForFile error for product " + GlobalFor_FileCl. For_File . Record.ProductCode.ToString() + " in archive " + GlobalFor_FileCl. For_File . Record.ArcSeq.ToString() + " in step " + dbgstr + " Error of: "+ ex.Message );
                  RTLProcs.ADD(GlobalFileDefine. UserErrorQ );
                }
              }
            }
          }
        }
      }
      // Closes the file, and doPhase then handles the last lease, which no later lease change
      // triggers.
      close();
      doPhase();
    }


  }


}
