/*
 * Holds a queue of records named by two strings, Name and TypeStr, that carry a double Value and
 * three long integers: ID, Type and UseCount. The queue keeps one current record in m_rec, reached
 * with its own type through __CLA_RECORD. The inner group type zeroes, clones, copies and compares
 * those six fields. Its ClaString fields are replaced by clones when cloning, and filled by value
 * when copying. Compare indices 0 to 5 follow the field-name order.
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
    internal class GlobStatVarQ : CQueue, IEnumerable<GlobStatVarQ.__CLA_QGrp_GlobStatVarQ>
    {
        static GlobStatVarQ()
        {
            __CLA____FldNames = new string[0];
            __CLA____FldExtNames = new System.Collections.Hashtable();
        }

        public GlobStatVarQ()
        {
            __CLA___ClaInit();
        }

        /// <summary>
        /// The cast holds because __CLA___ClaInit stores a __CLA_QGrp_GlobStatVarQ in m_rec. Any
        /// other object there would throw InvalidCastException.
        /// </summary>
        public __CLA_QGrp_GlobStatVarQ __CLA_RECORD
        {
            get { return (__CLA_QGrp_GlobStatVarQ)m_rec; }
        }

        private void __CLA___ClaInit() 
        {
            m_rec = new __CLA_QGrp_GlobStatVarQ(null);
        }
        public override void __CLA_CopyFrom(Object grpFrom)
        {
            // grpFrom must be a GlobStatVarQ. The base state is copied first, then the current
            // record's values through IClaClass.
            GlobStatVarQ f = (GlobStatVarQ)grpFrom;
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
        public class __CLA_QGrp_GlobStatVarQ : CGroup, IClaClass, IQRecord
        {
            static __CLA_QGrp_GlobStatVarQ()
            {
                // Positions in this list are the idx values that __CLA___Compare takes; for
                // example, 2 is Value and 3 is ID.
                __CLA____FldNames = new string[] { "Name" , "TypeStr" , "Value" , "ID" , "Type" , "UseCount" };
                __CLA____FldExtNames = new System.Collections.Hashtable();
                __CLA____FldExtNamesID = new System.Collections.Hashtable();
            }

            public __CLA_QGrp_GlobStatVarQ(string pre) : base(pre) 
            {
                __CLA___ClaInit();
            }

            public __CLA_QGrp_GlobStatVarQ(string pre, ref uint offset, int sz) : base(pre, ref offset, sz) 
            {
                __CLA___ClaInit();
            }

            public __CLA_QGrp_GlobStatVarQ() 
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
                Value = 0;
                ID = 0;
                Type = 0;
                UseCount = 0;
            }
            /// <summary>
            /// The two ClaString fields are given the objects returned by their own Clone, so the
            /// copy does not hold this record's string instances. The numeric fields come from the
            /// base clone.
            /// </summary>
            public override CGroup __CLA____Clone()
            {
                __CLA_QGrp_GlobStatVarQ f = (__CLA_QGrp_GlobStatVarQ)base.__CLA____Clone();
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
            /// <summary>
            /// Value is the only double in this record; ID, Type and UseCount below are 64-bit
            /// integers.
            /// </summary>
            [ClaOffset(3)]
            [ClaGroupOffset(0)]
            public double Value;
            [ClaOffset(4)]
            [ClaGroupOffset(0)]
            public long ID;
            [ClaOffset(5)]
            [ClaGroupOffset(0)]
            public long Type;
            [ClaOffset(6)]
            [ClaGroupOffset(0)]
            public long UseCount;
            public static System.Collections.Hashtable __CLA____FldExtNamesID;
            private int __CLA___AuxKey;

            public override void ___CLA_CopyFrom(Object grpFrom)
            {
                __CLA_QGrp_GlobStatVarQ f = (__CLA_QGrp_GlobStatVarQ)(Object)grpFrom;
                base.___CLA_CopyFrom(grpFrom);
                // AssignString copies the text into this record's existing ClaString objects. Each
                // record keeps its own instances, while the number fields are assigned directly.
                Name.AssignString(f.Name);
                TypeStr.AssignString(f.TypeStr);
                Value = f.Value;
                ID = f.ID;
                Type = f.Type;
                UseCount = f.UseCount;
            }
            /// <summary>
            /// grp must be a __CLA_QGrp_GlobStatVarQ, or the cast throws. The result is negative,
            /// zero or positive for the field chosen by idx.
            /// </summary>
            public int __CLA___Compare(IQRecord grp, int idx)
            {
                __CLA_QGrp_GlobStatVarQ f = (__CLA_QGrp_GlobStatVarQ)(Object)grp;
                switch (idx)
                {
                    // String fields are compared by ToString text with String.Compare, which is
                    // culture-sensitive and case-sensitive.
                    case 0: return (String.Compare( Name.ToString(), f.Name.ToString()));
                    case 3: return (ID.CompareTo(f.ID));
                    case 5: return (UseCount.CompareTo(f.UseCount));
                    // Double comparison ranks NaN below every number and equal to another NaN, so
                    // NaN values sort first.
                    case 2: return (Value.CompareTo(f.Value));
                    case 1: return (String.Compare( TypeStr.ToString(), f.TypeStr.ToString()));
                    case 4: return (Type.CompareTo(f.Type));
                    default:
                        // Any idx outside 0 to 5 throws ArgumentOutOfRangeException.
                        throw new System.ArgumentOutOfRangeException();
                }
            }

            /// <summary>
            /// The aux key is only stored here and returned by __CLA___GetAuxKey; nothing else in
            /// this type uses it.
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
            /// Forwards the interface call to the public __CLA_CopyFrom, so copies made through
            /// IClaClass take the same path.
            /// </summary>
            void IClaClass.__CLA_CopyFrom(Object f)
            {
                __CLA_CopyFrom(f);
            }
        }

        /// <summary>
        /// Wraps the untyped base enumerator so foreach yields __CLA_QGrp_GlobStatVarQ records
        /// directly.
        /// </summary>
        public virtual IEnumerator<__CLA_QGrp_GlobStatVarQ> GetEnumerator()
        {
            return RTLSupport.GetTypedEnumerator<__CLA_QGrp_GlobStatVarQ>(base.GetEnumerator());
        }
    }
}
