/*
 * Declares two Clarion runtime queues. CFTemplateQ holds records of two Int32 values, oldtempid
 * and newtempid, laid out back to back in an 8-byte group that the record writes into and reads
 * from a CGroupBuffer. OldTempQ holds records of an Int32 TempId and two ClaString fields,
 * foldname and Memo, and has no byte-buffer methods of its own. Each queue builds its single
 * nested record group at construction as m_rec and exposes it through __CLA_RECORD. Records are
 * copied and cloned field by field and compared on one field chosen by index, and each queue
 * enumerates its records typed.
 */
using Clarion;
using loadDataReader;
using System;

namespace loadDataReader
{
    #region Classes

    /// <summary>
    /// Eight bytes: two 4-byte Int32 fields, matching __CLA___GetSize and the offsets advanced in
    /// Store and Retrieve.
    /// </summary>
    [ClaGroupSize(8)]
    [ClaGroupOffset(0)]
    internal class CFTemplateQ : CQueue, IClaClass, System.Collections.Generic.IEnumerable<CFTemplateQ.__CLA_QGrp_CFTemplateQ>, System.Collections.IEnumerable
    {
      /// <summary>
      /// Empty here because the field names belong to the nested record group; new hides the
      /// inherited static.
      /// </summary>
      public static new String[] __CLA____FldNames = new String[0];
      public static new System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();

      [ClaGroupOffset(0)]
      [ClaGroupSize(8)]
      public class __CLA_QGrp_CFTemplateQ : CGroup, IClaClass, IQRecord
      {
        
        /// <summary>
        /// Array position gives the __CLA___Compare index: oldtempid is 0 and newtempid is 1.
        /// </summary>
        public static new String[] __CLA____FldNames = new String[] {"oldtempid","newtempid"};
        public static new System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();
        
        [ClaGroupOffset(0)]
                [ClaOffset(1)]
        public Int32 oldtempid;
        /// <summary>
        /// Placed at byte 4, directly after the 4-byte oldtempid, with no padding between them.
        /// </summary>
        [ClaGroupOffset(4)]
                [ClaOffset(2)]
        public Int32 newtempid;
        
        public static new System.Collections.Hashtable __CLA____FldExtNamesID = new System.Collections.Hashtable();
        
        /// <summary>
        /// Stored and returned only by the aux-key methods; buffer writes, size, copy and compare
        /// leave it out.
        /// </summary>
        private Int32 __CLA___AuxKey;
        
        public __CLA_QGrp_CFTemplateQ(String pre)
          : base(pre)
        {
          __CLA___ClaInit();
        }
        public __CLA_QGrp_CFTemplateQ(String pre, ref UInt32 offset, Int32 sz)
          : base(pre, ref offset, sz)
        {
          __CLA___ClaInit();
        }
        
        public __CLA_QGrp_CFTemplateQ()
        {
          __CLA___ClaInit();
        }

        /// <summary>
        /// Called by every constructor; both ids start at 0, and a local copy of the base offset is
        /// advanced twice by 4, once per field.
        /// </summary>
        private void __CLA___ClaInit()
        {
          uint __CLA___offset = this.m_offset;
          this.oldtempid = (int)(0);
          RTLSupport.ModOffset(ref __CLA___offset, 4);
          this.newtempid = (int)(0);
          RTLSupport.ModOffset(ref __CLA___offset, 4);
        }
        
        /// <summary>
        /// Both fields are value types, so the base clone needs no extra per-field step.
        /// </summary>
        public override CGroup __CLA____Clone()
        {
          __CLA_QGrp_CFTemplateQ GrpTo = (__CLA_QGrp_CFTemplateQ)base.__CLA____Clone();
          return GrpTo;
        }
        
        public override void  ___CLA_CopyFrom(Object grpFrom)
        {
          __CLA_QGrp_CFTemplateQ GrpFrom = (__CLA_QGrp_CFTemplateQ)grpFrom;
          base.___CLA_CopyFrom(grpFrom);
          oldtempid = GrpFrom.oldtempid;
          newtempid = GrpFrom.newtempid;
        }
        
        /// <summary>
        /// Writes oldtempid and then newtempid as 4-byte Int32 values and returns the next offset;
        /// storing at 0 fills bytes 0 to 3 and 4 to 7 and returns 8.
        /// </summary>
        public int  __CLA____Store(CGroupBuffer __buf, int __CLA___offset)
        {
          __buf.SetSystem_Int32(oldtempid, __CLA___offset);
          __CLA___offset += 4;
          __buf.SetSystem_Int32(newtempid, __CLA___offset);
          __CLA___offset += 4;
          return __CLA___offset;
        }
        
        /// <summary>
        /// Reads the two values in the same order Store wrote them and raises OnPropertyChanged
        /// once both are read; reading at another order or width would mix up the ids.
        /// </summary>
        public int  __CLA____Retrieve(CGroupBuffer __buf, int __CLA___offset)
        {
          __buf.GetSystem_Int32(ref oldtempid, __CLA___offset);
          __CLA___offset += 4;
          __buf.GetSystem_Int32(ref newtempid, __CLA___offset);
          __CLA___offset += 4;
          OnPropertyChanged();
          return __CLA___offset;
        }
        
        /// <summary>
        /// Returns 4 plus 4, which is 8, in step with the ClaGroupSize attribute and the Store and
        /// Retrieve offsets.
        /// </summary>
        public override Int32 __CLA___GetSize()
        {
          int __CLA___sz = 0;
          __CLA___sz += 4;
          __CLA___sz += 4;
          return __CLA___sz;
        }
        
        /// <summary>
        /// Both buffer-level overrides start at offset 0, so a round trip through one buffer
        /// restores both ids.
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
          __CLA_QGrp_CFTemplateQ _grp = (__CLA_QGrp_CFTemplateQ)grp;
          
          int i;
          i = idx;
          // Index 0 compares oldtempid and index 1 compares newtempid, and any other index throws
          // ArgumentOutOfRangeException; 5 against 5 returns 0.
          switch (i)
          {
          default:
            throw new ArgumentOutOfRangeException();
          case 1:
            int cmpnewtempid = ((IComparable)newtempid).CompareTo(_grp.newtempid);
            if (cmpnewtempid != 0)
              return cmpnewtempid;
            return 0;              
          case 0:
            int cmpoldtempid = ((IComparable)oldtempid).CompareTo(_grp.oldtempid);
            if (cmpoldtempid != 0)
              return cmpoldtempid;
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
        /// Goes through the explicit IClaClass method, which calls CGroup's __CLA_CopyFrom; a
        /// non-CGroup argument makes the cast throw.
        /// </summary>
        public void  __CLA___CopyFrom(IQRecord grp)
        {
          ((IClaClass)this).__CLA_CopyFrom(((CGroup)grp));
        }

        void IClaClass.__CLA_CopyFrom(object f) => base.__CLA_CopyFrom(f);
      }
      
      public CFTemplateQ()
      {
        __CLA___ClaInit();
      }
      
      public __CLA_QGrp_CFTemplateQ __CLA_RECORD { get { return (__CLA_QGrp_CFTemplateQ)m_rec; } }
      
      private void __CLA___ClaInit()
      {
        // Creates the queue's single record object with a null prefix; __CLA_RECORD casts it back.
        m_rec = new __CLA_QGrp_CFTemplateQ((String)null);
      }
      
      /// <summary>
      /// Throws InvalidCastException for any source other than CFTemplateQ; after the base copy,
      /// the source's current record is copied into this queue's record.
      /// </summary>
      public override void __CLA_CopyFrom(Object grpFrom)
      {
        CFTemplateQ grpp = (CFTemplateQ)grpFrom;
        base.__CLA_CopyFrom(grpFrom);
        
        ((IClaClass)m_rec).__CLA_CopyFrom(grpp.m_rec);
      }

      public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp) => Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);

      // wrapper for virtual function GetEnumerator(), which provides typed enumeration.
      public virtual System.Collections.Generic.IEnumerator<CFTemplateQ.__CLA_QGrp_CFTemplateQ> GetEnumerator()
      {
        // Typed wrapper over the base enumerator so iteration yields __CLA_QGrp_CFTemplateQ
        // records.
        return RTLSupport.GetTypedEnumerator<__CLA_QGrp_CFTemplateQ>(base.GetEnumerator());
      }
    }

    /// <summary>
    /// Unlike CFTemplateQ, this queue and its record carry no ClaGroupSize attribute.
    /// </summary>
    internal class OldTempQ : CQueue, IClaClass, System.Collections.Generic.IEnumerable<OldTempQ.__CLA_QGrp_OldTempQ>, System.Collections.IEnumerable
    {
      public static new String[] __CLA____FldNames = new String[0];
      public static new System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();

      public class __CLA_QGrp_OldTempQ : CGroup, IClaClass, IQRecord
      {
        
        /// <summary>
        /// Array position is the __CLA___Compare index: TempId is 0, foldname 1 and Memo 2.
        /// </summary>
        public static new String[] __CLA____FldNames = new String[] {"TempId","foldname","Memo"};
        public static new System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();
        
        /// <summary>
        /// Only TempId is a value type here; foldname and Memo are ClaString objects that need the
        /// extra handling in Clone and CopyFrom.
        /// </summary>
        [ClaGroupOffset(0)]
                [ClaOffset(1)]
        public Int32 TempId;
        /// <summary>foldname - atom</summary>
                [ClaGroupOffset(0)]
        [ClaOffset(2)]
        [FieldValueType(EFieldValueType.NoSpace)]
        [ClaType(EClaType.ASTRING)]
        public ClaString foldname;
        /// <summary>Memo - atom</summary>
        [FieldValueType(EFieldValueType.NoSpace)]
        [ClaType(EClaType.ASTRING)]
                [ClaGroupOffset(0)]
        [ClaOffset(3)]
        public ClaString Memo;
        
        public static new System.Collections.Hashtable __CLA____FldExtNamesID = new System.Collections.Hashtable();
        
        /// <summary>
        /// Set and read only through the aux-key methods; copy and compare do not touch it.
        /// </summary>
        private Int32 __CLA___AuxKey;
        
        public __CLA_QGrp_OldTempQ(String pre)
          : base(pre)
        {
          __CLA___ClaInit();
        }
        public __CLA_QGrp_OldTempQ(String pre, ref UInt32 offset, Int32 sz)
          : base(pre, ref offset, sz)
        {
          __CLA___ClaInit();
        }
        
        public __CLA_QGrp_OldTempQ()
        {
          __CLA___ClaInit();
        }

        /// <summary>
        /// Every constructor ends here; TempId starts at 0 and each text field gets its own
        /// ASTRING-kind ClaString, so no field is null for Clone or CopyFrom.
        /// </summary>
        private void __CLA___ClaInit()
        {
          this.TempId = (int)(0);
          this.foldname = new ClaString((ClaString.EStringKind.ASTRING));
          this.Memo = new ClaString((ClaString.EStringKind.ASTRING));
        }
        
        /// <summary>
        /// After the base clone, foldname and Memo are each replaced by their own Clone so the copy
        /// shares neither ClaString with the original.
        /// </summary>
        public override CGroup __CLA____Clone()
        {
          __CLA_QGrp_OldTempQ GrpTo = (__CLA_QGrp_OldTempQ)base.__CLA____Clone();
          GrpTo.foldname = (ClaString)foldname.Clone();
          GrpTo.Memo = (ClaString)Memo.Clone();
          return GrpTo;
        }
        
        /// <summary>
        /// Copies TempId by value and assigns the text of foldname and Memo into this record's
        /// existing ClaString objects; the cast throws for any other record type.
        /// </summary>
        public override void  ___CLA_CopyFrom(Object grpFrom)
        {
          __CLA_QGrp_OldTempQ GrpFrom = (__CLA_QGrp_OldTempQ)grpFrom;
          base.___CLA_CopyFrom(grpFrom);
          TempId = GrpFrom.TempId;
          foldname.AssignString(GrpFrom.foldname);
          Memo.AssignString(GrpFrom.Memo);
        }


        /// <summary>
        /// Compares the field selected by idx with the same field of grp.
        /// </summary>
        public Int32 __CLA___Compare(IQRecord grp, Int32 idx)
        {
          __CLA_QGrp_OldTempQ _grp = (__CLA_QGrp_OldTempQ)grp;
          
          int i;
          i = idx;
          // Index 0 compares TempId, 1 foldname and 2 Memo, and any other index throws
          // ArgumentOutOfRangeException. Only that field decides, so two records with equal TempId
          // compare as 0 even if their text differs.
          switch (i)
          {
          default:
            throw new ArgumentOutOfRangeException();
          case 0:
            int cmpTempId = ((IComparable)TempId).CompareTo(_grp.TempId);
            if (cmpTempId != 0)
              return cmpTempId;
            return 0;              
          case 2:
            // Text fields compare through ToString with String.CompareTo, which uses the current
            // culture rather than ordinal order.
            int cmpMemo = ((Object)(Memo)).ToString().CompareTo(((Object)(_grp.Memo)).ToString());
            if (cmpMemo != 0)
              return cmpMemo;
            return 0;              
          case 1:
            int cmpfoldname = ((Object)(foldname)).ToString().CompareTo(((Object)(_grp.foldname)).ToString());
            if (cmpfoldname != 0)
              return cmpfoldname;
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
        /// Returns the clone above as IQRecord, with both ClaString fields separate from this
        /// record.
        /// </summary>
        public IQRecord __CLA___Clone()
        {
          return ((IQRecord)__CLA____Clone());
        }
        
        /// <summary>
        /// Uses the explicit IClaClass method, which calls CGroup's __CLA_CopyFrom; a grp that is
        /// not a CGroup makes the cast throw.
        /// </summary>
        public void  __CLA___CopyFrom(IQRecord grp)
        {
          ((IClaClass)this).__CLA_CopyFrom(((CGroup)grp));
        }

        void IClaClass.__CLA_CopyFrom(object f) => base.__CLA_CopyFrom(f);
      }
      
      public OldTempQ()
      {
        __CLA___ClaInit();
      }
      
      public __CLA_QGrp_OldTempQ __CLA_RECORD { get { return (__CLA_QGrp_OldTempQ)m_rec; } }
      
      private void __CLA___ClaInit()
      {
        // The one record object this queue keeps as m_rec, created with a null prefix.
        m_rec = new __CLA_QGrp_OldTempQ((String)null);
      }
      
      /// <summary>
      /// Throws InvalidCastException unless the source is an OldTempQ; after the base copy, the
      /// source's current record is copied into this queue's record.
      /// </summary>
      public override void __CLA_CopyFrom(Object grpFrom)
      {
        OldTempQ grpp = (OldTempQ)grpFrom;
        base.__CLA_CopyFrom(grpFrom);
        
        ((IClaClass)m_rec).__CLA_CopyFrom(grpp.m_rec);
      }

      public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp) => Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);

      // wrapper for virtual function GetEnumerator(), which provides typed enumeration.
      public virtual System.Collections.Generic.IEnumerator<OldTempQ.__CLA_QGrp_OldTempQ> GetEnumerator()
      {
        // Wraps the base enumerator so foreach yields __CLA_QGrp_OldTempQ records without casts.
        return RTLSupport.GetTypedEnumerator<__CLA_QGrp_OldTempQ>(base.GetEnumerator());
      }
    }
    #endregion
}
