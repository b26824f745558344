/*
 * Defines a queue type whose records hold an int ModelCashTemplateId, a double val and an int
 * statid. TaxMMTempQ derives from CQueue and holds one current record in m_rec, built when the
 * queue is constructed and read back typed through __CLA_RECORD; its enumerator yields the same
 * record type. The nested record class writes its fields into a CGroupBuffer as 4, 8 and 4 bytes
 * at offsets 0, 4 and 12, reads them back in that order, and compares records on a field picked by
 * a zero-based index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Clarion;
using Clarion.RTL;
namespace loadDataReader

{
    /// <summary>
    /// 0x10 is 16 bytes: 4 for ModelCashTemplateId, 8 for val and 4 for statid, with no padding.
    /// </summary>
    [ClassTypeAttribute(EClassType.Queue), ClaGroupOffset(0), ClaGroupSize(0x10), NotTypeOnly()]
    internal class TaxMMTempQ : CQueue, IClaClass, IEnumerable<TaxMMTempQ.__CLA_QGrp_TaxMMTempQ>, IEnumerable
    {
        public static string[] __CLA____FldNames;
        public static Hashtable __CLA____FldExtNames;

        static TaxMMTempQ()
        {
            __CLA____FldNames = new string[0];
            __CLA____FldExtNames = new Hashtable();
        }

        /// <summary>
        /// Creating the record here means __CLA_RECORD never has to build one on demand.
        /// </summary>
        public TaxMMTempQ()
        {
            this.__CLA___ClaInit();
        }

        /// <summary>
        /// Casts the base m_rec, which ClaInit sets to a __CLA_QGrp_TaxMMTempQ.
        /// </summary>
        public TaxMMTempQ.__CLA_QGrp_TaxMMTempQ __CLA_RECORD
        {
            get
            {
                return (TaxMMTempQ.__CLA_QGrp_TaxMMTempQ) this.m_rec;
            }
        }

        private void __CLA___ClaInit()
        {
            this.m_rec = new TaxMMTempQ.__CLA_QGrp_TaxMMTempQ(null);
        }

        public override void __CLA_CopyFrom(object grpFrom)
        {
            // A source of any other type fails at this cast, before the base copy runs; after the
            // base copy, the current record is copied through IClaClass.
            TaxMMTempQ q = (TaxMMTempQ) grpFrom;
            base.__CLA_CopyFrom(grpFrom);
            ((IClaClass) this.m_rec).__CLA_CopyFrom(q.m_rec);
        }

        public override PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp)
        {
            return CDataBindingSupport.GenPropertyList(tp);
        }

        /// <summary>
        /// Foreach over the queue yields typed records because the base enumerator is wrapped by
        /// RTLSupport.GetTypedEnumerator.
        /// </summary>
        public new virtual IEnumerator<TaxMMTempQ.__CLA_QGrp_TaxMMTempQ> GetEnumerator()
        {
            return RTLSupport.GetTypedEnumerator<TaxMMTempQ.__CLA_QGrp_TaxMMTempQ>(base.GetEnumerator());
        }

        /// <summary>
        /// The layout is packed: val starts at byte 4 rather than being moved to 8, and statid
        /// follows at 12.
        /// </summary>
        [ClaGroupSize(0x10), ClaGroupOffset(0), ClassType(EClassType.Group)]
        public class __CLA_QGrp_TaxMMTempQ : CGroup, IClaClass, IQRecord
        {
            [ClaGroupOffset(0), ClaOffset(1)]
            public int ModelCashTemplateId;
            [ClaOffset(2), ClaGroupOffset(4)]
            public double val;
            [ClaGroupOffset(12), ClaOffset(3)]
            public int statid;
            /// <summary>
            /// The names' order matches the Compare index: 0 is ModelCashTemplateId, 1 is val, 2 is
            /// statid.
            /// </summary>
            public static string[] __CLA____FldNames;
            public static Hashtable __CLA____FldExtNames;
            public static Hashtable __CLA____FldExtNamesID;
            /// <summary>
            /// Kept per record through the SetAuxKey and GetAuxKey pair; nothing else here reads
            /// it.
            /// </summary>
            private int __CLA___AuxKey;

            static __CLA_QGrp_TaxMMTempQ()
            {
                string[] textArray1 = new string[3];
                textArray1[0] = "ModelCashTemplateId";
                textArray1[1] = "val";
                textArray1[2] = "statid";
                __CLA____FldNames = textArray1;
                __CLA____FldExtNames = new Hashtable();
                __CLA____FldExtNamesID = new Hashtable();
            }

            public __CLA_QGrp_TaxMMTempQ(string pre) : base(pre)
            {
                this.__CLA___ClaInit();
            }

            public __CLA_QGrp_TaxMMTempQ(string pre, ref uint offset, int sz) : base(pre, ref offset, sz)
            {
                this.__CLA___ClaInit();
            }

            public __CLA_QGrp_TaxMMTempQ()
            {
                this.__CLA___ClaInit();
            }

            /// <summary>
            /// Sets every field to zero and gives RTLSupport.ModOffset each field's width in turn:
            /// 4, then 8 for the double, then 4.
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
                return (TaxMMTempQ.__CLA_QGrp_TaxMMTempQ) base.__CLA____Clone();
            }

            public override void ___CLA_CopyFrom(object grpFrom)
            {
                // The source must be this record type or the cast throws; the fields are copied by
                // value after the base copy.
                TaxMMTempQ.__CLA_QGrp_TaxMMTempQ q = (TaxMMTempQ.__CLA_QGrp_TaxMMTempQ) grpFrom;
                base.___CLA_CopyFrom(grpFrom);
                this.ModelCashTemplateId = q.ModelCashTemplateId;
                this.val = q.val;
                this.statid = q.statid;
            }

            /// <summary>
            /// From offset 0: ModelCashTemplateId goes to 0, val to 4 and statid to 12, and 16 is
            /// returned so the caller knows where the record ends.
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
            /// Must match Store step for step, including the 8-byte step after val. Listeners get
            /// one OnPropertyChanged after the whole record is read.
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
            /// 0 + 4 + 8 + 4 = 16, which must agree with ClaGroupSize and with Store.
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
            /// Index 1 uses double.CompareTo, which puts NaN below every number and counts two NaNs
            /// as equal, so sorting on val still has a total order. An index outside 0 to 2 throws.
            /// </summary>
            public int __CLA___Compare(IQRecord grp, int idx)
            {
                TaxMMTempQ.__CLA_QGrp_TaxMMTempQ q = (TaxMMTempQ.__CLA_QGrp_TaxMMTempQ) grp;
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
            /// Clone and copy through IQRecord reuse the CGroup implementations.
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
