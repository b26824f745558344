/*
 * Defines a queue whose rows pair an integer newid with a C-string label, built on the Clarion
 * runtime CQueue and CGroup types. The queue creates one record object in m_rec in its
 * constructor, and __CLA_RECORD returns that object typed, so callers fill or read the current row
 * through its fields. The nested record class supplies what the queue runtime calls on a row:
 * field setup, cloning, copying from another row, comparison of one field by index, and an
 * auxiliary integer key. Enumeration wraps the base enumerator so each item comes back typed as
 * the record class.
 */
using System;
using System.Collections.Generic;
using Clarion;
namespace loadDataReader
{
    #region Clarion__Queues___CLRQUEUE_CorpCurrQ
    [ClassType(EClassType.NotType | EClassType.NoSuper)]
    [NotTypeOnly]
    internal class CorpCurrQ : CQueue, IClaClass, IEnumerable<CorpCurrQ.__CLA_QGrp_CorpCurrQ>
    {
        /// <summary>
        /// The queue level keeps an empty name list and an empty external-name table; the row's
        /// field names are set on the nested record class.
        /// </summary>
        public static new string[] __CLA____FldNames;
        public static new System.Collections.Hashtable __CLA____FldExtNames;

        static CorpCurrQ()
        {
            __CLA____FldNames = new string[0];
            __CLA____FldExtNames = new System.Collections.Hashtable();
        }

        #region Clarion__Groups___CorpCurrQ
        [ClassType(EClassType.NoSuper)]
        public class __CLA_QGrp_CorpCurrQ : CGroup, IClaClass, IQRecord
        {
            #region CorpCurrQ.RECORD._GrpInfo
            public static new string[] __CLA____FldNames;
            public static new System.Collections.Hashtable __CLA____FldExtNames;
            public static System.Collections.Hashtable __CLA____FldExtNamesID;

            static __CLA_QGrp_CorpCurrQ()
            {
                // Names are in index order, with 0 for newid and 1 for label, the same indexes
                // that __CLA___Compare switches on.
                __CLA____FldNames = new string[] { "newid", "label" };

                __CLA____FldExtNames = new System.Collections.Hashtable();
                __CLA____FldExtNamesID = new System.Collections.Hashtable();
            }
            #endregion CorpCurrQ.RECORD._GrpInfo
            #region CorpCurrQ.RECORD.Initialization
            public __CLA_QGrp_CorpCurrQ(string pre) : base(pre)
            {
                __CLA___ClaInit();
            }

            public __CLA_QGrp_CorpCurrQ(string pre, ref uint offset, int sz) : base(pre, ref offset, sz)
            {
                __CLA___ClaInit();
            }

            public __CLA_QGrp_CorpCurrQ()
            {
                __CLA___ClaInit();
            }

            /// <summary>
            /// All three constructors end here, whichever base constructor ran first. So each new
            /// record starts with newid 0 and its own new CLASSIC-kind label.
            /// </summary>
            private void __CLA___ClaInit()
            {
				newid = 0;
				label = new ClaString(ClaString.EStringKind.CLASSIC);
			}
			#endregion CorpCurrQ.RECORD.Initialization
			#region CorpCurrQ.RECORD._'.Clone'
			public override CGroup __CLA____Clone()
            {
                // The base clone is finished by giving the copy label.Clone(), so the copy's label
                // field refers to the object that call returned and not to this record's label.
                __CLA_QGrp_CorpCurrQ rv = (__CLA_QGrp_CorpCurrQ)base.__CLA____Clone();
				rv.label = (ClaString)(label.Clone());

                return rv;
            }
            #endregion CorpCurrQ.RECORD._'.Clone'
            #region CorpCurrQ.RECORD._'.CopyFrom'
            /// <summary>
            /// Copies newid by assignment and label through AssignString, which writes into this
            /// record's existing ClaString and leaves the label reference unchanged. A grpFrom of
            /// another type fails the cast with InvalidCastException.
            /// </summary>
            public override void ___CLA_CopyFrom(object grpFrom)
            {
                __CLA_QGrp_CorpCurrQ rv = (__CLA_QGrp_CorpCurrQ)grpFrom;

                base.___CLA_CopyFrom(grpFrom);
				newid = rv.newid;
				label.AssignString(rv.label);
			}
            #endregion CorpCurrQ.RECORD._'.CopyFrom'
            #region CorpCurrQ.RECORD._'.Compare'
            /// <summary>
            /// Compares one field with the same field of grp, chosen by idx. With idx 0 the int
            /// order of newid is used, so newid 3 against 5 gives a negative result. With idx 1 the
            /// label text is compared through string.CompareTo, which uses the current culture. Any
            /// other idx throws ArgumentOutOfRangeException.
            /// </summary>
            public int __CLA___Compare(IQRecord grp, int idx)
            {
                __CLA_QGrp_CorpCurrQ rv = (__CLA_QGrp_CorpCurrQ)grp;

                switch (idx)
                {
                    case 0:
					{
						return ((IComparable)newid).CompareTo(rv.newid);
					}
                    case 1:
					{
						return (label.ToString()).CompareTo(rv.label.ToString());
					}
					default:
						throw new ArgumentOutOfRangeException();
                }
            }
            #endregion CorpCurrQ.RECORD._'.Compare'
			/// <summary>
			/// Extra integer kept with each record; this class only stores it and returns it.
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
                return (IQRecord)__CLA____Clone();
            }
            /// <summary>
            /// Passes the row to the base CGroup copy as a CGroup, so an IQRecord that is not a
            /// CGroup throws InvalidCastException.
            /// </summary>
            public void __CLA___CopyFrom(IQRecord grp)
            {
                base.__CLA_CopyFrom((CGroup)grp);
            }
            void IClaClass.__CLA_CopyFrom(object f)
            {
                base.__CLA_CopyFrom(f);
            }
            #region Clarion.Source.Organizational_Code.CorpCurrQ.Field.RECORD.newid
            [ClaOffset(1)]
            [ClaGroupOffset(0)]
            public int newid;
            #endregion
            #region Clarion.Source.Organizational_Code.CorpCurrQ.Field.RECORD.label
            [ClaOffset(2)]
            [ClaType(EClaType.Cstring)]
            [ClaGroupOffset(0)]
            [FieldValueType(EFieldValueType.String)]
            public ClaString label;
            #endregion
        }

        /// <summary>
        /// The cast holds because the queue's __CLA___ClaInit sets m_rec to a record of this type.
        /// </summary>
        public new __CLA_QGrp_CorpCurrQ __CLA_RECORD
        {
            get
            {
                return (__CLA_QGrp_CorpCurrQ)m_rec;
            }
        }
        #endregion Clarion__Groups___CorpCurrQ
        #region CorpCurrQ.QUEUE.Initialization
        public CorpCurrQ()
        {
            __CLA___ClaInit();
        }
        private void __CLA___ClaInit()
        {
            m_rec = new __CLA_QGrp_CorpCurrQ(null);
        }
        #endregion CorpCurrQ.QUEUE.Initialization
        #region CorpCurrQ.QUEUE._'.CopyFrom'
        /// <summary>
        /// Runs the base queue copy first. It then copies the source queue's current record into
        /// this queue's own record object, and m_rec stays the same instance.
        /// </summary>
        public override void __CLA_CopyFrom(object grpFrom)
        {
            CorpCurrQ rv = (CorpCurrQ)grpFrom;
            base.__CLA_CopyFrom(grpFrom);

            m_rec.__CLA_CopyFrom(rv.m_rec);

        }
        #endregion CorpCurrQ.QUEUE._'.CopyFrom'

        #region CorpCurrQ.QUEUE._'.GetTypeProperties'
        public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp)
        {
            return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
        }

        #endregion CorpCurrQ.QUEUE._'.GetTypeProperties'

        #region IEnumerable members

        /// <summary>
        /// Hides the base GetEnumerator with one that wraps the base enumerator, so foreach yields
        /// __CLA_QGrp_CorpCurrQ items without casts.
        /// </summary>
        public virtual new IEnumerator<__CLA_QGrp_CorpCurrQ> GetEnumerator()
        {
            return RTLSupport.GetTypedEnumerator<__CLA_QGrp_CorpCurrQ>(base.GetEnumerator());
        }

        #endregion
    }
    #endregion Clarion__Queues___CLRQUEUE_CorpCurrQ
}
