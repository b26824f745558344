/*
 * Holds a queue of fixed-layout 36-byte records. Each record has four 32-bit integers, three
 * booleans stored in four bytes each, and one eight-byte double. The queue keeps one current
 * record in m_rec, reached with its own type through __CLA_RECORD. The inner group type zeroes,
 * copies, clones and compares that record, and writes it to or reads it from a CGroupBuffer.
 * __CLA____Store and __CLA____Retrieve walk the fields in the same order and widths, so the
 * ClaGroupOffset values, those two methods and __CLA___GetSize must change together. Compare
 * indices follow the order of the field-name list.
 */
#pragma warning disable 1591                            // disable warning about missing XML comment

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Clarion;
using System.Linq.Expressions;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace loadDataReader
{
    /// <summary>
    /// ClaGroupSize(36) agrees with the sum in __CLA___GetSize and with where the last field ends:
    /// AffectEcl at offset 32 plus 4 bytes.
    /// </summary>
    [ClassType(EClassType.Queue)]
    [ClaGroupSize(36)]
    [NotTypeOnly]
    [ClaGroupOffset(0)]
    internal class CashSwitchQ : CQueue, IEnumerable<CashSwitchQ.__CLA_QGrp_CashSwitchQ>
    {
        static CashSwitchQ()
        {
            // The queue level has an empty name list; the eight field names are kept on the record
            // type below.
            __CLA____FldNames = new string[0];
            __CLA____FldExtNames = new System.Collections.Hashtable();
        }

        public CashSwitchQ()
        {
            __CLA___ClaInit();
        }

        /// <summary>
        /// The cast holds because __CLA___ClaInit stores a __CLA_QGrp_CashSwitchQ in m_rec. Any
        /// other object placed there would make this getter throw InvalidCastException.
        /// </summary>
        public __CLA_QGrp_CashSwitchQ __CLA_RECORD
        {
            get { return (__CLA_QGrp_CashSwitchQ)m_rec; }
        }

        private void __CLA___ClaInit() 
        {
            // Creates the single record buffer the queue works through, with every field at zero
            // or false.
            m_rec = new __CLA_QGrp_CashSwitchQ(null);
        }
        public override void __CLA_CopyFrom(Object grpFrom)
        {
            // grpFrom must be a CashSwitchQ, or this cast throws before anything is copied. The
            // base state is copied first, then the current record's values through IClaClass.
            CashSwitchQ f = (CashSwitchQ)grpFrom;
            base.__CLA_CopyFrom(grpFrom);
            ((IClaClass)m_rec).__CLA_CopyFrom(f.m_rec);
        }
        /// <summary>
        /// Data-binding property descriptors come straight from the runtime helper for the given
        /// type; nothing specific to this queue is added.
        /// </summary>
        public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(System.Type tp)
        {
              return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
        }

        public static string[] __CLA____FldNames;
        public static System.Collections.Hashtable __CLA____FldExtNames;

        [ClassType(EClassType.Group)]
        [ClaGroupOffset(0)]
        [ClaGroupSize(36)]
        public class __CLA_QGrp_CashSwitchQ : CGroup, IClaClass, IQRecord
        {
            static __CLA_QGrp_CashSwitchQ()
            {
                // This order matches the Compare indices 0 to 7 and the order in which fields are
                // stored; for example, index 5 is Interest.
                __CLA____FldNames = new string[] { "lseId" , "ProductCode" , "BoolParam" , "BaseDate" , "CustomInt" , "Interest" , "SwitchOn" , "AffectEcl" };
                __CLA____FldExtNames = new System.Collections.Hashtable();
                __CLA____FldExtNamesID = new System.Collections.Hashtable();
            }

            /// <summary>
            /// All three constructors end in the same __CLA___ClaInit, so a record starts with
            /// zeroed fields whichever base constructor ran.
            /// </summary>
            public __CLA_QGrp_CashSwitchQ(string pre) : base(pre) 
            {
                __CLA___ClaInit();
            }

            public __CLA_QGrp_CashSwitchQ(string pre, ref uint offset, int sz) : base(pre, ref offset, sz) 
            {
                __CLA___ClaInit();
            }

            public __CLA_QGrp_CashSwitchQ() 
            {
                __CLA___ClaInit();
            }

            public static string[] __CLA____FldNames;
            public static System.Collections.Hashtable __CLA____FldExtNames;

            private void __CLA___ClaInit() 
            {
                // Resets each field to zero or false. A local offset is stepped by 4 or 8 per
                // field, using the same widths as the stored layout.
                uint __tmpOffset = m_offset;
                lseId = 0;
                RTLSupport.ModOffset(ref __tmpOffset, 4);
                ProductCode = 0;
                RTLSupport.ModOffset(ref __tmpOffset, 4);
                BoolParam = 0;
                RTLSupport.ModOffset(ref __tmpOffset, 4);
                BaseDate = 0;
                RTLSupport.ModOffset(ref __tmpOffset, 4);
                CustomInt = false;
                RTLSupport.ModOffset(ref __tmpOffset, 4);
                Interest = 0;
                RTLSupport.ModOffset(ref __tmpOffset, 8);
                SwitchOn = false;
                RTLSupport.ModOffset(ref __tmpOffset, 4);
                AffectEcl = false;
                RTLSupport.ModOffset(ref __tmpOffset, 4);
            }
            /// <summary>
            /// The base clone result is returned unchanged because every field is a value type and
            /// needs no separate copy.
            /// </summary>
            public override CGroup __CLA____Clone()
            {
                __CLA_QGrp_CashSwitchQ f = (__CLA_QGrp_CashSwitchQ)base.__CLA____Clone();
                return f;
            }
            /// <summary>
            /// Offsets run 0, 4, 8, 12, 16, 20, 28, 32. Each field takes 4 bytes except Interest,
            /// which takes 8, so SwitchOn starts at 28 rather than 24.
            /// </summary>
            [ClaGroupOffset(0)]
            [ClaOffset(1)]
            public int lseId;
            [ClaOffset(2)]
            [ClaGroupOffset(4)]
            public int ProductCode;
            [ClaGroupOffset(8)]
            [ClaOffset(3)]
            public int BoolParam;
            [ClaOffset(4)]
            [ClaGroupOffset(12)]
            public int BaseDate;
            /// <summary>
            /// CustomInt is a bool while BoolParam above is an int; callers must use them by these
            /// types. Both fill 4 bytes in the layout.
            /// </summary>
            [ClaOffset(5)]
            [ClaGroupOffset(16)]
            public bool CustomInt;
            [ClaOffset(6)]
            [ClaGroupOffset(20)]
            public double Interest;
            [ClaOffset(7)]
            [ClaGroupOffset(28)]
            public bool SwitchOn;
            [ClaGroupOffset(32)]
            [ClaOffset(8)]
            public bool AffectEcl;
            public static System.Collections.Hashtable __CLA____FldExtNamesID;
            private int __CLA___AuxKey;
            /// <summary>
            /// Adds the field widths: 7 × 4 + 8 = 36. This matches ClaGroupSize(36) and the offset
            /// __CLA____Store returns when it starts at 0.
            /// </summary>
            public override int __CLA___GetSize()
            {
                int sz = 0;

                sz += 4;
                sz += 4;
                sz += 4;
                sz += 4;
                sz += 4;
                sz += 8;
                sz += 4;
                sz += 4;

                return sz;
            }

            /// <summary>
            /// Writes the fields at consecutive positions from the given offset and returns the
            /// offset just past the record. Starting from 0, the running offset goes 4, 8, 12, 16,
            /// 20, 28, 32, 36.
            /// </summary>
            public int __CLA____Store(CGroupBuffer __buf, int __CLA___offset)
            {
                __buf.SetSystem_Int32(lseId, __CLA___offset);
                __CLA___offset += 4;
                __buf.SetSystem_Int32(ProductCode, __CLA___offset);
                __CLA___offset += 4;
                __buf.SetSystem_Int32(BoolParam, __CLA___offset);
                __CLA___offset += 4;
                __buf.SetSystem_Int32(BaseDate, __CLA___offset);
                __CLA___offset += 4;
                // A boolean takes 4 bytes here, the same spacing as its ClaGroupOffset, so the
                // next field lands where __CLA____Retrieve reads it.
                __buf.SetSystem_Boolean(CustomInt, __CLA___offset);
                __CLA___offset += 4;
                __buf.SetSystem_Double(Interest, __CLA___offset);
                __CLA___offset += 8;
                __buf.SetSystem_Boolean(SwitchOn, __CLA___offset);
                __CLA___offset += 4;
                __buf.SetSystem_Boolean(AffectEcl, __CLA___offset);
                __CLA___offset += 4;

                return __CLA___offset;
            }

            /// <summary>
            /// Reads the fields back in exactly the order and widths that __CLA____Store used.
            /// Changing one method without the other would shift every later field.
            /// </summary>
            public int __CLA____Retrieve(CGroupBuffer __buf, int __CLA___offset)
            {
                __buf.GetSystem_Int32(ref lseId, __CLA___offset);
                __CLA___offset += 4;
                __buf.GetSystem_Int32(ref ProductCode, __CLA___offset);
                __CLA___offset += 4;
                __buf.GetSystem_Int32(ref BoolParam, __CLA___offset);
                __CLA___offset += 4;
                __buf.GetSystem_Int32(ref BaseDate, __CLA___offset);
                __CLA___offset += 4;
                __buf.GetSystem_Boolean(ref CustomInt, __CLA___offset);
                __CLA___offset += 4;
                __buf.GetSystem_Double(ref Interest, __CLA___offset);
                __CLA___offset += 8;
                __buf.GetSystem_Boolean(ref SwitchOn, __CLA___offset);
                __CLA___offset += 4;
                __buf.GetSystem_Boolean(ref AffectEcl, __CLA___offset);
                __CLA___offset += 4;
                // Raised only after all eight fields are read, so listeners see the whole record
                // rather than a partly updated one.
                OnPropertyChanged();
                return __CLA___offset;
            }
            /// <summary>
            /// Copies the base state, then assigns each field directly. grpFrom must be this record
            /// type, or the cast throws.
            /// </summary>
            public override void ___CLA_CopyFrom(Object grpFrom)
            {
                __CLA_QGrp_CashSwitchQ f = (__CLA_QGrp_CashSwitchQ)(Object)grpFrom;
                base.___CLA_CopyFrom(grpFrom);
                lseId = f.lseId;
                ProductCode = f.ProductCode;
                BoolParam = f.BoolParam;
                BaseDate = f.BaseDate;
                CustomInt = f.CustomInt;
                Interest = f.Interest;
                SwitchOn = f.SwitchOn;
                AffectEcl = f.AffectEcl;
            }
            public override void __CLA___Store(CGroupBuffer __buf)
            {
                __CLA____Store(__buf, 0);
            }
            public override void __CLA___Retrieve(CGroupBuffer __buf)
            {
                __CLA____Retrieve(__buf, 0);
            }
            /// <summary>
            /// Compares the one field chosen by idx and returns a negative, zero or positive
            /// result; idx 3, for example, compares BaseDate. Booleans order false before true, and
            /// the double comparison ranks NaN below every number.
            /// </summary>
            public int __CLA___Compare(IQRecord grp, int idx)
            {
                __CLA_QGrp_CashSwitchQ f = (__CLA_QGrp_CashSwitchQ)(Object)grp;
                switch (idx)
                {
                    case 0: return (lseId.CompareTo(f.lseId));
                    case 6: return (SwitchOn.CompareTo(f.SwitchOn));
                    case 3: return (BaseDate.CompareTo(f.BaseDate));
                    case 4: return (CustomInt.CompareTo(f.CustomInt));
                    case 5: return (Interest.CompareTo(f.Interest));
                    case 7: return (AffectEcl.CompareTo(f.AffectEcl));
                    case 2: return (BoolParam.CompareTo(f.BoolParam));
                    case 1: return (ProductCode.CompareTo(f.ProductCode));
                    default:
                        // Any idx outside 0 to 7 throws ArgumentOutOfRangeException.
                        throw new System.ArgumentOutOfRangeException();
                }
            }

            /// <summary>
            /// The aux key is only stored here and handed back by __CLA___GetAuxKey; nothing else
            /// in this type reads it.
            /// </summary>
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
            /// Casts to CGroup and goes through the inherited __CLA_CopyFrom. An argument that is
            /// not a CGroup throws InvalidCastException.
            /// </summary>
            public void __CLA___CopyFrom(IQRecord grp)
            {
                __CLA_CopyFrom((CGroup)grp);
            }

            /// <summary>
            /// Forwards the explicit interface call to the public __CLA_CopyFrom, so the queue's
            /// copy through IClaClass reaches the same copy path.
            /// </summary>
            void IClaClass.__CLA_CopyFrom(Object f)
            {
                __CLA_CopyFrom(f);
            }
        }

        /// <summary>
        /// Wraps the untyped base enumerator, so foreach over the queue yields
        /// __CLA_QGrp_CashSwitchQ records without casts at the call site.
        /// </summary>
        public virtual IEnumerator<__CLA_QGrp_CashSwitchQ> GetEnumerator()
        {
            return RTLSupport.GetTypedEnumerator<__CLA_QGrp_CashSwitchQ>(base.GetEnumerator());
        }
    }
}
