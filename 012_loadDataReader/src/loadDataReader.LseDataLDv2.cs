/*
 * Defines three in-memory queue types on the Clarion runtime CQueue. Each queue owns one current
 * record group made of fixed-layout 32-bit integer and boolean fields. Each queue builds that
 * record once in its __CLA___ClaInit and exposes it through __CLA_RECORD. The record writes itself
 * into a CGroupBuffer in 4-byte slots, in declaration order, and reads itself back in that same
 * order. Record comparison selects a single field by a zero-based index, and any other index
 * throws. Enumeration wraps the untyped base enumerator so callers iterate typed records.
 */
#pragma warning disable 219, 162
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Clarion;

namespace loadDataReader {
    /// <summary>
    /// Queue whose record holds five 32-bit integers. The group size of 20 bytes is five fields of
    /// 4 bytes each, and must be kept in step with the record's field list and __CLA___GetSize.
    /// </summary>
    [ClassType(EClassType.NotTypeOnly)]
    [ClaGroupOffset(0)]
    [ClaGroupSize(20)]
    [NotTypeOnly]
    internal class SequenceQ : CQueue, IEnumerable<SequenceQ.__CLA_QGrp_SequenceQ>, IClaClass {
        /// <summary>
        /// Left empty for the queue itself; the field names that matter live on the nested record
        /// type.
        /// </summary>
        public static String[] __CLA____FldNames;
        public static Hashtable __CLA____FldExtNames;
        static SequenceQ() {
            __CLA____FldNames = new String[0];
            __CLA____FldExtNames = new Hashtable();
        }
        /// <summary>
        /// Construction always allocates the record, so __CLA_RECORD is usable right after new.
        /// </summary>
        public SequenceQ() {
            __CLA___ClaInit();
        }
        /// <summary>
        /// The cast holds because __CLA___ClaInit always assigns this record type to m_rec. If
        /// m_rec were set to another type, the getter would throw InvalidCastException.
        /// </summary>
        public SequenceQ.__CLA_QGrp_SequenceQ __CLA_RECORD {
            get {
                return (SequenceQ.__CLA_QGrp_SequenceQ) m_rec;
            }
        }
        /// <summary>
        /// The record is built with a null prefix, so it carries no name prefix of its own.
        /// </summary>
        private void __CLA___ClaInit() {
            m_rec = new __CLA_QGrp_SequenceQ((string) null);
        }
        /// <summary>
        /// Casts the source to SequenceQ, so passing any other type throws InvalidCastException.
        /// The base queue state is copied first, and then the current record is copied through its
        /// explicit IClaClass implementation.
        /// </summary>
        public override void __CLA_CopyFrom(object grpFrom) {
            SequenceQ f = (SequenceQ) grpFrom;
            base.__CLA_CopyFrom(grpFrom);
            ((IClaClass) m_rec).__CLA_CopyFrom(f.m_rec);
        }
        /// <summary>
        /// Delegates to the runtime's data-binding helper, which builds the property list from the
        /// given type.
        /// </summary>
        public override PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp) {
            return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
        }
        /// <summary>
        /// Record layout: each int sits at ClaGroupOffset 0, 4, 8, 12, 16. ClaOffset numbers the
        /// fields from 1, while __CLA___Compare numbers the same fields from 0.
        /// </summary>
        [ClassType(EClassType.Instance)]
        [ClaGroupOffset(0)]
        [ClaGroupSize(20)]
        public class __CLA_QGrp_SequenceQ : CGroup, IQRecord, IClaClass {
            /// <summary>
            /// First field: ClaOffset 1, byte offset 0, and compare index 0.
            /// </summary>
            [ClaGroupOffset(0)]
            [ClaOffset(1)]
            public int lse_id;
            [ClaOffset(2)]
            [ClaGroupOffset(4)]
            public int Pcode;
            [ClaOffset(3)]
            [ClaGroupOffset(8)]
            public int StreamId;
            [ClaOffset(4)]
            [ClaGroupOffset(12)]
            public int qualid;
            [ClaOffset(5)]
            [ClaGroupOffset(16)]
            public int CurSeq;
            /// <summary>
            /// The order of names here matches the declaration order, the buffer order and the
            /// compare index. For example, "StreamId" is entry 2 and is compared by idx 2.
            /// </summary>
            public static String[] __CLA____FldNames;
            public static Hashtable __CLA____FldExtNames;
            public static Hashtable __CLA____FldExtNamesID;
            /// <summary>
            /// Opaque value kept for the queue runtime through __CLA___SetAuxKey and
            /// __CLA___GetAuxKey. Comparison never reads it.
            /// </summary>
            private int __CLA___AuxKey;
            static __CLA_QGrp_SequenceQ() {
                String[] f = {
                    "lse_id",
                    "Pcode",
                    "StreamId",
                    "qualid",
                    "CurSeq",
                };
                __CLA____FldNames = f;
                __CLA____FldExtNames = new Hashtable();
                __CLA____FldExtNamesID = new Hashtable();
            }
            /// <summary>
            /// Each constructor chains to a CGroup base constructor and then zeroes every field
            /// through __CLA___ClaInit.
            /// </summary>
            public __CLA_QGrp_SequenceQ(string pre)
                : base(pre) {
                __CLA___ClaInit();
            }
            /// <summary>
            /// The base constructor takes the running offset by reference and the group size, which
            /// lets this record be placed inside a larger layout.
            /// </summary>
            public __CLA_QGrp_SequenceQ(string pre, ref uint offset, int sz)
                : base(pre, ref offset, sz) {
                __CLA___ClaInit();
            }
            public __CLA_QGrp_SequenceQ() {
                __CLA___ClaInit();
            }
            /// <summary>
            /// Sets each field to zero and advances the local copy f by 4 per field, so f ends 20
            /// past m_offset. Because f is a local copy, m_offset itself is left unchanged.
            /// </summary>
            private void __CLA___ClaInit() {
                uint f = m_offset;
                lse_id = 0;
                RTLSupport.ModOffset(ref f, 4);
                Pcode = 0;
                RTLSupport.ModOffset(ref f, 4);
                StreamId = 0;
                RTLSupport.ModOffset(ref f, 4);
                qualid = 0;
                RTLSupport.ModOffset(ref f, 4);
                CurSeq = 0;
                RTLSupport.ModOffset(ref f, 4);
            }
            /// <summary>
            /// The base clone produces the copy, and this override only narrows the type. The cast
            /// fails if the base returns a different type.
            /// </summary>
            public override CGroup __CLA____Clone() {
                __CLA_QGrp_SequenceQ f = (__CLA_QGrp_SequenceQ) base.__CLA____Clone();
                return f;
            }
            /// <summary>
            /// The source must be the same record type or the cast throws. Base state is copied
            /// first, and then all five fields are copied by value.
            /// </summary>
            public override void ___CLA_CopyFrom(object grpFrom) {
                __CLA_QGrp_SequenceQ f = (__CLA_QGrp_SequenceQ) grpFrom;
                base.___CLA_CopyFrom(grpFrom);
                lse_id = f.lse_id;
                Pcode = f.Pcode;
                StreamId = f.StreamId;
                qualid = f.qualid;
                CurSeq = f.CurSeq;
            }
            /// <summary>
            /// Writes the five ints at consecutive 4-byte positions and returns the offset just
            /// past the last one. Starting at 0 it returns 20; starting at 40 it writes bytes 40 to
            /// 59 and returns 60.
            /// </summary>
            public int __CLA____Store(CGroupBuffer __buf, int __CLA___offset) {
                __buf.SetSystem_Int32(lse_id, __CLA___offset);
                __CLA___offset += 4;
                __buf.SetSystem_Int32(Pcode, __CLA___offset);
                __CLA___offset += 4;
                __buf.SetSystem_Int32(StreamId, __CLA___offset);
                __CLA___offset += 4;
                __buf.SetSystem_Int32(qualid, __CLA___offset);
                __CLA___offset += 4;
                __buf.SetSystem_Int32(CurSeq, __CLA___offset);
                __CLA___offset += 4;
                return __CLA___offset;
            }
            /// <summary>
            /// Reads the fields in exactly the order that __CLA____Store wrote them. Any change of
            /// order on one side must be made on the other, or values land in the wrong fields.
            /// </summary>
            public int __CLA____Retrieve(CGroupBuffer __buf, int __CLA___offset) {
                __buf.GetSystem_Int32(ref lse_id, __CLA___offset);
                __CLA___offset += 4;
                __buf.GetSystem_Int32(ref Pcode, __CLA___offset);
                __CLA___offset += 4;
                __buf.GetSystem_Int32(ref StreamId, __CLA___offset);
                __CLA___offset += 4;
                __buf.GetSystem_Int32(ref qualid, __CLA___offset);
                __CLA___offset += 4;
                __buf.GetSystem_Int32(ref CurSeq, __CLA___offset);
                __CLA___offset += 4;
                // Runs once, only after all five fields are loaded, so a listener never sees a
                // half-read record.
                base.OnPropertyChanged();
                return __CLA___offset;
            }
            /// <summary>
            /// Adds 4 five times, giving 20, which agrees with ClaGroupSize(20) and with the offset
            /// returned by __CLA____Store from 0.
            /// </summary>
            public override int __CLA___GetSize() {
                int f = 0;
                f += 4;
                f += 4;
                f += 4;
                f += 4;
                f += 4;
                return f;
            }
            /// <summary>
            /// Whole-record store and retrieve always start at buffer offset 0.
            /// </summary>
            public override void __CLA___Store(CGroupBuffer __buf) {
                __CLA____Store(__buf, 0);
            }
            public override void __CLA___Retrieve(CGroupBuffer __buf) {
                __CLA____Retrieve(__buf, 0);
            }
            /// <summary>
            /// Compares one field against the same field of the other record, chosen by the
            /// zero-based idx. For example, idx 2 compares StreamId: 7 against 9 gives a negative
            /// result. The other record must be a __CLA_QGrp_SequenceQ or the cast throws.
            /// </summary>
            public int __CLA___Compare(IQRecord grp, int idx) {
                __CLA_QGrp_SequenceQ f = (__CLA_QGrp_SequenceQ) grp;
                int j = idx;
                {
                    switch (j) {
                        case 2:
                            return ((IComparable) StreamId).CompareTo(f.StreamId);
                        case 3:
                            return ((IComparable) qualid).CompareTo(f.qualid);
                        case 0:
                            return ((IComparable) lse_id).CompareTo(f.lse_id);
                        case 4:
                            return ((IComparable) CurSeq).CompareTo(f.CurSeq);
                        case 1:
                            return ((IComparable) Pcode).CompareTo(f.Pcode);
                    }
                    // Reached only when idx is outside 0 to 4.
                    throw new ArgumentOutOfRangeException();
                }
            }
            public void __CLA___SetAuxKey(int auxKey) {
                __CLA___AuxKey = auxKey;
            }
            public int __CLA___GetAuxKey() {
                return __CLA___AuxKey;
            }
            /// <summary>
            /// Returns the typed clone through the IQRecord interface, for callers that only know
            /// that interface.
            /// </summary>
            public IQRecord __CLA___Clone() {
                return (IQRecord) __CLA____Clone();
            }
            /// <summary>
            /// Copies through the CGroup base method, which takes a CGroup. The argument must
            /// therefore be a CGroup-derived record.
            /// </summary>
            public void __CLA___CopyFrom(IQRecord grp) {
                base.__CLA_CopyFrom((CGroup) grp);
            }
            void IClaClass.__CLA_CopyFrom(object f) {
                base.__CLA_CopyFrom(f);
            }
        }
        /// <summary>
        /// Wraps the base queue enumerator, so iterating the queue yields __CLA_QGrp_SequenceQ
        /// records without casting at each call site.
        /// </summary>
        public virtual IEnumerator<SequenceQ.__CLA_QGrp_SequenceQ> GetEnumerator() {
            return RTLSupport.GetTypedEnumerator<SequenceQ.__CLA_QGrp_SequenceQ>(base.GetEnumerator());
        }
    }
    /// <summary>
    /// Second queue, with the same structure as SequenceQ: one record of five 32-bit ints, 20 bytes
    /// in total.
    /// </summary>
    [ClaGroupOffset(0)]
    [ClaGroupSize(20)]
    [ClassType(EClassType.NotTypeOnly)]
    [NotTypeOnly]
    internal class LseProdLocalQ : CQueue, IEnumerable<LseProdLocalQ.__CLA_QGrp_LseProdLocalQ>, IClaClass {
        public static String[] __CLA____FldNames;
        public static Hashtable __CLA____FldExtNames;
        static LseProdLocalQ() {
            __CLA____FldNames = new String[0];
            __CLA____FldExtNames = new Hashtable();
        }
        /// <summary>
        /// Allocates the single current record at construction, in the same way as SequenceQ.
        /// </summary>
        public LseProdLocalQ() {
            __CLA___ClaInit();
        }
        public LseProdLocalQ.__CLA_QGrp_LseProdLocalQ __CLA_RECORD {
            get {
                return (LseProdLocalQ.__CLA_QGrp_LseProdLocalQ) m_rec;
            }
        }
        private void __CLA___ClaInit() {
            m_rec = new __CLA_QGrp_LseProdLocalQ((string) null);
        }
        /// <summary>
        /// The source must be an LseProdLocalQ. Queue state is copied first, and then the current
        /// record through IClaClass.
        /// </summary>
        public override void __CLA_CopyFrom(object grpFrom) {
            LseProdLocalQ f = (LseProdLocalQ) grpFrom;
            base.__CLA_CopyFrom(grpFrom);
            ((IClaClass) m_rec).__CLA_CopyFrom(f.m_rec);
        }
        public override PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp) {
            return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
        }
        [ClassType(EClassType.Instance)]
        [ClaGroupOffset(0)]
        [ClaGroupSize(20)]
        public class __CLA_QGrp_LseProdLocalQ : CGroup, IQRecord, IClaClass {
            [ClaGroupOffset(0)]
            [ClaOffset(1)]
            public int LseId;
            [ClaOffset(2)]
            [ClaGroupOffset(4)]
            public int prodid;
            [ClaGroupOffset(8)]
            [ClaOffset(3)]
            public int lpvtype;
            [ClaOffset(4)]
            [ClaGroupOffset(12)]
            public int seq;
            [ClaGroupOffset(16)]
            [ClaOffset(5)]
            public int addtype;
            public static String[] __CLA____FldNames;
            public static Hashtable __CLA____FldExtNames;
            public static Hashtable __CLA____FldExtNamesID;
            private int __CLA___AuxKey;
            /// <summary>
            /// The name order defines the field order shared by the buffer layout and the compare
            /// index. For example, "seq" is index 3.
            /// </summary>
            static __CLA_QGrp_LseProdLocalQ() {
                String[] f = {
                    "LseId",
                    "prodid",
                    "lpvtype",
                    "seq",
                    "addtype",
                };
                __CLA____FldNames = f;
                __CLA____FldExtNames = new Hashtable();
                __CLA____FldExtNamesID = new Hashtable();
            }
            public __CLA_QGrp_LseProdLocalQ(string pre)
                : base(pre) {
                __CLA___ClaInit();
            }
            public __CLA_QGrp_LseProdLocalQ(string pre, ref uint offset, int sz)
                : base(pre, ref offset, sz) {
                __CLA___ClaInit();
            }
            public __CLA_QGrp_LseProdLocalQ() {
                __CLA___ClaInit();
            }
            /// <summary>
            /// Zeroes all five fields and steps a local offset by 4 each time, leaving m_offset as
            /// it was.
            /// </summary>
            private void __CLA___ClaInit() {
                uint f = m_offset;
                LseId = 0;
                RTLSupport.ModOffset(ref f, 4);
                prodid = 0;
                RTLSupport.ModOffset(ref f, 4);
                lpvtype = 0;
                RTLSupport.ModOffset(ref f, 4);
                seq = 0;
                RTLSupport.ModOffset(ref f, 4);
                addtype = 0;
                RTLSupport.ModOffset(ref f, 4);
            }
            public override CGroup __CLA____Clone() {
                __CLA_QGrp_LseProdLocalQ f = (__CLA_QGrp_LseProdLocalQ) base.__CLA____Clone();
                return f;
            }
            /// <summary>
            /// Base state is copied first, then each of the five ints is assigned from the
            /// same-typed source.
            /// </summary>
            public override void ___CLA_CopyFrom(object grpFrom) {
                __CLA_QGrp_LseProdLocalQ f = (__CLA_QGrp_LseProdLocalQ) grpFrom;
                base.___CLA_CopyFrom(grpFrom);
                LseId = f.LseId;
                prodid = f.prodid;
                lpvtype = f.lpvtype;
                seq = f.seq;
                addtype = f.addtype;
            }
            /// <summary>
            /// Writes LseId, prodid, lpvtype, seq and addtype at offset, offset+4 and so on up to
            /// offset+16, and returns offset+20.
            /// </summary>
            public int __CLA____Store(CGroupBuffer __buf, int __CLA___offset) {
                __buf.SetSystem_Int32(LseId, __CLA___offset);
                __CLA___offset += 4;
                __buf.SetSystem_Int32(prodid, __CLA___offset);
                __CLA___offset += 4;
                __buf.SetSystem_Int32(lpvtype, __CLA___offset);
                __CLA___offset += 4;
                __buf.SetSystem_Int32(seq, __CLA___offset);
                __CLA___offset += 4;
                __buf.SetSystem_Int32(addtype, __CLA___offset);
                __CLA___offset += 4;
                return __CLA___offset;
            }
            /// <summary>
            /// Mirrors __CLA____Store field for field, then calls OnPropertyChanged once at the
            /// end.
            /// </summary>
            public int __CLA____Retrieve(CGroupBuffer __buf, int __CLA___offset) {
                __buf.GetSystem_Int32(ref LseId, __CLA___offset);
                __CLA___offset += 4;
                __buf.GetSystem_Int32(ref prodid, __CLA___offset);
                __CLA___offset += 4;
                __buf.GetSystem_Int32(ref lpvtype, __CLA___offset);
                __CLA___offset += 4;
                __buf.GetSystem_Int32(ref seq, __CLA___offset);
                __CLA___offset += 4;
                __buf.GetSystem_Int32(ref addtype, __CLA___offset);
                __CLA___offset += 4;
                base.OnPropertyChanged();
                return __CLA___offset;
            }
            /// <summary>
            /// Evaluates to 20, which matches ClaGroupSize(20) on both the queue and the record.
            /// </summary>
            public override int __CLA___GetSize() {
                int f = 0;
                f += 4;
                f += 4;
                f += 4;
                f += 4;
                f += 4;
                return f;
            }
            public override void __CLA___Store(CGroupBuffer __buf) {
                __CLA____Store(__buf, 0);
            }
            public override void __CLA___Retrieve(CGroupBuffer __buf) {
                __CLA____Retrieve(__buf, 0);
            }
            /// <summary>
            /// Index-to-field mapping: 0 LseId, 1 prodid, 2 lpvtype, 3 seq, 4 addtype. For example,
            /// idx 3 with seq 5 against seq 5 returns 0.
            /// </summary>
            public int __CLA___Compare(IQRecord grp, int idx) {
                __CLA_QGrp_LseProdLocalQ f = (__CLA_QGrp_LseProdLocalQ) grp;
                int j = idx;
                {
                    switch (j) {
                        case 3:
                            return ((IComparable) seq).CompareTo(f.seq);
                        case 1:
                            return ((IComparable) prodid).CompareTo(f.prodid);
                        case 0:
                            return ((IComparable) LseId).CompareTo(f.LseId);
                        case 2:
                            return ((IComparable) lpvtype).CompareTo(f.lpvtype);
                        case 4:
                            return ((IComparable) addtype).CompareTo(f.addtype);
                    }
                    // Any idx outside 0 to 4 ends up here.
                    throw new ArgumentOutOfRangeException();
                }
            }
            /// <summary>
            /// Stores the key exactly as given. __CLA___GetAuxKey returns it unchanged.
            /// </summary>
            public void __CLA___SetAuxKey(int auxKey) {
                __CLA___AuxKey = auxKey;
            }
            public int __CLA___GetAuxKey() {
                return __CLA___AuxKey;
            }
            public IQRecord __CLA___Clone() {
                return (IQRecord) __CLA____Clone();
            }
            public void __CLA___CopyFrom(IQRecord grp) {
                base.__CLA_CopyFrom((CGroup) grp);
            }
            void IClaClass.__CLA_CopyFrom(object f) {
                base.__CLA_CopyFrom(f);
            }
        }
        /// <summary>
        /// Typed iteration over the queue's records, built on the base enumerator.
        /// </summary>
        public virtual IEnumerator<LseProdLocalQ.__CLA_QGrp_LseProdLocalQ> GetEnumerator() {
            return RTLSupport.GetTypedEnumerator<LseProdLocalQ.__CLA_QGrp_LseProdLocalQ>(base.GetEnumerator());
        }
    }
    /// <summary>
    /// Third queue. Its record has nine fields, seven ints and two bools, and every field takes a
    /// 4-byte slot, which gives the group size of 36 bytes.
    /// </summary>
    [ClaGroupOffset(0)]
    [ClaGroupSize(36)]
    [ClassType(EClassType.NotTypeOnly)]
    [NotTypeOnly]
    internal class ModUsedQ : CQueue, IEnumerable<ModUsedQ.__CLA_QGrp_ModUsedQ>, IClaClass {
        public static String[] __CLA____FldNames;
        public static Hashtable __CLA____FldExtNames;
        static ModUsedQ() {
            __CLA____FldNames = new String[0];
            __CLA____FldExtNames = new Hashtable();
        }
        /// <summary>
        /// Creates the one current __CLA_QGrp_ModUsedQ record, which __CLA_RECORD returns.
        /// </summary>
        public ModUsedQ() {
            __CLA___ClaInit();
        }
        public ModUsedQ.__CLA_QGrp_ModUsedQ __CLA_RECORD {
            get {
                return (ModUsedQ.__CLA_QGrp_ModUsedQ) m_rec;
            }
        }
        private void __CLA___ClaInit() {
            m_rec = new __CLA_QGrp_ModUsedQ((string) null);
        }
        /// <summary>
        /// The source must be a ModUsedQ, or the cast throws. The record is copied after the queue
        /// state.
        /// </summary>
        public override void __CLA_CopyFrom(object grpFrom) {
            ModUsedQ f = (ModUsedQ) grpFrom;
            base.__CLA_CopyFrom(grpFrom);
            ((IClaClass) m_rec).__CLA_CopyFrom(f.m_rec);
        }
        public override PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp) {
            return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
        }
        [ClassType(EClassType.Instance)]
        [ClaGroupOffset(0)]
        [ClaGroupSize(36)]
        public class __CLA_QGrp_ModUsedQ : CGroup, IQRecord, IClaClass {
            [ClaOffset(1)]
            [ClaGroupOffset(0)]
            public int decktype;
            [ClaGroupOffset(4)]
            [ClaOffset(2)]
            public int ModPointer;
            [ClaGroupOffset(8)]
            [ClaOffset(3)]
            public int pcode;
            /// <summary>
            /// InDB is a bool yet still advances the layout by 4 bytes, so the next field, addtype,
            /// starts at 16.
            /// </summary>
            [ClaGroupOffset(12)]
            [ClaOffset(4)]
            public bool InDB;
            [ClaGroupOffset(16)]
            [ClaOffset(5)]
            public int addtype;
            [ClaGroupOffset(20)]
            [ClaOffset(6)]
            public int oldtype;
            [ClaOffset(7)]
            [ClaGroupOffset(24)]
            public int unitid;
            /// <summary>
            /// Esc is the second bool, at offset 28, which puts ScaleDiv at 32.
            /// </summary>
            [ClaOffset(8)]
            [ClaGroupOffset(28)]
            public bool Esc;
            [ClaOffset(9)]
            [ClaGroupOffset(32)]
            public int ScaleDiv;
            public static String[] __CLA____FldNames;
            public static Hashtable __CLA____FldExtNames;
            public static Hashtable __CLA____FldExtNamesID;
            private int __CLA___AuxKey;
            /// <summary>
            /// Nine names in declaration order. Their positions 0 to 8 are the indexes
            /// __CLA___Compare accepts; for example, "Esc" is index 7.
            /// </summary>
            static __CLA_QGrp_ModUsedQ() {
                String[] f = {
                    "decktype",
                    "ModPointer",
                    "pcode",
                    "InDB",
                    "addtype",
                    "oldtype",
                    "unitid",
                    "Esc",
                    "ScaleDiv",
                };
                __CLA____FldNames = f;
                __CLA____FldExtNames = new Hashtable();
                __CLA____FldExtNamesID = new Hashtable();
            }
            public __CLA_QGrp_ModUsedQ(string pre)
                : base(pre) {
                __CLA___ClaInit();
            }
            public __CLA_QGrp_ModUsedQ(string pre, ref uint offset, int sz)
                : base(pre, ref offset, sz) {
                __CLA___ClaInit();
            }
            public __CLA_QGrp_ModUsedQ() {
                __CLA___ClaInit();
            }
            /// <summary>
            /// Resets the seven ints to 0 and the two bools to false, stepping a local offset by 4
            /// for each of the nine fields.
            /// </summary>
            private void __CLA___ClaInit() {
                uint f = m_offset;
                decktype = 0;
                RTLSupport.ModOffset(ref f, 4);
                ModPointer = 0;
                RTLSupport.ModOffset(ref f, 4);
                pcode = 0;
                RTLSupport.ModOffset(ref f, 4);
                InDB = false;
                RTLSupport.ModOffset(ref f, 4);
                addtype = 0;
                RTLSupport.ModOffset(ref f, 4);
                oldtype = 0;
                RTLSupport.ModOffset(ref f, 4);
                unitid = 0;
                RTLSupport.ModOffset(ref f, 4);
                Esc = false;
                RTLSupport.ModOffset(ref f, 4);
                ScaleDiv = 0;
                RTLSupport.ModOffset(ref f, 4);
            }
            public override CGroup __CLA____Clone() {
                __CLA_QGrp_ModUsedQ f = (__CLA_QGrp_ModUsedQ) base.__CLA____Clone();
                return f;
            }
            /// <summary>
            /// Copies all nine fields, including both bools, after the base copy.
            /// </summary>
            public override void ___CLA_CopyFrom(object grpFrom) {
                __CLA_QGrp_ModUsedQ f = (__CLA_QGrp_ModUsedQ) grpFrom;
                base.___CLA_CopyFrom(grpFrom);
                decktype = f.decktype;
                ModPointer = f.ModPointer;
                pcode = f.pcode;
                InDB = f.InDB;
                addtype = f.addtype;
                oldtype = f.oldtype;
                unitid = f.unitid;
                Esc = f.Esc;
                ScaleDiv = f.ScaleDiv;
            }
            /// <summary>
            /// Uses SetSystem_Boolean for InDB and Esc and SetSystem_Int32 for the rest, always
            /// advancing 4 bytes. From offset 0, InDB goes to 12, Esc to 28, and the method returns
            /// 36.
            /// </summary>
            public int __CLA____Store(CGroupBuffer __buf, int __CLA___offset) {
                __buf.SetSystem_Int32(decktype, __CLA___offset);
                __CLA___offset += 4;
                __buf.SetSystem_Int32(ModPointer, __CLA___offset);
                __CLA___offset += 4;
                __buf.SetSystem_Int32(pcode, __CLA___offset);
                __CLA___offset += 4;
                __buf.SetSystem_Boolean(InDB, __CLA___offset);
                __CLA___offset += 4;
                __buf.SetSystem_Int32(addtype, __CLA___offset);
                __CLA___offset += 4;
                __buf.SetSystem_Int32(oldtype, __CLA___offset);
                __CLA___offset += 4;
                __buf.SetSystem_Int32(unitid, __CLA___offset);
                __CLA___offset += 4;
                __buf.SetSystem_Boolean(Esc, __CLA___offset);
                __CLA___offset += 4;
                __buf.SetSystem_Int32(ScaleDiv, __CLA___offset);
                __CLA___offset += 4;
                return __CLA___offset;
            }
            /// <summary>
            /// The getter for each field must match the setter used in __CLA____Store at the same
            /// position. Reading a bool slot as an int, or the reverse, would shift meaning.
            /// </summary>
            public int __CLA____Retrieve(CGroupBuffer __buf, int __CLA___offset) {
                __buf.GetSystem_Int32(ref decktype, __CLA___offset);
                __CLA___offset += 4;
                __buf.GetSystem_Int32(ref ModPointer, __CLA___offset);
                __CLA___offset += 4;
                __buf.GetSystem_Int32(ref pcode, __CLA___offset);
                __CLA___offset += 4;
                __buf.GetSystem_Boolean(ref InDB, __CLA___offset);
                __CLA___offset += 4;
                __buf.GetSystem_Int32(ref addtype, __CLA___offset);
                __CLA___offset += 4;
                __buf.GetSystem_Int32(ref oldtype, __CLA___offset);
                __CLA___offset += 4;
                __buf.GetSystem_Int32(ref unitid, __CLA___offset);
                __CLA___offset += 4;
                __buf.GetSystem_Boolean(ref Esc, __CLA___offset);
                __CLA___offset += 4;
                __buf.GetSystem_Int32(ref ScaleDiv, __CLA___offset);
                __CLA___offset += 4;
                // Called once, after all nine fields are loaded.
                base.OnPropertyChanged();
                return __CLA___offset;
            }
            /// <summary>
            /// Nine steps of 4 give 36, matching ClaGroupSize(36). This must grow along with the
            /// field list.
            /// </summary>
            public override int __CLA___GetSize() {
                int f = 0;
                f += 4;
                f += 4;
                f += 4;
                f += 4;
                f += 4;
                f += 4;
                f += 4;
                f += 4;
                f += 4;
                return f;
            }
            public override void __CLA___Store(CGroupBuffer __buf) {
                __CLA____Store(__buf, 0);
            }
            public override void __CLA___Retrieve(CGroupBuffer __buf) {
                __CLA____Retrieve(__buf, 0);
            }
            /// <summary>
            /// idx selects one of nine fields, 0 to 8. For the bools, 3 is InDB and 7 is Esc, and
            /// bool comparison orders false before true, so false against true gives a negative
            /// result. For example, idx 8 compares ScaleDiv.
            /// </summary>
            public int __CLA___Compare(IQRecord grp, int idx) {
                __CLA_QGrp_ModUsedQ f = (__CLA_QGrp_ModUsedQ) grp;
                int j = idx;
                {
                    switch (j) {
                        case 8:
                            return ((IComparable) ScaleDiv).CompareTo(f.ScaleDiv);
                        case 5:
                            return ((IComparable) oldtype).CompareTo(f.oldtype);
                        case 1:
                            return ((IComparable) ModPointer).CompareTo(f.ModPointer);
                        case 6:
                            return ((IComparable) unitid).CompareTo(f.unitid);
                        case 0:
                            return ((IComparable) decktype).CompareTo(f.decktype);
                        case 4:
                            return ((IComparable) addtype).CompareTo(f.addtype);
                        case 3:
                            return ((IComparable) InDB).CompareTo(f.InDB);
                        case 7:
                            return ((IComparable) Esc).CompareTo(f.Esc);
                        case 2:
                            return ((IComparable) pcode).CompareTo(f.pcode);
                    }
                    // Thrown for any idx outside 0 to 8.
                    throw new ArgumentOutOfRangeException();
                }
            }
            /// <summary>
            /// Aux key storage, the same as in the other two records; it does not affect
            /// comparisons.
            /// </summary>
            public void __CLA___SetAuxKey(int auxKey) {
                __CLA___AuxKey = auxKey;
            }
            public int __CLA___GetAuxKey() {
                return __CLA___AuxKey;
            }
            public IQRecord __CLA___Clone() {
                return (IQRecord) __CLA____Clone();
            }
            /// <summary>
            /// Copies through the base CGroup method, so the argument must be a CGroup-derived
            /// record.
            /// </summary>
            public void __CLA___CopyFrom(IQRecord grp) {
                base.__CLA_CopyFrom((CGroup) grp);
            }
            void IClaClass.__CLA_CopyFrom(object f) {
                base.__CLA_CopyFrom(f);
            }
        }
        /// <summary>
        /// Returns typed __CLA_QGrp_ModUsedQ records by wrapping the base enumerator.
        /// </summary>
        public virtual IEnumerator<ModUsedQ.__CLA_QGrp_ModUsedQ> GetEnumerator() {
            return RTLSupport.GetTypedEnumerator<ModUsedQ.__CLA_QGrp_ModUsedQ>(base.GetEnumerator());
        }
    }
}
