/*
 * Defines four in-memory queues, each holding a current record that is created in the queue's
 * constructor and read through __CLA_RECORD. Each record type lists its field names in a static
 * array in declaration order, and its __CLA___Compare uses that same zero-based order to pick
 * which field to compare. CorpDeckSetQ and ConvertUnitQ records also have a fixed byte layout (8
 * and 16 bytes) that they write to and read from a CGroupBuffer. In those two types, the offsets
 * in Store and Retrieve, the ClaGroupOffset attributes and __CLA___GetSize must all agree. Copying
 * between queues copies the queue state first and then the current record's contents.
 */
using System;
using ni = System.IntPtr;
using i = System.Int32;
using s = System.Int16;
using b = System.Byte;
using bs = System.SByte;
using l = System.Int64;
using us = System.UInt16;
using ui = System.UInt32;
using ul = System.UInt64;
using d = System.Double;
using r = System.Single;
using ds = System.Decimal;
using bl = System.Boolean;
using global::Clarion;

namespace loadDataReader
{
#pragma warning disable 1591

    /// <summary>
    /// Queue whose current record is a __CLA_QGrp_CorpDeckQ kept in the inherited m_rec field. The
    /// record has two integer IDs and three fixed-kind strings, and it has no byte-buffer Store or
    /// Retrieve of its own.
    /// </summary>
    [NotTypeOnly]
    [ClassType(EClassType.Queue)]
    internal class CorpDeckQ : CQueue, IClaClass, System.Collections.Generic.IEnumerable<CorpDeckQ.__CLA_QGrp_CorpDeckQ>, System.Collections.IEnumerable
    {
        /// <summary>
        /// Empty at queue level; the real field names are on the nested record type.
        /// </summary>
        public static string[] __CLA____FldNames;
        public static System.Collections.Hashtable __CLA____FldExtNames;
        static CorpDeckQ()
        {
            __CLA____FldNames = new string[] { };
            __CLA____FldExtNames = new System.Collections.Hashtable
            {
            };
        }
        /// <summary>
        /// Typed view of m_rec; the cast throws InvalidCastException if m_rec ever holds a record
        /// of another type.
        /// </summary>
        public __CLA_QGrp_CorpDeckQ __CLA_RECORD { get { return (__CLA_QGrp_CorpDeckQ)m_rec; } }

        public CorpDeckQ()
        {
            __CLA___ClaInit();
        }

        private void __CLA___ClaInit()
        {
            // The record is created with a null prefix, so the queue always starts with one blank
            // record before any caller touches __CLA_RECORD.
            m_rec = new __CLA_QGrp_CorpDeckQ((string)null);
        }

        /// <summary>
        /// The cast throws if grpFrom is a different queue class. Queue-level state is copied by
        /// the base first, then the source's current record is copied into this queue's own record
        /// object, so the two queues keep separate records.
        /// </summary>
        public override void __CLA_CopyFrom(object grpFrom)
        {
            CorpDeckQ ff__CLA_CopyFrom = (CorpDeckQ)grpFrom;
            base.__CLA_CopyFrom(grpFrom);
            ((IClaClass)m_rec).__CLA_CopyFrom(ff__CLA_CopyFrom.m_rec);
        }

        public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(System.Type tp)
        {
            return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
        }

        /// <summary>
        /// Wraps the base queue's untyped enumerator so foreach over the queue yields typed records
        /// instead of object.
        /// </summary>
        public virtual System.Collections.Generic.IEnumerator<__CLA_QGrp_CorpDeckQ> GetEnumerator() { return Clarion.RTLSupport.GetTypedEnumerator<__CLA_QGrp_CorpDeckQ>(base.GetEnumerator()); }
        [ClassType(EClassType.Group)]
        public class __CLA_QGrp_CorpDeckQ : CGroup, IClaClass, IQRecord
        {
            public static string[] __CLA____FldNames;
            public static System.Collections.Hashtable __CLA____FldExtNames;
            static __CLA_QGrp_CorpDeckQ()
            {
                // Order matters: index 0 CorpDeckTypeId through 4 Abbr is the same index
                // __CLA___Compare switches on, so reordering this list without the switch breaks
                // sorting by name.
                __CLA____FldNames = new string[] { "CorpDeckTypeId", "CorpQualifierTypeId", "DisplayLabel", "Label", "Abbr" };
                __CLA____FldExtNames = new System.Collections.Hashtable
                {
                };
                __CLA____FldExtNamesID = new System.Collections.Hashtable();
            }
            public __CLA_QGrp_CorpDeckQ(string pre) : base(pre)
            {
                __CLA___ClaInit();
            }

            public __CLA_QGrp_CorpDeckQ(string pre, ref uint offset, int sz)
                : base(pre, ref offset, sz)
            {
                __CLA___ClaInit();
            }

            public __CLA_QGrp_CorpDeckQ()
            {
                __CLA___ClaInit();
            }

            /// <summary>
            /// Integers start at 0 and each string gets its own new fixed-kind ClaString, so no two
            /// records share string instances after construction.
            /// </summary>
            private void __CLA___ClaInit()
            {
                CorpDeckTypeId = 0;
                CorpQualifierTypeId = 0;

                DisplayLabel = new ClaString(ClaString.EStringKind.Fixed);

                Label = new ClaString(ClaString.EStringKind.Fixed);

                Abbr = new ClaString(ClaString.EStringKind.Fixed);
            }

            /// <summary>
            /// The ClaOffset values run 1 to 5 in declaration order, one above each field's Compare
            /// index; every field here has group offset 0, unlike the byte-laid-out records further
            /// down.
            /// </summary>
            [ClaOffset(1)]
            [ClaGroupOffset(0)]
            public int CorpDeckTypeId;

            [ClaOffset(2)]
            [ClaGroupOffset(0)]
            public int CorpQualifierTypeId;

            [ClaOffset(3)]
            [ClaGroupOffset(0)]
            [FieldValueType(EFieldValueType.Fixed)]
            [ClaType(EClaType.String)]
            public ClaString DisplayLabel;

            [ClaOffset(4)]
            [ClaGroupOffset(0)]
            [FieldValueType(EFieldValueType.Fixed)]
            [ClaType(EClaType.String)]
            public ClaString Label;

            [ClaOffset(5)]
            [ClaGroupOffset(0)]
            [FieldValueType(EFieldValueType.Fixed)]
            [ClaType(EClaType.String)]
            public ClaString Abbr;
            public static System.Collections.Hashtable __CLA____FldExtNamesID;
            /// <summary>
            /// Per-record integer that the queue can set and read through the IQRecord methods
            /// below; nothing else in this class reads or changes it.
            /// </summary>
            int __CLA___AuxKey;
            /// <summary>
            /// After the base clone, each of the three strings is replaced by its own Clone(), so
            /// editing DisplayLabel, Label or Abbr on the copy does not touch the source record's
            /// string objects.
            /// </summary>
            public override CGroup __CLA____Clone()
            {
                __CLA_QGrp_CorpDeckQ tmp__CLA____Clone = (__CLA_QGrp_CorpDeckQ)base.__CLA____Clone();
                tmp__CLA____Clone.DisplayLabel = (ClaString)DisplayLabel.Clone();
                tmp__CLA____Clone.Label = (ClaString)Label.Clone();
                tmp__CLA____Clone.Abbr = (ClaString)Abbr.Clone();
                return tmp__CLA____Clone;
            }

            /// <summary>
            /// Copies values into this record's existing strings with AssignString rather than
            /// replacing them, so any reference already held to DisplayLabel, Label or Abbr stays
            /// valid and sees the new text.
            /// </summary>
            public override void ___CLA_CopyFrom(object grpFrom)
            {
                __CLA_QGrp_CorpDeckQ ff___CLA_CopyFrom = (__CLA_QGrp_CorpDeckQ)grpFrom;
                base.___CLA_CopyFrom(grpFrom);
                CorpDeckTypeId = ff___CLA_CopyFrom.CorpDeckTypeId;
                CorpQualifierTypeId = ff___CLA_CopyFrom.CorpQualifierTypeId;
                DisplayLabel.AssignString(ff___CLA_CopyFrom.DisplayLabel);
                Label.AssignString(ff___CLA_CopyFrom.Label);
                Abbr.AssignString(ff___CLA_CopyFrom.Abbr);
            }

            /// <summary>
            /// idx is zero-based in field-name order. Integers compare via IComparable and strings
            /// via String.Compare on their ToString text, which uses the current culture. Example:
            /// idx 0 with CorpDeckTypeId 3 against 7 returns a negative value. Any idx outside 0 to
            /// 4 throws ArgumentOutOfRangeException, and a grp of another record type throws on the
            /// cast.
            /// </summary>
            public int __CLA___Compare(IQRecord grp, int idx)
            {
                __CLA_QGrp_CorpDeckQ f = (__CLA_QGrp_CorpDeckQ)grp;

                int j = idx;
                switch (j)
                {
                    case 2: return String.Compare(DisplayLabel.ToString(), f.DisplayLabel.ToString());
                    case 0: return ((IComparable)CorpDeckTypeId).CompareTo(f.CorpDeckTypeId);
                    case 4: return String.Compare(Abbr.ToString(), f.Abbr.ToString());
                    case 3: return String.Compare(Label.ToString(), f.Label.ToString());
                    case 1: return ((IComparable)CorpQualifierTypeId).CompareTo(f.CorpQualifierTypeId);
                    default: throw new ArgumentOutOfRangeException();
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
            /// IQRecord form of the clone; it returns the same deep-string copy as __CLA____Clone
            /// above.
            /// </summary>
            public IQRecord __CLA___Clone()
            {
                return (IQRecord)__CLA____Clone();
            }

            /// <summary>
            /// The cast throws if grp is not a CGroup. This calls the base class copy directly, not
            /// the ___CLA_CopyFrom override of this record.
            /// </summary>
            public void __CLA___CopyFrom(IQRecord grp)
            {
                base.__CLA_CopyFrom((CGroup)grp);
            }
            /// <summary>
            /// Explicit IClaClass route used when the queue copies its record; it also goes
            /// straight to the base copy.
            /// </summary>
            void IClaClass.__CLA_CopyFrom(object f) { base.__CLA_CopyFrom(f); }

        }
    }

    /// <summary>
    /// Queue whose record is exactly 8 bytes: CorpDeckTypeId at byte 0 and Sequence at byte 4.
    /// </summary>
    [NotTypeOnly]
    [ClassType(EClassType.Queue)]
    [ClaGroupOffset(0)]
    [ClaGroupSize(8)]
    internal class CorpDeckSetQ : CQueue, IClaClass, System.Collections.Generic.IEnumerable<CorpDeckSetQ.__CLA_QGrp_CorpDeckSetQ>, System.Collections.IEnumerable
    {
        public static string[] __CLA____FldNames;
        public static System.Collections.Hashtable __CLA____FldExtNames;
        static CorpDeckSetQ()
        {
            __CLA____FldNames = new string[] { };
            __CLA____FldExtNames = new System.Collections.Hashtable
            {
            };
        }
        public __CLA_QGrp_CorpDeckSetQ __CLA_RECORD { get { return (__CLA_QGrp_CorpDeckSetQ)m_rec; } }

        public CorpDeckSetQ()
        {
            __CLA___ClaInit();
        }

        private void __CLA___ClaInit()
        {
            m_rec = new __CLA_QGrp_CorpDeckSetQ((string)null);
        }

        public override void __CLA_CopyFrom(object grpFrom)
        {
            CorpDeckSetQ ff__CLA_CopyFrom = (CorpDeckSetQ)grpFrom;
            base.__CLA_CopyFrom(grpFrom);
            ((IClaClass)m_rec).__CLA_CopyFrom(ff__CLA_CopyFrom.m_rec);
        }

        public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(System.Type tp)
        {
            return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
        }

        public virtual System.Collections.Generic.IEnumerator<__CLA_QGrp_CorpDeckSetQ> GetEnumerator() { return Clarion.RTLSupport.GetTypedEnumerator<__CLA_QGrp_CorpDeckSetQ>(base.GetEnumerator()); }
        [ClassType(EClassType.Group)]
        [ClaGroupOffset(0)]
        [ClaGroupSize(8)]
        public class __CLA_QGrp_CorpDeckSetQ : CGroup, IClaClass, IQRecord
        {
            public static string[] __CLA____FldNames;
            public static System.Collections.Hashtable __CLA____FldExtNames;
            static __CLA_QGrp_CorpDeckSetQ()
            {
                __CLA____FldNames = new string[] { "CorpDeckTypeId", "Sequence" };
                __CLA____FldExtNames = new System.Collections.Hashtable
                {
                };
                __CLA____FldExtNamesID = new System.Collections.Hashtable();
            }
            public __CLA_QGrp_CorpDeckSetQ(string pre) : base(pre)
            {
                __CLA___ClaInit();
            }

            public __CLA_QGrp_CorpDeckSetQ(string pre, ref uint offset, int sz)
                : base(pre, ref offset, sz)
            {
                __CLA___ClaInit();
            }

            public __CLA_QGrp_CorpDeckSetQ()
            {
                __CLA___ClaInit();
            }

            /// <summary>
            /// noff starts at this group's m_offset and advances by each field's byte size (4, then
            /// 4), mirroring the ClaGroupOffset values 0 and 4.
            /// </summary>
            private void __CLA___ClaInit()
            {
                uint noff = m_offset;
                CorpDeckTypeId = 0;
                Clarion.RTLSupport.ModOffset(ref noff, 4);
                Sequence = 0;
                Clarion.RTLSupport.ModOffset(ref noff, 4);
            }

            [ClaOffset(1)]
            [ClaGroupOffset(0)]
            public int CorpDeckTypeId;

            /// <summary>
            /// Offset 4 is the byte right after the 4-byte CorpDeckTypeId, and the record ends at
            /// byte 8.
            /// </summary>
            [ClaOffset(2)]
            [ClaGroupOffset(4)]
            public int Sequence;
            public static System.Collections.Hashtable __CLA____FldExtNamesID;
            int __CLA___AuxKey;
            /// <summary>
            /// No extra step after the base clone, since both fields are plain integers.
            /// </summary>
            public override CGroup __CLA____Clone()
            {
                __CLA_QGrp_CorpDeckSetQ tmp__CLA____Clone = (__CLA_QGrp_CorpDeckSetQ)base.__CLA____Clone();
                return tmp__CLA____Clone;
            }

            public override void ___CLA_CopyFrom(object grpFrom)
            {
                __CLA_QGrp_CorpDeckSetQ ff___CLA_CopyFrom = (__CLA_QGrp_CorpDeckSetQ)grpFrom;
                base.___CLA_CopyFrom(grpFrom);
                CorpDeckTypeId = ff___CLA_CopyFrom.CorpDeckTypeId;
                Sequence = ff___CLA_CopyFrom.Sequence;
            }

            /// <summary>
            /// Writes the two integers back to back starting at the given offset and returns the
            /// next free offset. Example: starting at 0 it writes at 0 and 4 and returns 8,
            /// matching __CLA___GetSize. The write order must match __CLA____Retrieve.
            /// </summary>
            public int __CLA____Store(CGroupBuffer __buf, int __CLA___offset)
            {
                __buf.SetSystem_Int32(CorpDeckTypeId, __CLA___offset);
                __CLA___offset += 4;
                __buf.SetSystem_Int32(Sequence, __CLA___offset);
                __CLA___offset += 4;
                return __CLA___offset;
            }

            /// <summary>
            /// Reads in the same order Store wrote. OnPropertyChanged fires only after both fields
            /// are loaded, so listeners never see a half-read record.
            /// </summary>
            public int __CLA____Retrieve(CGroupBuffer __buf, int __CLA___offset)
            {
                __buf.GetSystem_Int32(ref CorpDeckTypeId, __CLA___offset);
                __CLA___offset += 4;
                __buf.GetSystem_Int32(ref Sequence, __CLA___offset);
                __CLA___offset += 4;
                OnPropertyChanged();
                return __CLA___offset;
            }
            /// <summary>
            /// 4 + 4 = 8 bytes; this must agree with the offset steps in Store and Retrieve and
            /// with ClaGroupSize(8) on the class.
            /// </summary>
            public override int __CLA___GetSize()
            {
                int sz = 0;

                sz += 4;

                sz += 4;
                return sz;
            }

            /// <summary>
            /// The whole-record form always starts at byte 0 of the buffer.
            /// </summary>
            public override void __CLA___Store(CGroupBuffer __buf)
            {
                __CLA____Store(__buf, (int)0);
            }

            /// <summary>
            /// Mirrors __CLA___Store, reading from byte 0.
            /// </summary>
            public override void __CLA___Retrieve(CGroupBuffer __buf)
            {
                __CLA____Retrieve(__buf, (int)0);
            }

            /// <summary>
            /// Index 0 compares CorpDeckTypeId and index 1 compares Sequence, in field-name order.
            /// Any other index throws ArgumentOutOfRangeException.
            /// </summary>
            public int __CLA___Compare(IQRecord grp, int idx)
            {
                __CLA_QGrp_CorpDeckSetQ f = (__CLA_QGrp_CorpDeckSetQ)grp;

                int j = idx;
                switch (j)
                {
                    case 1: return ((IComparable)Sequence).CompareTo(f.Sequence);
                    case 0: return ((IComparable)CorpDeckTypeId).CompareTo(f.CorpDeckTypeId);
                    default: throw new ArgumentOutOfRangeException();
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
                return (IQRecord)__CLA____Clone();
            }

            public void __CLA___CopyFrom(IQRecord grp)
            {
                base.__CLA_CopyFrom((CGroup)grp);
            }
            void IClaClass.__CLA_CopyFrom(object f) { base.__CLA_CopyFrom(f); }

        }
    }

    /// <summary>
    /// Queue whose record holds a unit ID, a fixed-kind label, two related IDs and a double scale.
    /// Like CorpDeckQ, it has no fixed byte layout or buffer Store and Retrieve.
    /// </summary>
    [NotTypeOnly]
    [ClassType(EClassType.Queue)]
    internal class CorpUnitQ : CQueue, IClaClass, System.Collections.Generic.IEnumerable<CorpUnitQ.__CLA_QGrp_CorpUnitQ>, System.Collections.IEnumerable
    {
        public static string[] __CLA____FldNames;
        public static System.Collections.Hashtable __CLA____FldExtNames;
        static CorpUnitQ()
        {
            __CLA____FldNames = new string[] { };
            __CLA____FldExtNames = new System.Collections.Hashtable
            {
            };
        }
        public __CLA_QGrp_CorpUnitQ __CLA_RECORD { get { return (__CLA_QGrp_CorpUnitQ)m_rec; } }

        public CorpUnitQ()
        {
            __CLA___ClaInit();
        }

        private void __CLA___ClaInit()
        {
            m_rec = new __CLA_QGrp_CorpUnitQ((string)null);
        }

        public override void __CLA_CopyFrom(object grpFrom)
        {
            CorpUnitQ ff__CLA_CopyFrom = (CorpUnitQ)grpFrom;
            base.__CLA_CopyFrom(grpFrom);
            ((IClaClass)m_rec).__CLA_CopyFrom(ff__CLA_CopyFrom.m_rec);
        }

        public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(System.Type tp)
        {
            return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
        }

        public virtual System.Collections.Generic.IEnumerator<__CLA_QGrp_CorpUnitQ> GetEnumerator() { return Clarion.RTLSupport.GetTypedEnumerator<__CLA_QGrp_CorpUnitQ>(base.GetEnumerator()); }
        [ClassType(EClassType.Group)]
        public class __CLA_QGrp_CorpUnitQ : CGroup, IClaClass, IQRecord
        {
            public static string[] __CLA____FldNames;
            public static System.Collections.Hashtable __CLA____FldExtNames;
            static __CLA_QGrp_CorpUnitQ()
            {
                __CLA____FldNames = new string[] { "CorpUnitId", "Label", "CorpConvertId", "CorpBaseUnitId", "scale" };
                __CLA____FldExtNames = new System.Collections.Hashtable
                {
                };
                __CLA____FldExtNamesID = new System.Collections.Hashtable();
            }
            public __CLA_QGrp_CorpUnitQ(string pre) : base(pre)
            {
                __CLA___ClaInit();
            }

            public __CLA_QGrp_CorpUnitQ(string pre, ref uint offset, int sz)
                : base(pre, ref offset, sz)
            {
                __CLA___ClaInit();
            }

            public __CLA_QGrp_CorpUnitQ()
            {
                __CLA___ClaInit();
            }

            /// <summary>
            /// All numeric fields start at 0, and Label gets a fresh fixed-kind ClaString owned by
            /// this record.
            /// </summary>
            private void __CLA___ClaInit()
            {
                CorpUnitId = 0;
                Label = new ClaString(ClaString.EStringKind.Fixed);

                CorpConvertId = 0;
                CorpBaseUnitId = 0;
                scale = 0;
            }

            [ClaOffset(1)]
            [ClaGroupOffset(0)]
            public int CorpUnitId;

            [ClaOffset(2)]
            [ClaGroupOffset(0)]
            [FieldValueType(EFieldValueType.Fixed)]
            [ClaType(EClaType.String)]
            public ClaString Label;

            [ClaOffset(3)]
            [ClaGroupOffset(0)]
            public int CorpConvertId;

            [ClaOffset(4)]
            [ClaGroupOffset(0)]
            public int CorpBaseUnitId;

            /// <summary>
            /// Compared through Double.CompareTo, which orders NaN below every number and treats
            /// NaN as equal to NaN.
            /// </summary>
            [ClaOffset(5)]
            [ClaGroupOffset(0)]
            public double scale;
            public static System.Collections.Hashtable __CLA____FldExtNamesID;
            int __CLA___AuxKey;
            /// <summary>
            /// Only Label needs its own clone; the other fields are value types.
            /// </summary>
            public override CGroup __CLA____Clone()
            {
                __CLA_QGrp_CorpUnitQ tmp__CLA____Clone = (__CLA_QGrp_CorpUnitQ)base.__CLA____Clone();
                tmp__CLA____Clone.Label = (ClaString)Label.Clone();
                return tmp__CLA____Clone;
            }

            /// <summary>
            /// Label is assigned in place to keep this record's string object, while the numbers
            /// are copied directly.
            /// </summary>
            public override void ___CLA_CopyFrom(object grpFrom)
            {
                __CLA_QGrp_CorpUnitQ ff___CLA_CopyFrom = (__CLA_QGrp_CorpUnitQ)grpFrom;
                base.___CLA_CopyFrom(grpFrom);
                CorpUnitId = ff___CLA_CopyFrom.CorpUnitId;
                Label.AssignString(ff___CLA_CopyFrom.Label);
                CorpConvertId = ff___CLA_CopyFrom.CorpConvertId;
                CorpBaseUnitId = ff___CLA_CopyFrom.CorpBaseUnitId;
                scale = ff___CLA_CopyFrom.scale;
            }

            /// <summary>
            /// idx follows field-name order: 0 CorpUnitId, 1 Label (culture-aware text compare), 2
            /// CorpConvertId, 3 CorpBaseUnitId, 4 scale. Anything else throws
            /// ArgumentOutOfRangeException.
            /// </summary>
            public int __CLA___Compare(IQRecord grp, int idx)
            {
                __CLA_QGrp_CorpUnitQ f = (__CLA_QGrp_CorpUnitQ)grp;

                int j = idx;
                switch (j)
                {
                    case 4: return ((IComparable)scale).CompareTo(f.scale);
                    case 3: return ((IComparable)CorpBaseUnitId).CompareTo(f.CorpBaseUnitId);
                    case 2: return ((IComparable)CorpConvertId).CompareTo(f.CorpConvertId);
                    case 1: return String.Compare(Label.ToString(), f.Label.ToString());
                    case 0: return ((IComparable)CorpUnitId).CompareTo(f.CorpUnitId);
                    default: throw new ArgumentOutOfRangeException();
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
                return (IQRecord)__CLA____Clone();
            }

            public void __CLA___CopyFrom(IQRecord grp)
            {
                base.__CLA_CopyFrom((CGroup)grp);
            }
            void IClaClass.__CLA_CopyFrom(object f) { base.__CLA_CopyFrom(f); }

        }
    }

    /// <summary>
    /// Queue whose record is exactly 16 bytes: FromUnit at byte 0, ToUnit at byte 4 and the 8-byte
    /// ConvertFactor at byte 8.
    /// </summary>
    [NotTypeOnly]
    [ClassType(EClassType.Queue)]
    [ClaGroupOffset(0)]
    [ClaGroupSize(16)]
    internal class ConvertUnitQ : CQueue, IClaClass, System.Collections.Generic.IEnumerable<ConvertUnitQ.__CLA_QGrp_ConvertUnitQ>, System.Collections.IEnumerable
    {
        public static string[] __CLA____FldNames;
        public static System.Collections.Hashtable __CLA____FldExtNames;
        static ConvertUnitQ()
        {
            __CLA____FldNames = new string[] { };
            __CLA____FldExtNames = new System.Collections.Hashtable
            {
            };
        }
        public __CLA_QGrp_ConvertUnitQ __CLA_RECORD { get { return (__CLA_QGrp_ConvertUnitQ)m_rec; } }

        public ConvertUnitQ()
        {
            __CLA___ClaInit();
        }

        private void __CLA___ClaInit()
        {
            m_rec = new __CLA_QGrp_ConvertUnitQ((string)null);
        }

        public override void __CLA_CopyFrom(object grpFrom)
        {
            ConvertUnitQ ff__CLA_CopyFrom = (ConvertUnitQ)grpFrom;
            base.__CLA_CopyFrom(grpFrom);
            ((IClaClass)m_rec).__CLA_CopyFrom(ff__CLA_CopyFrom.m_rec);
        }

        public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(System.Type tp)
        {
            return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
        }

        public virtual System.Collections.Generic.IEnumerator<__CLA_QGrp_ConvertUnitQ> GetEnumerator() { return Clarion.RTLSupport.GetTypedEnumerator<__CLA_QGrp_ConvertUnitQ>(base.GetEnumerator()); }
        [ClassType(EClassType.Group)]
        [ClaGroupSize(16)]
        [ClaGroupOffset(0)]
        public class __CLA_QGrp_ConvertUnitQ : CGroup, IClaClass, IQRecord
        {
            public static string[] __CLA____FldNames;
            public static System.Collections.Hashtable __CLA____FldExtNames;
            static __CLA_QGrp_ConvertUnitQ()
            {
                __CLA____FldNames = new string[] { "FromUnit", "ToUnit", "ConvertFactor" };
                __CLA____FldExtNames = new System.Collections.Hashtable
                {
                };
                __CLA____FldExtNamesID = new System.Collections.Hashtable();
            }
            public __CLA_QGrp_ConvertUnitQ(string pre) : base(pre)
            {
                __CLA___ClaInit();
            }

            public __CLA_QGrp_ConvertUnitQ(string pre, ref uint offset, int sz)
                : base(pre, ref offset, sz)
            {
                __CLA___ClaInit();
            }

            public __CLA_QGrp_ConvertUnitQ()
            {
                __CLA___ClaInit();
            }

            /// <summary>
            /// noff advances 4, 4, then 8 from m_offset, the same steps as the ClaGroupOffset
            /// values 0, 4 and 8 and the 16-byte total.
            /// </summary>
            private void __CLA___ClaInit()
            {
                uint noff = m_offset;
                FromUnit = 0;
                Clarion.RTLSupport.ModOffset(ref noff, 4);
                ToUnit = 0;
                Clarion.RTLSupport.ModOffset(ref noff, 4);
                ConvertFactor = 0;
                Clarion.RTLSupport.ModOffset(ref noff, 8);
            }

            [ClaOffset(1)]
            [ClaGroupOffset(0)]
            public int FromUnit;

            [ClaOffset(2)]
            [ClaGroupOffset(4)]
            public int ToUnit;

            /// <summary>
            /// Starts at byte 8 because the two 4-byte integers come first; being 8 bytes, it ends
            /// the record at byte 16.
            /// </summary>
            [ClaOffset(3)]
            [ClaGroupOffset(8)]
            public double ConvertFactor;
            public static System.Collections.Hashtable __CLA____FldExtNamesID;
            int __CLA___AuxKey;
            /// <summary>
            /// The base clone is enough here because all three fields are value types.
            /// </summary>
            public override CGroup __CLA____Clone()
            {
                __CLA_QGrp_ConvertUnitQ tmp__CLA____Clone = (__CLA_QGrp_ConvertUnitQ)base.__CLA____Clone();
                return tmp__CLA____Clone;
            }

            public override void ___CLA_CopyFrom(object grpFrom)
            {
                __CLA_QGrp_ConvertUnitQ ff___CLA_CopyFrom = (__CLA_QGrp_ConvertUnitQ)grpFrom;
                base.___CLA_CopyFrom(grpFrom);
                FromUnit = ff___CLA_CopyFrom.FromUnit;
                ToUnit = ff___CLA_CopyFrom.ToUnit;
                ConvertFactor = ff___CLA_CopyFrom.ConvertFactor;
            }

            /// <summary>
            /// Writes FromUnit, ToUnit, then ConvertFactor from the given offset and returns the
            /// offset after them. Example: starting at 0 it writes at 0, 4 and 8 and returns 16,
            /// matching __CLA___GetSize. Retrieve must read in this same order.
            /// </summary>
            public int __CLA____Store(CGroupBuffer __buf, int __CLA___offset)
            {
                __buf.SetSystem_Int32(FromUnit, __CLA___offset);
                __CLA___offset += 4;
                __buf.SetSystem_Int32(ToUnit, __CLA___offset);
                __CLA___offset += 4;
                __buf.SetSystem_Double(ConvertFactor, __CLA___offset);
                __CLA___offset += 8;
                return __CLA___offset;
            }

            /// <summary>
            /// Reads the three fields in Store's order, then raises OnPropertyChanged once the
            /// whole record is loaded.
            /// </summary>
            public int __CLA____Retrieve(CGroupBuffer __buf, int __CLA___offset)
            {
                __buf.GetSystem_Int32(ref FromUnit, __CLA___offset);
                __CLA___offset += 4;
                __buf.GetSystem_Int32(ref ToUnit, __CLA___offset);
                __CLA___offset += 4;
                __buf.GetSystem_Double(ref ConvertFactor, __CLA___offset);
                __CLA___offset += 8;
                OnPropertyChanged();
                return __CLA___offset;
            }
            /// <summary>
            /// 4 + 4 + 8 = 16 bytes, which must stay equal to ClaGroupSize(16) and to the offset
            /// steps in Store and Retrieve.
            /// </summary>
            public override int __CLA___GetSize()
            {
                int sz = 0;

                sz += 4;

                sz += 4;

                sz += 8;
                return sz;
            }

            /// <summary>
            /// Always writes the record from byte 0 of the buffer.
            /// </summary>
            public override void __CLA___Store(CGroupBuffer __buf)
            {
                __CLA____Store(__buf, (int)0);
            }

            /// <summary>
            /// Reads the record from byte 0, matching __CLA___Store.
            /// </summary>
            public override void __CLA___Retrieve(CGroupBuffer __buf)
            {
                __CLA____Retrieve(__buf, (int)0);
            }

            /// <summary>
            /// Index 0 compares FromUnit, 1 compares ToUnit and 2 compares ConvertFactor
            /// (Double.CompareTo, with NaN lowest). Other indices throw
            /// ArgumentOutOfRangeException, and a record of another type throws on the cast.
            /// </summary>
            public int __CLA___Compare(IQRecord grp, int idx)
            {
                __CLA_QGrp_ConvertUnitQ f = (__CLA_QGrp_ConvertUnitQ)grp;

                int j = idx;
                switch (j)
                {
                    case 1: return ((IComparable)ToUnit).CompareTo(f.ToUnit);
                    case 2: return ((IComparable)ConvertFactor).CompareTo(f.ConvertFactor);
                    case 0: return ((IComparable)FromUnit).CompareTo(f.FromUnit);
                    default: throw new ArgumentOutOfRangeException();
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
                return (IQRecord)__CLA____Clone();
            }

            /// <summary>
            /// The cast throws if grp is not a CGroup. The copy goes through the base class method,
            /// not this record's ___CLA_CopyFrom override.
            /// </summary>
            public void __CLA___CopyFrom(IQRecord grp)
            {
                base.__CLA_CopyFrom((CGroup)grp);
            }
            void IClaClass.__CLA_CopyFrom(object f) { base.__CLA_CopyFrom(f); }

        }
    }
#pragma warning restore 1591
}
