/*
 * Holds an in-memory queue whose records each carry an integer id and one text label. The queue
 * builds a single record buffer, m_rec, when it is constructed, and __CLA_RECORD exposes it as the
 * nested record type so fields can be set or read before queue operations. The nested class
 * resets, clones, copies and compares those two fields. Enumeration returns the stored entries
 * typed as the nested record.
 */
using System;
using System.ComponentModel;

using Clarion;
using String = Clarion.ClaString;

namespace loadDataReader
{
  [ClassType((EClassType)1), NotTypeOnlyAttribute()]
  internal class ModelCashTemplateFolderQ : CQueue, IClaClass , System.Collections.Generic.IEnumerable<ModelCashTemplateFolderQ.__CLA_QGrp_ModelCashTemplateFolderQ>
  {
    public static string[] __CLA____FldNames = new string[]{}
;
    public static System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();
    static ModelCashTemplateFolderQ()
    {
    }
    public ModelCashTemplateFolderQ() : base()
    {
      __CLA___ClaInit();
    }
    [ClassType((EClassType)(0))]
    public class __CLA_QGrp_ModelCashTemplateFolderQ : CGroup, IClaClass, IQRecord
    {
      /// <summary>
      /// The order here matches the Compare index: 0 is ModelCashTemplateFolderId and 1 is Label.
      /// Each index is one below the matching ClaOffset.
      /// </summary>
      public static string[] __CLA____FldNames = new string[]
      {
        "ModelCashTemplateFolderId",
        "Label"
      }
;
      public static System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();
      [ClaOffsetAttribute(1), ClaGroupOffsetAttribute(0)]
      public int ModelCashTemplateFolderId;
      [ClaOffsetAttribute(2), ClaGroupOffsetAttribute(0)]
      [FieldValueType((EFieldValueType)(1))]
      [ClaType((EClaType)(3))]
      public String Label;

      public static System.Collections.Hashtable __CLA____FldExtNamesID = new System.Collections.Hashtable();
      private int __CLA___AuxKey;
      public __CLA_QGrp_ModelCashTemplateFolderQ(string pre) : base(pre)
      {
        __CLA___ClaInit();
      }
      public __CLA_QGrp_ModelCashTemplateFolderQ(string pre, ref uint offset, int sz) : base(pre, ref offset, sz)
      {
        __CLA___ClaInit();
      }
      public __CLA_QGrp_ModelCashTemplateFolderQ() : base()
      {
        __CLA___ClaInit();
      }
      /// <summary>
      /// Gives the record a zero id and a new, separate Label String. All three constructors call
      /// this after their base constructor runs.
      /// </summary>
      private void __CLA___ClaInit()
      {
        ModelCashTemplateFolderId=0;
        Label = new String((String.EStringKind)(0));
      }
      public override CGroup __CLA____Clone()
      {
        // The base clone is followed by an explicit Label clone, so the copy holds its own String
        // instead of sharing this record's.
        __CLA_QGrp_ModelCashTemplateFolderQ __cla__target = (__CLA_QGrp_ModelCashTemplateFolderQ)(__CLA_QGrp_ModelCashTemplateFolderQ)base.__CLA____Clone();
        __cla__target.Label = (String)Label.Clone();
        return (CGroup)__cla__target;
      }
      public override void ___CLA_CopyFrom(object grpFrom)
      {
        __CLA_QGrp_ModelCashTemplateFolderQ f = (__CLA_QGrp_ModelCashTemplateFolderQ)grpFrom;
        base.___CLA_CopyFrom(grpFrom);
        ModelCashTemplateFolderId = f.ModelCashTemplateFolderId;
        // AssignString copies the text into the existing Label object and does not replace the
        // reference.
        Label.AssignString(f.Label);
      }
      /// <summary>
      /// idx 0 compares the ids numerically and idx 1 compares Label text with culture-sensitive
      /// string comparison. For example, id 3 against id 3 returns zero. Any other idx throws
      /// ArgumentOutOfRangeException.
      /// </summary>
      public int __CLA___Compare(IQRecord grp, int idx)
      {
        __CLA_QGrp_ModelCashTemplateFolderQ f = (__CLA_QGrp_ModelCashTemplateFolderQ)grp;
        switch (idx)
        {
        case 1:
          return Label.ToString().CompareTo(f.Label.ToString());
        case 0:
          return ModelCashTemplateFolderId.CompareTo(f.ModelCashTemplateFolderId);
        default:
          throw new System.ArgumentOutOfRangeException();
        }
      }
      public void __CLA___SetAuxKey(int auxKey)
      {
        // The stored value is returned unchanged by __CLA___GetAuxKey and is not used elsewhere in
        // this class.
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
        // Goes to the CGroup copy, not the typed ___CLA_CopyFrom override, after a cast that
        // throws InvalidCastException if grp is not a CGroup.
        base.__CLA_CopyFrom((CGroup)grp);
      }
      void IClaClass.__CLA_CopyFrom(object f)
      {
        base.__CLA_CopyFrom(f);
      }
    }
    public __CLA_QGrp_ModelCashTemplateFolderQ __CLA_RECORD
    {
      get
      {
        return (__CLA_QGrp_ModelCashTemplateFolderQ)m_rec;
      }
    }
    private void __CLA___ClaInit()
    {
      // Creates the record buffer that __CLA_RECORD returns. Without this call the property would
      // return null.
      m_rec = new __CLA_QGrp_ModelCashTemplateFolderQ((string)null);
    }
    public override void __CLA_CopyFrom(object grpFrom)
    {
      ModelCashTemplateFolderQ f = (ModelCashTemplateFolderQ)grpFrom;
      // Copies the base queue state first, then copies the source queue's current record into this
      // one's buffer.
      base.__CLA_CopyFrom(grpFrom);
      ((IClaClass)m_rec).__CLA_CopyFrom(f.m_rec);
    }
    public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(System.Type tp)
    {
      // Builds data-binding property descriptors for the requested type through the runtime
      // helper.
      return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
    }
    public virtual System.Collections.Generic.IEnumerator<__CLA_QGrp_ModelCashTemplateFolderQ> GetEnumerator()
    {
      // Adapts the base enumerator so each item comes out as the typed record.
      return Clarion.RTLSupport.GetTypedEnumerator<__CLA_QGrp_ModelCashTemplateFolderQ>(base.GetEnumerator());
    }
  }
}
