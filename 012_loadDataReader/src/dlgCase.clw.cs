/*
 * Defines DelCaseQ, a Clarion runtime queue whose record holds one Int32, CaseCaseId. At
 * construction the queue creates a single nested record group, keeps it in the inherited m_rec and
 * exposes it typed through __CLA_RECORD. The record writes its value into a CGroupBuffer at a byte
 * offset and reads it back. It can also be cloned, copied from another record, and compared with
 * another record by field index. At queue level, a copy casts the source queue and then copies its
 * current record into this queue's record, and enumeration yields typed records.
 */
using Clarion;
using loadDataReader;
using System;

namespace loadDataReader
{
    /// <summary>
    /// ClaGroupSize(4) matches the single 4-byte Int32 that __CLA___GetSize reports and that Store
    /// and Retrieve step over.
    /// </summary>
    [ClaGroupSize(4)]
    [ClaGroupOffset(0)]
    internal class DelCaseQ : CQueue, IClaClass, System.Collections.Generic.IEnumerable<DelCaseQ.__CLA_QGrp_DelCaseQ>, System.Collections.IEnumerable
    {
      /// <summary>
      /// Empty at queue level because the named fields belong to the nested record group; new hides
      /// the base class static of the same name.
      /// </summary>
      public static new String[] __CLA____FldNames = new String[0];
      public static new System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();

      [ClaGroupOffset(0)]
      [ClaGroupSize(4)]
      public class __CLA_QGrp_DelCaseQ : CGroup, IClaClass, IQRecord
      {
        /// <summary>
        /// Position in this array is the index __CLA___Compare takes, so CaseCaseId is 0, while its
        /// ClaOffset attribute counts from 1.
        /// </summary>
        public static new String[] __CLA____FldNames = new String[] {"CaseCaseId"};
        public static new System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();
        
        [ClaGroupOffset(0)]
                [ClaOffset(1)]
        public Int32 CaseCaseId;
        
        public static new System.Collections.Hashtable __CLA____FldExtNamesID = new System.Collections.Hashtable();
        
        /// <summary>
        /// Holds whatever __CLA___SetAuxKey last stored; Store, GetSize, ___CLA_CopyFrom and
        /// __CLA___Compare all leave it out.
        /// </summary>
        private Int32 __CLA___AuxKey;
        
        public __CLA_QGrp_DelCaseQ(String pre)
          : base(pre)
        {
          __CLA___ClaInit();
        }
        public __CLA_QGrp_DelCaseQ(String pre, ref UInt32 offset, Int32 sz)
          : base(pre, ref offset, sz)
        {
          __CLA___ClaInit();
        }
        
        public __CLA_QGrp_DelCaseQ()
        {
          __CLA___ClaInit();
        }

        /// <summary>
        /// Every constructor ends here, so a new record starts with CaseCaseId at 0; a local copy
        /// of the base offset is advanced by the field's 4-byte width.
        /// </summary>
        private void __CLA___ClaInit()
        {
          uint __CLA___offset = this.m_offset;
          this.CaseCaseId = (int)(0);
          RTLSupport.ModOffset(ref __CLA___offset, 4);
        }
        
        /// <summary>
        /// The group has no reference-type fields, so the base clone needs no extra step, unlike
        /// records holding ClaString values.
        /// </summary>
        public override CGroup __CLA____Clone()
        {
          __CLA_QGrp_DelCaseQ GrpTo = (__CLA_QGrp_DelCaseQ)base.__CLA____Clone();
          return GrpTo;
        }
        
        public override void  ___CLA_CopyFrom(Object grpFrom)
        {
          __CLA_QGrp_DelCaseQ GrpFrom = (__CLA_QGrp_DelCaseQ)grpFrom;
          base.___CLA_CopyFrom(grpFrom);
          CaseCaseId = GrpFrom.CaseCaseId;
        }
        
        /// <summary>
        /// Writes CaseCaseId as a 4-byte Int32 at the given offset and returns the next offset, so
        /// a caller can chain writes; storing at 10 fills bytes 10 to 13 and returns 14.
        /// </summary>
        public int  __CLA____Store(CGroupBuffer __buf, int __CLA___offset)
        {
          __buf.SetSystem_Int32(CaseCaseId, __CLA___offset);
          __CLA___offset += 4;
          return __CLA___offset;
        }
        
        /// <summary>
        /// Reads the same 4 bytes back into CaseCaseId, raises OnPropertyChanged after the read,
        /// and returns offset plus 4, mirroring __CLA____Store.
        /// </summary>
        public int  __CLA____Retrieve(CGroupBuffer __buf, int __CLA___offset)
        {
          __buf.GetSystem_Int32(ref CaseCaseId, __CLA___offset);
          __CLA___offset += 4;
          OnPropertyChanged();
          return __CLA___offset;
        }
        
        public override Int32 __CLA___GetSize()
        {
          int __CLA___sz = 0;
          __CLA___sz += 4;
          return __CLA___sz;
        }
        
        /// <summary>
        /// The buffer-level Store and Retrieve overrides both begin at offset 0 of the buffer.
        /// </summary>
        public override void  __CLA___Store(CGroupBuffer __buf)
        {
          __CLA____Store(__buf, 0);
        }
        
        public override void  __CLA___Retrieve(CGroupBuffer __buf)
        {
          __CLA____Retrieve(__buf, 0);
        }
        
        /// <summary>
        /// Compares the field selected by idx with the same field of grp.
        /// </summary>
        public Int32 __CLA___Compare(IQRecord grp, Int32 idx)
        {
          __CLA_QGrp_DelCaseQ _grp = (__CLA_QGrp_DelCaseQ)grp;
          
          int i;
          i = idx;
          // Only index 0, CaseCaseId, is valid and any other index throws
          // ArgumentOutOfRangeException; the result is Int32.CompareTo, so 3 against 7 is
          // negative.
          switch (i)
          {
          default:
            throw new ArgumentOutOfRangeException();
          case 0:
            int cmpCaseCaseId = ((IComparable)CaseCaseId).CompareTo(_grp.CaseCaseId);
            if (cmpCaseCaseId != 0)
              return cmpCaseCaseId;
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
        
        public IQRecord __CLA___Clone()
        {
          return ((IQRecord)__CLA____Clone());
        }
        
        /// <summary>
        /// Routes through the explicit IClaClass method below, which calls the CGroup base
        /// __CLA_CopyFrom; the cast throws if grp is not a CGroup.
        /// </summary>
        public void  __CLA___CopyFrom(IQRecord grp)
        {
          ((IClaClass)this).__CLA_CopyFrom(((CGroup)grp));
        }

        void IClaClass.__CLA_CopyFrom(object f) => base.__CLA_CopyFrom(f);
      }
      
      public DelCaseQ()
      {
        __CLA___ClaInit();
      }
      
      public __CLA_QGrp_DelCaseQ __CLA_RECORD { get { return (__CLA_QGrp_DelCaseQ)m_rec; } }
      
      /// <summary>
      /// Creates the one record object this queue holds as m_rec, passing a null prefix.
      /// </summary>
      private void __CLA___ClaInit()
      {
        m_rec = new __CLA_QGrp_DelCaseQ((String)null);
      }
      
      /// <summary>
      /// Casting the source to DelCaseQ means any other queue type throws InvalidCastException;
      /// after the base copy, the source's current record is copied into this queue's record
      /// object.
      /// </summary>
      public override void __CLA_CopyFrom(Object grpFrom)
      {
        DelCaseQ grpp = (DelCaseQ)grpFrom;
        base.__CLA_CopyFrom(grpFrom);
        
        ((IClaClass)m_rec).__CLA_CopyFrom(grpp.m_rec);
      }

      public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp) => Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);

      // wrapper for virtual function GetEnumerator(), which provides typed enumeration.
      public virtual System.Collections.Generic.IEnumerator<DelCaseQ.__CLA_QGrp_DelCaseQ> GetEnumerator()
      {
        // Wraps the untyped base enumerator so that foreach yields __CLA_QGrp_DelCaseQ records
        // without casts.
        return RTLSupport.GetTypedEnumerator<__CLA_QGrp_DelCaseQ>(base.GetEnumerator());
      }
    }
}
