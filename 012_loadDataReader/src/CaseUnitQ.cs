/*
 * Defines a queue of records, each holding three 64-bit ids (caseid, CorpProdId, PCode) and two
 * 16-bit values (NUnit, DUnit), built on the Clarion runtime's CQueue and CGroup. The queue keeps
 * one current record in m_rec, which its constructor creates and __CLA_RECORD exposes as the typed
 * record. Callers fill that record, and Store and Retrieve move it to and from a CGroupBuffer at
 * fixed byte offsets. Compare lets entries be ordered by any one field chosen by index, and
 * GetEnumerator yields stored entries as typed records.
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
    [ClaGroupSize(33)]
    [ClassType(EClassType.Normal)]
    [NotTypeOnly()]
    internal class CaseUnitQ : CQueue, IClaClass, IEnumerable<CaseUnitQ.__CLA_QGrp_CaseUnitQ>
    {
        /// <summary>
        /// Left empty at queue level; the per-field names are kept on the nested record type.
        /// </summary>
        public static string[] __CLA____FldNames;
        public static System.Collections.Hashtable __CLA____FldExtNames;

        static CaseUnitQ()
        {
            __CLA____FldNames = new string[0];
            __CLA____FldExtNames = new System.Collections.Hashtable();
        }

        /// <summary>
        /// Builds the record buffer right away, so __CLA_RECORD returns a record as soon as the
        /// queue exists.
        /// </summary>
        public CaseUnitQ()
        {
            __CLA___ClaInit();
        }


        private void __CLA___ClaInit()
        {
            // The null prefix goes straight to the CGroup(string) constructor, and the record's
            // own init sets all five fields to zero.
            m_rec = new __CLA_QGrp_CaseUnitQ((string)null);
        }

        public __CLA_QGrp_CaseUnitQ __CLA_RECORD
        {
            get
            {
                return (__CLA_QGrp_CaseUnitQ)m_rec;
            }
        }

        /// <summary>
        /// grpFrom must be a CaseUnitQ or the cast throws InvalidCastException; base queue state is
        /// copied first, then the current record through the record's explicit IClaClass copy.
        /// </summary>
        public override void __CLA_CopyFrom(object grpFrom)
        {

            CaseUnitQ _origRef = (CaseUnitQ)grpFrom;
            base.__CLA_CopyFrom(grpFrom);
            ((IClaClass)m_rec).__CLA_CopyFrom(_origRef.m_rec);

        }

        public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(System.Type tp)
        {
            return CDataBindingSupport.GenPropertyList(tp);
        }

        /// <summary>
        /// Hides the untyped base enumerator so foreach over the queue yields __CLA_QGrp_CaseUnitQ
        /// records; it wraps base.GetEnumerator() and does not walk entries itself.
        /// </summary>
        public new IEnumerator<__CLA_QGrp_CaseUnitQ> GetEnumerator()
        {
            return RTLSupport.GetTypedEnumerator<__CLA_QGrp_CaseUnitQ>(base.GetEnumerator());
        }


        [ClassType(EClassType.Group)]
        [ClaGroupOffset(0)]
        [ClaGroupSize(15)]
        public class __CLA_QGrp_CaseUnitQ : CGroup, IClaClass, IQRecord
        {

            /// <summary>
            /// The order matches ClaOffset 1 to 5 and Compare's indices 0 to 4.
            /// </summary>
            public static string[] __CLA____FldNames = { "caseid", "CorpProdId", "PCode", "NUnit", "DUnit" };
            public static System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();

            [ClaGroupOffset(0)]
            [ClaOffset(1)]

            public long caseid;
            [ClaGroupOffset(0)]
            [ClaOffset(2)]

            public long CorpProdId;
            [ClaGroupOffset(0)]
            [ClaOffset(3)]

            public long PCode;
            [ClaGroupOffset(0)]
            [ClaOffset(4)]

            public short NUnit;
            [ClaGroupOffset(0)]
            [ClaOffset(5)]

            public short DUnit;

            public static System.Collections.Hashtable __CLA____FldExtNamesID = new System.Collections.Hashtable();

            public __CLA_QGrp_CaseUnitQ(string pre) : base(pre)
            {
                __CLA___ClaInit();
            }

            public __CLA_QGrp_CaseUnitQ(string pre, ref uint offset, int sz) : base(pre, ref offset, sz)
            {
                __CLA___ClaInit();
            }


            public __CLA_QGrp_CaseUnitQ()
            {
                __CLA___ClaInit();
            }


            /// <summary>
            /// Shared by all three constructors and run after the base constructor, so every new
            /// record starts with all values zero.
            /// </summary>
            private void __CLA___ClaInit()
            {
                caseid = 0;
                CorpProdId = 0;
                PCode = 0;
                NUnit = 0;
                DUnit = 0;
            }

            /// <summary>
            /// All fields are value types, so only the base clone is needed. The cast assumes the
            /// base returns an instance of this type.
            /// </summary>
            public override CGroup __CLA____Clone()
            {
                __CLA_QGrp_CaseUnitQ _dest = (__CLA_QGrp_CaseUnitQ)(base.__CLA____Clone());
                return _dest;
            }

            public override void ___CLA_CopyFrom(object grpFrom)
            {

                __CLA_QGrp_CaseUnitQ _origRef = (__CLA_QGrp_CaseUnitQ)grpFrom;
                base.___CLA_CopyFrom(grpFrom);
                this.caseid = _origRef.caseid;
                this.CorpProdId = _origRef.CorpProdId;
                this.PCode = _origRef.PCode;
                this.NUnit = _origRef.NUnit;
                this.DUnit = _origRef.DUnit;

            }

            /// <summary>
            /// Writes the fields in declaration order at fixed widths and returns the offset just
            /// past them. From offset 0, caseid goes at 0, CorpProdId at 8, PCode at 16, NUnit at
            /// 24 and DUnit at 26, and 28 is returned. Retrieve must use the same order and widths,
            /// or values land in the wrong fields.
            /// </summary>
            public int __CLA____Store(CGroupBuffer __buf, int __CLA___offset)
            {
                __buf.SetSystem_Int64(caseid, __CLA___offset);
                __CLA___offset += 8;
                __buf.SetSystem_Int64(CorpProdId, __CLA___offset);
                __CLA___offset += 8;
                __buf.SetSystem_Int64(PCode, __CLA___offset);
                __CLA___offset += 8;
                __buf.SetSystem_Int16(NUnit, __CLA___offset);
                __CLA___offset += 2;
                __buf.SetSystem_Int16(DUnit, __CLA___offset);
                __CLA___offset += 2;
                return __CLA___offset;
            }
            /// <summary>
            /// Mirrors __CLA____Store with the same order and widths. It raises OnPropertyChanged
            /// once, after all five fields are read, so listeners see a complete record.
            /// </summary>
            public int __CLA____Retrieve(CGroupBuffer __buf, int __CLA___offset)
            {
                __buf.GetSystem_Int64(ref caseid, __CLA___offset);
                __CLA___offset += 8;
                __buf.GetSystem_Int64(ref CorpProdId, __CLA___offset);
                __CLA___offset += 8;
                __buf.GetSystem_Int64(ref PCode, __CLA___offset);
                __CLA___offset += 8;
                __buf.GetSystem_Int16(ref NUnit, __CLA___offset);
                __CLA___offset += 2;
                __buf.GetSystem_Int16(ref DUnit, __CLA___offset);
                __CLA___offset += 2;

                                OnPropertyChanged();
                return __CLA___offset;
            }

            /// <summary>
            /// The sum of the widths used by Store, 8+8+8+2+2 = 28. Keep it in step with Store and
            /// Retrieve whenever a field is added or resized.
            /// </summary>
            public override int __CLA___GetSize()
            {
                int __CLA___LEN = 0;
                __CLA___LEN += 8;
                __CLA___LEN += 8;
                __CLA___LEN += 8;
                __CLA___LEN += 2;
                __CLA___LEN += 2;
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
            /// idx selects a field by its zero-based position in __CLA____FldNames, from 0 for
            /// caseid to 4 for DUnit; the order of the cases does not matter. Any other idx throws
            /// ArgumentOutOfRangeException, and a grp of another type fails the cast.
            /// </summary>
            public int __CLA___Compare(IQRecord grp, int idx)
            {
                __CLA_QGrp_CaseUnitQ _origRef = (__CLA_QGrp_CaseUnitQ)grp;
                switch (idx)
                {
                    default:
                        throw new ArgumentOutOfRangeException();
                    case 4: return DUnit.CompareTo(_origRef.DUnit);
                    case 2: return PCode.CompareTo(_origRef.PCode);
                    case 0: return caseid.CompareTo(_origRef.caseid);
                    case 3: return NUnit.CompareTo(_origRef.NUnit);
                    case 1: return CorpProdId.CompareTo(_origRef.CorpProdId);
                }
            }


            /// <summary>
            /// Stored and returned unchanged; nothing else in this class reads it.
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
                        /// Calls the base class's __CLA_CopyFrom. The override above is the
                        /// differently named ___CLA_CopyFrom, with three underscores.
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
