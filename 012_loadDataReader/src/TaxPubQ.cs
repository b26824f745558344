/*
 * Defines a queue type with the same record shape as a cash-template queue: an int
 * ModelCashTemplateId, a double val and an int statid. TaxPubQ extends CQueue and keeps one
 * current record in m_rec, created in the constructor and returned typed by __CLA_RECORD;
 * enumeration yields that record type. The nested class packs the three fields into 16 bytes of a
 * CGroupBuffer at offsets 0, 4 and 12, reads them back in the same order, and compares two records
 * on one field chosen by a zero-based index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Clarion;
using Clarion.RTL;
namespace loadDataReader
{
    /// <summary>
    /// Group size 0x10 is 16 bytes: 4 + 8 + 4 for the record's three fields.
    /// </summary>
    [ClaGroupSize(0x10), ClassType(EClassType.Queue), NotTypeOnly(), ClaGroupOffset(0)]
    internal class TaxPubQ : CQueue, IClaClass, IEnumerable<TaxPubQ.__CLA_QGrp_TaxPubQ>, IEnumerable
    {
        /// <summary>
        /// Left empty at queue level; the record class lists the field names.
        /// </summary>
        public static string[] __CLA____FldNames;
        public static Hashtable __CLA____FldExtNames;

        static TaxPubQ()
        {
            __CLA____FldNames = new string[0];
            __CLA____FldExtNames = new Hashtable();
        }

        /// <summary>
        /// The record exists from construction on, so __CLA_RECORD can be read at any point after
        /// the queue exists.
        /// </summary>
        public TaxPubQ()
        {
            this.__CLA___ClaInit();
        }

        /// <summary>
        /// The cast relies on ClaInit having stored a __CLA_QGrp_TaxPubQ in m_rec.
        /// </summary>
        public TaxPubQ.__CLA_QGrp_TaxPubQ __CLA_RECORD
        {
            get
            {
                return (TaxPubQ.__CLA_QGrp_TaxPubQ) this.m_rec;
            }
        }

        private void __CLA___ClaInit()
        {
            this.m_rec = new TaxPubQ.__CLA_QGrp_TaxPubQ(null);
        }

        public override void __CLA_CopyFrom(object grpFrom)
        {
            // Casting first makes a wrong source type throw before the base copy; the record
            // contents are then copied through the IClaClass interface.
            TaxPubQ q = (TaxPubQ) grpFrom;
            base.__CLA_CopyFrom(grpFrom);
            ((IClaClass) this.m_rec).__CLA_CopyFrom(q.m_rec);
        }

        public override PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp)
        {
            return CDataBindingSupport.GenPropertyList(tp);
        }

        /// <summary>
        /// Wrapping the base enumerator with RTLSupport.GetTypedEnumerator lets foreach give
        /// __CLA_QGrp_TaxPubQ items directly.
        /// </summary>
        public new virtual IEnumerator<TaxPubQ.__CLA_QGrp_TaxPubQ> GetEnumerator()
        {
            return RTLSupport.GetTypedEnumerator<TaxPubQ.__CLA_QGrp_TaxPubQ>(base.GetEnumerator());
        }

        /// <summary>
        /// No padding: the double sits at byte 4 and statid at byte 12, for 16 bytes in all.
        /// </summary>
        [ClaGroupSize(0x10), ClassType(EClassType.Group), ClaGroupOffset(0)]
        public class __CLA_QGrp_TaxPubQ : CGroup, IClaClass, IQRecord
        {
            [ClaOffset(1), ClaGroupOffset(0)]
            public int ModelCashTemplateId;
            [ClaGroupOffset(4), ClaOffset(2)]
            public double val;
            [ClaOffset(3), ClaGroupOffset(12)]
            public int statid;
            /// <summary>
            /// Order matches declaration and the Compare index: ModelCashTemplateId, val, statid.
            /// </summary>
            public static string[] __CLA____FldNames;
            public static Hashtable __CLA____FldExtNames;
            public static Hashtable __CLA____FldExtNamesID;
            /// <summary>
            /// Only the SetAuxKey and GetAuxKey methods touch this value.
            /// </summary>
            private int __CLA___AuxKey;

            static __CLA_QGrp_TaxPubQ()
            {
                string[] textArray1 = new string[3];
                textArray1[0] = "ModelCashTemplateId";
                textArray1[1] = "val";
                textArray1[2] = "statid";
                __CLA____FldNames = textArray1;
                __CLA____FldExtNames = new Hashtable();
                __CLA____FldExtNamesID = new Hashtable();
            }

            public __CLA_QGrp_TaxPubQ(string pre) : base(pre)
            {
                this.__CLA___ClaInit();
            }

            public __CLA_QGrp_TaxPubQ(string pre, ref uint offset, int sz) : base(pre, ref offset, sz)
            {
                this.__CLA___ClaInit();
            }

            public __CLA_QGrp_TaxPubQ()
            {
                this.__CLA___ClaInit();
            }

            /// <summary>
            /// Zeroes the three fields and passes 4, 8 and 4 to RTLSupport.ModOffset on a local
            /// copy of m_offset.
            /// </summary>
            private void __CLA___ClaInit()
            {
                uint offset = this.m_offset;
                this.ModelCashTemplateId = 0;
                RTLSupport.ModOffset(ref offset, 4);
                this.val = 0.0;
                RTLSupport.ModOffset(ref offset, 8);
                this.statid = 0;
                RTLSupport.ModOffset(ref offset, 4);
            }

            public override CGroup __CLA____Clone()
            {
                return (TaxPubQ.__CLA_QGrp_TaxPubQ) base.__CLA____Clone();
            }

            public override void ___CLA_CopyFrom(object grpFrom)
            {
                // Throws InvalidCastException for any other source type before the base copy runs;
                // after it, each field is copied by value.
                TaxPubQ.__CLA_QGrp_TaxPubQ q = (TaxPubQ.__CLA_QGrp_TaxPubQ) grpFrom;
                base.___CLA_CopyFrom(grpFrom);
                this.ModelCashTemplateId = q.ModelCashTemplateId;
                this.val = q.val;
                this.statid = q.statid;
            }

            /// <summary>
            /// Returns the offset just past the record. For example, starting at 0 the writes go to
            /// 0, 4 and 12, and 16 is returned.
            /// </summary>
            public int __CLA____Store(CGroupBuffer __buf, int __CLA___offset)
            {
                __buf.SetSystem_Int32(this.ModelCashTemplateId, __CLA___offset);
                __CLA___offset += 4;
                __buf.SetSystem_Double(this.val, __CLA___offset);
                __CLA___offset += 8;
                __buf.SetSystem_Int32(this.statid, __CLA___offset);
                __CLA___offset += 4;
                return __CLA___offset;
            }

            /// <summary>
            /// Same order and widths as Store, so a stored record reads back field for field. The
            /// single OnPropertyChanged comes after all three reads.
            /// </summary>
            public int __CLA____Retrieve(CGroupBuffer __buf, int __CLA___offset)
            {
                __buf.GetSystem_Int32(ref this.ModelCashTemplateId, __CLA___offset);
                __CLA___offset += 4;
                __buf.GetSystem_Double(ref this.val, __CLA___offset);
                __CLA___offset += 8;
                __buf.GetSystem_Int32(ref this.statid, __CLA___offset);
                __CLA___offset += 4;
                this.OnPropertyChanged();
                return __CLA___offset;
            }

            /// <summary>
            /// 4 + 8 + 4 = 16, the same as ClaGroupSize and the bytes Store writes.
            /// </summary>
            public override int __CLA___GetSize()
            {
                int num = 0;
                return ((num + 4) + 8) + 4;
            }

            public override void __CLA___Store(CGroupBuffer __buf)
            {
                this.__CLA____Store(__buf, 0);
            }

            public override void __CLA___Retrieve(CGroupBuffer __buf)
            {
                this.__CLA____Retrieve(__buf, 0);
            }

            /// <summary>
            /// Zero-based idx: 0 is ModelCashTemplateId, 1 is val, 2 is statid. For val,
            /// double.CompareTo ranks NaN lowest. Any other idx throws ArgumentOutOfRangeException.
            /// </summary>
            public int __CLA___Compare(IQRecord grp, int idx)
            {
                TaxPubQ.__CLA_QGrp_TaxPubQ q = (TaxPubQ.__CLA_QGrp_TaxPubQ) grp;
                int num = idx;
                switch (num)
                {
                    case 0:
                        return this.ModelCashTemplateId.CompareTo(q.ModelCashTemplateId);

                    case 1:
                        return this.val.CompareTo(q.val);

                    case 2:
                        return this.statid.CompareTo(q.statid);
                }
                throw new ArgumentOutOfRangeException();
            }

            public void __CLA___SetAuxKey(int auxKey)
            {
                this.__CLA___AuxKey = auxKey;
            }

            public int __CLA___GetAuxKey()
            {
                return this.__CLA___AuxKey;
            }

            /// <summary>
            /// Both IQRecord members forward to the CGroup implementations.
            /// </summary>
            public IQRecord __CLA___Clone()
            {
                return (IQRecord) this.__CLA____Clone();
            }

            public void __CLA___CopyFrom(IQRecord grp)
            {
                this.__CLA_CopyFrom(grp);
            }

            void IClaClass.__CLA_CopyFrom(object f)
            {
                this.__CLA_CopyFrom(f);
            }
        }
    }
}
