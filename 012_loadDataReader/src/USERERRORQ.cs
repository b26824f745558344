/*
 * Defines a queue whose rows pair an integer casecaseid with a C-string errstr, built on the
 * Clarion runtime CQueue and CGroup types. The constructor places one record object in m_rec, and
 * __CLA_RECORD returns it typed, so callers set or read the current row through that object. The
 * nested record class gives the runtime per-row setup, cloning, copying from another row,
 * comparison of one field by index and an auxiliary integer key. GetEnumerator wraps the base
 * enumerator so iteration yields the record type.
 */
using System;
using System.Collections.Generic;
using Clarion;
namespace loadDataReader
{
    #region Clarion__Queues___CLRQUEUE_UserErrorQ
    [ClassType(EClassType.NotType | EClassType.NoSuper)]
    [NotTypeOnly]
    internal class UserErrorQ : CQueue, IClaClass, IEnumerable<UserErrorQ.__CLA_QGrp_UserErrorQ>
    {
        /// <summary>
        /// Kept empty at queue level; the row's field names are on the nested record class.
        /// </summary>
        public static new string[] __CLA____FldNames;
        public static new System.Collections.Hashtable __CLA____FldExtNames;

        static UserErrorQ()
        {
            __CLA____FldNames = new string[0];
            __CLA____FldExtNames = new System.Collections.Hashtable();
        }

        #region Clarion__Groups___UserErrorQ
        [ClassType(EClassType.NoSuper)]
        public class __CLA_QGrp_UserErrorQ : CGroup, IClaClass, IQRecord
        {
            #region UserErrorQ.RECORD._GrpInfo
            public static new string[] __CLA____FldNames;
            public static new System.Collections.Hashtable __CLA____FldExtNames;
            public static System.Collections.Hashtable __CLA____FldExtNamesID;

            static __CLA_QGrp_UserErrorQ()
            {
                // Index order for __CLA___Compare: 0 casecaseid, 1 errstr.
                __CLA____FldNames = new string[] { "casecaseid", "errstr" };

                __CLA____FldExtNames = new System.Collections.Hashtable();
                __CLA____FldExtNamesID = new System.Collections.Hashtable();
            }
            #endregion UserErrorQ.RECORD._GrpInfo
            #region UserErrorQ.RECORD.Initialization
            public __CLA_QGrp_UserErrorQ(string pre) : base(pre)
            {
                __CLA___ClaInit();
            }

            public __CLA_QGrp_UserErrorQ(string pre, ref uint offset, int sz) : base(pre, ref offset, sz)
            {
                __CLA___ClaInit();
            }

            public __CLA_QGrp_UserErrorQ()
            {
                __CLA___ClaInit();
            }

            /// <summary>
            /// Shared by all three constructors, so each new row has casecaseid 0 and its own new
            /// CLASSIC-kind errstr.
            /// </summary>
            private void __CLA___ClaInit()
            {
				casecaseid = 0;
				errstr = new ClaString(ClaString.EStringKind.CLASSIC);
			}
            #endregion UserErrorQ.RECORD.Initialization
            #region UserErrorQ.RECORD._'.Clone'
            public override CGroup __CLA____Clone()
            {
                // The copy's errstr is replaced by errstr.Clone(), so it refers to the object that
                // call returned and not to this row's errstr.
                __CLA_QGrp_UserErrorQ rv = (__CLA_QGrp_UserErrorQ)base.__CLA____Clone();
				rv.errstr = (ClaString)(errstr.Clone());

                return rv;
            }
            #endregion UserErrorQ.RECORD._'.Clone'
            #region UserErrorQ.RECORD._'.CopyFrom'
            /// <summary>
            /// casecaseid is assigned and errstr is filled through AssignString, which keeps this
            /// row's ClaString reference unchanged. A grpFrom of another type throws
            /// InvalidCastException.
            /// </summary>
            public override void ___CLA_CopyFrom(object grpFrom)
            {
                __CLA_QGrp_UserErrorQ rv = (__CLA_QGrp_UserErrorQ)grpFrom;

                base.___CLA_CopyFrom(grpFrom);
				casecaseid = rv.casecaseid;
				errstr.AssignString(rv.errstr);
			}
            #endregion UserErrorQ.RECORD._'.CopyFrom'
            #region UserErrorQ.RECORD._'.Compare'
            /// <summary>
            /// idx 0 compares casecaseid as integers, so 4 against 9 gives a negative result. idx 1
            /// compares errstr text through the culture-sensitive string.CompareTo. Any other idx
            /// throws ArgumentOutOfRangeException.
            /// </summary>
            public int __CLA___Compare(IQRecord grp, int idx)
            {
                __CLA_QGrp_UserErrorQ rv = (__CLA_QGrp_UserErrorQ)grp;

                switch (idx)
                {
                    case 0:
					{
						return ((IComparable)casecaseid).CompareTo(rv.casecaseid);
					}
                    case 1:
					{
						return (errstr.ToString()).CompareTo(rv.errstr.ToString());
					}
					default:
						throw new ArgumentOutOfRangeException();
                }
            }
            #endregion UserErrorQ.RECORD._'.Compare'
			/// <summary>
			/// Extra integer per row that this class only stores and returns.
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
            /// An IQRecord that is not a CGroup throws InvalidCastException at the cast.
            /// </summary>
            public void __CLA___CopyFrom(IQRecord grp)
            {
                base.__CLA_CopyFrom((CGroup)grp);
            }
            void IClaClass.__CLA_CopyFrom(object f)
            {
                base.__CLA_CopyFrom(f);
            }

            #region Clarion.Source.Files___Schemas.UserErrorQ.Field.RECORD.caseid
            [ClaOffset(1)]
            [ClaGroupOffset(0)]
            public int casecaseid;
            #endregion
            #region Clarion.Source.Files___Schemas.UserErrorQ.Field.RECORD.errstr
            [ClaOffset(2)]
            [ClaType(EClaType.Cstring)]
            [ClaGroupOffset(0)]
            [FieldValueType(EFieldValueType.String)]
            public ClaString errstr;
            #endregion
        }

        /// <summary>
        /// The cast relies on __CLA___ClaInit setting m_rec to this record type.
        /// </summary>
        public new __CLA_QGrp_UserErrorQ __CLA_RECORD
        {
            get
            {
                return (__CLA_QGrp_UserErrorQ)m_rec;
            }
        }
        #endregion Clarion__Groups___UserErrorQ
        #region UserErrorQ.QUEUE.Initialization
        public UserErrorQ()
        {
            __CLA___ClaInit();
        }
        private void __CLA___ClaInit()
        {
            m_rec = new __CLA_QGrp_UserErrorQ(null);
        }
        #endregion UserErrorQ.QUEUE.Initialization
        #region UserErrorQ.QUEUE._'.CopyFrom'
        /// <summary>
        /// After the base queue copy, the source queue's current record is copied into this queue's
        /// own record object, and m_rec keeps the same instance.
        /// </summary>
        public override void __CLA_CopyFrom(object grpFrom)
        {
            UserErrorQ rv = (UserErrorQ)grpFrom;
            base.__CLA_CopyFrom(grpFrom);

            m_rec.__CLA_CopyFrom(rv.m_rec);

        }
        #endregion UserErrorQ.QUEUE._'.CopyFrom'

        #region UserErrorQ.QUEUE._'.GetTypeProperties'
        public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp)
        {
            return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
        }

        #endregion UserErrorQ.QUEUE._'.GetTypeProperties'

        #region IEnumerable members

        /// <summary>
        /// Hides the base GetEnumerator with a typed wrapper, so foreach yields
        /// __CLA_QGrp_UserErrorQ rows.
        /// </summary>
        public virtual new IEnumerator<__CLA_QGrp_UserErrorQ> GetEnumerator()
        {
            return RTLSupport.GetTypedEnumerator<__CLA_QGrp_UserErrorQ>(base.GetEnumerator());
        }

        #endregion
    }
    #endregion Clarion__Queues___CLRQUEUE_UserErrorQ
}
