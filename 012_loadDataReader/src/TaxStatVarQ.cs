/*
 * Defines a queue type whose records hold an int caseid, an int tempid, a bool local and a fixed
 * array of eleven doubles. TaxStatVarQ derives from CQueue and keeps one current record in m_rec,
 * created by its constructor and exposed typed through __CLA_RECORD; enumeration yields that
 * record type. The nested record class lays its data out in 100 bytes, giving local a 4-byte slot
 * and putting the array as eleven consecutive 8-byte values from offset 12. Its clone and its copy
 * both give each record its own array contents, and only the three scalar fields can be compared.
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
    /// 100 bytes = 4 + 4 + 4 for caseid, tempid and local, plus 11 × 8 = 88 for val.
    /// </summary>
    [NotTypeOnly(), ClaGroupSize(100), ClaGroupOffset(0), ClassType(EClassType.Queue)]
    internal class TaxStatVarQ : CQueue, IClaClass, IEnumerable<TaxStatVarQ.__CLA_QGrp_TaxStatVarQ>, IEnumerable
    {
        public static string[] __CLA____FldNames;
        public static Hashtable __CLA____FldExtNames;

        static TaxStatVarQ()
        {
            __CLA____FldNames = new string[0];
            __CLA____FldExtNames = new Hashtable();
        }

        /// <summary>
        /// The record, with its val array allocated, exists from construction on, so
        /// __CLA_RECORD.val can be indexed at once.
        /// </summary>
        public TaxStatVarQ()
        {
            this.__CLA___ClaInit();
        }

        public TaxStatVarQ.__CLA_QGrp_TaxStatVarQ __CLA_RECORD
        {
            get
            {
                return (TaxStatVarQ.__CLA_QGrp_TaxStatVarQ) this.m_rec;
            }
        }

        private void __CLA___ClaInit()
        {
            this.m_rec = new TaxStatVarQ.__CLA_QGrp_TaxStatVarQ(null);
        }

        public override void __CLA_CopyFrom(object grpFrom)
        {
            // The cast fails for any other source type before the base copy starts; after the base
            // copy, the current record, including its array, is copied through IClaClass.
            TaxStatVarQ q = (TaxStatVarQ) grpFrom;
            base.__CLA_CopyFrom(grpFrom);
            ((IClaClass) this.m_rec).__CLA_CopyFrom(q.m_rec);
        }

        public override PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp)
        {
            return CDataBindingSupport.GenPropertyList(tp);
        }

        public new virtual IEnumerator<TaxStatVarQ.__CLA_QGrp_TaxStatVarQ> GetEnumerator()
        {
            return RTLSupport.GetTypedEnumerator<TaxStatVarQ.__CLA_QGrp_TaxStatVarQ>(base.GetEnumerator());
        }

        /// <summary>
        /// Field positions: caseid at 0, tempid at 4, local at 8 and val from 12 to 99.
        /// </summary>
        [ClaGroupSize(100), ClaGroupOffset(0), ClassType(EClassType.Group)]
        public class __CLA_QGrp_TaxStatVarQ : CGroup, IClaClass, IQRecord
        {
            [ClaGroupOffset(0), ClaOffset(1)]
            public int caseid;
            [ClaOffset(2), ClaGroupOffset(4)]
            public int tempid;
            [ClaGroupOffset(8), ClaOffset(3)]
            public bool local;
            /// <summary>
            /// ArrDims fixes val at 11 elements. Store, Retrieve, GetSize and the copy all loop to
            /// val's upper bound, so they follow the array's actual length.
            /// </summary>
            [ClaOffset(4), FieldValueType(EFieldValueType.Group), ClaGroupOffset(12), ArrDims(new int[] { 11 })]
            public double[] val;
            /// <summary>
            /// Order matches declaration. Index 3 is val, which __CLA___Compare does not accept.
            /// </summary>
            public static string[] __CLA____FldNames;
            public static Hashtable __CLA____FldExtNames;
            public static Hashtable __CLA____FldExtNamesID;
            /// <summary>
            /// Only __CLA___SetAuxKey and __CLA___GetAuxKey use this.
            /// </summary>
            private int __CLA___AuxKey;

            static __CLA_QGrp_TaxStatVarQ()
            {
                string[] textArray1 = new string[4];
                textArray1[0] = "caseid";
                textArray1[1] = "tempid";
                textArray1[2] = "local";
                textArray1[3] = "val";
                __CLA____FldNames = textArray1;
                __CLA____FldExtNames = new Hashtable();
                __CLA____FldExtNamesID = new Hashtable();
            }

            public __CLA_QGrp_TaxStatVarQ(string pre) : base(pre)
            {
                this.__CLA___ClaInit();
            }

            public __CLA_QGrp_TaxStatVarQ(string pre, ref uint offset, int sz) : base(pre, ref offset, sz)
            {
                this.__CLA___ClaInit();
            }

            public __CLA_QGrp_TaxStatVarQ()
            {
                this.__CLA___ClaInit();
            }

            /// <summary>
            /// Zeroes the scalars and passes each field's width to RTLSupport.ModOffset. local
            /// takes a 4-byte slot, so val starts at 12 rather than 9.
            /// </summary>
            private void __CLA___ClaInit()
            {
                uint offset = this.m_offset;
                this.caseid = 0;
                RTLSupport.ModOffset(ref offset, 4);
                this.tempid = 0;
                RTLSupport.ModOffset(ref offset, 4);
                this.local = false;
                RTLSupport.ModOffset(ref offset, 4);
                // Allocates val with exactly 11 elements and sets each to 0.0. The 0x58 passed
                // afterwards is 88, the array's total byte width.
                this.val = (double[]) Array.CreateInstance(typeof(double), new long[] { 11L });
                for (int i = 0; i <= this.val.GetUpperBound(0); i++)
                {
                    this.val[i] = 0.0;
                }
                RTLSupport.ModOffset(ref offset, 0x58);
            }

            public override CGroup __CLA____Clone()
            {
                // The clone's val is replaced with a fresh copy of this record's array, so a
                // change to an element in one record never shows in the other afterward.
                TaxStatVarQ.__CLA_QGrp_TaxStatVarQ q = (TaxStatVarQ.__CLA_QGrp_TaxStatVarQ) base.__CLA____Clone();
                q.val = (double[]) this.val.Clone();
                return q;
            }

            public override void ___CLA_CopyFrom(object grpFrom)
            {
                // Copies element by element into this record's existing array instead of taking
                // the source's array. The loop runs over this array's bounds, so the source val
                // needs at least as many elements; ClaInit gives both records 11.
                TaxStatVarQ.__CLA_QGrp_TaxStatVarQ q = (TaxStatVarQ.__CLA_QGrp_TaxStatVarQ) grpFrom;
                base.___CLA_CopyFrom(grpFrom);
                this.caseid = q.caseid;
                this.tempid = q.tempid;
                this.local = q.local;
                for (int i = 0; i <= this.val.GetUpperBound(0); i++)
                {
                    this.val[i] = q.val[i];
                }
            }

            /// <summary>
            /// From offset 0: caseid at 0, tempid at 4, local at 8 in a 4-byte slot, then val[0] at
            /// 12 through val[10] at 92. The method returns 100.
            /// </summary>
            public int __CLA____Store(CGroupBuffer __buf, int __CLA___offset)
            {
                __buf.SetSystem_Int32(this.caseid, __CLA___offset);
                __CLA___offset += 4;
                __buf.SetSystem_Int32(this.tempid, __CLA___offset);
                __CLA___offset += 4;
                __buf.SetSystem_Boolean(this.local, __CLA___offset);
                __CLA___offset += 4;
                for (int i = 0; i <= this.val.GetUpperBound(0); i++)
                {
                    __buf.SetSystem_Double(this.val[i], __CLA___offset);
                    __CLA___offset += 8;
                }
                return __CLA___offset;
            }

            /// <summary>
            /// Reads in exactly Store's order and widths, filling the existing val array in place.
            /// OnPropertyChanged fires once, after all eleven doubles are read.
            /// </summary>
            public int __CLA____Retrieve(CGroupBuffer __buf, int __CLA___offset)
            {
                __buf.GetSystem_Int32(ref this.caseid, __CLA___offset);
                __CLA___offset += 4;
                __buf.GetSystem_Int32(ref this.tempid, __CLA___offset);
                __CLA___offset += 4;
                __buf.GetSystem_Boolean(ref this.local, __CLA___offset);
                __CLA___offset += 4;
                for (int i = 0; i <= this.val.GetUpperBound(0); i++)
                {
                    __buf.GetSystem_Double(ref this.val[i], __CLA___offset);
                    __CLA___offset += 8;
                }
                this.OnPropertyChanged();
                return __CLA___offset;
            }

            /// <summary>
            /// Counted from the array's length at call time: 12 + 11 × 8 = 100, matching
            /// ClaGroupSize.
            /// </summary>
            public override int __CLA___GetSize()
            {
                int num = 0;
                num += 4;
                num += 4;
                num += 4;
                for (int i = 0; i <= this.val.GetUpperBound(0); i++)
                {
                    num += 8;
                }
                return num;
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
            /// idx 0 compares caseid, 1 compares tempid and 2 compares local, where bool.CompareTo
            /// puts false before true. idx 3 (the val array) and any other value throw
            /// ArgumentOutOfRangeException.
            /// </summary>
            public int __CLA___Compare(IQRecord grp, int idx)
            {
                TaxStatVarQ.__CLA_QGrp_TaxStatVarQ q = (TaxStatVarQ.__CLA_QGrp_TaxStatVarQ) grp;
                int num = idx;
                switch (num)
                {
                    case 0:
                        return this.caseid.CompareTo(q.caseid);

                    case 1:
                        return this.tempid.CompareTo(q.tempid);

                    case 2:
                        return this.local.CompareTo(q.local);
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
            /// Because the clone goes through __CLA____Clone, records cloned through IQRecord also
            /// get their own val array.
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
