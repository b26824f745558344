/*
 * Defines an in-memory queue of records that each hold a general value set. There are five ints
 * (lseid, pcode, type, bytevalue, longvalue), a double realvalue and a ClaString stringvalue. The
 * queue creates one current record with a null prefix, exposes it through __CLA_RECORD, and turns
 * the base enumerator into a typed one. The nested record class zeroes its fields, copies them by
 * value, clones its string, and compares a single field chosen by a zero-based index. That index
 * follows the order of __CLA____FldNames, from lseid at 0 to stringvalue at 6.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Tbm;
using PRIVARA.PhdSql.Tables.Corp;
using EcoIface;
using PRIVARA.Constants;
using PRIVARA.PhdSql.CreateDal;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using Clarion;

namespace loadDataReader
{
	[NotTypeOnly]
	[ClassTypeAttribute((EClassType)1)]
	internal class MiscQ : CQueue, IClaClass, IEnumerable<MiscQ.__CLA_QGrp_MiscQ>
	{
		public static string[] __CLA____FldNames;
		private void __CLA___ClaInit()
		{
			// A null prefix is passed, and all record access goes through m_rec cast to
			// __CLA_QGrp_MiscQ.
			m_rec=new __CLA_QGrp_MiscQ(null);
		}

		public static Hashtable __CLA____FldExtNames;
		static MiscQ()
		{
			__CLA____FldNames =(new string [0]{});;
			__CLA____FldExtNames  = new Hashtable();;
		}

		[ClassTypeAttribute((EClassType)0)]
		public class __CLA_QGrp_MiscQ : CGroup, IClaClass, IQRecord
		{
			public static string[] __CLA____FldNames;
			[ClaGroupOffsetAttribute(0)]
			[ClaOffset(1)]
			public int lseid;

			[ClaGroupOffsetAttribute(0)]
			[ClaOffset(2)]
			public int pcode;

			[ClaGroupOffsetAttribute(0)]
			[ClaOffset(3)]
			public int type;

			[ClaGroupOffsetAttribute(0)]
			[ClaOffset(4)]
			public int bytevalue;

			[ClaGroupOffsetAttribute(0)]
			[ClaOffset(5)]
			public int longvalue;

			[ClaGroupOffsetAttribute(0)]
			[ClaOffset(6)]
			public double realvalue;

			[FieldValueTypeAttribute(EFieldValueType.ClaString)]
			[ClaTypeAttribute(EClaType.String)]
			[ClaGroupOffsetAttribute(0)]
			[ClaOffset(7)]
			public ClaString stringvalue;

			public static Hashtable __CLA____FldExtNames;

			private int __CLA___AuxKey;
			public __CLA_QGrp_MiscQ():base()
			{
				__CLA___ClaInit();
			}
			public __CLA_QGrp_MiscQ(string pre):base(pre)
			{
				__CLA___ClaInit();
			}
			public __CLA_QGrp_MiscQ(string pre, ref uint offset, int sz):base(pre,ref offset,sz)
			{
				__CLA___ClaInit();
			}
			/// <summary>
			/// Resets every numeric field to zero and gives stringvalue a new Normal-kind
			/// ClaString, so no field is null after construction.
			/// </summary>
			private void __CLA___ClaInit()
			{
				lseid=0;
				pcode=0;
				type=0;
				bytevalue=0;
				longvalue=0;
				// The float literal 0.0f widens to the double 0.0, so realvalue starts at exactly
				// zero.
				realvalue=0.0f;
				stringvalue=new ClaString(ClaString.EStringKind.Normal);
			}

			public override CGroup __CLA____Clone()
			{
				__CLA_QGrp_MiscQ _cla_grp_out=(__CLA_QGrp_MiscQ)base.__CLA____Clone();;
				// Only stringvalue needs its own clone, because the other six fields are value
				// types.
				_cla_grp_out.stringvalue=(ClaString)stringvalue.Clone();
				return _cla_grp_out;
			}
			public override void ___CLA_CopyFrom(object grpFrom)
			{
				// grpFrom must be __CLA_QGrp_MiscQ or the cast throws. The numeric fields are
				// assigned directly, while stringvalue's text is copied into this record's
				// existing ClaString.
				__CLA_QGrp_MiscQ f=(__CLA_QGrp_MiscQ)grpFrom;
				base.___CLA_CopyFrom(grpFrom);
				lseid = f.lseid;
				pcode = f.pcode;
				type = f.type;
				bytevalue = f.bytevalue;
				longvalue = f.longvalue;
				realvalue = f.realvalue;
				stringvalue.AssignString(f.stringvalue);
			}

			public static Hashtable __CLA____FldExtNamesID;
			static __CLA_QGrp_MiscQ()
			{
				__CLA____FldNames=new string[]{"lseid",
		"pcode",
		"type",
		"bytevalue",
		"longvalue",
		"realvalue",
		"stringvalue"};
				;
				__CLA____FldExtNames = new Hashtable();
				__CLA____FldExtNamesID = new Hashtable();
			}

			/// <summary>
			/// The switch cases are listed out of order, but each index maps to its position in
			/// __CLA____FldNames. For example, idx 5 compares realvalue with Double.CompareTo and
			/// idx 6 compares stringvalue's text culture-sensitively. Any index outside 0 to 6
			/// throws ArgumentOutOfRangeException.
			/// </summary>
			public int __CLA___Compare(IQRecord grp, int idx)
			{
				__CLA_QGrp_MiscQ f = (__CLA_QGrp_MiscQ)grp;

				int __cla_1_ = idx;
				switch(__cla_1_)
				{
					default: throw new ArgumentOutOfRangeException();
					case 1:
						return pcode.CompareTo(f.pcode);

					case 5:
						return realvalue.CompareTo(f.realvalue);

					case 4:
						return longvalue.CompareTo(f.longvalue);

					case 3:
						return bytevalue.CompareTo(f.bytevalue);

					case 0:
						return lseid.CompareTo(f.lseid);

					case 2:
						return type.CompareTo(f.type);

					case 6:
						return stringvalue.ToString().CompareTo(f.stringvalue.ToString());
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
				// Delegates to the base CGroup copy after casting; the argument must be a CGroup.
				base.__CLA_CopyFrom((CGroup)grp);
			}

			void IClaClass.__CLA_CopyFrom(object f)
			{
				base.__CLA_CopyFrom(f);
			}
		}
		public MiscQ():base()
		{
			__CLA___ClaInit();
		}
		public __CLA_QGrp_MiscQ __CLA_RECORD {
			get { return (__CLA_QGrp_MiscQ)m_rec; }
		}

		public override void __CLA_CopyFrom(object grpFrom)
		{
			// Throws InvalidCastException unless grpFrom is a MiscQ; after the base copy, the
			// source's current record is copied into this queue's record.
			MiscQ f = (MiscQ)grpFrom;
			base.__CLA_CopyFrom(grpFrom);
			((IClaClass)__CLA_RECORD).__CLA_CopyFrom(f.__CLA_RECORD);;
		}

		public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp)
		{
			return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
		}

		/// <summary>
		/// Returns typed records by wrapping the base queue's enumerator.
		/// </summary>
		public virtual IEnumerator<MiscQ.__CLA_QGrp_MiscQ> GetEnumerator()
		{
			return RTLSupport.GetTypedEnumerator<MiscQ.__CLA_QGrp_MiscQ>(base.GetEnumerator());
		}

	}
}
