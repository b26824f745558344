/*
 * Defines a queue whose records pair a wide ClaString label with an int style. The constructor
 * creates the queue's one record buffer, m_rec, and __CLA_RECORD returns it typed. Copying a whole
 * queue copies the base queue state first and then the buffer's fields. Records compare on one
 * field, chosen by its position in __CLA____FldNames, and they clone or copy the label without
 * taking over the other record's ClaString reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Clarion;

namespace loadDataReader
{
	[NotTypeOnly]
	[ClassType(EClassType.Queue)]
	internal class GStyleQ:CQueue ,Clarion.IClaClass ,System.Collections.Generic.IEnumerable<GStyleQ.__CLA_QGrp_GStyleQ> {
#pragma warning disable
		/// <summary>
		/// This list is empty on the queue itself; the field names are on the nested record type.
		/// </summary>
		public static string[] __CLA____FldNames = new string[0];
		public static Hashtable __CLA____FldExtNames = new Hashtable();
		
		public GStyleQ() {
			__CLA___ClaInit();
		}
		
		
		#region Property __CLA_RECORD
		public __CLA_QGrp_GStyleQ __CLA_RECORD {
			get {
				// The cast succeeds because __CLA___ClaInit put a __CLA_QGrp_GStyleQ in m_rec; any
				// other object there would raise InvalidCastException.
				return (__CLA_QGrp_GStyleQ)m_rec;
			}
		}
		#endregion
		
		private void __CLA___ClaInit() {
			m_rec=new __CLA_QGrp_GStyleQ(null);
		}
		
		#region __CLA_CopyFrom (CQueue methods)
		public override void __CLA_CopyFrom(object grpFrom) {
			// If grpFrom is not a GStyleQ, this cast throws InvalidCastException before any state
			// is copied.
			GStyleQ f=(GStyleQ)grpFrom;
			base.__CLA_CopyFrom(grpFrom);
			((IClaClass)m_rec).__CLA_CopyFrom(f.m_rec);
		}
		#endregion
		#region Property __CLA___GetTypeProperties
		public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp) {
			return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
		}
		#endregion
		#region IEnumerable<__CLA_QGrp_GStyleQ> Members
		public virtual IEnumerator<__CLA_QGrp_GStyleQ> GetEnumerator() {
			// Wraps the untyped CQueue enumerator so that foreach over the queue yields typed
			// records.
			return RTLSupport.GetTypedEnumerator<__CLA_QGrp_GStyleQ>(base.GetEnumerator());
		}
		#endregion

		[ClassType(EClassType.Prototype)]
		public class __CLA_QGrp_GStyleQ:CGroup, Clarion.IClaClass, Clarion.IQRecord  {
			#region Property __CLA____FldNames
			/// <summary>
			/// Order matters: each name's position is the field's ClaOffset minus one and is the
			/// idx that __CLA___Compare takes, so label is 0 and style is 1.
			/// </summary>
			public static string[] __CLA____FldNames = new string[]{"label","style"};
			#endregion
			#region Property __CLA____FldExtNames
			public static Hashtable __CLA____FldExtNames = new Hashtable();
			#endregion
			#region Property __CLA____FldExtNamesID
			public static Hashtable __CLA____FldExtNamesID = new Hashtable();
			#endregion
			
			[ClaType(EClaType.String), FieldValueType(EFieldValueType.Element), ClaGroupOffset(0), ClaOffset(1)]
			public ClaString label;
			
			[ClaGroupOffset(0), ClaOffset(2)]
			public int style;
			#region Property __CLA___AuxKey
			private int __CLA___AuxKey;
			#endregion
			public __CLA_QGrp_GStyleQ(string pre):
				base(pre)  {
				__CLA___ClaInit();
			}
			public __CLA_QGrp_GStyleQ(string pre, ref uint offset, int sz):
				base(pre, ref offset, sz)  {
				__CLA___ClaInit();
			}
			public __CLA_QGrp_GStyleQ() {
				__CLA___ClaInit();
			}
						
			private void __CLA___ClaInit() {
				// Every constructor gives the record its own wide ClaString, so Clone,
				// AssignString and ToString below never see a null label.
				label=new ClaString(ClaString.EStringKind.Wide);
				style=0;
			}
			
			#region __CLA____Clone
			public override CGroup __CLA____Clone() {
				__CLA_QGrp_GStyleQ ret = (__CLA_QGrp_GStyleQ)base.__CLA____Clone();
				// Replaces the label left by the base clone with label.Clone(), so the new record
				// holds its own string object.
				ret.label = (ClaString)label.Clone();
				return ret;
			}
			#endregion
			#region ___CLA_CopyFrom
			public override void ___CLA_CopyFrom(object grpFrom) {
				__CLA_QGrp_GStyleQ f=(__CLA_QGrp_GStyleQ)grpFrom;
				base.___CLA_CopyFrom(grpFrom);
				// AssignString writes into this record's existing ClaString instead of taking f's
				// reference; style is a plain value copy.
				label.AssignString(f.label);
				style=f.style;
			}
			#endregion
			#region Comparable Members
			public int __CLA___Compare(Clarion.IQRecord grp, int idx) {
				__CLA_QGrp_GStyleQ grpOther=(__CLA_QGrp_GStyleQ)grp;
				int j=idx;
				switch (j) {
					// Any idx other than 0 or 1 throws ArgumentOutOfRangeException.
					default:throw new ArgumentOutOfRangeException();
					case 1:
						return this.style.CompareTo(grpOther.style);
					case 0:
						// Labels are compared with culture-sensitive string.CompareTo on their
						// ToString text, so "a" sorts before "B".
						return this.label.ToString().CompareTo(grpOther.label.ToString());
				}
			}
			#endregion
			#region IQRecord Members
			public void __CLA___SetAuxKey(int auxKey) {
				// The aux key is only stored and returned here; this type gives it no meaning of
				// its own.
				__CLA___AuxKey=auxKey;
			}
			
			public int __CLA___GetAuxKey() {
				return __CLA___AuxKey;
			}
			
			public Clarion.IQRecord __CLA___Clone() {
				return (Clarion.IQRecord)__CLA____Clone();
			}
			
			public void __CLA___CopyFrom(Clarion.IQRecord grp) {
				// Casting grp makes a record from any other queue type fail with
				// InvalidCastException before the base copy runs.
				base.__CLA_CopyFrom((GStyleQ.__CLA_QGrp_GStyleQ)grp);
			}
			#endregion
			void Clarion.IClaClass.__CLA_CopyFrom(object f) { base.__CLA_CopyFrom(f);}
		}
	}
}
