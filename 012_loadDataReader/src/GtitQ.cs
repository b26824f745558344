/*
 * Defines a queue of records with six int fields and two wide ClaString fields, btxt and ttxt. The
 * constructor creates the single record buffer m_rec, which __CLA_RECORD returns typed and
 * GetEnumerator walks record by record. Copying a whole queue copies the base state first and then
 * the buffer's fields. Cloning or copying a record handles the two ClaString fields apart from the
 * ints, and __CLA___Compare picks one field by its position in __CLA____FldNames.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Clarion;

namespace loadDataReader
{
	[ClassType(EClassType.Queue)]
	[NotTypeOnly]
	internal class GtitQ:CQueue ,Clarion.IClaClass ,System.Collections.Generic.IEnumerable<GtitQ.__CLA_QGrp_GtitQ> {
#pragma warning disable
		public static string[] __CLA____FldNames = new string[0];
		public static Hashtable __CLA____FldExtNames = new Hashtable();
		
		public GtitQ() {
			__CLA___ClaInit();
		}
		
		
		#region Property __CLA_RECORD
		public __CLA_QGrp_GtitQ __CLA_RECORD {
			get {
				// The cast holds because __CLA___ClaInit stores a __CLA_QGrp_GtitQ in m_rec.
				return (__CLA_QGrp_GtitQ)m_rec;
			}
		}
		#endregion
		
		private void __CLA___ClaInit() {
			m_rec=new __CLA_QGrp_GtitQ(null);
		}
		
		#region __CLA_CopyFrom (CQueue methods)
		public override void __CLA_CopyFrom(object grpFrom) {
			// A grpFrom that is not a GtitQ throws InvalidCastException here, before the base
			// copy.
			GtitQ f=(GtitQ)grpFrom;
			base.__CLA_CopyFrom(grpFrom);
			((IClaClass)m_rec).__CLA_CopyFrom(f.m_rec);
		}
		#endregion
		#region Property __CLA___GetTypeProperties
		public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp) {
			return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
		}
		#endregion
		#region IEnumerable<__CLA_QGrp_GtitQ> Members
		public virtual IEnumerator<__CLA_QGrp_GtitQ> GetEnumerator() {
			// Gives foreach typed __CLA_QGrp_GtitQ records instead of the untyped items from the
			// base enumerator.
			return RTLSupport.GetTypedEnumerator<__CLA_QGrp_GtitQ>(base.GetEnumerator());
		}
		#endregion

		[ClassType(EClassType.Prototype)]
		public class __CLA_QGrp_GtitQ:CGroup, Clarion.IClaClass, Clarion.IQRecord  {
			#region Property __CLA____FldNames
			/// <summary>
			/// Positions in this list are the Compare indexes. GraphTitlesOn is 0, btxt is 2, ttxt
			/// is 3 and tlbl is 7, each one less than the field's ClaOffset.
			/// </summary>
			public static string[] __CLA____FldNames = new string[]{"GraphTitlesOn","TitlesConfig","btxt","ttxt","bspec","blbl","tspec","tlbl"};
			#endregion
			#region Property __CLA____FldExtNames
			public static Hashtable __CLA____FldExtNames = new Hashtable();
			#endregion
			#region Property __CLA____FldExtNamesID
			public static Hashtable __CLA____FldExtNamesID = new Hashtable();
			#endregion
			
			[ClaGroupOffset(0), ClaOffset(1)]
			public int GraphTitlesOn;
			
			[ClaGroupOffset(0), ClaOffset(2)]
			public int TitlesConfig;
			
			[ClaType(EClaType.String), FieldValueType(EFieldValueType.Element), ClaGroupOffset(0), ClaOffset(3)]
			public ClaString btxt;
			
			[ClaType(EClaType.String), FieldValueType(EFieldValueType.Element), ClaGroupOffset(0), ClaOffset(4)]
			public ClaString ttxt;
			
			[ClaGroupOffset(0), ClaOffset(5)]
			public int bspec;
			
			[ClaGroupOffset(0), ClaOffset(6)]
			public int blbl;
			
			[ClaGroupOffset(0), ClaOffset(7)]
			public int tspec;
			
			[ClaGroupOffset(0), ClaOffset(8)]
			public int tlbl;
			#region Property __CLA___AuxKey
			private int __CLA___AuxKey;
			#endregion
			public __CLA_QGrp_GtitQ(string pre):
				base(pre)  {
				__CLA___ClaInit();
			}
			public __CLA_QGrp_GtitQ(string pre, ref uint offset, int sz):
				base(pre, ref offset, sz)  {
				__CLA___ClaInit();
			}
			public __CLA_QGrp_GtitQ() {
				__CLA___ClaInit();
			}
						
			private void __CLA___ClaInit() {
				GraphTitlesOn=0;
				TitlesConfig=0;
				// btxt and ttxt start as fresh wide ClaString objects, so every constructor leaves
				// them non-null for Clone, AssignString and ToString below.
				btxt=new ClaString(ClaString.EStringKind.Wide);
				ttxt=new ClaString(ClaString.EStringKind.Wide);
				bspec=0;
				blbl=0;
				tspec=0;
				tlbl=0;
			}
			
			#region __CLA____Clone
			public override CGroup __CLA____Clone() {
				__CLA_QGrp_GtitQ ret = (__CLA_QGrp_GtitQ)base.__CLA____Clone();
				// Only the two ClaString fields are re-cloned here; the int fields stay as the
				// base clone set them.
				ret.btxt = (ClaString)btxt.Clone();
				ret.ttxt = (ClaString)ttxt.Clone();
				return ret;
			}
			#endregion
			#region ___CLA_CopyFrom
			public override void ___CLA_CopyFrom(object grpFrom) {
				__CLA_QGrp_GtitQ f=(__CLA_QGrp_GtitQ)grpFrom;
				base.___CLA_CopyFrom(grpFrom);
				GraphTitlesOn=f.GraphTitlesOn;
				TitlesConfig=f.TitlesConfig;
				// Text is copied into the existing ClaString objects with AssignString, while the
				// six ints are plain assignments.
				btxt.AssignString(f.btxt);
				ttxt.AssignString(f.ttxt);
				bspec=f.bspec;
				blbl=f.blbl;
				tspec=f.tspec;
				tlbl=f.tlbl;
			}
			#endregion
			#region Comparable Members
			public int __CLA___Compare(Clarion.IQRecord grp, int idx) {
				__CLA_QGrp_GtitQ grpOther=(__CLA_QGrp_GtitQ)grp;
				int j=idx;
				switch (j) {
					// Indexes outside 0 to 7 throw ArgumentOutOfRangeException; the order of the
					// cases below does not change which field an index selects.
					default:throw new ArgumentOutOfRangeException();
					case 0:
						return this.GraphTitlesOn.CompareTo(grpOther.GraphTitlesOn);
					case 6:
						return this.tspec.CompareTo(grpOther.tspec);
					case 4:
						return this.bspec.CompareTo(grpOther.bspec);
					case 2:
						// Text fields compare through ToString with culture-sensitive
						// string.CompareTo. Int fields compare numerically, so a tspec of 3
						// against 10 gives a negative result.
						return this.btxt.ToString().CompareTo(grpOther.btxt.ToString());
					case 1:
						return this.TitlesConfig.CompareTo(grpOther.TitlesConfig);
					case 5:
						return this.blbl.CompareTo(grpOther.blbl);
					case 7:
						return this.tlbl.CompareTo(grpOther.tlbl);
					case 3:
						return this.ttxt.ToString().CompareTo(grpOther.ttxt.ToString());
				}
			}
			#endregion
			#region IQRecord Members
			public void __CLA___SetAuxKey(int auxKey) {
				// The aux key is only held and handed back; nothing in this record reads it.
				__CLA___AuxKey=auxKey;
			}
			
			public int __CLA___GetAuxKey() {
				return __CLA___AuxKey;
			}
			
			public Clarion.IQRecord __CLA___Clone() {
				return (Clarion.IQRecord)__CLA____Clone();
			}
			
			public void __CLA___CopyFrom(Clarion.IQRecord grp) {
				// The cast rejects records of other queue types with InvalidCastException.
				base.__CLA_CopyFrom((GtitQ.__CLA_QGrp_GtitQ)grp);
			}
			#endregion
			void Clarion.IClaClass.__CLA_CopyFrom(object f) { base.__CLA_CopyFrom(f);}
		}
	}
}
