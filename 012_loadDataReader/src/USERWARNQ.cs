/*
 * Defines a queue whose rows pair an integer casecaseid with a C-string errstr, built on the
 * Clarion runtime CQueue and CGroup types. The constructor places one record object in m_rec,
 * which __CLA_RECORD returns typed for filling or reading the current row. The nested record class
 * gives the runtime per-row setup, cloning, copying, comparison of one field by index and an
 * auxiliary integer key. GetEnumerator wraps the base enumerator so each item comes back as the
 * record type.
 */
using System;
using System.Collections.Generic;
using Clarion;
namespace loadDataReader
{
    #region Clarion__Queues___CLRQUEUE_UserWarnQ
    [ClassType(EClassType.NotType | EClassType.NoSuper)]
    [NotTypeOnly]
    internal class UserWarnQ : CQueue, IClaClass, IEnumerable<UserWarnQ.__CLA_QGrp_UserWarnQ>
    {
        /// <summary>
        /// Empty at queue level; the row's field names are set on the nested record class.
        /// </summary>
        public static new string[] __CLA____FldNames;
        public static new System.Collections.Hashtable __CLA____FldExtNames;

        static UserWarnQ()
        {
            __CLA____FldNames = new string[0];
            __CLA____FldExtNames = new System.Collections.Hashtable();
        }

        #region Clarion__Groups___UserWarnQ
        [ClassType(EClassType.NoSuper)]
        public class __CLA_QGrp_UserWarnQ : CGroup, IClaClass, IQRecord
        {
            #region UserWarnQ.RECORD._GrpInfo
            public static new string[] __CLA____FldNames;
            public static new System.Collections.Hashtable __CLA____FldExtNames;
            public static System.Collections.Hashtable __CLA____FldExtNamesID;

            static __CLA_QGrp_UserWarnQ()
            {
                // Index order used by __CLA___Compare: 0 casecaseid, 1 errstr.
                __CLA____FldNames = new string[] { "casecaseid", "errstr" };

                __CLA____FldExtNames = new System.Collections.Hashtable();
                __CLA____FldExtNamesID = new System.Collections.Hashtable();
            }
            #endregion UserWarnQ.RECORD._GrpInfo
            #region UserWarnQ.RECORD.Initialization
            public __CLA_QGrp_UserWarnQ(string pre) : base(pre)
            {
                __CLA___ClaInit();
            }

            public __CLA_QGrp_UserWarnQ(string pre, ref uint offset, int sz) : base(pre, ref offset, sz)
            {
                __CLA___ClaInit();
            }

            public __CLA_QGrp_UserWarnQ()
            {
                __CLA___ClaInit();
            }

            /// <summary>
            /// Every constructor ends here, so a new row starts with casecaseid 0 and its own new
            /// CLASSIC-kind errstr.
            /// </summary>
            private void __CLA___ClaInit()
            {
				casecaseid = 0;
				errstr = new ClaString(ClaString.EStringKind.CLASSIC);
			}
            #endregion UserWarnQ.RECORD.Initialization
            #region UserWarnQ.RECORD._'.Clone'
            public override CGroup __CLA____Clone()
            {
                // After the base clone, the copy's errstr is set to errstr.Clone(), so it refers
                // to the object that call returned and not to this row's errstr.
                __CLA_QGrp_UserWarnQ rv = (__CLA_QGrp_UserWarnQ)base.__CLA____Clone();
				rv.errstr = (ClaString)(errstr.Clone());

                return rv;
            }
            #endregion UserWarnQ.RECORD._'.Clone'
            #region UserWarnQ.RECORD._'.CopyFrom'
            /// <summary>
            /// casecaseid is assigned, while errstr is filled through AssignString into the
            /// existing ClaString, so the reference does not change. A source of another type
            /// throws InvalidCastException at the cast.
            /// </summary>
            public override void ___CLA_CopyFrom(object grpFrom)
            {
                __CLA_QGrp_UserWarnQ rv = (__CLA_QGrp_UserWarnQ)grpFrom;

                base.___CLA_CopyFrom(grpFrom);
				casecaseid = rv.casecaseid;
				errstr.AssignString(rv.errstr);
			}
            #endregion UserWarnQ.RECORD._'.CopyFrom'
            #region UserWarnQ.RECORD._'.Compare'
            /// <summary>
            /// The cases are listed with 1 before 0, but a switch matches by value, so idx 0 still
            /// compares casecaseid as integers and idx 1 compares errstr text through
            /// culture-sensitive string.CompareTo. For example, casecaseid 12 against 12 gives 0.
            /// Any other idx throws ArgumentOutOfRangeException.
            /// </summary>
            public int __CLA___Compare(IQRecord grp, int idx)
            {
                __CLA_QGrp_UserWarnQ rv = (__CLA_QGrp_UserWarnQ)grp;

                switch (idx)
                {
                    case 1:
					{
						return (errstr.ToString()).CompareTo(rv.errstr.ToString());
					}
                    case 0:
					{
						return ((IComparable)casecaseid).CompareTo(rv.casecaseid);
					}
					default:
						throw new ArgumentOutOfRangeException();
                }
            }
            #endregion UserWarnQ.RECORD._'.Compare'
			/// <summary>
			/// Per-row integer that this class only stores and returns.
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
            /// The cast to CGroup throws InvalidCastException for any IQRecord that is not a
            /// CGroup.
            /// </summary>
            public void __CLA___CopyFrom(IQRecord grp)
            {
                base.__CLA_CopyFrom((CGroup)grp);
            }
            void IClaClass.__CLA_CopyFrom(object f)
            {
                base.__CLA_CopyFrom(f);
            }

            #region Clarion.Source.Files___Schemas.UserWarnQ.Field.RECORD.caseid
            [ClaOffset(1)]
            [ClaGroupOffset(0)]
            public int casecaseid;
            #endregion
            #region Clarion.Source.Files___Schemas.UserWarnQ.Field.RECORD.errstr
            [ClaOffset(2)]
            [ClaType(EClaType.Cstring)]
            [ClaGroupOffset(0)]
            [FieldValueType(EFieldValueType.String)]
            public ClaString errstr;
            #endregion
        }

        /// <summary>
        /// The cast is valid because __CLA___ClaInit sets m_rec to this record type.
        /// </summary>
        public new __CLA_QGrp_UserWarnQ __CLA_RECORD
        {
            get
            {
                return (__CLA_QGrp_UserWarnQ)m_rec;
            }
        }
        #endregion Clarion__Groups___UserWarnQ
        #region UserWarnQ.QUEUE.Initialization
        public UserWarnQ()
        {
            __CLA___ClaInit();
        }
        private void __CLA___ClaInit()
        {
            m_rec = new __CLA_QGrp_UserWarnQ(null);
        }
        #endregion UserWarnQ.QUEUE.Initialization
        #region UserWarnQ.QUEUE._'.CopyFrom'
        /// <summary>
        /// The base queue copy runs first, then the source's current record is copied into this
        /// queue's record object in place.
        /// </summary>
        public override void __CLA_CopyFrom(object grpFrom)
        {
            UserWarnQ rv = (UserWarnQ)grpFrom;
            base.__CLA_CopyFrom(grpFrom);

            m_rec.__CLA_CopyFrom(rv.m_rec);

        }
        #endregion UserWarnQ.QUEUE._'.CopyFrom'

        #region UserWarnQ.QUEUE._'.GetTypeProperties'
        public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp)
        {
            return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
        }

        #endregion UserWarnQ.QUEUE._'.GetTypeProperties'

        #region IEnumerable members

        /// <summary>
        /// Typed wrapper over the base enumerator, so foreach yields __CLA_QGrp_UserWarnQ rows.
        /// </summary>
        public virtual new IEnumerator<__CLA_QGrp_UserWarnQ> GetEnumerator()
        {
            return RTLSupport.GetTypedEnumerator<__CLA_QGrp_UserWarnQ>(base.GetEnumerator());
        }

        #endregion
    }
    #endregion Clarion__Queues___CLRQUEUE_UserWarnQ
}
