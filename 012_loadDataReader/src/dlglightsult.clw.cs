/*
 * Defines lsedata, a Clarion runtime queue whose record carries fourteen fields: nine Int32
 * values, a ClaString state, three Booleans and a Double td. As in the other queues here,
 * construction builds one nested record group, stores it as m_rec and exposes it through
 * __CLA_RECORD. A clone gives state its own ClaString, and a copy assigns text into the existing
 * one; other fields copy by value. Records compare on a single field chosen by zero-based index.
 * Unlike DelCaseQ and CFTemplateQ, this record group declares no Store, Retrieve or GetSize
 * overrides of its own.
 */
using Clarion;
using loadDataReader;
using System;
using PRIVARA.Constants;

namespace loadDataReader
{
    internal class lsedata : CQueue, IClaClass, System.Collections.Generic.IEnumerable<lsedata.__CLA_QGrp_lsedata>, System.Collections.IEnumerable
    {      
      /// <summary>
      /// Empty at queue level because the field names belong to the record group; new hides the
      /// base static.
      /// </summary>
      public static new String[] __CLA____FldNames = new String[0];
      public static new System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();

      public class __CLA_QGrp_lsedata : CGroup, IClaClass, IQRecord
      {
        /// <summary>
        /// Position in this array is the __CLA___Compare index: lse_id is 0, CurArcSeq 3,
        /// CaseCaseId 4, state 8 and isgroupcase 13, each one less than the field's ClaOffset.
        /// </summary>
        public static new String[] __CLA____FldNames = new String[] {"lse_id","MajorPhase","ConvId","CurArcSeq","CaseCaseId","FieldId","ReservoirId","CaseType","state","HasProduct","sopyear","Waterflood","td","isgroupcase"};
        public static new System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();
        
        /// <summary>
        /// Every field here carries ClaGroupOffset(0), and the class has no ClaGroupSize attribute,
        /// unlike CFTemplateQ, whose second field is placed at 4.
        /// </summary>
        [ClaGroupOffset(0)]
                [ClaOffset(1)]
        public Int32 lse_id;
        [ClaGroupOffset(0)]
                [ClaOffset(2)]
        public Int32 MajorPhase;
        [ClaGroupOffset(0)]
                [ClaOffset(3)]
        public Int32 ConvId;
        [ClaGroupOffset(0)]
                [ClaOffset(4)]
        public Int32 CurArcSeq;
        [ClaGroupOffset(0)]
                [ClaOffset(5)]
        public Int32 CaseCaseId;
        [ClaGroupOffset(0)]
                [ClaOffset(6)]
        public Int32 FieldId;
        [ClaGroupOffset(0)]
                [ClaOffset(7)]
        public Int32 ReservoirId;
        [ClaGroupOffset(0)]
                [ClaOffset(8)]
        public Int32 CaseType;
        /// <summary>state - atom</summary>
                [ClaGroupOffset(0)]
        [ClaOffset(9)]
        [FieldValueType(EFieldValueType.NoSpace)]
        [ClaType(EClaType.ASTRING)]
        public ClaString state;
        [ClaGroupOffset(0)]
                [ClaOffset(10)]
        public Boolean HasProduct;
        [ClaGroupOffset(0)]
                [ClaOffset(11)]
        public Int32 sopyear;
        [ClaGroupOffset(0)]
                [ClaOffset(12)]
        public Boolean Waterflood;
        /// <summary>
        /// __CLA___Compare orders this Double with Double.CompareTo, which sorts NaN below every
        /// number and treats two NaN values as equal.
        /// </summary>
        [ClaGroupOffset(0)]
                [ClaOffset(13)]
        public Double td;
        [ClaGroupOffset(0)]
                [ClaOffset(14)]
        public Boolean isgroupcase;
        
        public static new System.Collections.Hashtable __CLA____FldExtNamesID = new System.Collections.Hashtable();
        
        /// <summary>
        /// Set and read only through __CLA___SetAuxKey and __CLA___GetAuxKey; ___CLA_CopyFrom and
        /// __CLA___Compare ignore it.
        /// </summary>
        private Int32 __CLA___AuxKey;
        
        public __CLA_QGrp_lsedata(String pre)
          : base(pre)
        {
          __CLA___ClaInit();
        }
        public __CLA_QGrp_lsedata(String pre, ref UInt32 offset, Int32 sz)
          : base(pre, ref offset, sz)
        {
          __CLA___ClaInit();
        }
        
        public __CLA_QGrp_lsedata()
        {
          __CLA___ClaInit();
        }

        /// <summary>
        /// Reached from every constructor: numbers start at 0, Booleans at false, and state gets a
        /// new ASTRING-kind ClaString, so Clone and CopyFrom have an object to call methods on.
        /// </summary>
        private void __CLA___ClaInit()
        {
          this.lse_id = (int)(0);
          this.MajorPhase = (int)(0);
          this.ConvId = (int)(0);
          this.CurArcSeq = (int)(0);
          this.CaseCaseId = (int)(0);
          this.FieldId = (int)(0);
          this.ReservoirId = (int)(0);
          this.CaseType = (int)(0);
          this.state = new ClaString((ClaString.EStringKind.ASTRING));
          this.HasProduct = false;
          this.sopyear = (int)(0);
          this.Waterflood = false;
          this.td = (double)(0.0);
          this.isgroupcase = false;
        }
        
        /// <summary>
        /// After the base clone, state is replaced by its own Clone so the copy and the original do
        /// not share one ClaString; the value-type fields need no such step.
        /// </summary>
        public override CGroup __CLA____Clone()
        {
          __CLA_QGrp_lsedata GrpTo = (__CLA_QGrp_lsedata)base.__CLA____Clone();
          GrpTo.state = (ClaString)state.Clone();
          return GrpTo;
        }
        
        /// <summary>
        /// Copies all fourteen fields; state is filled through AssignString on this record's
        /// existing ClaString rather than by taking the source object. The cast throws if grpFrom
        /// is another type.
        /// </summary>
        public override void  ___CLA_CopyFrom(Object grpFrom)
        {
          __CLA_QGrp_lsedata GrpFrom = (__CLA_QGrp_lsedata)grpFrom;
          base.___CLA_CopyFrom(grpFrom);
          lse_id = GrpFrom.lse_id;
          MajorPhase = GrpFrom.MajorPhase;
          ConvId = GrpFrom.ConvId;
          CurArcSeq = GrpFrom.CurArcSeq;
          CaseCaseId = GrpFrom.CaseCaseId;
          FieldId = GrpFrom.FieldId;
          ReservoirId = GrpFrom.ReservoirId;
          CaseType = GrpFrom.CaseType;
          state.AssignString(GrpFrom.state);
          HasProduct = GrpFrom.HasProduct;
          sopyear = GrpFrom.sopyear;
          Waterflood = GrpFrom.Waterflood;
          td = GrpFrom.td;
          isgroupcase = GrpFrom.isgroupcase;
        }

        /// <summary>
        /// Compares the field selected by idx with the same field of grp.
        /// </summary>
        public Int32 __CLA___Compare(IQRecord grp, Int32 idx)
        {
          __CLA_QGrp_lsedata _grp = (__CLA_QGrp_lsedata)grp;
          
          int i;
          i = idx;
          // The cases appear out of order, but each index maps to one field as listed in
          // __CLA____FldNames, and an index outside 0 to 13 throws ArgumentOutOfRangeException.
          // Only the chosen field decides the result, so records that differ only elsewhere
          // compare as 0.
          switch (i)
          {
          default:
            throw new ArgumentOutOfRangeException();
          case 1:
            int cmpMajorPhase = ((IComparable)MajorPhase).CompareTo(_grp.MajorPhase);
            if (cmpMajorPhase != 0)
              return cmpMajorPhase;
            return 0;              
          case 2:
            int cmpConvId = ((IComparable)ConvId).CompareTo(_grp.ConvId);
            if (cmpConvId != 0)
              return cmpConvId;
            return 0;              
          case 0:
            int cmplse_id = ((IComparable)lse_id).CompareTo(_grp.lse_id);
            if (cmplse_id != 0)
              return cmplse_id;
            return 0;              
          case 4:
            int cmpCaseCaseId = ((IComparable)CaseCaseId).CompareTo(_grp.CaseCaseId);
            if (cmpCaseCaseId != 0)
              return cmpCaseCaseId;
            return 0;              
          case 5:
            int cmpFieldId = ((IComparable)FieldId).CompareTo(_grp.FieldId);
            if (cmpFieldId != 0)
              return cmpFieldId;
            return 0;              
          case 6:
            int cmpReservoirId = ((IComparable)ReservoirId).CompareTo(_grp.ReservoirId);
            if (cmpReservoirId != 0)
              return cmpReservoirId;
            return 0;              
          case 7:
            int cmpCaseType = ((IComparable)CaseType).CompareTo(_grp.CaseType);
            if (cmpCaseType != 0)
              return cmpCaseType;
            return 0;              
          case 8:
            // state is compared as text through ToString and String.CompareTo, which uses the
            // current culture rather than ordinal order.
            int cmpstate = ((Object)(state)).ToString().CompareTo(((Object)(_grp.state)).ToString());
            if (cmpstate != 0)
              return cmpstate;
            return 0;              
          case 3:
            int cmpCurArcSeq = ((IComparable)CurArcSeq).CompareTo(_grp.CurArcSeq);
            if (cmpCurArcSeq != 0)
              return cmpCurArcSeq;
            return 0;              
          case 9:
            // Boolean.CompareTo puts false before true, so false against true is negative.
            int cmpHasProduct = ((IComparable)HasProduct).CompareTo(_grp.HasProduct);
            if (cmpHasProduct != 0)
              return cmpHasProduct;
            return 0;              
          case 10:
            int cmpsopyear = ((IComparable)sopyear).CompareTo(_grp.sopyear);
            if (cmpsopyear != 0)
              return cmpsopyear;
            return 0;              
          case 11:
            int cmpWaterflood = ((IComparable)Waterflood).CompareTo(_grp.Waterflood);
            if (cmpWaterflood != 0)
              return cmpWaterflood;
            return 0;              
          case 12:
            int cmptd = ((IComparable)td).CompareTo(_grp.td);
            if (cmptd != 0)
              return cmptd;
            return 0;              
          case 13:
            int cmpisgroupcase = ((IComparable)isgroupcase).CompareTo(_grp.isgroupcase);
            if (cmpisgroupcase != 0)
              return cmpisgroupcase;
            return 0;              
          }
        }
        
        /// <summary>
        /// Sets the auxiliary key.
        /// </summary>
        public void  __CLA___SetAuxKey(Int32 auxKey)
        {
          __CLA___AuxKey = auxKey;
        }
        /// <summary>
        /// Gets the auxiliary key.
        /// </summary>
        public Int32  __CLA___GetAuxKey()
        {
          return __CLA___AuxKey;
        }
        
        /// <summary>
        /// Returns the deep clone above typed as IQRecord, so state is not shared with the copy.
        /// </summary>
        public IQRecord __CLA___Clone()
        {
          return ((IQRecord)__CLA____Clone());
        }
        
        /// <summary>
        /// Goes through the explicit IClaClass method, which calls CGroup's __CLA_CopyFrom; a
        /// non-CGroup argument makes the cast throw.
        /// </summary>
        public void  __CLA___CopyFrom(IQRecord grp)
        {
          ((IClaClass)this).__CLA_CopyFrom(((CGroup)grp));
        }

        void IClaClass.__CLA_CopyFrom(object f) => base.__CLA_CopyFrom(f);
      }
      
      public lsedata()
      {
        __CLA___ClaInit();
      }
      
      public __CLA_QGrp_lsedata __CLA_RECORD { get { return (__CLA_QGrp_lsedata)m_rec; } }
      
      private void __CLA___ClaInit()
      {
        // The queue's only record object, created with a null prefix and cast back by
        // __CLA_RECORD.
        m_rec = new __CLA_QGrp_lsedata((String)null);
      }
      
      /// <summary>
      /// Throws InvalidCastException unless the source is an lsedata; after the base copy, the
      /// source's current record is copied field by field into this queue's record.
      /// </summary>
      public override void __CLA_CopyFrom(Object grpFrom)
      {
        lsedata grpp = (lsedata)grpFrom;
        base.__CLA_CopyFrom(grpFrom);
        
        ((IClaClass)m_rec).__CLA_CopyFrom(grpp.m_rec);
      }

      public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp) => Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);

      // wrapper for virtual function GetEnumerator(), which provides typed enumeration.
      public virtual System.Collections.Generic.IEnumerator<lsedata.__CLA_QGrp_lsedata> GetEnumerator()
      {
        // Turns the base enumerator into a typed one so callers iterate __CLA_QGrp_lsedata records
        // directly.
        return RTLSupport.GetTypedEnumerator<__CLA_QGrp_lsedata>(base.GetEnumerator());
      }
    }
}
