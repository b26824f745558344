/*
 * Holds an in-memory queue whose records carry an id, a parent id, a text label, a second integer
 * id and a yes/no flag. The queue creates one record buffer, m_rec, in its constructor and exposes
 * it through __CLA_RECORD. Callers set fields on that buffer and read them back from it. The
 * nested record class resets its fields, clones and copies records, and compares any one field by
 * index. Enumeration yields each stored entry as that record type.
 */
using System;
using System.ComponentModel;

using Clarion;
using String = Clarion.ClaString;

namespace loadDataReader
{
  [ClassType((EClassType)1), NotTypeOnlyAttribute()]
  internal class ModelCashTemplateQ : CQueue, IClaClass , System.Collections.Generic.IEnumerable<ModelCashTemplateQ.__CLA_QGrp_ModelCashTemplateQ>
  {
    public static string[] __CLA____FldNames = new string[]{}
;
    public static System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();
    static ModelCashTemplateQ()
    {
    }
    public ModelCashTemplateQ() : base()
    {
      __CLA___ClaInit();
    }
    [ClassType((EClassType)(0))]
    public class __CLA_QGrp_ModelCashTemplateQ : CGroup, IClaClass, IQRecord
    {
      /// <summary>
      /// Field names in the order of both ClaOffset (1 to 5) and the Compare index (0 to 4). For
      /// example, "TplId" is offset 4 and index 3.
      /// </summary>
      public static string[] __CLA____FldNames = new string[]
      {
        "ModelCashTemplateId",
        "parentid",
        "Label",
        "TplId",
        "DontAddForms"
      }
;
      public static System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();
      [ClaOffsetAttribute(1), ClaGroupOffsetAttribute(0)]
      public int ModelCashTemplateId;
      [ClaOffsetAttribute(2), ClaGroupOffsetAttribute(0)]
      public int parentid;
      [ClaOffsetAttribute(3), ClaGroupOffsetAttribute(0)]
      [FieldValueType((EFieldValueType)(1))]
      [ClaType((EClaType)(3))]
      public String Label;
      [ClaOffsetAttribute(4), ClaGroupOffsetAttribute(0)]
      public int TplId;
      [ClaOffsetAttribute(5), ClaGroupOffsetAttribute(0)]
      public bool DontAddForms;

      public static System.Collections.Hashtable __CLA____FldExtNamesID = new System.Collections.Hashtable();
      private int __CLA___AuxKey;
      public __CLA_QGrp_ModelCashTemplateQ(string pre) : base(pre)
      {
        __CLA___ClaInit();
      }
      public __CLA_QGrp_ModelCashTemplateQ(string pre, ref uint offset, int sz) : base(pre, ref offset, sz)
      {
        __CLA___ClaInit();
      }
      public __CLA_QGrp_ModelCashTemplateQ() : base()
      {
        __CLA___ClaInit();
      }
      /// <summary>
      /// Zeroes the three integers, clears the flag to false and gives Label its own new String.
      /// Each constructor runs this after its base constructor.
      /// </summary>
      private void __CLA___ClaInit()
      {
        ModelCashTemplateId=0;
        parentid=0;
        Label = new String((String.EStringKind)(0));
        TplId=0;
        DontAddForms=false;
      }
      public override CGroup __CLA____Clone()
      {
        // Only Label needs an explicit clone here. The other fields are value types, so the base
        // clone leaves the copy with no shared reference through them.
        __CLA_QGrp_ModelCashTemplateQ __cla__target = (__CLA_QGrp_ModelCashTemplateQ)(__CLA_QGrp_ModelCashTemplateQ)base.__CLA____Clone();
        __cla__target.Label = (String)Label.Clone();
        return (CGroup)__cla__target;
      }
      public override void ___CLA_CopyFrom(object grpFrom)
      {
        __CLA_QGrp_ModelCashTemplateQ f = (__CLA_QGrp_ModelCashTemplateQ)grpFrom;
        base.___CLA_CopyFrom(grpFrom);
        ModelCashTemplateId = f.ModelCashTemplateId;
        parentid = f.parentid;
        // Label takes the source text through AssignString, so this record keeps its own String
        // object.
        Label.AssignString(f.Label);
        TplId = f.TplId;
        DontAddForms = f.DontAddForms;
      }
      /// <summary>
      /// Compares the field picked by idx: 0 the id, 1 parentid, 2 Label, 3 TplId and 4
      /// DontAddForms. Any other idx throws ArgumentOutOfRangeException.
      /// </summary>
      public int __CLA___Compare(IQRecord grp, int idx)
      {
        __CLA_QGrp_ModelCashTemplateQ f = (__CLA_QGrp_ModelCashTemplateQ)grp;
        switch (idx)
        {
        case 0:
          return ModelCashTemplateId.CompareTo(f.ModelCashTemplateId);
        case 4:
          // bool.CompareTo orders false before true, so a record with DontAddForms false compared
          // with one that has true gives a negative result.
          return DontAddForms.CompareTo(f.DontAddForms);
        case 2:
          // Label is compared as a .NET string with the culture-sensitive string.CompareTo.
          return Label.ToString().CompareTo(f.Label.ToString());
        case 1:
          return parentid.CompareTo(f.parentid);
        case 3:
          return TplId.CompareTo(f.TplId);
        default:
          throw new System.ArgumentOutOfRangeException();
        }
      }
      public void __CLA___SetAuxKey(int auxKey)
      {
        // Only __CLA___GetAuxKey reads this stored value back within this class.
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
        // Casts to CGroup and uses the base copy. A grp that is not a CGroup throws
        // InvalidCastException.
        base.__CLA_CopyFrom((CGroup)grp);
      }
      void IClaClass.__CLA_CopyFrom(object f)
      {
        base.__CLA_CopyFrom(f);
      }
    }
    public __CLA_QGrp_ModelCashTemplateQ __CLA_RECORD
    {
      get
      {
        return (__CLA_QGrp_ModelCashTemplateQ)m_rec;
      }
    }
    private void __CLA___ClaInit()
    {
      // The record buffer gets a null prefix and is replaced only if something assigns m_rec
      // again.
      m_rec = new __CLA_QGrp_ModelCashTemplateQ((string)null);
    }
    public override void __CLA_CopyFrom(object grpFrom)
    {
      ModelCashTemplateQ f = (ModelCashTemplateQ)grpFrom;
      // Base queue state is copied before the source queue's record buffer is copied into this
      // queue's buffer.
      base.__CLA_CopyFrom(grpFrom);
      ((IClaClass)m_rec).__CLA_CopyFrom(f.m_rec);
    }
    public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(System.Type tp)
    {
      return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
    }
    public virtual System.Collections.Generic.IEnumerator<__CLA_QGrp_ModelCashTemplateQ> GetEnumerator()
    {
      // Turns the untyped base enumerator into one that yields the typed record.
      return Clarion.RTLSupport.GetTypedEnumerator<__CLA_QGrp_ModelCashTemplateQ>(base.GetEnumerator());
    }
  }
}
