/*
 * Resolves product, case, model, ID-value and unit-scale lookups for the import by keying the
 * shared global queues and reading their record buffers, and runs SQL through NonQuery and
 * QuerySingleValue when a product has to be created or removed. Nearly every lookup sets key
 * fields on a queue's shared record buffer, GETs by key and checks ERRORCODE() before reading the
 * buffer, so each call overwrites that queue's current record. Callers treat a true result from
 * GetLseData as "no lease data" and read the lsedata buffer only when it returns false. Product
 * ids flow from codes or labels through GetCorpProdId and GetCorpProdIdFromName, while
 * GetCorpProdIdFromOldName can insert a new product and queue entry when nothing matches.
 */
namespace loadDataReader {
using System;
using Clarion;
using System.Linq;

public partial class ImportPhdTpsBaseCl 
{
    /// <summary>
    /// Finds the product whose upper-cased ShowDescr matches the label on key 2. For a live entry
    /// past the excluded codes, it deletes the rows that refer to its CorpProductId and then the
    /// product row and its UniqueLabel row. The queue entry is then flagged deleted and PUT back
    /// rather than removed, so a second call for the same label finds it flagged and does nothing.
    /// Any exception is written to UserErrorQ with casecaseid 0 instead of propagating to the
    /// caller.
    /// </summary>
    [NonProc]
    public void DelCorpProductbyLabel([ClaType(EClaType.String),ParamType(EParamType.Value)] ClaString  __CLA_label__CLA_ID_81)
    {
        var label = new ClaString((string)__CLA_label__CLA_ID_81);
        try
        {
            var nm = RTLProcs.CLIP((string)label);
            // Key 2 compares ShowDescr, which GetCorpProdIdFromOldName stores upper-cased, so the
            // label is upper-cased to match.
            GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.ShowDescr.AssignString(RTLProcs.UPPER((string)label));
            RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ProductNameQ, new int[] { 2 });
            if (RTLProcs.ERRORCODE() == 0 && !GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.deleted && GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.Pcode > 39) // Don't delete regions or basecase
            {
                // The Model, Cases and ConventionUnit rows that point at CorpProductId are removed
                // before the Corp.Product row itself.
                nm = "delete from Model.PhaseConfigProducts where CorpProductId = " + GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.CorpProductId.ToString();
                NonQuery(nm);
                nm = "delete from Cases.ProductProjection where ProductId = " + GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.CorpProductId.ToString();
                NonQuery(nm);
                nm = "delete from Corp.ConventionUnit where CorpProductId = " + GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.CorpProductId.ToString();
                NonQuery(nm);
                nm = "delete from Corp.Product where CorpProductId = " + GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.CorpProductId.ToString();
                NonQuery(nm);
                // UniqueLabel rows are matched on the description text rather than on the id, and
                // the text goes through FixStringSQL before it is quoted.
                nm = "delete from Corp.UniqueLabel where UniqueLabel = '" + (string)FixStringSQL(GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.ShowDescr) + "'";
                NonQuery(nm);
                GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.deleted = true;
                RTLProcs.PUT(GlobalFileDefine.__CLA_CVar_ProductNameQ);
                // ProdNeedsConvQ is keyed on Pcode (key 1), and its entry is removed only when
                // that GET succeeds; an empty queue skips the lookup entirely.
                if (RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_ProdNeedsConvQ) > 0)
                {
                    GlobalFileDefine.__CLA_CVar_ProdNeedsConvQ.__CLA_RECORD.Pcode = GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.Pcode;
                    RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ProdNeedsConvQ, new int[] { 1 });
                    if (RTLProcs.ERRORCODE() == 0)
                    {
                        RTLProcs.DELETE(GlobalFileDefine.__CLA_CVar_ProdNeedsConvQ);
                    }
                }
            }
        }
        catch (Exception __EditorExceptionVar__)
        {
            GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.casecaseid = 0;
            GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.errstr.AssignString("Error deleting scheduled expense from products : " + (string)label + " : " + __EditorExceptionVar__.Message);
            RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_UserErrorQ);
        }
    }
    /// <summary>
    /// Returns the Label stored in IDCodeLabelQ for a label number, found on key 1, or an empty
    /// string when no entry has that LblNum.
    /// </summary>
    [NonProc]
    public ClaString GetIdLabel(int lblnum)
    {
        var str = new ClaString();
        str.AssignString("");
        RTLProcs.CLEAR(GlobalFileDefine.__CLA_CVar_IDCodeLabelQ.__GetRecord());
        GlobalFileDefine.__CLA_CVar_IDCodeLabelQ.__CLA_RECORD.LblNum = lblnum;
        RTLProcs.GET(GlobalFileDefine.__CLA_CVar_IDCodeLabelQ, new int[] { 1 });
        if (RTLProcs.ERRORCODE() == 0)
        {
            str.AssignString(GlobalFileDefine.__CLA_CVar_IDCodeLabelQ.__CLA_RECORD.Label);
        }
        return new ClaString((string)new ClaString((string)str));
    }
    /// <summary>
    /// Takes text that is either a number or a label name. Text that converts to a nonzero real is
    /// returned as is, so "12.5" gives 12.5. Otherwise the label is mapped to its LblNum on key 5,
    /// and IDValsQ is searched on keys 1, 2 and 3 for that LblNum with the lease id split into
    /// tmpid and lseid. An unknown label leaves LblNum 0, and any miss returns 0.
    /// </summary>
    [NonProc]
    public double GetIdVal([ClaType(EClaType.String),ParamType(EParamType.Value)] ClaString  __CLA_lbl__CLA_ID_82, int lseid)
    {
        var lbl = new ClaString((string)__CLA_lbl__CLA_ID_82);
        double ret = 0;
        int lblnum = 0;
        // A zero result can come from non-numeric text or from the text "0"; both take the label
        // lookup path.
        ret = RTLSupport.CastStringToReal(lbl);
        if (ret == 0)
        {
            RTLProcs.CLEAR(GlobalFileDefine.__CLA_CVar_IDCodeLabelQ.__GetRecord());
            GlobalFileDefine.__CLA_CVar_IDCodeLabelQ.__CLA_RECORD.Label.AssignString(lbl);
            RTLProcs.GET(GlobalFileDefine.__CLA_CVar_IDCodeLabelQ, new int[] { 5 });
            if (RTLProcs.ERRORCODE() == 0)
            {
                lblnum = GlobalFileDefine.__CLA_CVar_IDCodeLabelQ.__CLA_RECORD.LblNum;
            }
            GlobalFileDefine.__CLA_CVar_IDValsQ.__CLA_RECORD.LblNum = lblnum;
            // Ids above 1,000,000 are temporary ones: 1000005 is stored as tmpid 5 with lseid 0,
            // while 42 is stored as tmpid 0 with lseid 42.
            if (lseid > 1000000)
            {
                GlobalFileDefine.__CLA_CVar_IDValsQ.__CLA_RECORD.tmpid = lseid - 1000000;
                GlobalFileDefine.__CLA_CVar_IDValsQ.__CLA_RECORD.lseid = 0;
            }
            else
            {
                GlobalFileDefine.__CLA_CVar_IDValsQ.__CLA_RECORD.tmpid = 0;
                GlobalFileDefine.__CLA_CVar_IDValsQ.__CLA_RECORD.lseid = lseid;
            }
            RTLProcs.GET(GlobalFileDefine.__CLA_CVar_IDValsQ, new int[] { 1, 2, 3 });
            if (RTLProcs.ERRORCODE() == 0)
            {
                ret = (double)GlobalFileDefine.__CLA_CVar_IDValsQ.__CLA_RECORD.idval;
            }
        }
        return ret;
    }
    /// <summary>
    /// A positive Pcode is used directly. -2 takes the lease's MajorPhase as the code, and -1 takes
    /// the opposite phase (MajorPhase 1 gives 2, any other value gives 1). Zero, other negatives or
    /// a failed GetLseData give code 0 and a result of 0. A code that GetCorpProdId cannot resolve
    /// comes back as -1, so callers can tell "no code" (0) from "unknown code" (-1).
    /// </summary>
    [NonProc]
    public int GetCorpProdMaj(int lseid, int Pcode)
    {
        int pc = 0;
        int cpid = 0;
        if (Pcode < 0)
        {
            // lse_id is placed in the lsedata buffer before GetLseData loads the lease record into
            // it.
            GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.lse_id = lseid;
            if (GetLseData(lseid))
            {
                pc = 0;
            }
            else if (Pcode == -2)
            {
                pc = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.MajorPhase;
            }
            else if (Pcode == -1)
            {
                if (GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.MajorPhase == 1)
                {
                    pc = 2;
                }
                else
                {
                    pc = 1;
                }
            }
            else
            {
                pc = 0;
            }
        }
        if (Pcode > 0)
        {
            pc = Pcode;
        }
        if (pc > 0)
        {
            cpid = GetCorpProdId(pc);
        }
        else
        {
            cpid = 0;
        }
        return cpid;
    }
    /// <summary>
    /// Pcode 0 maps to -1, and codes 14 to 18 resolve through fixed names with
    /// GetCorpProdIdFromName. Any other code is looked up on ProductNameQ key 1. Every result of
    /// zero or less is turned into -1, so the caller receives either a positive CorpProductId or
    /// -1.
    /// </summary>
    [NonProc]
    public int GetCorpProdId(int Pcode)
    {
        int rtnval = 0;
        RTLProcs.CLEAR(GlobalFileDefine.__CLA_CVar_ProductNameQ.__GetRecord());
        switch (Pcode)
        {
            case 0:
                rtnval = -1;
                break;
            case 14:
                // These names are clipped, upper-cased and passed through ConvertProdString inside
                // GetCorpProdIdFromName, so "Total_Wells" is not matched in this raw form.
                rtnval = GetCorpProdIdFromName(new ClaString("Gas"));
                break;
            case 15:
                rtnval = GetCorpProdIdFromName(new ClaString("Oil"));
                break;
            case 16:
                rtnval = GetCorpProdIdFromName(new ClaString("Water"));
                break;
            case 17:
                rtnval = GetCorpProdIdFromName(new ClaString("Total_Wells"));
                break;
            case 18:
                rtnval = GetCorpProdIdFromName(new ClaString("Case"));
                break;
            default:
            {
                GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.Pcode = Pcode;
                RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ProductNameQ, new int[] { 1 });
                if (RTLProcs.ERRORCODE() == 0)
                {
                    rtnval = GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.CorpProductId;
                }
                else
                {
                    rtnval = 0;
                }
                break;
            }
        }
        if (rtnval <= 0)
        {
            rtnval = -1;
        }
        return rtnval;
    }
    /// <summary>
    /// Returns the lease's CaseCaseId, or 0 when GetLseData returns true.
    /// </summary>
    [NonProc]
    public int GetCaseCaseId(int lseId)
    {
        int rtnval = 0;
        if (GetLseData(lseId))
        {
            rtnval = 0;
        }
        else
        {
            rtnval = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId;
        }
        return rtnval;
    }
    /// <summary>
    /// Reads CorpScenarioId from whatever record is in the PartQ buffer, so the caller must
    /// position PartQ first. For scenario 1 the lease's CaseCaseId is returned directly; for any
    /// other scenario it is returned only when the (groupid, lseId) pair exists in PartListQ on
    /// keys 1 and 2. Every other case gives 0.
    /// </summary>
    [NonProc]
    public int GetCaseIdinScen(int lseId, int groupid)
    {
        int rtnval = 0;
        rtnval = 0;
        if (!GetLseData(lseId))
        {
            if (GlobalFileDefine.__CLA_CVar_PartQ.__CLA_RECORD.CorpScenarioId != 1)
            {
                GlobalFileDefine.__CLA_CVar_PartListQ.__CLA_RECORD.Groupid = groupid;
                GlobalFileDefine.__CLA_CVar_PartListQ.__CLA_RECORD.LseId = lseId;
                RTLProcs.GET(GlobalFileDefine.__CLA_CVar_PartListQ, new int[] { 1, 2 });
                if (RTLProcs.ERRORCODE() == 0)
                {
                    rtnval = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId;
                }
            }
            else
            {
                rtnval = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId;
            }
        }
        return rtnval;
    }
    /// <summary>
    /// Looks up ModelDeckId in Model.Attributes by label, deck type and product, and returns it
    /// only when it is positive; zero or negative query results give 0.
    /// </summary>
    [NonProc]
    public int GetModelByLabel([ClaType(EClaType.String),ParamType(EParamType.Value)] ClaString __CLA_ilabel__CLA_ID_83, int decktype, int prodid)
    {
        var label = new ClaString((string)__CLA_ilabel__CLA_ID_83);
        int rtnval = 0;
        string sqlb;
        int imdid = 0;
        imdid = 0;
        rtnval = 0;
        var best = (string)FixStringSQL(label);
        sqlb = "select tab.ModelDeckId from Model.Attributes tab where tab.Label = '" + RTLProcs.CLIP(best) + "' and tab.DeckTypeId = " + decktype.ToString() + " and tab.ProductId = " + prodid.ToString();
        imdid = QuerySingleValue(sqlb);
        if (imdid > 0)
        {
            rtnval = imdid;
        }
        return rtnval;
    }
    /// <summary>
    /// Normalises the name by clipping and upper-casing it, then maps two aliases and runs
    /// ConvertProdString before matching ShowDescr on key 2. For example, "Fixed Cost" becomes
    /// "CASE" and is then converted. On a miss it returns 0, unlike GetCorpProdId, which returns
    /// -1.
    /// </summary>
    [NonProc]
    public int GetCorpProdIdFromName([ClaType(EClaType.String),ParamType(EParamType.Value)] ClaString __CLA_PName__CLA_ID_84)
    {
        var PName = new ClaString((string)__CLA_PName__CLA_ID_84);
        int rtnval = 0;
        var nm = new ClaString();
        RTLProcs.CLEAR(GlobalFileDefine.__CLA_CVar_ProductNameQ.__GetRecord());
        nm.AssignString(RTLProcs.UPPER(RTLProcs.CLIP((string)PName)));
        // The aliases are applied before ConvertProdString, so what gets looked up is the
        // converted form of the alias target.
        if (RTLSupport.StringEqual((string)nm, "FIXED COST"))
        {
            nm.AssignString("CASE");
        }
        if (RTLSupport.StringEqual((string)nm, "WELL COST"))
        {
            nm.AssignString("TOTAL WELLS");
        }
        nm.AssignString(ConvertProdString(nm));
        GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.ShowDescr.AssignString(nm);
        RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ProductNameQ, new int[] { 2 });
        if (RTLProcs.ERRORCODE() != 0)
        {
            rtnval = 0;
        }
        else
        {
            rtnval = GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.CorpProductId;
        }
        return rtnval;
    }
    /// <summary>
    /// Tries several matches in turn and stops at the first positive id. First, a name that
    /// StringContains matches against "CUT" goes through GetCorpProdIdFromName. Next come OrigName
    /// with ProdType, then the converted name with ProdType, then the CheckUnProdLabel result with
    /// ProdType. If all of these fail, a Corp.Product row is inserted and mirrored into
    /// ProductNameQ. Returns 0 when nothing yields an id.
    /// </summary>
    [NonProc]
    public int GetCorpProdIdFromOldName([ClaType(EClaType.String),ParamType(EParamType.Value)] ClaString __CLA_PName__CLA_ID_85, int ityp)
    {
        var PName = new ClaString((string)__CLA_PName__CLA_ID_85);
        int rtnval = 0;
        string sqlb;
        var nm = new ClaString();
        var nnm = new ClaString();
        int tmppc = 0;
        int pt = 0;
        int tmpprod = 0;
        tmppc = 0;
        rtnval = 0;
        pt = ityp;
        if (StringContains(new ClaString("CUT"), new ClaString(RTLProcs.UPPER((string)PName))))
        {
            tmppc = GetCorpProdIdFromName(PName);
            if (tmppc > 0)
            {
                rtnval = tmppc;
            }
        }
        if (rtnval <= 0)
        {
            RTLProcs.CLEAR(GlobalFileDefine.__CLA_CVar_ProductNameQ.__GetRecord());
            GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.OrigName.AssignString(RTLProcs.UPPER(RTLProcs.CLIP((string)PName)));
            GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.ProdType = pt;
            // Keys 5 and 4 match OrigName together with ProdType, so the same name under a
            // different ityp counts as a different product.
            RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ProductNameQ, new int[] { 5, 4 });
            if (RTLProcs.ERRORCODE() != 0)
            {
                nnm.AssignString(ConvertProdString(PName));
                GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.ShowDescr.AssignString(RTLProcs.UPPER(RTLProcs.CLIP((string)nnm)));
                GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.ProdType = pt;
                RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ProductNameQ, new int[] { 2, 4 });
                if (RTLProcs.ERRORCODE() == 0)
                {
                    rtnval = GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.CorpProductId;
                }
                else // brand new product?
                {
                    nm.AssignString(CheckUnProdLabel(nnm, pt));
                    GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.ShowDescr.AssignString(RTLProcs.UPPER(RTLProcs.CLIP((string)nm)));
                    GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.ProdType = pt;
                    RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ProductNameQ, new int[] { 2, 4 });
                    if (RTLProcs.ERRORCODE() == 0)
                    {
                        rtnval = GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.CorpProductId;
                    }
                    else
                    {
                        // The id is read back by label with min(), so when several rows share the
                        // label the lowest CorpProductId is used.
                        sqlb = "insert into Corp.Product (Label,TypeOf,DoNotDelete) values( '" + RTLProcs.CLIP((string)FixStringSQL(nm)) + "' , " + pt.ToString() + ",0)";
                        tmpprod = NonQuery(sqlb);
                        sqlb = "select min(tab.CorpProductId) from Corp.Product tab where tab.Label = '" + RTLProcs.CLIP((string)FixStringSQL(nm)) + "'";
                        tmpprod = QuerySingleValue(sqlb);
                        // With PreQueries set, the row is inserted but no queue entry is made and
                        // the result stays 0, which lets the error log below run when TimerOn is
                        // set.
                        if (tmpprod > 0 && !PreQueries)
                        {
                            GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.CorpProductId = tmpprod;
                            GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.deleted = false;
                            GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.OrigName.AssignString(RTLProcs.UPPER(RTLProcs.CLIP((string)PName)));
                            // globMaxPCode is incremented before use so the new entry takes the
                            // next free code; for example, 57 becomes 58 and the entry gets Pcode
                            // 58.
                            GlobalFileDefine.globMaxPCode = GlobalFileDefine.globMaxPCode + 1;
                            GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.Pcode = GlobalFileDefine.globMaxPCode;
                            GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.ProdType = pt;
                            GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.ShowDescr.AssignString(RTLProcs.UPPER((string)nm));
                            GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.newprod = false;
                            RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_ProductNameQ);
                            if (RTLSupport.StringEqual(RTLProcs.CLIP((string)nm).ToLower(), "liquids")) // need to check unit
                            {
                                CheckCorpConvUnit(tmpprod, 2, 0); // by itself
                            }
                            else
                            {
                                // Maps ProdType to the value passed to CheckCorpConvUnit: 0 gives
                                // 1, 2 gives 9, 3 gives 8, 7 gives 4 and 8 gives 5. Any other
                                // type, including 1, keeps 2.
                                int tp = 2;
                                switch (pt)
                                {
                                    case 0:
                                    {
                                        tp = 1;
                                        break;
                                    }
                                    case 2:
                                    {
                                        tp = 9;
                                        break;
                                    }
                                    case 3:
                                    {
                                        tp = 8;
                                        break;
                                    }
                                    case 7:
                                    {
                                        tp = 4;
                                        break;
                                    }
                                    case 8:
                                    {
                                        tp = 5;
                                        break;
                                    }
                                }
                                // tp set the same as liquids, but you can look it up if it's something else
                                CheckCorpConvUnit(tmpprod, tp, 0); // with base corp unit
                            }
                            // ERRORCODE here reflects the last queue or file operation, whether in
                            // CheckCorpConvUnit or the ADD above. When it is nonzero, the product
                            // row and queue entry exist but the result stays 0 and no join is
                            // added.
                            if (RTLProcs.ERRORCODE() == 0)
                            {
                                AddtoProdJoin(tmpprod, GlobalFileDefine.globMaxPCode);
                                rtnval = tmpprod;
                            }
                        }
                    }
                }
            }
            else
            {
                // Matched on OrigName and ProdType, which is the usual path once a product has
                // been imported under that name.
                rtnval = GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.CorpProductId;
            }
        }
        if (rtnval <= 0 && TimerOn)
        {
            LogError(new ClaString("Error getting prodid for " + (string)PName));
        }
        return rtnval;
    }
    /// <summary>
    /// Maps NaN, magnitudes above 1.7e30 (including infinities) and nonzero magnitudes below
    /// 1.7e-30 to 0, then rounds to 1e-8. For example, 1e-31 gives 0, 2.123456789 gives 2.12345679
    /// and -3 gives -3.
    /// </summary>
    [NonProc]
    public double FixReal(double rvalue)
    {
        double ret = 0;
        if (double.IsNaN(rvalue))
        {
            ret = 0;
        }
        else if ((RTLProcs.ABS(rvalue) > 1.7e+30 || (RTLProcs.ABS(rvalue) < 1.7e-30 && RTLProcs.ABS(rvalue) > 0)))
        {
            ret = 0;
        }
        else
        {
            ret = rvalue;
        }
        ret = (double)RTLProcs.ROUND(ret, .00000001);
        return ret;
    }
    /// <summary>
    /// Returns the factor from the old unit to the product's convention unit, which defaults to 1.
    /// OldUnit maps to a CorpUnitId through UnitQ, or to 0 if that lookup fails. ConvUnitQ, keyed
    /// by the lease's ConvId and pcode, gives NUnit, which CorpUnitQ maps to its base unit when
    /// possible. If the two ids differ, ConvertUnitQ on (ToUnit, FromUnit) supplies ConvertFactor.
    /// The method reads the lsedata buffer, so the lease must already be loaded.
    /// </summary>
    [NonProc]
    public double GetScaleConvention(short pcode, short OldUnit)
    {
        double sconv = 0;
        int oldunit = 0;
        int newunit = 0;
        int prodid = 0;
        // prodid can be -1 when the code is unknown, and that value is still used as a UnitScaleQ
        // key below.
        prodid = GetCorpProdId(pcode);
        LogTimeCum(new ClaString("GetScaleConvention"), true);
        GlobalFileDefine.__CLA_CVar_UnitQ.__CLA_RECORD.uid = OldUnit;
        RTLProcs.GET(GlobalFileDefine.__CLA_CVar_UnitQ, new int[] { 1 });
        if (RTLProcs.ERRORCODE() == 0)
        {
            oldunit = GlobalFileDefine.__CLA_CVar_UnitQ.__CLA_RECORD.CorpUnitId;
        }
        sconv = 1;
        GlobalFileDefine.__CLA_CVar_ConvUnitQ.__CLA_RECORD.convid = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.ConvId;
        GlobalFileDefine.__CLA_CVar_ConvUnitQ.__CLA_RECORD.PCode = pcode;
        RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ConvUnitQ, new int[] { 2, 4 });
        if (RTLProcs.ERRORCODE() == 0)
        {
            newunit = GlobalFileDefine.__CLA_CVar_ConvUnitQ.__CLA_RECORD.NUnit;
            GlobalFileDefine.__CLA_CVar_CorpUnitQ.__CLA_RECORD.CorpUnitId = GlobalFileDefine.__CLA_CVar_ConvUnitQ.__CLA_RECORD.NUnit;
            RTLProcs.GET(GlobalFileDefine.__CLA_CVar_CorpUnitQ, new int[] { 1 });
            if (RTLProcs.ERRORCODE() == 0)
            {
                newunit = GlobalFileDefine.__CLA_CVar_CorpUnitQ.__CLA_RECORD.CorpBaseUnitId;
            }
            // When both resolve to the same unit the factor stays 1 and no conversion lookup is
            // made.
            if (newunit != oldunit)
            {
                GlobalFileDefine.__CLA_CVar_ConvertUnitQ.__CLA_RECORD.ToUnit = newunit;
                GlobalFileDefine.__CLA_CVar_ConvertUnitQ.__CLA_RECORD.FromUnit = oldunit;
                RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ConvertUnitQ, new int[] { 2, 1 });
                if (RTLProcs.ERRORCODE() == 0)
                {
                    sconv = (double)GlobalFileDefine.__CLA_CVar_ConvertUnitQ.__CLA_RECORD.ConvertFactor;
                }
            }
        }
        // Only factors other than 1 are recorded, and only the first factor per case and product
        // is kept; a later different factor for the same pair is not stored.
        if (sconv != 1)
        {
            GlobalFileDefine.__CLA_CVar_UnitScaleQ.__CLA_RECORD.casecaseid = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId;
            GlobalFileDefine.__CLA_CVar_UnitScaleQ.__CLA_RECORD.prodid = prodid;
            RTLProcs.GET(GlobalFileDefine.__CLA_CVar_UnitScaleQ, new int[] { 1, 2 });
            if (RTLProcs.ERRORCODE() != 0)
            {
                // The key fields are assigned again before ADD so the new entry carries them.
                GlobalFileDefine.__CLA_CVar_UnitScaleQ.__CLA_RECORD.casecaseid = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId;
                GlobalFileDefine.__CLA_CVar_UnitScaleQ.__CLA_RECORD.prodid = prodid;
                GlobalFileDefine.__CLA_CVar_UnitScaleQ.__CLA_RECORD.scalefactor = sconv;
                RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_UnitScaleQ);
            }
        }
        LogTimeCum(new ClaString("GetScaleConvention"), false);
        return sconv;
    }
    /// <summary>
    /// True for a Clarion date that can be turned into a calendar date here: after 1 Jan 1900 and
    /// before 1 Jan 2200, the range the link dates are taken from.
    /// </summary>
    [NonProc]
    public bool GoodDate(int date)
    {
        // A zero date returns false because it falls below the lower bound.
        return date > RTLProcs.DATE(1, 1, 1900) && date < RTLProcs.DATE(1, 1, 2200);
    }
}
} // namespace
