/*
 * Turns one record of the shared For_File buffer into projection rows in two DataTables, and adds
 * helpers for phase configurations and expression evaluation. DoSegments reads the current
 * record's curve type, rates, cumulatives, declines and segment dates, and walks up to ten
 * segments. Each segment is passed to the validator that matches its curve type and becomes a row
 * in ModelProjSegment. One summary row then goes to CaseProductProjection. Segment timing is
 * chained through the local DateTemp, so segments must be processed in index order. NumForG packs
 * six fields into a 19-byte group, and pif is a queue whose record is a __CLA_QGrp_pif.
 */
#pragma warning disable 1591
// Clarion.Net Procedure Inplementation
// Generated 10/4/2018 10:23:38 AM : For_File

using System;
using System.Collections.Generic;
using System.Linq;
using EcoIface;
using System.Data;

using Clarion;
using PRIVARA.Constants;

namespace loadDataReader
{
    public partial class For_FileCl : claTableClass
    {
    #region [Generated] Class

    #region [Generated]: NumForG
    
    [Clarion.NotTypeOnly]
    [Clarion.ArrDims(100)]
    [Clarion.ClassType(Clarion.EClassType.Class)]
    [Clarion.ClaGroupOffset(0)]
    [Clarion.ClaGroupSize(19)]
    public partial class NumForG : CGroup, IClaClass
    {
        // [Static]
        public static String[] __CLA____FldNames = new String[] {"ValueType","PCode","ProdValType","Action","ValueReal","DATEVAL"};
        /// <summary>
        /// Per-type table of external field names, shared by every NumForG instance; it starts
        /// empty.
        /// </summary>
        public static System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();
    
        #region Class Members
        /// <summary>
        /// Byte offset 0 in the group. Together the offsets make a packed layout of 1+4+1+1+8+4 =
        /// 19 bytes, which matches ClaGroupSize(19); Store, Retrieve and GetSize must keep this
        /// order and these widths.
        /// </summary>
        [Clarion.ClaOffset(1)]
        [Clarion.ClaGroupOffset(0)]
        public byte ValueType;
        [Clarion.ClaGroupOffset(1)]
        [Clarion.ClaOffset(2)]
        public int PCode;
        /// <summary>
        /// PCode takes offsets 1 to 4, so ProdValType starts at 5.
        /// </summary>
        [Clarion.ClaGroupOffset(5)]
        [Clarion.ClaOffset(3)]
        public byte ProdValType;
        [Clarion.ClaOffset(4)]
        [Clarion.ClaGroupOffset(6)]
        public byte Action;
        /// <summary>
        /// ValueReal takes offsets 7 to 14, so DATEVAL starts at 15.
        /// </summary>
        [Clarion.ClaOffset(5)]
        [Clarion.ClaGroupOffset(7)]
        public double ValueReal;
        [Clarion.ClaGroupOffset(15)]
        [Clarion.ClaOffset(6)]
        public int DATEVAL;
        #endregion
        #region class constructors

        public NumForG(String pre) :
            base(pre)
        {
            // Every constructor ends by zeroing all six fields through __CLA___ClaInit, so a new
            // group starts empty whatever the base constructor did.
            this.__CLA___ClaInit();
        }
    
        public NumForG(String pre, ref uint offset, int sz) :
            base(pre, ref offset, sz)
        {
            this.__CLA___ClaInit();
        }
        public NumForG()
            : base()
        {
            this.__CLA___ClaInit();
        }

        /// <summary>
        /// Sets each field to zero in layout order while adding each field's width to a running
        /// offset that starts at m_offset.
        /// </summary>
        private void __CLA___ClaInit()
        {
            uint __CLA___offset = m_offset;
            this.ValueType = 0;
            __CLA___offset = __CLA___offset + 1;
            this.PCode = 0;
            __CLA___offset = __CLA___offset + 4;
            this.ProdValType = 0;
            __CLA___offset = __CLA___offset + 1;
            this.Action = 0;
            __CLA___offset = __CLA___offset + 1;
            this.ValueReal = 0;
            __CLA___offset = __CLA___offset + 8;
            this.DATEVAL = 0;
            __CLA___offset = __CLA___offset + 4;
          
        }
        #endregion class constructors
    
        #region class methods
        /// <summary>
        /// Defers to the base clone and casts the result back to NumForG, so callers get the
        /// derived type.
        /// </summary>
        public override CGroup __CLA____Clone()
        {
            NumForG __CLARET = (NumForG) base.__CLA____Clone();
            return __CLARET;
        }
        /// <summary>
        /// Runs the base copy first, then copies the six fields one by one; grpFrom must be a
        /// NumForG or the cast throws InvalidCastException.
        /// </summary>
        public override void ___CLA_CopyFrom(object grpFrom)
        {
            NumForG grp = (NumForG) grpFrom;
            base.___CLA_CopyFrom(grpFrom);
            this.ValueType = grp.ValueType;
            this.PCode = grp.PCode;
            this.ProdValType = grp.ProdValType;
            this.Action = grp.Action;
            this.ValueReal = grp.ValueReal;
            this.DATEVAL = grp.DATEVAL;
        }
    
        /// <summary>
        /// Writes the fields into the buffer starting at the given offset and returns the offset
        /// just past them. For example, a start of 0 returns 19, and a start of 19 (the next array
        /// element) returns 38.
        /// </summary>
        public int __CLA____Store(CGroupBuffer __buf, int __CLA___offset)
        {
            __buf.SetSystem_Byte(this.ValueType, __CLA___offset);
            __CLA___offset = __CLA___offset + 1;
            __buf.SetSystem_Int32(this.PCode, __CLA___offset);
            __CLA___offset = __CLA___offset + 4;
            __buf.SetSystem_Byte(this.ProdValType, __CLA___offset);
            __CLA___offset = __CLA___offset + 1;
            __buf.SetSystem_Byte(this.Action, __CLA___offset);
            __CLA___offset = __CLA___offset + 1;
            __buf.SetSystem_Double(this.ValueReal, __CLA___offset);
            __CLA___offset = __CLA___offset + 8;
            __buf.SetSystem_Int32(this.DATEVAL, __CLA___offset);
            __CLA___offset = __CLA___offset + 4;
         
            return __CLA___offset;
        }
    
        /// <summary>
        /// Mirror of __CLA____Store: reads the same fields in the same order and widths, then
        /// raises OnPropertyChanged so bound views refresh after the whole group is loaded.
        /// </summary>
        public int __CLA____Retrieve(CGroupBuffer __buf, int __CLA___offset)
        {
            __buf.GetSystem_Byte(ref this.ValueType, __CLA___offset);
            __CLA___offset = __CLA___offset + 1;
            __buf.GetSystem_Int32(ref this.PCode, __CLA___offset);
            __CLA___offset = __CLA___offset + 4;
            __buf.GetSystem_Byte(ref this.ProdValType, __CLA___offset);
            __CLA___offset = __CLA___offset + 1;
            __buf.GetSystem_Byte(ref this.Action, __CLA___offset);
            __CLA___offset = __CLA___offset + 1;
            __buf.GetSystem_Double(ref this.ValueReal, __CLA___offset);
            __CLA___offset = __CLA___offset + 8;
            __buf.GetSystem_Int32(ref this.DATEVAL, __CLA___offset);
            __CLA___offset = __CLA___offset + 4;
            base.OnPropertyChanged();
            return __CLA___offset;
        }
    
        /// <summary>
        /// Adds up the field widths to get 19, the same total that Store and Retrieve advance by.
        /// </summary>
        public override int __CLA___GetSize()
        {
            Int32 __CLA___retval = 0;
            __CLA___retval = __CLA___retval + 1;
            __CLA___retval = __CLA___retval + 4;
            __CLA___retval = __CLA___retval + 1;
            __CLA___retval = __CLA___retval + 1;
            __CLA___retval = __CLA___retval + 8;
            __CLA___retval = __CLA___retval + 4;
            return __CLA___retval;
        }
    
        /// <summary>
        /// Whole-group store and retrieve always start at buffer offset 0.
        /// </summary>
        public override void __CLA___Store(CGroupBuffer __buf)
        {
            this.__CLA____Store(__buf, 0);
        }
    
        public override void __CLA___Retrieve(CGroupBuffer __buf)
        {
            this.__CLA____Retrieve(__buf, 0);
        }
    
        #endregion class methods
    
        #region IClaClass members
        /// <summary>
        /// Explicit interface version; it calls only the base copy and skips the field-by-field
        /// copy in ___CLA_CopyFrom.
        /// </summary>
        void IClaClass.__CLA_CopyFrom(object grpFrom)
        {
            base.__CLA_CopyFrom(grpFrom);
        }
        #endregion IClaClass members
        }
    // end NumForG

    #endregion [Generated]: NumForG

    #region [Generated]: pif

    [Clarion.ClaGroupOffset(0)]
    [Clarion.ClaGroupSize(4)]
    [Clarion.NotTypeOnly]
    [Clarion.ClassType(Clarion.EClassType.Queue)]
    public partial class pif : CQueue, IEnumerable<pif.__CLA_QGrp_pif>
    {
        // [Static]
        public new static String[] __CLA____FldNames = new String[] {};
        /// <summary>
        /// Empty field-name table: this queue declares no fields of its own, and its data lives in
        /// the record object.
        /// </summary>
        public new static System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();
    
        #region class constructors

        public pif()
            : base()
        {
            this.__CLA___ClaInit();
    
        }

        private void __CLA___ClaInit()
        {
            // Gives the queue its record buffer; __CLA_RECORD and __CLA_CopyFrom both depend on
            // m_rec being set here.
            this.m_rec = new __CLA_QGrp_pif((String)null);
       }
        #endregion class constructors
    
        #region class methods
        /// <summary>
        /// Typed view of m_rec, so callers can reach record fields without casting.
        /// </summary>
        public new __CLA_QGrp_pif __CLA_RECORD { get { return (__CLA_QGrp_pif)m_rec;}}
    
        /// <summary>
        /// Copies the base queue state, then copies the other queue's record into this one through
        /// the record's IClaClass copy.
        /// </summary>
        public override void __CLA_CopyFrom(object grpFrom)
        {
            pif grp = (pif) grpFrom;
            base.__CLA_CopyFrom(grpFrom);
            ((IClaClass)m_rec).__CLA_CopyFrom(grp.m_rec);
        }
        #endregion class methods
    
        #region CDataBindingSupport members
        
        /// <summary>
        /// Builds data-binding property descriptors from the given type through the runtime helper.
        /// </summary>
        public override System.ComponentModel.PropertyDescriptorCollection  __CLA___GetTypeProperties(System.Type tp) 
        { 
            return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
        } 
        #endregion CDataBindingSupport members
    
        #region IEnumerable<> Members
        /// <summary>
        /// Wraps the untyped base enumerator so foreach yields __CLA_QGrp_pif records.
        /// </summary>
        public new virtual IEnumerator<__CLA_QGrp_pif> GetEnumerator() 
        {
            return RTLSupport.GetTypedEnumerator<__CLA_QGrp_pif>(base.GetEnumerator());
        }
        #endregion IEnumerable<> Members
    }
    // end pif
    #endregion [Generated]: pif

    #endregion [Generated] Class

        #region [Generated] Functions
        #region [Function]: DoSegments
        [NonProc]
        public void DoSegments(int ModelNum, [Clarion.ParamType(EParamType.Value)][Clarion.ClaType(EClaType.CString)]ClaString Modelname, int ArcSeq)
        {
          // Local copy of the model name; it is written into every segment row and the summary
          // row.
          ClaString modname = new ClaString((String)Modelname, false)
;
          int segIdx = 0;
          DataRow drow;
          bool NewFormatProj = false;
          double qi = 0;
          double qf = 0;
          double decl = 0;
          double decm = 0;
          double qtybeg = 0;
          long AdjustSec = 0;
          double cbeg = 0;
          double cend = 0;
          double b = 0;
          DateTime DateBeg;
          DateTime DateEnd;
          DateTime DateTemp;
          ClaString msg = new ClaString();
          ClaString errmsg = new ClaString();
          ClaString errproduct = new ClaString();
          ClaString errarchive = new ClaString();
          // Starts the cumulative timer for this method; it is closed at the end of the method.
          par.LogTimeCum("DoSegments", true);
          // Curve types 6 and 8 produce no rows in either table.
          if ((GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.TypeCurve == 6) || (GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.TypeCurve == 8))
          {
            return ;
          }
          int majorPhase = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.MajorPhase;
          double ConvFactor = 1;
          // Product codes 9, 10 and 34, and the code in nglyieldpcode, go through a
          // unit-conversion lookup in ConvUnitQ keyed on the conversion id and the product code.
          if (((GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.ProductCode == 9) || (GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.ProductCode == 10) || (GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.ProductCode == 34) || (GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.ProductCode == this.nglyieldpcode)))
          {
            GlobalFileDefine.__CLA_CVar_ConvUnitQ.__CLA_RECORD.convid = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.ConvId;
            GlobalFileDefine.__CLA_CVar_ConvUnitQ.__CLA_RECORD.PCode = GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.ProductCode;
            RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ConvUnitQ, 2, 4);
            // A nonzero ERRORCODE after GET means no matching conversion entry, so the factor
            // stays 1.
            if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
            {
              ConvFactor = 1;
            }
            else
            {
              // When the file's denominator and numerator units map to the same corporate unit ids
              // as the conversion entry, no scaling is needed.
              if (((par.GetCorpUnitId(GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.UnitsD, false) == GlobalFileDefine.__CLA_CVar_ConvUnitQ.__CLA_RECORD.DUnit) && (par.GetCorpUnitId(GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.UnitsN, false) == GlobalFileDefine.__CLA_CVar_ConvUnitQ.__CLA_RECORD.NUnit)))
              {
                
                ConvFactor = 1;
                
              }
              else
              {
                
                double convScaleD = GetScale(GlobalFileDefine.__CLA_CVar_ConvUnitQ.__CLA_RECORD.DUnit, true);
                double convScaleN = GetScale(GlobalFileDefine.__CLA_CVar_ConvUnitQ.__CLA_RECORD.NUnit, true);
                double fileScaleD = GetScale(GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.UnitsD, false);
                double fileScaleN = GetScale(GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.UnitsN, false);
                // Ratio of the denominator scales times the inverse ratio of the numerator scales.
                // For example, convScaleD 1000 and fileScaleD 1 with equal numerator scales give
                // 1000.
                ConvFactor = ((convScaleD / fileScaleD) * (fileScaleN / convScaleN));
                if (ConvFactor != 1)
                {
                  
                  // Any factor other than 1 is passed to CheckDupeScale with the case, product,
                  // archive and factor.
                  CheckDupeScale(GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId, GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.ProductCode, GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.ArcSeq, ConvFactor);
                }
              }
              
              
            }
            
            
          }
          ConvFactor = 1
;
          // Index 3 + 6 = 9 of StreamSwitch is the starting value for the summary row's streamcost
          // column; the cumulative curve types may later override it.
          int streamcost = GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.StreamSwitch[3 + 6]
;
          DateTemp = new DateTime(2018,1,1);
          double MinSecondTime = 0;
          // Segment indexes run 0 to 9, so at most ten segment rows are added per call.
          for (segIdx = 0
            ; segIdx <= 9
            ; segIdx++)
          {
            // These first two tests look only at index 0, so when either holds, every iteration
            // continues and no segment rows are written. Types 3 and 0 need a first segment date
            // on or after the RTLProcs.DATE cutoff.
            if (((GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.TypeCurve == 3) || (GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.TypeCurve == 0)) && (GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.SEGMENTDATE[0] < RTLProcs.DATE(1, 1, 1900)))
            {
              continue;
            }
            else if (((GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.TypeCurve == 2) || (GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.TypeCurve == 10) || (GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.TypeCurve == 9)) && ((GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.BegCum[0] <= 0) && (GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.EndCum[0] <= 0)))
            {
              continue;
            }
            else if ((GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.SEGMENTDATE[segIdx] <= 0) && (GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.SEGMENTEND[segIdx] <= 0) && !(GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.Q_Beg[segIdx] > 0) && !(GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.Q_End[segIdx] > 0))
            {
              
              break;
            }
            
            // Only segment 0 seeds the running start date from its own SEGMENTDATE. Later segments
            // inherit DateTemp from the previous iteration.
            if (((segIdx == 0) && (par.GoodDate(GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.SEGMENTDATE[0]))))
            {
              DateTemp = new DateTime(RTLProcs.YEAR(GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.SEGMENTDATE[0]), RTLProcs.MONTH(GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.SEGMENTDATE[0]), RTLProcs.DAY(GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.SEGMENTDATE[0]))
;
            }
            
            drow = ModelProjSegment.NewRow();
            drow[0] = ModelNum;
            drow[1] = segIdx;
            drow[2] = RTLProcs.CLIP(modname);
            // Columns 0 to 3 identify the row: model number, zero-based segment index, trimmed
            // model name and the projection type mapped from TypeCurve.
            drow[3] = getProjType(GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.TypeCurve);
            
            AdjustSec = 0;
            if (GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.TypeCurve == 0)
            {
              // For type 0 the percent decline D becomes -ln(1 - D/100). For example, D = 10 gives
              // about 0.10536. At 100 or more the logarithm's argument would be zero or negative,
              // so the fixed 27.6 is used instead.
              if (GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.Decline[segIdx] >= 100)
              {
                decl = 27.6;
              }
              else
              {
                decl = checked((double)(par.FixReal((double)-1 * RTLProcs.LOGE(1 - (GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.Decline[segIdx] / 100)))));
              }
              
              if (GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.DeclMin[segIdx] >= 100)
              {
                decm = 27.6;
              }
              else
              {
                decm = checked((double)(par.FixReal((double)-1 * RTLProcs.LOGE(1 - (GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.DeclMin[segIdx] / 100)))));
              }
              
            }
            else
            {
              // Curve types other than 0 pass the stored decline and minimum decline through
              // FixReal unchanged.
              decl = checked((double)(par.FixReal(GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.Decline[segIdx])));
              decm = checked((double)(par.FixReal(GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.DeclMin[segIdx])));
            }
            
            checked
            {
              // Start and end rates are scaled by ConvFactor. The b factor goes through FixBfactor
              // before FixReal.
              qi = par.FixReal(GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.Q_Beg[segIdx]) * ConvFactor;
              qf = par.FixReal(GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.Q_End[segIdx]) * ConvFactor;
              b = par.FixReal(FixBfactor(GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.N_Factor[segIdx]));
              cbeg = par.FixReal(GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.BegCum[segIdx]);
              cend = par.FixReal(GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.EndCum[segIdx]);
              // Without a valid segment end date, the end defaults to one day after the running
              // start.
              if (par.GoodDate(GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.SEGMENTEND[segIdx]))
              {
                DateEnd = new DateTime(RTLProcs.YEAR(GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.SEGMENTEND[segIdx]), RTLProcs.MONTH(GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.SEGMENTEND[segIdx]), RTLProcs.DAY(GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.SEGMENTEND[segIdx]))
;
              }
              else
              {
                DateEnd = DateTemp.AddDays(1);
              }
            }
            
            AdjustSec = -1;
            if ((par.GoodDate(GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.SEGMENTEND[segIdx])) && (par.GoodDate(GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.SEGMENTDATE[segIdx])))
            {
              
              // With both dates valid, the day count is the difference of the two date serials.
              // Otherwise it is the whole-day gap between DateEnd and the running start.
              qtybeg = GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.SEGMENTEND[segIdx] - GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.SEGMENTDATE[segIdx];
            }
            else
            {
              qtybeg = (DateEnd.Date - DateTemp.Date).Days;
            }
            
            checked
            {
              // The duration in seconds counts the end day, so 30 days gives (30 + 1) × 86400 =
              // 2,678,400 seconds. It is capped at the constant below, and the end date is rebuilt
              // as DateTemp plus 31 days.
              if (qtybeg > 0)
              {
                AdjustSec = (long)((qtybeg + 1) * 24 * 60 * 60);
                
                if (AdjustSec > 31535000000L)
                {
                  AdjustSec = 31535000000L;
                }
                
                if ((AdjustSec <= 0))
                {
                  AdjustSec = 0;
                }
                else
                {
                  
                  // ClaDecimal division keeps the seconds-to-days conversion exact before it is
                  // cast to double for AddDays.
                  DateEnd = DateTemp.AddDays(checked((double)(new ClaDecimal(AdjustSec) / new ClaDecimal(24 * 3600))));
                }
              }
            }
            
            // Keeps the segment start so the failure path can rebuild the end date from it.
            DateBeg = DateTemp;
            par.LogTimeCum("ProjValidation", true);
            checked
            {
              try
              {
                // Each curve type has its own validator, which may rewrite the ref arguments in
                // place; its return value decides whether the segment is imported. The msg text is
                // built from the values before validation, for the warning below. For type 2 no
                // validator runs, so NewFormatProj keeps the value it already had, which starts
                // false.
                if (GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.TypeCurve == 0)
                {
                  msg.AssignString("ARPS Projection Details : " + "Segment#= " + (segIdx + 1).ToString() + " : StarDate= " + DateTemp.Date.ToString() + " : EndDate= " + DateEnd.Date.ToString() + " : Qi= " + qi.ToString(RTLSupport.ClaCulture) + " : Qf= " + qf.ToString(RTLSupport.ClaCulture) + " : bFact= " + b.ToString(RTLSupport.ClaCulture) + " : Decl= " + decl.ToString(RTLSupport.ClaCulture) + " : Dmin= " + decm.ToString(RTLSupport.ClaCulture));
                  NewFormatProj = PRIVARA.PHD.EcoEngine.ParametricFunctions.ValidateArps(DateTemp, ref qi, ref decl, ref b, ref decm, ref qf, ref DateEnd);
                }
                
                if (GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.TypeCurve == 10)
                {
                  msg.AssignString("LinCum Projection Details : " + "Segment#= " + (segIdx + 1).ToString() + " : Qi= " + qi.ToString(RTLSupport.ClaCulture) + " : Qf= " + qf.ToString(RTLSupport.ClaCulture) + " : Decl= " + decl.ToString(RTLSupport.ClaCulture) + " : Cumi= " + cbeg.ToString(RTLSupport.ClaCulture) + " : Cumf= " + cend.ToString(RTLSupport.ClaCulture));
                  NewFormatProj = PRIVARA.PHD.EcoEngine.ParametricFunctions.ValidateLinCum(ref qi, ref qf, ref decl, ref cbeg, ref cend);
                }
                
                if (GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.TypeCurve == 3)
                {
                  msg.AssignString("LinTime Projection Details : " + "Segment#= " + (segIdx + 1).ToString() + " : StarDate= " + DateTemp.Date.ToString() + " : EndDate= " + DateEnd.Date.ToString() + " : Qi= " + qi.ToString(RTLSupport.ClaCulture) + " : Qf= " + qf.ToString(RTLSupport.ClaCulture) + " : Decl= " + decl.ToString(RTLSupport.ClaCulture));
                  NewFormatProj = PRIVARA.PHD.EcoEngine.ParametricFunctions.ValidateLinTime(DateTemp, ref qi, ref decl, ref qf, ref DateEnd);
                }
                
                if (GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.TypeCurve == 9)
                {
                  msg.AssignString("LogCum Projection Details : " + "Segment#= " + (segIdx + 1).ToString() + " : Qi= " + qi.ToString(RTLSupport.ClaCulture) + " : Qf= " + qf.ToString(RTLSupport.ClaCulture) + " : Decl= " + decl.ToString(RTLSupport.ClaCulture) + " : Cumi= " + cbeg.ToString(RTLSupport.ClaCulture) + " : Cumf= " + cend.ToString(RTLSupport.ClaCulture));
                  NewFormatProj = PRIVARA.PHD.EcoEngine.ParametricFunctions.ValidateLogCum(ref qi, ref qf, ref decl, ref cbeg, ref cend);
                }
                
                // After a successful validation the duration is recomputed from the possibly
                // adjusted DateEnd, this time without the extra day. For example, a 30-day gap
                // gives 2,592,000 seconds, with the same cap.
                if (NewFormatProj)
                {
                  qtybeg = (DateEnd.Date - DateTemp.Date).Days;
                  if (qtybeg > 0)
                  {
                    AdjustSec = (long)(qtybeg * 24 * 3600);
                    if (AdjustSec > 31535000000L)
                    {
                      AdjustSec = 31535000000L;
                    }
                    
                    if (AdjustSec <= 0)
                    {
                      AdjustSec = 0;
                    }
                  }
                  
                }
                
                // The next segment starts one second after this one ends, which keeps the segments
                // back to back and not overlapping.
                DateTemp = DateEnd.AddSeconds(1);
              }
              catch (Exception)
              {
                
                // Any exception from a validator or from the date arithmetic is treated as a
                // failed validation and not passed on.
                NewFormatProj = false;
              }
            }
            
            par.LogTimeCum("ProjValidation", false);
            if (!(NewFormatProj))
            {
              // Builds readable names for the warning. It starts from the numeric product code and
              // archive sequence, and uses the product's original name and the archive label when
              // the queue lookups succeed.
              errmsg.AssignString(GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.ProductCode.ToString());
              GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.Pcode = GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.ProductCode;
              RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ProductNameQ, new int[] { 1 });
              if (!RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
              {
                
                errmsg.AssignString(GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.OrigName);
              }
              
              errproduct.AssignString(errmsg);
              errmsg.AssignString(GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.ArcSeq.ToString());
              GlobalFileDefine.__CLA_CVar_ArcQueue.__CLA_RECORD.ArcId = GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.ArcSeq;
              RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ArcQueue, new int[] { 2 });
              if (!RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
              {
                
                errmsg.AssignString(GlobalFileDefine.__CLA_CVar_ArcQueue.__CLA_RECORD.label);
              }
              
              errarchive.AssignString(errmsg);
              par.LogWarn(GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.LSE_ID, new ClaString("Projection validation error for product " + (String)errproduct + " in archive " + (String)errarchive + Environment.NewLine + "The projection will not be imported. " + Environment.NewLine + (String)msg));
              // A failed segment is still written, but with all curve parameters zeroed. Its end
              // is rebuilt from the saved start plus the current AdjustSec, and the next segment
              // starts exactly at that end, with no extra second.
              qi = 0;
              qf = 0;
              decl = 0;
              b = 0;
              cbeg = 0;
              cend = 0;
              decm = 0;
              DateTemp = DateBeg;
              DateEnd = DateTemp.AddDays(checked((double)(new ClaDecimal(AdjustSec) / new ClaDecimal(24 * 3600))));
              DateTemp = DateEnd;
            }
            
            // Negative durations are stored as 0.
            if (AdjustSec <= 0)
            {
              checked
              {
                AdjustSec = 0;
              }
            }
            
            // Overwritten on each segment, so after the loop it holds the end cumulative of the
            // last segment written.
            MinSecondTime = cend;
            drow[4] = AdjustSec;
            drow[5] = par.FixReal(qi);
            drow[6] = par.FixReal(qf);
            drow[7] = par.FixReal(decl);
            drow[8] = par.FixReal(b);
            // Column 9 stores the segment's cumulative span, end minus start, and not either
            // cumulative alone.
            drow[9] = par.FixReal(cend - cbeg);
            drow[10] = par.FixReal(decm);
            // The solve-for code comes from the segment's ProductRisk value, the curve type and
            // StreamSwitch entries 3 and 9.
            drow[11] = GetSolveFor((double)GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.ProductRisk[segIdx], GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.TypeCurve, GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.StreamSwitch[3], GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.StreamSwitch[3 + 6]);
            ModelProjSegment.Rows.Add(drow);
          }
          
          // For cumulative curve types 10 and 9, a negative final end cumulative forces streamcost
          // to 1 in the summary row.
          if ((GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.TypeCurve == 10) || (GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.TypeCurve == 9))
          {
            if (MinSecondTime < 0)
            {
              streamcost = 1;
            }
            
          }
          
          // One summary row per record, written when the first segment has any date or rate. Q_Beg
          // is tested for nonzero here, while Q_End must be positive.
          if ((GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.SEGMENTDATE[0] > 0) || (GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.SEGMENTEND[0] > 0) || (RTLSupport.CastNumToBool(GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.Q_Beg[0])) || (GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.Q_End[0] > 0))
          {
            drow = CaseProductProjection.NewRow();
            drow[0] = GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.LSE_ID;
            drow[1] = GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.ProductCode;
            // An archive sequence of -3 is stored as -2; every other value is stored unchanged.
            if (ArcSeq == -3)
            {
              drow[2] = -2;
            }
            else
            {
              drow[2] = ArcSeq;
            }
            
            drow[3] = RTLSupport.CastClaStringToObject(modname);
            // Columns 4 to 6 are always 0, and column 7 carries the streamcost worked out above.
            drow[4] = 0;
            drow[5] = 0;
            drow[6] = 0;
            drow[7] = streamcost;
            CaseProductProjection.Rows.Add(drow);
          }

          par.LogTimeCum("DoSegments", false);
          
        }
        #endregion [Function]: DoSegments
        #region [Function]: GetNewPhaseConfig
        [NonProc]
        private int GetNewPhaseConfig(int majid, int minid)
        {
          // Creates a phase configuration and returns the value QueryWithIdOut gives for the
          // insert.
          int retval = 0;
          String sqlcmd;
          ClaString newname = new ClaString();
          ClaString cmin = new ClaString();
          // Major phase 1 gets the "Gas" suffix, and every other major phase gets "Oil".
          if (majid == 1)
          {
            cmin.AssignString("Gas");
          }
          else
          {
            cmin.AssignString("Oil");
          }
          
          sqlcmd = "select max(tab.ModelPhaseConfigurationId) from Model.PhaseConfiguration tab";
          retval = par.QuerySingleValue(sqlcmd);
          // The label numbers the new entry one past the current highest id. For example, a
          // maximum of 7 with majid 1 gives "Phase8 - Gas".
          newname.AssignString("Phase" + checked(retval + 1).ToString() + " - " + (String)cmin);
          sqlcmd = "insert into Model.PhaseConfiguration (Label,MajorPhaseId, MinorPhaseId,IsDefault,DoNotDelete,PhaseAttribute) values('" + (String)newname + "'," + majid.ToString() + " , " + minid.ToString() + ", 0, 0, 0)";
          retval = par.QueryWithIdOut(sqlcmd);
          // Reloads the phase configurations after the insert, so cached lists include the new
          // entry.
          LoadPhaseConfigs(false);
          return (retval);
        }
        #endregion [Function]: GetNewPhaseConfig

        #region [Function]: Evaluate
        /// <summary>
        /// Evaluates an arithmetic expression through DataTable's computed-column engine and parses
        /// the result as a double.
        /// </summary>
        [NonProc]
        private double Evaluate(String expression)
        {
            double retVal = 0.0;
            System.Data.DataTable dataTable = new System.Data.DataTable();
            // A column built with an expression is computed whenever it is read; a syntax error in
            // the expression throws here.
            dataTable.Columns.Add("expression", typeof(string), expression);
            System.Data.DataRow row = dataTable.NewRow();
            dataTable.Rows.Add(row);
            // Reading the cell computes the expression. For example, "2*3+1" gives 7, whose string
            // "7" is then parsed.
            String expr = RTLSupport.CastObjectToString(row["expression"]);
            // double.Parse follows the current culture and throws FormatException when the result
            // is not numeric, such as True from a comparison expression.
            retVal = (double) double.Parse(expr);
            return retVal;
        }
        #endregion [Function]: Evaluate
#endregion [Generated] Functions
    }
// end For_FileCl

}
