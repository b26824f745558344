/*
 * Defines a queue of fixed-size 16-byte records holding two ints, casecaseid and prodid, and a
 * double scalefactor. The constructor creates the record buffer m_rec, and __CLA_RECORD returns it
 * typed. A queue copy copies the base state and then the record. The record also writes itself to
 * a CGroupBuffer and reads itself back at byte offsets 0, 4 and 8. __CLA___GetSize reports the
 * same 16 bytes that ClaGroupSize declares.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Clarion;

namespace loadDataReader
{
	[NotTypeOnly]
	[ClaGroupOffset(0), ClaGroupSize(16)]
	[ClassType(EClassType.Queue)]
	internal class UnitScaleQ:CQueue ,Clarion.IClaClass ,System.Collections.Generic.IEnumerable<UnitScaleQ.__CLA_QGrp_UnitScaleQ> {
#pragma warning disable
		public static string[] __CLA____FldNames = new string[0];
		public static Hashtable __CLA____FldExtNames = new Hashtable();
		
		public UnitScaleQ() {
			__CLA___ClaInit();
		}
		
		
		#region Property __CLA_RECORD
		public __CLA_QGrp_UnitScaleQ __CLA_RECORD {
			get {
				// The cast holds because __CLA___ClaInit puts a __CLA_QGrp_UnitScaleQ in m_rec.
				return (__CLA_QGrp_UnitScaleQ)m_rec;
			}
		}
		#endregion
		
		private void __CLA___ClaInit() {
			m_rec=new __CLA_QGrp_UnitScaleQ(null);
		}
		
		#region __CLA_CopyFrom (CQueue methods)
		public override void __CLA_CopyFrom(object grpFrom) {
			// A grpFrom that is not a UnitScaleQ throws InvalidCastException here.
			UnitScaleQ f=(UnitScaleQ)grpFrom;
			base.__CLA_CopyFrom(grpFrom);
			((IClaClass)m_rec).__CLA_CopyFrom(f.m_rec);
		}
		#endregion
		#region Property __CLA___GetTypeProperties
		public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp) {
			return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
		}
		#endregion
		#region IEnumerable<__CLA_QGrp_UnitScaleQ> Members
		public virtual IEnumerator<__CLA_QGrp_UnitScaleQ> GetEnumerator() {
			// Makes foreach yield typed __CLA_QGrp_UnitScaleQ records.
			return RTLSupport.GetTypedEnumerator<__CLA_QGrp_UnitScaleQ>(base.GetEnumerator());
		}
		#endregion

		/// <summary>
		/// The group size of 16 and the field offsets 0, 4 and 8 must stay in step with
		/// __CLA____Store, __CLA____Retrieve and __CLA___GetSize, which hard-code the same widths.
		/// </summary>
		[ClaGroupOffset(0), ClaGroupSize(16)]
		[ClassType(EClassType.Prototype)]
		public class __CLA_QGrp_UnitScaleQ:CGroup, Clarion.IClaClass, Clarion.IQRecord  {
			#region Property __CLA____FldNames
			/// <summary>
			/// casecaseid is index 0, prodid 1 and scalefactor 2 in __CLA___Compare.
			/// </summary>
			public static string[] __CLA____FldNames = new string[]{"casecaseid","prodid","scalefactor"};
			#endregion
			#region Property __CLA____FldExtNames
			public static Hashtable __CLA____FldExtNames = new Hashtable();
			#endregion
			#region Property __CLA____FldExtNamesID
			public static Hashtable __CLA____FldExtNamesID = new Hashtable();
			#endregion
			
			[ClaGroupOffset(0), ClaOffset(1)]
			public int casecaseid;
			
			[ClaGroupOffset(4), ClaOffset(2)]
			public int prodid;
			
			[ClaGroupOffset(8), ClaOffset(3)]
			public double scalefactor;
			#region Property __CLA___AuxKey
			private int __CLA___AuxKey;
			#endregion
			public __CLA_QGrp_UnitScaleQ(string pre):
				base(pre)  {
				__CLA___ClaInit();
			}
			public __CLA_QGrp_UnitScaleQ(string pre, ref uint offset, int sz):
				base(pre, ref offset, sz)  {
				__CLA___ClaInit();
			}
			public __CLA_QGrp_UnitScaleQ() {
				__CLA___ClaInit();
			}
						
			private void __CLA___ClaInit() {
				// of starts at the group's m_offset, and ModOffset is called with each field's
				// width in declaration order (4, 4 and 8), matching the fixed layout.
				uint of=m_offset;
				casecaseid=0;
				RTLSupport.ModOffset(ref of, 4);
				prodid=0;
				RTLSupport.ModOffset(ref of, 4);
				scalefactor=0;
				RTLSupport.ModOffset(ref of, 8);
			}
			
			#region __CLA____Clone
			public override CGroup __CLA____Clone() {
				// All three fields are value types, so only the base clone and the cast happen
				// here.
				__CLA_QGrp_UnitScaleQ ret = (__CLA_QGrp_UnitScaleQ)base.__CLA____Clone();
				return ret;
			}
			#endregion
			#region ___CLA_CopyFrom
			public override void ___CLA_CopyFrom(object grpFrom) {
				__CLA_QGrp_UnitScaleQ f=(__CLA_QGrp_UnitScaleQ)grpFrom;
				base.___CLA_CopyFrom(grpFrom);
				casecaseid=f.casecaseid;
				prodid=f.prodid;
				scalefactor=f.scalefactor;
			}
			#endregion
			#region Serialization Members
			/// <summary>
			/// Writes the fields in layout order from the given offset and returns the offset just
			/// past them. Starting from 0, the writes land at 0, 4 and 8, and 16 is returned. A
			/// width changed here must also change in __CLA____Retrieve and __CLA___GetSize.
			/// </summary>
			public int __CLA____Store(CGroupBuffer __buf, int __CLA___offset) {
					__buf.SetSystem_Int32(casecaseid, __CLA___offset);
					__CLA___offset += 4;
					__buf.SetSystem_Int32(prodid, __CLA___offset);
					__CLA___offset += 4;
					__buf.SetSystem_Double(scalefactor, __CLA___offset);
					__CLA___offset += 8;
				return __CLA___offset;
			}
			
			/// <summary>
			/// Reads back the same layout that __CLA____Store writes, then raises OnPropertyChanged
			/// once, only after all three fields are filled.
			/// </summary>
			public int __CLA____Retrieve(CGroupBuffer __buf, int __CLA___offset) {
					__buf.GetSystem_Int32(ref casecaseid, __CLA___offset);
					__CLA___offset += 4;
					__buf.GetSystem_Int32(ref prodid, __CLA___offset);
					__CLA___offset += 4;
					__buf.GetSystem_Double(ref scalefactor, __CLA___offset);
					__CLA___offset += 8;
				base.OnPropertyChanged();
				return __CLA___offset;
			}
			
			/// <summary>
			/// Adds the field widths: 4 + 4 + 8 = 16, the same as ClaGroupSize.
			/// </summary>
			public override int __CLA___GetSize() {
				int ret = 0;
					ret += 4;
					ret += 4;
					ret += 8;
				return ret;
			}
			
			public override void __CLA___Store(CGroupBuffer __buf) {
				// The record is stored from the start of the buffer, and the returned end offset
				// is discarded.
				__CLA____Store(__buf, 0);
			}
			
			public override void __CLA___Retrieve(CGroupBuffer __buf) {
				__CLA____Retrieve(__buf, 0);
			}
			#endregion
			#region Comparable Members
			public int __CLA___Compare(Clarion.IQRecord grp, int idx) {
				__CLA_QGrp_UnitScaleQ grpOther=(__CLA_QGrp_UnitScaleQ)grp;
				int j=idx;
				switch (j) {
					// Indexes other than 0, 1 or 2 throw ArgumentOutOfRangeException.
					default:throw new ArgumentOutOfRangeException();
					case 1:
						return this.prodid.CompareTo(grpOther.prodid);
					case 0:
						return this.casecaseid.CompareTo(grpOther.casecaseid);
					case 2:
						// double.CompareTo ranks NaN below every number, so a NaN scalefactor
						// sorts first in ascending order.
						return this.scalefactor.CompareTo(grpOther.scalefactor);
				}
			}
			#endregion
			#region IQRecord Members
			public void __CLA___SetAuxKey(int auxKey) {
				__CLA___AuxKey=auxKey;
			}
			
			public int __CLA___GetAuxKey() {
				return __CLA___AuxKey;
			}
			
			public Clarion.IQRecord __CLA___Clone() {
				return (Clarion.IQRecord)__CLA____Clone();
			}
			
			public void __CLA___CopyFrom(Clarion.IQRecord grp) {
				// The cast makes records from other queue types fail with InvalidCastException.
				base.__CLA_CopyFrom((UnitScaleQ.__CLA_QGrp_UnitScaleQ)grp);
			}
			#endregion
			void Clarion.IClaClass.__CLA_CopyFrom(object f) { base.__CLA_CopyFrom(f);}
		}
	}
}
