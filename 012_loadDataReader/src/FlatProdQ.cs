/*
 * Defines a queue whose records hold caseid and CorpProdId as 64-bit values, a 16-bit NUnit, then
 * a 64-bit DProd. The queue keeps one current record in m_rec, built by its constructor and
 * returned typed by __CLA_RECORD. Store and Retrieve pack that record into a CGroupBuffer at fixed
 * offsets, and Compare orders entries by one field chosen by index. GetEnumerator exposes stored
 * entries as __CLA_QGrp_FlatProdQ records.
 */
#pragma warning disable 0628

using System;

using Clarion;

using Clarion.RTL;

using System.ComponentModel;

using System.Collections.Generic;




namespace loadDataReader
{
    [ClaGroupOffset(0)]
    [ClaGroupSize(31)]
    [ClassType(EClassType.Normal)]
    [NotTypeOnly()]
    internal class FlatProdQ : CQueue, IClaClass, IEnumerable<FlatProdQ.__CLA_QGrp_FlatProdQ>
    {
        /// <summary>
        /// Kept empty; the names that matter are on the nested record type.
        /// </summary>
        public static string[] __CLA____FldNames;
        public static System.Collections.Hashtable __CLA____FldExtNames;

        static FlatProdQ()
        {
            __CLA____FldNames = new string[0];
            __CLA____FldExtNames = new System.Collections.Hashtable();
        }

        public FlatProdQ()
        {
            __CLA___ClaInit();
        }


        private void __CLA___ClaInit()
        {
            // The null prefix is handed to CGroup(string), and the record's own init then sets all
            // four values to zero.
            m_rec = new __CLA_QGrp_FlatProdQ((string)null);
        }

        public __CLA_QGrp_FlatProdQ __CLA_RECORD
        {
            get
            {
                return (__CLA_QGrp_FlatProdQ)m_rec;
            }
        }

        /// <summary>
        /// grpFrom must be a FlatProdQ. Base queue state is copied first, then the current record
        /// through its explicit IClaClass copy.
        /// </summary>
        public override void __CLA_CopyFrom(object grpFrom)
        {

            FlatProdQ _origRef = (FlatProdQ)grpFrom;
            base.__CLA_CopyFrom(grpFrom);
            ((IClaClass)m_rec).__CLA_CopyFrom(_origRef.m_rec);

        }

        public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(System.Type tp)
        {
            return CDataBindingSupport.GenPropertyList(tp);
        }

        /// <summary>
        /// Lets foreach over the queue yield typed records by wrapping the base enumerator.
        /// </summary>
        public new IEnumerator<__CLA_QGrp_FlatProdQ> GetEnumerator()
        {
            return RTLSupport.GetTypedEnumerator<__CLA_QGrp_FlatProdQ>(base.GetEnumerator());
        }


        [ClassType(EClassType.Group)]
        [ClaGroupOffset(0)]
        [ClaGroupSize(13)]
        public class __CLA_QGrp_FlatProdQ : CGroup, IClaClass, IQRecord
        {

            /// <summary>
            /// The order follows ClaOffset 1 to 4 and Compare's indices 0 to 3.
            /// </summary>
            public static string[] __CLA____FldNames = { "caseid", "CorpProdId", "NUnit", "DProd" };
            public static System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();

            [ClaGroupOffset(0)]
            [ClaOffset(1)]

            public long caseid;
            [ClaGroupOffset(0)]
            [ClaOffset(2)]

            public long CorpProdId;
            [ClaGroupOffset(0)]
            [ClaOffset(3)]

            public short NUnit;
            [ClaGroupOffset(0)]
            [ClaOffset(4)]

            public long DProd;

            public static System.Collections.Hashtable __CLA____FldExtNamesID = new System.Collections.Hashtable();

            public __CLA_QGrp_FlatProdQ(string pre) : base(pre)
            {
                __CLA___ClaInit();
            }

            public __CLA_QGrp_FlatProdQ(string pre, ref uint offset, int sz) : base(pre, ref offset, sz)
            {
                __CLA___ClaInit();
            }


            public __CLA_QGrp_FlatProdQ()
            {
                __CLA___ClaInit();
            }


            /// <summary>
            /// Run by every constructor after the base constructor, so new records start at zero.
            /// </summary>
            private void __CLA___ClaInit()
            {
                caseid = 0;
                CorpProdId = 0;
                NUnit = 0;
                DProd = 0;
            }

            /// <summary>
            /// Only value-type fields, so nothing beyond the base clone is copied. The cast assumes
            /// the base returns this type.
            /// </summary>
            public override CGroup __CLA____Clone()
            {
                __CLA_QGrp_FlatProdQ _dest = (__CLA_QGrp_FlatProdQ)(base.__CLA____Clone());
                return _dest;
            }

            /// <summary>
            /// grpFrom must be this record type; its four values are assigned after the base copy.
            /// </summary>
            public override void ___CLA_CopyFrom(object grpFrom)
            {

                __CLA_QGrp_FlatProdQ _origRef = (__CLA_QGrp_FlatProdQ)grpFrom;
                base.___CLA_CopyFrom(grpFrom);
                this.caseid = _origRef.caseid;
                this.CorpProdId = _origRef.CorpProdId;
                this.NUnit = _origRef.NUnit;
                this.DProd = _origRef.DProd;

            }

            /// <summary>
            /// Packs fields in declaration order with no padding. From offset 0, caseid goes at 0,
            /// CorpProdId at 8, NUnit at 16 and DProd at 18, directly after the 2-byte NUnit, and
            /// 26 is returned. Retrieve must match this layout byte for byte.
            /// </summary>
            public int __CLA____Store(CGroupBuffer __buf, int __CLA___offset)
            {
                __buf.SetSystem_Int64(caseid, __CLA___offset);
                __CLA___offset += 8;
                __buf.SetSystem_Int64(CorpProdId, __CLA___offset);
                __CLA___offset += 8;
                __buf.SetSystem_Int16(NUnit, __CLA___offset);
                __CLA___offset += 2;
                __buf.SetSystem_Int64(DProd, __CLA___offset);
                __CLA___offset += 8;
                return __CLA___offset;
            }
            /// <summary>
            /// Reads in the same order and widths as __CLA____Store, including DProd at offset 18.
            /// It raises OnPropertyChanged once, after all fields are loaded.
            /// </summary>
            public int __CLA____Retrieve(CGroupBuffer __buf, int __CLA___offset)
            {
                __buf.GetSystem_Int64(ref caseid, __CLA___offset);
                __CLA___offset += 8;
                __buf.GetSystem_Int64(ref CorpProdId, __CLA___offset);
                __CLA___offset += 8;
                __buf.GetSystem_Int16(ref NUnit, __CLA___offset);
                __CLA___offset += 2;
                __buf.GetSystem_Int64(ref DProd, __CLA___offset);
                __CLA___offset += 8;

                                OnPropertyChanged();
                return __CLA___offset;
            }

            /// <summary>
            /// 8+8+2+8 = 26, the byte count written by Store; update it together with Store and
            /// Retrieve.
            /// </summary>
            public override int __CLA___GetSize()
            {
                int __CLA___LEN = 0;
                __CLA___LEN += 8;
                __CLA___LEN += 8;
                __CLA___LEN += 2;
                __CLA___LEN += 8;
                return __CLA___LEN;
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
            /// idx 0 to 3 maps to caseid, CorpProdId, NUnit and DProd in declaration order; any
            /// other value throws ArgumentOutOfRangeException, and a grp of another type fails the
            /// cast.
            /// </summary>
            public int __CLA___Compare(IQRecord grp, int idx)
            {
                __CLA_QGrp_FlatProdQ _origRef = (__CLA_QGrp_FlatProdQ)grp;
                switch (idx)
                {
                    default:
                        throw new ArgumentOutOfRangeException();
                    case 0: return caseid.CompareTo(_origRef.caseid);
                    case 1: return CorpProdId.CompareTo(_origRef.CorpProdId);
                    case 2: return NUnit.CompareTo(_origRef.NUnit);
                    case 3: return DProd.CompareTo(_origRef.DProd);
                }
            }


            /// <summary>
            /// Held and returned as given; nothing in this class reads it.
            /// </summary>
            private int __CLA___AuxKey;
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
                          return (IQRecord)this.__CLA____Clone();
                        }

                        /// <summary>
                        /// Forwards to the base class's __CLA_CopyFrom, not to the ___CLA_CopyFrom
                        /// override declared above.
                        /// </summary>
                        public void __CLA___CopyFrom(IQRecord grp)
                        {
                          base.__CLA_CopyFrom(grp);
                        }

                        void IClaClass.__CLA_CopyFrom(object f)
                        {

                          base.__CLA_CopyFrom(f);
                        }

          }



    }



}

#pragma warning restore 0628
