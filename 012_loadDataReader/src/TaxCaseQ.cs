/*
 * Defines a queue type whose records each hold four 32-bit integers: caseid, mpvid, ttype and
 * prodid. TaxCaseQ derives from CQueue and keeps one current record in m_rec, which its
 * constructor creates and __CLA_RECORD exposes typed. Enumerating the queue yields records of the
 * nested class. That record class writes its fields into a CGroupBuffer as four 4-byte values at
 * offsets 0, 4, 8 and 12, reads them back in the same order, and compares two records on one field
 * chosen by a zero-based index.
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
    /// Group size 0x10 is 16 bytes, the four 4-byte ints with nothing between them, and it agrees
    /// with what __CLA___GetSize adds up.
    /// </summary>
    [ClassType(EClassType.Queue), ClaGroupSize(0x10), NotTypeOnly(), ClaGroupOffset(0)]
    internal class TaxCaseQ : CQueue, IClaClass, IEnumerable<TaxCaseQ.__CLA_QGrp_TaxCaseQ>, IEnumerable
    {
        /// <summary>
        /// The queue's own name list stays empty; the four real field names live on the nested
        /// record class.
        /// </summary>
        public static string[] __CLA____FldNames;
        public static Hashtable __CLA____FldExtNames;

        static TaxCaseQ()
        {
            __CLA____FldNames = new string[0];
            __CLA____FldExtNames = new Hashtable();
        }

        /// <summary>
        /// The current record is built here, so __CLA_RECORD has a record to return from the moment
        /// the queue exists.
        /// </summary>
        public TaxCaseQ()
        {
            this.__CLA___ClaInit();
        }

        /// <summary>
        /// Typed view of the base m_rec; the cast holds because ClaInit puts a __CLA_QGrp_TaxCaseQ
        /// there.
        /// </summary>
        public TaxCaseQ.__CLA_QGrp_TaxCaseQ __CLA_RECORD
        {
            get
            {
                return (TaxCaseQ.__CLA_QGrp_TaxCaseQ) this.m_rec;
            }
        }

        private void __CLA___ClaInit()
        {
            this.m_rec = new TaxCaseQ.__CLA_QGrp_TaxCaseQ(null);
        }

        public override void __CLA_CopyFrom(object grpFrom)
        {
            // The cast runs before the base copy, so a source that is not a TaxCaseQ throws
            // InvalidCastException before this queue is touched; the current record is then copied
            // across through its IClaClass interface.
            TaxCaseQ q = (TaxCaseQ) grpFrom;
            base.__CLA_CopyFrom(grpFrom);
            ((IClaClass) this.m_rec).__CLA_CopyFrom(q.m_rec);
        }

        public override PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp)
        {
            return CDataBindingSupport.GenPropertyList(tp);
        }

        /// <summary>
        /// Hides the base enumerator and wraps it with RTLSupport.GetTypedEnumerator, so foreach
        /// over the queue gives typed records rather than plain objects.
        /// </summary>
        public new virtual IEnumerator<TaxCaseQ.__CLA_QGrp_TaxCaseQ> GetEnumerator()
        {
            return RTLSupport.GetTypedEnumerator<TaxCaseQ.__CLA_QGrp_TaxCaseQ>(base.GetEnumerator());
        }

        /// <summary>
        /// One queue entry. ClaGroupOffset holds each field's running byte position (0, 4, 8, 12),
        /// and ClaOffset numbers the fields from 1.
        /// </summary>
        [ClassType(EClassType.Group), ClaGroupSize(0x10), ClaGroupOffset(0)]
        public class __CLA_QGrp_TaxCaseQ : CGroup, IClaClass, IQRecord
        {
            [ClaOffset(1), ClaGroupOffset(0)]
            public int caseid;
            [ClaGroupOffset(4), ClaOffset(2)]
            public int mpvid;
            [ClaGroupOffset(8), ClaOffset(3)]
            public int ttype;
            [ClaGroupOffset(12), ClaOffset(4)]
            public int prodid;
            /// <summary>
            /// Names follow declaration order. A name's position here matches the index that
            /// __CLA___Compare takes, so index 2 is ttype.
            /// </summary>
            public static string[] __CLA____FldNames;
            public static Hashtable __CLA____FldExtNames;
            public static Hashtable __CLA____FldExtNamesID;
            /// <summary>
            /// Only __CLA___SetAuxKey writes this and only __CLA___GetAuxKey reads it; no other
            /// member here uses it.
            /// </summary>
            private int __CLA___AuxKey;

            static __CLA_QGrp_TaxCaseQ()
            {
                string[] textArray1 = new string[4];
                textArray1[0] = "caseid";
                textArray1[1] = "mpvid";
                textArray1[2] = "ttype";
                textArray1[3] = "prodid";
                __CLA____FldNames = textArray1;
                __CLA____FldExtNames = new Hashtable();
                __CLA____FldExtNamesID = new Hashtable();
            }

            /// <summary>
            /// Every constructor runs ClaInit after its base constructor, so the fields start at
            /// zero whichever base path was taken.
            /// </summary>
            public __CLA_QGrp_TaxCaseQ(string pre) : base(pre)
            {
                this.__CLA___ClaInit();
            }

            public __CLA_QGrp_TaxCaseQ(string pre, ref uint offset, int sz) : base(pre, ref offset, sz)
            {
                this.__CLA___ClaInit();
            }

            public __CLA_QGrp_TaxCaseQ()
            {
                this.__CLA___ClaInit();
            }

            /// <summary>
            /// Sets each field to zero and passes that field's byte width, 4 for each int, to
            /// RTLSupport.ModOffset on a local copy of m_offset.
            /// </summary>
            private void __CLA___ClaInit()
            {
                uint offset = this.m_offset;
                this.caseid = 0;
                RTLSupport.ModOffset(ref offset, 4);
                this.mpvid = 0;
                RTLSupport.ModOffset(ref offset, 4);
                this.ttype = 0;
                RTLSupport.ModOffset(ref offset, 4);
                this.prodid = 0;
                RTLSupport.ModOffset(ref offset, 4);
            }

            public override CGroup __CLA____Clone()
            {
                return (TaxCaseQ.__CLA_QGrp_TaxCaseQ) base.__CLA____Clone();
            }

            public override void ___CLA_CopyFrom(object grpFrom)
            {
                // The cast comes before the base call, so a wrong source type fails before
                // anything is copied; the four ints are then copied by value.
                TaxCaseQ.__CLA_QGrp_TaxCaseQ q = (TaxCaseQ.__CLA_QGrp_TaxCaseQ) grpFrom;
                base.___CLA_CopyFrom(grpFrom);
                this.caseid = q.caseid;
                this.mpvid = q.mpvid;
                this.ttype = q.ttype;
                this.prodid = q.prodid;
            }

            /// <summary>
            /// Writes the ints at the given offset and returns the offset just past them. Starting
            /// from 0, the writes land at 0, 4, 8 and 12, and 16 is returned.
            /// </summary>
            public int __CLA____Store(CGroupBuffer __buf, int __CLA___offset)
            {
                __buf.SetSystem_Int32(this.caseid, __CLA___offset);
                __CLA___offset += 4;
                __buf.SetSystem_Int32(this.mpvid, __CLA___offset);
                __CLA___offset += 4;
                __buf.SetSystem_Int32(this.ttype, __CLA___offset);
                __CLA___offset += 4;
                __buf.SetSystem_Int32(this.prodid, __CLA___offset);
                __CLA___offset += 4;
                return __CLA___offset;
            }

            /// <summary>
            /// Reads with the same order and widths that Store uses; changing only one of the two
            /// methods would shift every later field. OnPropertyChanged fires once, after all four
            /// fields are loaded.
            /// </summary>
            public int __CLA____Retrieve(CGroupBuffer __buf, int __CLA___offset)
            {
                __buf.GetSystem_Int32(ref this.caseid, __CLA___offset);
                __CLA___offset += 4;
                __buf.GetSystem_Int32(ref this.mpvid, __CLA___offset);
                __CLA___offset += 4;
                __buf.GetSystem_Int32(ref this.ttype, __CLA___offset);
                __CLA___offset += 4;
                __buf.GetSystem_Int32(ref this.prodid, __CLA___offset);
                __CLA___offset += 4;
                this.OnPropertyChanged();
                return __CLA___offset;
            }

            /// <summary>
            /// 4 + 4 + 4 + 4 = 16. This must stay equal to ClaGroupSize and to the bytes Store
            /// writes.
            /// </summary>
            public override int __CLA___GetSize()
            {
                int num = 0;
                num += 4;
                num += 4;
                num += 4;
                return (num + 4);
            }

            /// <summary>
            /// Whole-record store and retrieve start at buffer offset 0.
            /// </summary>
            public override void __CLA___Store(CGroupBuffer __buf)
            {
                this.__CLA____Store(__buf, 0);
            }

            public override void __CLA___Retrieve(CGroupBuffer __buf)
            {
                this.__CLA____Retrieve(__buf, 0);
            }

            /// <summary>
            /// idx is zero-based in declaration order, from 0 for caseid to 3 for prodid, and the
            /// sign of int.CompareTo is returned. Any other idx throws ArgumentOutOfRangeException,
            /// and a grp of another type throws InvalidCastException.
            /// </summary>
            public int __CLA___Compare(IQRecord grp, int idx)
            {
                TaxCaseQ.__CLA_QGrp_TaxCaseQ q = (TaxCaseQ.__CLA_QGrp_TaxCaseQ) grp;
                int num = idx;
                switch (num)
                {
                    case 0:
                        return this.caseid.CompareTo(q.caseid);

                    case 1:
                        return this.mpvid.CompareTo(q.mpvid);

                    case 2:
                        return this.ttype.CompareTo(q.ttype);

                    case 3:
                        return this.prodid.CompareTo(q.prodid);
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
            /// The IQRecord clone and copy forward to the CGroup versions, so queue code that works
            /// through the interface gets the same results.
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
