/*
 * Defines a queue of unit records: int uid, ParUid and CorpUnitId, a wide ClaString abbr and a
 * double scale. The constructor builds the single record buffer m_rec. __CLA_RECORD hands that
 * buffer out typed, and GetEnumerator hands out the stored records typed. A queue copy runs the
 * base copy and then the record copy. Record clones and copies treat abbr apart from the numeric
 * fields, and __CLA___Compare selects a field by its position in __CLA____FldNames.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Clarion;

namespace loadDataReader
{
	[ClassType(EClassType.Queue)]
	[NotTypeOnly]
	internal class UnitQ:CQueue ,Clarion.IClaClass ,System.Collections.Generic.IEnumerable<UnitQ.__CLA_QGrp_UnitQ> {
#pragma warning disable
		public static string[] __CLA____FldNames = new string[0];
		public static Hashtable __CLA____FldExtNames = new Hashtable();
		
		public UnitQ() {
			__CLA___ClaInit();
		}
		
		
		#region Property __CLA_RECORD
		public __CLA_QGrp_UnitQ __CLA_RECORD {
			get {
				// The cast holds because __CLA___ClaInit stores a __CLA_QGrp_UnitQ in m_rec.
				return (__CLA_QGrp_UnitQ)m_rec;
			}
		}
		#endregion
		
		private void __CLA___ClaInit() {
			m_rec=new __CLA_QGrp_UnitQ(null);
		}
		
		#region __CLA_CopyFrom (CQueue methods)
		public override void __CLA_CopyFrom(object grpFrom) {
			// A grpFrom that is not a UnitQ throws InvalidCastException before anything is copied.
			UnitQ f=(UnitQ)grpFrom;
			base.__CLA_CopyFrom(grpFrom);
			((IClaClass)m_rec).__CLA_CopyFrom(f.m_rec);
		}
		#endregion
		#region Property __CLA___GetTypeProperties
		public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp) {
			return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
		}
		#endregion
		#region IEnumerable<__CLA_QGrp_UnitQ> Members
		public virtual IEnumerator<__CLA_QGrp_UnitQ> GetEnumerator() {
			// Wraps the base enumerator so iteration yields __CLA_QGrp_UnitQ records.
			return RTLSupport.GetTypedEnumerator<__CLA_QGrp_UnitQ>(base.GetEnumerator());
		}
		#endregion

		[ClassType(EClassType.Prototype)]
		public class __CLA_QGrp_UnitQ:CGroup, Clarion.IClaClass, Clarion.IQRecord  {
			#region Property __CLA____FldNames
			/// <summary>
			/// Compare indexes follow this order: uid is 0, abbr 1, ParUid 2, scale 3 and
			/// CorpUnitId 4, each one less than its ClaOffset.
			/// </summary>
			public static string[] __CLA____FldNames = new string[]{"uid","abbr","ParUid","scale","CorpUnitId"};
			#endregion
			#region Property __CLA____FldExtNames
			public static Hashtable __CLA____FldExtNames = new Hashtable();
			#endregion
			#region Property __CLA____FldExtNamesID
			public static Hashtable __CLA____FldExtNamesID = new Hashtable();
			#endregion
			
			[ClaGroupOffset(0), ClaOffset(1)]
			public int uid;
			
			[ClaType(EClaType.String), FieldValueType(EFieldValueType.Element), ClaGroupOffset(0), ClaOffset(2)]
			public ClaString abbr;
			
			[ClaGroupOffset(0), ClaOffset(3)]
			public int ParUid;
			
			/// <summary>
			/// scale is a double, and double.CompareTo ranks NaN below every number, so a NaN scale
			/// sorts first in ascending order.
			/// </summary>
			[ClaGroupOffset(0), ClaOffset(4)]
			public double scale;
			
			[ClaGroupOffset(0), ClaOffset(5)]
			public int CorpUnitId;
			#region Property __CLA___AuxKey
			private int __CLA___AuxKey;
			#endregion
			public __CLA_QGrp_UnitQ(string pre):
				base(pre)  {
				__CLA___ClaInit();
			}
			public __CLA_QGrp_UnitQ(string pre, ref uint offset, int sz):
				base(pre, ref offset, sz)  {
				__CLA___ClaInit();
			}
			public __CLA_QGrp_UnitQ() {
				__CLA___ClaInit();
			}
						
			private void __CLA___ClaInit() {
				uid=0;
				// abbr is the only reference field and is always created here, so later Clone,
				// AssignString and ToString calls have an object to work on.
				abbr=new ClaString(ClaString.EStringKind.Wide);
				ParUid=0;
				scale=0;
				CorpUnitId=0;
			}
			
			#region __CLA____Clone
			public override CGroup __CLA____Clone() {
				__CLA_QGrp_UnitQ ret = (__CLA_QGrp_UnitQ)base.__CLA____Clone();
				// Replaces the abbr left by the base clone with its own clone; the numeric fields
				// are left as the base clone set them.
				ret.abbr = (ClaString)abbr.Clone();
				return ret;
			}
			#endregion
			#region ___CLA_CopyFrom
			public override void ___CLA_CopyFrom(object grpFrom) {
				__CLA_QGrp_UnitQ f=(__CLA_QGrp_UnitQ)grpFrom;
				base.___CLA_CopyFrom(grpFrom);
				uid=f.uid;
				// abbr is copied into the existing ClaString with AssignString, while the four
				// numeric fields are plain value copies.
				abbr.AssignString(f.abbr);
				ParUid=f.ParUid;
				scale=f.scale;
				CorpUnitId=f.CorpUnitId;
			}
			#endregion
			#region Comparable Members
			public int __CLA___Compare(Clarion.IQRecord grp, int idx) {
				__CLA_QGrp_UnitQ grpOther=(__CLA_QGrp_UnitQ)grp;
				int j=idx;
				switch (j) {
					// An idx outside 0 to 4 throws ArgumentOutOfRangeException.
					default:throw new ArgumentOutOfRangeException();
					case 4:
						return this.CorpUnitId.CompareTo(grpOther.CorpUnitId);
					case 0:
						return this.uid.CompareTo(grpOther.uid);
					case 2:
						return this.ParUid.CompareTo(grpOther.ParUid);
					case 1:
						// abbr compares as text with culture-sensitive string.CompareTo on its
						// ToString value.
						return this.abbr.ToString().CompareTo(grpOther.abbr.ToString());
					case 3:
						return this.scale.CompareTo(grpOther.scale);
				}
			}
			#endregion
			#region IQRecord Members
			public void __CLA___SetAuxKey(int auxKey) {
				// Only stores the aux key; reading it back through __CLA___GetAuxKey is the only
				// use here.
				__CLA___AuxKey=auxKey;
			}
			
			public int __CLA___GetAuxKey() {
				return __CLA___AuxKey;
			}
			
			public Clarion.IQRecord __CLA___Clone() {
				return (Clarion.IQRecord)__CLA____Clone();
			}
			
			public void __CLA___CopyFrom(Clarion.IQRecord grp) {
				// The cast rejects records that do not belong to UnitQ.
				base.__CLA_CopyFrom((UnitQ.__CLA_QGrp_UnitQ)grp);
			}
			#endregion
			void Clarion.IClaClass.__CLA_CopyFrom(object f) { base.__CLA_CopyFrom(f);}
		}
	}
}
