/*
 * Declares queue types nested in For_FileCl. Each queue holds one current record, made in its
 * constructor, stored in m_rec and read back through __CLA_RECORD. The record groups shown are
 * built only from 4-byte int fields placed back to back. Store and Retrieve write and read those
 * fields in a CGroupBuffer at a running offset, and GetSize adds up the same widths. Compare picks
 * a field by its zero-based index, for ordering or matching records. The queue-level CopyFrom
 * copies the base state first, then the current record through its IClaClass implementation.
 */
using System;
using System.Collections;
using System.ComponentModel;
using Clarion;
using System.Collections.Generic;
namespace loadDataReader
{
   #region classtype

   #pragma warning disable 1591

   public partial class For_FileCl : claTableClass
   {

	  [ClassTypeAttribute(EClassType.Queue)]
	  [NotTypeOnlyAttribute]
	  [ClaGroupOffsetAttribute(0)]
	  [ClaGroupSizeAttribute(12)]
	  public partial class casephaseq : CQueue, IClaClass, IEnumerable<For_FileCl.casephaseq.__CLA_QGrp_casephaseq>
	  {
		 /// <summary>
		 /// Empty at queue level; the record group below carries the field names used for this
		 /// queue's data.
		 /// </summary>
		 public static string[] __CLA____FldNames = new string[] {};
		 public static Hashtable __CLA____FldExtNames = new Hashtable();

		 /// <summary>
		 /// Casts m_rec to the record type, so m_rec must stay the instance created in
		 /// __CLA___ClaInit; any other type there makes this getter throw InvalidCastException.
		 /// </summary>
		 public new __CLA_QGrp_casephaseq __CLA_RECORD { get { return (__CLA_QGrp_casephaseq)m_rec; } } 

		 public casephaseq()
		 {
			// Runs before any caller can reach __CLA_RECORD, so the record is never null after
			// construction.
			__CLA___ClaInit();
		 }
		 private void __CLA___ClaInit()
		 {
			// The record is built with a null prefix through the single-argument constructor,
			// which zeroes all three fields.
			m_rec = new __CLA_QGrp_casephaseq(null);
		 }
		 public override void __CLA_CopyFrom(object grpFrom)
		 {
			// A grpFrom of any other runtime type throws InvalidCastException here, before
			// anything is copied.
			var casephaseq_o = (casephaseq)grpFrom;

			// Base queue state is copied first; the next line then copies the current record
			// through the explicit IClaClass method of the record group.
			base.__CLA_CopyFrom(grpFrom);
			((IClaClass)m_rec).__CLA_CopyFrom(casephaseq_o.m_rec);
		 }
		 #pragma warning restore 108,114

		 #pragma warning disable 109,108

		 public new virtual IEnumerator<For_FileCl.casephaseq.__CLA_QGrp_casephaseq> GetEnumerator()
		 {
			// Wraps the untyped base enumerator so a foreach over the queue yields
			// __CLA_QGrp_casephaseq records without casts at each use.
			return RTLSupport.GetTypedEnumerator<For_FileCl.casephaseq.__CLA_QGrp_casephaseq>(base.GetEnumerator());
		 }
		 #pragma warning restore 108,109

		 public override PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp)
		 {
			// Builds the bindable property list from the given type rather than from this
			// instance.
			return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
		 }

		 [ClassTypeAttribute(EClassType.Group)]
		 [ClaGroupOffsetAttribute(0)]
		 [ClaGroupSizeAttribute(12)]
		 public new partial class __CLA_QGrp_casephaseq : CGroup, IClaClass, IQRecord
		 {


			/// <summary>
			/// Names are in declaration order, so index 0 is lse_id, 1 is arcid and 2 is
			/// PhaseConfigId, the same indices __CLA___Compare switches on; ClaOffset counts the
			/// same fields from 1.
			/// </summary>
			public static string[] __CLA____FldNames = new string[] {"lse_id","arcid","PhaseConfigId"};
			public static Hashtable __CLA____FldExtNames = new Hashtable();
			/// <summary>
			/// Byte offsets 0, 4 and 8, each field taking 4 bytes, add up to the 12 given in
			/// ClaGroupSize on the class.
			/// </summary>
			[ClaGroupOffsetAttribute(0)]
			[ClaOffsetAttribute(1)]
			public int lse_id;
			[ClaGroupOffsetAttribute(4)]
			[ClaOffsetAttribute(2)]
			public int arcid;
			[ClaGroupOffsetAttribute(8)]
			[ClaOffsetAttribute(3)]
			public int PhaseConfigId;
			public static Hashtable __CLA____FldExtNamesID = new Hashtable();
			/// <summary>
			/// Only set and read through __CLA___SetAuxKey and __CLA___GetAuxKey; nothing else in
			/// this class uses it.
			/// </summary>
			private int __CLA___AuxKey;

			public __CLA_QGrp_casephaseq(string pre)
			   : base(pre)
			{
			   // Every constructor ends in __CLA___ClaInit, so a new record always starts with all
			   // fields at 0.
			   __CLA___ClaInit();
			}
			public __CLA_QGrp_casephaseq(string pre, ref uint offset, int sz)
			   : base(pre, ref offset, sz)
			{
			   // The base constructor gets offset by ref, so any change it makes is visible to the
			   // caller once this constructor returns.
			   __CLA___ClaInit();
			}
			public __CLA_QGrp_casephaseq()
			{
			   __CLA___ClaInit();
			}
			private void __CLA___ClaInit()
			{
			   // ofs is a local copy, so stepping it below leaves m_offset unchanged; it advances
			   // 4 bytes per field in the same order as the declared offsets.
			   var ofs = m_offset; // offsetof

			   lse_id = 0;
			   RTLSupport.ModOffset(ref ofs, 4);
			   arcid = 0;
			   RTLSupport.ModOffset(ref ofs, 4);
			   PhaseConfigId = 0;
			   RTLSupport.ModOffset(ref ofs, 4);
			}

			public override CGroup __CLA____Clone()
			{
			   // Casts the base clone back to this type, which holds only while the base clone
			   // keeps the runtime type of this instance.
			   __CLA_QGrp_casephaseq __g = (__CLA_QGrp_casephaseq)base.__CLA____Clone();
			   return __g;
			}

			public override void ___CLA_CopyFrom(object grpFrom)
			{
			   var casephaseq_o = (__CLA_QGrp_casephaseq)grpFrom;

			   // Base state is copied first, then the three ints by value, so source and target
			   // share nothing afterwards.
			   base.___CLA_CopyFrom(grpFrom);
			   lse_id = casephaseq_o.lse_id;
			   arcid = casephaseq_o.arcid;
			   PhaseConfigId = casephaseq_o.PhaseConfigId;
			}

			/// <summary>
			/// Writes each field at the running offset and returns the offset just past the last
			/// one; from 0 it fills bytes 0–3, 4–7 and 8–11 and returns 12, and from 20 it returns
			/// 32.
			/// </summary>
			public int __CLA____Store(CGroupBuffer __buf, int __CLA___offset)
			{
			   __buf.SetSystem_Int32(lse_id, __CLA___offset);
			   __CLA___offset += 4;
			   __buf.SetSystem_Int32(arcid, __CLA___offset);
			   __CLA___offset += 4;
			   __buf.SetSystem_Int32(PhaseConfigId, __CLA___offset);
			   __CLA___offset += 4;
			   return (__CLA___offset);
			}

			/// <summary>
			/// Reads in the same field order and widths as __CLA____Store; reordering one without
			/// the other would load values into the wrong fields.
			/// </summary>
			public int __CLA____Retrieve(CGroupBuffer __buf, int __CLA___offset)
			{
			   __buf.GetSystem_Int32(ref lse_id, __CLA___offset);
			   __CLA___offset += 4;

			   __buf.GetSystem_Int32(ref arcid, __CLA___offset);
			   __CLA___offset += 4;

			   __buf.GetSystem_Int32(ref PhaseConfigId, __CLA___offset);
			   __CLA___offset += 4;

			   // Raised once, after all three fields are loaded, so listeners never see a
			   // half-read record.
			   OnPropertyChanged();
			   return (__CLA___offset);
			}
			public override int __CLA___GetSize()
			{
			   int sz = 0;
			   sz += 4;
			   sz += 4;
			   sz += 4;
			   // 4 + 4 + 4 = 12, equal to ClaGroupSize and to the end offset __CLA____Store
			   // returns from 0.
			   return sz;
			}
			public override void __CLA___Store(CGroupBuffer __buf)
			{
			   // Always starts at offset 0; the returned end offset is not used.
			   int ofs = __CLA____Store(__buf, 0);
			}
			public override void __CLA___Retrieve(CGroupBuffer __buf)
			{
			   // Reads from offset 0, matching the layout __CLA___Store writes.
			   int ofs = __CLA____Retrieve(__buf, 0);
			}

			/// <summary>
			/// Compares one field chosen by zero-based idx and returns the sign from int.CompareTo.
			/// For example, arcid 5 against 9 with idx 1 gives a negative value. idx 3 or more, or
			/// any negative idx, throws ArgumentOutOfRangeException, and a grp of another record
			/// type throws InvalidCastException.
			/// </summary>
			public int __CLA___Compare(IQRecord grp, int idx)
			{
			   var queueRec = (__CLA_QGrp_casephaseq)grp;
			   switch (idx)
			   {
			      case 1:
				    return arcid.CompareTo(queueRec.arcid);
			      case 2:
				    return PhaseConfigId.CompareTo(queueRec.PhaseConfigId);
			      case 0:
				    return lse_id.CompareTo(queueRec.lse_id);
			      default:
				    throw new System.ArgumentOutOfRangeException();
			   }
			}

			public void __CLA___SetAuxKey(int auxKey)
			{
			   // Stores the value as given, with no range check.
			   __CLA___AuxKey = auxKey;
			}

			public int __CLA___GetAuxKey()
			{
			   return __CLA___AuxKey;
			}

			public IQRecord __CLA___Clone()
			{
			   // Satisfies IQRecord by delegating to the typed clone above.
			   return (IQRecord)__CLA____Clone();
			}
			public void __CLA___CopyFrom(IQRecord grp)
			{
			   // Copies through the CGroup base method, which takes the cast IQRecord.
			   base.__CLA_CopyFrom((CGroup)grp);
			}
			void IClaClass.__CLA_CopyFrom(object grpFrom)
			{
			   // The queue's __CLA_CopyFrom reaches this explicit IClaClass implementation, which
			   // forwards to the CGroup base copy.
			   base.__CLA_CopyFrom(grpFrom);
			}
		 }

	  }

	  [ClassTypeAttribute(EClassType.Queue)]
	  [NotTypeOnlyAttribute]
	  public partial class RFSumQ : CQueue, IClaClass, IEnumerable<For_FileCl.RFSumQ.__CLA_QGrp_RFSumQ>
	  {
		 public static string[] __CLA____FldNames = new string[] {};
		 public static Hashtable __CLA____FldExtNames = new Hashtable();

		 /// <summary>
		 /// Casts m_rec to __CLA_QGrp_RFSumQ, so only the record set in __CLA___ClaInit passes this
		 /// getter.
		 /// </summary>
		 public new __CLA_QGrp_RFSumQ __CLA_RECORD { get { return (__CLA_QGrp_RFSumQ)m_rec; } } 

		 public RFSumQ()
		 {
			__CLA___ClaInit();
		 }
		 private void __CLA___ClaInit()
		 {
			// The record is created here, so __CLA_RECORD is usable right after construction.
			m_rec = new __CLA_QGrp_RFSumQ(null);
		 }
		 public override void __CLA_CopyFrom(object grpFrom)
		 {
			// The cast throws InvalidCastException for a source that is not an RFSumQ, before any
			// state is copied.
			var RFSumQ_o = (RFSumQ)grpFrom;

			base.__CLA_CopyFrom(grpFrom);
			((IClaClass)m_rec).__CLA_CopyFrom(RFSumQ_o.m_rec);
		 }
		 #pragma warning restore 108,114

		 #pragma warning disable 109,108

		 public new virtual IEnumerator<For_FileCl.RFSumQ.__CLA_QGrp_RFSumQ> GetEnumerator()
		 {
			// Gives a typed foreach over RFSumQ records.
			return RTLSupport.GetTypedEnumerator<For_FileCl.RFSumQ.__CLA_QGrp_RFSumQ>(base.GetEnumerator());
		 }
		 #pragma warning restore 108,109

		 public override PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp)
		 {
			return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
		 }

	  }

	  [ClassTypeAttribute(EClassType.Queue)]
	  [NotTypeOnlyAttribute]
	  [ClaGroupOffsetAttribute(0)]
	  [ClaGroupSizeAttribute(8)]
	  public partial class casetempq : CQueue, IClaClass, IEnumerable<For_FileCl.casetempq.__CLA_QGrp_casetempq>
	  {
		 public static string[] __CLA____FldNames = new string[] {};
		 public static Hashtable __CLA____FldExtNames = new Hashtable();

		 /// <summary>
		 /// Casts m_rec back to the casetempq record type that __CLA___ClaInit stores.
		 /// </summary>
		 public new __CLA_QGrp_casetempq __CLA_RECORD { get { return (__CLA_QGrp_casetempq)m_rec; } } 

		 public casetempq()
		 {
			__CLA___ClaInit();
		 }
		 private void __CLA___ClaInit()
		 {
			// The record starts with oldtempid and casecaseid at 0.
			m_rec = new __CLA_QGrp_casetempq(null);
		 }
		 public override void __CLA_CopyFrom(object grpFrom)
		 {
			// Base queue state is copied first, then the current record through its IClaClass
			// copy.
			var casetempq_o = (casetempq)grpFrom;

			base.__CLA_CopyFrom(grpFrom);
			((IClaClass)m_rec).__CLA_CopyFrom(casetempq_o.m_rec);
		 }
		 #pragma warning restore 108,114

		 #pragma warning disable 109,108

		 public new virtual IEnumerator<For_FileCl.casetempq.__CLA_QGrp_casetempq> GetEnumerator()
		 {
			// Typed enumeration over the queue's casetempq records.
			return RTLSupport.GetTypedEnumerator<For_FileCl.casetempq.__CLA_QGrp_casetempq>(base.GetEnumerator());
		 }
		 #pragma warning restore 108,109

		 public override PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp)
		 {
			return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
		 }

		 [ClassTypeAttribute(EClassType.Group)]
		 [ClaGroupOffsetAttribute(0)]
		 [ClaGroupSizeAttribute(8)]
		 public new partial class __CLA_QGrp_casetempq : CGroup, IClaClass, IQRecord
		 {


			/// <summary>
			/// Index 0 is oldtempid and 1 is casecaseid, the indices __CLA___Compare uses.
			/// </summary>
			public static string[] __CLA____FldNames = new string[] {"oldtempid","casecaseid"};
			public static Hashtable __CLA____FldExtNames = new Hashtable();
			/// <summary>
			/// Offsets 0 and 4 at 4 bytes each give the 8-byte ClaGroupSize.
			/// </summary>
			[ClaGroupOffsetAttribute(0)]
			[ClaOffsetAttribute(1)]
			public int oldtempid;
			[ClaGroupOffsetAttribute(4)]
			[ClaOffsetAttribute(2)]
			public int casecaseid;
			public static Hashtable __CLA____FldExtNamesID = new Hashtable();
			private int __CLA___AuxKey;

			public __CLA_QGrp_casetempq(string pre)
			   : base(pre)
			{
			   __CLA___ClaInit();
			}
			public __CLA_QGrp_casetempq(string pre, ref uint offset, int sz)
			   : base(pre, ref offset, sz)
			{
			   __CLA___ClaInit();
			}
			public __CLA_QGrp_casetempq()
			{
			   __CLA___ClaInit();
			}
			private void __CLA___ClaInit()
			{
			   // Local copy of m_offset, stepped 4 bytes per field without writing it back.
			   var ofs = m_offset; // offsetof

			   oldtempid = 0;
			   RTLSupport.ModOffset(ref ofs, 4);
			   casecaseid = 0;
			   RTLSupport.ModOffset(ref ofs, 4);
			}

			public override CGroup __CLA____Clone()
			{
			   __CLA_QGrp_casetempq __g = (__CLA_QGrp_casetempq)base.__CLA____Clone();
			   return __g;
			}

			public override void ___CLA_CopyFrom(object grpFrom)
			{
			   var casetempq_o = (__CLA_QGrp_casetempq)grpFrom;

			   // Base state is copied, then both ints by value.
			   base.___CLA_CopyFrom(grpFrom);
			   oldtempid = casetempq_o.oldtempid;
			   casecaseid = casetempq_o.casecaseid;
			}

			/// <summary>
			/// From offset 10 this writes oldtempid at 10–13 and casecaseid at 14–17 and returns
			/// 18.
			/// </summary>
			public int __CLA____Store(CGroupBuffer __buf, int __CLA___offset)
			{
			   __buf.SetSystem_Int32(oldtempid, __CLA___offset);
			   __CLA___offset += 4;
			   __buf.SetSystem_Int32(casecaseid, __CLA___offset);
			   __CLA___offset += 4;
			   return (__CLA___offset);
			}

			/// <summary>
			/// Must keep the same order as __CLA____Store. OnPropertyChanged fires once, after both
			/// reads.
			/// </summary>
			public int __CLA____Retrieve(CGroupBuffer __buf, int __CLA___offset)
			{
			   __buf.GetSystem_Int32(ref oldtempid, __CLA___offset);
			   __CLA___offset += 4;

			   __buf.GetSystem_Int32(ref casecaseid, __CLA___offset);
			   __CLA___offset += 4;

			   OnPropertyChanged();
			   return (__CLA___offset);
			}
			public override int __CLA___GetSize()
			{
			   int sz = 0;
			   sz += 4;
			   sz += 4;
			   // 4 + 4 = 8, matching ClaGroupSize.
			   return sz;
			}
			public override void __CLA___Store(CGroupBuffer __buf)
			{
			   int ofs = __CLA____Store(__buf, 0);
			}
			public override void __CLA___Retrieve(CGroupBuffer __buf)
			{
			   int ofs = __CLA____Retrieve(__buf, 0);
			}

			/// <summary>
			/// idx 0 compares oldtempid and idx 1 compares casecaseid; any other idx throws
			/// ArgumentOutOfRangeException.
			/// </summary>
			public int __CLA___Compare(IQRecord grp, int idx)
			{
			   var queueRec = (__CLA_QGrp_casetempq)grp;
			   switch (idx)
			   {
			      case 1:
				    return casecaseid.CompareTo(queueRec.casecaseid);
			      case 0:
				    return oldtempid.CompareTo(queueRec.oldtempid);
			      default:
				    throw new System.ArgumentOutOfRangeException();
			   }
			}

			public void __CLA___SetAuxKey(int auxKey)
			{
			   __CLA___AuxKey = auxKey;
			}

			public int __CLA___GetAuxKey()
			{
			   return __CLA___AuxKey;
			}

			/// <summary>
			/// Delegates to the typed clone so the result is an IQRecord.
			/// </summary>
			public IQRecord __CLA___Clone()
			{
			   return (IQRecord)__CLA____Clone();
			}
			public void __CLA___CopyFrom(IQRecord grp)
			{
			   base.__CLA_CopyFrom((CGroup)grp);
			}
			/// <summary>
			/// Reached from the queue's __CLA_CopyFrom; forwards to the CGroup base copy.
			/// </summary>
			void IClaClass.__CLA_CopyFrom(object grpFrom)
			{
			   base.__CLA_CopyFrom(grpFrom);
			}
		 }

	  }

	  [ClassTypeAttribute(EClassType.Queue)]
	  [NotTypeOnlyAttribute]
	  [ClaGroupOffsetAttribute(0)]
	  [ClaGroupSizeAttribute(8)]
	  public partial class cpqdoneq : CQueue, IClaClass, IEnumerable<For_FileCl.cpqdoneq.__CLA_QGrp_cpqdoneq>
	  {
		 public static string[] __CLA____FldNames = new string[] {};
		 public static Hashtable __CLA____FldExtNames = new Hashtable();

		 /// <summary>
		 /// Returns m_rec cast to the cpqdoneq record type, valid for the instance set in
		 /// __CLA___ClaInit.
		 /// </summary>
		 public new __CLA_QGrp_cpqdoneq __CLA_RECORD { get { return (__CLA_QGrp_cpqdoneq)m_rec; } } 

		 public cpqdoneq()
		 {
			__CLA___ClaInit();
		 }
		 private void __CLA___ClaInit()
		 {
			// Creates the record with lseid and arcid at 0.
			m_rec = new __CLA_QGrp_cpqdoneq(null);
		 }
		 public override void __CLA_CopyFrom(object grpFrom)
		 {
			// Throws InvalidCastException for a source that is not a cpqdoneq, then copies base
			// state and the record.
			var cpqdoneq_o = (cpqdoneq)grpFrom;

			base.__CLA_CopyFrom(grpFrom);
			((IClaClass)m_rec).__CLA_CopyFrom(cpqdoneq_o.m_rec);
		 }
		 #pragma warning restore 108,114

		 #pragma warning disable 109,108

		 public new virtual IEnumerator<For_FileCl.cpqdoneq.__CLA_QGrp_cpqdoneq> GetEnumerator()
		 {
			return RTLSupport.GetTypedEnumerator<For_FileCl.cpqdoneq.__CLA_QGrp_cpqdoneq>(base.GetEnumerator());
		 }
		 #pragma warning restore 108,109

		 public override PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp)
		 {
			return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
		 }

		 [ClassTypeAttribute(EClassType.Group)]
		 [ClaGroupOffsetAttribute(0)]
		 [ClaGroupSizeAttribute(8)]
		 public new partial class __CLA_QGrp_cpqdoneq : CGroup, IClaClass, IQRecord
		 {


			/// <summary>
			/// Index 0 is lseid and 1 is arcid, matching the cases in __CLA___Compare.
			/// </summary>
			public static string[] __CLA____FldNames = new string[] {"lseid","arcid"};
			public static Hashtable __CLA____FldExtNames = new Hashtable();
			/// <summary>
			/// Two 4-byte slots at offsets 0 and 4, 8 bytes in all.
			/// </summary>
			[ClaGroupOffsetAttribute(0)]
			[ClaOffsetAttribute(1)]
			public int lseid;
			[ClaGroupOffsetAttribute(4)]
			[ClaOffsetAttribute(2)]
			public int arcid;
			public static Hashtable __CLA____FldExtNamesID = new Hashtable();
			private int __CLA___AuxKey;

			public __CLA_QGrp_cpqdoneq(string pre)
			   : base(pre)
			{
			   __CLA___ClaInit();
			}
			public __CLA_QGrp_cpqdoneq(string pre, ref uint offset, int sz)
			   : base(pre, ref offset, sz)
			{
			   __CLA___ClaInit();
			}
			public __CLA_QGrp_cpqdoneq()
			{
			   __CLA___ClaInit();
			}
			private void __CLA___ClaInit()
			{
			   var ofs = m_offset; // offsetof

			   lseid = 0;
			   RTLSupport.ModOffset(ref ofs, 4);
			   arcid = 0;
			   RTLSupport.ModOffset(ref ofs, 4);
			}

			public override CGroup __CLA____Clone()
			{
			   __CLA_QGrp_cpqdoneq __g = (__CLA_QGrp_cpqdoneq)base.__CLA____Clone();
			   return __g;
			}

			public override void ___CLA_CopyFrom(object grpFrom)
			{
			   var cpqdoneq_o = (__CLA_QGrp_cpqdoneq)grpFrom;

			   base.___CLA_CopyFrom(grpFrom);
			   lseid = cpqdoneq_o.lseid;
			   arcid = cpqdoneq_o.arcid;
			}

			/// <summary>
			/// Returns the start offset plus 8: 0 gives 8, and 8 gives 16.
			/// </summary>
			public int __CLA____Store(CGroupBuffer __buf, int __CLA___offset)
			{
			   __buf.SetSystem_Int32(lseid, __CLA___offset);
			   __CLA___offset += 4;
			   __buf.SetSystem_Int32(arcid, __CLA___offset);
			   __CLA___offset += 4;
			   return (__CLA___offset);
			}

			/// <summary>
			/// Reads lseid then arcid, the order __CLA____Store writes, then raises
			/// OnPropertyChanged once.
			/// </summary>
			public int __CLA____Retrieve(CGroupBuffer __buf, int __CLA___offset)
			{
			   __buf.GetSystem_Int32(ref lseid, __CLA___offset);
			   __CLA___offset += 4;

			   __buf.GetSystem_Int32(ref arcid, __CLA___offset);
			   __CLA___offset += 4;

			   OnPropertyChanged();
			   return (__CLA___offset);
			}
			public override int __CLA___GetSize()
			{
			   int sz = 0;
			   sz += 4;
			   sz += 4;
			   return sz;
			}
			public override void __CLA___Store(CGroupBuffer __buf)
			{
			   int ofs = __CLA____Store(__buf, 0);
			}
			public override void __CLA___Retrieve(CGroupBuffer __buf)
			{
			   int ofs = __CLA____Retrieve(__buf, 0);
			}

			/// <summary>
			/// Zero-based idx: 0 compares lseid and 1 compares arcid; anything else throws
			/// ArgumentOutOfRangeException.
			/// </summary>
			public int __CLA___Compare(IQRecord grp, int idx)
			{
			   var queueRec = (__CLA_QGrp_cpqdoneq)grp;
			   switch (idx)
			   {
			      case 0:
				    return lseid.CompareTo(queueRec.lseid);
			      case 1:
				    return arcid.CompareTo(queueRec.arcid);
			      default:
				    throw new System.ArgumentOutOfRangeException();
			   }
			}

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
			void IClaClass.__CLA_CopyFrom(object grpFrom)
			{
			   base.__CLA_CopyFrom(grpFrom);
			}
		 }

	  }

	  public partial class CorpProductQ : CQueue, IClaClass, IEnumerable<For_FileCl.CorpProductQ.__CLA_QGrp_CorpProductQ>
	  {

		 public new partial class __CLA_QGrp_CorpProductQ : CGroup, IClaClass, IQRecord
		 {

			/// <summary>
			/// IQRecord clone for CorpProductQ records, delegating to __CLA____Clone.
			/// </summary>
			public IQRecord __CLA___Clone()
			{
			   return (IQRecord)__CLA____Clone();
			}
			/// <summary>
			/// Copies through the CGroup base method after casting the IQRecord.
			/// </summary>
			public void __CLA___CopyFrom(IQRecord grp)
			{
			   base.__CLA_CopyFrom((CGroup)grp);
			}
			/// <summary>
			/// Explicit IClaClass copy, forwarding to the CGroup base.
			/// </summary>
			void IClaClass.__CLA_CopyFrom(object grpFrom)
			{
			   base.__CLA_CopyFrom(grpFrom);
			}
		 }

	  }

	  [ClassTypeAttribute(EClassType.Queue)]
	  [NotTypeOnlyAttribute]
	  [ClaGroupOffsetAttribute(0)]
	  [ClaGroupSizeAttribute(12)]
	  public partial class flattq : CQueue, IClaClass, IEnumerable<For_FileCl.flattq.__CLA_QGrp_flattq>
	  {
		 public static string[] __CLA____FldNames = new string[] {};
		 public static Hashtable __CLA____FldExtNames = new Hashtable();

		 /// <summary>
		 /// Casts m_rec to the flattq record created in __CLA___ClaInit.
		 /// </summary>
		 public new __CLA_QGrp_flattq __CLA_RECORD { get { return (__CLA_QGrp_flattq)m_rec; } } 

		 public flattq()
		 {
			__CLA___ClaInit();
		 }
		 private void __CLA___ClaInit()
		 {
			// Starts with lse_id, arcseq and pcode at 0.
			m_rec = new __CLA_QGrp_flattq(null);
		 }
		 public override void __CLA_CopyFrom(object grpFrom)
		 {
			// Throws InvalidCastException for a non-flattq source, then copies base state and the
			// record.
			var flattq_o = (flattq)grpFrom;

			base.__CLA_CopyFrom(grpFrom);
			((IClaClass)m_rec).__CLA_CopyFrom(flattq_o.m_rec);
		 }
		 #pragma warning restore 108,114

		 #pragma warning disable 109,108

		 public new virtual IEnumerator<For_FileCl.flattq.__CLA_QGrp_flattq> GetEnumerator()
		 {
			return RTLSupport.GetTypedEnumerator<For_FileCl.flattq.__CLA_QGrp_flattq>(base.GetEnumerator());
		 }
		 #pragma warning restore 108,109

		 public override PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp)
		 {
			return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
		 }

		 [ClassTypeAttribute(EClassType.Group)]
		 [ClaGroupOffsetAttribute(0)]
		 [ClaGroupSizeAttribute(12)]
		 public new partial class __CLA_QGrp_flattq : CGroup, IClaClass, IQRecord
		 {


			/// <summary>
			/// Index 0 is lse_id, 1 is arcseq and 2 is pcode, in layout order.
			/// </summary>
			public static string[] __CLA____FldNames = new string[] {"lse_id","arcseq","pcode"};
			public static Hashtable __CLA____FldExtNames = new Hashtable();
			/// <summary>
			/// Offsets 0, 4 and 8 cover the 12 bytes given in ClaGroupSize.
			/// </summary>
			[ClaGroupOffsetAttribute(0)]
			[ClaOffsetAttribute(1)]
			public int lse_id;
			[ClaGroupOffsetAttribute(4)]
			[ClaOffsetAttribute(2)]
			public int arcseq;
			[ClaGroupOffsetAttribute(8)]
			[ClaOffsetAttribute(3)]
			public int pcode;
			public static Hashtable __CLA____FldExtNamesID = new Hashtable();
			private int __CLA___AuxKey;

			public __CLA_QGrp_flattq(string pre)
			   : base(pre)
			{
			   __CLA___ClaInit();
			}
			public __CLA_QGrp_flattq(string pre, ref uint offset, int sz)
			   : base(pre, ref offset, sz)
			{
			   __CLA___ClaInit();
			}
			public __CLA_QGrp_flattq()
			{
			   __CLA___ClaInit();
			}
			private void __CLA___ClaInit()
			{
			   var ofs = m_offset; // offsetof

			   lse_id = 0;
			   RTLSupport.ModOffset(ref ofs, 4);
			   arcseq = 0;
			   RTLSupport.ModOffset(ref ofs, 4);
			   pcode = 0;
			   RTLSupport.ModOffset(ref ofs, 4);
			}

			public override CGroup __CLA____Clone()
			{
			   __CLA_QGrp_flattq __g = (__CLA_QGrp_flattq)base.__CLA____Clone();
			   return __g;
			}

			public override void ___CLA_CopyFrom(object grpFrom)
			{
			   var flattq_o = (__CLA_QGrp_flattq)grpFrom;

			   base.___CLA_CopyFrom(grpFrom);
			   lse_id = flattq_o.lse_id;
			   arcseq = flattq_o.arcseq;
			   pcode = flattq_o.pcode;
			}

			/// <summary>
			/// Writes lse_id, arcseq and pcode in turn; from 0 it returns 12.
			/// </summary>
			public int __CLA____Store(CGroupBuffer __buf, int __CLA___offset)
			{
			   __buf.SetSystem_Int32(lse_id, __CLA___offset);
			   __CLA___offset += 4;
			   __buf.SetSystem_Int32(arcseq, __CLA___offset);
			   __CLA___offset += 4;
			   __buf.SetSystem_Int32(pcode, __CLA___offset);
			   __CLA___offset += 4;
			   return (__CLA___offset);
			}

			/// <summary>
			/// Mirrors __CLA____Store field for field and raises OnPropertyChanged only after pcode
			/// is read.
			/// </summary>
			public int __CLA____Retrieve(CGroupBuffer __buf, int __CLA___offset)
			{
			   __buf.GetSystem_Int32(ref lse_id, __CLA___offset);
			   __CLA___offset += 4;

			   __buf.GetSystem_Int32(ref arcseq, __CLA___offset);
			   __CLA___offset += 4;

			   __buf.GetSystem_Int32(ref pcode, __CLA___offset);
			   __CLA___offset += 4;

			   OnPropertyChanged();
			   return (__CLA___offset);
			}
			public override int __CLA___GetSize()
			{
			   int sz = 0;
			   sz += 4;
			   sz += 4;
			   sz += 4;
			   // 12 bytes, the same end offset __CLA____Store returns from 0.
			   return sz;
			}
			public override void __CLA___Store(CGroupBuffer __buf)
			{
			   int ofs = __CLA____Store(__buf, 0);
			}
			public override void __CLA___Retrieve(CGroupBuffer __buf)
			{
			   int ofs = __CLA____Retrieve(__buf, 0);
			}

			/// <summary>
			/// idx 0, 1 and 2 compare lse_id, arcseq and pcode, so sorting on idx 2 with pcode 3
			/// against 7 gives a negative result; idx 3 or more throws.
			/// </summary>
			public int __CLA___Compare(IQRecord grp, int idx)
			{
			   var queueRec = (__CLA_QGrp_flattq)grp;
			   switch (idx)
			   {
			      case 0:
				    return lse_id.CompareTo(queueRec.lse_id);
			      case 1:
				    return arcseq.CompareTo(queueRec.arcseq);
			      case 2:
				    return pcode.CompareTo(queueRec.pcode);
			      default:
				    throw new System.ArgumentOutOfRangeException();
			   }
			}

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
			void IClaClass.__CLA_CopyFrom(object grpFrom)
			{
			   // Reached from flattq's __CLA_CopyFrom to copy the current record.
			   base.__CLA_CopyFrom(grpFrom);
			}
		 }

	  }

   }


   #pragma warning restore 1591
   #endregion

}
