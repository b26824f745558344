/*
 * Defines queue types for the shared data in GlobalFileDefine, all with one shape: a queue class
 * whose single record object, m_rec, is the buffer that callers fill or read through __CLA_RECORD,
 * and a nested group class that holds the fields. Each group copies its fields in ___CLA_CopyFrom,
 * orders records by one chosen field in __CLA___Compare, and keeps an auxiliary key that only its
 * own two accessors touch. Groups with ClaString fields override __CLA____Clone so that a clone
 * gets its own strings. tfvars at the end is a plain group, with no queue and no compare.
 */
using System;
using System.Collections.Generic;
using Clarion;

namespace loadDataReader
{
    // Queues of the program's global data (GlobalFileDefine) that have no class elsewhere. Key
    // numbers given to GET/SORT count the record's fields from 1 in the order they are declared.

    /// <summary>First and last production month (year, month 0-11) of one case and product.</summary>
    [ClassType(EClassType.Queue), NotTypeOnly]
    internal class DateQ : CQueue, IClaClass, IEnumerable<DateQ.__CLA_QGrp_DateQ>
    {
        /// <summary>
        /// The constructor makes the one record buffer, with a null prefix. __CLA_RECORD returns
        /// this same object on every call, so the fields a caller sets before a keyed GET are the
        /// ones that GET reads, as GetVariableStr does when it sets Pcode on ProductNameQ.
        /// </summary>
        public DateQ() { m_rec = new __CLA_QGrp_DateQ(null); }
        public __CLA_QGrp_DateQ __CLA_RECORD { get { return (__CLA_QGrp_DateQ)m_rec; } }
        /// <summary>
        /// The base call copies the queue's own state and the second statement copies the current
        /// record. grpFrom must be a DateQ; any other queue type makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public override void __CLA_CopyFrom(object grpFrom) { base.__CLA_CopyFrom(grpFrom); ((IClaClass)m_rec).__CLA_CopyFrom(((DateQ)grpFrom).m_rec); }
        /// <summary>
        /// Declared new rather than override, so foreach over a DateQ variable gets typed records,
        /// while a call through a base-typed reference gets the base enumerator.
        /// </summary>
        public new virtual IEnumerator<__CLA_QGrp_DateQ> GetEnumerator() { return RTLSupport.GetTypedEnumerator<__CLA_QGrp_DateQ>(base.GetEnumerator()); }

        [ClassType(EClassType.Group)]
        public class __CLA_QGrp_DateQ : CGroup, IClaClass, IQRecord
        {
            public int LseId;
            public int Pcode;
            public int syear;
            public int smonth;
            public int eyear;
            public int emonth;
            /// <summary>
            /// Left out of ___CLA_CopyFrom and __CLA___Compare, so copying a record or sorting by
            /// any key leaves it untouched; only the set and get methods below reach it.
            /// </summary>
            private int __CLA___AuxKey;
            public __CLA_QGrp_DateQ(string pre) : base(pre) { }
            /// <summary>
            /// Copies the six data fields one by one. Since they are all ints there is no shared
            /// object to split, and DateQ has no __CLA____Clone override.
            /// </summary>
            public override void ___CLA_CopyFrom(object grpFrom)
            {
                var f = (__CLA_QGrp_DateQ)grpFrom;
                LseId = f.LseId; Pcode = f.Pcode; syear = f.syear; smonth = f.smonth; eyear = f.eyear; emonth = f.emonth;
            }
            /// <summary>
            /// idx counts the fields from 0 in declared order, where the key numbers noted above
            /// count from 1. For example, records with LseId 5 and 7 compared at idx 0 give a
            /// negative result, so 5 sorts first. Any idx above 5 throws
            /// ArgumentOutOfRangeException.
            /// </summary>
            public int __CLA___Compare(IQRecord grp, int idx)
            {
                var o = (__CLA_QGrp_DateQ)grp;
                switch (idx)
                {
                    case 0: return LseId.CompareTo(o.LseId);
                    case 1: return Pcode.CompareTo(o.Pcode);
                    case 2: return syear.CompareTo(o.syear);
                    case 3: return smonth.CompareTo(o.smonth);
                    case 4: return eyear.CompareTo(o.eyear);
                    case 5: return emonth.CompareTo(o.emonth);
                    default: throw new ArgumentOutOfRangeException();
                }
            }
            public void __CLA___SetAuxKey(int auxKey) { __CLA___AuxKey = auxKey; }
            public int __CLA___GetAuxKey() { return __CLA___AuxKey; }
            /// <summary>
            /// Wraps the group's __CLA____Clone, which DateQ inherits unchanged from CGroup, while
            /// the groups with string fields override it.
            /// </summary>
            public IQRecord __CLA___Clone() { return (IQRecord)__CLA____Clone(); }
            public void __CLA___CopyFrom(IQRecord grp) { __CLA_CopyFrom(grp); }
        }
    }

    /// <summary>Depreciation/balance pools: the legacy pool id of a lease, the id of the pool made for it, its label.</summary>
    [ClassType(EClassType.Queue), NotTypeOnly]
    internal class poolq : CQueue, IClaClass, IEnumerable<poolq.__CLA_QGrp_poolq>
    {
        public poolq() { m_rec = new __CLA_QGrp_poolq(null); }
        public __CLA_QGrp_poolq __CLA_RECORD { get { return (__CLA_QGrp_poolq)m_rec; } }
        public override void __CLA_CopyFrom(object grpFrom) { base.__CLA_CopyFrom(grpFrom); ((IClaClass)m_rec).__CLA_CopyFrom(((poolq)grpFrom).m_rec); }
        public new virtual IEnumerator<__CLA_QGrp_poolq> GetEnumerator() { return RTLSupport.GetTypedEnumerator<__CLA_QGrp_poolq>(base.GetEnumerator()); }

        [ClassType(EClassType.Group)]
        public class __CLA_QGrp_poolq : CGroup, IClaClass, IQRecord
        {
            public int lseid;
            public int oldpoolid;
            public int newpoolid;
            public ClaString label = new ClaString(ClaString.EStringKind.String);
            public bool depr;
            private int __CLA___AuxKey;
            public __CLA_QGrp_poolq(string pre) : base(pre) { }
            /// <summary>
            /// After the base clone, label is replaced by label.Clone(), so the clone and the
            /// original hold different ClaString objects, and changing the text of one leaves the
            /// other as it was.
            /// </summary>
            public override CGroup __CLA____Clone()
            {
                var g = (__CLA_QGrp_poolq)base.__CLA____Clone();
                g.label = (ClaString)label.Clone();
                return g;
            }
            public override void ___CLA_CopyFrom(object grpFrom)
            {
                var f = (__CLA_QGrp_poolq)grpFrom;
                // label takes the text through AssignString rather than taking the other record's
                // reference, so this record keeps its own ClaString after the copy.
                lseid = f.lseid; oldpoolid = f.oldpoolid; newpoolid = f.newpoolid; label.AssignString(f.label); depr = f.depr;
            }
            public int __CLA___Compare(IQRecord grp, int idx)
            {
                var o = (__CLA_QGrp_poolq)grp;
                switch (idx)
                {
                    case 0: return lseid.CompareTo(o.lseid);
                    case 1: return oldpoolid.CompareTo(o.oldpoolid);
                    case 2: return newpoolid.CompareTo(o.newpoolid);
                    // String keys compare through string.CompareTo, which uses the current
                    // culture, so the order of labels is culture-aware and case-sensitive rather
                    // than plain ordinal.
                    case 3: return label.ToString().CompareTo(o.label.ToString());
                    // For a bool key false sorts before true, so pools with depr false come first
                    // in ascending order.
                    case 4: return depr.CompareTo(o.depr);
                    default: throw new ArgumentOutOfRangeException();
                }
            }
            public void __CLA___SetAuxKey(int auxKey) { __CLA___AuxKey = auxKey; }
            public int __CLA___GetAuxKey() { return __CLA___AuxKey; }
            public IQRecord __CLA___Clone() { return (IQRecord)__CLA____Clone(); }
            public void __CLA___CopyFrom(IQRecord grp) { __CLA_CopyFrom(grp); }
        }
    }

    /// <summary>Reservoirs already found or created, by upper-cased label within a field.</summary>
    [ClassType(EClassType.Queue), NotTypeOnly]
    internal class CorpReservoirQ : CQueue, IClaClass, IEnumerable<CorpReservoirQ.__CLA_QGrp_CorpReservoirQ>
    {
        public CorpReservoirQ() { m_rec = new __CLA_QGrp_CorpReservoirQ(null); }
        public __CLA_QGrp_CorpReservoirQ __CLA_RECORD { get { return (__CLA_QGrp_CorpReservoirQ)m_rec; } }
        public override void __CLA_CopyFrom(object grpFrom) { base.__CLA_CopyFrom(grpFrom); ((IClaClass)m_rec).__CLA_CopyFrom(((CorpReservoirQ)grpFrom).m_rec); }
        public new virtual IEnumerator<__CLA_QGrp_CorpReservoirQ> GetEnumerator() { return RTLSupport.GetTypedEnumerator<__CLA_QGrp_CorpReservoirQ>(base.GetEnumerator()); }

        [ClassType(EClassType.Group)]
        public class __CLA_QGrp_CorpReservoirQ : CGroup, IClaClass, IQRecord
        {
            /// <summary>
            /// Label and UpLab are separate strings, and nothing here derives one from the other,
            /// so a caller that sets Label must also set UpLab for lookups on the upper-cased label
            /// to match.
            /// </summary>
            public ClaString Label = new ClaString(ClaString.EStringKind.String);
            public ClaString UpLab = new ClaString(ClaString.EStringKind.String);
            public int FieldId;
            public int Id;
            private int __CLA___AuxKey;
            public __CLA_QGrp_CorpReservoirQ(string pre) : base(pre) { }
            /// <summary>
            /// Clones both strings, in the same way as poolq, so neither string is shared with the
            /// source record.
            /// </summary>
            public override CGroup __CLA____Clone()
            {
                var g = (__CLA_QGrp_CorpReservoirQ)base.__CLA____Clone();
                g.Label = (ClaString)Label.Clone();
                g.UpLab = (ClaString)UpLab.Clone();
                return g;
            }
            public override void ___CLA_CopyFrom(object grpFrom)
            {
                var f = (__CLA_QGrp_CorpReservoirQ)grpFrom;
                Label.AssignString(f.Label); UpLab.AssignString(f.UpLab); FieldId = f.FieldId; Id = f.Id;
            }
            public int __CLA___Compare(IQRecord grp, int idx)
            {
                var o = (__CLA_QGrp_CorpReservoirQ)grp;
                switch (idx)
                {
                    // Label at idx 0 and UpLab at idx 1 compare case-sensitively under
                    // string.CompareTo, so "Sand" and "SAND" differ at idx 0.
                    case 0: return Label.ToString().CompareTo(o.Label.ToString());
                    case 1: return UpLab.ToString().CompareTo(o.UpLab.ToString());
                    case 2: return FieldId.CompareTo(o.FieldId);
                    case 3: return Id.CompareTo(o.Id);
                    default: throw new ArgumentOutOfRangeException();
                }
            }
            public void __CLA___SetAuxKey(int auxKey) { __CLA___AuxKey = auxKey; }
            public int __CLA___GetAuxKey() { return __CLA___AuxKey; }
            public IQRecord __CLA___Clone() { return (IQRecord)__CLA____Clone(); }
            public void __CLA___CopyFrom(IQRecord grp) { __CLA_CopyFrom(grp); }
        }
    }

    /// <summary>ID code labels of the project: key 1 is the label number, key 5 the label.</summary>
    [ClassType(EClassType.Queue), NotTypeOnly]
    internal class IDCodeLabelQ : CQueue, IClaClass, IEnumerable<IDCodeLabelQ.__CLA_QGrp_IDCodeLabelQ>
    {
        public IDCodeLabelQ() { m_rec = new __CLA_QGrp_IDCodeLabelQ(null); }
        public __CLA_QGrp_IDCodeLabelQ __CLA_RECORD { get { return (__CLA_QGrp_IDCodeLabelQ)m_rec; } }
        public override void __CLA_CopyFrom(object grpFrom) { base.__CLA_CopyFrom(grpFrom); ((IClaClass)m_rec).__CLA_CopyFrom(((IDCodeLabelQ)grpFrom).m_rec); }
        public new virtual IEnumerator<__CLA_QGrp_IDCodeLabelQ> GetEnumerator() { return RTLSupport.GetTypedEnumerator<__CLA_QGrp_IDCodeLabelQ>(base.GetEnumerator()); }

        [ClassType(EClassType.Group)]
        public class __CLA_QGrp_IDCodeLabelQ : CGroup, IClaClass, IQRecord
        {
            public int LblNum;
            public int CorpIdCodeId;
            public int NumType;
            public int stat;
            public ClaString Label = new ClaString(ClaString.EStringKind.String);
            private int __CLA___AuxKey;
            public __CLA_QGrp_IDCodeLabelQ(string pre) : base(pre) { }
            /// <summary>
            /// Only Label is replaced after the base clone; the four int fields are not touched
            /// here.
            /// </summary>
            public override CGroup __CLA____Clone()
            {
                var g = (__CLA_QGrp_IDCodeLabelQ)base.__CLA____Clone();
                g.Label = (ClaString)Label.Clone();
                return g;
            }
            public override void ___CLA_CopyFrom(object grpFrom)
            {
                var f = (__CLA_QGrp_IDCodeLabelQ)grpFrom;
                LblNum = f.LblNum; CorpIdCodeId = f.CorpIdCodeId; NumType = f.NumType; stat = f.stat; Label.AssignString(f.Label);
            }
            public int __CLA___Compare(IQRecord grp, int idx)
            {
                var o = (__CLA_QGrp_IDCodeLabelQ)grp;
                switch (idx)
                {
                    // The label number sits at idx 0 and the label at idx 4, which are keys 1 and
                    // 5 of the summary once counted from 0; the other three ints take idx 1 to 3.
                    case 0: return LblNum.CompareTo(o.LblNum);
                    case 1: return CorpIdCodeId.CompareTo(o.CorpIdCodeId);
                    case 2: return NumType.CompareTo(o.NumType);
                    case 3: return stat.CompareTo(o.stat);
                    case 4: return Label.ToString().CompareTo(o.Label.ToString());
                    default: throw new ArgumentOutOfRangeException();
                }
            }
            public void __CLA___SetAuxKey(int auxKey) { __CLA___AuxKey = auxKey; }
            public int __CLA___GetAuxKey() { return __CLA___AuxKey; }
            public IQRecord __CLA___Clone() { return (IQRecord)__CLA____Clone(); }
            public void __CLA___CopyFrom(IQRecord grp) { __CLA_CopyFrom(grp); }
        }
    }

    /// <summary>ID code values by label number and lease (tmpid holds lease ids above 1000000, less 1000000).</summary>
    [ClassType(EClassType.Queue), NotTypeOnly]
    internal class IDValsQ : CQueue, IClaClass, IEnumerable<IDValsQ.__CLA_QGrp_IDValsQ>
    {
        public IDValsQ() { m_rec = new __CLA_QGrp_IDValsQ(null); }
        public __CLA_QGrp_IDValsQ __CLA_RECORD { get { return (__CLA_QGrp_IDValsQ)m_rec; } }
        public override void __CLA_CopyFrom(object grpFrom) { base.__CLA_CopyFrom(grpFrom); ((IClaClass)m_rec).__CLA_CopyFrom(((IDValsQ)grpFrom).m_rec); }
        public new virtual IEnumerator<__CLA_QGrp_IDValsQ> GetEnumerator() { return RTLSupport.GetTypedEnumerator<__CLA_QGrp_IDValsQ>(base.GetEnumerator()); }

        [ClassType(EClassType.Group)]
        public class __CLA_QGrp_IDValsQ : CGroup, IClaClass, IQRecord
        {
            public int LblNum;
            /// <summary>
            /// tmpid and lseid are stored and compared apart, at idx 1 and 2; this group never
            /// converts one into the other.
            /// </summary>
            public int tmpid;
            public int lseid;
            public double idval;
            private int __CLA___AuxKey;
            public __CLA_QGrp_IDValsQ(string pre) : base(pre) { }
            public override void ___CLA_CopyFrom(object grpFrom)
            {
                var f = (__CLA_QGrp_IDValsQ)grpFrom;
                LblNum = f.LblNum; tmpid = f.tmpid; lseid = f.lseid; idval = f.idval;
            }
            public int __CLA___Compare(IQRecord grp, int idx)
            {
                var o = (__CLA_QGrp_IDValsQ)grp;
                switch (idx)
                {
                    case 0: return LblNum.CompareTo(o.LblNum);
                    case 1: return tmpid.CompareTo(o.tmpid);
                    case 2: return lseid.CompareTo(o.lseid);
                    // double.CompareTo orders NaN below every number, so a record whose idval is
                    // NaN sorts first in ascending order, and two NaN values compare as equal.
                    case 3: return idval.CompareTo(o.idval);
                    default: throw new ArgumentOutOfRangeException();
                }
            }
            public void __CLA___SetAuxKey(int auxKey) { __CLA___AuxKey = auxKey; }
            public int __CLA___GetAuxKey() { return __CLA___AuxKey; }
            public IQRecord __CLA___Clone() { return (IQRecord)__CLA____Clone(); }
            public void __CLA___CopyFrom(IQRecord grp) { __CLA_CopyFrom(grp); }
        }
    }

    /// <summary>State abbreviations and their names.</summary>
    [ClassType(EClassType.Queue), NotTypeOnly]
    internal class states : CQueue, IClaClass, IEnumerable<states.__CLA_QGrp_states>
    {
        public states() { m_rec = new __CLA_QGrp_states(null); }
        public __CLA_QGrp_states __CLA_RECORD { get { return (__CLA_QGrp_states)m_rec; } }
        public override void __CLA_CopyFrom(object grpFrom) { base.__CLA_CopyFrom(grpFrom); ((IClaClass)m_rec).__CLA_CopyFrom(((states)grpFrom).m_rec); }
        public new virtual IEnumerator<__CLA_QGrp_states> GetEnumerator() { return RTLSupport.GetTypedEnumerator<__CLA_QGrp_states>(base.GetEnumerator()); }

        [ClassType(EClassType.Group)]
        public class __CLA_QGrp_states : CGroup, IClaClass, IQRecord
        {
            /// <summary>
            /// abr is idx 0 and label is idx 1; both compare as text through string.CompareTo, like
            /// the string keys of the queues above.
            /// </summary>
            public ClaString abr = new ClaString(ClaString.EStringKind.String);
            public ClaString label = new ClaString(ClaString.EStringKind.String);
            private int __CLA___AuxKey;
            public __CLA_QGrp_states(string pre) : base(pre) { }
            /// <summary>
            /// Both strings are cloned, so a copied state entry has its own abbreviation and its
            /// own name.
            /// </summary>
            public override CGroup __CLA____Clone()
            {
                var g = (__CLA_QGrp_states)base.__CLA____Clone();
                g.abr = (ClaString)abr.Clone();
                g.label = (ClaString)label.Clone();
                return g;
            }
            public override void ___CLA_CopyFrom(object grpFrom)
            {
                var f = (__CLA_QGrp_states)grpFrom;
                abr.AssignString(f.abr); label.AssignString(f.label);
            }
            public int __CLA___Compare(IQRecord grp, int idx)
            {
                var o = (__CLA_QGrp_states)grp;
                switch (idx)
                {
                    case 0: return abr.ToString().CompareTo(o.abr.ToString());
                    case 1: return label.ToString().CompareTo(o.label.ToString());
                    default: throw new ArgumentOutOfRangeException();
                }
            }
            public void __CLA___SetAuxKey(int auxKey) { __CLA___AuxKey = auxKey; }
            public int __CLA___GetAuxKey() { return __CLA___AuxKey; }
            /// <summary>
            /// As in every group here, the IQRecord clone and copy defer to the CGroup methods, so
            /// any change to cloning or copying belongs in __CLA____Clone and ___CLA_CopyFrom.
            /// </summary>
            public IQRecord __CLA___Clone() { return (IQRecord)__CLA____Clone(); }
            public void __CLA___CopyFrom(IQRecord grp) { __CLA_CopyFrom(grp); }
        }
    }

    /// <summary>One level/rate pair of a tranche factor formula (GlobalFileDefine holds five).</summary>
    [ClassType(EClassType.Group)]
    internal class tfvars : CGroup, IClaClass
    {
        /// <summary>
        /// Plain doubles that start at 0.0. tfvars does not implement IQRecord and has no compare
        /// or aux key, so it cannot serve as a queue record; it lives only in the array of five in
        /// GlobalFileDefine.
        /// </summary>
        public double level;
        public double rate;
        /// <summary>
        /// Casts grpFrom to tfvars, so copying from another group type throws InvalidCastException;
        /// level and rate are copied by value.
        /// </summary>
        public override void ___CLA_CopyFrom(object grpFrom)
        {
            var f = (tfvars)grpFrom;
            level = f.level; rate = f.rate;
        }
    }
}
