/*
 * Defines four in-memory queue types, each a CQueue subclass paired with a nested CGroup record
 * type that describes one entry's fields. Each queue builds one record instance in its constructor
 * and keeps it in m_rec. The queue's CopyFrom and the typed __CLA_RECORD view both go through that
 * record, and the typed enumerator walks the queue's stored entries. Each record supports cloning,
 * field-by-field copying, and comparison by field index, where the index follows declaration
 * order. Only IntListQ adds explicit binary Store/Retrieve code, for its single 4-byte integer.
 * Warning 109 is disabled because several static members are marked new even where they may not
 * hide an inherited member.
 */
#pragma warning disable 109
namespace loadDataReader
{
    using System;
    using Clarion;

    /// <summary>
    /// Queue whose entries hold an integer id, a label string, an integer NumType and an integer
    /// IsCashFormula; entries are read and written through the single record kept in m_rec.
    /// </summary>
    [ClassType(EClassType.Queue), NotTypeOnly]
internal class CorpStaticVariableQ : CQueue, IClaClass, System.Collections.Generic.IEnumerable<CorpStaticVariableQ.__CLA_QGrp_CorpStaticVariableQ>
{
    /// <summary>
    /// One entry of CorpStaticVariableQ; the ClaOffset values 1 to 4 follow the field order, as
    /// does the Compare index, which runs from 0 to 3.
    /// </summary>
    [ClassType(EClassType.Group)]
    public class __CLA_QGrp_CorpStaticVariableQ : CGroup, IClaClass, IQRecord
    {
        [ClaGroupOffset(0), ClaOffset(1)]
        public int CorpStaticVariableId = 0;
        [FieldValueType(EFieldValueType.Explicit), ClaGroupOffset(0), ClaOffset(2), ClaType(EClaType.String)]
        public ClaString Label = new ClaString((ClaString.EStringKind)0);
        [ClaGroupOffset(0), ClaOffset(3)]
        public int NumType = 0;
        [ClaGroupOffset(0), ClaOffset(4)]
        public int IsCashFormula = 0;
        /// <summary>
        /// Field names in declaration order, so the name at position i is the field that
        /// __CLA___Compare compares for idx i (for example, 1 is Label).
        /// </summary>
        public new static string[] __CLA____FldNames = new string[4]{@"CorpStaticVariableId",@"Label",@"NumType",@"IsCashFormula"};
        /// <summary>
        /// Both tables start empty, and no code in this file adds entries to them.
        /// </summary>
        public static System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();
        public static System.Collections.Hashtable __CLA____FldExtNamesID = new System.Collections.Hashtable();
        
        public __CLA_QGrp_CorpStaticVariableQ() : base ()
        {
            __CLA___ClaInit();
        }
        
        public __CLA_QGrp_CorpStaticVariableQ(string pre) : base (pre)
        {
            __CLA___ClaInit();
        }
        
        /// <summary>
        /// The offset is passed by ref to the base constructor, so any change the base makes to it
        /// is seen by the caller.
        /// </summary>
        public __CLA_QGrp_CorpStaticVariableQ(string pre, ref uint offset, int sz) : base (pre, ref offset, sz)
        {
            __CLA___ClaInit();
        }
        
        private void __CLA___ClaInit()
        {
        }
        
        /// <summary>
        /// After the base clone, Label is replaced with its own clone so the copy and the source do
        /// not share one ClaString object; the int fields need no such step.
        /// </summary>
        public override CGroup __CLA____Clone()
        {
            CorpStaticVariableQ.__CLA_QGrp_CorpStaticVariableQ grp = (CorpStaticVariableQ.__CLA_QGrp_CorpStaticVariableQ) base.__CLA____Clone();
            grp.Label = (ClaString) Label.Clone();
            return grp;
        }
        
        /// <summary>
        /// The cast throws InvalidCastException for any other record type. Label is filled with
        /// AssignString rather than reassigned, so this record keeps its own ClaString instance.
        /// </summary>
        public override void ___CLA_CopyFrom(object grpFrom)
        {
            CorpStaticVariableQ.__CLA_QGrp_CorpStaticVariableQ grp = (CorpStaticVariableQ.__CLA_QGrp_CorpStaticVariableQ) grpFrom;
            base.___CLA_CopyFrom(grpFrom);
            CorpStaticVariableId = grp.CorpStaticVariableId;
            Label.AssignString(grp.Label);
            NumType = grp.NumType;
            IsCashFormula = grp.IsCashFormula;
        }
        
        /// <summary>
        /// idx picks the field by declaration order: 0 is the id, 1 is Label, 2 is NumType and 3 is
        /// IsCashFormula. The result follows CompareTo: negative, zero or positive.
        /// </summary>
        public int __CLA___Compare(IQRecord grp, int idx)
        {
            CorpStaticVariableQ.__CLA_QGrp_CorpStaticVariableQ f = (CorpStaticVariableQ.__CLA_QGrp_CorpStaticVariableQ) grp;
            switch (idx)
            {
                case 0:
                    return (CorpStaticVariableId).CompareTo(f.CorpStaticVariableId);
                case 1:
                    // string.CompareTo is culture-sensitive, so label order depends on the current
                    // culture rather than on ordinal character codes.
                    return (Label.ToString()).CompareTo(f.Label.ToString());
                case 2:
                    return (NumType).CompareTo(f.NumType);
                case 3:
                    return (IsCashFormula).CompareTo(f.IsCashFormula);
                // Any idx outside 0 to 3, including a negative one, throws instead of returning a
                // result.
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }
        /// <summary>
        /// Holds whatever int was last set through __CLA___SetAuxKey; it starts at 0, and nothing
        /// in this class reads it except the getter.
        /// </summary>
        private int __CLA___AuxKey;
        public void __CLA___SetAuxKey(int auxKey)
        {
            __CLA___AuxKey = auxKey;
        }
        
        public int __CLA___GetAuxKey()
        {
            return this.__CLA___AuxKey;
        }
        /// <summary>
        /// Wraps the typed clone above, so the string fields of the result are separate objects.
        /// </summary>
        public IQRecord __CLA___Clone()
        {
            return (IQRecord)this.__CLA____Clone();
        }
        /// <summary>
        /// The explicit interface copy and __CLA___CopyFrom below both pass straight to the base
        /// group copy.
        /// </summary>
        void IClaClass.__CLA_CopyFrom(object f)
        {
            base.__CLA_CopyFrom(f);
        }
        
        /// <summary>
        /// The cast to CGroup throws if grp is an IQRecord that is not a CGroup.
        /// </summary>
        public void __CLA___CopyFrom(IQRecord grp)
        {
            base.__CLA_CopyFrom((CGroup)grp);
        }
    }
    
    public CorpStaticVariableQ() : base ()
    {
        __CLA___ClaInit();
    }
    
    /// <summary>
    /// Passes null as the prefix; the queue then works through this one record object for its whole
    /// life.
    /// </summary>
    private void __CLA___ClaInit()
    {
        m_rec = new CorpStaticVariableQ.__CLA_QGrp_CorpStaticVariableQ(null);
    }
    
    /// <summary>
    /// Casts m_rec on every read; this stays valid only while m_rec holds the record type set in
    /// __CLA___ClaInit.
    /// </summary>
    public CorpStaticVariableQ.__CLA_QGrp_CorpStaticVariableQ __CLA_RECORD
    {
        get
        {
            return (CorpStaticVariableQ.__CLA_QGrp_CorpStaticVariableQ) m_rec;
        }
    }
    
    /// <summary>
    /// The base queue copy runs first, and then the source's record fields are copied into this
    /// queue's existing record. The cast throws if grpFrom is not a CorpStaticVariableQ.
    /// </summary>
    public override void __CLA_CopyFrom(object grpFrom)
    {
        CorpStaticVariableQ qFrom = (CorpStaticVariableQ) grpFrom;
        base.__CLA_CopyFrom(grpFrom);
        ((IClaClass) m_rec).__CLA_CopyFrom(qFrom.m_rec);
    }

    /// <summary>
    /// An empty list at queue level; the record type keeps its own field names.
    /// </summary>
    public new static string[] __CLA____FldNames = new string[0];
    public new static System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();
    
    /// <summary>
    /// Builds data-binding property descriptors for tp through the Clarion runtime helper.
    /// </summary>
    public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(System.Type tp)
    {
        return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
    }
    
    /// <summary>
    /// Adapts the base untyped enumerator so foreach yields typed records.
    /// </summary>
    public virtual System.Collections.Generic.IEnumerator<CorpStaticVariableQ.__CLA_QGrp_CorpStaticVariableQ> GetEnumerator()
    {
        return RTLSupport.GetTypedEnumerator<CorpStaticVariableQ.__CLA_QGrp_CorpStaticVariableQ>(base.GetEnumerator());
    }
}
}namespace loadDataReader
{
    using System;
    using Clarion;

    /// <summary>
    /// Queue of nine-field entries: two ints, four strings, two doubles and a trailing int unitid.
    /// </summary>
    [ClassType(EClassType.Queue), NotTypeOnly]
internal class TaxQ : CQueue, IClaClass, System.Collections.Generic.IEnumerable<TaxQ.__CLA_QGrp_TaxQ>
{
    [ClassType(EClassType.Group)]
    public class __CLA_QGrp_TaxQ : CGroup, IClaClass, IQRecord
    {
        [ClaGroupOffset(0), ClaOffset(1)]
        public int mpvid = 0;
        [ClaGroupOffset(0), ClaOffset(2)]
        public int ttype = 0;
        [FieldValueType(EFieldValueType.Explicit), ClaGroupOffset(0), ClaOffset(3), ClaType(EClaType.String)]
        public ClaString Label = new ClaString((ClaString.EStringKind)0);
        [FieldValueType(EFieldValueType.Explicit), ClaGroupOffset(0), ClaOffset(4), ClaType(EClaType.String)]
        public ClaString oLabel = new ClaString((ClaString.EStringKind)0);
        [FieldValueType(EFieldValueType.Explicit), ClaGroupOffset(0), ClaOffset(5), ClaType(EClaType.String)]
        public ClaString pname = new ClaString((ClaString.EStringKind)0);
        [FieldValueType(EFieldValueType.Explicit), ClaGroupOffset(0), ClaOffset(6), ClaType(EClaType.String)]
        public ClaString abbrstate = new ClaString((ClaString.EStringKind)0);
        /// <summary>
        /// val and val2 are doubles, and Compare orders them with double.CompareTo, which treats
        /// NaN as smaller than every other value.
        /// </summary>
        [ClaGroupOffset(0), ClaOffset(7)]
        public double val = 0;
        [ClaGroupOffset(0), ClaOffset(8)]
        public double val2 = 0;
        [ClaGroupOffset(0), ClaOffset(9)]
        public int unitid = 0;
        /// <summary>
        /// The order here matches the Compare indexes: mpvid is 0 and unitid is 8.
        /// </summary>
        public new static string[] __CLA____FldNames = new string[9]{@"mpvid",@"ttype",@"Label",@"oLabel",@"pname",@"abbrstate",@"val",@"val2",@"unitid"};
        public static System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();
        public static System.Collections.Hashtable __CLA____FldExtNamesID = new System.Collections.Hashtable();
        
        public __CLA_QGrp_TaxQ() : base ()
        {
            __CLA___ClaInit();
        }
        
        public __CLA_QGrp_TaxQ(string pre) : base (pre)
        {
            __CLA___ClaInit();
        }
        
        public __CLA_QGrp_TaxQ(string pre, ref uint offset, int sz) : base (pre, ref offset, sz)
        {
            __CLA___ClaInit();
        }
        
        private void __CLA___ClaInit()
        {
        }
        
        /// <summary>
        /// Each of the four ClaString fields gets its own clone, so changing a string in the copy
        /// leaves the source unchanged.
        /// </summary>
        public override CGroup __CLA____Clone()
        {
            TaxQ.__CLA_QGrp_TaxQ grp = (TaxQ.__CLA_QGrp_TaxQ) base.__CLA____Clone();
            grp.Label = (ClaString) Label.Clone();
            grp.oLabel = (ClaString) oLabel.Clone();
            grp.pname = (ClaString) pname.Clone();
            grp.abbrstate = (ClaString) abbrstate.Clone();
            return grp;
        }
        
        /// <summary>
        /// The numbers are assigned directly, while the four strings are copied into the existing
        /// ClaString objects with AssignString.
        /// </summary>
        public override void ___CLA_CopyFrom(object grpFrom)
        {
            TaxQ.__CLA_QGrp_TaxQ grp = (TaxQ.__CLA_QGrp_TaxQ) grpFrom;
            base.___CLA_CopyFrom(grpFrom);
            mpvid = grp.mpvid;
            ttype = grp.ttype;
            Label.AssignString(grp.Label);
            oLabel.AssignString(grp.oLabel);
            pname.AssignString(grp.pname);
            abbrstate.AssignString(grp.abbrstate);
            val = grp.val;
            val2 = grp.val2;
            unitid = grp.unitid;
        }
        
        /// <summary>
        /// Example: idx 5 compares abbrstate text, and idx 6 compares val numerically. Any idx
        /// above 8 throws ArgumentOutOfRangeException.
        /// </summary>
        public int __CLA___Compare(IQRecord grp, int idx)
        {
            TaxQ.__CLA_QGrp_TaxQ f = (TaxQ.__CLA_QGrp_TaxQ) grp;
            switch (idx)
            {
                case 0:
                    return (mpvid).CompareTo(f.mpvid);
                case 1:
                    return (ttype).CompareTo(f.ttype);
                case 2:
                    // String fields are compared through ToString with the culture-sensitive
                    // string.CompareTo.
                    return (Label.ToString()).CompareTo(f.Label.ToString());
                case 3:
                    return (oLabel.ToString()).CompareTo(f.oLabel.ToString());
                case 4:
                    return (pname.ToString()).CompareTo(f.pname.ToString());
                case 5:
                    return (abbrstate.ToString()).CompareTo(f.abbrstate.ToString());
                case 6:
                    return (val).CompareTo(f.val);
                case 7:
                    return (val2).CompareTo(f.val2);
                case 8:
                    return (unitid).CompareTo(f.unitid);
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }
        /// <summary>
        /// Stores an int for the caller; nothing else in TaxQ uses it.
        /// </summary>
        private int __CLA___AuxKey;
        public void __CLA___SetAuxKey(int auxKey)
        {
            __CLA___AuxKey = auxKey;
        }
        
        public int __CLA___GetAuxKey()
        {
            return this.__CLA___AuxKey;
        }
        public IQRecord __CLA___Clone()
        {
            return (IQRecord)this.__CLA____Clone();
        }
        /// <summary>
        /// Delegates to the base group copy, the same as __CLA___CopyFrom.
        /// </summary>
        void IClaClass.__CLA_CopyFrom(object f)
        {
            base.__CLA_CopyFrom(f);
        }
        public void __CLA___CopyFrom(IQRecord grp)
        {
            base.__CLA_CopyFrom((CGroup)grp);
        }
    }
    
    public TaxQ() : base ()
    {
        __CLA___ClaInit();
    }
    
    private void __CLA___ClaInit()
    {
        // The single record object whose fields the queue reads and writes.
        m_rec = new TaxQ.__CLA_QGrp_TaxQ(null);
    }
    
    public TaxQ.__CLA_QGrp_TaxQ __CLA_RECORD
    {
        get
        {
            return (TaxQ.__CLA_QGrp_TaxQ) m_rec;
        }
    }
    
    /// <summary>
    /// Copies the queue state through the base, then the source's record into this queue's record;
    /// the cast rejects non-TaxQ sources.
    /// </summary>
    public override void __CLA_CopyFrom(object grpFrom)
    {
        TaxQ qFrom = (TaxQ) grpFrom;
        base.__CLA_CopyFrom(grpFrom);
        ((IClaClass) m_rec).__CLA_CopyFrom(qFrom.m_rec);
    }

    public new static string[] __CLA____FldNames = new string[0];
    public new static System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();
    
    public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(System.Type tp)
    {
        return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
    }
    
    /// <summary>
    /// Lets foreach return TaxQ records without casts.
    /// </summary>
    public virtual System.Collections.Generic.IEnumerator<TaxQ.__CLA_QGrp_TaxQ> GetEnumerator()
    {
        return RTLSupport.GetTypedEnumerator<TaxQ.__CLA_QGrp_TaxQ>(base.GetEnumerator());
    }
}
}namespace loadDataReader
{
    using System;
    using Clarion;

    /// <summary>
    /// Queue of single-int entries; the group size of 4 matches the one Int32 field.
    /// </summary>
    [ClassType(EClassType.Queue), NotTypeOnly]
    [ClaGroupOffset(0)]
    [ClaGroupSize(4)]
internal class IntListQ : CQueue, IClaClass, System.Collections.Generic.IEnumerable<IntListQ.__CLA_QGrp_IntListQ>
{
    /// <summary>
    /// Record with one int field; its explicit Store, Retrieve and GetSize methods give a fixed
    /// 4-byte binary layout.
    /// </summary>
    [ClassType(EClassType.Group)]
    [ClaGroupOffset(0), ClaGroupSize(4)]
    public class __CLA_QGrp_IntListQ : CGroup, IClaClass, IQRecord
    {
        [ClaGroupOffset(0), ClaOffset(1)]
        public int ival = 0;
        public new static string[] __CLA____FldNames = new string[1]{@"ival"};
        public static System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();
        public static System.Collections.Hashtable __CLA____FldExtNamesID = new System.Collections.Hashtable();
        
        public __CLA_QGrp_IntListQ() : base ()
        {
            __CLA___ClaInit();
        }
        
        public __CLA_QGrp_IntListQ(string pre) : base (pre)
        {
            __CLA___ClaInit();
        }
        
        public __CLA_QGrp_IntListQ(string pre, ref uint offset, int sz) : base (pre, ref offset, sz)
        {
            __CLA___ClaInit();
        }
        
        private void __CLA___ClaInit()
        {
            var prevOffset = m_offset;
            RTLSupport.ModOffset(ref prevOffset, 4);
        }
        
        public override CGroup __CLA____Clone()
        {
            IntListQ.__CLA_QGrp_IntListQ grp = (IntListQ.__CLA_QGrp_IntListQ) base.__CLA____Clone();
            return grp;
        }
        
        public override void ___CLA_CopyFrom(object grpFrom)
        {
            IntListQ.__CLA_QGrp_IntListQ grp = (IntListQ.__CLA_QGrp_IntListQ) grpFrom;
            base.___CLA_CopyFrom(grpFrom);
            ival = grp.ival;
        }
        
        /// <summary>
        /// Writes ival as an Int32 at the given offset and returns the next free offset; for
        /// example, offset 8 returns 12.
        /// </summary>
        public int __CLA____Store(CGroupBuffer __buf, int __CLA___offset)
        {
            __buf.SetSystem_Int32(ival, __CLA___offset);
            __CLA___offset += 4;
            return __CLA___offset;
        }
        
        /// <summary>
        /// Reads an Int32 into ival, then calls OnPropertyChanged so bound listeners see the new
        /// value, and returns offset plus 4.
        /// </summary>
        public int __CLA____Retrieve(CGroupBuffer __buf, int __CLA___offset)
        {
            __buf.GetSystem_Int32(ref ival, __CLA___offset);
            __CLA___offset += 4;
            OnPropertyChanged();
            return __CLA___offset;
        }
        
        /// <summary>
        /// Always 4, the width of the one Int32 field, which matches ClaGroupSize(4).
        /// </summary>
        public override int __CLA___GetSize()
        {
            var size = 0;
            size += 4;
            return size;
        }
        
        /// <summary>
        /// Whole-record store, which starts at offset 0 of the buffer.
        /// </summary>
        public override void __CLA___Store(CGroupBuffer __buf)
        {
            this.__CLA____Store(__buf, 0);
        }
        
        /// <summary>
        /// Whole-record retrieve, also from offset 0, so it reads the layout that __CLA___Store
        /// writes.
        /// </summary>
        public override void __CLA___Retrieve(CGroupBuffer __buf)
        {
            this.__CLA____Retrieve(__buf, 0);
        }
        
        /// <summary>
        /// Only index 0 (ival) is valid; every other index throws.
        /// </summary>
        public int __CLA___Compare(IQRecord grp, int idx)
        {
            IntListQ.__CLA_QGrp_IntListQ f = (IntListQ.__CLA_QGrp_IntListQ) grp;
            switch (idx)
            {
                case 0:
                    return (ival).CompareTo(f.ival);
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }
        /// <summary>
        /// An auxiliary int kept only through the set and get methods below.
        /// </summary>
        private int __CLA___AuxKey;
        public void __CLA___SetAuxKey(int auxKey)
        {
            __CLA___AuxKey = auxKey;
        }
        
        public int __CLA___GetAuxKey()
        {
            return this.__CLA___AuxKey;
        }
        public IQRecord __CLA___Clone()
        {
            return (IQRecord)this.__CLA____Clone();
        }
        void IClaClass.__CLA_CopyFrom(object f)
        {
            base.__CLA_CopyFrom(f);
        }
        
        /// <summary>
        /// Copies through the base group after a cast to CGroup.
        /// </summary>
        public void __CLA___CopyFrom(IQRecord grp)
        {
            base.__CLA_CopyFrom((CGroup)grp);
        }
    }
    
    public IntListQ() : base ()
    {
        __CLA___ClaInit();
    }
    
    private void __CLA___ClaInit()
    {
        // Creates the one record that __CLA_RECORD exposes.
        m_rec = new IntListQ.__CLA_QGrp_IntListQ(null);
    }
    
    public IntListQ.__CLA_QGrp_IntListQ __CLA_RECORD
    {
        get
        {
            return (IntListQ.__CLA_QGrp_IntListQ) m_rec;
        }
    }
    
    /// <summary>
    /// Copies the base queue state, then ival from the source's record through the explicit
    /// interface copy.
    /// </summary>
    public override void __CLA_CopyFrom(object grpFrom)
    {
        IntListQ qFrom = (IntListQ) grpFrom;
        base.__CLA_CopyFrom(grpFrom);
        ((IClaClass) m_rec).__CLA_CopyFrom(qFrom.m_rec);
    }

    public new static string[] __CLA____FldNames = new string[0];
    public new static System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();
    
    public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(System.Type tp)
    {
        return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
    }
    
    /// <summary>
    /// Yields each IntListQ record as its typed group.
    /// </summary>
    public virtual System.Collections.Generic.IEnumerator<IntListQ.__CLA_QGrp_IntListQ> GetEnumerator()
    {
        return RTLSupport.GetTypedEnumerator<IntListQ.__CLA_QGrp_IntListQ>(base.GetEnumerator());
    }
}
}namespace loadDataReader
{
    using System;
    using Clarion;

    /// <summary>
    /// Queue whose entries pair two ints, ModelCashTemplateId and mpvid, with two strings, stlab
    /// and label.
    /// </summary>
    [ClassType(EClassType.Queue), NotTypeOnly]
internal class TaxMCTQ : CQueue, IClaClass, System.Collections.Generic.IEnumerable<TaxMCTQ.__CLA_QGrp_TaxMCTQ>
{
    [ClassType(EClassType.Group)]
    public class __CLA_QGrp_TaxMCTQ : CGroup, IClaClass, IQRecord
    {
        [ClaGroupOffset(0), ClaOffset(1)]
        public int ModelCashTemplateId = 0;
        [ClaGroupOffset(0), ClaOffset(2)]
        public int mpvid = 0;
        [FieldValueType(EFieldValueType.Explicit), ClaGroupOffset(0), ClaOffset(3), ClaType(EClaType.String)]
        public ClaString stlab = new ClaString((ClaString.EStringKind)0);
        [FieldValueType(EFieldValueType.Explicit), ClaGroupOffset(0), ClaOffset(4), ClaType(EClaType.String)]
        public ClaString label = new ClaString((ClaString.EStringKind)0);
        public new static string[] __CLA____FldNames = new string[4]{@"ModelCashTemplateId",@"mpvid",@"stlab",@"label"};
        public static System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();
        public static System.Collections.Hashtable __CLA____FldExtNamesID = new System.Collections.Hashtable();
        
        public __CLA_QGrp_TaxMCTQ() : base ()
        {
            __CLA___ClaInit();
        }
        
        public __CLA_QGrp_TaxMCTQ(string pre) : base (pre)
        {
            __CLA___ClaInit();
        }
        
        public __CLA_QGrp_TaxMCTQ(string pre, ref uint offset, int sz) : base (pre, ref offset, sz)
        {
            __CLA___ClaInit();
        }
        
        private void __CLA___ClaInit()
        {
        }
        
        /// <summary>
        /// Clones stlab and label separately so the new record owns its strings.
        /// </summary>
        public override CGroup __CLA____Clone()
        {
            TaxMCTQ.__CLA_QGrp_TaxMCTQ grp = (TaxMCTQ.__CLA_QGrp_TaxMCTQ) base.__CLA____Clone();
            grp.stlab = (ClaString) stlab.Clone();
            grp.label = (ClaString) label.Clone();
            return grp;
        }
        
        /// <summary>
        /// The ints are copied by value, and stlab and label are copied into this record's own
        /// ClaString objects.
        /// </summary>
        public override void ___CLA_CopyFrom(object grpFrom)
        {
            TaxMCTQ.__CLA_QGrp_TaxMCTQ grp = (TaxMCTQ.__CLA_QGrp_TaxMCTQ) grpFrom;
            base.___CLA_CopyFrom(grpFrom);
            ModelCashTemplateId = grp.ModelCashTemplateId;
            mpvid = grp.mpvid;
            stlab.AssignString(grp.stlab);
            label.AssignString(grp.label);
        }
        
        /// <summary>
        /// Index order: 0 ModelCashTemplateId, 1 mpvid, 2 stlab, 3 label; the strings use
        /// culture-sensitive comparison.
        /// </summary>
        public int __CLA___Compare(IQRecord grp, int idx)
        {
            TaxMCTQ.__CLA_QGrp_TaxMCTQ f = (TaxMCTQ.__CLA_QGrp_TaxMCTQ) grp;
            switch (idx)
            {
                case 0:
                    return (ModelCashTemplateId).CompareTo(f.ModelCashTemplateId);
                case 1:
                    return (mpvid).CompareTo(f.mpvid);
                case 2:
                    return (stlab.ToString()).CompareTo(f.stlab.ToString());
                case 3:
                    return (label.ToString()).CompareTo(f.label.ToString());
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }
        /// <summary>
        /// Kept for callers through the get and set pair; TaxMCTQ never reads it itself.
        /// </summary>
        private int __CLA___AuxKey;
        public void __CLA___SetAuxKey(int auxKey)
        {
            __CLA___AuxKey = auxKey;
        }
        
        public int __CLA___GetAuxKey()
        {
            return this.__CLA___AuxKey;
        }
        public IQRecord __CLA___Clone()
        {
            return (IQRecord)this.__CLA____Clone();
        }
        void IClaClass.__CLA_CopyFrom(object f)
        {
            base.__CLA_CopyFrom(f);
        }
        
        public void __CLA___CopyFrom(IQRecord grp)
        {
            base.__CLA_CopyFrom((CGroup)grp);
        }
    }
    
    public TaxMCTQ() : base ()
    {
        __CLA___ClaInit();
    }
    
    private void __CLA___ClaInit()
    {
        // The queue's single record object, read through __CLA_RECORD.
        m_rec = new TaxMCTQ.__CLA_QGrp_TaxMCTQ(null);
    }
    
    public TaxMCTQ.__CLA_QGrp_TaxMCTQ __CLA_RECORD
    {
        get
        {
            return (TaxMCTQ.__CLA_QGrp_TaxMCTQ) m_rec;
        }
    }
    
    /// <summary>
    /// The cast throws for any source that is not a TaxMCTQ; otherwise the base state is copied
    /// first, then the record fields.
    /// </summary>
    public override void __CLA_CopyFrom(object grpFrom)
    {
        TaxMCTQ qFrom = (TaxMCTQ) grpFrom;
        base.__CLA_CopyFrom(grpFrom);
        ((IClaClass) m_rec).__CLA_CopyFrom(qFrom.m_rec);
    }

    public new static string[] __CLA____FldNames = new string[0];
    public new static System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();
    
    public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(System.Type tp)
    {
        return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
    }
    
    /// <summary>
    /// Typed enumeration over the stored TaxMCTQ records.
    /// </summary>
    public virtual System.Collections.Generic.IEnumerator<TaxMCTQ.__CLA_QGrp_TaxMCTQ> GetEnumerator()
    {
        return RTLSupport.GetTypedEnumerator<TaxMCTQ.__CLA_QGrp_TaxMCTQ>(base.GetEnumerator());
    }
}
}
