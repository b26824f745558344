/*
 * Holds an in-memory queue whose records combine three integer ids, two integer basis values, two
 * yes/no flags and a .NET string. The queue owns one record buffer, m_rec, made in its constructor
 * and exposed through __CLA_RECORD for filling and reading. The nested record class resets,
 * clones, copies and compares fields by index. The comparison covers seven of the eight fields,
 * because BinForm has no index there. Enumeration returns stored entries as the typed record.
 */
using System;
using System.ComponentModel;

using Clarion;
using String = Clarion.ClaString;

namespace loadDataReader
{
  [ClassType((EClassType)1), NotTypeOnlyAttribute()]
  internal class PhaseProd : CQueue, IClaClass , System.Collections.Generic.IEnumerable<PhaseProd.__CLA_QGrp_PhaseProd>
  {
    public static string[] __CLA____FldNames = new string[]{}
;
    public static System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();
    static PhaseProd()
    {
    }
    public PhaseProd() : base()
    {
      __CLA___ClaInit();
    }
    [ClassType((EClassType)(0))]
    public class __CLA_QGrp_PhaseProd : CGroup, IClaClass, IQRecord
    {
      /// <summary>
      /// Name order matches ClaOffset 1 to 8 and Compare index 0 to 7. Compare has no case for
      /// index 7, "BinForm".
      /// </summary>
      public static string[] __CLA____FldNames = new string[]
      {
        "PhaseConfigId",
        "CorpProdId",
        "PhaseConfigProductId",
        "ProjBasis",
        "HistBasis",
        "NeedsForm",
        "isRequired",
        "BinForm"
      }
;
      public static System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();
      [ClaOffsetAttribute(1), ClaGroupOffsetAttribute(0)]
      public int PhaseConfigId;
      [ClaOffsetAttribute(2), ClaGroupOffsetAttribute(0)]
      public int CorpProdId;
      [ClaOffsetAttribute(3), ClaGroupOffsetAttribute(0)]
      public int PhaseConfigProductId;
      [ClaOffsetAttribute(4), ClaGroupOffsetAttribute(0)]
      public int ProjBasis;
      [ClaOffsetAttribute(5), ClaGroupOffsetAttribute(0)]
      public int HistBasis;
      [ClaOffsetAttribute(6), ClaGroupOffsetAttribute(0)]
      public bool NeedsForm;
      [ClaOffsetAttribute(7), ClaGroupOffsetAttribute(0)]
      public bool isRequired;
      /// <summary>
      /// Unlike the other records' text fields, this is a plain .NET string with no ClaType or
      /// FieldValueType attribute.
      /// </summary>
      [ClaOffsetAttribute(8), ClaGroupOffsetAttribute(0)]
      public string BinForm;

      public static System.Collections.Hashtable __CLA____FldExtNamesID = new System.Collections.Hashtable();
      private int __CLA___AuxKey;
      public __CLA_QGrp_PhaseProd(string pre) : base(pre)
      {
        __CLA___ClaInit();
      }
      public __CLA_QGrp_PhaseProd(string pre, ref uint offset, int sz) : base(pre, ref offset, sz)
      {
        __CLA___ClaInit();
      }
      public __CLA_QGrp_PhaseProd() : base()
      {
        __CLA___ClaInit();
      }
      /// <summary>
      /// Sets the five integers to zero and both flags to false. BinForm is not assigned here, so a
      /// new record's BinForm is null unless the base constructor sets it.
      /// </summary>
      private void __CLA___ClaInit()
      {
        PhaseConfigId=0;
        CorpProdId=0;
        PhaseConfigProductId=0;
        ProjBasis=0;
        HistBasis=0;
        NeedsForm=false;
        isRequired=false;
      }
      public override CGroup __CLA____Clone()
      {
        // There is no String field to clone separately here, so the result is exactly what the
        // base clone returns.
        __CLA_QGrp_PhaseProd __cla__target = (__CLA_QGrp_PhaseProd)(__CLA_QGrp_PhaseProd)base.__CLA____Clone();
        return (CGroup)__cla__target;
      }
      public override void ___CLA_CopyFrom(object grpFrom)
      {
        __CLA_QGrp_PhaseProd f = (__CLA_QGrp_PhaseProd)grpFrom;
        base.___CLA_CopyFrom(grpFrom);
        // Plain field assignments. BinForm is a .NET string, so it is copied by reference, and
        // strings are immutable.
        PhaseConfigId = f.PhaseConfigId;
        CorpProdId = f.CorpProdId;
        PhaseConfigProductId = f.PhaseConfigProductId;
        ProjBasis = f.ProjBasis;
        HistBasis = f.HistBasis;
        NeedsForm = f.NeedsForm;
        isRequired = f.isRequired;
        BinForm = f.BinForm;
      }
      /// <summary>
      /// Compares the field picked by idx: 0 PhaseConfigId, 1 CorpProdId, 2 PhaseConfigProductId, 3
      /// ProjBasis, 4 HistBasis, 5 NeedsForm, 6 isRequired. idx 7 and any other value throw
      /// ArgumentOutOfRangeException. For example, ProjBasis 2 against 1 with idx 3 gives a
      /// positive result.
      /// </summary>
      public int __CLA___Compare(IQRecord grp, int idx)
      {
        __CLA_QGrp_PhaseProd f = (__CLA_QGrp_PhaseProd)grp;
        switch (idx)
        {
        case 1:
          return CorpProdId.CompareTo(f.CorpProdId);
        case 6:
          // bool.CompareTo puts false before true, so a record that is not required sorts ahead of
          // a required one.
          return isRequired.CompareTo(f.isRequired);
        case 2:
          return PhaseConfigProductId.CompareTo(f.PhaseConfigProductId);
        case 5:
          return NeedsForm.CompareTo(f.NeedsForm);
        case 3:
          return ProjBasis.CompareTo(f.ProjBasis);
        case 0:
          return PhaseConfigId.CompareTo(f.PhaseConfigId);
        case 4:
          return HistBasis.CompareTo(f.HistBasis);
        default:
          throw new System.ArgumentOutOfRangeException();
        }
      }
      public void __CLA___SetAuxKey(int auxKey)
      {
        // Holds an extra integer that only __CLA___GetAuxKey returns in this class.
        __CLA___AuxKey = auxKey;
      }
      public int __CLA___GetAuxKey()
      {
        return __CLA___AuxKey;
      }
      public IQRecord __CLA___Clone()
      {
        return (IQRecord)__CLA____Clone();
      }
      public void __CLA___CopyFrom(IQRecord grp)
      {
        // Uses the CGroup copy directly, not the typed ___CLA_CopyFrom. The cast throws
        // InvalidCastException for a non-CGroup argument.
        base.__CLA_CopyFrom((CGroup)grp);
      }
      void IClaClass.__CLA_CopyFrom(object f)
      {
        base.__CLA_CopyFrom(f);
      }
    }
    public __CLA_QGrp_PhaseProd __CLA_RECORD
    {
      get
      {
        return (__CLA_QGrp_PhaseProd)m_rec;
      }
    }
    private void __CLA___ClaInit()
    {
      // Creates the buffer that __CLA_RECORD hands out. It is built with a null prefix.
      m_rec = new __CLA_QGrp_PhaseProd((string)null);
    }
    public override void __CLA_CopyFrom(object grpFrom)
    {
      PhaseProd f = (PhaseProd)grpFrom;
      // Copies the base queue state, then the source queue's record buffer into this queue's
      // buffer.
      base.__CLA_CopyFrom(grpFrom);
      ((IClaClass)m_rec).__CLA_CopyFrom(f.m_rec);
    }
    public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(System.Type tp)
    {
      return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
    }
    public virtual System.Collections.Generic.IEnumerator<__CLA_QGrp_PhaseProd> GetEnumerator()
    {
      // Wraps the base enumerator so that items come out as the typed record.
      return Clarion.RTLSupport.GetTypedEnumerator<__CLA_QGrp_PhaseProd>(base.GetEnumerator());
    }
  }
}
