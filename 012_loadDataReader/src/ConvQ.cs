/*
 * Defines a queue whose records carry a 16-bit Cvtid, a PSTRING label held in a ClaString, a
 * 32-bit CorpConventionID and a bool NewConv. As in the sibling queue types, the queue owns one
 * current record in m_rec, reached through __CLA_RECORD. It copies that record along with its own
 * state and enumerates entries as typed records. The label is the only reference-typed field, so
 * cloning and copying handle it apart from the value fields.
 */
#pragma warning disable 0628

using System;

using Clarion;

using Clarion.RTL;

using System.ComponentModel;

using System.Collections.Generic;




namespace loadDataReader
{
    [ClassType(EClassType.Normal)]
    [NotTypeOnly()]
    internal class ConvQ : CQueue, IClaClass, IEnumerable<ConvQ.__CLA_QGrp_ConvQ>
    {
        public static string[] __CLA____FldNames;
        public static System.Collections.Hashtable __CLA____FldExtNames;

        static ConvQ()
        {
            // Queue-level names stay empty; the field names are kept on __CLA_QGrp_ConvQ.
            __CLA____FldNames = new string[0];
            __CLA____FldExtNames = new System.Collections.Hashtable();
        }

        public ConvQ()
        {
            __CLA___ClaInit();
        }


        private void __CLA___ClaInit()
        {
            m_rec = new __CLA_QGrp_ConvQ((string)null);
        }

        public __CLA_QGrp_ConvQ __CLA_RECORD
        {
            get
            {
                return (__CLA_QGrp_ConvQ)m_rec;
            }
        }

        /// <summary>
        /// grpFrom must be a ConvQ. Base queue state is copied before the current record, which
        /// goes through the record's explicit IClaClass copy.
        /// </summary>
        public override void __CLA_CopyFrom(object grpFrom)
        {

            ConvQ _origRef = (ConvQ)grpFrom;
            base.__CLA_CopyFrom(grpFrom);
            ((IClaClass)m_rec).__CLA_CopyFrom(_origRef.m_rec);

        }

        public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(System.Type tp)
        {
            return CDataBindingSupport.GenPropertyList(tp);
        }

        /// <summary>
        /// Wraps the base enumerator so foreach over the queue yields __CLA_QGrp_ConvQ records.
        /// </summary>
        public new IEnumerator<__CLA_QGrp_ConvQ> GetEnumerator()
        {
            return RTLSupport.GetTypedEnumerator<__CLA_QGrp_ConvQ>(base.GetEnumerator());
        }


        [ClassType(EClassType.Group)]
        public class __CLA_QGrp_ConvQ : CGroup, IClaClass, IQRecord
        {

            /// <summary>
            /// The order matches ClaOffset 1 to 4 and Compare's indices 0 to 3.
            /// </summary>
            public static string[] __CLA____FldNames = { "Cvtid", "label", "CorpConventionID", "NewConv" };
            public static System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();

            [ClaGroupOffset(0)]
            [ClaOffset(1)]

            public short Cvtid;

            [ClaGroupOffset(0)]
            [ClaOffset(2)]
                	                [ClaType(EClaType.PSTRING)]

	                                [FieldValueType(EFieldValueType.Full)]
                	                public ClaString label;
            [ClaGroupOffset(0)]
            [ClaOffset(3)]

            public int CorpConventionID;
            [ClaGroupOffset(0)]
            [ClaOffset(4)]

            public bool NewConv;

            public static System.Collections.Hashtable __CLA____FldExtNamesID = new System.Collections.Hashtable();

            public __CLA_QGrp_ConvQ(string pre) : base(pre)
            {
                __CLA___ClaInit();
            }

            public __CLA_QGrp_ConvQ(string pre, ref uint offset, int sz) : base(pre, ref offset, sz)
            {
                __CLA___ClaInit();
            }


            public __CLA_QGrp_ConvQ()
            {
                __CLA___ClaInit();
            }


            private void __CLA___ClaInit()
            {
                Cvtid = 0;
                // Each record gets its own ClaString, so label is set before any copy or
                // comparison touches it.
                label = new Clarion.ClaString(Clarion.ClaString.EStringKind.Normal);
                CorpConventionID = 0;
                NewConv = false;
            }

            /// <summary>
            /// After the base clone, the copy's label is replaced with the object returned by
            /// label.Clone(), so the copy no longer holds this record's label reference.
            /// </summary>
            public override CGroup __CLA____Clone()
            {
                __CLA_QGrp_ConvQ _dest = (__CLA_QGrp_ConvQ)(base.__CLA____Clone());
                _dest.label = (Clarion.ClaString)label.Clone();
                return _dest;
            }

            public override void ___CLA_CopyFrom(object grpFrom)
            {

                __CLA_QGrp_ConvQ _origRef = (__CLA_QGrp_ConvQ)grpFrom;
                base.___CLA_CopyFrom(grpFrom);
                this.Cvtid = _origRef.Cvtid;
                // AssignString writes the source text into this record's existing ClaString and
                // does not take the source's object.
                this.label.AssignString(_origRef.label);
                this.CorpConventionID = _origRef.CorpConventionID;
                this.NewConv = _origRef.NewConv;

            }

            public IQRecord __CLA___Clone()
            {
              return (IQRecord)this.__CLA____Clone();
            }

            public void __CLA___CopyFrom(IQRecord grp)
            {
              base.__CLA_CopyFrom(grp);
            }

            /// <summary>
            /// idx 0 to 3 selects Cvtid, label, CorpConventionID or NewConv; any other index throws
            /// ArgumentOutOfRangeException. Labels are compared as .NET strings with
            /// string.CompareTo, which uses culture-sensitive ordering. For NewConv, false sorts
            /// before true.
            /// </summary>
            public int __CLA___Compare(IQRecord grp, int idx)
            {
                __CLA_QGrp_ConvQ _origRef = (__CLA_QGrp_ConvQ)grp;
                switch (idx)
                {
                    default:
                        throw new ArgumentOutOfRangeException();
                    case 1: return label.ToString().CompareTo(_origRef.label.ToString());
                    case 2: return CorpConventionID.CompareTo(_origRef.CorpConventionID);
                    case 0: return Cvtid.CompareTo(_origRef.Cvtid);
                    case 3: return NewConv.CompareTo(_origRef.NewConv);
                }
            }
            /// <summary>
            /// Kept and handed back exactly as set; no other member here uses it.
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

            void IClaClass.__CLA_CopyFrom(object f)
            {

                base.__CLA_CopyFrom(f);

            }

          }



    }



}

#pragma warning restore 0628
