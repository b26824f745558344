/*
 * Holds an in-memory queue whose records pair two integer ids with two text labels. The outer
 * queue class creates one record buffer, m_rec, in its constructor and returns it typed through
 * __CLA_RECORD, so callers fill or read the fields there. The nested record class holds the fields
 * and handles cloning, copying and comparison of one chosen field. Enumerating the queue yields
 * each stored entry as that nested record type.
 */
using System;
using System.ComponentModel;

using Clarion;
using String = Clarion.ClaString;

namespace loadDataReader
{
  [ClassType((EClassType)1), NotTypeOnlyAttribute()]
  internal class LinkedScenQ : CQueue, IClaClass , System.Collections.Generic.IEnumerable<LinkedScenQ.__CLA_QGrp_LinkedScenQ>
  {
    public static string[] __CLA____FldNames = new string[]{}
;
    public static System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();
    static LinkedScenQ()
    {
    }
    public LinkedScenQ() : base()
    {
      __CLA___ClaInit();
    }
    [ClassType((EClassType)(0))]
    public class __CLA_QGrp_LinkedScenQ : CGroup, IClaClass, IQRecord
    {
      /// <summary>
      /// Field names in declaration order. A name's index here is the idx that __CLA___Compare
      /// takes and is one less than its ClaOffset, so "parlab" is index 2 and offset 3.
      /// </summary>
      public static string[] __CLA____FldNames = new string[]
      {
        "parid",
        "childid",
        "parlab",
        "childlab"
      }
;
      public static System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();
      [ClaOffsetAttribute(1), ClaGroupOffsetAttribute(0)]
      public int parid;
      [ClaOffsetAttribute(2), ClaGroupOffsetAttribute(0)]
      public int childid;
      [ClaOffsetAttribute(3), ClaGroupOffsetAttribute(0)]
      [FieldValueType((EFieldValueType)(1))]
      [ClaType((EClaType)(3))]
      public String parlab;
      [ClaOffsetAttribute(4), ClaGroupOffsetAttribute(0)]
      [FieldValueType((EFieldValueType)(1))]
      [ClaType((EClaType)(3))]
      public String childlab;

      public static System.Collections.Hashtable __CLA____FldExtNamesID = new System.Collections.Hashtable();
      private int __CLA___AuxKey;
      public __CLA_QGrp_LinkedScenQ(string pre) : base(pre)
      {
        __CLA___ClaInit();
      }
      public __CLA_QGrp_LinkedScenQ(string pre, ref uint offset, int sz) : base(pre, ref offset, sz)
      {
        __CLA___ClaInit();
      }
      public __CLA_QGrp_LinkedScenQ() : base()
      {
        __CLA___ClaInit();
      }
      /// <summary>
      /// Every constructor calls this after its base constructor. It sets both ids to zero and
      /// gives each label a new String, so no two records share a label object.
      /// </summary>
      private void __CLA___ClaInit()
      {
        parid=0;
        childid=0;
        parlab = new String((String.EStringKind)(0));
        childlab = new String((String.EStringKind)(0));
      }
      public override CGroup __CLA____Clone()
      {
        // Starts from the base clone, then puts fresh clones of both labels into the copy, so
        // later edits to the copy's labels do not touch this record's String objects.
        __CLA_QGrp_LinkedScenQ __cla__target = (__CLA_QGrp_LinkedScenQ)(__CLA_QGrp_LinkedScenQ)base.__CLA____Clone();
        __cla__target.parlab = (String)parlab.Clone();
        __cla__target.childlab = (String)childlab.Clone();
        return (CGroup)__cla__target;
      }
      public override void ___CLA_CopyFrom(object grpFrom)
      {
        __CLA_QGrp_LinkedScenQ f = (__CLA_QGrp_LinkedScenQ)grpFrom;
        base.___CLA_CopyFrom(grpFrom);
        parid = f.parid;
        childid = f.childid;
        // AssignString writes the source text into this record's own String, so the field keeps
        // its object and does not start pointing at the source's.
        parlab.AssignString(f.parlab);
        childlab.AssignString(f.childlab);
      }
      /// <summary>
      /// Compares the single field picked by idx (0 parid, 1 childid, 2 parlab, 3 childlab) and
      /// returns negative, zero or positive. Any other idx throws ArgumentOutOfRangeException. For
      /// example, with idx 0, parid 5 against parid 9 gives a negative result.
      /// </summary>
      public int __CLA___Compare(IQRecord grp, int idx)
      {
        __CLA_QGrp_LinkedScenQ f = (__CLA_QGrp_LinkedScenQ)grp;
        switch (idx)
        {
        case 1:
          return childid.CompareTo(f.childid);
        case 2:
          // Labels are turned into .NET strings and compared with string.CompareTo, which is
          // culture-sensitive, not ordinal.
          return parlab.ToString().CompareTo(f.parlab.ToString());
        case 0:
          return parid.CompareTo(f.parid);
        case 3:
          return childlab.ToString().CompareTo(f.childlab.ToString());
        default:
          throw new System.ArgumentOutOfRangeException();
        }
      }
      public void __CLA___SetAuxKey(int auxKey)
      {
        // Stores an extra integer that only __CLA___GetAuxKey reads back in this class.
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
        // Skips the typed ___CLA_CopyFrom and calls the CGroup copy directly. An argument that is
        // not a CGroup throws InvalidCastException at the cast.
        base.__CLA_CopyFrom((CGroup)grp);
      }
      void IClaClass.__CLA_CopyFrom(object f)
      {
        base.__CLA_CopyFrom(f);
      }
    }
    public __CLA_QGrp_LinkedScenQ __CLA_RECORD
    {
      get
      {
        return (__CLA_QGrp_LinkedScenQ)m_rec;
      }
    }
    private void __CLA___ClaInit()
    {
      // The buffer is built with a null prefix. __CLA_RECORD casts m_rec back to the nested type
      // on every read.
      m_rec = new __CLA_QGrp_LinkedScenQ((string)null);
    }
    public override void __CLA_CopyFrom(object grpFrom)
    {
      LinkedScenQ f = (LinkedScenQ)grpFrom;
      // Copies queue-level state through the base first, then copies the other queue's record
      // buffer into this queue's buffer.
      base.__CLA_CopyFrom(grpFrom);
      ((IClaClass)m_rec).__CLA_CopyFrom(f.m_rec);
    }
    public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(System.Type tp)
    {
      return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
    }
    public virtual System.Collections.Generic.IEnumerator<__CLA_QGrp_LinkedScenQ> GetEnumerator()
    {
      // Wraps the untyped base enumerator so that foreach yields the typed record.
      return Clarion.RTLSupport.GetTypedEnumerator<__CLA_QGrp_LinkedScenQ>(base.GetEnumerator());
    }
  }
}
