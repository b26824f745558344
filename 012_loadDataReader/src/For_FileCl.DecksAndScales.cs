/*
 * Builds flat and manual deck projections and scale adjustments for imported cases by filling the
 * class's ModelProjection, CaseProductProjection and ModelProjSegment tables and several queues.
 * SetFlatDeckProjection picks a ratio product name and unit, then calls SetDeckProj, which adds
 * one projection, its case link and a first segment, all tied by a new GUID model name.
 * AddDeckProjSeg appends further segments to the model whose name SetDeckProj last stored in
 * SaveModelName. SetScaleProjection queues scale factors in scaleq, CheckDupeScale removes
 * matching ones, and SortScales later applies every non-unit factor with SQL updates. Where the
 * current archive equals lsedata's CurArcSeq, entries are repeated under archive -999.
 */
using Clarion;
using System;
using System.Data;
using PRIVARA.PhdSql.Framework.Dal;

namespace loadDataReader;

public partial class For_FileCl : claTableClass
{
    /// <summary>
    /// Must run after scaleq is final, because each entry is applied straight to the database. The
    /// update joins on #QualJoin, so that temp table must already exist in the session par uses.
    /// </summary>
    [NonProc]
    public void SortScales()
    {
        int index = 0;

        par.LogTimeCum(new ClaString("SortScales"), true);
        index = 1;
        int count = RTLProcs.RECORDS(__CLA_CVar_scaleq);
        for (; index <= count; index++)
        {
            RTLProcs.GET(__CLA_CVar_scaleq, index);
            if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE())) break;
            // Entries with a factor of exactly 1 are skipped because multiplying Qi and Qf by 1
            // changes nothing. For example, 0.001 scales both rate columns of every segment
            // matched by that case, product and qualifier sequence.
            if (__CLA_CVar_scaleq.__CLA_RECORD.val != 1d)
            {
                par.NonQuery("update Model.ProjSegment set Qi = Qi * " + __CLA_CVar_scaleq.__CLA_RECORD.val.ToString(RTLSupport.ClaCulture) + ", Qf = qf * " + __CLA_CVar_scaleq.__CLA_RECORD.val.ToString(RTLSupport.ClaCulture) + " from Cases.ProjectionQualifier cpq inner join Cases.ProductProjection cpp on cpp.CaseProjectionQualifierId = cpq.CaseProjectionQualifierId inner join #QualJoin qj on qj.CorpQualifierId = cpq.CorpQualifierId inner join Model.MML_CaseProdModelLink mm on mm.CaseProductProjectionId = cpp.CaseProductProjectionId inner join Model.Projection mp on mp.ModelProjectionId = mm.ModelProjectionId inner join Model.ProjSegment mps on mps.ModelProjectionId = mp.ModelProjectionId where cpq.CaseCaseId = " + __CLA_CVar_scaleq.__CLA_RECORD.caseid.ToString() + " and cpp.ProductId = " + __CLA_CVar_scaleq.__CLA_RECORD.corpprodid.ToString() + " and cpq.CorpQualifierId = qj.CorpQualifierId and qj.ArcSeq = " + __CLA_CVar_scaleq.__CLA_RECORD.qualid.ToString());
            }
        }
        par.LogTimeCum(new ClaString("SortScales"), false);
    }//function

    /// <summary>
    /// Concatenates the product ids held in pif after sorting. For example, ids 12 and 7 sort to 7,
    /// 12 and give "712". An empty pif returns "" without sorting.
    /// </summary>
    [NonProc]
    public string GetBinForm([ParamType(EParamType.cString)][ClaType(EClaType.cString)] ClaString __CLA_junk__CLA_ID_48)
    {
        string binForm;
        int index = 0;

        binForm = "";
        index = 0;
        par.LogTimeCum(new ClaString("GetBinForm"), true);
        if (RTLProcs.RECORDS(__CLA_CVar_pif) > 0)
        {
            /* this ensures that the lowest product code is the first digit*/
            RTLProcs.SORT(__CLA_CVar_pif, new int[] { 1 });
            index = 1;
            int count = RTLProcs.RECORDS(__CLA_CVar_pif);
            // Loop ends early if GET reports an error, so the string only holds entries read
            // before a failure.
            for (; index <= count; index++)
            {
                RTLProcs.GET(__CLA_CVar_pif, index);
                if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE())) break;
                binForm += __CLA_CVar_pif.__CLA_RECORD.prodid.ToString();
            }
        }
        par.LogTimeCum(new ClaString("GetBinForm"), false);
        return binForm;
    }//function

    /// <summary>
    /// Removes a scaleq entry when it has the same case, corporate product and archive and also the
    /// same factor as val. It does nothing when the key is not found or the factor differs.
    /// </summary>
    [NonProc]
    private void CheckDupeScale(int caseid, int pcode, int arc, double val)
    {
        par.LogTimeCum(new ClaString("CheckDupeScale"), true);
        __CLA_CVar_scaleq.__CLA_RECORD.corpprodid = par.GetCorpProdId(pcode);
        __CLA_CVar_scaleq.__CLA_RECORD.caseid = caseid;
        __CLA_CVar_scaleq.__CLA_RECORD.qualid = arc;
        // Looks the entry up by key fields 1, 3 and 2, using the record buffer values set just
        // above.
        RTLProcs.GET(__CLA_CVar_scaleq, 1, 3, 2);
        if (!RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
        {
            if (__CLA_CVar_scaleq.__CLA_RECORD.val == val)
            {
                RTLProcs.DELETE(__CLA_CVar_scaleq);
                // SetScaleProjection adds a second copy under archive -999 when the archive is the
                // current one, so that copy is removed too. Passing -999 stops the recursion after
                // one level.
                if (GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CurArcSeq == arc && arc != -999)
                {
                    CheckDupeScale(caseid, pcode, -999, val);
                }
            }
        }
        par.LogTimeCum(new ClaString("CheckDupeScale"), false);
    }//function

    /// <summary>
    /// Appends a segment to the model last named in SaveModelName by SetDeckProj. If no model name
    /// is saved, nothing is added.
    /// </summary>
    [NonProc]
    public void AddDeckProjSeg(double val, int timelen)
    {
        DataRow row;
        long segmentLength = 0L;

        // A length of zero or less becomes 720, and values above 31535000000 are clamped to that
        // maximum.
        segmentLength = timelen;
        if (segmentLength <= 0)
        {
            segmentLength = 720;
        }
        if (segmentLength > 31535000000L)
        {
            segmentLength = 31535000000L;
        }
        if (RTLSupport.StringNotEqual(SaveModelName, ""))
        {
            // SaveSegment is raised before use, so each appended segment gets the next sequence
            // number after the previous one.
            SaveSegment++;
            row = ModelProjSegment.NewRow();
            row[0] = ModelNum;
            row[1] = SaveSegment;
            row[2] = RTLSupport.CastClaStringToObject(SaveModelName);
            row[3] = 10;
            row[4] = segmentLength;
            // The same value goes into both rate columns, which gives a flat segment.
            row[5] = val;
            row[6] = val;
            row[7] = 0;
            row[8] = 0;
            row[9] = 0;
            row[10] = 0;
            row[11] = 0;
            ModelProjSegment.Rows.Add(row);
            // ModelNum is shared with SetDeckProj as the row key, so it goes up once per segment
            // row from either method.
            ModelNum++;
        }
    }//function

    /// <summary>
    /// Returns the ratio product label it used, or "" when no flat projection was made. Possible
    /// reasons for "" are an unknown product, a StreamSwitch[3] value other than 1, or hasflat
    /// being set.
    /// </summary>
    [NonProc]
    public ClaString SetFlatDeckProjection(int pcode, double val, int lseid, int inarc, bool hasflat, string lastoper)
    {
        ClaString result = new ClaString();
        int corpProdId = 0;
        int flatPcode = 0;
        int convUnit = 0;
        ClaString productName = new ClaString();
        ClaString arcLabel = new ClaString();
        int arcSeq = 0;
        bool flatNgl = false;
        bool flatYield = false;
        int denomProd = 0;
        ClaString formString = new ClaString();
        ClaString denomName = new ClaString();
        int histBasis = 0;
        int formIndex = 0;

        // Loads lsedata for the current For_File lease, since MajorPhase, CaseCaseId and CurArcSeq
        // are read from it below.
        par.GetLseData(GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.LSE_ID);
        result.AssignString("");
        convUnit = 0;
        corpProdId = 0;
        flatNgl = false;
        flatYield = false;
        denomProd = 1;
        productName.AssignString(GetProductName(pcode));
        if (RTLSupport.StringEqual(RTLProcs.UPPER(productName), "UNKNOWN"))
        {
            return new ClaString(result);
        }
        // Only this branch sets result, so with any other StreamSwitch[3] value the method returns
        // "" and creates nothing.
        if (GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.StreamSwitch[3] == 1)
        {
            /* if any time steps are in gas rates then switch oil to gas, otherwise it's by month/day*/
            formIndex = 0;
            // Scans at most 100 NumForG entries and stops at the first whose ValueType is 0, which
            // marks the end of the used entries.
            for (; ; )
            {
                if (formIndex > 99)
                    break;
                if (__CLA_CVar_NumForG[formIndex].ValueType == 0)
                {
                    break;
                }
                if (__CLA_CVar_NumForG[formIndex].PCode == 2 && __CLA_CVar_NumForG[formIndex].Action == 0 && __CLA_CVar_NumForG[formIndex].ValueType == 2)
                {
                    denomProd = 2;
                    break;
                }
                formIndex++;
            }
            // Upper-case names are changed to mixed case because productName is built into the
            // result label and the form string.
            if (RTLSupport.StringEqual(productName, "GAS"))
            {
                productName.AssignString("Gas");
                denomProd = 2;
            }
            if (RTLSupport.StringEqual(productName, "OIL"))
            {
                productName.AssignString("Oil");
            }
            if (RTLSupport.StringEqual(productName, "WATER"))
            {
                productName.AssignString("Water");
            }
            if (RTLSupport.StringEqual(productName, "CONDENSATE"))
            {
                productName.AssignString("Condensate");
            }
            if (RTLSupport.StringEqual(productName, "NGL"))
            {
                flatNgl = true;
            }
            // Picks the label by pcode. 2 gives "Yield", 1 gives "GOR", and 3 gives "WGR" or "WOR"
            // depending on MajorPhase. Any other pcode gets "_OR" or "_Yield" added to its name,
            // based on denomProd. For example, NGL with denomProd 1 gives "NGL_Yield".
            if (pcode == 2 /*oil*/)
            {
                result.AssignString("Yield");
                flatYield = true;
            }
            else if (pcode == 1 /*gas*/)
            {
                result.AssignString("GOR");
                denomProd = 2;
            }
            else if (pcode == 3 /*water*/)
            {
                if (GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.MajorPhase == 1)
                {
                    result.AssignString("WGR");
                }
                else
                {
                    result.AssignString("WOR");
                    denomProd = 2;
                }
            }
            else if (denomProd == 2)
            {
                result.AssignString(productName + "_OR");
            }
            else
            {
                result.AssignString(productName + "_Yield");
            }
            // The default unit is 8. The switch overrides it per pcode, and daily streams
            // (StreamSwitch[7]) move every product except gas to 44.
            convUnit = 8;
            switch (pcode)
            {
                case 2:
                    {
                        convUnit = 8;
                        break;
                    }
                case 1:
                    {
                        convUnit = 7;
                        break;
                    }
                case 3:
                    {
                        if (GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.MajorPhase == 1)
                        {
                            convUnit = 23;
                        }
                        else
                        {
                            convUnit = 18;
                        }
                        break;
                    }
            }
            if (GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.StreamSwitch[7] == 1 /*daily*/ && pcode != 1 /*gas*/)
            {
                convUnit = 44;
            }
        }
        // When hasflat is set, no projection is built. The error is logged only once, because
        // FlatProjError stays set, and result is cleared so the method returns "".
        if (hasflat && RTLSupport.StringNotEqual(result, ""))
        {
            if (!FlatProjError)
            {
                // The archive number is used as the label unless ArcQueue has an entry for it with
                // a label.
                arcLabel.AssignString(inarc.ToString());
                GlobalFileDefine.__CLA_CVar_ArcQueue.__CLA_RECORD.ArcId = inarc;
                RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ArcQueue, new int[] { 2 });
                if (!RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
                {
                    arcLabel.AssignString(GlobalFileDefine.__CLA_CVar_ArcQueue.__CLA_RECORD.label);
                }
                FlatProjError = true;
                par.LogError(GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.LSE_ID, new ClaString("Error parsing formula to create flat projection of " + result + " in archive " + arcLabel + " for product " + productName + Environment.NewLine + "Check the " + result + " projection value by hand for all imported cases."));
            }
            result.AssignString("");
        }
        if (RTLSupport.StringNotEqual(result, ""))
        {
            corpProdId = par.GetCorpProdIdFromOldName(result, 3);
            // Reads Pcode from ProductNameQ's current record buffer, so it depends on what that
            // buffer holds after the lookup just above.
            flatPcode = GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.Pcode;
            par.CheckCorpConvUnit(corpProdId, convUnit, GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId);
            // FlatProdQ gets an entry only for the lease's current archive.
            if (GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.ArcSeq == GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CurArcSeq)
            {
                GlobalFileDefine.__CLA_CVar_FlatProdQ.__CLA_RECORD.caseid = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId;
                GlobalFileDefine.__CLA_CVar_FlatProdQ.__CLA_RECORD.CorpProdId = corpProdId;
                GlobalFileDefine.__CLA_CVar_FlatProdQ.__CLA_RECORD.DProd = denomProd;
                GlobalFileDefine.__CLA_CVar_FlatProdQ.__CLA_RECORD.NUnit = (short)par.GetCorpUnitId(GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.UnitsN, false);
                RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_FlatProdQ);
            }
            // A zero id from the lookup is kept out of pif and ProdsInForm, so it cannot enter
            // GetBinForm's string.
            if (corpProdId > 0)
            {
                __CLA_CVar_pif.__CLA_RECORD.prodid = corpProdId;
                RTLProcs.ADD(__CLA_CVar_pif);
                ProdsInForm += corpProdId.ToString();
            }
            // The denominator name follows denomProd: 1 gives "gas", 2 gives "oil". So an oil
            // yield is recorded as "Oil / gas".
            if (denomProd == 1)
            {
                denomName.AssignString("gas");
            }
            else
            {
                denomName.AssignString("oil");
            }
            arcSeq = inarc;
            formString.AssignString(productName + " / " + denomName);
            __CLA_CVar_ProdFormQ.__CLA_RECORD.lseid = lseid;
            __CLA_CVar_ProdFormQ.__CLA_RECORD.arcid = arcSeq;
            __CLA_CVar_ProdFormQ.__CLA_RECORD.CorpProductId = corpProdId;
            __CLA_CVar_ProdFormQ.__CLA_RECORD.formstr.AssignString(RTLProcs.CLIP(formString));
            RTLProcs.ADD(__CLA_CVar_ProdFormQ);
            // The history basis is 2 unless TypeHist is 6, in which case it is 1.
            histBasis = 2;
            if (GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.TypeHist == 6)
            {
                histBasis = 1;
            }
            // lm 1 and firstlen -1 make SetDeckProj use its default first segment length of 2400.
            SetDeckProj(GlobalFileDefine.AsOfDate, flatPcode, val, lseid, arcSeq, 1, -1, flatNgl, flatYield, histBasis);
            // Reloads lsedata for lseid before the CurArcSeq check, so the check uses that lease's
            // data rather than what was loaded at entry.
            par.GetLseData(lseid);
            if (GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CurArcSeq == arcSeq)
            {
                arcSeq = -999;
                SetDeckProj(GlobalFileDefine.AsOfDate, flatPcode, val, lseid, arcSeq, 1, -1, flatNgl, flatYield, histBasis);
            }
        }
        return new ClaString(result);
    }//function

    /// <summary>
    /// Creates a manual flat projection with a single first segment. The link date is whichever is
    /// earlier: indate or 1 January of lsedata's sopyear. For example, an indate in 2021 with
    /// sopyear 2019 links at 1 January 2019. If sopyear is zero or less, indate is used.
    /// </summary>
    [NonProc]
    public void SetDeckProj(int indate, int flatpcode, double val, int lseid, int arcseq, int lm, int firstlen, bool flatngl, bool flatyld, int histbasis)
    {
        DataRow row;
        int linkDate = 0;
        ClaString modelName = new ClaString();
        long segmentLength = 0L;
        int lmValue = 0;
        int sopDate = 0;

        par.LogTimeCum(new ClaString("SetDeckProj"), true);
        linkDate = indate;
        if (GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.sopyear > 0)
        {
            sopDate = RTLProcs.DATE(1, 1, GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.sopyear);
        }
        else
        {
            sopDate = linkDate;
        }
        if (sopDate < linkDate)
        {
            linkDate = sopDate;
        }
        // Flat NGL or yield products are also recorded through SetFlattQ, even when nothing is
        // added below.
        if (flatngl || flatyld)
        {
            SetFlattQ(arcseq, flatpcode, lseid);
        }
        lmValue = lm;
        segmentLength = firstlen;
        // A firstlen of zero or less falls back to a 2400-long first segment.
        if (segmentLength <= 0)
        {
            segmentLength = 2400;
            lmValue = lm;
        }
        // A flatpcode of zero or less creates no rows; only the log calls run.
        if (flatpcode > 0)
        {
            par.Count4 = par.Count4 + 1;
            RTLProcs.CLEAR(__CLA_CVar_CaseProductQueue.__GetRecord());
            __CLA_CVar_CaseProductQueue.__CLA_RECORD.lse_id = lseid;
            __CLA_CVar_CaseProductQueue.__CLA_RECORD.Pcode = flatpcode;
            __CLA_CVar_CaseProductQueue.__CLA_RECORD.ArcSeq = arcseq;
            __CLA_CVar_CaseProductQueue.__CLA_RECORD.ProjBasis = 1;
            __CLA_CVar_CaseProductQueue.__CLA_RECORD.HistBasis = histbasis;
            RTLProcs.ADD(__CLA_CVar_CaseProductQueue);
            // Rows are created only if the CaseProductQueue ADD succeeded. A zero val also creates
            // no rows, although the queue entry stays.
            if (!RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
            {
                if (val != 0d)
                {
                    /*MANUAL DECK PROJECTION*/
                    row = ModelProjection.NewRow();
                    row[0] = lseid;
                    row[1] = flatpcode;
                    row[2] = arcseq;
                    // A new GUID serves as the model name that ties together the projection, case
                    // link and segment rows added here.
                    modelName.AssignString(System.Guid.NewGuid().ToString());
                    row[3] = RTLSupport.CastClaStringToObject(modelName);
                    row[4] = -1;
                    // An indate of -2 asks GetLinkDate for the "MajSeg1" variant. Every other date
                    // passes an empty name.
                    if (indate == -2)
                    {
                        row[5] = par.GetLinkDate(lseid, linkDate, 0.0, new ClaString("MajSeg1"));
                    }
                    else
                    {
                        row[5] = par.GetLinkDate(lseid, linkDate, 0.0, new ClaString(""));
                    }
                    row[6] = 0;
                    row[7] = 0;
                    ModelProjection.Rows.Add(row);
                    row = CaseProductProjection.NewRow();
                    row[0] = lseid;
                    row[1] = flatpcode;
                    row[2] = arcseq;
                    row[3] = RTLSupport.CastClaStringToObject(modelName);
                    row[4] = 0;
                    row[5] = 0;
                    row[6] = 0;
                    row[7] = lmValue;
                    CaseProductProjection.Rows.Add(row);
                    // Stored so that later AddDeckProjSeg calls attach segments to this model.
                    SaveModelName.AssignString(modelName);
                    row = ModelProjSegment.NewRow();
                    row[0] = ModelNum;
                    // The first segment is numbered 0; segments appended later take their numbers
                    // from SaveSegment.
                    row[1] = 0;
                    row[2] = RTLSupport.CastClaStringToObject(modelName);
                    row[3] = 10;
                    row[4] = segmentLength;
                    row[5] = par.FixReal(val);
                    row[6] = par.FixReal(val);
                    row[7] = 0;
                    row[8] = 0;
                    row[9] = 0;
                    row[10] = 0;
                    row[11] = 0;
                    ModelProjSegment.Rows.Add(row);
                    ModelNum++;
                }
            }
        }
        par.LogTimeCum(new ClaString("SetDeckProj"), false);
    }//function

    /// <summary>
    /// Queues a scale factor for the current case and archive. The factor is chosen by scaleop
    /// times scalefact: products 1 and 6 give 0.001, and 2 and 3 give 1000. For example, scaleop 2
    /// with scalefact 3 gives 6, so 0.001.
    /// </summary>
    [NonProc]
    public void SetScaleProjection(int pcode, int scaleop, int scalefact)
    {
        int scaleCode = 0;

        scaleCode = scaleop * scalefact;
        // CLEAR zeroes corpprodid and val. If no product branch or scale case below matches, those
        // stay 0 and the guard at the end skips the ADD.
        RTLProcs.CLEAR(__CLA_CVar_scaleq.__GetRecord());
        __CLA_CVar_scaleq.__CLA_RECORD.caseid = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId;
        __CLA_CVar_scaleq.__CLA_RECORD.qualid = GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.ArcSeq;
        // Only pcodes 1, 2 and 21 with TypeCurve 6 get a product. Pcode 21 also needs
        // nglyieldcorpprod to be greater than zero.
        if (pcode == 1 && GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.TypeCurve == 6)
        {
            __CLA_CVar_scaleq.__CLA_RECORD.corpprodid = 7;
        }
        else if (pcode == 2 && GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.TypeCurve == 6)
        {
            __CLA_CVar_scaleq.__CLA_RECORD.corpprodid = 8;
        }
        else if (pcode == 21 && GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.TypeCurve == 6 && nglyieldcorpprod > 0)
        {
            __CLA_CVar_scaleq.__CLA_RECORD.corpprodid = nglyieldcorpprod;
        }
        switch (scaleCode)
        {
            case 1:
                {
                    __CLA_CVar_scaleq.__CLA_RECORD.val = 0.001;
                    break;
                }
            case 2:
                {
                    __CLA_CVar_scaleq.__CLA_RECORD.val = 1000.0;
                    break;
                }
            case 3:
                {
                    __CLA_CVar_scaleq.__CLA_RECORD.val = 1000.0;
                    break;
                }
            case 6:
                {
                    __CLA_CVar_scaleq.__CLA_RECORD.val = 0.001;
                    break;
                }
        }
        if (__CLA_CVar_scaleq.__CLA_RECORD.corpprodid > 0 && scaleCode > 0 && __CLA_CVar_scaleq.__CLA_RECORD.val != 0d)
        {
            RTLProcs.ADD(__CLA_CVar_scaleq);
            // For the current archive, a second copy is added under qualid -999. CheckDupeScale
            // removes that copy as well.
            if (GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CurArcSeq == GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.ArcSeq)
            {
                __CLA_CVar_scaleq.__CLA_RECORD.qualid = -999;
                RTLProcs.ADD(__CLA_CVar_scaleq);
            }
        }
    }//function
}//class
