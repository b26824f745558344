/*
 * Defines a queue whose records hold two strings, Label and fromtab. The nested record class gives
 * each record its own string objects, clones and copies them, and compares records by field
 * position. The queue holds a single record buffer, m_rec, created in its constructor and exposed
 * in typed form through __CLA_RECORD. Copying a queue runs the base copy and then copies the
 * record buffer.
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


    [ClassType(EClassType.Queue)]
    [NotTypeOnly]
    class UnLabQ : CQueue, IClaClass, IEnumerable<UnLabQ.__CLA_QGrp_UnLabQ>
    {
        public static string[] __CLA____FldNames = new string[] {};
        public static Hashtable __CLA____FldExtNames = new Hashtable();

        [ClassType(EClassType.Group)]
        public class __CLA_QGrp_UnLabQ : CGroup, IClaClass, IQRecord 
        {
            /// <summary>
            /// Index 0, "Label", and index 1, "fromtab", are the idx values that __CLA___Compare
            /// accepts.
            /// </summary>
            public static string[] __CLA____FldNames = new string[] {"Label","fromtab"};
            public static Hashtable __CLA____FldExtNames = new Hashtable();
            /// <summary>
            /// Both fields are ClaString group fields with ordinals 1 and 2 and a group offset of
            /// 0.
            /// </summary>
            [FieldValueType(EFieldValueType.GroupField)]
            [ClaType(EClaType.String)]
            [ClaOffset(1), ClaGroupOffset(0)]
            public ClaString Label;
            [FieldValueType(EFieldValueType.GroupField)]
            [ClaType(EClaType.String)]
            [ClaOffset(2), ClaGroupOffset(0)]
            public ClaString fromtab;
            private int __CLA___AuxKey = 0;

            public static Hashtable __CLA____FldExtNamesID = new Hashtable();
            public __CLA_QGrp_UnLabQ(string pre) : base(pre) {  __CLA___ClaInit(); }
            public __CLA_QGrp_UnLabQ(string pre, ref uint offset, int sz) : base(pre, ref offset, sz) {  __CLA___ClaInit(); }
            public __CLA_QGrp_UnLabQ() { __CLA___ClaInit(); }
            /// <summary>
            /// Every constructor runs this method, so a new record never shares a string object
            /// with another record.
            /// </summary>
            private void __CLA___ClaInit() 
            {
                Label = new ClaString(ClaString.EStringKind.String);
                fromtab = new ClaString(ClaString.EStringKind.String);
            }

            /// <summary>
            /// The base clone runs first, and then both strings on the clone are replaced with the
            /// results of Clone, so neither keeps the reference carried over from the source.
            /// </summary>
            public override CGroup __CLA____Clone() 
            {
             __CLA_QGrp_UnLabQ ret = (__CLA_QGrp_UnLabQ)base.__CLA____Clone();
                ret.Label = (ClaString)Label.Clone();
                ret.fromtab = (ClaString)fromtab.Clone();
                return ret;
            }

            /// <summary>
            /// AssignString writes the source text into this record's own Label and fromtab objects
            /// instead of taking the source's references.
            /// </summary>
            public override void ___CLA_CopyFrom(object grpFrom) 
            {
                __CLA_QGrp_UnLabQ src = (__CLA_QGrp_UnLabQ)grpFrom;
                base.___CLA_CopyFrom(grpFrom);
                Label.AssignString(src.Label);
                fromtab.AssignString(src.fromtab);
            }

            /// <summary>
            /// Both cases compare ToString text with String.CompareTo, for example "abc" against
            /// "abd" gives a negative result. Any idx other than 0 or 1 throws
            /// ArgumentOutOfRangeException.
            /// </summary>
            public int __CLA___Compare(IQRecord grp, int idx) {
                __CLA_QGrp_UnLabQ r = (__CLA_QGrp_UnLabQ)grp;
                
                int __tp = idx;
            switch (__tp) {
                default:
                    throw new ArgumentOutOfRangeException();
                case 1:
                    return fromtab.ToString().CompareTo(r.fromtab.ToString());
                case 0:
                    return Label.ToString().CompareTo(r.Label.ToString());
                }

            }

            /// <summary>
            /// The per-record auxiliary key starts at 0 and is changed only by __CLA___SetAuxKey.
            /// </summary>
            public void __CLA___SetAuxKey(int auxKey){__CLA___AuxKey = auxKey;}
            public int __CLA___GetAuxKey() {return __CLA___AuxKey;}

            public IQRecord __CLA___Clone() { return (IQRecord)__CLA____Clone(); }
            public void __CLA___CopyFrom(IQRecord grp) { base.__CLA_CopyFrom((CGroup)grp); }
            void IClaClass.__CLA_CopyFrom(object f) { base.__CLA_CopyFrom(f); }
        } // __CLA_QGrp_UnLabQ


        public UnLabQ() { __CLA___ClaInit(); }

        public __CLA_QGrp_UnLabQ __CLA_RECORD { get { return (__CLA_QGrp_UnLabQ)m_rec; } }

        private void __CLA___ClaInit() 
        {
            // The record buffer is created with a null prefix, and __CLA_RECORD relies on it being
            // this record type.
            m_rec = new __CLA_QGrp_UnLabQ(null);
        }

        public override void __CLA_CopyFrom(object grpFrom) 
        {
            // A grpFrom of another type throws InvalidCastException before the base copy runs.
            UnLabQ src = (UnLabQ)grpFrom;
            base.__CLA_CopyFrom(grpFrom);
            ((IClaClass)m_rec).__CLA_CopyFrom(src.m_rec);
        }

        public override  PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp) { return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp); }

        /// <summary>
        /// Yields typed records by wrapping the base enumerator, and hides the base GetEnumerator
        /// through new.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1035:ICollectionImplementationsHaveStronglyTypedMembers", Justification = "UsageBinding")]
        public virtual new IEnumerator<__CLA_QGrp_UnLabQ> GetEnumerator() { return RTLSupport.GetTypedEnumerator<__CLA_QGrp_UnLabQ>(base.GetEnumerator()); }
    }// UnLabQ
}
