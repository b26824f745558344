/*
 * Defines an in-memory queue of records that each hold a ClaString label and three ints: zonid,
 * WellboreId and lseid. Unlike the queues built with a null prefix, its current record is created
 * with the prefix "lab", which matches the PreAttribute on the class. The queue exposes that
 * record through __CLA_RECORD and turns the base enumerator into a typed one. The nested record
 * class initializes, copies, clones and compares fields by a zero-based index that follows
 * __CLA____FldNames order.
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
	[PreAttribute("lab")]
	[ClassTypeAttribute((EClassType)1)]
	[NotTypeOnly]
	internal class labq : CQueue, IClaClass, IEnumerable<labq.__CLA_QGrp_labq>
	{
		public static string[] __CLA____FldNames;
		private void __CLA___ClaInit()
		{
			// The prefix "lab" must stay the same as the PreAttribute value on this class.
			m_rec=new __CLA_QGrp_labq("lab");
		}

		public static Hashtable __CLA____FldExtNames;
		static labq()
		{
			__CLA____FldNames =(new string [0]{});;
			__CLA____FldExtNames  = new Hashtable();;
		}

		[ClassTypeAttribute((EClassType)0)]
		public class __CLA_QGrp_labq : CGroup, IClaClass, IQRecord
		{
			public static string[] __CLA____FldNames;
			[ClaOffset(1)]
			[ClaGroupOffsetAttribute(0)]
			[FieldValueTypeAttribute(EFieldValueType.ClaString)]
			[ClaTypeAttribute(EClaType.String)]
			public ClaString label;

			[ClaGroupOffsetAttribute(0)]
			[ClaOffset(2)]
			public int zonid;

			[ClaGroupOffsetAttribute(0)]
			[ClaOffset(3)]
			public int WellboreId;

			[ClaGroupOffsetAttribute(0)]
			[ClaOffset(4)]
			public int lseid;

			public static Hashtable __CLA____FldExtNames;

			public static Hashtable __CLA____FldExtNamesID;

			private int __CLA___AuxKey;
			public __CLA_QGrp_labq():base()
			{
				__CLA___ClaInit();
			}
			public __CLA_QGrp_labq(string pre):base(pre)
			{
				__CLA___ClaInit();
			}
			public __CLA_QGrp_labq(string pre, ref uint offset, int sz):base(pre,ref offset,sz)
			{
				__CLA___ClaInit();
			}
			
      /// <summary>
      /// label gets a new Normal-kind ClaString and the three ints are zeroed, so no field is null
      /// after construction.
      /// </summary>
      private void __CLA___ClaInit()
			{
				label=new ClaString(ClaString.EStringKind.Normal);
				zonid=0;
				WellboreId=0;
				lseid=0;
			}

			public override CGroup __CLA____Clone()
			{
				__CLA_QGrp_labq _cla_grp_out=(__CLA_QGrp_labq)base.__CLA____Clone();;
				// label is replaced with a clone so the copy does not keep a reference to this
				// record's ClaString; the ints come from the base clone.
				_cla_grp_out.label=(ClaString)label.Clone();
				return _cla_grp_out;
			}
			public override void ___CLA_CopyFrom(object grpFrom)
			{
				// grpFrom must be __CLA_QGrp_labq or the cast throws. label's text is copied into
				// the existing ClaString, and the ints are assigned directly.
				__CLA_QGrp_labq f=(__CLA_QGrp_labq)grpFrom;
				base.___CLA_CopyFrom(grpFrom);
				label.AssignString(f.label);
				zonid = f.zonid;
				WellboreId = f.WellboreId;
				lseid = f.lseid;
			}

			static __CLA_QGrp_labq()
			{
				__CLA____FldNames=new string[]{"label",
		"zonid",
		"WellboreId",
		"lseid"};
				;
				__CLA____FldExtNames = new Hashtable();
				__CLA____FldExtNamesID = new Hashtable();
			}

      /// <summary>
      /// Index 0 compares label text culture-sensitively, 1 compares zonid, 2 compares WellboreId
      /// and 3 compares lseid. For example, idx 2 with values 5 and 9 returns a negative number.
      /// Any other index throws ArgumentOutOfRangeException.
      /// </summary>
      public int __CLA___Compare(IQRecord grp, int idx)
      {
        __CLA_QGrp_labq f = (__CLA_QGrp_labq)grp;

        int __cla_1_ = idx;
        switch(__cla_1_)
        {
          default: throw new ArgumentOutOfRangeException();
          
          case 0:
            return label.ToString().CompareTo(f.label.ToString());

          case 2:
            return WellboreId.CompareTo(f.WellboreId);

          case 1:
            return zonid.CompareTo(f.zonid);

          case 3:
            return lseid.CompareTo(f.lseid);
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
				// The argument must be a CGroup; the field copy is left to the base class.
				base.__CLA_CopyFrom((CGroup)grp);
			}

			void IClaClass.__CLA_CopyFrom(object f)
			{
				base.__CLA_CopyFrom(f);
			}
		}
		public labq():base()
		{
			__CLA___ClaInit();
		}
		public __CLA_QGrp_labq __CLA_RECORD {
			get { return (__CLA_QGrp_labq)m_rec; }
		}

		public override void __CLA_CopyFrom(object grpFrom)
		{
			// Throws InvalidCastException unless grpFrom is a labq; after the base queue copy, the
			// source's current record is copied into this queue's record.
			labq f = (labq)grpFrom;
			base.__CLA_CopyFrom(grpFrom);
			((IClaClass)__CLA_RECORD).__CLA_CopyFrom(f.__CLA_RECORD);;
		}

		public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp)
		{
			return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
		}

		/// <summary>
		/// Yields typed records by wrapping the base queue's enumerator.
		/// </summary>
		public virtual IEnumerator<labq.__CLA_QGrp_labq> GetEnumerator()
		{
			return RTLSupport.GetTypedEnumerator<labq.__CLA_QGrp_labq>(base.GetEnumerator());
		}

	}
}
