/*
 * Declares two queue types nested in For_FileCl. scaleq holds one scale factor per corporate
 * product, case and qualifier, and __CLA_WellCountProjQ__CLA_ID_47 holds lease, qualifier and
 * LockEUR entries. Each queue keeps a single record buffer in m_rec, exposed through __CLA_RECORD,
 * and enumerates its entries typed as that record. Each record type copies its data fields one by
 * one and compares entries by a field index, 0 being its first field.
 */
using System;
using System.Collections.Generic;
using Clarion;

namespace loadDataReader
{
    public partial class For_FileCl : claTableClass
    {
        /// <summary>Scale factors to apply to the projections of a corporate product, case and archive.</summary>
        [ClassType(EClassType.Queue), NotTypeOnly]
        public class scaleq : CQueue, IClaClass, IEnumerable<scaleq.__CLA_QGrp_scaleq>
        {
            /// <summary>
            /// The buffer is created with a null prefix when the queue is built, so __CLA_RECORD is
            /// never null.
            /// </summary>
            public scaleq() { m_rec = new __CLA_QGrp_scaleq(null); }
            public __CLA_QGrp_scaleq __CLA_RECORD { get { return (__CLA_QGrp_scaleq)m_rec; } }
            /// <summary>
            /// Copies the queue-level state first and then the other queue's record buffer into
            /// this one.
            /// </summary>
            public override void __CLA_CopyFrom(object grpFrom) { base.__CLA_CopyFrom(grpFrom); ((IClaClass)m_rec).__CLA_CopyFrom(((scaleq)grpFrom).m_rec); }
            public new virtual IEnumerator<__CLA_QGrp_scaleq> GetEnumerator() { return RTLSupport.GetTypedEnumerator<__CLA_QGrp_scaleq>(base.GetEnumerator()); }

            [ClassType(EClassType.Group)]
            public class __CLA_QGrp_scaleq : CGroup, IClaClass, IQRecord
            {
                public int corpprodid;
                public int caseid;
                public int qualid;
                /// <summary>
                /// val is the factor itself; it is also field index 3, so entries can be compared
                /// by value.
                /// </summary>
                public double val;
                /// <summary>
                /// Set and read only through __CLA___SetAuxKey and __CLA___GetAuxKey;
                /// ___CLA_CopyFrom does not copy it.
                /// </summary>
                private int __CLA___AuxKey;
                public __CLA_QGrp_scaleq(string pre) : base(pre) { }
                public override void ___CLA_CopyFrom(object grpFrom)
                {
                    var f = (__CLA_QGrp_scaleq)grpFrom;
                    // Copies only the four data fields; the aux key of the target stays as it was.
                    corpprodid = f.corpprodid; caseid = f.caseid; qualid = f.qualid; val = f.val;
                }
                public int __CLA___Compare(IQRecord grp, int idx)
                {
                    var o = (__CLA_QGrp_scaleq)grp;
                    switch (idx)
                    {
                        case 0: return corpprodid.CompareTo(o.corpprodid);
                        case 1: return caseid.CompareTo(o.caseid);
                        case 2: return qualid.CompareTo(o.qualid);
                        case 3: return val.CompareTo(o.val);
                        // Only indexes 0 to 3 are valid; any other index throws
                        // ArgumentOutOfRangeException.
                        default: throw new ArgumentOutOfRangeException();
                    }
                }
                public void __CLA___SetAuxKey(int auxKey) { __CLA___AuxKey = auxKey; }
                public int __CLA___GetAuxKey() { return __CLA___AuxKey; }
                public IQRecord __CLA___Clone() { return (IQRecord)__CLA____Clone(); }
                public void __CLA___CopyFrom(IQRecord grp) { __CLA_CopyFrom(grp); }
            }
        }
        /// <summary>Wellbore-count projections to add: lease, qualifier and whether the EUR is locked.</summary>
        [ClassType(EClassType.Queue), NotTypeOnly]
        private class __CLA_WellCountProjQ__CLA_ID_47 : CQueue, IClaClass, IEnumerable<__CLA_WellCountProjQ__CLA_ID_47.__CLA_QGrp_WellCountProjQ>
        {
            /// <summary>
            /// As with scaleq, the record buffer is created with the queue and accessed through
            /// __CLA_RECORD.
            /// </summary>
            public __CLA_WellCountProjQ__CLA_ID_47() { m_rec = new __CLA_QGrp_WellCountProjQ(null); }
            public __CLA_QGrp_WellCountProjQ __CLA_RECORD { get { return (__CLA_QGrp_WellCountProjQ)m_rec; } }
            public override void __CLA_CopyFrom(object grpFrom) { base.__CLA_CopyFrom(grpFrom); ((IClaClass)m_rec).__CLA_CopyFrom(((__CLA_WellCountProjQ__CLA_ID_47)grpFrom).m_rec); }
            public new virtual IEnumerator<__CLA_QGrp_WellCountProjQ> GetEnumerator() { return RTLSupport.GetTypedEnumerator<__CLA_QGrp_WellCountProjQ>(base.GetEnumerator()); }

            [ClassType(EClassType.Group)]
            public class __CLA_QGrp_WellCountProjQ : CGroup, IClaClass, IQRecord
            {
                public int lseid;
                public int qualid;
                /// <summary>
                /// Kept as an int, so comparing by index 2 orders entries numerically by this
                /// value.
                /// </summary>
                public int LockEUR;
                private int __CLA___AuxKey;
                public __CLA_QGrp_WellCountProjQ(string pre) : base(pre) { }
                public override void ___CLA_CopyFrom(object grpFrom)
                {
                    var f = (__CLA_QGrp_WellCountProjQ)grpFrom;
                    // Copies the three data fields and leaves the aux key unchanged.
                    lseid = f.lseid; qualid = f.qualid; LockEUR = f.LockEUR;
                }
                public int __CLA___Compare(IQRecord grp, int idx)
                {
                    var o = (__CLA_QGrp_WellCountProjQ)grp;
                    switch (idx)
                    {
                        case 0: return lseid.CompareTo(o.lseid);
                        case 1: return qualid.CompareTo(o.qualid);
                        case 2: return LockEUR.CompareTo(o.LockEUR);
                        // Only indexes 0 to 2 are valid for this record; any other index throws
                        // ArgumentOutOfRangeException.
                        default: throw new ArgumentOutOfRangeException();
                    }
                }
                public void __CLA___SetAuxKey(int auxKey) { __CLA___AuxKey = auxKey; }
                public int __CLA___GetAuxKey() { return __CLA___AuxKey; }
                public IQRecord __CLA___Clone() { return (IQRecord)__CLA____Clone(); }
                public void __CLA___CopyFrom(IQRecord grp) { __CLA_CopyFrom(grp); }
            }
        }

        /// <summary>The same queue as declared locally in DoWellCountDumbStuff.</summary>
        private class __CLA_WellCountProjQ__CLA_ID_46 : __CLA_WellCountProjQ__CLA_ID_47 { }
    }
}
