/*
 * Defines two queues for the Clarion runtime. SkipCaseQ rows pair an integer case id with an error
 * string, and GroupQ rows hold five integers in a fixed 20-byte block. Each queue creates its one
 * record object in m_rec in its constructor and returns it typed through __CLA_RECORD, so callers
 * fill or read the current row through that object. The nested record classes handle setup,
 * cloning, copying and comparison of one field by index. GroupQ's record also writes and reads its
 * fields in a CGroupBuffer in four-byte steps. Its Store, Retrieve and GetSize methods and its
 * offset attributes must keep the same field order for a row to round-trip.
 */
using System;
using System.Collections.Generic;
using Clarion;
namespace loadDataReader
{
    #region Clarion__Queues___CLRQUEUE_SkipCaseQ
    [ClassType(EClassType.NotType | EClassType.NoSuper)]
    [NotTypeOnly]
    internal class SkipCaseQ : CQueue, IClaClass, IEnumerable<SkipCaseQ.__CLA_QGrp_SkipCaseQ>
    {
        /// <summary>
        /// Queue-level name list and external-name table start empty; the row's names are set on
        /// the nested record class.
        /// </summary>
        public static new string[] __CLA____FldNames;
        public static new System.Collections.Hashtable __CLA____FldExtNames;

        static SkipCaseQ()
        {
            __CLA____FldNames = new string[0];
            __CLA____FldExtNames = new System.Collections.Hashtable();
        }

        #region Clarion__Groups___SkipCaseQ
        [ClassType(EClassType.NoSuper)]
        public class __CLA_QGrp_SkipCaseQ : CGroup, IClaClass, IQRecord
        {
            #region SkipCaseQ.RECORD._GrpInfo
            public static new string[] __CLA____FldNames;
            public static new System.Collections.Hashtable __CLA____FldExtNames;
            public static System.Collections.Hashtable __CLA____FldExtNamesID;

            static __CLA_QGrp_SkipCaseQ()
            {
                // Index order used by __CLA___Compare: 0 is casecaseid and 1 is errstr.
                __CLA____FldNames = new string[] { "casecaseid", "errstr" };

                __CLA____FldExtNames = new System.Collections.Hashtable();
                __CLA____FldExtNamesID = new System.Collections.Hashtable();
            }
            #endregion SkipCaseQ.RECORD._GrpInfo
            #region SkipCaseQ.RECORD.Initialization
            public __CLA_QGrp_SkipCaseQ(string pre) : base(pre)
            {
                __CLA___ClaInit();
            }

            public __CLA_QGrp_SkipCaseQ(string pre, ref uint offset, int sz) : base(pre, ref offset, sz)
            {
                __CLA___ClaInit();
            }

            public __CLA_QGrp_SkipCaseQ()
            {
                __CLA___ClaInit();
            }

            /// <summary>
            /// Every constructor ends here, so a new row has casecaseid 0 and its own new
            /// CLASSIC-kind errstr.
            /// </summary>
            private void __CLA___ClaInit()
            {
				casecaseid = 0;
				errstr = new ClaString(ClaString.EStringKind.CLASSIC);
			}
            #endregion SkipCaseQ.RECORD.Initialization
            #region SkipCaseQ.RECORD._'.Clone'
            public override CGroup __CLA____Clone()
            {
                // After the base clone, the copy gets errstr.Clone(), so its errstr field refers
                // to the object that call returned and not to this row's string.
                __CLA_QGrp_SkipCaseQ rv = (__CLA_QGrp_SkipCaseQ)base.__CLA____Clone();
				rv.errstr = (ClaString)(errstr.Clone());

                return rv;
            }
            #endregion SkipCaseQ.RECORD._'.Clone'
            #region SkipCaseQ.RECORD._'.CopyFrom'
            /// <summary>
            /// casecaseid is assigned, while errstr is filled through AssignString into this row's
            /// existing ClaString, so the errstr reference does not change. A grpFrom of another
            /// type throws InvalidCastException at the cast.
            /// </summary>
            public override void ___CLA_CopyFrom(object grpFrom)
            {
                __CLA_QGrp_SkipCaseQ rv = (__CLA_QGrp_SkipCaseQ)grpFrom;

                base.___CLA_CopyFrom(grpFrom);
				casecaseid = rv.casecaseid;
				errstr.AssignString(rv.errstr);
			}
            #endregion SkipCaseQ.RECORD._'.CopyFrom'
            #region SkipCaseQ.RECORD._'.Compare'
            /// <summary>
            /// idx 0 orders by casecaseid as integers, so 7 against 2 gives a positive result. idx
            /// 1 orders by errstr text through the culture-sensitive string.CompareTo. Any other
            /// idx throws ArgumentOutOfRangeException.
            /// </summary>
            public int __CLA___Compare(IQRecord grp, int idx)
            {
                __CLA_QGrp_SkipCaseQ rv = (__CLA_QGrp_SkipCaseQ)grp;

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
            #endregion SkipCaseQ.RECORD._'.Compare'
			/// <summary>
			/// Per-row integer that this class only stores and hands back.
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
            /// The cast to CGroup throws InvalidCastException for an IQRecord of another kind.
            /// </summary>
            public void __CLA___CopyFrom(IQRecord grp)
            {
                base.__CLA_CopyFrom((CGroup)grp);
            }
            void IClaClass.__CLA_CopyFrom(object f)
            {
                base.__CLA_CopyFrom(f);
            }

            #region Clarion.Source.Files___Schemas.SkipCaseQ.Field.RECORD.caseid
            [ClaOffset(1)]
            [ClaGroupOffset(0)]
            public int casecaseid;
            #endregion
            #region Clarion.Source.Files___Schemas.SkipCaseQ.Field.RECORD.errstr
            [ClaOffset(2)]
            [ClaType(EClaType.Cstring)]
            [ClaGroupOffset(0)]
            [FieldValueType(EFieldValueType.String)]
            public ClaString errstr;
            #endregion
        }

        /// <summary>
        /// Typed access to m_rec, which the queue's __CLA___ClaInit sets to this record type.
        /// </summary>
        public new __CLA_QGrp_SkipCaseQ __CLA_RECORD
        {
            get
            {
                return (__CLA_QGrp_SkipCaseQ)m_rec;
            }
        }
        #endregion Clarion__Groups___SkipCaseQ
        #region SkipCaseQ.QUEUE.Initialization
        public SkipCaseQ()
        {
            __CLA___ClaInit();
        }
        private void __CLA___ClaInit()
        {
            m_rec = new __CLA_QGrp_SkipCaseQ(null);
        }
        #endregion SkipCaseQ.QUEUE.Initialization
        #region SkipCaseQ.QUEUE._'.CopyFrom'
        /// <summary>
        /// The base queue copy runs first, then the source's current record is copied into this
        /// queue's record object in place.
        /// </summary>
        public override void __CLA_CopyFrom(object grpFrom)
        {
            SkipCaseQ rv = (SkipCaseQ)grpFrom;
            base.__CLA_CopyFrom(grpFrom);

            m_rec.__CLA_CopyFrom(rv.m_rec);

        }
        #endregion SkipCaseQ.QUEUE._'.CopyFrom'

        #region SkipCaseQ.QUEUE._'.GetTypeProperties'
        public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp)
        {
            return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
        }

        #endregion SkipCaseQ.QUEUE._'.GetTypeProperties'

        #region IEnumerable members

        /// <summary>
        /// Typed wrapper over the base enumerator, so foreach yields __CLA_QGrp_SkipCaseQ rows.
        /// </summary>
        public virtual new IEnumerator<__CLA_QGrp_SkipCaseQ> GetEnumerator()
        {
            return RTLSupport.GetTypedEnumerator<__CLA_QGrp_SkipCaseQ>(base.GetEnumerator());
        }

        #endregion
    }
    #endregion Clarion__Queues___CLRQUEUE_SkipCaseQ
    #region Clarion__Queues___CLRQUEUE_GroupQ
    /// <summary>
    /// The group size of 20 equals five four-byte integers, the same total that GetSize returns.
    /// </summary>
    [ClassType(EClassType.NotType | EClassType.NoSuper)]
    [ClaGroupOffset(0)]
    [ClaGroupSize(20)]
    [NotTypeOnly]
    internal class GroupQ : CQueue, IClaClass, IEnumerable<GroupQ.__CLA_QGrp_GroupQ>
    {
        public static new string[] __CLA____FldNames;
        public static new System.Collections.Hashtable __CLA____FldExtNames;

        static GroupQ()
        {
            __CLA____FldNames = new string[0];
            __CLA____FldExtNames = new System.Collections.Hashtable();
        }

        #region Clarion__Groups___GroupQ
        [ClassType(EClassType.NoSuper)]
        [ClaGroupOffset(0)]
        [ClaGroupSize(20)]
        public class __CLA_QGrp_GroupQ : CGroup, IClaClass, IQRecord
        {
            #region GroupQ.RECORD._GrpInfo
            public static new string[] __CLA____FldNames;
            public static new System.Collections.Hashtable __CLA____FldExtNames;
            public static System.Collections.Hashtable __CLA____FldExtNamesID;

            static __CLA_QGrp_GroupQ()
            {
                // Index order for __CLA___Compare: 0 caseid, 1 newgrpid, 2 oldgrpid, 3 ecogrp, 4
                // sp.
                __CLA____FldNames = new string[] { "caseid", "newgrpid", "oldgrpid", "ecogrp", "sp" };

                __CLA____FldExtNames = new System.Collections.Hashtable();
                __CLA____FldExtNamesID = new System.Collections.Hashtable();
            }
            #endregion GroupQ.RECORD._GrpInfo
            #region GroupQ.RECORD.Initialization
            public __CLA_QGrp_GroupQ(string pre) : base(pre)
            {
                __CLA___ClaInit();
            }

            public __CLA_QGrp_GroupQ(string pre, ref uint offset, int sz) : base(pre, ref offset, sz)
            {
                __CLA___ClaInit();
            }

            public __CLA_QGrp_GroupQ()
            {
                __CLA___ClaInit();
            }

            /// <summary>
            /// Each constructor ends here, so a new row has all five integers set to 0.
            /// </summary>
            private void __CLA___ClaInit()
            {
                uint __CLA____CurOffset = m_offset;
				caseid = 0;
				RTLSupport.ModOffset(ref __CLA____CurOffset, 4);
				newgrpid = 0;
				RTLSupport.ModOffset(ref __CLA____CurOffset, 4);
				oldgrpid = 0;
				RTLSupport.ModOffset(ref __CLA____CurOffset, 4);
				ecogrp = 0;
				RTLSupport.ModOffset(ref __CLA____CurOffset, 4);
				sp = 0;
				RTLSupport.ModOffset(ref __CLA____CurOffset, 4);
			}
            #endregion GroupQ.RECORD.Initialization
            #region GroupQ.RECORD._'.Clone'
            /// <summary>
            /// No field holds a reference object, so the base clone is returned with no further
            /// work.
            /// </summary>
            public override CGroup __CLA____Clone()
            {
                __CLA_QGrp_GroupQ rv = (__CLA_QGrp_GroupQ)base.__CLA____Clone();

                return rv;
            }
            #endregion GroupQ.RECORD._'.Clone'
            #region GroupQ.RECORD._'.CopyFrom'
            /// <summary>
            /// All five fields are plain integers and are copied by assignment after the base copy.
            /// A source of another type throws InvalidCastException at the cast.
            /// </summary>
            public override void ___CLA_CopyFrom(object grpFrom)
            {
                __CLA_QGrp_GroupQ rv = (__CLA_QGrp_GroupQ)grpFrom;

                base.___CLA_CopyFrom(grpFrom);
				caseid = rv.caseid;
				newgrpid = rv.newgrpid;
				oldgrpid = rv.oldgrpid;
				ecogrp = rv.ecogrp;
				sp = rv.sp;
			}
            #endregion GroupQ.RECORD._'.CopyFrom'
            #region GroupQ.RECORD._'.Store'
            /// <summary>
            /// Writes the five integers in field order starting at the given offset, moving 4 bytes
            /// after each. The return value is the offset just past sp. Starting at 0, caseid goes
            /// to 0, newgrpid to 4, oldgrpid to 8, ecogrp to 12 and sp to 16, and 20 is returned. A
            /// different order here than in __CLA____Retrieve would mix up fields on a round trip.
            /// </summary>
            public int __CLA____Store(CGroupBuffer __buf, int __CLA___offset)
            {
                __buf.SetSystem_Int32(caseid, __CLA___offset);
                __CLA___offset += 4;
                __buf.SetSystem_Int32(newgrpid, __CLA___offset);
                __CLA___offset += 4;
                __buf.SetSystem_Int32(oldgrpid, __CLA___offset);
                __CLA___offset += 4;
                __buf.SetSystem_Int32(ecogrp, __CLA___offset);
                __CLA___offset += 4;
                __buf.SetSystem_Int32(sp, __CLA___offset);
                __CLA___offset += 4;
                return __CLA___offset;
            }
            #endregion GroupQ.RECORD._'.Store'
            #region GroupQ.RECORD._'.Retrieve'
            /// <summary>
            /// Reads the fields back in the same order and steps that __CLA____Store used.
            /// OnPropertyChanged is raised only after all five values are loaded, so listeners see
            /// the whole row. The return value is the offset past sp.
            /// </summary>
            public int __CLA____Retrieve(CGroupBuffer __buf, int __CLA___offset)
            {
                __buf.GetSystem_Int32(ref caseid, __CLA___offset);
                __CLA___offset += 4;
                __buf.GetSystem_Int32(ref newgrpid, __CLA___offset);
                __CLA___offset += 4;
                __buf.GetSystem_Int32(ref oldgrpid, __CLA___offset);
                __CLA___offset += 4;
                __buf.GetSystem_Int32(ref ecogrp, __CLA___offset);
                __CLA___offset += 4;
                __buf.GetSystem_Int32(ref sp, __CLA___offset);
                __CLA___offset += 4;

                OnPropertyChanged();
                return __CLA___offset;
            }
            #endregion GroupQ.RECORD._'.Retrieve'
            #region GroupQ.RECORD._'.GetSize'
            /// <summary>
            /// 5 fields × 4 bytes = 20, which matches ClaGroupSize and the offset that
            /// __CLA____Store returns from 0.
            /// </summary>
            public override int __CLA___GetSize()
            {
                int __CLA____Size = 0;
                __CLA____Size += 4; // caseid
                __CLA____Size += 4; // newgrpid
                __CLA____Size += 4; // oldgrpid
                __CLA____Size += 4; // ecogrp
                __CLA____Size += 4; // sp
                return __CLA____Size;
            }
            #endregion GroupQ.RECORD._'.GetSize'
            #region GroupQ.RECORD._'.Store'
            /// <summary>
            /// A whole-row store always starts at buffer offset 0.
            /// </summary>
            public override void __CLA___Store(CGroupBuffer __buf)
            {
                this.__CLA____Store(__buf, 0);
            }
            #endregion GroupQ.RECORD._'.Store'
            #region GroupQ.RECORD._'.Retrieve'
            /// <summary>
            /// A whole-row load reads from offset 0, matching __CLA___Store.
            /// </summary>
            public override void __CLA___Retrieve(CGroupBuffer __buf)
            {
                this.__CLA____Retrieve(__buf, 0);
            }
            #endregion GroupQ.RECORD._'.Retrieve'
            #region GroupQ.RECORD._'.Compare'
            /// <summary>
            /// idx picks the field to order by, each compared as an int. For idx 2, an oldgrpid of
            /// 10 against 10 gives 0. An idx outside 0 to 4 throws ArgumentOutOfRangeException.
            /// </summary>
            public int __CLA___Compare(IQRecord grp, int idx)
            {
                __CLA_QGrp_GroupQ rv = (__CLA_QGrp_GroupQ)grp;

                switch (idx)
                {
                    case 0:
					{
						return ((IComparable)caseid).CompareTo(rv.caseid);
					}
                    case 1:
					{
						return ((IComparable)newgrpid).CompareTo(rv.newgrpid);
					}
                    case 2:
					{
						return ((IComparable)oldgrpid).CompareTo(rv.oldgrpid);
					}
                    case 3:
					{
						return ((IComparable)ecogrp).CompareTo(rv.ecogrp);
					}
                    case 4:
					{
						return ((IComparable)sp).CompareTo(rv.sp);
					}
					default:
						throw new ArgumentOutOfRangeException();
                }
            }
            #endregion GroupQ.RECORD._'.Compare'
			/// <summary>
			/// Extra integer held per row; it is only set and read here.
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
            /// Forwards to the base CGroup copy; an IQRecord that is not a CGroup fails the cast.
            /// </summary>
            public void __CLA___CopyFrom(IQRecord grp)
            {
                base.__CLA_CopyFrom((CGroup)grp);
            }
            void IClaClass.__CLA_CopyFrom(object f)
            {
                base.__CLA_CopyFrom(f);
            }

            #region Clarion.Source.Organizational_Code.GroupQ.Field.RECORD.caseid
            /// <summary>
            /// The byte offsets 0, 4, 8, 12 and 16 on these fields match where __CLA____Store
            /// writes each one when it starts at 0.
            /// </summary>
            [ClaOffset(1)]
            [ClaGroupOffset(0)]
            public int caseid;
            #endregion
            #region Clarion.Source.Organizational_Code.GroupQ.Field.RECORD.newgrpid
            [ClaOffset(2)]
            [ClaGroupOffset(4)]
            public int newgrpid;
            #endregion
            #region Clarion.Source.Organizational_Code.GroupQ.Field.RECORD.oldgrpid
            [ClaOffset(3)]
            [ClaGroupOffset(8)]
            public int oldgrpid;
            #endregion
            #region Clarion.Source.Organizational_Code.GroupQ.Field.RECORD.ecogrp
            [ClaOffset(4)]
            [ClaGroupOffset(12)]
            public int ecogrp;
            #endregion
            #region Clarion.Source.Organizational_Code.GroupQ.Field.RECORD.sp
            [ClaOffset(5)]
            [ClaGroupOffset(16)]
            public int sp;
            #endregion
        }

        /// <summary>
        /// The cast is valid because __CLA___ClaInit sets m_rec to this record type.
        /// </summary>
        public new __CLA_QGrp_GroupQ __CLA_RECORD
        {
            get
            {
                return (__CLA_QGrp_GroupQ)m_rec;
            }
        }
        #endregion Clarion__Groups___GroupQ
        #region GroupQ.QUEUE.Initialization
        public GroupQ()
        {
            __CLA___ClaInit();
        }
        private void __CLA___ClaInit()
        {
            m_rec = new __CLA_QGrp_GroupQ(null);
        }
        #endregion GroupQ.QUEUE.Initialization
        #region GroupQ.QUEUE._'.CopyFrom'
        /// <summary>
        /// Base queue copy first, then the source's current record is copied into this queue's
        /// existing record object.
        /// </summary>
        public override void __CLA_CopyFrom(object grpFrom)
        {
            GroupQ rv = (GroupQ)grpFrom;
            base.__CLA_CopyFrom(grpFrom);

            m_rec.__CLA_CopyFrom(rv.m_rec);

        }
        #endregion GroupQ.QUEUE._'.CopyFrom'

        #region GroupQ.QUEUE._'.GetTypeProperties'
        public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp)
        {
            return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
        }

        #endregion GroupQ.QUEUE._'.GetTypeProperties'

        #region IEnumerable members

        /// <summary>
        /// Wraps the base enumerator so foreach yields __CLA_QGrp_GroupQ rows typed.
        /// </summary>
        public virtual new IEnumerator<__CLA_QGrp_GroupQ> GetEnumerator()
        {
            return RTLSupport.GetTypedEnumerator<__CLA_QGrp_GroupQ>(base.GetEnumerator());
        }

        #endregion
    }
    #endregion Clarion__Queues___CLRQUEUE_GroupQ
}
