/*
 * Defines four in-memory queues for the Clarion runtime, each a CQueue subclass paired with a
 * nested CGroup record type that holds the fields of one row. Each queue creates one record
 * instance when constructed and keeps it in the base m_rec buffer. The typed __CLA_RECORD property
 * and the typed enumerator expose that buffer and the queued entries as the nested record type.
 * The record types supply what the IQRecord and IClaClass interfaces require: zero-based field
 * comparison, field-by-field copying, cloning and an auxiliary key. Static name arrays list each
 * record's fields in the same order as their ClaOffset attributes.
 */
namespace loadDataReader
{
    #region ADHOC sections

    /// <summary>
    /// Queue of product rows. Its only instance state is the record buffer created in the instance
    /// constructor; all field data lives in the nested __CLA_QGrp_ProductNameQ type.
    /// </summary>
    [Clarion.ClassType(Clarion.EClassType.CQueue)]
    [Clarion.NotTypeOnly]
    internal class ProductNameQ : Clarion.CQueue, Clarion.IClaClass, System.Collections.Generic.IEnumerable<ProductNameQ.__CLA_QGrp_ProductNameQ>, System.Collections.IEnumerable
    {
        /// <summary>
        /// Casts the untyped base buffer to this queue's record type. The cast succeeds for the
        /// buffer set by __CLA___ClaInit, but throws InvalidCastException if m_rec ever holds
        /// another type.
        /// </summary>
        new public __CLA_QGrp_ProductNameQ __CLA_RECORD { get { return (__CLA_QGrp_ProductNameQ)m_rec; } }
        /// <summary>
        /// The queue declares no data fields of its own, so its name array is empty and its
        /// extended-name table starts empty; the field names live on the record type.
        /// </summary>
        static ProductNameQ()
        {
            __CLA____FldNames = new string[] { };
            __CLA____FldExtNames = new System.Collections.Hashtable();
        }
        public ProductNameQ() { __CLA___ClaInit(); }
        /// <summary>
        /// Each new queue gets its own fresh record with a null prefix, so two queues never start
        /// out sharing a buffer.
        /// </summary>
        void __CLA___ClaInit() { m_rec = new __CLA_QGrp_ProductNameQ(null); }
        /// <summary>
        /// Copies from another ProductNameQ; the cast throws InvalidCastException for any other
        /// type. The base copies queue-level state first, then the record buffer is copied through
        /// the record's explicit IClaClass.__CLA_CopyFrom.
        /// </summary>
        public override void __CLA_CopyFrom(object grpFrom)
        { ProductNameQ __tmp = (ProductNameQ)grpFrom; base.__CLA_CopyFrom(grpFrom); ((Clarion.IClaClass)m_rec).__CLA_CopyFrom(__tmp.m_rec); }
        /// <summary>
        /// Data-binding property descriptors are built by the runtime helper from the given type,
        /// not from a list kept in this class.
        /// </summary>
        public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(System.Type tp) { return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp); }
        public static string[] __CLA____FldNames;
        public static System.Collections.Hashtable __CLA____FldExtNames;
        /// <summary>
        /// Hides the base enumerator so foreach over the queue yields __CLA_QGrp_ProductNameQ
        /// records rather than plain objects; the runtime helper wraps the untyped base enumerator.
        /// </summary>
        new public System.Collections.Generic.IEnumerator<__CLA_QGrp_ProductNameQ> GetEnumerator() { return Clarion.RTLSupport.GetTypedEnumerator<__CLA_QGrp_ProductNameQ>(base.GetEnumerator()); }
        /// <summary>
        /// One product row. Fields carry ClaOffset 1 to 7 in declaration order; __CLA____FldNames
        /// and __CLA___Compare use the same order but count from zero.
        /// </summary>
        [Clarion.ClassType(Clarion.EClassType.CGroup)]
        new public class __CLA_QGrp_ProductNameQ : Clarion.CGroup, Clarion.IClaClass, Clarion.IQRecord
        {
            public static string[] __CLA____FldNames;
            public static System.Collections.Hashtable __CLA____FldExtNames;

            [Clarion.ClaOffset(1)]
            [Clarion.ClaGroupOffset(0)]
            public int Pcode;
            [Clarion.ClaType(Clarion.EClaType.String)]
            [Clarion.ClaGroupOffset(0)]
            [Clarion.ClaOffset(2)]
            [Clarion.FieldValueType(Clarion.EFieldValueType.Data)]
            public Clarion.ClaString ShowDescr;
            [Clarion.ClaOffset(3)]
            [Clarion.ClaGroupOffset(0)]
            public int CorpProductId;
            [Clarion.ClaOffset(4)]
            [Clarion.ClaGroupOffset(0)]
            public int ProdType;
            [Clarion.ClaType(Clarion.EClaType.String)]
            [Clarion.ClaGroupOffset(0)]
            [Clarion.ClaOffset(5)]
            [Clarion.FieldValueType(Clarion.EFieldValueType.Data)]
            public Clarion.ClaString OrigName;
            [Clarion.ClaGroupOffset(0)]
            [Clarion.ClaOffset(6)]
            public bool deleted;
            [Clarion.ClaGroupOffset(0)]
            [Clarion.ClaOffset(7)]
            public bool newprod;
            /// <summary>
            /// Names follow ClaOffset order, so entry n names the field that __CLA___Compare
            /// compares for idx n. Reordering or adding fields means updating this array, the
            /// switch, __CLA___ClaInit and both copy paths together.
            /// </summary>
            static __CLA_QGrp_ProductNameQ()
            {
                __CLA____FldNames = new string[] { "Pcode", "ShowDescr", "CorpProductId", "ProdType", "OrigName", "deleted", "newprod" };
                __CLA____FldExtNames = new System.Collections.Hashtable();
                __CLA____FldExtNamesID = new System.Collections.Hashtable();
            }
            /// <summary>
            /// Every constructor ends in __CLA___ClaInit, so neither ClaString field is left null,
            /// whichever base constructor ran.
            /// </summary>
            public __CLA_QGrp_ProductNameQ(string pre) : base(pre) { __CLA___ClaInit(); }
            public __CLA_QGrp_ProductNameQ(string pre, ref uint offset, int sz)
                : base(pre, ref offset, sz) { __CLA___ClaInit(); }
            public __CLA_QGrp_ProductNameQ() { __CLA___ClaInit(); }
            /// <summary>
            /// Sets the numbers to zero and the flags to false, and creates new Data-kind strings;
            /// Clone, ___CLA_CopyFrom and __CLA___Compare all dereference the strings and need them
            /// non-null.
            /// </summary>
            void __CLA___ClaInit()
            {
                Pcode = default(int);
                ShowDescr = new Clarion.ClaString(Clarion.ClaString.EStringKind.Data);
                CorpProductId = default(int);
                ProdType = default(int);
                OrigName = new Clarion.ClaString(Clarion.ClaString.EStringKind.Data);
                deleted = default(bool);
                newprod = default(bool);
            }
            /// <summary>
            /// Starts from the base clone, then gives the copy clones of both strings, so its
            /// ShowDescr and OrigName are separate ClaString objects from this record's. A new
            /// ClaString field must be cloned here as well.
            /// </summary>
            public override Clarion.CGroup __CLA____Clone()
            {
                __CLA_QGrp_ProductNameQ __tmp = (__CLA_QGrp_ProductNameQ)base.__CLA____Clone();
                __tmp.ShowDescr = (Clarion.ClaString)ShowDescr.Clone();
                __tmp.OrigName = (Clarion.ClaString)OrigName.Clone();
                return __tmp;
            }

            /// <summary>
            /// Copies values into this record's existing objects: numbers and flags by assignment,
            /// strings through AssignString. The record therefore keeps its own ClaString
            /// instances. Passing any other type throws InvalidCastException.
            /// </summary>
            public override void ___CLA_CopyFrom(object grpFrom)
            {
                __CLA_QGrp_ProductNameQ __tmp = (__CLA_QGrp_ProductNameQ)grpFrom;
                base.___CLA_CopyFrom(grpFrom);
                this.Pcode = __tmp.Pcode;
                this.ShowDescr.AssignString(__tmp.ShowDescr);
                this.CorpProductId = __tmp.CorpProductId;
                this.ProdType = __tmp.ProdType;
                this.OrigName.AssignString(__tmp.OrigName);
                this.deleted = __tmp.deleted;
                this.newprod = __tmp.newprod;
            }

            /// <summary>
            /// Compares one field chosen by a zero-based index equal to its ClaOffset minus one.
            /// For example, idx 3 compares ProdType (offset 4): 2 against 5 gives a negative
            /// result. Strings are compared as their ToString() text with String.CompareTo, which
            /// is culture-sensitive, and flags order false before true. Any idx outside 0 to 6
            /// throws ArgumentOutOfRangeException.
            /// </summary>
            public int __CLA___Compare(Clarion.IQRecord grp, int idx)
            {
                __CLA_QGrp_ProductNameQ __tmp = (__CLA_QGrp_ProductNameQ)grp;
                int sortOffset = idx;
                switch (sortOffset)
                {
                    default: throw new System.ArgumentOutOfRangeException();
                    case 3: return ProdType.CompareTo(__tmp.ProdType);
                    case 6: return newprod.CompareTo(__tmp.newprod);
                    case 1: return this.ShowDescr.ToString().CompareTo(__tmp.ShowDescr.ToString());
                    case 2: return CorpProductId.CompareTo(__tmp.CorpProductId);
                    case 0: return Pcode.CompareTo(__tmp.Pcode);
                    case 4: return this.OrigName.ToString().CompareTo(__tmp.OrigName.ToString());
                    case 5: return deleted.CompareTo(__tmp.deleted);
                }
            }

            public static System.Collections.Hashtable __CLA____FldExtNamesID;

            /// <summary>
            /// Hides any base member of the same name. It is read and written only through the two
            /// accessors below; __CLA___ClaInit and the field copies in ___CLA_CopyFrom do not
            /// touch it, so it holds the int default of zero until set.
            /// </summary>
            new int __CLA___AuxKey;
            public void __CLA___SetAuxKey(int auxKey) { this.__CLA___AuxKey = auxKey; }
            public int __CLA___GetAuxKey() { return __CLA___AuxKey; }
            /// <summary>
            /// The IQRecord clone goes through the CGroup clone override above, so both strings are
            /// cloned here too.
            /// </summary>
            public Clarion.IQRecord __CLA___Clone() { return (Clarion.IQRecord)this.__CLA____Clone(); }
            /// <summary>
            /// Casts to CGroup and hands off to the base copy; the cast throws if grp is not a
            /// CGroup.
            /// </summary>
            public void __CLA___CopyFrom(Clarion.IQRecord grp) { base.__CLA_CopyFrom((Clarion.CGroup)grp); }
            /// <summary>
            /// Explicit interface implementation that the queue's __CLA_CopyFrom calls to copy the
            /// record buffer; it hands off to the CGroup base copy.
            /// </summary>
            void Clarion.IClaClass.__CLA_CopyFrom(object f) { base.__CLA_CopyFrom(f); }
        }
    }

    /// <summary>
    /// Queue whose record holds two ints, two strings and two more ints. It follows the same
    /// buffer, copy and enumeration pattern as ProductNameQ.
    /// </summary>
    [Clarion.ClassType(Clarion.EClassType.CQueue)]
    [Clarion.NotTypeOnly]
    internal class DepMethQ : Clarion.CQueue, Clarion.IClaClass, System.Collections.Generic.IEnumerable<DepMethQ.__CLA_QGrp_DepMethQ>, System.Collections.IEnumerable
    {
        new public __CLA_QGrp_DepMethQ __CLA_RECORD { get { return (__CLA_QGrp_DepMethQ)m_rec; } }
        static DepMethQ()
        {
            __CLA____FldNames = new string[] { };
            __CLA____FldExtNames = new System.Collections.Hashtable();
        }
        public DepMethQ() { __CLA___ClaInit(); }
        /// <summary>
        /// Creates the queue's own record buffer with a null prefix.
        /// </summary>
        void __CLA___ClaInit() { m_rec = new __CLA_QGrp_DepMethQ(null); }
        /// <summary>
        /// Only another DepMethQ is accepted; the queue-level base copy runs before the record
        /// buffer is copied.
        /// </summary>
        public override void __CLA_CopyFrom(object grpFrom)
        { DepMethQ __tmp = (DepMethQ)grpFrom; base.__CLA_CopyFrom(grpFrom); ((Clarion.IClaClass)m_rec).__CLA_CopyFrom(__tmp.m_rec); }
        public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(System.Type tp) { return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp); }
        public static string[] __CLA____FldNames;
        public static System.Collections.Hashtable __CLA____FldExtNames;
        /// <summary>
        /// Typed enumeration over the queued records, wrapping the untyped base enumerator.
        /// </summary>
        new public System.Collections.Generic.IEnumerator<__CLA_QGrp_DepMethQ> GetEnumerator() { return Clarion.RTLSupport.GetTypedEnumerator<__CLA_QGrp_DepMethQ>(base.GetEnumerator()); }
        /// <summary>
        /// Record with six fields at ClaOffset 1 to 6, matched to compare indexes 0 to 5 in
        /// declaration order.
        /// </summary>
        [Clarion.ClassType(Clarion.EClassType.CGroup)]
        new public class __CLA_QGrp_DepMethQ : Clarion.CGroup, Clarion.IClaClass, Clarion.IQRecord
        {
            public static string[] __CLA____FldNames;
            public static System.Collections.Hashtable __CLA____FldExtNames;

            [Clarion.ClaOffset(1)]
            [Clarion.ClaGroupOffset(0)]
            public int oldSeq;
            [Clarion.ClaOffset(2)]
            [Clarion.ClaGroupOffset(0)]
            public int oldCust;
            [Clarion.ClaType(Clarion.EClaType.String), Clarion.ClaOffset(3), Clarion.ClaGroupOffset(0), Clarion.FieldValueType(Clarion.EFieldValueType.Data)]
            public Clarion.ClaString oldMethod;
            [Clarion.ClaType(Clarion.EClaType.String), Clarion.ClaOffset(4), Clarion.ClaGroupOffset(0), Clarion.FieldValueType(Clarion.EFieldValueType.Data)]
            public Clarion.ClaString label;
            [Clarion.ClaGroupOffset(0)]
            [Clarion.ClaOffset(5)]
            public int newid;
            [Clarion.ClaGroupOffset(0)]
            [Clarion.ClaOffset(6)]
            public int newGroupId;
            /// <summary>
            /// Entry order must match the zero-based cases in __CLA___Compare; for example, "label"
            /// is entry 3, and idx 3 compares label.
            /// </summary>
            static __CLA_QGrp_DepMethQ()
            {
                __CLA____FldNames = new string[] { "oldSeq", "oldCust", "oldMethod", "label", "newid", "newGroupId" };
                __CLA____FldExtNames = new System.Collections.Hashtable();
                __CLA____FldExtNamesID = new System.Collections.Hashtable();
            }
            public __CLA_QGrp_DepMethQ(string pre) : base(pre) { __CLA___ClaInit(); }
            public __CLA_QGrp_DepMethQ(string pre, ref uint offset, int sz)
                : base(pre, ref offset, sz) { __CLA___ClaInit(); }
            public __CLA_QGrp_DepMethQ() { __CLA___ClaInit(); }
            /// <summary>
            /// Leaves both strings as new Data-kind instances and all four ints at zero.
            /// </summary>
            void __CLA___ClaInit()
            {
                oldSeq = default(int);
                oldCust = default(int);
                oldMethod = new Clarion.ClaString(Clarion.ClaString.EStringKind.Data);
                label = new Clarion.ClaString(Clarion.ClaString.EStringKind.Data);
                newid = default(int);
                newGroupId = default(int);
            }
            /// <summary>
            /// Both strings, oldMethod and label, are replaced with their own clones so the copy
            /// does not share them with this record.
            /// </summary>
            public override Clarion.CGroup __CLA____Clone()
            {
                __CLA_QGrp_DepMethQ __tmp = (__CLA_QGrp_DepMethQ)base.__CLA____Clone();
                __tmp.oldMethod = (Clarion.ClaString)oldMethod.Clone();
                __tmp.label = (Clarion.ClaString)label.Clone();
                return __tmp;
            }

            /// <summary>
            /// The ints are copied by value. The strings are written into this record's existing
            /// ClaString objects with AssignString, so the references held here do not change.
            /// </summary>
            public override void ___CLA_CopyFrom(object grpFrom)
            {
                __CLA_QGrp_DepMethQ __tmp = (__CLA_QGrp_DepMethQ)grpFrom;
                base.___CLA_CopyFrom(grpFrom);
                this.oldSeq = __tmp.oldSeq;
                this.oldCust = __tmp.oldCust;
                this.oldMethod.AssignString(__tmp.oldMethod);
                this.label.AssignString(__tmp.label);
                this.newid = __tmp.newid;
                this.newGroupId = __tmp.newGroupId;
            }

            /// <summary>
            /// Field selection by zero-based index. For example, idx 1 compares oldCust, and 7
            /// against 9 returns a negative value. idx 2 and 3 compare the ToString() text of
            /// oldMethod and label. Indexes past 5 or below 0 throw ArgumentOutOfRangeException.
            /// </summary>
            public int __CLA___Compare(Clarion.IQRecord grp, int idx)
            {
                __CLA_QGrp_DepMethQ __tmp = (__CLA_QGrp_DepMethQ)grp;
                int sortOffset = idx;
                switch (sortOffset)
                {
                    default: throw new System.ArgumentOutOfRangeException();
                    case 1: return oldCust.CompareTo(__tmp.oldCust);
                    case 5: return newGroupId.CompareTo(__tmp.newGroupId);
                    case 4: return newid.CompareTo(__tmp.newid);
                    case 0: return oldSeq.CompareTo(__tmp.oldSeq);
                    case 3: return this.label.ToString().CompareTo(__tmp.label.ToString());
                    case 2: return this.oldMethod.ToString().CompareTo(__tmp.oldMethod.ToString());
                }
            }

            /// <summary>
            /// Auxiliary key kept only on this record object, set and read through the accessors
            /// below; it starts at zero.
            /// </summary>
            new int __CLA___AuxKey;
            public void __CLA___SetAuxKey(int auxKey) { this.__CLA___AuxKey = auxKey; }
            public int __CLA___GetAuxKey() { return __CLA___AuxKey; }
            public Clarion.IQRecord __CLA___Clone() { return (Clarion.IQRecord)this.__CLA____Clone(); }
            public void __CLA___CopyFrom(Clarion.IQRecord grp) { base.__CLA_CopyFrom((Clarion.CGroup)grp); }
            void Clarion.IClaClass.__CLA_CopyFrom(object f) { base.__CLA_CopyFrom(f); }
            /// <summary>
            /// Filled with an empty table by the static constructor, like the two name members
            /// above.
            /// </summary>
            public static System.Collections.Hashtable __CLA____FldExtNamesID;
        }
    }

    /// <summary>
    /// Queue whose record holds five ints and one string. The buffer, copy and enumeration members
    /// behave as in the other queues.
    /// </summary>
    [Clarion.ClassType(Clarion.EClassType.CQueue)]
    [Clarion.NotTypeOnly]
    internal class DepChildQ : Clarion.CQueue, Clarion.IClaClass, System.Collections.Generic.IEnumerable<DepChildQ.__CLA_QGrp_DepChildQ>, System.Collections.IEnumerable
    {
        new public __CLA_QGrp_DepChildQ __CLA_RECORD { get { return (__CLA_QGrp_DepChildQ)m_rec; } }
        static DepChildQ()
        {
            __CLA____FldNames = new string[] { };
            __CLA____FldExtNames = new System.Collections.Hashtable();
        }
        public DepChildQ() { __CLA___ClaInit(); }
        /// <summary>
        /// The queue's own record buffer, created with a null prefix at construction.
        /// </summary>
        void __CLA___ClaInit() { m_rec = new __CLA_QGrp_DepChildQ(null); }
        /// <summary>
        /// Rejects any source that is not a DepChildQ via the cast, then copies queue state and the
        /// record buffer, in that order.
        /// </summary>
        public override void __CLA_CopyFrom(object grpFrom)
        { DepChildQ __tmp = (DepChildQ)grpFrom; base.__CLA_CopyFrom(grpFrom); ((Clarion.IClaClass)m_rec).__CLA_CopyFrom(__tmp.m_rec); }
        public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(System.Type tp) { return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp); }
        public static string[] __CLA____FldNames;
        public static System.Collections.Hashtable __CLA____FldExtNames;
        /// <summary>
        /// Lets foreach yield __CLA_QGrp_DepChildQ records directly.
        /// </summary>
        new public System.Collections.Generic.IEnumerator<__CLA_QGrp_DepChildQ> GetEnumerator() { return Clarion.RTLSupport.GetTypedEnumerator<__CLA_QGrp_DepChildQ>(base.GetEnumerator()); }
        /// <summary>
        /// Record with Seq, Deprseq, Method, Modelsseq, Convention and Convertto at ClaOffset 1 to
        /// 6.
        /// </summary>
        [Clarion.ClassType(Clarion.EClassType.CGroup)]
        new public class __CLA_QGrp_DepChildQ : Clarion.CGroup, Clarion.IClaClass, Clarion.IQRecord
        {
            public static string[] __CLA____FldNames;
            public static System.Collections.Hashtable __CLA____FldExtNames;

            [Clarion.ClaGroupOffset(0)]
            [Clarion.ClaOffset(1)]
            public int Seq;
            [Clarion.ClaGroupOffset(0)]
            [Clarion.ClaOffset(2)]
            public int Deprseq;
            [Clarion.ClaType(Clarion.EClaType.String), Clarion.ClaGroupOffset(0), Clarion.ClaOffset(3), Clarion.FieldValueType(Clarion.EFieldValueType.Data)]
            public Clarion.ClaString Method;
            [Clarion.ClaGroupOffset(0)]
            [Clarion.ClaOffset(4)]
            public int Modelsseq;
            [Clarion.ClaGroupOffset(0)]
            [Clarion.ClaOffset(5)]
            public int Convention;
            [Clarion.ClaGroupOffset(0)]
            [Clarion.ClaOffset(6)]
            public int Convertto;
            /// <summary>
            /// Names in ClaOffset order; index 2, "Method", is the only string field.
            /// </summary>
            static __CLA_QGrp_DepChildQ()
            {
                __CLA____FldNames = new string[] { "Seq", "Deprseq", "Method", "Modelsseq", "Convention", "Convertto" };
                __CLA____FldExtNames = new System.Collections.Hashtable();
                __CLA____FldExtNamesID = new System.Collections.Hashtable();
            }
            public __CLA_QGrp_DepChildQ(string pre) : base(pre) { __CLA___ClaInit(); }
            public __CLA_QGrp_DepChildQ(string pre, ref uint offset, int sz)
                : base(pre, ref offset, sz) { __CLA___ClaInit(); }
            public __CLA_QGrp_DepChildQ() { __CLA___ClaInit(); }
            /// <summary>
            /// Method is the one reference field, so it is the only member needing a new object;
            /// the five ints start at zero.
            /// </summary>
            void __CLA___ClaInit()
            {
                Seq = default(int);
                Deprseq = default(int);
                Method = new Clarion.ClaString(Clarion.ClaString.EStringKind.Data);
                Modelsseq = default(int);
                Convention = default(int);
                Convertto = default(int);
            }
            /// <summary>
            /// Only Method is cloned explicitly; the ints are value types, so the base clone's copy
            /// of them is not shared with this record.
            /// </summary>
            public override Clarion.CGroup __CLA____Clone()
            {
                __CLA_QGrp_DepChildQ __tmp = (__CLA_QGrp_DepChildQ)base.__CLA____Clone();
                __tmp.Method = (Clarion.ClaString)Method.Clone();
                return __tmp;
            }

            /// <summary>
            /// Five ints are assigned and Method is overwritten in place through AssignString, so
            /// this record keeps its own string object.
            /// </summary>
            public override void ___CLA_CopyFrom(object grpFrom)
            {
                __CLA_QGrp_DepChildQ __tmp = (__CLA_QGrp_DepChildQ)grpFrom;
                base.___CLA_CopyFrom(grpFrom);
                this.Seq = __tmp.Seq;
                this.Deprseq = __tmp.Deprseq;
                this.Method.AssignString(__tmp.Method);
                this.Modelsseq = __tmp.Modelsseq;
                this.Convention = __tmp.Convention;
                this.Convertto = __tmp.Convertto;
            }

            /// <summary>
            /// idx 0 to 5 select Seq, Deprseq, Method, Modelsseq, Convention and Convertto. For
            /// example, idx 4 with Convention 1 against 1 returns 0. Method is compared as text
            /// with culture-sensitive String.CompareTo. Any other idx throws
            /// ArgumentOutOfRangeException.
            /// </summary>
            public int __CLA___Compare(Clarion.IQRecord grp, int idx)
            {
                __CLA_QGrp_DepChildQ __tmp = (__CLA_QGrp_DepChildQ)grp;
                int sortOffset = idx;
                switch (sortOffset)
                {
                    default: throw new System.ArgumentOutOfRangeException();
                    case 5: return Convertto.CompareTo(__tmp.Convertto);
                    case 2: return this.Method.ToString().CompareTo(__tmp.Method.ToString());
                    case 1: return Deprseq.CompareTo(__tmp.Deprseq);
                    case 3: return Modelsseq.CompareTo(__tmp.Modelsseq);
                    case 4: return Convention.CompareTo(__tmp.Convention);
                    case 0: return Seq.CompareTo(__tmp.Seq);
                }
            }

            public static System.Collections.Hashtable __CLA____FldExtNamesID;

            /// <summary>
            /// Per-record auxiliary key, zero until __CLA___SetAuxKey is called.
            /// </summary>
            new int __CLA___AuxKey;
            public void __CLA___SetAuxKey(int auxKey) { this.__CLA___AuxKey = auxKey; }
            public int __CLA___GetAuxKey() { return __CLA___AuxKey; }
            public Clarion.IQRecord __CLA___Clone() { return (Clarion.IQRecord)this.__CLA____Clone(); }
            public void __CLA___CopyFrom(Clarion.IQRecord grp) { base.__CLA_CopyFrom((Clarion.CGroup)grp); }
            /// <summary>
            /// Used by DepChildQ.__CLA_CopyFrom to copy the record buffer through the CGroup base
            /// copy.
            /// </summary>
            void Clarion.IClaClass.__CLA_CopyFrom(object f) { base.__CLA_CopyFrom(f); }
        }
    }

    /// <summary>
    /// Queue whose record mixes ints, one string and two doubles. It follows the same pattern as
    /// the other three queues.
    /// </summary>
    [Clarion.ClassType(Clarion.EClassType.CQueue)]
    [Clarion.NotTypeOnly]
    internal class DepValQ : Clarion.CQueue, Clarion.IClaClass, System.Collections.Generic.IEnumerable<DepValQ.__CLA_QGrp_DepValQ>, System.Collections.IEnumerable
    {
        new public __CLA_QGrp_DepValQ __CLA_RECORD { get { return (__CLA_QGrp_DepValQ)m_rec; } }
        static DepValQ()
        {
            __CLA____FldNames = new string[] { };
            __CLA____FldExtNames = new System.Collections.Hashtable();
        }
        public DepValQ() { __CLA___ClaInit(); }
        /// <summary>
        /// Creates the record buffer that __CLA_RECORD later casts back to __CLA_QGrp_DepValQ.
        /// </summary>
        void __CLA___ClaInit() { m_rec = new __CLA_QGrp_DepValQ(null); }
        /// <summary>
        /// Accepts only a DepValQ source; the base queue copy comes first, then the record buffer.
        /// </summary>
        public override void __CLA_CopyFrom(object grpFrom)
        { DepValQ __tmp = (DepValQ)grpFrom; base.__CLA_CopyFrom(grpFrom); ((Clarion.IClaClass)m_rec).__CLA_CopyFrom(__tmp.m_rec); }
        public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(System.Type tp) { return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp); }
        public static string[] __CLA____FldNames;
        public static System.Collections.Hashtable __CLA____FldExtNames;
        /// <summary>
        /// Typed foreach over DepValQ entries.
        /// </summary>
        new public System.Collections.Generic.IEnumerator<__CLA_QGrp_DepValQ> GetEnumerator() { return Clarion.RTLSupport.GetTypedEnumerator<__CLA_QGrp_DepValQ>(base.GetEnumerator()); }
        /// <summary>
        /// Record with eight fields at ClaOffset 1 to 8. Recoveryperiod and Percentage are doubles,
        /// and IRStable is the only string.
        /// </summary>
        [Clarion.ClassType(Clarion.EClassType.CGroup)]
        new public class __CLA_QGrp_DepValQ : Clarion.CGroup, Clarion.IClaClass, Clarion.IQRecord
        {
            public static string[] __CLA____FldNames;
            public static System.Collections.Hashtable __CLA____FldExtNames;

            [Clarion.ClaGroupOffset(0)]
            [Clarion.ClaOffset(1)]
            public int Seq;
            [Clarion.ClaGroupOffset(0)]
            [Clarion.ClaOffset(2)]
            public int Modelsseq;
            [Clarion.ClaType(Clarion.EClaType.String), Clarion.ClaGroupOffset(0), Clarion.ClaOffset(3), Clarion.FieldValueType(Clarion.EFieldValueType.Data)]
            public Clarion.ClaString IRStable;
            [Clarion.ClaGroupOffset(0)]
            [Clarion.ClaOffset(4)]
            public double Recoveryperiod;
            [Clarion.ClaGroupOffset(0)]
            [Clarion.ClaOffset(5)]
            public int Convention;
            [Clarion.ClaGroupOffset(0)]
            [Clarion.ClaOffset(6)]
            public int Yearno;
            [Clarion.ClaGroupOffset(0)]
            [Clarion.ClaOffset(7)]
            public int Quarter;
            [Clarion.ClaGroupOffset(0)]
            [Clarion.ClaOffset(8)]
            public double Percentage;
            /// <summary>
            /// The array has eight entries, so valid compare indexes run from 0 to 7 in this order.
            /// </summary>
            static __CLA_QGrp_DepValQ()
            {
                __CLA____FldNames = new string[] { "Seq", "Modelsseq", "IRStable", "Recoveryperiod", "Convention", "Yearno", "Quarter", "Percentage" };
                __CLA____FldExtNames = new System.Collections.Hashtable();
                __CLA____FldExtNamesID = new System.Collections.Hashtable();
            }
            public __CLA_QGrp_DepValQ(string pre) : base(pre) { __CLA___ClaInit(); }
            public __CLA_QGrp_DepValQ(string pre, ref uint offset, int sz)
                : base(pre, ref offset, sz) { __CLA___ClaInit(); }
            public __CLA_QGrp_DepValQ() { __CLA___ClaInit(); }
            /// <summary>
            /// The doubles start at 0.0, the ints at zero, and IRStable at a new Data-kind string.
            /// </summary>
            void __CLA___ClaInit()
            {
                Seq = default(int);
                Modelsseq = default(int);
                IRStable = new Clarion.ClaString(Clarion.ClaString.EStringKind.Data);
                Recoveryperiod = default(double);
                Convention = default(int);
                Yearno = default(int);
                Quarter = default(int);
                Percentage = default(double);
            }
            /// <summary>
            /// IRStable gets its own clone; the ints and doubles are value types and need no extra
            /// step.
            /// </summary>
            public override Clarion.CGroup __CLA____Clone()
            {
                __CLA_QGrp_DepValQ __tmp = (__CLA_QGrp_DepValQ)base.__CLA____Clone();
                __tmp.IRStable = (Clarion.ClaString)IRStable.Clone();
                return __tmp;
            }

            /// <summary>
            /// Each number is assigned directly. IRStable is written into this record's existing
            /// string through AssignString rather than by sharing the source's object.
            /// </summary>
            public override void ___CLA_CopyFrom(object grpFrom)
            {
                __CLA_QGrp_DepValQ __tmp = (__CLA_QGrp_DepValQ)grpFrom;
                base.___CLA_CopyFrom(grpFrom);
                this.Seq = __tmp.Seq;
                this.Modelsseq = __tmp.Modelsseq;
                this.IRStable.AssignString(__tmp.IRStable);
                this.Recoveryperiod = __tmp.Recoveryperiod;
                this.Convention = __tmp.Convention;
                this.Yearno = __tmp.Yearno;
                this.Quarter = __tmp.Quarter;
                this.Percentage = __tmp.Percentage;
            }

            /// <summary>
            /// idx 0 to 7 select Seq, Modelsseq, IRStable, Recoveryperiod, Convention, Yearno,
            /// Quarter and Percentage. The doubles use Double.CompareTo, where NaN sorts before
            /// every number and equal values such as 12.5 against 12.5 return 0. Any idx outside 0
            /// to 7 throws ArgumentOutOfRangeException.
            /// </summary>
            public int __CLA___Compare(Clarion.IQRecord grp, int idx)
            {
                __CLA_QGrp_DepValQ __tmp = (__CLA_QGrp_DepValQ)grp;
                int sortOffset = idx;
                switch (sortOffset)
                {
                    default: throw new System.ArgumentOutOfRangeException();
                    case 2: return this.IRStable.ToString().CompareTo(__tmp.IRStable.ToString());
                    case 1: return Modelsseq.CompareTo(__tmp.Modelsseq);
                    case 7: return Percentage.CompareTo(__tmp.Percentage);
                    case 0: return Seq.CompareTo(__tmp.Seq);
                    case 6: return Quarter.CompareTo(__tmp.Quarter);
                    case 4: return Convention.CompareTo(__tmp.Convention);
                    case 3: return Recoveryperiod.CompareTo(__tmp.Recoveryperiod);
                    case 5: return Yearno.CompareTo(__tmp.Yearno);
                }
            }

            public static System.Collections.Hashtable __CLA____FldExtNamesID;

            /// <summary>
            /// Auxiliary key held on the record object, not among its data fields, and reached only
            /// through the accessors below.
            /// </summary>
            new int __CLA___AuxKey;
            public void __CLA___SetAuxKey(int auxKey) { this.__CLA___AuxKey = auxKey; }
            public int __CLA___GetAuxKey() { return __CLA___AuxKey; }
            public Clarion.IQRecord __CLA___Clone() { return (Clarion.IQRecord)this.__CLA____Clone(); }
            public void __CLA___CopyFrom(Clarion.IQRecord grp) { base.__CLA_CopyFrom((Clarion.CGroup)grp); }
            /// <summary>
            /// Explicit IClaClass copy that DepValQ.__CLA_CopyFrom uses for the record buffer,
            /// handing off to the CGroup base copy.
            /// </summary>
            void Clarion.IClaClass.__CLA_CopyFrom(object f) { base.__CLA_CopyFrom(f); }
        }
    }
    #endregion
}
