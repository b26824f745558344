/*
 * Defines the two record queues that ModProdVal_FileCl keeps as fields. umq holds pairs of corp
 * unit id and old unit id, and ModNameQ holds model names with their type, affix, deck type and
 * product id. Each queue wraps one record group class and exposes it as __CLA_RECORD, which the
 * queue's constructor creates. The group classes copy, clone, compare and, for umq, serialise
 * their fields in the same order as their __CLA____FldNames lists.
 */
using Clarion;
using Clarion.RTL;
using EcoIface;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace loadDataReader
{
	public partial class ModProdVal_FileCl
	{
		[NotTypeOnly, ClassType( EClassType.Queue),ClaGroupOffset( 0),ClaGroupSize( 8) ]
		public partial class umq: CQueue, IClaClass, IEnumerable<umq.__CLA_QGrp_umq>
		{
			#region Fields and Properties

			/// <summary>
			/// The queue level declares no field names; the names live on the nested record group.
			/// </summary>
			public static new string[] __CLA____FldNames = new string[0];
			public static new Hashtable __CLA____FldExtNames = new Hashtable();

			[ClassType( EClassType.Group),ClaGroupOffset( 0),ClaGroupSize( 8) ]
			public partial class __CLA_QGrp_umq: CGroup, IClaClass, IQRecord
			{
				#region Fields and Properties

				/// <summary>
				/// Field order here matches the ClaOffset values and the Compare indexes:
				/// corpunitid first, then olduid.
				/// </summary>
				public static new string[] __CLA____FldNames = new string[]{"corpunitid","olduid"};
				public static new Hashtable __CLA____FldExtNames = new Hashtable();
				public static new Hashtable __CLA____FldExtNamesID = new Hashtable();
				[ ClaOffset( 1),ClaGroupOffset( 0) ]
				public int corpunitid;
				[ ClaGroupOffset( 4),ClaOffset( 2) ]
				public int olduid;
				#endregion

				#region Constructor
				public __CLA_QGrp_umq()
				{
				__CLA___ClaInit();
				}
				public __CLA_QGrp_umq( string pre): base(  pre)
				{
				__CLA___ClaInit();
				}
				public __CLA_QGrp_umq( string pre, ref uint offset, int sz): base(  pre, ref offset, sz)
				{
				__CLA___ClaInit();
				}
				/// <summary>
				/// Zeroes both fields and advances the offset 4 bytes per Int32, matching the
				/// 8-byte group size.
				/// </summary>
				private void __CLA___ClaInit()
				{
				uint _toffs = m_offset;
				corpunitid = 0;
				RTLSupport.ModOffset(ref  _toffs, 4 );
				olduid = 0;
				RTLSupport.ModOffset(ref  _toffs, 4 );
				}
				#endregion

				#region Methods

				/// <summary>
				/// No per-field work is needed after the base clone, because both fields are plain
				/// ints.
				/// </summary>
				public override CGroup __CLA____Clone()
				{
				__CLA_QGrp_umq retVal = (__CLA_QGrp_umq)(object)base.__CLA____Clone();
				return retVal;
				}

				public override void ___CLA_CopyFrom( object grpFrom)
				{
				__CLA_QGrp_umq g = (__CLA_QGrp_umq)grpFrom;
				base.___CLA_CopyFrom((CGroup)grpFrom);
				corpunitid = g.corpunitid;
				olduid = g.olduid;
				}

				/// <summary>
				/// Writes corpunitid and then olduid as consecutive Int32 values starting at
				/// __offset. It returns the offset just past them, for example 0 in gives 8 out.
				/// Retrieve must read in the same order.
				/// </summary>
				public  int __CLA____Store( CGroupBuffer __buf, int __offset) 
				{
				__buf.SetSystem_Int32( corpunitid, __offset );
				__offset += 4;
				__buf.SetSystem_Int32( olduid, __offset );
				__offset += 4;
				return __offset; 
				}

				/// <summary>
				/// Reads the two Int32 values back in Store's order, then raises OnPropertyChanged
				/// once both fields are set.
				/// </summary>
				public  int __CLA____Retrieve( CGroupBuffer __buf, int __offset) 
				{
				__buf.GetSystem_Int32( ref corpunitid, __offset );
				__offset += 4;
				__buf.GetSystem_Int32( ref olduid, __offset );
				__offset += 4;
				OnPropertyChanged();
				return __offset; 
				}

				/// <summary>
				/// Returns 4 + 4 = 8 bytes, the same figure as ClaGroupSize(8) on the class.
				/// </summary>
				public override int __CLA___GetSize()
				{
				int _toffs = 0;
				_toffs += 4;
				_toffs += 4;
				return _toffs;
				}                                              

				public override void __CLA___Store( CGroupBuffer __buf)
				{
				int offset = __CLA____Store(__buf, 0);
				}

				public override  void __CLA___Retrieve( CGroupBuffer __buf )
				{
				int offset = __CLA____Retrieve( __buf, 0 );
				}

				/// <summary>
				/// idx is zero-based in __CLA____FldNames order: 0 compares corpunitid and 1
				/// compares olduid. Any other index throws ArgumentOutOfRangeException.
				/// </summary>
				public int __CLA___Compare(IQRecord grp, int idx) 
				{
				__CLA_QGrp_umq g = (__CLA_QGrp_umq)grp;
				switch(idx)
				{
				case 0: return corpunitid.CompareTo(g.corpunitid);
				case 1: return olduid.CompareTo(g.olduid);
				default: throw new ArgumentOutOfRangeException();
				}
				}

				/// <summary>
				/// Stored and returned as given; nothing in this class reads it.
				/// </summary>
				private int  __CLA___AuxKey = 0;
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

				#endregion
			}
			#endregion

			#region Constructors

			public umq()
			{
			__CLA___ClaInit();
			}
			#endregion

			#region Fields and Properties

			/// <summary>
			/// Casts the shared m_rec buffer, so reads and writes here are what ADD, GET and PUT
			/// act on for this queue.
			/// </summary>
			public new __CLA_QGrp_umq __CLA_RECORD
			{
            get { return (__CLA_QGrp_umq)m_rec ; }
         }
			#endregion

			#region Methods

			/// <summary>
			/// Creates the single record buffer that __CLA_RECORD returns for the life of the
			/// queue.
			/// </summary>
			private void __CLA___ClaInit()
			{
			m_rec = new __CLA_QGrp_umq( null);
			}

			/// <summary>
			/// Copies the base queue state first, then copies the other queue's record buffer field
			/// by field into this one's m_rec.
			/// </summary>
			public override void __CLA_CopyFrom( object grpFrom)
			{
			umq g = (umq)grpFrom;
			base.__CLA_CopyFrom(grpFrom);
			((IClaClass)m_rec).__CLA_CopyFrom(g.m_rec);
			}
			public override PropertyDescriptorCollection __CLA___GetTypeProperties( Type tp)
			{
			return CDataBindingSupport.GenPropertyList(tp);
			}

			/// <summary>
			/// Wraps the untyped enumerator, so foreach yields umq record groups directly.
			/// </summary>
			public virtual new IEnumerator<__CLA_QGrp_umq> GetEnumerator()
			{
			return RTLSupport.GetTypedEnumerator<__CLA_QGrp_umq>(base.GetEnumerator()); 
			}
			#endregion
		}
		[NotTypeOnly, ClassType( EClassType.Queue) ]
		public partial class ModNameQ: CQueue, IClaClass, IEnumerable<ModNameQ.__CLA_QGrp_ModNameQ>
		{
			#region Fields and Properties

			public static new string[] __CLA____FldNames = new string[0];
			public static new Hashtable __CLA____FldExtNames = new Hashtable();

			[ClassType( EClassType.Group) ]
			public partial class __CLA_QGrp_ModNameQ: CGroup, IClaClass, IQRecord
			{
				#region Fields and Properties

				/// <summary>
				/// The field order here matches both ClaOffset 1 to 5 and the Compare indexes 0 to
				/// 4.
				/// </summary>
				public static new string[] __CLA____FldNames = new string[]{"modname","mtype","affix","Decktype","prodid"};
				public static new Hashtable __CLA____FldExtNames = new Hashtable();
				public static new Hashtable __CLA____FldExtNamesID = new Hashtable();
				[ ClaType(EClaType.String),ClaGroupOffset( 0),ClaOffset( 1),FieldValueType(EFieldValueType.FieldValueNonnullable) ]
				public ClaString modname;
				[ ClaGroupOffset( 0),ClaOffset( 2) ]
				public int mtype;
				[ ClaType(EClaType.String),ClaGroupOffset( 0),ClaOffset( 3),FieldValueType(EFieldValueType.FieldValueNonnullable) ]
				public ClaString affix;
				[ ClaGroupOffset( 0),ClaOffset( 4) ]
				public int Decktype;
				[ ClaGroupOffset( 0),ClaOffset( 5) ]
				public int prodid;
				#endregion

				#region Constructor
				public __CLA_QGrp_ModNameQ()
				{
				__CLA___ClaInit();
				}
				public __CLA_QGrp_ModNameQ( string pre): base(  pre)
				{
				__CLA___ClaInit();
				}
				public __CLA_QGrp_ModNameQ( string pre, ref uint offset, int sz): base(  pre, ref offset, sz)
				{
				__CLA___ClaInit();
				}
				/// <summary>
				/// Gives each record its own empty string objects for modname and affix, and zeroes
				/// the three ints.
				/// </summary>
				private void __CLA___ClaInit()
				{
				modname = new ClaString(ClaString.EStringKind.Dest);
				mtype = 0;
				affix = new ClaString(ClaString.EStringKind.Dest);
				Decktype = 0;
				prodid = 0;
				}
				#endregion

				#region Methods

				/// <summary>
				/// modname and affix are replaced with clones, so the copy does not share string
				/// objects with the source.
				/// </summary>
				public override CGroup __CLA____Clone()
				{
				__CLA_QGrp_ModNameQ retVal = (__CLA_QGrp_ModNameQ)(object)base.__CLA____Clone();
				retVal.modname = (ClaString)modname.Clone();
				retVal.affix = (ClaString)affix.Clone();
				return retVal;
				}

				/// <summary>
				/// Strings are copied by AssignString into the existing objects, and the ints by
				/// plain assignment.
				/// </summary>
				public override void ___CLA_CopyFrom( object grpFrom)
				{
				__CLA_QGrp_ModNameQ g = (__CLA_QGrp_ModNameQ)grpFrom;
				base.___CLA_CopyFrom((CGroup)grpFrom);
				modname.AssignString(g.modname);
				mtype = g.mtype;
				affix.AssignString(g.affix);
				Decktype = g.Decktype;
				prodid = g.prodid;
				}

				/// <summary>
				/// idx is zero-based in field order: 0 modname, 1 mtype, 2 affix, 3 Decktype and 4
				/// prodid. Strings are compared by their ToString text, and any other index throws
				/// ArgumentOutOfRangeException.
				/// </summary>
				public int __CLA___Compare(IQRecord grp, int idx) 
				{
				__CLA_QGrp_ModNameQ g = (__CLA_QGrp_ModNameQ)grp;
				switch(idx)
				{
				case 0: return modname.ToString().CompareTo(g.modname.ToString());
				case 1: return mtype.CompareTo(g.mtype);
				case 2: return affix.ToString().CompareTo(g.affix.ToString());
				case 3: return Decktype.CompareTo(g.Decktype);
				case 4: return prodid.CompareTo(g.prodid);
				default: throw new ArgumentOutOfRangeException();
				}
				}

				private int  __CLA___AuxKey = 0;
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

				#endregion
			}
			#endregion

			#region Constructors

			public ModNameQ()
			{
			__CLA___ClaInit();
			}
			#endregion

			#region Fields and Properties

			/// <summary>
			/// Exposes the shared m_rec buffer that CheckModName fills before calling GET or ADD.
			/// </summary>
			public new __CLA_QGrp_ModNameQ __CLA_RECORD
			{
            get { return (__CLA_QGrp_ModNameQ)m_rec ; }
         }
			#endregion

			#region Methods

			private void __CLA___ClaInit()
			{
			m_rec = new __CLA_QGrp_ModNameQ( null);
			}

			public override void __CLA_CopyFrom( object grpFrom)
			{
			ModNameQ g = (ModNameQ)grpFrom;
			base.__CLA_CopyFrom(grpFrom);
			((IClaClass)m_rec).__CLA_CopyFrom(g.m_rec);
			}
			public override PropertyDescriptorCollection __CLA___GetTypeProperties( Type tp)
			{
			return CDataBindingSupport.GenPropertyList(tp);
			}

			public virtual new IEnumerator<__CLA_QGrp_ModNameQ> GetEnumerator()
			{
			return RTLSupport.GetTypedEnumerator<__CLA_QGrp_ModNameQ>(base.GetEnumerator()); 
			}
			#endregion
		}
	}
}
