/*
 * Defines a queue whose records hold thirteen fields: integer identifiers and codes, four flags,
 * another flag, and one string field. The nested record class sets defaults, clones and copies
 * itself, and compares two records by a zero-based field index. The queue owns one record buffer,
 * m_rec, created in its constructor and exposed in typed form through __CLA_RECORD. Copying a
 * queue runs the base copy and then copies the source queue's record buffer into this one.
 * Enumeration wraps the base enumerator so callers get typed records.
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
    class CashTempQ : CQueue, IClaClass, IEnumerable<CashTempQ.__CLA_QGrp_CashTempQ>
    {
        public static string[] __CLA____FldNames = new string[] {};
        public static Hashtable __CLA____FldExtNames = new Hashtable();

        [ClassType(EClassType.Group)]
        public class __CLA_QGrp_CashTempQ : CGroup, IClaClass, IQRecord 
        {
            /// <summary>
            /// There are thirteen names in declaration order, and each name's position is the idx
            /// used by __CLA___Compare, so 0 is "lseid" and 12 is "AffectEcl".
            /// </summary>
            public static string[] __CLA____FldNames = new string[] {"lseid","CorpProductId","TemplId","formstr","isDisabled","interestType","ConvCurr","sumAcrossCases","AnnualSum","RepProduct","RepStream","Pcode","AffectEcl"};
            public static Hashtable __CLA____FldExtNames = new Hashtable();
            /// <summary>
            /// ClaOffset numbers the fields from 1 to 13, while every ClaGroupOffset here is 0.
            /// </summary>
            [ClaOffset(1), ClaGroupOffset(0)]
            public int lseid;
            [ClaOffset(2), ClaGroupOffset(0)]
            public int CorpProductId;
            [ClaOffset(3), ClaGroupOffset(0)]
            public int TemplId;
            /// <summary>
            /// formstr is the only reference-typed field, so it is the only field that needs
            /// special handling in initialisation, cloning and copying.
            /// </summary>
            [FieldValueType(EFieldValueType.GroupField)]
            [ClaType(EClaType.String)]
            [ClaOffset(4), ClaGroupOffset(0)]
            public ClaString formstr;
            [ClaOffset(5), ClaGroupOffset(0)]
            public bool isDisabled;
            [ClaOffset(6), ClaGroupOffset(0)]
            public int interestType;
            [ClaOffset(7), ClaGroupOffset(0)]
            public bool ConvCurr;
            [ClaOffset(8), ClaGroupOffset(0)]
            public bool sumAcrossCases;
            [ClaOffset(9), ClaGroupOffset(0)]
            public bool AnnualSum;
            [ClaOffset(10), ClaGroupOffset(0)]
            public int RepProduct;
            [ClaOffset(11), ClaGroupOffset(0)]
            public int RepStream;
            [ClaOffset(12), ClaGroupOffset(0)]
            public int Pcode;
            [ClaOffset(13), ClaGroupOffset(0)]
            public bool AffectEcl;
            private int __CLA___AuxKey = 0;

            public static Hashtable __CLA____FldExtNamesID = new Hashtable();
            public __CLA_QGrp_CashTempQ(string pre) : base(pre) {  __CLA___ClaInit(); }
            public __CLA_QGrp_CashTempQ(string pre, ref uint offset, int sz) : base(pre, ref offset, sz) {  __CLA___ClaInit(); }
            public __CLA_QGrp_CashTempQ() { __CLA___ClaInit(); }
            /// <summary>
            /// Every constructor runs this method, so each record starts with zeros, false flags
            /// and a new ClaString of String kind that belongs to that record alone.
            /// </summary>
            private void __CLA___ClaInit() 
            {
                lseid = 0;
                CorpProductId = 0;
                TemplId = 0;
                formstr = new ClaString(ClaString.EStringKind.String);
                isDisabled = false;
                interestType = 0;
                ConvCurr = false;
                sumAcrossCases = false;
                AnnualSum = false;
                RepProduct = 0;
                RepStream = 0;
                Pcode = 0;
                AffectEcl = false;
            }

            /// <summary>
            /// The base clone runs first, and then formstr on the clone is replaced with
            /// formstr.Clone(), so the clone holds that returned object rather than the reference
            /// that was carried over.
            /// </summary>
            public override CGroup __CLA____Clone() 
            {
             __CLA_QGrp_CashTempQ ret = (__CLA_QGrp_CashTempQ)base.__CLA____Clone();
                ret.formstr = (ClaString)formstr.Clone();
                return ret;
            }

            /// <summary>
            /// Value fields are assigned directly. formstr is filled with AssignString, so this
            /// record keeps its own string object and takes the source's text instead of sharing
            /// the source's object.
            /// </summary>
            public override void ___CLA_CopyFrom(object grpFrom) 
            {
                __CLA_QGrp_CashTempQ src = (__CLA_QGrp_CashTempQ)grpFrom;
                base.___CLA_CopyFrom(grpFrom);
                lseid = src.lseid;
                CorpProductId = src.CorpProductId;
                TemplId = src.TemplId;
                formstr.AssignString(src.formstr);
                isDisabled = src.isDisabled;
                interestType = src.interestType;
                ConvCurr = src.ConvCurr;
                sumAcrossCases = src.sumAcrossCases;
                AnnualSum = src.AnnualSum;
                RepProduct = src.RepProduct;
                RepStream = src.RepStream;
                Pcode = src.Pcode;
                AffectEcl = src.AffectEcl;
            }

            /// <summary>
            /// The switch lists its cases out of order, but each idx maps to the field at that
            /// position in __CLA____FldNames. Flags compare with false before true, and formstr
            /// compares by its ToString text using String.CompareTo. An idx of 13 or more, or below
            /// 0, throws ArgumentOutOfRangeException.
            /// </summary>
            public int __CLA___Compare(IQRecord grp, int idx) {
                __CLA_QGrp_CashTempQ r = (__CLA_QGrp_CashTempQ)grp;
                
                int __tp = idx;
            switch (__tp) {
                default:
                    throw new ArgumentOutOfRangeException();
                case 0:
                    return ((IComparable)lseid).CompareTo(r.lseid);
                case 5:
                    return ((IComparable)interestType).CompareTo(r.interestType);
                case 10:
                    return ((IComparable)RepStream).CompareTo(r.RepStream);
                case 12:
                    return ((IComparable)AffectEcl).CompareTo(r.AffectEcl);
                case 9:
                    return ((IComparable)RepProduct).CompareTo(r.RepProduct);
                case 1:
                    return ((IComparable)CorpProductId).CompareTo(r.CorpProductId);
                case 2:
                    return ((IComparable)TemplId).CompareTo(r.TemplId);
                case 3:
                    return formstr.ToString().CompareTo(r.formstr.ToString());
                case 8:
                    return ((IComparable)AnnualSum).CompareTo(r.AnnualSum);
                case 11:
                    return ((IComparable)Pcode).CompareTo(r.Pcode);
                case 6:
                    return ((IComparable)ConvCurr).CompareTo(r.ConvCurr);
                case 7:
                    return ((IComparable)sumAcrossCases).CompareTo(r.sumAcrossCases);
                case 4:
                    return ((IComparable)isDisabled).CompareTo(r.isDisabled);
                }

            }

            /// <summary>
            /// The per-record auxiliary key starts at 0 and is read and written only through these
            /// accessors.
            /// </summary>
            public void __CLA___SetAuxKey(int auxKey){__CLA___AuxKey = auxKey;}
            public int __CLA___GetAuxKey() {return __CLA___AuxKey;}

            public IQRecord __CLA___Clone() { return (IQRecord)__CLA____Clone(); }
            public void __CLA___CopyFrom(IQRecord grp) { base.__CLA_CopyFrom((CGroup)grp); }
            void IClaClass.__CLA_CopyFrom(object f) { base.__CLA_CopyFrom(f); }
        } // __CLA_QGrp_CashTempQ


        public CashTempQ() { __CLA___ClaInit(); }

        public __CLA_QGrp_CashTempQ __CLA_RECORD { get { return (__CLA_QGrp_CashTempQ)m_rec; } }

        private void __CLA___ClaInit() 
        {
            // The record buffer is created with a null prefix; __CLA_RECORD depends on this exact
            // type being stored in m_rec.
            m_rec = new __CLA_QGrp_CashTempQ(null);
        }

        public override void __CLA_CopyFrom(object grpFrom) 
        {
            // The cast throws InvalidCastException if grpFrom is not a CashTempQ; after the base
            // copy, the record buffer contents are copied through IClaClass.
            CashTempQ src = (CashTempQ)grpFrom;
            base.__CLA_CopyFrom(grpFrom);
            ((IClaClass)m_rec).__CLA_CopyFrom(src.m_rec);
        }

        public override  PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp) { return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp); }

        /// <summary>
        /// Wraps the base enumerator so foreach yields typed records. The new modifier hides the
        /// base GetEnumerator, and virtual lets subclasses replace it.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1035:ICollectionImplementationsHaveStronglyTypedMembers", Justification = "UsageBinding")]
        public virtual new IEnumerator<__CLA_QGrp_CashTempQ> GetEnumerator() { return RTLSupport.GetTypedEnumerator<__CLA_QGrp_CashTempQ>(base.GetEnumerator()); }
    }// CashTempQ
}
