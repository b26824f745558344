/*
 * Defines an in-memory queue of records that each hold an int Lse_id and two ClaString fields,
 * uniqueid and APICode. The queue creates one current record with a null prefix and exposes it
 * through __CLA_RECORD. The nested record class initializes its strings, copies and clones them by
 * value, and compares one field chosen by a zero-based index. Field index 0 is Lse_id, 1 is
 * uniqueid and 2 is APICode, both in __CLA____FldNames and in __CLA___Compare.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PRIVARA.Constants;
using PRIVARA.Common;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Tbm;
using PRIVARA.PhdSql.Tables.Corp;
using Clarion;

namespace loadDataReader
{
	[ClassTypeAttribute((EClassType)1)]
	[NotTypeOnly]
	internal class IDCodeQ : CQueue, IClaClass, IEnumerable<IDCodeQ.__CLA_QGrp_IDCodeQ>
	{
		public static string[] __CLA____FldNames;
		private void __CLA___ClaInit()
		{
			// A null prefix is passed, and all record access in this queue goes through m_rec cast
			// to __CLA_QGrp_IDCodeQ.
			m_rec=new __CLA_QGrp_IDCodeQ(null);
		}

		public static Hashtable __CLA____FldExtNames;
		static IDCodeQ()
		{
			__CLA____FldNames =(new string [0]{});;
			__CLA____FldExtNames  = new Hashtable();;
		}

		[ClassTypeAttribute((EClassType)0)]
		public class __CLA_QGrp_IDCodeQ : CGroup, IClaClass, IQRecord
		{
			public static string[] __CLA____FldNames;
			[ClaGroupOffsetAttribute(0)]
			[ClaOffset(1)]
			public int Lse_id;

			[FieldValueTypeAttribute(EFieldValueType.ClaString)]
			[ClaTypeAttribute(EClaType.String)]
			[ClaGroupOffsetAttribute(0)]
			[ClaOffset(2)]
			public ClaString uniqueid;

			[FieldValueTypeAttribute(EFieldValueType.ClaString)]
			[ClaTypeAttribute(EClaType.String)]
			[ClaGroupOffsetAttribute(0)]
			[ClaOffset(3)]
			public ClaString APICode;

			public static Hashtable __CLA____FldExtNames;

			private int __CLA___AuxKey;
			public __CLA_QGrp_IDCodeQ():base()
			{
				__CLA___ClaInit();
			}
			public __CLA_QGrp_IDCodeQ(string pre):base(pre)
			{
				__CLA___ClaInit();
			}
			public __CLA_QGrp_IDCodeQ(string pre, ref uint offset, int sz):base(pre,ref offset,sz)
			{
				__CLA___ClaInit();
			}
			private void __CLA___ClaInit()
			{
				Lse_id=0;
				// Each string field gets its own Normal-kind ClaString, so the fields are never
				// null after any constructor runs.
				uniqueid=new ClaString(ClaString.EStringKind.Normal);
				APICode=new ClaString(ClaString.EStringKind.Normal);
			}

			public override CGroup __CLA____Clone()
			{
				__CLA_QGrp_IDCodeQ _cla_grp_out=(__CLA_QGrp_IDCodeQ)base.__CLA____Clone();;
				// The cloned record is given clones of both strings, so it does not keep
				// references to this record's ClaString objects.
				_cla_grp_out.uniqueid=(ClaString)uniqueid.Clone();
				_cla_grp_out.APICode=(ClaString)APICode.Clone();
				return _cla_grp_out;
			}
			public override void ___CLA_CopyFrom(object grpFrom)
			{
				__CLA_QGrp_IDCodeQ f=(__CLA_QGrp_IDCodeQ)grpFrom;
				// grpFrom must be __CLA_QGrp_IDCodeQ or the cast throws; AssignString copies the
				// text into the existing ClaString objects instead of sharing the source's
				// instances.
				base.___CLA_CopyFrom(grpFrom);
				Lse_id = f.Lse_id;
				uniqueid.AssignString(f.uniqueid);
				APICode.AssignString(f.APICode);
			}

			public static Hashtable __CLA____FldExtNamesID;
			static __CLA_QGrp_IDCodeQ()
			{
				__CLA____FldNames=new string[]{"Lse_id",
		"uniqueid",
		"APICode"};
				;
				__CLA____FldExtNames = new Hashtable();
				__CLA____FldExtNamesID = new Hashtable();
			}

			/// <summary>
			/// Index 0 compares Lse_id as an int. Indexes 1 and 2 compare uniqueid and APICode
			/// through string.CompareTo on their ToString values, which is culture-sensitive. Any
			/// other index throws ArgumentOutOfRangeException.
			/// </summary>
			public int __CLA___Compare(IQRecord grp, int idx)
			{
				__CLA_QGrp_IDCodeQ f = (__CLA_QGrp_IDCodeQ)grp;

				int __cla_1_ = idx;
				switch(__cla_1_)
				{
					default: throw new ArgumentOutOfRangeException();
					case 0:
						return Lse_id.CompareTo(f.Lse_id);

					case 2:
						return APICode.ToString().CompareTo(f.APICode.ToString());

					case 1:
						return uniqueid.ToString().CompareTo(f.uniqueid.ToString());
				}
			}

			/// <summary>
			/// The auxiliary key is stored per record and returned unchanged by __CLA___GetAuxKey.
			/// </summary>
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

			public void __CLA___CopyFrom(IQRecord grp)
			{
				// The argument must be a CGroup for the cast to succeed; the copy is delegated to
				// the base CGroup logic.
				base.__CLA_CopyFrom((CGroup)grp);
			}

			void IClaClass.__CLA_CopyFrom(object f)
			{
				base.__CLA_CopyFrom(f);
			}
		}
		public IDCodeQ():base()
		{
			__CLA___ClaInit();
		}
		public __CLA_QGrp_IDCodeQ __CLA_RECORD {
			get { return (__CLA_QGrp_IDCodeQ)m_rec; }
		}

		public override void __CLA_CopyFrom(object grpFrom)
		{
			// Throws InvalidCastException unless grpFrom is an IDCodeQ; after the base copy, the
			// source's current record is copied into this queue's record.
			IDCodeQ f = (IDCodeQ)grpFrom;
			base.__CLA_CopyFrom(grpFrom);
			((IClaClass)__CLA_RECORD).__CLA_CopyFrom(f.__CLA_RECORD);;
		}

		public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp)
		{
			return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
		}

		/// <summary>
		/// Gives typed enumeration by wrapping the base queue's enumerator.
		/// </summary>
		public virtual IEnumerator<IDCodeQ.__CLA_QGrp_IDCodeQ> GetEnumerator()
		{
			return RTLSupport.GetTypedEnumerator<IDCodeQ.__CLA_QGrp_IDCodeQ>(base.GetEnumerator());
		}

	}
}
