#pragma warning disable 169
#pragma warning disable 414
#pragma warning disable 618
namespace loadDataReader
{
  using System;
  using System.Collections;
  using System.ComponentModel;
  using Clarion;
  
  public partial class For_FileCl : claTableClass
  {
    public partial class pif : CQueue
    {
      /// <summary>
      /// Record for pif with one 4-byte int, matching ClaGroupSize(4). Store and Retrieve move it
      /// to and from a CGroupBuffer at a caller-given offset.
      /// </summary>
      [ClaGroupOffset(0)]
      [ClaGroupSize(4)]
      [ClassType(EClassType.ClaQueueRecord)]
      public class __CLA_QGrp_pif : CGroup, IClaClass, IQRecord
      {
        /// <summary>
        /// Static field names, one per field and in declaration order; the record's Compare index
        /// follows the same order.
        /// </summary>
        public  static string[] __CLA____FldNames;
        public  static Hashtable __CLA____FldExtNames;
        /// <summary>
        /// ClaOffset(1) makes this the first field, so it is index 0 in __CLA___Compare.
        /// </summary>
        [ClaGroupOffset(0)]
        [ClaOffset(1)]
        public int prodid;
        public static Hashtable __CLA____FldExtNamesID;
        /// <summary>
        /// Set and read only through __CLA___SetAuxKey and __CLA___GetAuxKey; nothing else in this
        /// record reads it.
        /// </summary>
        private int __CLA___AuxKey;
        /// <summary>
        /// Runs once per type, so every instance shares these arrays and tables.
        /// </summary>
        static __CLA_QGrp_pif()
        {
          string[] __CLA____FldNames_temp = { "prodid" };
          __CLA____FldNames = __CLA____FldNames_temp;
          __CLA____FldExtNames = new Hashtable();
          __CLA____FldExtNamesID = new Hashtable();
        }
        /// <summary>
        /// pre is passed to CGroup unchanged; the queue constructors below pass null.
        /// </summary>
        public __CLA_QGrp_pif(string pre) : base(pre)
        {
          __CLA___ClaInit();
        }
        /// <summary>
        /// The base constructor takes offset by ref, so it can move the caller's running offset
        /// while the group is laid out inside a larger buffer.
        /// </summary>
        public __CLA_QGrp_pif(string pre, ref uint offset, int sz) : base(pre, ref offset, sz)
        {
          __CLA___ClaInit();
        }
        public __CLA_QGrp_pif()
        {
          __CLA___ClaInit();
        }
        /// <summary>
        /// Called by every constructor, so a new record starts with prodid at 0 whichever
        /// constructor was used.
        /// </summary>
        private void __CLA___ClaInit()
        {
          uint tmpOffs = m_offset;
          prodid = 0;
          RTLSupport.ModOffset(ref tmpOffs, 4);
        }
        /// <summary>
        /// Only the base clone is needed here because prodid is a value type.
        /// </summary>
        public override CGroup __CLA____Clone()
        {
          __CLA_QGrp_pif tmpGrp = (__CLA_QGrp_pif) base.__CLA____Clone();

          return tmpGrp;
        }
        /// <summary>
        /// The cast throws InvalidCastException if grpFrom is any other record type; base state is
        /// copied before prodid.
        /// </summary>
        public override void ___CLA_CopyFrom(object grpFrom)
        {
          __CLA_QGrp_pif src_grp = (__CLA_QGrp_pif) grpFrom;
          base.___CLA_CopyFrom(grpFrom); 
          prodid = src_grp.prodid;
        }
        /// <summary>
        /// Writes prodid as 4 bytes at __CLA___offset and returns the next free offset, so calls
        /// can be chained: starting at 8, it writes bytes 8 to 11 and returns 12.
        /// </summary>
        public int __CLA____Store(CGroupBuffer __buf, int __CLA___offset)
        {
          __buf.SetSystem_Int32(prodid, __CLA___offset);
          __CLA___offset += 4;
          return __CLA___offset;
        }
        /// <summary>
        /// Reads the 4 bytes at __CLA___offset into prodid, raises OnPropertyChanged so bound
        /// listeners see the new value, and returns the offset advanced by 4.
        /// </summary>
        public int __CLA____Retrieve(CGroupBuffer __buf, int __CLA___offset)
        {
          __buf.GetSystem_Int32(ref prodid, __CLA___offset);
          __CLA___offset += 4;
          OnPropertyChanged();
          return __CLA___offset;
        }
        /// <summary>
        /// Fixed at 4, the size of the single int; it must match what __CLA____Store writes.
        /// </summary>
        public override int __CLA___GetSize()
        {
          int sz = 0;
          sz += 4;
          return sz;
        }
        /// <summary>
        /// Whole-record store and retrieve always start at offset 0 of the buffer.
        /// </summary>
        public override void __CLA___Store(CGroupBuffer __buf)
        {
          __CLA____Store(__buf, 0);
        }
        public override void __CLA___Retrieve(CGroupBuffer __buf)
        {
          __CLA____Retrieve(__buf, 0);
        }
        /// <summary>
        /// Compares this record with grp on the field at zero-based index idx and returns negative,
        /// zero or positive; grp must be the same record type or the cast throws.
        /// </summary>
        public int __CLA___Compare(IQRecord grp, int idx)
        {
          __CLA_QGrp_pif src_grp = (__CLA_QGrp_pif) grp;

          switch (idx)
          {
            case 0:
              return ((IComparable) prodid).CompareTo(src_grp.prodid);
            default:
              // Any idx other than 0 throws, since pif has only one field.
              throw new ArgumentOutOfRangeException();
          }
        }
        public void __CLA___SetAuxKey(int auxKey)
        {
          __CLA___AuxKey = auxKey;
        }
        public int __CLA___GetAuxKey()
        {
          return __CLA___AuxKey;
        }
        /// <summary>
        /// Wraps the CGroup clone so it can be returned as an IQRecord.
        /// </summary>
        public IQRecord __CLA___Clone()
        {
          return (IQRecord) __CLA____Clone();
        }
        /// <summary>
        /// Goes to the base __CLA_CopyFrom, not to the ___CLA_CopyFrom override above; the cast
        /// throws if grp is not a CGroup.
        /// </summary>
        public void __CLA___CopyFrom(IQRecord grp)
        {
          base.__CLA_CopyFrom((CGroup) grp);
        }
        void IClaClass.__CLA_CopyFrom(object grpFrom)
        {
          base.__CLA_CopyFrom(grpFrom);
        }
      }
    }

    /// <summary>
    /// Queue of formula rows; its one record in m_rec is exposed through __CLA_RECORD.
    /// </summary>
    [ClassType(EClassType.Dim)]
    [NotTypeOnly]
    public class CashFormQ : CQueue, System.Collections.Generic.IEnumerable<CashFormQ.__CLA_QGrp_CashFormQ>
    {
      /// <summary>
      /// Twelve fields in ClaOffset order 1 to 12, and Compare indexes 0 to 11 follow that order:
      /// index 3, for example, is formstr at ClaOffset 4.
      /// </summary>
      [ClassType(EClassType.ClaQueueRecord)]
      public class __CLA_QGrp_CashFormQ : CGroup, IClaClass, IQRecord
      {
        public  static string[] __CLA____FldNames;
        public  static Hashtable __CLA____FldExtNames;
        [ClaGroupOffset(0)]
        [ClaOffset(1)]
        public int lseid;
        [ClaGroupOffset(0)]
        [ClaOffset(2)]
        public int CorpProductId;
        [ClaGroupOffset(0)]
        [ClaOffset(3)]
        public int TemplId;
        /// <summary>
        /// Variable-length ClaString, marked BinaryData, so its content is treated as raw bytes
        /// rather than text.
        /// </summary>
        [ClaGroupOffset(0)]
        [ClaOffset(4)]
        [ClaType(EClaType.String)]
        [FieldValueType(EFieldValueType.BinaryData)]
        public ClaString formstr;
        [ClaGroupOffset(0)]
        [ClaOffset(5)]
        public bool isDisabled;
        [ClaGroupOffset(0)]
        [ClaOffset(6)]
        public int interestType;
        [ClaGroupOffset(0)]
        [ClaOffset(7)]
        public bool ConvCurr;
        [ClaGroupOffset(0)]
        [ClaOffset(8)]
        public bool sumAcrossCases;
        [ClaGroupOffset(0)]
        [ClaOffset(9)]
        public bool AnnualSum;
        [ClaGroupOffset(0)]
        [ClaOffset(10)]
        public int RepProduct;
        [ClaGroupOffset(0)]
        [ClaOffset(11)]
        public int RepStream;
        [ClaGroupOffset(0)]
        [ClaOffset(12)]
        public bool AffectEcl;
        public static Hashtable __CLA____FldExtNamesID;
        private int __CLA___AuxKey;
        static __CLA_QGrp_CashFormQ()
        {
          // Order must match the ClaOffset values and the Compare cases; inserting a name shifts
          // every index after it.
          string[] __CLA____FldNames_temp = { "lseid", "CorpProductId", "TemplId", "formstr", "isDisabled", "interestType", "ConvCurr", "sumAcrossCases", "AnnualSum", "RepProduct", "RepStream", "AffectEcl" };
          __CLA____FldNames = __CLA____FldNames_temp;
          __CLA____FldExtNames = new Hashtable();
          __CLA____FldExtNamesID = new Hashtable();
        }
        public __CLA_QGrp_CashFormQ(string pre) : base(pre)
        {
          __CLA___ClaInit();
        }
        public __CLA_QGrp_CashFormQ(string pre, ref uint offset, int sz) : base(pre, ref offset, sz)
        {
          __CLA___ClaInit();
        }
        public __CLA_QGrp_CashFormQ()
        {
          __CLA___ClaInit();
        }
        /// <summary>
        /// Sets all twelve fields and gives formstr a fresh empty ASTRING, so a new record never
        /// holds a null formstr.
        /// </summary>
        private void __CLA___ClaInit()
        {
          lseid = 0;
          CorpProductId = 0;
          TemplId = 0;
          formstr = new ClaString(ClaString.EStringKind.ASTRING);
          isDisabled = false;
          interestType = 0;
          ConvCurr = false;
          sumAcrossCases = false;
          AnnualSum = false;
          RepProduct = 0;
          RepStream = 0;
          AffectEcl = false;
        }
        /// <summary>
        /// After the base clone, the copy's formstr is set to formstr.Clone(), so editing the
        /// copy's formula goes through a different object from this record's formstr.
        /// </summary>
        public override CGroup __CLA____Clone()
        {
          __CLA_QGrp_CashFormQ tmpGrp = (__CLA_QGrp_CashFormQ) base.__CLA____Clone();
          tmpGrp.formstr = (ClaString) formstr.Clone();
          return tmpGrp;
        }
        /// <summary>
        /// Copies every field after the base state; the cast throws if grpFrom is not this record
        /// type.
        /// </summary>
        public override void ___CLA_CopyFrom(object grpFrom)
        {
          __CLA_QGrp_CashFormQ src_grp = (__CLA_QGrp_CashFormQ) grpFrom;
          base.___CLA_CopyFrom(grpFrom);
          lseid = src_grp.lseid;
          CorpProductId = src_grp.CorpProductId;
          TemplId = src_grp.TemplId;
          // AssignString writes the source text into this record's existing ClaString instead of
          // taking the source's reference, so the two records keep separate string objects.
          formstr.AssignString(src_grp.formstr);
          isDisabled = src_grp.isDisabled;
          interestType = src_grp.interestType;
          ConvCurr = src_grp.ConvCurr;
          sumAcrossCases = src_grp.sumAcrossCases;
          AnnualSum = src_grp.AnnualSum;
          RepProduct = src_grp.RepProduct;
          RepStream = src_grp.RepStream;
          AffectEcl = src_grp.AffectEcl;
        }
        /// <summary>
        /// For example, idx 0 orders by lseid: a record with lseid 5 against one with 9 gives a
        /// negative result.
        /// </summary>
        public int __CLA___Compare(IQRecord grp, int idx)
        {
          __CLA_QGrp_CashFormQ src_grp = (__CLA_QGrp_CashFormQ) grp;

          switch (idx)
          {
            case 0:
              return ((IComparable) lseid).CompareTo(src_grp.lseid);
            case 1:
              return ((IComparable) CorpProductId).CompareTo(src_grp.CorpProductId);
            case 2:
              return ((IComparable) TemplId).CompareTo(src_grp.TemplId);
            case 3:
              // The formula text is compared as .NET strings with String.CompareTo, which uses the
              // current culture's rules rather than ordinal byte order.
              return formstr.ToString().CompareTo(src_grp.formstr.ToString());
            case 4:
              // Boolean fields order false before true, so a disabled row sorts after an enabled
              // one on this index.
              return ((IComparable) isDisabled).CompareTo(src_grp.isDisabled);
            case 5:
              return ((IComparable) interestType).CompareTo(src_grp.interestType);
            case 6:
              return ((IComparable) ConvCurr).CompareTo(src_grp.ConvCurr);
            case 7:
              return ((IComparable) sumAcrossCases).CompareTo(src_grp.sumAcrossCases);
            case 8:
              return ((IComparable) AnnualSum).CompareTo(src_grp.AnnualSum);
            case 9:
              return ((IComparable) RepProduct).CompareTo(src_grp.RepProduct);
            case 10:
              return ((IComparable) RepStream).CompareTo(src_grp.RepStream);
            case 11:
              return ((IComparable) AffectEcl).CompareTo(src_grp.AffectEcl);
            default:
              // Indexes above 11 or below 0 throw ArgumentOutOfRangeException instead of returning
              // a result.
              throw new ArgumentOutOfRangeException();
          }
        }
        public void __CLA___SetAuxKey(int auxKey)
        {
          __CLA___AuxKey = auxKey;
        }
        public int __CLA___GetAuxKey()
        {
          return __CLA___AuxKey;
        }
        public IQRecord __CLA___Clone()
        {
          return (IQRecord) __CLA____Clone();
        }
        public void __CLA___CopyFrom(IQRecord grp)
        {
          base.__CLA_CopyFrom((CGroup) grp);
        }
        void IClaClass.__CLA_CopyFrom(object grpFrom)
        {
          base.__CLA_CopyFrom(grpFrom);
        }
      }

      /// <summary>
      /// These queue-level statics are empty; the field names live on the record class.
      /// </summary>
      public  static string[] __CLA____FldNames;
      public  static Hashtable __CLA____FldExtNames;
      static CashFormQ()
      {
        __CLA____FldNames = new string[] {};
        __CLA____FldExtNames = new Hashtable();
      }
      /// <summary>
      /// Builds the record before the queue is used, so __CLA_RECORD never returns null after
      /// construction.
      /// </summary>
      public CashFormQ()
      {
        __CLA___ClaInit();
      }
      /// <summary>
      /// Hides the base member to return m_rec as the typed record; the cast throws only if m_rec
      /// has been replaced by another type.
      /// </summary>
      public new __CLA_QGrp_CashFormQ __CLA_RECORD
      {
        get { return (__CLA_QGrp_CashFormQ) m_rec; }
      }
      private void __CLA___ClaInit()
      {
        // A null prefix is passed to the record constructor.
        m_rec = new __CLA_QGrp_CashFormQ(null);
      }
      /// <summary>
      /// Copies queue-level state through the base, then the current record's field values into
      /// this queue's own m_rec, so m_rec stays this queue's object.
      /// </summary>
      public override void __CLA_CopyFrom(object grpFrom)
      {
        CashFormQ src_grp = (CashFormQ) grpFrom;
        base.__CLA_CopyFrom(grpFrom);
        ((IClaClass) m_rec).__CLA_CopyFrom(src_grp.m_rec);
      }
      /// <summary>
      /// Builds the property list for tp through CDataBindingSupport.GenPropertyList, used when the
      /// queue is bound to data-aware controls.
      /// </summary>
      public override PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp)
      {
        return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
      }
      /// <summary>
      /// Wraps the untyped base enumerator so foreach yields __CLA_QGrp_CashFormQ records without
      /// casts.
      /// </summary>
      public new virtual System.Collections.Generic.IEnumerator<__CLA_QGrp_CashFormQ> GetEnumerator()
      {
        return RTLSupport.GetTypedEnumerator<__CLA_QGrp_CashFormQ>(base.GetEnumerator());
      }
    }

    /// <summary>
    /// Queue of formula rows per lseid, arcid and CorpProductId, with the same record-in-m_rec
    /// layout as CashFormQ.
    /// </summary>
    [ClassType(EClassType.Dim)]
    [NotTypeOnly]
    public class ProdFormQ : CQueue, System.Collections.Generic.IEnumerable<ProdFormQ.__CLA_QGrp_ProdFormQ>
    {
      [ClassType(EClassType.ClaQueueRecord)]
      public class __CLA_QGrp_ProdFormQ : CGroup, IClaClass, IQRecord
      {
        public  static string[] __CLA____FldNames;
        public  static Hashtable __CLA____FldExtNames;
        [ClaGroupOffset(0)]
        [ClaOffset(1)]
        public int lseid;
        [ClaGroupOffset(0)]
        [ClaOffset(2)]
        public int arcid;
        [ClaGroupOffset(0)]
        [ClaOffset(3)]
        public int CorpProductId;
        /// <summary>
        /// ClaOffset 4, so Compare index 3; treated as binary data like CashFormQ's formstr.
        /// </summary>
        [ClaGroupOffset(0)]
        [ClaOffset(4)]
        [ClaType(EClaType.String)]
        [FieldValueType(EFieldValueType.BinaryData)]
        public ClaString formstr;
        public static Hashtable __CLA____FldExtNamesID;
        private int __CLA___AuxKey;
        static __CLA_QGrp_ProdFormQ()
        {
          // Four names, matching Compare indexes 0 to 3 in this order.
          string[] __CLA____FldNames_temp = { "lseid", "arcid", "CorpProductId", "formstr" };
          __CLA____FldNames = __CLA____FldNames_temp;
          __CLA____FldExtNames = new Hashtable();
          __CLA____FldExtNamesID = new Hashtable();
        }
        public __CLA_QGrp_ProdFormQ(string pre) : base(pre)
        {
          __CLA___ClaInit();
        }
        public __CLA_QGrp_ProdFormQ(string pre, ref uint offset, int sz) : base(pre, ref offset, sz)
        {
          __CLA___ClaInit();
        }
        public __CLA_QGrp_ProdFormQ()
        {
          __CLA___ClaInit();
        }
        private void __CLA___ClaInit()
        {
          lseid = 0;
          arcid = 0;
          CorpProductId = 0;
          formstr = new ClaString(ClaString.EStringKind.ASTRING);
        }
        /// <summary>
        /// Gives the copy its own formstr from formstr.Clone(), while the int fields come from the
        /// base clone.
        /// </summary>
        public override CGroup __CLA____Clone()
        {
          __CLA_QGrp_ProdFormQ tmpGrp = (__CLA_QGrp_ProdFormQ) base.__CLA____Clone();
          tmpGrp.formstr = (ClaString) formstr.Clone();
          return tmpGrp;
        }
        /// <summary>
        /// Copies the three ints directly and formstr through AssignString, so this record keeps
        /// its own ClaString.
        /// </summary>
        public override void ___CLA_CopyFrom(object grpFrom)
        {
          __CLA_QGrp_ProdFormQ src_grp = (__CLA_QGrp_ProdFormQ) grpFrom;
          base.___CLA_CopyFrom(grpFrom);
          lseid = src_grp.lseid;
          arcid = src_grp.arcid;
          CorpProductId = src_grp.CorpProductId;
          formstr.AssignString(src_grp.formstr);
        }
        /// <summary>
        /// Example: two rows with equal lseid but arcid 2 and 7 compare equal at index 0 and
        /// negative at index 1.
        /// </summary>
        public int __CLA___Compare(IQRecord grp, int idx)
        {
          __CLA_QGrp_ProdFormQ src_grp = (__CLA_QGrp_ProdFormQ) grp;

          switch (idx)
          {
            case 0:
              return ((IComparable) lseid).CompareTo(src_grp.lseid);
            case 1:
              return ((IComparable) arcid).CompareTo(src_grp.arcid);
            case 2:
              return ((IComparable) CorpProductId).CompareTo(src_grp.CorpProductId);
            case 3:
              // Culture-sensitive comparison of the formula text; index 4 and above throws.
              return formstr.ToString().CompareTo(src_grp.formstr.ToString());
            default:
              throw new ArgumentOutOfRangeException();
          }
        }
        public void __CLA___SetAuxKey(int auxKey)
        {
          __CLA___AuxKey = auxKey;
        }
        public int __CLA___GetAuxKey()
        {
          return __CLA___AuxKey;
        }
        public IQRecord __CLA___Clone()
        {
          return (IQRecord) __CLA____Clone();
        }
        public void __CLA___CopyFrom(IQRecord grp)
        {
          base.__CLA_CopyFrom((CGroup) grp);
        }
        void IClaClass.__CLA_CopyFrom(object grpFrom)
        {
          base.__CLA_CopyFrom(grpFrom);
        }
      }

      public  static string[] __CLA____FldNames;
      public  static Hashtable __CLA____FldExtNames;
      static ProdFormQ()
      {
        __CLA____FldNames = new string[] {};
        __CLA____FldExtNames = new Hashtable();
      }
      /// <summary>
      /// Creates the single record object that __CLA_RECORD exposes.
      /// </summary>
      public ProdFormQ()
      {
        __CLA___ClaInit();
      }
      public new __CLA_QGrp_ProdFormQ __CLA_RECORD
      {
        get { return (__CLA_QGrp_ProdFormQ) m_rec; }
      }
      private void __CLA___ClaInit()
      {
        m_rec = new __CLA_QGrp_ProdFormQ(null);
      }
      /// <summary>
      /// Base state first, then the source's current record values are copied into this queue's
      /// existing record.
      /// </summary>
      public override void __CLA_CopyFrom(object grpFrom)
      {
        ProdFormQ src_grp = (ProdFormQ) grpFrom;
        base.__CLA_CopyFrom(grpFrom);
        ((IClaClass) m_rec).__CLA_CopyFrom(src_grp.m_rec);
      }
      public override PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp)
      {
        return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
      }
      public new virtual System.Collections.Generic.IEnumerator<__CLA_QGrp_ProdFormQ> GetEnumerator()
      {
        return RTLSupport.GetTypedEnumerator<__CLA_QGrp_ProdFormQ>(base.GetEnumerator());
      }
    }

    /// <summary>
    /// Queue of case-product rows: five ints plus the BinForm string.
    /// </summary>
    [ClassType(EClassType.Dim)]
    [NotTypeOnly]
    public class CaseProductQueue : CQueue, System.Collections.Generic.IEnumerable<CaseProductQueue.__CLA_QGrp_CaseProductQueue>
    {
      [ClassType(EClassType.ClaQueueRecord)]
      public class __CLA_QGrp_CaseProductQueue : CGroup, IClaClass, IQRecord
      {
        public  static string[] __CLA____FldNames;
        public  static Hashtable __CLA____FldExtNames;
        [ClaGroupOffset(0)]
        [ClaOffset(1)]
        public int lse_id;
        [ClaGroupOffset(0)]
        [ClaOffset(2)]
        public int Pcode;
        [ClaGroupOffset(0)]
        [ClaOffset(3)]
        public int ArcSeq;
        [ClaGroupOffset(0)]
        [ClaOffset(4)]
        public int ProjBasis;
        [ClaGroupOffset(0)]
        [ClaOffset(5)]
        public int HistBasis;
        /// <summary>
        /// A plain .NET string, not a ClaString, so it is copied by reference and has no fixed
        /// buffer slot.
        /// </summary>
        [ClaGroupOffset(0)]
        [ClaOffset(6)]
        public string BinForm;
        public static Hashtable __CLA____FldExtNamesID;
        private int __CLA___AuxKey;
        static __CLA_QGrp_CaseProductQueue()
        {
          string[] __CLA____FldNames_temp = { "lse_id", "Pcode", "ArcSeq", "ProjBasis", "HistBasis", "BinForm" };
          __CLA____FldNames = __CLA____FldNames_temp;
          __CLA____FldExtNames = new Hashtable();
          __CLA____FldExtNamesID = new Hashtable();
        }
        public __CLA_QGrp_CaseProductQueue(string pre) : base(pre)
        {
          __CLA___ClaInit();
        }
        public __CLA_QGrp_CaseProductQueue(string pre, ref uint offset, int sz) : base(pre, ref offset, sz)
        {
          __CLA___ClaInit();
        }
        public __CLA_QGrp_CaseProductQueue()
        {
          __CLA___ClaInit();
        }
        /// <summary>
        /// BinForm is not set here, so it stays null on a new record until it is assigned.
        /// </summary>
        private void __CLA___ClaInit()
        {
          lse_id = 0;
          Pcode = 0;
          ArcSeq = 0;
          ProjBasis = 0;
          HistBasis = 0;
        }
        /// <summary>
        /// No extra copy step follows the base clone; the five ints are value types and BinForm is
        /// an immutable string.
        /// </summary>
        public override CGroup __CLA____Clone()
        {
          __CLA_QGrp_CaseProductQueue tmpGrp = (__CLA_QGrp_CaseProductQueue) base.__CLA____Clone();

          return tmpGrp;
        }
        public override void ___CLA_CopyFrom(object grpFrom)
        {
          __CLA_QGrp_CaseProductQueue src_grp = (__CLA_QGrp_CaseProductQueue) grpFrom;
          base.___CLA_CopyFrom(grpFrom);
          lse_id = src_grp.lse_id;
          Pcode = src_grp.Pcode;
          ArcSeq = src_grp.ArcSeq;
          ProjBasis = src_grp.ProjBasis;
          HistBasis = src_grp.HistBasis;
          // Reference assignment is enough for an immutable string; a null BinForm copies as null.
          BinForm = src_grp.BinForm;
        }
        /// <summary>
        /// Only the five int fields can be compared, at indexes 0 to 4; BinForm, though sixth in
        /// the name list, has no Compare case.
        /// </summary>
        public int __CLA___Compare(IQRecord grp, int idx)
        {
          __CLA_QGrp_CaseProductQueue src_grp = (__CLA_QGrp_CaseProductQueue) grp;

          switch (idx)
          {
            case 0:
              return ((IComparable) lse_id).CompareTo(src_grp.lse_id);
            case 1:
              return ((IComparable) Pcode).CompareTo(src_grp.Pcode);
            case 2:
              return ((IComparable) ArcSeq).CompareTo(src_grp.ArcSeq);
            case 3:
              return ((IComparable) ProjBasis).CompareTo(src_grp.ProjBasis);
            case 4:
              return ((IComparable) HistBasis).CompareTo(src_grp.HistBasis);
            // Index 5, which would be BinForm by name order, throws here like any other
            // out-of-range index.
            default:
              throw new ArgumentOutOfRangeException();
          }
        }
        public void __CLA___SetAuxKey(int auxKey)
        {
          __CLA___AuxKey = auxKey;
        }
        public int __CLA___GetAuxKey()
        {
          return __CLA___AuxKey;
        }
        public IQRecord __CLA___Clone()
        {
          return (IQRecord) __CLA____Clone();
        }
        public void __CLA___CopyFrom(IQRecord grp)
        {
          base.__CLA_CopyFrom((CGroup) grp);
        }
        void IClaClass.__CLA_CopyFrom(object grpFrom)
        {
          base.__CLA_CopyFrom(grpFrom);
        }
      }

      /// <summary>
      /// Empty at queue level, as in the other queues.
      /// </summary>
      public  static string[] __CLA____FldNames;
      public  static Hashtable __CLA____FldExtNames;
      static CaseProductQueue()
      {
        __CLA____FldNames = new string[] {};
        __CLA____FldExtNames = new Hashtable();
      }
      public CaseProductQueue()
      {
        __CLA___ClaInit();
      }
      public new __CLA_QGrp_CaseProductQueue __CLA_RECORD
      {
        get { return (__CLA_QGrp_CaseProductQueue) m_rec; }
      }
      private void __CLA___ClaInit()
      {
        m_rec = new __CLA_QGrp_CaseProductQueue(null);
      }
      /// <summary>
      /// Copies base state, then the source record's values into this queue's own record object.
      /// </summary>
      public override void __CLA_CopyFrom(object grpFrom)
      {
        CaseProductQueue src_grp = (CaseProductQueue) grpFrom;
        base.__CLA_CopyFrom(grpFrom);
        ((IClaClass) m_rec).__CLA_CopyFrom(src_grp.m_rec);
      }
      public override PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp)
      {
        return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
      }
      /// <summary>
      /// Typed wrapper over the base enumerator, so foreach yields case-product records.
      /// </summary>
      public new virtual System.Collections.Generic.IEnumerator<__CLA_QGrp_CaseProductQueue> GetEnumerator()
      {
        return RTLSupport.GetTypedEnumerator<__CLA_QGrp_CaseProductQueue>(base.GetEnumerator());
      }
    }

    [ClassType(EClassType.Dim)]
    [NotTypeOnly]
    public partial class CorpProductQ : CQueue, System.Collections.Generic.IEnumerable<CorpProductQ.__CLA_QGrp_CorpProductQ>
    {
      [ClassType(EClassType.ClaQueueRecord)]
      public partial class __CLA_QGrp_CorpProductQ : CGroup, IClaClass, IQRecord
      {
        /// <summary>
        /// Two names, CorpProductId then Label, matching Compare indexes 0 and 1.
        /// </summary>
        public  static string[] __CLA____FldNames;
        public  static Hashtable __CLA____FldExtNames;
        [ClaGroupOffset(0)]
        [ClaOffset(1)]
        public int CorpProductId;
        /// <summary>
        /// Label is a ClaString marked BinaryData, like formstr in the formula queues.
        /// </summary>
        [ClaGroupOffset(0)]
        [ClaOffset(2)]
        [ClaType(EClaType.String)]
        [FieldValueType(EFieldValueType.BinaryData)]
        public ClaString Label;
        public static Hashtable __CLA____FldExtNamesID;
        private int __CLA___AuxKey;
        static __CLA_QGrp_CorpProductQ()
        {
          string[] __CLA____FldNames_temp = { "CorpProductId", "Label" };
          __CLA____FldNames = __CLA____FldNames_temp;
          __CLA____FldExtNames = new Hashtable();
          __CLA____FldExtNamesID = new Hashtable();
        }
        public __CLA_QGrp_CorpProductQ(string pre) : base(pre)
        {
          __CLA___ClaInit();
        }
        public __CLA_QGrp_CorpProductQ(string pre, ref uint offset, int sz) : base(pre, ref offset, sz)
        {
          __CLA___ClaInit();
        }
        public __CLA_QGrp_CorpProductQ()
        {
          __CLA___ClaInit();
        }
        /// <summary>
        /// Label starts as an empty ASTRING, so it is never null on a new record.
        /// </summary>
        private void __CLA___ClaInit()
        {
          CorpProductId = 0;
          Label = new ClaString(ClaString.EStringKind.ASTRING);
        }
        /// <summary>
        /// The copy's Label is set to Label.Clone(), so the two records do not share one Label
        /// field object.
        /// </summary>
        public override CGroup __CLA____Clone()
        {
          __CLA_QGrp_CorpProductQ tmpGrp = (__CLA_QGrp_CorpProductQ) base.__CLA____Clone();
          tmpGrp.Label = (ClaString) Label.Clone();
          return tmpGrp;
        }
        /// <summary>
        /// Label is filled through AssignString, keeping this record's own ClaString object.
        /// </summary>
        public override void ___CLA_CopyFrom(object grpFrom)
        {
          __CLA_QGrp_CorpProductQ src_grp = (__CLA_QGrp_CorpProductQ) grpFrom;
          base.___CLA_CopyFrom(grpFrom);
          CorpProductId = src_grp.CorpProductId;
          Label.AssignString(src_grp.Label);
        }
        /// <summary>
        /// Index 0 orders by CorpProductId and index 1 by Label text; any other index throws.
        /// </summary>
        public int __CLA___Compare(IQRecord grp, int idx)
        {
          __CLA_QGrp_CorpProductQ src_grp = (__CLA_QGrp_CorpProductQ) grp;

          switch (idx)
          {
            case 0:
              return ((IComparable) CorpProductId).CompareTo(src_grp.CorpProductId);
            case 1:
              // String.CompareTo on the Label text uses current-culture ordering, so results can
              // vary with the thread culture.
              return Label.ToString().CompareTo(src_grp.Label.ToString());
            default:
              throw new ArgumentOutOfRangeException();
          }
        }
        /// <summary>
        /// Stores the value for __CLA___GetAuxKey to return; nothing else in this record reads it.
        /// </summary>
        public void __CLA___SetAuxKey(int auxKey)
        {
          __CLA___AuxKey = auxKey;
        }
        public int __CLA___GetAuxKey()
        {
          return __CLA___AuxKey;
        }
      }

      public  static string[] __CLA____FldNames;
      public  static Hashtable __CLA____FldExtNames;
      static CorpProductQ()
      {
        // The queue-level name list stays empty; field names are on the record class.
        __CLA____FldNames = new string[] {};
        __CLA____FldExtNames = new Hashtable();
      }
      public CorpProductQ()
      {
        __CLA___ClaInit();
      }
      /// <summary>
      /// Returns m_rec cast to the CorpProductQ record type; the cast throws only if m_rec holds
      /// another type.
      /// </summary>
      public new __CLA_QGrp_CorpProductQ __CLA_RECORD
      {
        get { return (__CLA_QGrp_CorpProductQ) m_rec; }
      }
      private void __CLA___ClaInit()
      {
        m_rec = new __CLA_QGrp_CorpProductQ(null);
      }
      /// <summary>
      /// Base state first, then record values are copied into the existing m_rec through its
      /// explicit IClaClass member.
      /// </summary>
      public override void __CLA_CopyFrom(object grpFrom)
      {
        CorpProductQ src_grp = (CorpProductQ) grpFrom;
        base.__CLA_CopyFrom(grpFrom);
        ((IClaClass) m_rec).__CLA_CopyFrom(src_grp.m_rec);
      }
      public override PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp)
      {
        return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
      }
      /// <summary>
      /// Typed enumeration over the queue's records for foreach.
      /// </summary>
      public new virtual System.Collections.Generic.IEnumerator<__CLA_QGrp_CorpProductQ> GetEnumerator()
      {
        return RTLSupport.GetTypedEnumerator<__CLA_QGrp_CorpProductQ>(base.GetEnumerator());
      }
    }
  }
}
#pragma warning restore 169
#pragma warning restore 414
#pragma warning restore 618
