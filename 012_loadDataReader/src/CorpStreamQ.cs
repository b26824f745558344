/*
 * Holds a queue of records with two strings, Label and Abbr, and an integer CorpStreamId. The
 * queue keeps one current record in m_rec, reached with its own type through __CLA_RECORD and
 * copied through IClaClass. The inner group type zeroes, clones, copies and compares those three
 * fields. Both strings are ClaString objects, so cloning swaps in new string objects, while
 * copying writes values into the existing ones. Compare indices 0, 1 and 2 follow the name order
 * Label, Abbr, CorpStreamId.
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
    [ClassType(EClassType.Class)]
    [NotTypeOnly]
    internal class CorpStreamQ : CQueue, IEnumerable<CorpStreamQ.__CLA_QGrp_CorpStreamQ>
    {
        static CorpStreamQ()
        {
            __CLA____FldNames = new string[0];
            __CLA____FldExtNames = new System.Collections.Hashtable();
        }

        public CorpStreamQ()
        {
            __CLA___ClaInit();
        }

        /// <summary>
        /// The cast holds because __CLA___ClaInit stores a __CLA_QGrp_CorpStreamQ in m_rec.
        /// Anything else there would throw InvalidCastException.
        /// </summary>
        public __CLA_QGrp_CorpStreamQ __CLA_RECORD
        {
            get { return (__CLA_QGrp_CorpStreamQ)m_rec; }
        }

        private void __CLA___ClaInit() 
        {
            m_rec = new __CLA_QGrp_CorpStreamQ(null);
        }
        public override void __CLA_CopyFrom(Object grpFrom)
        {
            // grpFrom must be a CorpStreamQ. The base state is copied before the current record's
            // field values.
            CorpStreamQ f = (CorpStreamQ)grpFrom;
            base.__CLA_CopyFrom(grpFrom);
            ((IClaClass)m_rec).__CLA_CopyFrom(f.m_rec);
        }
        public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(System.Type tp)
        {
              return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
        }

        public static string[] __CLA____FldNames;
        public static System.Collections.Hashtable __CLA____FldExtNames;

        [ClassType(EClassType.Group)]
        public class __CLA_QGrp_CorpStreamQ : CGroup, IClaClass, IQRecord
        {
            static __CLA_QGrp_CorpStreamQ()
            {
                // Index positions in this list are the idx values that __CLA___Compare accepts.
                __CLA____FldNames = new string[] { "Label" , "Abbr" , "CorpStreamId" };
                __CLA____FldExtNames = new System.Collections.Hashtable();
                __CLA____FldExtNamesID = new System.Collections.Hashtable();
            }

            public __CLA_QGrp_CorpStreamQ(string pre) : base(pre) 
            {
                __CLA___ClaInit();
            }

            public __CLA_QGrp_CorpStreamQ(string pre, ref uint offset, int sz) : base(pre, ref offset, sz) 
            {
                __CLA___ClaInit();
            }

            public __CLA_QGrp_CorpStreamQ() 
            {
                __CLA___ClaInit();
            }

            public static string[] __CLA____FldNames;
            public static System.Collections.Hashtable __CLA____FldExtNames;

            private void __CLA___ClaInit() 
            {
                // Each string field gets its own ClaString built without a size argument, and the
                // integer starts at 0.
                Label = new ClaString(default(ClaString.EStringKind));
                Abbr = new ClaString(default(ClaString.EStringKind));
                CorpStreamId = 0;
            }
            /// <summary>
            /// Besides the base clone, each ClaString field is given the object returned by its own
            /// Clone. The copy therefore does not hold this record's Label and Abbr instances.
            /// </summary>
            public override CGroup __CLA____Clone()
            {
                __CLA_QGrp_CorpStreamQ f = (__CLA_QGrp_CorpStreamQ)base.__CLA____Clone();
                f.Label = (ClaString)Label.Clone();
                f.Abbr = (ClaString)Abbr.Clone();
                return f;
            }
            [FieldValueType(EFieldValueType.StringPtr)]
            [ClaOffset(1)]
            [ClaGroupOffset(0)]
            [ClaType(EClaType.String)]
            public ClaString Label;
            [FieldValueType(EFieldValueType.StringPtr)]
            [ClaOffset(2)]
            [ClaGroupOffset(0)]
            [ClaType(EClaType.String)]
            public ClaString Abbr;
            [ClaOffset(3)]
            [ClaGroupOffset(0)]
            public int CorpStreamId;
            public static System.Collections.Hashtable __CLA____FldExtNamesID;
            private int __CLA___AuxKey;

            public override void ___CLA_CopyFrom(Object grpFrom)
            {
                __CLA_QGrp_CorpStreamQ f = (__CLA_QGrp_CorpStreamQ)(Object)grpFrom;
                base.___CLA_CopyFrom(grpFrom);
                // AssignString writes the source text into this record's existing ClaString
                // instead of taking the source object. Each record keeps its own string objects
                // after the copy.
                Label.AssignString(f.Label);
                Abbr.AssignString(f.Abbr);
                CorpStreamId = f.CorpStreamId;
            }
            /// <summary>
            /// grp must be a __CLA_QGrp_CorpStreamQ, or the cast throws. The result is negative,
            /// zero or positive.
            /// </summary>
            public int __CLA___Compare(IQRecord grp, int idx)
            {
                __CLA_QGrp_CorpStreamQ f = (__CLA_QGrp_CorpStreamQ)(Object)grp;
                switch (idx)
                {
                    // Strings are compared by their ToString text with String.Compare, which is
                    // culture-sensitive and case-sensitive.
                    case 1: return (String.Compare( Abbr.ToString(), f.Abbr.ToString()));
                    case 0: return (String.Compare( Label.ToString(), f.Label.ToString()));
                    case 2: return (CorpStreamId.CompareTo(f.CorpStreamId));
                    default:
                        // Any idx outside 0 to 2 throws ArgumentOutOfRangeException.
                        throw new System.ArgumentOutOfRangeException();
                }
            }

            /// <summary>
            /// The aux key is only stored here and returned by __CLA___GetAuxKey; this type has no
            /// other use for it.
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
            /// The argument must also be a CGroup. The copy then runs through the inherited
            /// __CLA_CopyFrom.
            /// </summary>
            public void __CLA___CopyFrom(IQRecord grp)
            {
                __CLA_CopyFrom((CGroup)grp);
            }

            /// <summary>
            /// Forwards the interface call to the public __CLA_CopyFrom, so the queue's own copy
            /// reaches the same path.
            /// </summary>
            void IClaClass.__CLA_CopyFrom(Object f)
            {
                __CLA_CopyFrom(f);
            }
        }

        /// <summary>
        /// Wraps the untyped base enumerator so foreach yields __CLA_QGrp_CorpStreamQ records
        /// directly.
        /// </summary>
        public virtual IEnumerator<__CLA_QGrp_CorpStreamQ> GetEnumerator()
        {
            return RTLSupport.GetTypedEnumerator<__CLA_QGrp_CorpStreamQ>(base.GetEnumerator());
        }
    }
}
