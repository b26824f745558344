/*
 * Declares in-memory record queues nested in For_FileCl, plus the record layout for RFSumQ. Each
 * queue creates one current-record object in m_rec in its constructor and returns it typed through
 * __CLA_RECORD. Its typed GetEnumerator wraps the base enumerator so that iteration yields that
 * record type. Record classes zero their fields when built, copy field by field, and compare on a
 * zero-based field index. The all-integer records of cpsq and indq also write and read their
 * fields as consecutive 4-byte integers in a CGroupBuffer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace loadDataReader
{
	public partial class For_FileCl: claTableClass
	{
		public partial class RFSumQ: Clarion.CQueue,Clarion.IClaClass,IEnumerable<RFSumQ.__CLA_QGrp_RFSumQ>
		{
			/// <summary>
			/// Record of an RFSumQ row: two integers and a ClaString label. The label is an object,
			/// not a value, so cloning and copying handle it apart from the integers.
			/// </summary>
			[Clarion.ClassTypeAttribute(Clarion.EClassType.Group)]
			public new class __CLA_QGrp_RFSumQ: Clarion.CGroup,Clarion.IClaClass,Clarion.IQRecord
			{
#region __CLA____FldNames definition
				/// <summary>
				/// The order of these names is the idx order that __CLA___Compare expects: 0 is
				/// LseId, 1 is pcode, 2 is label.
				/// </summary>
				public static new string[] __CLA____FldNames=
				{
					"LseId"
					,"pcode"
					,"label"
				};
#endregion
#region __CLA____FldExtNames definition
				/// <summary>
				/// Starts empty, and nothing in this class adds entries.
				/// </summary>
				public static new Hashtable __CLA____FldExtNames=new Hashtable
				{
#endregion
				};
#region __CLA____FldExtNamesID definition
				public static new Hashtable __CLA____FldExtNamesID=new Hashtable
				{
#endregion
				};
				[Clarion.ClaGroupOffsetAttribute(0)]
				[Clarion.ClaOffsetAttribute(1)]
				public int LseId;
				[Clarion.ClaGroupOffsetAttribute(0)]
				[Clarion.ClaOffsetAttribute(2)]
				public int pcode;
				[Clarion.ClaTypeAttribute(Clarion.EClaType.String)]
				[Clarion.FieldValueTypeAttribute(Clarion.EFieldValueType.Dim)]
				[Clarion.ClaGroupOffsetAttribute(0)]
				[Clarion.ClaOffsetAttribute(3)]
				public Clarion.ClaString label;
				/// <summary>
				/// Holds whatever __CLA___SetAuxKey last stored; 0 until then. Only the two
				/// accessor methods below read or write it.
				/// </summary>
				private int __CLA___AuxKey;
				/// <summary>
				/// Every constructor ends in __CLA___ClaInit, so a record starts with zero integers
				/// and its own label object whichever base constructor ran.
				/// </summary>
				public __CLA_QGrp_RFSumQ(String pre)
				:base(pre)
				{
					__CLA___ClaInit();
				}
				public __CLA_QGrp_RFSumQ(String pre, ref UInt32 offset, int sz)
				:base(pre, ref offset, sz)
				{
					__CLA___ClaInit();
				}
				public __CLA_QGrp_RFSumQ()
				{
					__CLA___ClaInit();
				}
				void __CLA___ClaInit()
				{
					LseId=(int)(0);
					pcode=(int)(0);
					// The label must be non-null before __CLA____Clone calls label.Clone() and
					// ___CLA_CopyFrom calls label.AssignString. This line is what makes that true
					// for every constructor.
					label=new Clarion.ClaString((Clarion.ClaString.EStringKind)0 );
				}
				public override Clarion.CGroup __CLA____Clone()
				{
					// After the base clone, the copy's label is replaced with the result of
					// label.Clone(), instead of being left as the base clone set it.
					var o=(__CLA_QGrp_RFSumQ)base.__CLA____Clone();
					o.label=(Clarion.ClaString)label.Clone();
					return o;
				}
				public override void ___CLA_CopyFrom(Object grpFrom)
				{
					// The cast throws InvalidCastException if grpFrom is another record type. The
					// integers are assigned by value, and the label is filled through
					// AssignString, so this record keeps its own label reference.
					__CLA_QGrp_RFSumQ o=(__CLA_QGrp_RFSumQ)grpFrom;
					base.___CLA_CopyFrom(grpFrom);
					LseId=o.LseId;
					pcode=o.pcode;
					label.AssignString(o.label);
				}
				/// <summary>
				/// Returns the sign of this record against grp on one field. For example, with
				/// LseId 3 here and 5 in grp, idx 0 gives a negative value. The label is compared
				/// as text with string.CompareTo, which uses the current culture. Any idx outside 0
				/// to 2 throws.
				/// </summary>
				public int __CLA___Compare(Clarion.IQRecord grp, int idx)
				{
					__CLA_QGrp_RFSumQ gr = (__CLA_QGrp_RFSumQ)grp;
					switch(idx)
					{
						case 0:
						return ((IComparable)LseId).CompareTo(gr.LseId);
						case 1:
						return ((IComparable)pcode).CompareTo(gr.pcode);
						case 2:
						return label.ToString().CompareTo(gr.label.ToString());
					}
					throw new ArgumentOutOfRangeException();
				}
				public void __CLA___SetAuxKey(int auxKey)
				{
					__CLA___AuxKey=auxKey;
				}
				public int __CLA___GetAuxKey()
				{
					return __CLA___AuxKey;
				}

#region IQRecord Members

				/// <summary>
				/// Clones through __CLA____Clone, so the label handling above also applies to
				/// queue-level clones.
				/// </summary>
				public Clarion.IQRecord __CLA___Clone()
				{
					return (Clarion.IQRecord)__CLA____Clone();
				}

				/// <summary>
				/// Both CopyFrom entry points pass straight to the base CGroup copy with the same
				/// argument.
				/// </summary>
				public void __CLA___CopyFrom(Clarion.IQRecord grp)
				{
					base.__CLA_CopyFrom((Clarion.CGroup)grp);
				}


				#endregion

				#region IClaClass interface
				void Clarion.IClaClass.__CLA_CopyFrom(object grpFrom)
				{
					base.__CLA_CopyFrom(grpFrom);
				}

				#endregion
			}
		}

		/// <summary>
		/// A queue whose records are four integers in 16 bytes. The size attribute matches
		/// __CLA___GetSize and the bytes that __CLA____Store writes.
		/// </summary>
		[Clarion.NotTypeOnlyAttribute]
		[Clarion.ClaGroupOffsetAttribute(0)]
		[Clarion.ClaGroupSizeAttribute(16)]
		[Clarion.ClassTypeAttribute(Clarion.EClassType.Queue)]
		public class cpsq: Clarion.CQueue,Clarion.IClaClass,IEnumerable<cpsq.__CLA_QGrp_cpsq>
		{
			[Clarion.ClaGroupOffsetAttribute(0)]
			[Clarion.ClaGroupSizeAttribute(16)]
			[Clarion.ClassTypeAttribute(Clarion.EClassType.Group)]
			public new class __CLA_QGrp_cpsq: Clarion.CGroup,Clarion.IClaClass,Clarion.IQRecord
			{
#region __CLA____FldNames definition
				public static new string[] __CLA____FldNames=
				{
					"lseid"
					,"pcode"
					,"arcseq"
					,"stream"
				};
#endregion
#region __CLA____FldExtNames definition
				public static new Hashtable __CLA____FldExtNames=new Hashtable
				{
#endregion
				};
#region __CLA____FldExtNamesID definition
				public static new Hashtable __CLA____FldExtNamesID=new Hashtable
				{
#endregion
				};
				/// <summary>
				/// Byte offsets run 0, 4, 8 and 12, one Int32 each, in the same order as the field
				/// names and the Store/Retrieve sequence.
				/// </summary>
				[Clarion.ClaGroupOffsetAttribute(0)]
				[Clarion.ClaOffsetAttribute(1)]
				public int lseid;
				[Clarion.ClaGroupOffsetAttribute(4)]
				[Clarion.ClaOffsetAttribute(2)]
				public int pcode;
				[Clarion.ClaGroupOffsetAttribute(8)]
				[Clarion.ClaOffsetAttribute(3)]
				public int arcseq;
				[Clarion.ClaGroupOffsetAttribute(12)]
				[Clarion.ClaOffsetAttribute(4)]
				public int stream;
				private int __CLA___AuxKey;
				public __CLA_QGrp_cpsq(String pre)
				:base(pre)
				{
					__CLA___ClaInit();
				}
				public __CLA_QGrp_cpsq(String pre, ref UInt32 offset, int sz)
				:base(pre, ref offset, sz)
				{
					__CLA___ClaInit();
				}
				public __CLA_QGrp_cpsq()
				{
					__CLA___ClaInit();
				}
				void __CLA___ClaInit()
				{
					// Zeroes the four fields in declared order. The local offset starts from
					// m_offset and is moved by ModOffset once per field but is not kept
					// afterwards.
					UInt32 offset=m_offset;
					lseid=(int)(0);
					Clarion.RTLSupport.ModOffset(ref offset, 4);
					pcode=(int)(0);
					Clarion.RTLSupport.ModOffset(ref offset, 4);
					arcseq=(int)(0);
					Clarion.RTLSupport.ModOffset(ref offset, 4);
					stream=(int)(0);
					Clarion.RTLSupport.ModOffset(ref offset, 4);
				}

				public override Clarion.CGroup __CLA____Clone()
				{
					var o=(__CLA_QGrp_cpsq)base.__CLA____Clone();
					return o;
				}
				public override void ___CLA_CopyFrom(Object grpFrom)
				{
					__CLA_QGrp_cpsq o=(__CLA_QGrp_cpsq)grpFrom;
					base.___CLA_CopyFrom(grpFrom);
					lseid=o.lseid;
					pcode=o.pcode;
					arcseq=o.arcseq;
					stream=o.stream;
				}
				/// <summary>
				/// Writes the fields as Int32 at consecutive offsets and returns the offset just
				/// past the last one. Starting at 0, it writes at 0, 4, 8 and 12 and returns 16, so
				/// a caller can chain the next group from the return value.
				/// </summary>
				public Int32 __CLA____Store(Clarion.CGroupBuffer __buf, Int32 __CLA___offset)
				{
					__buf.SetSystem_Int32(lseid, __CLA___offset);
					__CLA___offset+=4;
					__buf.SetSystem_Int32(pcode, __CLA___offset);
					__CLA___offset+=4;
					__buf.SetSystem_Int32(arcseq, __CLA___offset);
					__CLA___offset+=4;
					__buf.SetSystem_Int32(stream, __CLA___offset);
					__CLA___offset+=4;
					return __CLA___offset;
				}

				/// <summary>
				/// Must read in exactly the order Store writes, or values land in the wrong fields.
				/// OnPropertyChanged fires only after all four are read, so a listener sees a
				/// complete record.
				/// </summary>
				public Int32 __CLA____Retrieve(Clarion.CGroupBuffer __buf, Int32 __CLA___offset)
				{
					__buf.GetSystem_Int32(ref lseid, __CLA___offset);
					__CLA___offset+=4;
					__buf.GetSystem_Int32(ref pcode, __CLA___offset);
					__CLA___offset+=4;
					__buf.GetSystem_Int32(ref arcseq, __CLA___offset);
					__CLA___offset+=4;
					__buf.GetSystem_Int32(ref stream, __CLA___offset);
					__CLA___offset+=4;
					OnPropertyChanged();
					return __CLA___offset;
				}

				/// <summary>
				/// Adds 4 per field, giving 16. This total must match the Store/Retrieve byte count
				/// and ClaGroupSizeAttribute(16); a new field means changing all of these together.
				/// </summary>
				public override Int32 __CLA___GetSize()
				{
					Int32 size=0;
					size+=4;
					size+=4;
					size+=4;
					size+=4;
					return size;
				}
	
				/// <summary>
				/// Stores the whole record from buffer offset 0; the Retrieve override below reads
				/// back from the same offset.
				/// </summary>
				public override void __CLA___Store(Clarion.CGroupBuffer __buf)
				{
					__CLA____Store(__buf, 0);
				}

				public override void __CLA___Retrieve(Clarion.CGroupBuffer __buf)
				{
					__CLA____Retrieve(__buf, 0);
				}
				/// <summary>
				/// idx 0 to 3 selects lseid, pcode, arcseq or stream. For example, arcseq 7 against
				/// 7 at idx 2 returns 0. Any other idx throws ArgumentOutOfRangeException.
				/// </summary>
				public int __CLA___Compare(Clarion.IQRecord grp, int idx)
				{
					__CLA_QGrp_cpsq gr = (__CLA_QGrp_cpsq)grp;
					switch(idx)
					{
						case 0:
						return ((IComparable)lseid).CompareTo(gr.lseid);
						case 1:
						return ((IComparable)pcode).CompareTo(gr.pcode);
						case 2:
						return ((IComparable)arcseq).CompareTo(gr.arcseq);
						case 3:
						return ((IComparable)stream).CompareTo(gr.stream);
					}
					throw new ArgumentOutOfRangeException();
				}
				public void __CLA___SetAuxKey(int auxKey)
				{
					__CLA___AuxKey=auxKey;
				}
				public int __CLA___GetAuxKey()
				{
					return __CLA___AuxKey;
				}

#region IQRecord Members

				public Clarion.IQRecord __CLA___Clone()
				{
					return (Clarion.IQRecord)__CLA____Clone();
				}

				public void __CLA___CopyFrom(Clarion.IQRecord grp)
				{
					base.__CLA_CopyFrom((Clarion.CGroup)grp);
				}


				#endregion

				#region IClaClass interface
				void Clarion.IClaClass.__CLA_CopyFrom(object grpFrom)
				{
					base.__CLA_CopyFrom(grpFrom);
				}

				#endregion
			}
#region __CLA____FldNames definition
			/// <summary>
			/// Queue-level name tables are empty; the per-field names live on the record class.
			/// </summary>
			public static new string[] __CLA____FldNames=
			{
			};
#endregion
#region __CLA____FldExtNames definition
			public static new Hashtable __CLA____FldExtNames=new Hashtable
			{
#endregion
			};
			/// <summary>
			/// Builds the current-record object once. __CLA_RECORD casts m_rec to __CLA_QGrp_cpsq,
			/// so putting another type into m_rec would make that property throw.
			/// </summary>
			public cpsq()
			{
				__CLA___ClaInit();
			}

			public new __CLA_QGrp_cpsq __CLA_RECORD
			{
				get
				{
					return (__CLA_QGrp_cpsq)m_rec;
				}
			}
			void __CLA___ClaInit()
			{
				// The null prefix goes to the record's (String pre) constructor, which then zeroes
				// all four fields.
				m_rec=new __CLA_QGrp_cpsq((String)null);
			}

			#region IClaClass interface
			/// <summary>
			/// Throws if grpFrom is not a cpsq. The base queue copy runs first, and then the
			/// current record is copied from the source's record through its explicit IClaClass
			/// method.
			/// </summary>
			public override void __CLA_CopyFrom(object grpFrom)
			{
				cpsq o=(cpsq)grpFrom;
				base.__CLA_CopyFrom(grpFrom);
				((Clarion.IClaClass)m_rec).__CLA_CopyFrom(o.m_rec);
			}
			#endregion

			/// <summary>
			/// Builds the data-binding property list for the given type through
			/// CDataBindingSupport, rather than from the base class.
			/// </summary>
			public override PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp)
			{
				return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
			}
			/// <summary>
			/// Hides the base GetEnumerator, so foreach over a cpsq variable yields __CLA_QGrp_cpsq
			/// records without casts.
			/// </summary>
			public new virtual IEnumerator<__CLA_QGrp_cpsq> GetEnumerator()
			{
				return Clarion.RTLSupport.GetTypedEnumerator<__CLA_QGrp_cpsq>(base.GetEnumerator());
			}
		} //cpsq


		/// <summary>
		/// A queue whose records are seven integers in 28 bytes. The size attribute equals seven
		/// fields times 4 bytes and matches __CLA___GetSize.
		/// </summary>
		[Clarion.NotTypeOnlyAttribute]
		[Clarion.ClaGroupOffsetAttribute(0)]
		[Clarion.ClaGroupSizeAttribute(28)]
		[Clarion.ClassTypeAttribute(Clarion.EClassType.Queue)]
		public class indq: Clarion.CQueue,Clarion.IClaClass,IEnumerable<indq.__CLA_QGrp_indq>
		{
			[Clarion.ClaGroupOffsetAttribute(0)]
			[Clarion.ClaGroupSizeAttribute(28)]
			[Clarion.ClassTypeAttribute(Clarion.EClassType.Group)]
			public new class __CLA_QGrp_indq: Clarion.CGroup,Clarion.IClaClass,Clarion.IQRecord
			{
#region __CLA____FldNames definition
				public static new string[] __CLA____FldNames=
				{
					"arcseq"
					,"oilpr"
					,"gaspr"
					,"yldpr"
					,"gorpr"
					,"yldcp"
					,"gorcp"
				};
#endregion
#region __CLA____FldExtNames definition
				public static new Hashtable __CLA____FldExtNames=new Hashtable
				{
#endregion
				};
#region __CLA____FldExtNamesID definition
				public static new Hashtable __CLA____FldExtNamesID=new Hashtable
				{
#endregion
				};
				/// <summary>
				/// Offsets step by 4 from 0 to 24 in declaration order. Store, Retrieve and Compare
				/// all follow this same order.
				/// </summary>
				[Clarion.ClaGroupOffsetAttribute(0)]
				[Clarion.ClaOffsetAttribute(1)]
				public int arcseq;
				[Clarion.ClaGroupOffsetAttribute(4)]
				[Clarion.ClaOffsetAttribute(2)]
				public int oilpr;
				[Clarion.ClaGroupOffsetAttribute(8)]
				[Clarion.ClaOffsetAttribute(3)]
				public int gaspr;
				[Clarion.ClaGroupOffsetAttribute(12)]
				[Clarion.ClaOffsetAttribute(4)]
				public int yldpr;
				[Clarion.ClaGroupOffsetAttribute(16)]
				[Clarion.ClaOffsetAttribute(5)]
				public int gorpr;
				[Clarion.ClaGroupOffsetAttribute(20)]
				[Clarion.ClaOffsetAttribute(6)]
				public int yldcp;
				[Clarion.ClaGroupOffsetAttribute(24)]
				[Clarion.ClaOffsetAttribute(7)]
				public int gorcp;
				private int __CLA___AuxKey;
				public __CLA_QGrp_indq(String pre)
				:base(pre)
				{
					__CLA___ClaInit();
				}
				public __CLA_QGrp_indq(String pre, ref UInt32 offset, int sz)
				:base(pre, ref offset, sz)
				{
					__CLA___ClaInit();
				}
				public __CLA_QGrp_indq()
				{
					__CLA___ClaInit();
				}
				/// <summary>
				/// Zeroes all seven fields in declared order. The local offset is stepped once per
				/// field and then dropped.
				/// </summary>
				void __CLA___ClaInit()
				{
					UInt32 offset=m_offset;
					arcseq=(int)(0);
					Clarion.RTLSupport.ModOffset(ref offset, 4);
					oilpr=(int)(0);
					Clarion.RTLSupport.ModOffset(ref offset, 4);
					gaspr=(int)(0);
					Clarion.RTLSupport.ModOffset(ref offset, 4);
					yldpr=(int)(0);
					Clarion.RTLSupport.ModOffset(ref offset, 4);
					gorpr=(int)(0);
					Clarion.RTLSupport.ModOffset(ref offset, 4);
					yldcp=(int)(0);
					Clarion.RTLSupport.ModOffset(ref offset, 4);
					gorcp=(int)(0);
					Clarion.RTLSupport.ModOffset(ref offset, 4);
				}

				public override Clarion.CGroup __CLA____Clone()
				{
					var o=(__CLA_QGrp_indq)base.__CLA____Clone();
					return o;
				}
				public override void ___CLA_CopyFrom(Object grpFrom)
				{
					__CLA_QGrp_indq o=(__CLA_QGrp_indq)grpFrom;
					base.___CLA_CopyFrom(grpFrom);
					arcseq=o.arcseq;
					oilpr=o.oilpr;
					gaspr=o.gaspr;
					yldpr=o.yldpr;
					gorpr=o.gorpr;
					yldcp=o.yldcp;
					gorcp=o.gorcp;
				}
				/// <summary>
				/// Writes seven Int32 values starting at the given offset and returns that offset
				/// plus 28. From 0 it writes at 0, 4, 8, 12, 16, 20 and 24 and returns 28.
				/// </summary>
				public Int32 __CLA____Store(Clarion.CGroupBuffer __buf, Int32 __CLA___offset)
				{
					__buf.SetSystem_Int32(arcseq, __CLA___offset);
					__CLA___offset+=4;
					__buf.SetSystem_Int32(oilpr, __CLA___offset);
					__CLA___offset+=4;
					__buf.SetSystem_Int32(gaspr, __CLA___offset);
					__CLA___offset+=4;
					__buf.SetSystem_Int32(yldpr, __CLA___offset);
					__CLA___offset+=4;
					__buf.SetSystem_Int32(gorpr, __CLA___offset);
					__CLA___offset+=4;
					__buf.SetSystem_Int32(yldcp, __CLA___offset);
					__CLA___offset+=4;
					__buf.SetSystem_Int32(gorcp, __CLA___offset);
					__CLA___offset+=4;
					return __CLA___offset;
				}

				/// <summary>
				/// Reads back in Store's order and raises OnPropertyChanged once, after the last
				/// field, so bound views refresh a single time per record.
				/// </summary>
				public Int32 __CLA____Retrieve(Clarion.CGroupBuffer __buf, Int32 __CLA___offset)
				{
					__buf.GetSystem_Int32(ref arcseq, __CLA___offset);
					__CLA___offset+=4;
					__buf.GetSystem_Int32(ref oilpr, __CLA___offset);
					__CLA___offset+=4;
					__buf.GetSystem_Int32(ref gaspr, __CLA___offset);
					__CLA___offset+=4;
					__buf.GetSystem_Int32(ref yldpr, __CLA___offset);
					__CLA___offset+=4;
					__buf.GetSystem_Int32(ref gorpr, __CLA___offset);
					__CLA___offset+=4;
					__buf.GetSystem_Int32(ref yldcp, __CLA___offset);
					__CLA___offset+=4;
					__buf.GetSystem_Int32(ref gorcp, __CLA___offset);
					__CLA___offset+=4;
					OnPropertyChanged();
					return __CLA___offset;
				}

				/// <summary>
				/// Seven additions of 4 give 28. This must stay in step with
				/// ClaGroupSizeAttribute(28) and the byte count of __CLA____Store.
				/// </summary>
				public override Int32 __CLA___GetSize()
				{
					Int32 size=0;
					size+=4;
					size+=4;
					size+=4;
					size+=4;
					size+=4;
					size+=4;
					size+=4;
					return size;
				}
	
				public override void __CLA___Store(Clarion.CGroupBuffer __buf)
				{
					__CLA____Store(__buf, 0);
				}

				public override void __CLA___Retrieve(Clarion.CGroupBuffer __buf)
				{
					__CLA____Retrieve(__buf, 0);
				}
				/// <summary>
				/// idx 0 to 6 selects arcseq through gorcp in declared order. For example, oilpr 10
				/// against 4 at idx 1 returns a positive value. Any other idx throws.
				/// </summary>
				public int __CLA___Compare(Clarion.IQRecord grp, int idx)
				{
					__CLA_QGrp_indq gr = (__CLA_QGrp_indq)grp;
					switch(idx)
					{
						case 0:
						return ((IComparable)arcseq).CompareTo(gr.arcseq);
						case 1:
						return ((IComparable)oilpr).CompareTo(gr.oilpr);
						case 2:
						return ((IComparable)gaspr).CompareTo(gr.gaspr);
						case 3:
						return ((IComparable)yldpr).CompareTo(gr.yldpr);
						case 4:
						return ((IComparable)gorpr).CompareTo(gr.gorpr);
						case 5:
						return ((IComparable)yldcp).CompareTo(gr.yldcp);
						case 6:
						return ((IComparable)gorcp).CompareTo(gr.gorcp);
					}
					throw new ArgumentOutOfRangeException();
				}
				public void __CLA___SetAuxKey(int auxKey)
				{
					__CLA___AuxKey=auxKey;
				}
				public int __CLA___GetAuxKey()
				{
					return __CLA___AuxKey;
				}

#region IQRecord Members

				public Clarion.IQRecord __CLA___Clone()
				{
					return (Clarion.IQRecord)__CLA____Clone();
				}

				public void __CLA___CopyFrom(Clarion.IQRecord grp)
				{
					base.__CLA_CopyFrom((Clarion.CGroup)grp);
				}


				#endregion

				#region IClaClass interface
				void Clarion.IClaClass.__CLA_CopyFrom(object grpFrom)
				{
					base.__CLA_CopyFrom(grpFrom);
				}

				#endregion
			}
#region __CLA____FldNames definition
			public static new string[] __CLA____FldNames=
			{
			};
#endregion
#region __CLA____FldExtNames definition
			public static new Hashtable __CLA____FldExtNames=new Hashtable
			{
#endregion
			};
			/// <summary>
			/// Creates the current record with a null prefix; __CLA_RECORD depends on m_rec being
			/// that type.
			/// </summary>
			public indq()
			{
				__CLA___ClaInit();
			}

			public new __CLA_QGrp_indq __CLA_RECORD
			{
				get
				{
					return (__CLA_QGrp_indq)m_rec;
				}
			}
			void __CLA___ClaInit()
			{
				m_rec=new __CLA_QGrp_indq((String)null);
			}

			#region IClaClass interface
			/// <summary>
			/// Runs the base queue copy, then copies the source's current record into this one. A
			/// grpFrom that is not an indq throws on the cast.
			/// </summary>
			public override void __CLA_CopyFrom(object grpFrom)
			{
				indq o=(indq)grpFrom;
				base.__CLA_CopyFrom(grpFrom);
				((Clarion.IClaClass)m_rec).__CLA_CopyFrom(o.m_rec);
			}
			#endregion

			public override PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp)
			{
				return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
			}
			/// <summary>
			/// Typed enumeration over the queue, wrapping the base enumerator exactly as cpsq does.
			/// </summary>
			public new virtual IEnumerator<__CLA_QGrp_indq> GetEnumerator()
			{
				return Clarion.RTLSupport.GetTypedEnumerator<__CLA_QGrp_indq>(base.GetEnumerator());
			}
		} //indq


		/// <summary>
		/// A queue of phase records, each with three integers and a ClaString label.
		/// </summary>
		[Clarion.NotTypeOnlyAttribute]
		[Clarion.ClassTypeAttribute(Clarion.EClassType.Queue)]
		public class ModPhaseQ: Clarion.CQueue,Clarion.IClaClass,IEnumerable<ModPhaseQ.__CLA_QGrp_ModPhaseQ>
		{
			/// <summary>
			/// The record mixes integers with a label object, so, as in RFSumQ, clone and copy
			/// handle the label apart from the integers.
			/// </summary>
			[Clarion.ClassTypeAttribute(Clarion.EClassType.Group)]
			public class __CLA_QGrp_ModPhaseQ: Clarion.CGroup,Clarion.IClaClass,Clarion.IQRecord
			{
#region __CLA____FldNames definition
				public static new string[] __CLA____FldNames=
				{
					"phaseid"
					,"label"
					,"MajorPhaseId"
					,"Attr"
				};
#endregion
#region __CLA____FldExtNames definition
				public static new Hashtable __CLA____FldExtNames=new Hashtable
				{
#endregion
				};
#region __CLA____FldExtNamesID definition
				public static new Hashtable __CLA____FldExtNamesID=new Hashtable
				{
#endregion
				};
				[Clarion.ClaGroupOffsetAttribute(0)]
				[Clarion.ClaOffsetAttribute(1)]
				public int phaseid;
				[Clarion.FieldValueTypeAttribute(Clarion.EFieldValueType.Dim)]
				[Clarion.ClaTypeAttribute(Clarion.EClaType.String)]
				[Clarion.ClaGroupOffsetAttribute(0)]
				[Clarion.ClaOffsetAttribute(2)]
				public Clarion.ClaString label;
				[Clarion.ClaGroupOffsetAttribute(0)]
				[Clarion.ClaOffsetAttribute(3)]
				public int MajorPhaseId;
				[Clarion.ClaGroupOffsetAttribute(0)]
				[Clarion.ClaOffsetAttribute(4)]
				public int Attr;
				private int __CLA___AuxKey;
				public __CLA_QGrp_ModPhaseQ(String pre)
				:base(pre)
				{
					__CLA___ClaInit();
				}
				public __CLA_QGrp_ModPhaseQ(String pre, ref UInt32 offset, int sz)
				:base(pre, ref offset, sz)
				{
					__CLA___ClaInit();
				}
				public __CLA_QGrp_ModPhaseQ()
				{
					__CLA___ClaInit();
				}
				/// <summary>
				/// Zeroes the integers and gives the record a label object. Clone and
				/// ___CLA_CopyFrom call methods on it, so it must not be null.
				/// </summary>
				void __CLA___ClaInit()
				{
					phaseid=(int)(0);
					label=new Clarion.ClaString((Clarion.ClaString.EStringKind)0 );
					MajorPhaseId=(int)(0);
					Attr=(int)(0);
				}
				public override Clarion.CGroup __CLA____Clone()
				{
					// The copy gets the result of label.Clone() in place of the label left by the
					// base clone.
					var o=(__CLA_QGrp_ModPhaseQ)base.__CLA____Clone();
					o.label=(Clarion.ClaString)label.Clone();
					return o;
				}
				public override void ___CLA_CopyFrom(Object grpFrom)
				{
					// Throws if grpFrom is another type. The label content goes through
					// AssignString, keeping this record's label reference.
					__CLA_QGrp_ModPhaseQ o=(__CLA_QGrp_ModPhaseQ)grpFrom;
					base.___CLA_CopyFrom(grpFrom);
					phaseid=o.phaseid;
					label.AssignString(o.label);
					MajorPhaseId=o.MajorPhaseId;
					Attr=o.Attr;
				}
				/// <summary>
				/// idx 0 is phaseid, 1 is label, 2 is MajorPhaseId and 3 is Attr. The label
				/// comparison uses culture-aware string.CompareTo on the ToString text. Any other
				/// idx throws.
				/// </summary>
				public int __CLA___Compare(Clarion.IQRecord grp, int idx)
				{
					__CLA_QGrp_ModPhaseQ gr = (__CLA_QGrp_ModPhaseQ)grp;
					switch(idx)
					{
						case 0:
						return ((IComparable)phaseid).CompareTo(gr.phaseid);
						case 1:
						return label.ToString().CompareTo(gr.label.ToString());
						case 2:
						return ((IComparable)MajorPhaseId).CompareTo(gr.MajorPhaseId);
						case 3:
						return ((IComparable)Attr).CompareTo(gr.Attr);
					}
					throw new ArgumentOutOfRangeException();
				}
				public void __CLA___SetAuxKey(int auxKey)
				{
					__CLA___AuxKey=auxKey;
				}
				public int __CLA___GetAuxKey()
				{
					return __CLA___AuxKey;
				}

#region IQRecord Members

				public Clarion.IQRecord __CLA___Clone()
				{
					return (Clarion.IQRecord)__CLA____Clone();
				}

				public void __CLA___CopyFrom(Clarion.IQRecord grp)
				{
					base.__CLA_CopyFrom((Clarion.CGroup)grp);
				}


				#endregion

				#region IClaClass interface
				void Clarion.IClaClass.__CLA_CopyFrom(object grpFrom)
				{
					base.__CLA_CopyFrom(grpFrom);
				}

				#endregion
			}
#region __CLA____FldNames definition
			public static new string[] __CLA____FldNames=
			{
			};
#endregion
#region __CLA____FldExtNames definition
			public static new Hashtable __CLA____FldExtNames=new Hashtable
			{
#endregion
			};
			/// <summary>
			/// Builds the single current-record object that __CLA_RECORD and the copy method work
			/// on.
			/// </summary>
			public ModPhaseQ()
			{
				__CLA___ClaInit();
			}

			public new __CLA_QGrp_ModPhaseQ __CLA_RECORD
			{
				get
				{
					return (__CLA_QGrp_ModPhaseQ)m_rec;
				}
			}
			void __CLA___ClaInit()
			{
				m_rec=new __CLA_QGrp_ModPhaseQ((String)null);
			}

			#region IClaClass interface
			/// <summary>
			/// Base copy first, then the record copy, which needs both queues' m_rec to be
			/// __CLA_QGrp_ModPhaseQ.
			/// </summary>
			public override void __CLA_CopyFrom(object grpFrom)
			{
				ModPhaseQ o=(ModPhaseQ)grpFrom;
				base.__CLA_CopyFrom(grpFrom);
				((Clarion.IClaClass)m_rec).__CLA_CopyFrom(o.m_rec);
			}
			#endregion

			public override PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp)
			{
				return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
			}
			public new virtual IEnumerator<__CLA_QGrp_ModPhaseQ> GetEnumerator()
			{
				return Clarion.RTLSupport.GetTypedEnumerator<__CLA_QGrp_ModPhaseQ>(base.GetEnumerator());
			}
		} //ModPhaseQ


		[Clarion.NotTypeOnlyAttribute]
		[Clarion.ClaGroupOffsetAttribute(0)]
		[Clarion.ClaGroupSizeAttribute(16)]
		[Clarion.ClassTypeAttribute(Clarion.EClassType.Queue)]
		public partial class qualifierprojs: Clarion.CQueue,Clarion.IClaClass,IEnumerable<qualifierprojs.__CLA_QGrp_qualifierprojs>
		{
			[Clarion.ClassTypeAttribute(Clarion.EClassType.Group)]
			[Clarion.ClaGroupOffsetAttribute(0)]
			[Clarion.ClaGroupSizeAttribute(16)]
			public partial class __CLA_QGrp_qualifierprojs: Clarion.CGroup,Clarion.IClaClass,Clarion.IQRecord
			{
#region __CLA____FldNames definition
				/// <summary>
				/// Field order for compare indexes: lse_id 0, ArcSeq 1, ProjHasPrecedence 2,
				/// RecompletionOffset 3. The four ints sit at byte offsets 0 to 12 of a 16-byte
				/// group.
				/// </summary>
				public static new string[] __CLA____FldNames=
				{
					"lse_id"
					,"ArcSeq"
					,"ProjHasPrecedence"
					,"RecompletionOffset"
				};
#endregion
#region __CLA____FldExtNames definition
				public static new Hashtable __CLA____FldExtNames=new Hashtable
				{
#endregion
				};
#region __CLA____FldExtNamesID definition
				public static new Hashtable __CLA____FldExtNamesID=new Hashtable
				{
#endregion
				};
				[Clarion.ClaGroupOffsetAttribute(0)]
				[Clarion.ClaOffsetAttribute(1)]
				public int lse_id;
				[Clarion.ClaGroupOffsetAttribute(4)]
				[Clarion.ClaOffsetAttribute(2)]
				public int ArcSeq;
				[Clarion.ClaGroupOffsetAttribute(8)]
				[Clarion.ClaOffsetAttribute(3)]
				public int ProjHasPrecedence;
				[Clarion.ClaGroupOffsetAttribute(12)]
				[Clarion.ClaOffsetAttribute(4)]
				public int RecompletionOffset;
				/// <summary>
				/// Set and read only through __CLA___SetAuxKey and __CLA___GetAuxKey; starts at 0.
				/// </summary>
				private int __CLA___AuxKey;
				/// <summary>
				/// The only constructor here takes a prefix and then zeroes all four fields.
				/// </summary>
				public __CLA_QGrp_qualifierprojs(String pre)
				:base(pre)
				{
					__CLA___ClaInit();
				}
				void __CLA___ClaInit()
				{
					lse_id=(int)(0);
					ArcSeq=(int)(0);
					ProjHasPrecedence=(int)(0);
					RecompletionOffset=(int)(0);
				}
				/// <summary>
				/// Throws InvalidCastException for any other record type. Otherwise it runs the
				/// base copy and then assigns all four integers by value.
				/// </summary>
				public override void ___CLA_CopyFrom(Object grpFrom)
				{
					__CLA_QGrp_qualifierprojs o=(__CLA_QGrp_qualifierprojs)grpFrom;
					base.___CLA_CopyFrom(grpFrom);
					lse_id=o.lse_id;
					ArcSeq=o.ArcSeq;
					ProjHasPrecedence=o.ProjHasPrecedence;
					RecompletionOffset=o.RecompletionOffset;
				}
				/// <summary>
				/// idx is zero-based and follows the order of __CLA____FldNames.
				/// </summary>
				public int __CLA___Compare(Clarion.IQRecord grp, int idx)
				{
					// Uses int.CompareTo directly, which gives the same sign as the boxed
					// IComparable calls in the other records. For example, ArcSeq 2 against 9 at
					// idx 1 is negative.
					__CLA_QGrp_qualifierprojs gr = (__CLA_QGrp_qualifierprojs)grp;
					switch(idx)
					{
						case 0:
						return lse_id.CompareTo(gr.lse_id);
						case 1:
						return ArcSeq.CompareTo(gr.ArcSeq);
						case 2:
						return ProjHasPrecedence.CompareTo(gr.ProjHasPrecedence);
						case 3:
						return RecompletionOffset.CompareTo(gr.RecompletionOffset);
					}
					throw new ArgumentOutOfRangeException();
				}
				public void __CLA___SetAuxKey(int auxKey)
				{
					__CLA___AuxKey=auxKey;
				}
				public int __CLA___GetAuxKey()
				{
					return __CLA___AuxKey;
				}
				/// <summary>
				/// Casts the result of __CLA____Clone to IQRecord, so the copy has this record
				/// type.
				/// </summary>
				public Clarion.IQRecord __CLA___Clone()
				{
					return (Clarion.IQRecord)__CLA____Clone();
				}
				public void __CLA___CopyFrom(Clarion.IQRecord grp)
				{
					base.__CLA_CopyFrom((Clarion.CGroup)grp);
				}
				void Clarion.IClaClass.__CLA_CopyFrom(object grpFrom)
				{
					base.__CLA_CopyFrom(grpFrom);
				}
			}
#region __CLA____FldNames definition
			public static new string[] __CLA____FldNames=
			{
			};
#endregion
#region __CLA____FldExtNames definition
			public static new Hashtable __CLA____FldExtNames=new Hashtable
			{
#endregion
			};
			/// <summary>
			/// Creates the current record with a null prefix; __CLA_RECORD casts m_rec back to
			/// __CLA_QGrp_qualifierprojs.
			/// </summary>
			public qualifierprojs()
			{
				__CLA___ClaInit();
			}

			public new __CLA_QGrp_qualifierprojs __CLA_RECORD
			{
				get
				{
					return (__CLA_QGrp_qualifierprojs)m_rec;
				}
			}
			void __CLA___ClaInit()
			{
				m_rec=new __CLA_QGrp_qualifierprojs((String)null);
			}

			#region IClaClass interface
			/// <summary>
			/// The cast fails for anything other than qualifierprojs. The base copy runs first, and
			/// then the source's current record is copied into m_rec.
			/// </summary>
			public override void __CLA_CopyFrom(object grpFrom)
			{
				qualifierprojs o=(qualifierprojs)grpFrom;
				base.__CLA_CopyFrom(grpFrom);
				((Clarion.IClaClass)m_rec).__CLA_CopyFrom(o.m_rec);
			}
			#endregion

			public override PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp)
			{
				return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
			}
			/// <summary>
			/// Hides the base enumerator, so iterating a qualifierprojs variable yields typed
			/// records.
			/// </summary>
			public new virtual IEnumerator<__CLA_QGrp_qualifierprojs> GetEnumerator()
			{
				return Clarion.RTLSupport.GetTypedEnumerator<__CLA_QGrp_qualifierprojs>(base.GetEnumerator());
			}
		} //qualifierprojs
	}	
}
