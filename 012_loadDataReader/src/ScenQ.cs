/*
 * Holds an in-memory queue whose records each pair an integer id with a text label. The queue
 * builds its one record buffer, m_rec, during construction and returns it typed through
 * __CLA_RECORD. Callers work on the fields through that buffer. The nested record class resets,
 * clones, copies and compares its two fields. Enumeration yields stored entries as that record
 * type.
 */
using System;
using System.ComponentModel;

using Clarion;
using String = Clarion.ClaString;

namespace loadDataReader
{
  [ClassType((EClassType)1), NotTypeOnlyAttribute()]
  internal class ScenQ : CQueue, IClaClass , System.Collections.Generic.IEnumerable<ScenQ.__CLA_QGrp_ScenQ>
  {
    public static string[] __CLA____FldNames = new string[]{}
;
    public static System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();
    static ScenQ()
    {
    }
    public ScenQ() : base()
    {
      __CLA___ClaInit();
    }
    [ClassType((EClassType)(0))]
    public class __CLA_QGrp_ScenQ : CGroup, IClaClass, IQRecord
    {
      /// <summary>
      /// Index 0 is "scenid" and index 1 is "label", the same numbering __CLA___Compare uses. Each
      /// index is one below the field's ClaOffset.
      /// </summary>
      public static string[] __CLA____FldNames = new string[]
      {
        "scenid",
        "label"
      }
;
      public static System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();
      [ClaOffsetAttribute(1), ClaGroupOffsetAttribute(0)]
      public int scenid;
      [ClaOffsetAttribute(2), ClaGroupOffsetAttribute(0)]
      [FieldValueType((EFieldValueType)(1))]
      [ClaType((EClaType)(3))]
      public String label;

      public static System.Collections.Hashtable __CLA____FldExtNamesID = new System.Collections.Hashtable();
      private int __CLA___AuxKey;
      public __CLA_QGrp_ScenQ(string pre) : base(pre)
      {
        __CLA___ClaInit();
      }
      public __CLA_QGrp_ScenQ(string pre, ref uint offset, int sz) : base(pre, ref offset, sz)
      {
        __CLA___ClaInit();
      }
      public __CLA_QGrp_ScenQ() : base()
      {
        __CLA___ClaInit();
      }
      /// <summary>
      /// Resets scenid to zero and gives label a new String. This runs after the base constructor
      /// in every constructor.
      /// </summary>
      private void __CLA___ClaInit()
      {
        scenid=0;
        label = new String((String.EStringKind)(0));
      }
      public override CGroup __CLA____Clone()
      {
        __CLA_QGrp_ScenQ __cla__target = (__CLA_QGrp_ScenQ)(__CLA_QGrp_ScenQ)base.__CLA____Clone();
        // The copy gets its own clone of label, so editing the copy's label leaves this record's
        // String unchanged.
        __cla__target.label = (String)label.Clone();
        return (CGroup)__cla__target;
      }
      public override void ___CLA_CopyFrom(object grpFrom)
      {
        __CLA_QGrp_ScenQ f = (__CLA_QGrp_ScenQ)grpFrom;
        base.___CLA_CopyFrom(grpFrom);
        scenid = f.scenid;
        // AssignString fills this record's existing label with the source text and keeps the
        // object reference.
        label.AssignString(f.label);
      }
      /// <summary>
      /// idx 1 compares label text culture-sensitively and idx 0 compares scenid. For example,
      /// scenid 7 against 7 returns zero. Other values throw ArgumentOutOfRangeException.
      /// </summary>
      public int __CLA___Compare(IQRecord grp, int idx)
      {
        __CLA_QGrp_ScenQ f = (__CLA_QGrp_ScenQ)grp;
        switch (idx)
        {
        case 1:
          return label.ToString().CompareTo(f.label.ToString());
        case 0:
          return scenid.CompareTo(f.scenid);
        default:
          throw new System.ArgumentOutOfRangeException();
        }
      }
      public void __CLA___SetAuxKey(int auxKey)
      {
        // Only __CLA___GetAuxKey reads this value within this class.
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
        // Casts to CGroup and calls the base copy. A non-CGroup argument throws
        // InvalidCastException.
        base.__CLA_CopyFrom((CGroup)grp);
      }
      void IClaClass.__CLA_CopyFrom(object f)
      {
        base.__CLA_CopyFrom(f);
      }
    }
    public __CLA_QGrp_ScenQ __CLA_RECORD
    {
      get
      {
        return (__CLA_QGrp_ScenQ)m_rec;
      }
    }
    private void __CLA___ClaInit()
    {
      m_rec = new __CLA_QGrp_ScenQ((string)null);
    }
    public override void __CLA_CopyFrom(object grpFrom)
    {
      ScenQ f = (ScenQ)grpFrom;
      // Copies the base queue state first, then copies the source queue's record buffer into this
      // queue's buffer.
      base.__CLA_CopyFrom(grpFrom);
      ((IClaClass)m_rec).__CLA_CopyFrom(f.m_rec);
    }
    public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(System.Type tp)
    {
      return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
    }
    public virtual System.Collections.Generic.IEnumerator<__CLA_QGrp_ScenQ> GetEnumerator()
    {
      // Exposes the base enumerator's items as the typed record.
      return Clarion.RTLSupport.GetTypedEnumerator<__CLA_QGrp_ScenQ>(base.GetEnumerator());
    }
  }
}
