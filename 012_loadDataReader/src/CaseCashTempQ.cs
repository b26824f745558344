/*
 * Defines an in-memory queue whose records each hold two 32-bit integers, lseid and cashtempid.
 * The outer CQueue subclass creates one current record (m_rec) when it is constructed, exposes it
 * through __CLA_RECORD, and turns the base enumerator into a typed one. The nested record class
 * writes itself to a CGroupBuffer as 8 bytes, with lseid at offset 0 and cashtempid at offset 4.
 * It can also read itself back, copy, clone, and compare one chosen field by index. The field
 * order must match across __CLA____FldNames, the Store and Retrieve offsets, and the Compare
 * indexes.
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
	[ClaGroupSize(8)]
	[ClaGroupOffsetAttribute(0)]
	[ClassTypeAttribute((EClassType)1)]
	[NotTypeOnly]
	internal class CaseCashTempQ : CQueue, IClaClass, IEnumerable<CaseCashTempQ.__CLA_QGrp_CaseCashTempQ>
	{
		/// <summary>
		/// Stays empty at the queue level because the field names are kept on the nested record
		/// class.
		/// </summary>
		public static string[] __CLA____FldNames;
		private void __CLA___ClaInit()
		{
			// The current record is created with a null prefix, and every record access in this
			// class goes through m_rec cast to the nested type.
			m_rec=new __CLA_QGrp_CaseCashTempQ(null);
		}

		public static Hashtable __CLA____FldExtNames;
		static CaseCashTempQ()
		{
			__CLA____FldNames =(new string [0]{});;
			__CLA____FldExtNames  = new Hashtable();;
		}

		[ClaGroupOffsetAttribute(0)]
		[ClassTypeAttribute((EClassType)0)]
		[ClaGroupSize(8)]
		public class __CLA_QGrp_CaseCashTempQ : CGroup, IClaClass, IQRecord
		{
			public static string[] __CLA____FldNames;
			[ClaGroupOffsetAttribute(0)]
			[ClaOffset(1)]
			public int lseid;

			[ClaGroupOffsetAttribute(4)]
			[ClaOffset(2)]
			public int cashtempid;

			public static Hashtable __CLA____FldExtNames;
      public static Hashtable __CLA____FldExtNamesID;
      private int __CLA___AuxKey;
			public __CLA_QGrp_CaseCashTempQ():base()
			{
				__CLA___ClaInit();
			}
			public __CLA_QGrp_CaseCashTempQ(string pre):base(pre)
			{
				__CLA___ClaInit();
			}
			public __CLA_QGrp_CaseCashTempQ(string pre, ref uint offset, int sz):base(pre,ref offset,sz)
			{
				__CLA___ClaInit();
			}
		    
      private void __CLA___ClaInit()
			{
				// tmp starts at the group's m_offset and advances 4 bytes for each Int32 field,
				// giving the same layout as __CLA____Store; its final value is not kept.
				uint tmp=m_offset;
				lseid=0;
				RTLSupport.ModOffset(ref tmp,4);;
				cashtempid=0;
				RTLSupport.ModOffset(ref tmp,4);;
			}

			public override CGroup __CLA____Clone()
			{
				// The base clone is enough here because both fields are plain ints and there is no
				// reference field to duplicate.
				__CLA_QGrp_CaseCashTempQ _cla_grp_out=(__CLA_QGrp_CaseCashTempQ)base.__CLA____Clone();;
				return _cla_grp_out;
			}
			public override void ___CLA_CopyFrom(object grpFrom)
			{
				__CLA_QGrp_CaseCashTempQ f=(__CLA_QGrp_CaseCashTempQ)grpFrom;
				// grpFrom must be this record type or the cast throws InvalidCastException; the
				// base copy runs first, then both ints are assigned directly.
				base.___CLA_CopyFrom(grpFrom);
				lseid = f.lseid;
				cashtempid = f.cashtempid;
			}

			/// <summary>
			/// Writes lseid, then cashtempid, as Int32 values from the given offset and returns the
			/// offset just past them, so offset 0 returns 8 and offset 16 returns 24.
			/// </summary>
			public int __CLA____Store(CGroupBuffer __buf, int __CLA___offset)
			{
				__buf.SetSystem_Int32(lseid,__CLA___offset);
				__CLA___offset+=4;
				__buf.SetSystem_Int32(cashtempid,__CLA___offset);
				__CLA___offset+=4;
				return __CLA___offset;
			}

			/// <summary>
			/// Reads the two ints in the same order and at the same offsets as __CLA____Store, then
			/// raises OnPropertyChanged so bound listeners see the new values.
			/// </summary>
			public int __CLA____Retrieve(CGroupBuffer __buf, int __CLA___offset)
			{
				__buf.GetSystem_Int32(ref lseid,__CLA___offset);
				__CLA___offset+=4;
				__buf.GetSystem_Int32(ref cashtempid,__CLA___offset);
				__CLA___offset+=4;
				OnPropertyChanged();
				return __CLA___offset;
			}

			/// <summary>
			/// 4 + 4 = 8 bytes, which matches ClaGroupSize(8) and the field offsets 0 and 4.
			/// </summary>
			public override int __CLA___GetSize()
			{
				int _ret=0;
				_ret+=4;
				_ret+=4;
				return _ret;
			}

			public override void __CLA___Store(CGroupBuffer __buf)
			{
				__CLA____Store(__buf,0);
			}

			public override void __CLA___Retrieve(CGroupBuffer __buf)
			{
				__CLA____Retrieve(__buf,0);
			}

			static __CLA_QGrp_CaseCashTempQ()
			{
				__CLA____FldNames=new string[]{"lseid",
		"cashtempid"};
				;
				__CLA____FldExtNames = new Hashtable();
				__CLA____FldExtNamesID = new Hashtable();
			}

			/// <summary>
			/// idx is zero-based: 0 compares lseid and 1 compares cashtempid, and any other value
			/// throws ArgumentOutOfRangeException; the sign follows Int32.CompareTo.
			/// </summary>
			public int __CLA___Compare(IQRecord grp, int idx)
			{
				__CLA_QGrp_CaseCashTempQ f = (__CLA_QGrp_CaseCashTempQ)grp;

				int __cla_1_ = idx;
				switch(__cla_1_)
				{
					default: throw new ArgumentOutOfRangeException();
					case 0:
						return lseid.CompareTo(f.lseid);

					case 1:
						return cashtempid.CompareTo(f.cashtempid);
				}
			}

			/// <summary>
			/// The auxiliary key is stored per record and returned unchanged by __CLA___GetAuxKey;
			/// nothing in this class reads it.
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
				base.__CLA_CopyFrom((CGroup)grp);
			}

			void IClaClass.__CLA_CopyFrom(object f)
			{
				base.__CLA_CopyFrom(f);
			}
		}
		public CaseCashTempQ():base()
		{
			__CLA___ClaInit();
		}
		public __CLA_QGrp_CaseCashTempQ __CLA_RECORD {
			get { return (__CLA_QGrp_CaseCashTempQ)m_rec; }
		}

		public override void __CLA_CopyFrom(object grpFrom)
		{
			// Throws InvalidCastException unless grpFrom is a CaseCashTempQ; after the base queue
			// copy, this queue's current record takes the source's current record.
			CaseCashTempQ f = (CaseCashTempQ)grpFrom;
			base.__CLA_CopyFrom(grpFrom);
			((IClaClass)__CLA_RECORD).__CLA_CopyFrom(f.__CLA_RECORD);;
		}

		public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp)
		{
			return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
		}

		/// <summary>
		/// Wraps the base non-generic enumerator so callers get typed record objects without
		/// casting.
		/// </summary>
		public virtual IEnumerator<CaseCashTempQ.__CLA_QGrp_CaseCashTempQ> GetEnumerator()
		{
			return RTLSupport.GetTypedEnumerator<CaseCashTempQ.__CLA_QGrp_CaseCashTempQ>(base.GetEnumerator());
		}

	}
}
