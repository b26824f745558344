/*
 * Holds a queue of records with two strings, Name and TypeStr, and three long integers: ID, Type
 * and UseCount. The queue keeps one current record in m_rec, reached with its own type through
 * __CLA_RECORD and copied through IClaClass. The inner group type zeroes, clones, copies and
 * compares those five fields. The record matches GlobStatVarQ's except that it has no Value field,
 * so compare indices from 2 on name different fields than they do there.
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
    internal class PrjStatVarQ : CQueue, IEnumerable<PrjStatVarQ.__CLA_QGrp_PrjStatVarQ>
    {
        static PrjStatVarQ()
        {
            __CLA____FldNames = new string[0];
            __CLA____FldExtNames = new System.Collections.Hashtable();
        }

        public PrjStatVarQ()
        {
            __CLA___ClaInit();
        }

        /// <summary>
        /// The cast holds because __CLA___ClaInit stores a __CLA_QGrp_PrjStatVarQ in m_rec.
        /// Anything else there would throw InvalidCastException.
        /// </summary>
        public __CLA_QGrp_PrjStatVarQ __CLA_RECORD
        {
            get { return (__CLA_QGrp_PrjStatVarQ)m_rec; }
        }

        private void __CLA___ClaInit() 
        {
            m_rec = new __CLA_QGrp_PrjStatVarQ(null);
        }
        public override void __CLA_CopyFrom(Object grpFrom)
        {
            // grpFrom must be a PrjStatVarQ. The base state is copied before the current record's
            // field values.
            PrjStatVarQ f = (PrjStatVarQ)grpFrom;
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
        public class __CLA_QGrp_PrjStatVarQ : CGroup, IClaClass, IQRecord
        {
            static __CLA_QGrp_PrjStatVarQ()
            {
                // Positions here are the idx values for __CLA___Compare. Index 2 is ID, whereas
                // index 2 is Value in GlobStatVarQ, so code shared between the two must not reuse
                // indices from 2 upward.
                __CLA____FldNames = new string[] { "Name" , "TypeStr" , "ID" , "Type" , "UseCount" };
                __CLA____FldExtNames = new System.Collections.Hashtable();
                __CLA____FldExtNamesID = new System.Collections.Hashtable();
            }

            public __CLA_QGrp_PrjStatVarQ(string pre) : base(pre) 
            {
                __CLA___ClaInit();
            }

            public __CLA_QGrp_PrjStatVarQ(string pre, ref uint offset, int sz) : base(pre, ref offset, sz) 
            {
                __CLA___ClaInit();
            }

            public __CLA_QGrp_PrjStatVarQ() 
            {
                __CLA___ClaInit();
            }

            public static string[] __CLA____FldNames;
            public static System.Collections.Hashtable __CLA____FldExtNames;

            private void __CLA___ClaInit() 
            {
                Name = new ClaString(default(ClaString.EStringKind));
                // TypeStr is built with a size argument of 4, while Name uses the constructor
                // without one.
                TypeStr = new ClaString(4, default(ClaString.EStringKind));
                ID = 0;
                Type = 0;
                UseCount = 0;
            }
            /// <summary>
            /// Each ClaString field is given the object returned by its own Clone, so the copy does
            /// not hold this record's string instances. The long fields come from the base clone.
            /// </summary>
            public override CGroup __CLA____Clone()
            {
                __CLA_QGrp_PrjStatVarQ f = (__CLA_QGrp_PrjStatVarQ)base.__CLA____Clone();
                f.Name = (ClaString)Name.Clone();
                f.TypeStr = (ClaString)TypeStr.Clone();
                return f;
            }
            [ClaOffset(1)]
            [ClaGroupOffset(0)]
            [ClaType(EClaType.String)]
            [FieldValueType(EFieldValueType.StringPtr)]
            public ClaString Name;
            [ClaOffset(2)]
            [ClaGroupOffset(0)]
            [ClaType(EClaType.String)]
            [FieldValueType(EFieldValueType.StringPtr)]
            public ClaString TypeStr;
            [ClaOffset(3)]
            [ClaGroupOffset(0)]
            public long ID;
            [ClaOffset(4)]
            [ClaGroupOffset(0)]
            public long Type;
            [ClaOffset(5)]
            [ClaGroupOffset(0)]
            public long UseCount;
            public static System.Collections.Hashtable __CLA____FldExtNamesID;
            private int __CLA___AuxKey;

            public override void ___CLA_CopyFrom(Object grpFrom)
            {
                __CLA_QGrp_PrjStatVarQ f = (__CLA_QGrp_PrjStatVarQ)(Object)grpFrom;
                base.___CLA_CopyFrom(grpFrom);
                // AssignString copies text into this record's existing ClaString objects rather
                // than taking the source's, so the records stay separate.
                Name.AssignString(f.Name);
                TypeStr.AssignString(f.TypeStr);
                ID = f.ID;
                Type = f.Type;
                UseCount = f.UseCount;
            }
            /// <summary>
            /// grp must be a __CLA_QGrp_PrjStatVarQ, or the cast throws. The cases are listed out
            /// of order, but each idx maps to the name-list position; for example, 4 compares
            /// UseCount.
            /// </summary>
            public int __CLA___Compare(IQRecord grp, int idx)
            {
                __CLA_QGrp_PrjStatVarQ f = (__CLA_QGrp_PrjStatVarQ)(Object)grp;
                switch (idx)
                {
                    // String fields compare by ToString text with String.Compare, which is
                    // culture-sensitive and case-sensitive.
                    case 1: return (String.Compare( TypeStr.ToString(), f.TypeStr.ToString()));
                    case 4: return (UseCount.CompareTo(f.UseCount));
                    case 3: return (Type.CompareTo(f.Type));
                    case 2: return (ID.CompareTo(f.ID));
                    case 0: return (String.Compare( Name.ToString(), f.Name.ToString()));
                    default:
                        // Any idx outside 0 to 4 throws ArgumentOutOfRangeException. In
                        // particular, 5 is rejected here even though GlobStatVarQ accepts it.
                        throw new System.ArgumentOutOfRangeException();
                }
            }

            /// <summary>
            /// The aux key is only stored here and returned by __CLA___GetAuxKey; nothing else in
            /// this type reads it.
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
            /// The argument must also be a CGroup. The copy runs through the inherited
            /// __CLA_CopyFrom.
            /// </summary>
            public void __CLA___CopyFrom(IQRecord grp)
            {
                __CLA_CopyFrom((CGroup)grp);
            }

            /// <summary>
            /// Forwards the interface call to the public __CLA_CopyFrom, giving IClaClass callers
            /// the same copy path.
            /// </summary>
            void IClaClass.__CLA_CopyFrom(Object f)
            {
                __CLA_CopyFrom(f);
            }
        }

        /// <summary>
        /// Wraps the untyped base enumerator so foreach over the queue yields
        /// __CLA_QGrp_PrjStatVarQ records without casts.
        /// </summary>
        public virtual IEnumerator<__CLA_QGrp_PrjStatVarQ> GetEnumerator()
        {
            return RTLSupport.GetTypedEnumerator<__CLA_QGrp_PrjStatVarQ>(base.GetEnumerator());
        }
    }
}
