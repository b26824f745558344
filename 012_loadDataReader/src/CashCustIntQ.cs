/*
 * Defines a queue whose records each hold three integers and one double, laid out as a fixed
 * 20-byte block. The nested record class sets field defaults, copies and clones itself, and
 * compares records field by field. It also writes itself to and reads itself from a CGroupBuffer
 * at fixed byte positions. The outer queue owns a single record buffer, m_rec, created in its
 * constructor and exposed in typed form through __CLA_RECORD. Copying a queue copies the base
 * state first and then the contents of that record buffer.
 */
namespace loadDataReader
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Net.Sockets;
    using System.Resources;
    using System.Security.Cryptography;
    using System.Runtime.CompilerServices;
    using Clarion;


    /// <summary>
    /// The group size of 20 equals the field widths 4 + 4 + 4 + 8 that __CLA___GetSize adds up and
    /// that __CLA____Store writes.
    /// </summary>
    [ClassType(EClassType.Queue), ClaGroupOffset(0), ClaGroupSizeAttribute(20)]
    [NotTypeOnly]
    class CashCustIntQ : CQueue, IClaClass, IEnumerable<CashCustIntQ.__CLA_QGrp_CashCustIntQ>
    {
        /// <summary>
        /// The queue level has no field names of its own, so this array is empty and the hashtable
        /// starts empty; the record class holds the real field list.
        /// </summary>
        public static string[] __CLA____FldNames = new string[] {};
        public static Hashtable __CLA____FldExtNames = new Hashtable();

        [ClassType(EClassType.Group), ClaGroupOffset(0), ClaGroupSize(20)]
        public class __CLA_QGrp_CashCustIntQ : CGroup, IClaClass, IQRecord 
        {
            /// <summary>
            /// The names follow declaration order, and a name's position is the idx that
            /// __CLA___Compare accepts, so index 3, "CustInt", selects the CustInt comparison.
            /// </summary>
            public static string[] __CLA____FldNames = new string[] {"LseId","grpid","Pcode","CustInt"};
            public static Hashtable __CLA____FldExtNames = new Hashtable();
            /// <summary>
            /// ClaOffset is the field's ordinal starting at 1, and ClaGroupOffset is its byte
            /// position in the block: 0, 4, 8 and then 12 for the double.
            /// </summary>
            [ClaOffset(1), ClaGroupOffset(0)]
            public int LseId;
            [ClaOffset(2), ClaGroupOffset(4)]
            public int grpid;
            [ClaOffset(3), ClaGroupOffset(8)]
            public int Pcode;
            [ClaOffset(4), ClaGroupOffset(12)]
            public double CustInt;
            private int __CLA___AuxKey = 0;

            public static Hashtable __CLA____FldExtNamesID = new Hashtable();
            public __CLA_QGrp_CashCustIntQ(string pre) : base(pre) {  __CLA___ClaInit(); }
            public __CLA_QGrp_CashCustIntQ(string pre, ref uint offset, int sz) : base(pre, ref offset, sz) {  __CLA___ClaInit(); }
            public __CLA_QGrp_CashCustIntQ() { __CLA___ClaInit(); }
            private void __CLA___ClaInit() 
            {
                // Each field is zeroed while a local copy of m_offset advances by that field's
                // width, in the same order and sizes used by Store and Retrieve; the local value
                // is then discarded.
                uint __CLA___offset = m_offset;
                LseId = 0; RTLSupport.ModOffset(ref __CLA___offset, 4);
                grpid = 0; RTLSupport.ModOffset(ref __CLA___offset, 4);
                Pcode = 0; RTLSupport.ModOffset(ref __CLA___offset, 4);
                CustInt = 0; RTLSupport.ModOffset(ref __CLA___offset, 8);
            }

            public override CGroup __CLA____Clone() 
            {
             __CLA_QGrp_CashCustIntQ ret = (__CLA_QGrp_CashCustIntQ)base.__CLA____Clone();
                return ret;
            }

            public override void ___CLA_CopyFrom(object grpFrom) 
            {
                __CLA_QGrp_CashCustIntQ src = (__CLA_QGrp_CashCustIntQ)grpFrom;
                base.___CLA_CopyFrom(grpFrom);
                LseId = src.LseId;
                grpid = src.grpid;
                Pcode = src.Pcode;
                CustInt = src.CustInt;
            }

            /// <summary>
            /// Fields are written in declared order starting at the given offset, and the return
            /// value is the offset just past the record, so a start of 0 returns 20 and a start of
            /// 40 returns 60.
            /// </summary>
            public  int __CLA____Store(CGroupBuffer __buf,  int __CLA___offset)
            {
                __buf.SetSystem_Int32(LseId, __CLA___offset);
                __CLA___offset += 4;
                __buf.SetSystem_Int32(grpid, __CLA___offset);
                __CLA___offset += 4;
                __buf.SetSystem_Int32(Pcode, __CLA___offset);
                __CLA___offset += 4;
                __buf.SetSystem_Double(CustInt, __CLA___offset);
                __CLA___offset += 8;
                return __CLA___offset;
            }

            /// <summary>
            /// Reads fields in the same order and widths as __CLA____Store, so any change to one
            /// method must also be made to the other. OnPropertyChanged is called once, after all
            /// four fields have been read.
            /// </summary>
            public  int __CLA____Retrieve(CGroupBuffer __buf,  int __CLA___offset)
            {
                __buf.GetSystem_Int32(ref LseId, __CLA___offset);
                __CLA___offset += 4;
                __buf.GetSystem_Int32(ref grpid, __CLA___offset);
                __CLA___offset += 4;
                __buf.GetSystem_Int32(ref Pcode, __CLA___offset);
                __CLA___offset += 4;
                __buf.GetSystem_Double(ref CustInt, __CLA___offset);
                __CLA___offset += 8;
                OnPropertyChanged();
                return __CLA___offset;
            }

            /// <summary>
            /// Adds 4 + 4 + 4 + 8 to get 20, which matches ClaGroupSize(20); adding or resizing a
            /// field means updating this method, both buffer methods and the offset attributes
            /// together.
            /// </summary>
            public override int __CLA___GetSize()
            {
                  int ret = 0;
                  ret += sizeof(System.Int32);
                  ret += sizeof(System.Int32);
                  ret += sizeof(System.Int32);
                  ret += sizeof(System.Double);
                  return ret;
            } // __CLA___GetSize

            public override void __CLA___Store(CGroupBuffer __buf) {__CLA____Store(__buf, 0);}
            public override void __CLA___Retrieve(CGroupBuffer __buf) {__CLA____Retrieve(__buf, 0);}
            /// <summary>
            /// idx is the zero-based field position, which is ClaOffset minus one. The result is
            /// the sign from IComparable.CompareTo, so for idx 1 a grpid of 5 against 7 gives a
            /// negative value. Any idx outside 0 to 3 throws ArgumentOutOfRangeException.
            /// </summary>
            public int __CLA___Compare(IQRecord grp, int idx) {
                __CLA_QGrp_CashCustIntQ r = (__CLA_QGrp_CashCustIntQ)grp;
                
                int __tp = idx;
            switch (__tp) {
                default:
                    throw new ArgumentOutOfRangeException();
                case 3:
                    return ((IComparable)CustInt).CompareTo(r.CustInt);
                case 1:
                    return ((IComparable)grpid).CompareTo(r.grpid);
                case 0:
                    return ((IComparable)LseId).CompareTo(r.LseId);
                case 2:
                    return ((IComparable)Pcode).CompareTo(r.Pcode);
                }

            }

            /// <summary>
            /// The auxiliary key is a per-record integer that starts at 0; only these two accessors
            /// read or write it here.
            /// </summary>
            public void __CLA___SetAuxKey(int auxKey){__CLA___AuxKey = auxKey;}
            public int __CLA___GetAuxKey() {return __CLA___AuxKey;}

            public IQRecord __CLA___Clone() { return (IQRecord)__CLA____Clone(); }
            public void __CLA___CopyFrom(IQRecord grp) { base.__CLA_CopyFrom((CGroup)grp); }
            void IClaClass.__CLA_CopyFrom(object f) { base.__CLA_CopyFrom(f); }
        } // __CLA_QGrp_CashCustIntQ


        public CashCustIntQ() { __CLA___ClaInit(); }

        /// <summary>
        /// Typed view of the single record buffer m_rec; the cast succeeds because __CLA___ClaInit
        /// stores this record type in it.
        /// </summary>
        public __CLA_QGrp_CashCustIntQ __CLA_RECORD { get { return (__CLA_QGrp_CashCustIntQ)m_rec; } }

        private void __CLA___ClaInit() 
        {
            m_rec = new __CLA_QGrp_CashCustIntQ(null);
        }

        public override void __CLA_CopyFrom(object grpFrom) 
        {
            // The cast throws InvalidCastException if grpFrom is not a CashCustIntQ, and this
            // happens before any state is copied.
            CashCustIntQ src = (CashCustIntQ)grpFrom;
            base.__CLA_CopyFrom(grpFrom);
            ((IClaClass)m_rec).__CLA_CopyFrom(src.m_rec);
        }

        public override  PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp) { return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp); }

        [SuppressMessage("Microsoft.Design", "CA1035:ICollectionImplementationsHaveStronglyTypedMembers", Justification = "UsageBinding")]
        public virtual new IEnumerator<__CLA_QGrp_CashCustIntQ> GetEnumerator() { return RTLSupport.GetTypedEnumerator<__CLA_QGrp_CashCustIntQ>(base.GetEnumerator()); }
    }// CashCustIntQ
}
