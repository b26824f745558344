/*
 * Defines a queue whose records hold a short Seq, a wide ClaString label and an int CorpInvCatId.
 * The constructor creates the queue's one record buffer, m_rec, and __CLA_RECORD reads it. When a
 * whole queue is copied, the buffer is copied after the base state. Each record can be cloned,
 * copied from another record of the same type, or compared on one field chosen by its index in
 * __CLA____FldNames.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Clarion;

namespace loadDataReader
{
	[ClassType(EClassType.Queue)]
	[NotTypeOnly]
	internal class InvCatQ:CQueue ,Clarion.IClaClass ,System.Collections.Generic.IEnumerable<InvCatQ.__CLA_QGrp_InvCatQ> {
#pragma warning disable
		/// <summary>
		/// The queue-level name list and extension table stay empty; the field names are on the
		/// record type.
		/// </summary>
		public static string[] __CLA____FldNames = new string[0];
		public static Hashtable __CLA____FldExtNames = new Hashtable();
		
		public InvCatQ() {
			__CLA___ClaInit();
		}
		
		
		#region Property __CLA_RECORD
		public __CLA_QGrp_InvCatQ __CLA_RECORD {
			get {
				// Valid only because __CLA___ClaInit placed a __CLA_QGrp_InvCatQ in m_rec.
				return (__CLA_QGrp_InvCatQ)m_rec;
			}
		}
		#endregion
		
		private void __CLA___ClaInit() {
			m_rec=new __CLA_QGrp_InvCatQ(null);
		}
		
		#region __CLA_CopyFrom (CQueue methods)
		public override void __CLA_CopyFrom(object grpFrom) {
			// Copying from anything other than an InvCatQ throws InvalidCastException at this
			// cast.
			InvCatQ f=(InvCatQ)grpFrom;
			base.__CLA_CopyFrom(grpFrom);
			((IClaClass)m_rec).__CLA_CopyFrom(f.m_rec);
		}
		#endregion
		#region Property __CLA___GetTypeProperties
		public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp) {
			// Builds the property descriptors for tp through the runtime's data-binding support;
			// nothing here filters or orders them.
			return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
		}
		#endregion
		#region IEnumerable<__CLA_QGrp_InvCatQ> Members
		public virtual IEnumerator<__CLA_QGrp_InvCatQ> GetEnumerator() {
			return RTLSupport.GetTypedEnumerator<__CLA_QGrp_InvCatQ>(base.GetEnumerator());
		}
		#endregion

		[ClassType(EClassType.Prototype)]
		public class __CLA_QGrp_InvCatQ:CGroup, Clarion.IClaClass, Clarion.IQRecord  {
			#region Property __CLA____FldNames
			/// <summary>
			/// Index 0 is Seq, 1 is label and 2 is CorpInvCatId, matching ClaOffset minus one and
			/// the cases in __CLA___Compare.
			/// </summary>
			public static string[] __CLA____FldNames = new string[]{"Seq","label","CorpInvCatId"};
			#endregion
			#region Property __CLA____FldExtNames
			public static Hashtable __CLA____FldExtNames = new Hashtable();
			#endregion
			#region Property __CLA____FldExtNamesID
			public static Hashtable __CLA____FldExtNamesID = new Hashtable();
			#endregion
			
			[ClaGroupOffset(0), ClaOffset(1)]
			public short Seq;
			
			[ClaType(EClaType.String), FieldValueType(EFieldValueType.Element), ClaGroupOffset(0), ClaOffset(2)]
			public ClaString label;
			
			[ClaGroupOffset(0), ClaOffset(3)]
			public int CorpInvCatId;
			#region Property __CLA___AuxKey
			private int __CLA___AuxKey;
			#endregion
			public __CLA_QGrp_InvCatQ(string pre):
				base(pre)  {
				__CLA___ClaInit();
			}
			public __CLA_QGrp_InvCatQ(string pre, ref uint offset, int sz):
				base(pre, ref offset, sz)  {
				__CLA___ClaInit();
			}
			public __CLA_QGrp_InvCatQ() {
				__CLA___ClaInit();
			}
						
			private void __CLA___ClaInit() {
				Seq=0;
				// label starts as a fresh wide ClaString, so the clone, copy and compare code can
				// call it without a null check.
				label=new ClaString(ClaString.EStringKind.Wide);
				CorpInvCatId=0;
			}
			
			#region __CLA____Clone
			public override CGroup __CLA____Clone() {
				__CLA_QGrp_InvCatQ ret = (__CLA_QGrp_InvCatQ)base.__CLA____Clone();
				// The clone gets label.Clone() instead of the label left by the base clone, so the
				// two records hold different string objects.
				ret.label = (ClaString)label.Clone();
				return ret;
			}
			#endregion
			#region ___CLA_CopyFrom
			public override void ___CLA_CopyFrom(object grpFrom) {
				__CLA_QGrp_InvCatQ f=(__CLA_QGrp_InvCatQ)grpFrom;
				base.___CLA_CopyFrom(grpFrom);
				Seq=f.Seq;
				// AssignString fills this record's own ClaString; Seq and CorpInvCatId are copied
				// by value.
				label.AssignString(f.label);
				CorpInvCatId=f.CorpInvCatId;
			}
			#endregion
			#region Comparable Members
			public int __CLA___Compare(Clarion.IQRecord grp, int idx) {
				__CLA_QGrp_InvCatQ grpOther=(__CLA_QGrp_InvCatQ)grp;
				int j=idx;
				switch (j) {
					// An idx outside 0 to 2 throws ArgumentOutOfRangeException.
					default:throw new ArgumentOutOfRangeException();
					case 1:
						return this.label.ToString().CompareTo(grpOther.label.ToString());
					case 0:
						// short.CompareTo orders numerically, so a Seq of 2 sorts before 10,
						// unlike a text comparison of "2" and "10".
						return this.Seq.CompareTo(grpOther.Seq);
					case 2:
						return this.CorpInvCatId.CompareTo(grpOther.CorpInvCatId);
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
				// A record of any other queue type fails this cast with InvalidCastException.
				base.__CLA_CopyFrom((InvCatQ.__CLA_QGrp_InvCatQ)grp);
			}
			#endregion
			void Clarion.IClaClass.__CLA_CopyFrom(object f) { base.__CLA_CopyFrom(f);}
		}
	}
}
