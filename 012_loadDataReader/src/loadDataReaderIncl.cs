/*
 * Holds five in-memory queue types, each a Clarion CQueue paired with a nested record group that
 * implements IQRecord and holds one row's fields. Each queue builds its record once in its
 * constructor and keeps it in m_rec. Callers fill or read that record through __CLA_RECORD, and a
 * queue copy runs the base queue copy and then the record copy. Records compare on a zero-based
 * field index that follows the order of their __CLA____FldNames array. The ShrQ and PartListQ
 * records hold only 4-byte fields and also write and read themselves in a CGroupBuffer; the other
 * three records hold a ClaString label that cloning duplicates.
 */
namespace loadDataReader {
    using global::Clarion;
    
    
    /// <summary>
    /// Queue whose rows carry an old id, a label and a new id; the row buffer is the
    /// __CLA_QGrp_RsvCatQ kept in m_rec.
    /// </summary>
    [Clarion.ClassType(Clarion.EClassType.Queue), Clarion.NotTypeOnly()]
    internal class RsvCatQ : Clarion.CQueue, Clarion.IClaClass, System.Collections.Generic.IEnumerable<RsvCatQ.__CLA_QGrp_RsvCatQ> {
        /// <summary>
        /// The queue-level name tables start empty; the per-field names are kept on the nested
        /// record type instead.
        /// </summary>
        public static System.Collections.Hashtable __CLA____FldExtNames;
        public static string[] __CLA____FldNames;
        static RsvCatQ() {
            __CLA____FldNames = new string[0];
            __CLA____FldExtNames = new System.Collections.Hashtable();
        }
        
        /// <summary>
        /// Creates the row buffer here, so __CLA_RECORD returns a usable record right after
        /// construction.
        /// </summary>
        public RsvCatQ() {
            this.__CLA___ClaInit();
        }
        
        /// <summary>
        /// Typed view of m_rec. The cast throws InvalidCastException if m_rec holds a record of
        /// another type. Writing to the returned object's fields changes the queue's own current
        /// row buffer, not a copy.
        /// </summary>
        public __CLA_QGrp_RsvCatQ __CLA_RECORD {
            [System.Diagnostics.DebuggerStepThrough()]
            get {
                return ((__CLA_QGrp_RsvCatQ)(this.m_rec));
            }
        }
        
        [System.Diagnostics.DebuggerStepThrough()]
        private void __CLA___ClaInit() {
            // The record gets a null prefix string; __CLA_RECORD and the copy methods all work on
            // this one instance.
            this.m_rec = new __CLA_QGrp_RsvCatQ(((string)(null)));
        }
        
        [System.Diagnostics.DebuggerStepThrough()]
        public override void __CLA_CopyFrom(object grpFrom) {
            // Copies another RsvCatQ in two steps: first the base queue state, then the current
            // record's fields through the record's IClaClass copy. A grpFrom of any other type
            // fails the cast with InvalidCastException before anything is copied.
            RsvCatQ fromObject;
            fromObject = ((RsvCatQ)(grpFrom));
            base.__CLA_CopyFrom(grpFrom);
            ((Clarion.IClaClass)(this.m_rec)).__CLA_CopyFrom(fromObject.m_rec);
        }
        
        [System.Diagnostics.DebuggerStepThrough()]
        public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(System.Type tp) {
            // The data-binding property list is built from the given type by the runtime helper,
            // not from this instance's values.
            return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
        }
        
        [System.Diagnostics.DebuggerStepThrough()]
        public virtual System.Collections.Generic.IEnumerator<__CLA_QGrp_RsvCatQ> GetEnumerator() {
            // Wraps the untyped base enumerator so that foreach yields __CLA_QGrp_RsvCatQ items
            // directly.
            return RTLSupport.GetTypedEnumerator<__CLA_QGrp_RsvCatQ>(base.GetEnumerator());
        }

        /// <summary>
        /// Row buffer for RsvCatQ. The fields are declared in a different order from their
        /// ClaOffset order. ClaOffset minus one gives each field's index in __CLA____FldNames and
        /// in __CLA___Compare: oldid 0, label 1, newid 2.
        /// </summary>
        [Clarion.ClassType(Clarion.EClassType.Group)]
        public class __CLA_QGrp_RsvCatQ : Clarion.CGroup, Clarion.IClaClass, IQRecord {
            /// <summary>
            /// Name tables shared by all instances and filled once by the static constructor; both
            /// hashtables stay empty here.
            /// </summary>
            public static System.Collections.Hashtable __CLA____FldExtNames;
            
            public static System.Collections.Hashtable __CLA____FldExtNamesID;
            
            public static string[] __CLA____FldNames;
            
            /// <summary>
            /// Extra key kept per record; it is set and read only through __CLA___SetAuxKey and
            /// __CLA___GetAuxKey.
            /// </summary>
            private int __CLA___AuxKey;
            
            /// <summary>
            /// Variable-length Clarion string; __CLA___ClaInit gives it a new instance. Compare
            /// index 1.
            /// </summary>
            [Clarion.FieldValueType(Clarion.EFieldValueType.Var), Clarion.ClaOffset(2), Clarion.ClaType(Clarion.EClaType.String), Clarion.ClaGroupOffset(0)]
            public ClaString label;
            
            /// <summary>
            /// Compare index 2.
            /// </summary>
            [Clarion.ClaGroupOffset(0), Clarion.ClaOffset(3)]
            public int newid;
            
            /// <summary>
            /// Compare index 0.
            /// </summary>
            [Clarion.ClaGroupOffset(0), Clarion.ClaOffset(1)]
            public int oldid;
            
            static __CLA_QGrp_RsvCatQ() {
                string[] fldn;
                // Names are stored in ClaOffset order (oldid, label, newid), not declaration
                // order, so each name's array position equals its __CLA___Compare index.
                fldn = new string[3];
                fldn[0] = "oldid";
                fldn[1] = "label";
                fldn[2] = "newid";
                __CLA____FldNames = fldn;
                __CLA____FldExtNames = new System.Collections.Hashtable();
                __CLA____FldExtNamesID = new System.Collections.Hashtable();
            }
            
            /// <summary>
            /// Every constructor runs the CGroup constructor first and then resets the fields, so
            /// each new record starts with zero ids and a fresh label object.
            /// </summary>
            public __CLA_QGrp_RsvCatQ(string pre) : 
                    base(pre) {
                this.__CLA___ClaInit();
            }
            
            /// <summary>
            /// The caller's running offset goes to the base constructor by reference and may be
            /// moved there; the fields are reset only after that.
            /// </summary>
            public __CLA_QGrp_RsvCatQ(string pre, ref uint offset, int sz) : 
                    base(pre, ref offset, sz) {
                this.__CLA___ClaInit();
            }
            
            public __CLA_QGrp_RsvCatQ() {
                this.__CLA___ClaInit();
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            private void __CLA___ClaInit() {
                // Both ids are set to zero and label gets a new String-kind ClaString, so no
                // constructor leaves label null.
                this.oldid = 0;
                this.label = new ClaString(Clarion.ClaString.EStringKind.String);
                this.newid = 0;
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            public override CGroup __CLA____Clone() {
                __CLA_QGrp_RsvCatQ returns;
                returns = ((__CLA_QGrp_RsvCatQ)(base.__CLA____Clone()));
                returns.label = ((ClaString)(this.label.Clone()));
                return returns;
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            public override void ___CLA_CopyFrom(object grpFrom) {
                __CLA_QGrp_RsvCatQ fromObject;
                fromObject = ((__CLA_QGrp_RsvCatQ)(grpFrom));
                base.___CLA_CopyFrom(grpFrom);
                this.oldid = fromObject.oldid;
                this.label.AssignString(fromObject.label);
                this.newid = fromObject.newid;
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            public int __CLA___Compare(IQRecord grp, int idx) {
                __CLA_QGrp_RsvCatQ thatObject;
                // grp must be this record type, or the cast throws InvalidCastException.
                thatObject = ((__CLA_QGrp_RsvCatQ)(grp));
                int __CLA___ndx;
                __CLA___ndx = idx;
                int switchResult;
                switchResult = __CLA___ndx;
                if ((switchResult == 0)) {
                    return System.Collections.Comparer.Default.Compare(this.oldid, thatObject.oldid);
                }
                else {
                    if ((switchResult == 2)) {
                        return System.Collections.Comparer.Default.Compare(this.newid, thatObject.newid);
                    }
                    else {
                        if ((switchResult == 1)) {
                            return System.StringComparer.CurrentCulture.Compare(label.ToString(), thatObject.label.ToString());
                        }
                        else {
                            throw new System.ArgumentOutOfRangeException();
                        }
                    }
                }
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            public void __CLA___SetAuxKey(int auxKey) {
                this.__CLA___AuxKey = auxKey;
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            public int __CLA___GetAuxKey() {
                return this.__CLA___AuxKey;
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            public IQRecord __CLA___Clone() {
                return ((IQRecord)(this.__CLA____Clone()));
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            public void __CLA___CopyFrom(IQRecord grp) {
                base.__CLA_CopyFrom(((CGroup)(grp)));
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            void Clarion.IClaClass.__CLA_CopyFrom(object f) {
              base.__CLA_CopyFrom(f);
            }
        }
    }
    
        /// <summary>
        /// Queue of fixed 16-byte rows (lseid, arc, pcode, shrinkon); the same size is declared on
        /// the nested record.
        /// </summary>
        [Clarion.ClassType(Clarion.EClassType.Queue), Clarion.NotTypeOnly(), Clarion.ClaGroupSize(16), Clarion.ClaGroupOffset(0)]
    internal class ShrQ : Clarion.CQueue, Clarion.IClaClass, System.Collections.Generic.IEnumerable<ShrQ.__CLA_QGrp_ShrQ> {
        public static System.Collections.Hashtable __CLA____FldExtNames;
        public static string[] __CLA____FldNames;
        static ShrQ() {
            __CLA____FldNames = new string[0];
            __CLA____FldExtNames = new System.Collections.Hashtable();
        }
        
        public ShrQ() {
            this.__CLA___ClaInit();
        }
        
        /// <summary>
        /// Typed view of m_rec; the cast throws InvalidCastException if m_rec holds another type.
        /// </summary>
        public __CLA_QGrp_ShrQ __CLA_RECORD {
            [System.Diagnostics.DebuggerStepThrough()]
            get {
                return ((__CLA_QGrp_ShrQ)(this.m_rec));
            }
        }
        
        [System.Diagnostics.DebuggerStepThrough()]
        private void __CLA___ClaInit() {
            // The single row buffer this queue and its copy method work on.
            this.m_rec = new __CLA_QGrp_ShrQ(((string)(null)));
        }
        
        [System.Diagnostics.DebuggerStepThrough()]
        public override void __CLA_CopyFrom(object grpFrom) {
            // Copies the base queue state first and then the record's four values; a grpFrom that
            // is not a ShrQ fails the cast.
            ShrQ fromObject;
            fromObject = ((ShrQ)(grpFrom));
            base.__CLA_CopyFrom(grpFrom);
            ((Clarion.IClaClass)(this.m_rec)).__CLA_CopyFrom(fromObject.m_rec);
        }
        
        [System.Diagnostics.DebuggerStepThrough()]
        public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(System.Type tp) {
            return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
        }
        
        [System.Diagnostics.DebuggerStepThrough()]
        public virtual System.Collections.Generic.IEnumerator<__CLA_QGrp_ShrQ> GetEnumerator() {
            // Lets foreach yield __CLA_QGrp_ShrQ items without a cast at each step.
            return RTLSupport.GetTypedEnumerator<__CLA_QGrp_ShrQ>(base.GetEnumerator());
        }

        /// <summary>
        /// Row buffer of four 4-byte slots at group offsets 0, 4, 8 and 12. The bool shrinkon also
        /// takes a full 4-byte slot, and __CLA____Store, __CLA____Retrieve and __CLA___GetSize all
        /// count it that way.
        /// </summary>
        [Clarion.ClaGroupOffset(0), Clarion.ClassType(Clarion.EClassType.Group), Clarion.ClaGroupSize(16)]
        public class __CLA_QGrp_ShrQ : Clarion.CGroup, Clarion.IClaClass, IQRecord {
            public static System.Collections.Hashtable __CLA____FldExtNames;
            
            public static System.Collections.Hashtable __CLA____FldExtNamesID;
            
            public static string[] __CLA____FldNames;
            
            /// <summary>
            /// Per-record key touched only by the aux-key setter and getter.
            /// </summary>
            private int __CLA___AuxKey;
            
            /// <summary>
            /// Group offset 4, compare index 1.
            /// </summary>
            [Clarion.ClaGroupOffset(4), Clarion.ClaOffset(2)]
            public int arc;
            
            /// <summary>
            /// Group offset 0, compare index 0.
            /// </summary>
            [Clarion.ClaGroupOffset(0), Clarion.ClaOffset(1)]
            public int lseid;
            
            /// <summary>
            /// Group offset 12, compare index 3.
            /// </summary>
            [Clarion.ClaGroupOffset(12), Clarion.ClaOffset(4)]
            public bool shrinkon;
            
            /// <summary>
            /// Group offset 8, compare index 2.
            /// </summary>
            [Clarion.ClaGroupOffset(8), Clarion.ClaOffset(3)]
            public int pcode;
            
            static __CLA_QGrp_ShrQ() {
                string[] fldn;
                // The name order lseid, arc, pcode, shrinkon matches group offsets 0 to 12 and
                // compare indexes 0 to 3.
                fldn = new string[4];
                fldn[0] = "lseid";
                fldn[1] = "arc";
                fldn[2] = "pcode";
                fldn[3] = "shrinkon";
                __CLA____FldNames = fldn;
                __CLA____FldExtNames = new System.Collections.Hashtable();
                __CLA____FldExtNamesID = new System.Collections.Hashtable();
            }
            
            public __CLA_QGrp_ShrQ(string pre) : 
                    base(pre) {
                this.__CLA___ClaInit();
            }
            
            public __CLA_QGrp_ShrQ(string pre, ref uint offset, int sz) : 
                    base(pre, ref offset, sz) {
                this.__CLA___ClaInit();
            }
            
            public __CLA_QGrp_ShrQ() {
                this.__CLA___ClaInit();
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            private void __CLA___ClaInit() {
                // Zeroes each field while moving a local copy of m_offset 4 bytes per field, in
                // the same order as the buffer layout; m_offset itself is not changed here.
                uint ___clarion_tmp;
                ___clarion_tmp = m_offset;
                this.lseid = 0;
                Clarion.RTLSupport.ModOffset(ref ___clarion_tmp, 4);
                this.arc = 0;
                Clarion.RTLSupport.ModOffset(ref ___clarion_tmp, 4);
                this.pcode = 0;
                Clarion.RTLSupport.ModOffset(ref ___clarion_tmp, 4);
                this.shrinkon = false;
                Clarion.RTLSupport.ModOffset(ref ___clarion_tmp, 4);
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            public override CGroup __CLA____Clone() {
                __CLA_QGrp_ShrQ returns;
                // Every field is a value, so nothing is re-cloned after the base clone.
                returns = ((__CLA_QGrp_ShrQ)(base.__CLA____Clone()));
                return returns;
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            public override void ___CLA_CopyFrom(object grpFrom) {
                __CLA_QGrp_ShrQ fromObject;
                fromObject = ((__CLA_QGrp_ShrQ)(grpFrom));
                // The base copy runs before the four field assignments.
                base.___CLA_CopyFrom(grpFrom);
                this.lseid = fromObject.lseid;
                this.arc = fromObject.arc;
                this.pcode = fromObject.pcode;
                this.shrinkon = fromObject.shrinkon;
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            public int __CLA____Store(Clarion.CGroupBuffer __buf, int __CLA___offset) {
                int ___clarion_tmp;
                ___clarion_tmp = __CLA___offset;
                __buf.SetSystem_Int32(lseid, ___clarion_tmp);
                __CLA___offset += 4;
                ___clarion_tmp = __CLA___offset;
                __buf.SetSystem_Int32(arc, ___clarion_tmp);
                __CLA___offset += 4;
                ___clarion_tmp = __CLA___offset;
                __buf.SetSystem_Int32(pcode, ___clarion_tmp);
                __CLA___offset += 4;
                ___clarion_tmp = __CLA___offset;
                // The bool still moves the offset by 4, which keeps the 16-byte layout.
                __buf.SetSystem_Boolean(shrinkon, ___clarion_tmp);
                __CLA___offset += 4;
                return __CLA___offset;
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            public int __CLA____Retrieve(Clarion.CGroupBuffer __buf, int __CLA___offset) {
                int ___clarion_tmp;
                ___clarion_tmp = __CLA___offset;
                __buf.GetSystem_Int32(ref lseid, ___clarion_tmp);
                __CLA___offset += 4;
                ___clarion_tmp = __CLA___offset;
                __buf.GetSystem_Int32(ref arc, ___clarion_tmp);
                __CLA___offset += 4;
                ___clarion_tmp = __CLA___offset;
                __buf.GetSystem_Int32(ref pcode, ___clarion_tmp);
                __CLA___offset += 4;
                ___clarion_tmp = __CLA___offset;
                __buf.GetSystem_Boolean(ref shrinkon, ___clarion_tmp);
                __CLA___offset += 4;
                // Raised once, after the last read, so a handler sees all four new values instead
                // of one change per field.
                OnPropertyChanged();
                return __CLA___offset;
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            public override int __CLA___GetSize() {
                int result;
                result = 0;
                result += 4;
                result += 4;
                result += 4;
                result += 4;
                return result;
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            public override void __CLA___Store(Clarion.CGroupBuffer __buf) {
                // Stores the whole record from buffer offset 0 and drops the returned end offset.
                __CLA____Store(__buf, 0);
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            public override void __CLA___Retrieve(Clarion.CGroupBuffer __buf) {
                // Retrieves the whole record from buffer offset 0; OnPropertyChanged still fires
                // inside.
                __CLA____Retrieve(__buf, 0);
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            public int __CLA___Compare(IQRecord grp, int idx) {
                __CLA_QGrp_ShrQ thatObject;
                thatObject = ((__CLA_QGrp_ShrQ)(grp));
                int __CLA___ndx;
                __CLA___ndx = idx;
                int switchResult;
                switchResult = __CLA___ndx;
                if ((switchResult == 1)) {
                    return System.Collections.Comparer.Default.Compare(this.arc, thatObject.arc);
                }
                else {
                    if ((switchResult == 3)) {
                        return System.Collections.Comparer.Default.Compare(this.shrinkon, thatObject.shrinkon);
                    }
                    else {
                        if ((switchResult == 0)) {
                            return System.Collections.Comparer.Default.Compare(this.lseid, thatObject.lseid);
                        }
                        else {
                            if ((switchResult == 2)) {
                                return System.Collections.Comparer.Default.Compare(this.pcode, thatObject.pcode);
                            }
                            else {
                                throw new System.ArgumentOutOfRangeException();
                            }
                        }
                    }
                }
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            public void __CLA___SetAuxKey(int auxKey) {
                this.__CLA___AuxKey = auxKey;
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            public int __CLA___GetAuxKey() {
                return this.__CLA___AuxKey;
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            public IQRecord __CLA___Clone() {
                // IQRecord form of the clone; with only value fields it is the base clone cast
                // back.
                return ((IQRecord)(this.__CLA____Clone()));
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            public void __CLA___CopyFrom(IQRecord grp) {
                // Delegates to CGroup's copy; grp must be a CGroup, or the cast throws
                // InvalidCastException.
                base.__CLA_CopyFrom(((CGroup)(grp)));
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            void Clarion.IClaClass.__CLA_CopyFrom(object f) {
              // IClaClass route used by ShrQ.__CLA_CopyFrom on m_rec.
              base.__CLA_CopyFrom(f);
            }
        }
    }
    
    
    /// <summary>
    /// Queue whose rows hold a label, an ArcId and a CorpQualifierId; the row buffer is kept in
    /// m_rec.
    /// </summary>
    [Clarion.ClassType(Clarion.EClassType.Queue), Clarion.NotTypeOnly()]
    internal class ArcQueue : Clarion.CQueue, Clarion.IClaClass, System.Collections.Generic.IEnumerable<ArcQueue.__CLA_QGrp_ArcQueue> {
        public static System.Collections.Hashtable __CLA____FldExtNames;
        public static string[] __CLA____FldNames;
        static ArcQueue() {
            __CLA____FldNames = new string[0];
            __CLA____FldExtNames = new System.Collections.Hashtable();
        }
        
        public ArcQueue() {
            this.__CLA___ClaInit();
        }
        
        /// <summary>
        /// Typed view of m_rec; writing through it changes the queue's current row buffer.
        /// </summary>
        public __CLA_QGrp_ArcQueue __CLA_RECORD {
            [System.Diagnostics.DebuggerStepThrough()]
            get {
                return ((__CLA_QGrp_ArcQueue)(this.m_rec));
            }
        }
        
        [System.Diagnostics.DebuggerStepThrough()]
        private void __CLA___ClaInit() {
            // Builds the one row buffer that the property, the copy method and the enumerator rely
            // on.
            this.m_rec = new __CLA_QGrp_ArcQueue(((string)(null)));
        }
        
        [System.Diagnostics.DebuggerStepThrough()]
        public override void __CLA_CopyFrom(object grpFrom) {
            // Base queue copy first, then the record copy through IClaClass; a non-ArcQueue
            // argument fails the cast.
            ArcQueue fromObject;
            fromObject = ((ArcQueue)(grpFrom));
            base.__CLA_CopyFrom(grpFrom);
            ((Clarion.IClaClass)(this.m_rec)).__CLA_CopyFrom(fromObject.m_rec);
        }
        
        [System.Diagnostics.DebuggerStepThrough()]
        public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(System.Type tp) {
            return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
        }
        
        [System.Diagnostics.DebuggerStepThrough()]
        public virtual System.Collections.Generic.IEnumerator<__CLA_QGrp_ArcQueue> GetEnumerator() {
            // Typed wrapper over the base enumerator.
            return RTLSupport.GetTypedEnumerator<__CLA_QGrp_ArcQueue>(base.GetEnumerator());
        }

        /// <summary>
        /// Row buffer for ArcQueue. Here label has ClaOffset 1, so it is compare index 0, unlike
        /// the RsvCatQ record, where label is index 1.
        /// </summary>
        [Clarion.ClassType(Clarion.EClassType.Group)]
        public class __CLA_QGrp_ArcQueue : Clarion.CGroup, Clarion.IClaClass, IQRecord {
            public static System.Collections.Hashtable __CLA____FldExtNames;
            
            public static System.Collections.Hashtable __CLA____FldExtNamesID;
            
            public static string[] __CLA____FldNames;
            
            /// <summary>
            /// Per-record key read and written only by the aux-key methods.
            /// </summary>
            private int __CLA___AuxKey;
            
            [Clarion.ClaGroupOffset(0), Clarion.FieldValueType(Clarion.EFieldValueType.Var), Clarion.ClaOffset(1), Clarion.ClaType(Clarion.EClaType.String)]
            public ClaString label;
            
            [Clarion.ClaOffset(2), Clarion.ClaGroupOffset(0)]
            public int ArcId;
            
            [Clarion.ClaGroupOffset(0), Clarion.ClaOffset(3)]
            public int CorpQualifierId;
            
            static __CLA_QGrp_ArcQueue() {
                string[] fldn;
                fldn = new string[3];
                // Names follow ClaOffset order, so the positions line up with __CLA___Compare:
                // label 0, ArcId 1, CorpQualifierId 2.
                fldn[0] = "label";
                fldn[1] = "ArcId";
                fldn[2] = "CorpQualifierId";
                __CLA____FldNames = fldn;
                __CLA____FldExtNames = new System.Collections.Hashtable();
                __CLA____FldExtNamesID = new System.Collections.Hashtable();
            }
            
            public __CLA_QGrp_ArcQueue(string pre) : 
                    base(pre) {
                this.__CLA___ClaInit();
            }
            
            /// <summary>
            /// The base constructor may move the shared offset; the fields are reset after it
            /// returns.
            /// </summary>
            public __CLA_QGrp_ArcQueue(string pre, ref uint offset, int sz) : 
                    base(pre, ref offset, sz) {
                this.__CLA___ClaInit();
            }
            
            public __CLA_QGrp_ArcQueue() {
                this.__CLA___ClaInit();
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            private void __CLA___ClaInit() {
                // A new label object on each init, so every record owns a separate ClaString.
                this.label = new ClaString(Clarion.ClaString.EStringKind.String);
                this.ArcId = 0;
                this.CorpQualifierId = 0;
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            public override CGroup __CLA____Clone() {
                __CLA_QGrp_ArcQueue returns;
                returns = ((__CLA_QGrp_ArcQueue)(base.__CLA____Clone()));
                returns.label = ((ClaString)(this.label.Clone()));
                return returns;
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            public override void ___CLA_CopyFrom(object grpFrom) {
                __CLA_QGrp_ArcQueue fromObject;
                fromObject = ((__CLA_QGrp_ArcQueue)(grpFrom));
                base.___CLA_CopyFrom(grpFrom);
                this.label.AssignString(fromObject.label);
                this.ArcId = fromObject.ArcId;
                this.CorpQualifierId = fromObject.CorpQualifierId;
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            public int __CLA___Compare(IQRecord grp, int idx) {
                __CLA_QGrp_ArcQueue thatObject;
                // A grp of any other record type fails this cast.
                thatObject = ((__CLA_QGrp_ArcQueue)(grp));
                int __CLA___ndx;
                __CLA___ndx = idx;
                int switchResult;
                switchResult = __CLA___ndx;
                if ((switchResult == 1)) {
                    return System.Collections.Comparer.Default.Compare(this.ArcId, thatObject.ArcId);
                }
                else {
                    if ((switchResult == 2)) {
                        return System.Collections.Comparer.Default.Compare(this.CorpQualifierId, thatObject.CorpQualifierId);
                    }
                    else {
                        if ((switchResult == 0)) {
                            return System.StringComparer.CurrentCulture.Compare(label.ToString(), thatObject.label.ToString());
                        }
                        else {
                            throw new System.ArgumentOutOfRangeException();
                        }
                    }
                }
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            public void __CLA___SetAuxKey(int auxKey) {
                this.__CLA___AuxKey = auxKey;
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            public int __CLA___GetAuxKey() {
                return this.__CLA___AuxKey;
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            public IQRecord __CLA___Clone() {
                return ((IQRecord)(this.__CLA____Clone()));
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            public void __CLA___CopyFrom(IQRecord grp) {
                base.__CLA_CopyFrom(((CGroup)(grp)));
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            void Clarion.IClaClass.__CLA_CopyFrom(object f) {
              base.__CLA_CopyFrom(f);
            }
        }
    }
    
    /// <summary>
    /// Queue whose rows hold a label and four int ids; the row buffer is kept in m_rec.
    /// </summary>
    [Clarion.ClassType(Clarion.EClassType.Queue), Clarion.NotTypeOnly()]
    internal class PartQ : Clarion.CQueue, Clarion.IClaClass, System.Collections.Generic.IEnumerable<PartQ.__CLA_QGrp_PartQ> {
        public static System.Collections.Hashtable __CLA____FldExtNames;
        public static string[] __CLA____FldNames;
        static PartQ() {
            __CLA____FldNames = new string[0];
            __CLA____FldExtNames = new System.Collections.Hashtable();
        }
        
        public PartQ() {
            this.__CLA___ClaInit();
        }
        
        /// <summary>
        /// Typed access to the current row buffer; the cast fails if m_rec holds another type.
        /// </summary>
        public __CLA_QGrp_PartQ __CLA_RECORD {
            [System.Diagnostics.DebuggerStepThrough()]
            get {
                return ((__CLA_QGrp_PartQ)(this.m_rec));
            }
        }
        
        [System.Diagnostics.DebuggerStepThrough()]
        private void __CLA___ClaInit() {
            this.m_rec = new __CLA_QGrp_PartQ(((string)(null)));
        }
        
        [System.Diagnostics.DebuggerStepThrough()]
        public override void __CLA_CopyFrom(object grpFrom) {
            // Copies the base queue state and then the record; the argument must be a PartQ.
            PartQ fromObject;
            fromObject = ((PartQ)(grpFrom));
            base.__CLA_CopyFrom(grpFrom);
            ((Clarion.IClaClass)(this.m_rec)).__CLA_CopyFrom(fromObject.m_rec);
        }
        
        [System.Diagnostics.DebuggerStepThrough()]
        public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(System.Type tp) {
            return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
        }
        
        [System.Diagnostics.DebuggerStepThrough()]
        public virtual System.Collections.Generic.IEnumerator<__CLA_QGrp_PartQ> GetEnumerator() {
            // Typed wrapper over the base enumerator.
            return RTLSupport.GetTypedEnumerator<__CLA_QGrp_PartQ>(base.GetEnumerator());
        }

        /// <summary>
        /// Row buffer with a label and four ints; ClaOffset 1 to 5 map to compare indexes 0 to 4
        /// and to positions in __CLA____FldNames.
        /// </summary>
        [Clarion.ClassType(Clarion.EClassType.Group)]
        public class __CLA_QGrp_PartQ : Clarion.CGroup, Clarion.IClaClass, IQRecord {
            public static System.Collections.Hashtable __CLA____FldExtNames;
            
            public static System.Collections.Hashtable __CLA____FldExtNamesID;
            
            public static string[] __CLA____FldNames;
            
            /// <summary>
            /// Per-record key, set and read only by the aux-key methods.
            /// </summary>
            private int __CLA___AuxKey;
            
            [Clarion.ClaGroupOffset(0), Clarion.ClaType(Clarion.EClaType.String), Clarion.FieldValueType(Clarion.EFieldValueType.Var), Clarion.ClaOffset(1)]
            public ClaString label;
            
            [Clarion.ClaOffset(2), Clarion.ClaGroupOffset(0)]
            public int CorpQualifierId;
            
            [Clarion.ClaGroupOffset(0), Clarion.ClaOffset(3)]
            public int CorpScenarioId;
            
            [Clarion.ClaOffset(4), Clarion.ClaGroupOffset(0)]
            public int Groupid;
            
            [Clarion.ClaOffset(5), Clarion.ClaGroupOffset(0)]
            public int LinkInv;
            
            static __CLA_QGrp_PartQ() {
                string[] fldn;
                // Five names in ClaOffset order, so each name's position is its compare index.
                fldn = new string[5];
                fldn[0] = "label";
                fldn[1] = "CorpQualifierId";
                fldn[2] = "CorpScenarioId";
                fldn[3] = "Groupid";
                fldn[4] = "LinkInv";
                __CLA____FldNames = fldn;
                __CLA____FldExtNames = new System.Collections.Hashtable();
                __CLA____FldExtNamesID = new System.Collections.Hashtable();
            }
            
            public __CLA_QGrp_PartQ(string pre) : 
                    base(pre) {
                this.__CLA___ClaInit();
            }
            
            /// <summary>
            /// Offset and size go to the base constructor; the fields are reset only after it
            /// returns.
            /// </summary>
            public __CLA_QGrp_PartQ(string pre, ref uint offset, int sz) : 
                    base(pre, ref offset, sz) {
                this.__CLA___ClaInit();
            }
            
            public __CLA_QGrp_PartQ() {
                this.__CLA___ClaInit();
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            private void __CLA___ClaInit() {
                // Fresh label and all four ids at zero.
                this.label = new ClaString(Clarion.ClaString.EStringKind.String);
                this.CorpQualifierId = 0;
                this.CorpScenarioId = 0;
                this.Groupid = 0;
                this.LinkInv = 0;
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            public override CGroup __CLA____Clone() {
                __CLA_QGrp_PartQ returns;
                returns = ((__CLA_QGrp_PartQ)(base.__CLA____Clone()));
                returns.label = ((ClaString)(this.label.Clone()));
                return returns;
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            public override void ___CLA_CopyFrom(object grpFrom) {
                __CLA_QGrp_PartQ fromObject;
                fromObject = ((__CLA_QGrp_PartQ)(grpFrom));
                base.___CLA_CopyFrom(grpFrom);
                this.label.AssignString(fromObject.label);
                this.CorpQualifierId = fromObject.CorpQualifierId;
                this.CorpScenarioId = fromObject.CorpScenarioId;
                this.Groupid = fromObject.Groupid;
                this.LinkInv = fromObject.LinkInv;
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            public int __CLA___Compare(IQRecord grp, int idx) {
                __CLA_QGrp_PartQ thatObject;
                thatObject = ((__CLA_QGrp_PartQ)(grp));
                int __CLA___ndx;
                __CLA___ndx = idx;
                int switchResult;
                switchResult = __CLA___ndx;
                if ((switchResult == 1)) {
                    return System.Collections.Comparer.Default.Compare(this.CorpQualifierId, thatObject.CorpQualifierId);
                }
                else {
                    if ((switchResult == 3)) {
                        return System.Collections.Comparer.Default.Compare(this.Groupid, thatObject.Groupid);
                    }
                    else {
                        if ((switchResult == 2)) {
                            return System.Collections.Comparer.Default.Compare(this.CorpScenarioId, thatObject.CorpScenarioId);
                        }
                        else {
                            if ((switchResult == 4)) {
                                return System.Collections.Comparer.Default.Compare(this.LinkInv, thatObject.LinkInv);
                            }
                            else {
                                if ((switchResult == 0)) {
                                    return System.StringComparer.CurrentCulture.Compare(label.ToString(), thatObject.label.ToString());
                                }
                                else {
                                    throw new System.ArgumentOutOfRangeException();
                                }
                            }
                        }
                    }
                }
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            public void __CLA___SetAuxKey(int auxKey) {
                this.__CLA___AuxKey = auxKey;
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            public int __CLA___GetAuxKey() {
                return this.__CLA___AuxKey;
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            public IQRecord __CLA___Clone() {
                return ((IQRecord)(this.__CLA____Clone()));
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            public void __CLA___CopyFrom(IQRecord grp) {
                base.__CLA_CopyFrom(((CGroup)(grp)));
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            void Clarion.IClaClass.__CLA_CopyFrom(object f) {
              base.__CLA_CopyFrom(f);
            }
        }
    }
    
        /// <summary>
        /// Queue of fixed 8-byte rows pairing a Groupid with an LseId.
        /// </summary>
        [Clarion.ClaGroupSize(8), Clarion.ClassType(Clarion.EClassType.Queue), Clarion.ClaGroupOffset(0), Clarion.NotTypeOnly()]
    internal class PartListQ : Clarion.CQueue, Clarion.IClaClass, System.Collections.Generic.IEnumerable<PartListQ.__CLA_QGrp_PartListQ> {
        public static System.Collections.Hashtable __CLA____FldExtNames;
        public static string[] __CLA____FldNames;
        static PartListQ() {
            __CLA____FldNames = new string[0];
            __CLA____FldExtNames = new System.Collections.Hashtable();
        }
        
        public PartListQ() {
            this.__CLA___ClaInit();
        }
        
        /// <summary>
        /// Typed view of m_rec for reading and writing the current row.
        /// </summary>
        public __CLA_QGrp_PartListQ __CLA_RECORD {
            [System.Diagnostics.DebuggerStepThrough()]
            get {
                return ((__CLA_QGrp_PartListQ)(this.m_rec));
            }
        }
        
        [System.Diagnostics.DebuggerStepThrough()]
        private void __CLA___ClaInit() {
            this.m_rec = new __CLA_QGrp_PartListQ(((string)(null)));
        }
        
        [System.Diagnostics.DebuggerStepThrough()]
        public override void __CLA_CopyFrom(object grpFrom) {
            // Base queue copy, then the two record values; the argument must be a PartListQ.
            PartListQ fromObject;
            fromObject = ((PartListQ)(grpFrom));
            base.__CLA_CopyFrom(grpFrom);
            ((Clarion.IClaClass)(this.m_rec)).__CLA_CopyFrom(fromObject.m_rec);
        }
        
        [System.Diagnostics.DebuggerStepThrough()]
        public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(System.Type tp) {
            return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
        }
        
        [System.Diagnostics.DebuggerStepThrough()]
        public virtual System.Collections.Generic.IEnumerator<__CLA_QGrp_PartListQ> GetEnumerator() {
            // Typed wrapper over the base enumerator.
            return RTLSupport.GetTypedEnumerator<__CLA_QGrp_PartListQ>(base.GetEnumerator());
        }

        /// <summary>
        /// Groupid at group offset 0 and LseId at offset 4, each 4 bytes, which gives the declared
        /// 8-byte size.
        /// </summary>
        [Clarion.ClaGroupSize(8), Clarion.ClassType(Clarion.EClassType.Group), Clarion.ClaGroupOffset(0)]
        public class __CLA_QGrp_PartListQ : Clarion.CGroup, Clarion.IClaClass, IQRecord {
            public static System.Collections.Hashtable __CLA____FldExtNames;
            
            public static System.Collections.Hashtable __CLA____FldExtNamesID;
            
            public static string[] __CLA____FldNames;
            
            /// <summary>
            /// Per-record key, used only by the aux-key methods.
            /// </summary>
            private int __CLA___AuxKey;
            
            [Clarion.ClaGroupOffset(0), Clarion.ClaOffset(1)]
            public int Groupid;
            
            [Clarion.ClaOffset(2), Clarion.ClaGroupOffset(4)]
            public int LseId;
            
            static __CLA_QGrp_PartListQ() {
                string[] fldn;
                // Names in offset order: Groupid is index 0, LseId is index 1.
                fldn = new string[2];
                fldn[0] = "Groupid";
                fldn[1] = "LseId";
                __CLA____FldNames = fldn;
                __CLA____FldExtNames = new System.Collections.Hashtable();
                __CLA____FldExtNamesID = new System.Collections.Hashtable();
            }
            
            public __CLA_QGrp_PartListQ(string pre) : 
                    base(pre) {
                this.__CLA___ClaInit();
            }
            
            public __CLA_QGrp_PartListQ(string pre, ref uint offset, int sz) : 
                    base(pre, ref offset, sz) {
                this.__CLA___ClaInit();
            }
            
            public __CLA_QGrp_PartListQ() {
                this.__CLA___ClaInit();
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            private void __CLA___ClaInit() {
                // Zeroes both ids while moving a local offset copy 4 bytes each, in layout order.
                uint ___clarion_tmp;
                ___clarion_tmp = m_offset;
                this.Groupid = 0;
                Clarion.RTLSupport.ModOffset(ref ___clarion_tmp, 4);
                this.LseId = 0;
                Clarion.RTLSupport.ModOffset(ref ___clarion_tmp, 4);
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            public override CGroup __CLA____Clone() {
                // Both fields are values, so the base clone is returned as is.
                __CLA_QGrp_PartListQ returns;
                returns = ((__CLA_QGrp_PartListQ)(base.__CLA____Clone()));
                return returns;
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            public override void ___CLA_CopyFrom(object grpFrom) {
                __CLA_QGrp_PartListQ fromObject;
                // Base copy first, then both ids.
                fromObject = ((__CLA_QGrp_PartListQ)(grpFrom));
                base.___CLA_CopyFrom(grpFrom);
                this.Groupid = fromObject.Groupid;
                this.LseId = fromObject.LseId;
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            public int __CLA____Store(Clarion.CGroupBuffer __buf, int __CLA___offset) {
                int ___clarion_tmp;
                ___clarion_tmp = __CLA___offset;
                __buf.SetSystem_Int32(Groupid, ___clarion_tmp);
                __CLA___offset += 4;
                ___clarion_tmp = __CLA___offset;
                __buf.SetSystem_Int32(LseId, ___clarion_tmp);
                __CLA___offset += 4;
                return __CLA___offset;
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            public int __CLA____Retrieve(Clarion.CGroupBuffer __buf, int __CLA___offset) {
                int ___clarion_tmp;
                ___clarion_tmp = __CLA___offset;
                __buf.GetSystem_Int32(ref Groupid, ___clarion_tmp);
                __CLA___offset += 4;
                ___clarion_tmp = __CLA___offset;
                __buf.GetSystem_Int32(ref LseId, ___clarion_tmp);
                __CLA___offset += 4;
                OnPropertyChanged();
                return __CLA___offset;
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            public override int __CLA___GetSize() {
                int result;
                result = 0;
                result += 4;
                result += 4;
                return result;
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            public override void __CLA___Store(Clarion.CGroupBuffer __buf) {
                __CLA____Store(__buf, 0);
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            public override void __CLA___Retrieve(Clarion.CGroupBuffer __buf) {
                __CLA____Retrieve(__buf, 0);
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            public int __CLA___Compare(IQRecord grp, int idx) {
                __CLA_QGrp_PartListQ thatObject;
                thatObject = ((__CLA_QGrp_PartListQ)(grp));
                int __CLA___ndx;
                __CLA___ndx = idx;
                int switchResult;
                switchResult = __CLA___ndx;
                if ((switchResult == 1)) {
                    return System.Collections.Comparer.Default.Compare(this.LseId, thatObject.LseId);
                }
                else {
                    if ((switchResult == 0)) {
                        return System.Collections.Comparer.Default.Compare(this.Groupid, thatObject.Groupid);
                    }
                    else {
                        throw new System.ArgumentOutOfRangeException();
                    }
                }
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            public void __CLA___SetAuxKey(int auxKey) {
                this.__CLA___AuxKey = auxKey;
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            public int __CLA___GetAuxKey() {
                return this.__CLA___AuxKey;
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            public IQRecord __CLA___Clone() {
                return ((IQRecord)(this.__CLA____Clone()));
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            public void __CLA___CopyFrom(IQRecord grp) {
                base.__CLA_CopyFrom(((CGroup)(grp)));
            }
            
            [System.Diagnostics.DebuggerStepThrough()]
            void Clarion.IClaClass.__CLA_CopyFrom(object f) {
              base.__CLA_CopyFrom(f);
            }
        }
    }
}
