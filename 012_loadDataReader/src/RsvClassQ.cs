/*
 * Defines an in-memory queue of records that each pair an int oldid and an int newid around a
 * ClaString label. The queue creates one current record with a null prefix and exposes it through
 * __CLA_RECORD. The nested record class initializes, copies, clones and compares its three fields.
 * Compare indexes follow __CLA____FldNames order: 0 is oldid, 1 is label and 2 is newid.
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
	[ClassTypeAttribute((EClassType)1)]
	[NotTypeOnly]
	internal class RsvClassQ : CQueue, IClaClass, IEnumerable<RsvClassQ.__CLA_QGrp_RsvClassQ>
	{
		public static string[] __CLA____FldNames;
		private void __CLA___ClaInit()
		{
			// A null prefix is passed, and record access in this queue always goes through m_rec
			// cast to __CLA_QGrp_RsvClassQ.
			m_rec=new __CLA_QGrp_RsvClassQ(null);
		}

		public static Hashtable __CLA____FldExtNames;
		static RsvClassQ()
		{
			__CLA____FldNames =(new string [0]{});;
			__CLA____FldExtNames  = new Hashtable();;
		}

		[ClassTypeAttribute((EClassType)0)]
		public class __CLA_QGrp_RsvClassQ : CGroup, IClaClass, IQRecord
		{
			public static string[] __CLA____FldNames;
			[ClaGroupOffsetAttribute(0)]
			[ClaOffset(1)]
			public int oldid;

			[FieldValueTypeAttribute(EFieldValueType.ClaString)]
			[ClaTypeAttribute(EClaType.String)]
			[ClaGroupOffsetAttribute(0)]
			[ClaOffset(2)]
			public ClaString label;

			[ClaGroupOffsetAttribute(0)]
			[ClaOffset(3)]
			public int newid;

			public static Hashtable __CLA____FldExtNames;

			private int __CLA___AuxKey;
			public __CLA_QGrp_RsvClassQ():base()
			{
				__CLA___ClaInit();
			}
			public __CLA_QGrp_RsvClassQ(string pre):base(pre)
			{
				__CLA___ClaInit();
			}
			public __CLA_QGrp_RsvClassQ(string pre, ref uint offset, int sz):base(pre,ref offset,sz)
			{
				__CLA___ClaInit();
			}
			/// <summary>
			/// Zeroes both ids and gives label a new Normal-kind ClaString, so label is never null
			/// after construction.
			/// </summary>
			private void __CLA___ClaInit()
			{
				oldid=0;
				label=new ClaString(ClaString.EStringKind.Normal);
				newid=0;
			}

			public override CGroup __CLA____Clone()
			{
				__CLA_QGrp_RsvClassQ _cla_grp_out=(__CLA_QGrp_RsvClassQ)base.__CLA____Clone();;
				// Only label is replaced with a clone, because the two ids are ints and the base
				// clone already carries them.
				_cla_grp_out.label=(ClaString)label.Clone();
				return _cla_grp_out;
			}
			public override void ___CLA_CopyFrom(object grpFrom)
			{
				// grpFrom must be __CLA_QGrp_RsvClassQ or the cast throws; label's text is copied
				// into this record's existing ClaString with AssignString.
				__CLA_QGrp_RsvClassQ f=(__CLA_QGrp_RsvClassQ)grpFrom;
				base.___CLA_CopyFrom(grpFrom);
				oldid = f.oldid;
				label.AssignString(f.label);
				newid = f.newid;
			}

			public static Hashtable __CLA____FldExtNamesID;
			static __CLA_QGrp_RsvClassQ()
			{
				__CLA____FldNames=new string[]{"oldid",
		"label",
		"newid"};
				;
				__CLA____FldExtNames = new Hashtable();
				__CLA____FldExtNamesID = new Hashtable();
			}

			/// <summary>
			/// Index 0 compares oldid, 1 compares label text with culture-sensitive
			/// string.CompareTo, and 2 compares newid; any other index throws
			/// ArgumentOutOfRangeException.
			/// </summary>
			public int __CLA___Compare(IQRecord grp, int idx)
			{
				__CLA_QGrp_RsvClassQ f = (__CLA_QGrp_RsvClassQ)grp;

				int __cla_1_ = idx;
				switch(__cla_1_)
				{
					default: throw new ArgumentOutOfRangeException();
					case 2:
						return newid.CompareTo(f.newid);

					case 1:
						return label.ToString().CompareTo(f.label.ToString());

					case 0:
						return oldid.CompareTo(f.oldid);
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
				// The argument must be a CGroup; the copy itself is done by the base class.
				base.__CLA_CopyFrom((CGroup)grp);
			}

			void IClaClass.__CLA_CopyFrom(object f)
			{
				base.__CLA_CopyFrom(f);
			}
		}
		public RsvClassQ():base()
		{
			__CLA___ClaInit();
		}
		public __CLA_QGrp_RsvClassQ __CLA_RECORD {
			get { return (__CLA_QGrp_RsvClassQ)m_rec; }
		}

		public override void __CLA_CopyFrom(object grpFrom)
		{
			// Throws InvalidCastException unless grpFrom is a RsvClassQ; after the base queue
			// copy, the source's current record is copied into this one.
			RsvClassQ f = (RsvClassQ)grpFrom;
			base.__CLA_CopyFrom(grpFrom);
			((IClaClass)__CLA_RECORD).__CLA_CopyFrom(f.__CLA_RECORD);;
		}

		public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp)
		{
			return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
		}

		/// <summary>
		/// Wraps the base enumerator so enumeration yields typed records.
		/// </summary>
		public virtual IEnumerator<RsvClassQ.__CLA_QGrp_RsvClassQ> GetEnumerator()
		{
			return RTLSupport.GetTypedEnumerator<RsvClassQ.__CLA_QGrp_RsvClassQ>(base.GetEnumerator());
		}

	}
}
