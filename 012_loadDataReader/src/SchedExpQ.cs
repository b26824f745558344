/*
 * Defines a queue whose records hold an integer code, a text label and a flag. The nested record
 * class initialises these fields, clones and copies itself, and compares two records by field
 * position. The queue creates a single record buffer, m_rec, in its constructor and exposes it in
 * typed form through __CLA_RECORD. Queue copies duplicate the base state and then the record
 * buffer.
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
    class SchedExpQ : CQueue, IClaClass, IEnumerable<SchedExpQ.__CLA_QGrp_SchedExpQ>
    {
        public static string[] __CLA____FldNames = new string[] {};
        public static Hashtable __CLA____FldExtNames = new Hashtable();

        [ClassType(EClassType.Group)]
        public class __CLA_QGrp_SchedExpQ : CGroup, IClaClass, IQRecord 
        {
            /// <summary>
            /// Position in this array is the idx accepted by __CLA___Compare: 0 is pcode, 1 is
            /// label and 2 is wellbased.
            /// </summary>
            public static string[] __CLA____FldNames = new string[] {"pcode","label","wellbased"};
            public static Hashtable __CLA____FldExtNames = new Hashtable();
            [ClaOffset(1), ClaGroupOffset(0)]
            public int pcode;
            /// <summary>
            /// label is a ClaString group field; it is the one reference-typed member, which is why
            /// Clone and CopyFrom treat it differently from pcode and wellbased.
            /// </summary>
            [FieldValueType(EFieldValueType.GroupField)]
            [ClaType(EClaType.String)]
            [ClaOffset(2), ClaGroupOffset(0)]
            public ClaString label;
            [ClaOffset(3), ClaGroupOffset(0)]
            public bool wellbased;
            private int __CLA___AuxKey = 0;

            public static Hashtable __CLA____FldExtNamesID = new Hashtable();
            public __CLA_QGrp_SchedExpQ(string pre) : base(pre) {  __CLA___ClaInit(); }
            public __CLA_QGrp_SchedExpQ(string pre, ref uint offset, int sz) : base(pre, ref offset, sz) {  __CLA___ClaInit(); }
            public __CLA_QGrp_SchedExpQ() { __CLA___ClaInit(); }
            /// <summary>
            /// All three constructors call this method, so each record gets its own new label
            /// string along with pcode 0 and wellbased false.
            /// </summary>
            private void __CLA___ClaInit() 
            {
                pcode = 0;
                label = new ClaString(ClaString.EStringKind.String);
                wellbased = false;
            }

            /// <summary>
            /// After the base clone, label is replaced with label.Clone(), so the clone holds the
            /// object that call returns.
            /// </summary>
            public override CGroup __CLA____Clone() 
            {
             __CLA_QGrp_SchedExpQ ret = (__CLA_QGrp_SchedExpQ)base.__CLA____Clone();
                ret.label = (ClaString)label.Clone();
                return ret;
            }

            /// <summary>
            /// pcode and wellbased are assigned, while label receives the source text through
            /// AssignString into this record's existing string object.
            /// </summary>
            public override void ___CLA_CopyFrom(object grpFrom) 
            {
                __CLA_QGrp_SchedExpQ src = (__CLA_QGrp_SchedExpQ)grpFrom;
                base.___CLA_CopyFrom(grpFrom);
                pcode = src.pcode;
                label.AssignString(src.label);
                wellbased = src.wellbased;
            }

            /// <summary>
            /// For idx 0 a pcode of 3 against 9 gives a negative result. For idx 2 false sorts
            /// before true, and for idx 1 the labels compare by ToString text. Any other idx throws
            /// ArgumentOutOfRangeException.
            /// </summary>
            public int __CLA___Compare(IQRecord grp, int idx) {
                __CLA_QGrp_SchedExpQ r = (__CLA_QGrp_SchedExpQ)grp;
                
                int __tp = idx;
            switch (__tp) {
                default:
                    throw new ArgumentOutOfRangeException();
                case 0:
                    return ((IComparable)pcode).CompareTo(r.pcode);
                case 2:
                    return ((IComparable)wellbased).CompareTo(r.wellbased);
                case 1:
                    return label.ToString().CompareTo(r.label.ToString());
                }

            }

            /// <summary>
            /// The auxiliary key starts at 0 for each record and changes only through
            /// __CLA___SetAuxKey.
            /// </summary>
            public void __CLA___SetAuxKey(int auxKey){__CLA___AuxKey = auxKey;}
            public int __CLA___GetAuxKey() {return __CLA___AuxKey;}

            public IQRecord __CLA___Clone() { return (IQRecord)__CLA____Clone(); }
            public void __CLA___CopyFrom(IQRecord grp) { base.__CLA_CopyFrom((CGroup)grp); }
            void IClaClass.__CLA_CopyFrom(object f) { base.__CLA_CopyFrom(f); }
        } // __CLA_QGrp_SchedExpQ


        public SchedExpQ() { __CLA___ClaInit(); }

        public __CLA_QGrp_SchedExpQ __CLA_RECORD { get { return (__CLA_QGrp_SchedExpQ)m_rec; } }

        private void __CLA___ClaInit() 
        {
            // __CLA_RECORD casts m_rec back to this record type, so the buffer must be created
            // here with this exact class.
            m_rec = new __CLA_QGrp_SchedExpQ(null);
        }

        public override void __CLA_CopyFrom(object grpFrom) 
        {
            // A grpFrom that is not a SchedExpQ throws InvalidCastException before anything is
            // copied.
            SchedExpQ src = (SchedExpQ)grpFrom;
            base.__CLA_CopyFrom(grpFrom);
            ((IClaClass)m_rec).__CLA_CopyFrom(src.m_rec);
        }

        public override  PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp) { return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp); }

        [SuppressMessage("Microsoft.Design", "CA1035:ICollectionImplementationsHaveStronglyTypedMembers", Justification = "UsageBinding")]
        public virtual new IEnumerator<__CLA_QGrp_SchedExpQ> GetEnumerator() { return RTLSupport.GetTypedEnumerator<__CLA_QGrp_SchedExpQ>(base.GetEnumerator()); }
    }// SchedExpQ
}
