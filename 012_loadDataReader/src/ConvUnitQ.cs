/*
 * Defines a queue of records made of four 64-bit ids (cvtid, convid, CorpProdId, PCode) and two
 * 16-bit values, NUnit and DUnit. The queue holds one current record in m_rec, created at
 * construction and exposed as __CLA_RECORD. Callers set its fields, Store writes it into a
 * CGroupBuffer and Retrieve reads it back, both at fixed offsets. Compare picks a field by index
 * for ordering, and GetEnumerator returns stored entries typed as __CLA_QGrp_ConvUnitQ.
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
    [ClaGroupSize(36)]
    [ClassType(EClassType.Normal)]
    [NotTypeOnly()]
    internal class ConvUnitQ : CQueue, IClaClass, IEnumerable<ConvUnitQ.__CLA_QGrp_ConvUnitQ>
    {
        /// <summary>
        /// Empty at queue level; the field names are kept on the nested record type.
        /// </summary>
        public static string[] __CLA____FldNames;
        public static System.Collections.Hashtable __CLA____FldExtNames;

        static ConvUnitQ()
        {
            __CLA____FldNames = new string[0];
            __CLA____FldExtNames = new System.Collections.Hashtable();
        }

        public ConvUnitQ()
        {
            __CLA___ClaInit();
        }


        private void __CLA___ClaInit()
        {
            // Passes a null prefix to the record; the record's own init zeroes all six fields.
            m_rec = new __CLA_QGrp_ConvUnitQ((string)null);
        }

        public __CLA_QGrp_ConvUnitQ __CLA_RECORD
        {
            get
            {
                return (__CLA_QGrp_ConvUnitQ)m_rec;
            }
        }

        /// <summary>
        /// grpFrom must be a ConvUnitQ or the cast throws. The base queue state is copied before
        /// the current record.
        /// </summary>
        public override void __CLA_CopyFrom(object grpFrom)
        {

            ConvUnitQ _origRef = (ConvUnitQ)grpFrom;
            base.__CLA_CopyFrom(grpFrom);
            ((IClaClass)m_rec).__CLA_CopyFrom(_origRef.m_rec);

        }

        public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(System.Type tp)
        {
            return CDataBindingSupport.GenPropertyList(tp);
        }

        /// <summary>
        /// Hides the untyped base enumerator so foreach yields typed records, wrapping
        /// base.GetEnumerator() through RTLSupport.
        /// </summary>
        public new IEnumerator<__CLA_QGrp_ConvUnitQ> GetEnumerator()
        {
            return RTLSupport.GetTypedEnumerator<__CLA_QGrp_ConvUnitQ>(base.GetEnumerator());
        }


        [ClassType(EClassType.Group)]
        [ClaGroupOffset(0)]
        [ClaGroupSize(36)]
        public class __CLA_QGrp_ConvUnitQ : CGroup, IClaClass, IQRecord
        {

            /// <summary>
            /// Listed in ClaOffset order 1 to 6, which is also Compare's index order 0 to 5.
            /// </summary>
            public static string[] __CLA____FldNames = { "cvtid", "convid", "CorpProdId", "PCode", "NUnit", "DUnit" };
            public static System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();

            [ClaGroupOffset(0)]
            [ClaOffset(1)]

            public long cvtid;
            [ClaGroupOffset(0)]
            [ClaOffset(2)]

            public long convid;
            [ClaGroupOffset(0)]
            [ClaOffset(3)]

            public long CorpProdId;
            [ClaGroupOffset(0)]
            [ClaOffset(4)]

            public long PCode;
            [ClaGroupOffset(0)]
            [ClaOffset(5)]

            public short NUnit;
            [ClaGroupOffset(0)]
            [ClaOffset(6)]

            public short DUnit;

            public static System.Collections.Hashtable __CLA____FldExtNamesID = new System.Collections.Hashtable();

            public __CLA_QGrp_ConvUnitQ(string pre) : base(pre)
            {
                __CLA___ClaInit();
            }

            public __CLA_QGrp_ConvUnitQ(string pre, ref uint offset, int sz) : base(pre, ref offset, sz)
            {
                __CLA___ClaInit();
            }


            public __CLA_QGrp_ConvUnitQ()
            {
                __CLA___ClaInit();
            }


            /// <summary>
            /// Called from every constructor after the base constructor, so a new record starts
            /// with all six values at zero.
            /// </summary>
            private void __CLA___ClaInit()
            {
                cvtid = 0;
                convid = 0;
                CorpProdId = 0;
                PCode = 0;
                NUnit = 0;
                DUnit = 0;
            }

            /// <summary>
            /// No reference-typed fields, so the base clone is all that is needed. The cast assumes
            /// the base returns this type.
            /// </summary>
            public override CGroup __CLA____Clone()
            {
                __CLA_QGrp_ConvUnitQ _dest = (__CLA_QGrp_ConvUnitQ)(base.__CLA____Clone());
                return _dest;
            }

            /// <summary>
            /// grpFrom must be this record type. The six values are assigned after the base copy
            /// step.
            /// </summary>
            public override void ___CLA_CopyFrom(object grpFrom)
            {

                __CLA_QGrp_ConvUnitQ _origRef = (__CLA_QGrp_ConvUnitQ)grpFrom;
                base.___CLA_CopyFrom(grpFrom);
                this.cvtid = _origRef.cvtid;
                this.convid = _origRef.convid;
                this.CorpProdId = _origRef.CorpProdId;
                this.PCode = _origRef.PCode;
                this.NUnit = _origRef.NUnit;
                this.DUnit = _origRef.DUnit;

            }

            /// <summary>
            /// Writes the fields in declaration order and returns the next free offset. From offset
            /// 0, cvtid goes at 0, convid at 8, CorpProdId at 16, PCode at 24, NUnit at 32 and
            /// DUnit at 34, and 36 is returned. Retrieve depends on this exact order and these
            /// widths.
            /// </summary>
            public int __CLA____Store(CGroupBuffer __buf, int __CLA___offset)
            {
                __buf.SetSystem_Int64(cvtid, __CLA___offset);
                __CLA___offset += 8;
                __buf.SetSystem_Int64(convid, __CLA___offset);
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
            /// Reads back in the same order and widths as __CLA____Store. It raises
            /// OnPropertyChanged once, after all six fields are set, so bound views never see a
            /// half-read record.
            /// </summary>
            public int __CLA____Retrieve(CGroupBuffer __buf, int __CLA___offset)
            {
                __buf.GetSystem_Int64(ref cvtid, __CLA___offset);
                __CLA___offset += 8;
                __buf.GetSystem_Int64(ref convid, __CLA___offset);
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
            /// 8+8+8+8+2+2 = 36, the same figure as the ClaGroupSize(36) on this type; change all
            /// three methods together if the layout changes.
            /// </summary>
            public override int __CLA___GetSize()
            {
                int __CLA___LEN = 0;
                __CLA___LEN += 8;
                __CLA___LEN += 8;
                __CLA___LEN += 8;
                __CLA___LEN += 8;
                __CLA___LEN += 2;
                __CLA___LEN += 2;
                return __CLA___LEN;
            }
            /// <summary>
            /// Always starts at offset 0 of the buffer and discards the end offset that
            /// __CLA____Store returns.
            /// </summary>
            public override void __CLA___Store(CGroupBuffer __buf)
            {
                __CLA____Store(__buf, 0);
            }

            public override void __CLA___Retrieve(CGroupBuffer __buf)
            {
                __CLA____Retrieve(__buf, 0);
            }


            /// <summary>
            /// idx is the zero-based field position, from 0 for cvtid to 5 for DUnit, whatever
            /// order the cases are written in. Other values throw ArgumentOutOfRangeException.
            /// </summary>
            public int __CLA___Compare(IQRecord grp, int idx)
            {
                __CLA_QGrp_ConvUnitQ _origRef = (__CLA_QGrp_ConvUnitQ)grp;
                switch (idx)
                {
                    default:
                        throw new ArgumentOutOfRangeException();
                    case 3: return PCode.CompareTo(_origRef.PCode);
                    case 1: return convid.CompareTo(_origRef.convid);
                    case 2: return CorpProdId.CompareTo(_origRef.CorpProdId);
                    case 4: return NUnit.CompareTo(_origRef.NUnit);
                    case 5: return DUnit.CompareTo(_origRef.DUnit);
                    case 0: return cvtid.CompareTo(_origRef.cvtid);
                }
            }


            /// <summary>
            /// Set and read back unchanged; this class gives it no meaning of its own.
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
                        /// Goes to the base class's __CLA_CopyFrom and not to the ___CLA_CopyFrom
                        /// override above.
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
