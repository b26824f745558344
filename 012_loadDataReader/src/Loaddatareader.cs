/*
 * Defines two Clarion queue types whose rows are nested record groups: one row holds three C-style
 * strings and an integer, the other two strings and three integers. Each queue creates its record
 * buffer (m_rec) once at construction, exposes it typed through __CLA_RECORD, and yields typed
 * rows from its enumerator. Copying a queue copies the base queue state first, then the buffer.
 * Each record type lists its field names in offset order, and that same zero-based index selects
 * the field in __CLA___Compare. Clone gives the copy its own string objects, while CopyFrom writes
 * values into the strings the record already owns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using Clarion;
using Clarion.RTL;

namespace loadDataReader
{
    /// <summary>
    /// Queue of rows typed as __CLA_QGrp_CorpZoneQ; the nested group is both the record layout and
    /// the buffer type.
    /// </summary>
    [ClassType(EClassType.Queue)]
    [NotTypeOnly]

    internal class CorpZoneQ:Clarion.CQueue, Clarion.IClaClass, IEnumerable<CorpZoneQ.__CLA_QGrp_CorpZoneQ>, IEnumerable
    {
        /// <summary>
        /// The queue itself gets an empty name table; the per-field names live on the nested record
        /// type's own hidden static of the same name.
        /// </summary>
        public static new string[] __CLA____FldNames;

        public static new System.Collections.Hashtable __CLA____FldExtNames;
        static CorpZoneQ()
        {
            __CLA____FldNames= new string[0];

            __CLA____FldExtNames=new System.Collections.Hashtable();
        }
        /// <summary>
        /// Calling __CLA___ClaInit here guarantees m_rec is non-null before __CLA_RECORD, CopyFrom
        /// or enumeration touch it.
        /// </summary>
        public CorpZoneQ():base()
        {
            __CLA___ClaInit();
        }
        /// <summary>
        /// Typed view of the base buffer; the cast always succeeds because only __CLA___ClaInit
        /// assigns m_rec, and it assigns this record type.
        /// </summary>
        public new CorpZoneQ.__CLA_QGrp_CorpZoneQ __CLA_RECORD { get { return (CorpZoneQ.__CLA_QGrp_CorpZoneQ) m_rec;}}
        private new void __CLA___ClaInit()
        {
            m_rec = new CorpZoneQ.__CLA_QGrp_CorpZoneQ(null);
        }


        /// <summary>
        /// A CorpZoneQ source is required: any other queue type throws InvalidCastException at the
        /// cast. Base state is copied before the buffer, and the buffer copy goes through
        /// IClaClass, so it reaches the record's explicit interface method.
        /// </summary>
        public override void __CLA_CopyFrom(object /*CorpZoneQ*/ grpFrom)
        {
            CorpZoneQ f = (CorpZoneQ)grpFrom;

            base.__CLA_CopyFrom( grpFrom);
            ((Clarion.IClaClass)m_rec).__CLA_CopyFrom( f.m_rec);
        }


        public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties( System.Type tp)
        {
            return Clarion.RTL.CDataBindingSupport.GenPropertyList( tp);
        }


        /// <summary>
        /// Wraps the untyped base enumerator so foreach sees __CLA_QGrp_CorpZoneQ items without
        /// casting at each call site.
        /// </summary>
        public virtual IEnumerator<__CLA_QGrp_CorpZoneQ> GetEnumerator()
        {
            return Clarion.RTLSupport.GetTypedEnumerator<__CLA_QGrp_CorpZoneQ>( base.GetEnumerator());
        }
        [ClassType(EClassType.Group)]
        public class __CLA_QGrp_CorpZoneQ:Clarion.CGroup, Clarion.IClaClass, Clarion.IQRecord
        {
            public static new string[] __CLA____FldNames;

            public static new System.Collections.Hashtable __CLA____FldExtNames;
            /// <summary>
            /// Field order is fixed by ClaOffset: Label 1, UpLab 2, ApiStr 3, Id 4. That offset
            /// minus one is the index used in __CLA____FldNames and __CLA___Compare.
            /// </summary>
            [FieldValueType(EFieldValueType.CString)]
            [ClaType(EClaType.String)]
            [ClaOffset(1)]
            [ClaGroupOffset(0)]
            public Clarion.ClaString Label;
            [ClaGroupOffset(0)]
            [ClaOffset(2)]
            [ClaType(EClaType.String)]
            [FieldValueType(EFieldValueType.CString)]
            public Clarion.ClaString UpLab;
            [ClaGroupOffset(0)]
            [ClaType(EClaType.String)]
            [ClaOffset(3)]
            [FieldValueType(EFieldValueType.CString)]
            public Clarion.ClaString ApiStr;
            [ClaGroupOffset(0)]
            [ClaOffset(4)]
            public int Id;

            public static new System.Collections.Hashtable __CLA____FldExtNamesID;

            /// <summary>
            /// Stored and returned by the aux-key accessors below; nothing else in this type reads
            /// it.
            /// </summary>
            int __CLA___AuxKey;
            /// <summary>
            /// Builds the name table once per type, for example f[0] is "Label" for offset 1 and
            /// f[3] is "Id" for offset 4. Adding a field means growing the array and keeping this
            /// order in step with the Compare cases.
            /// </summary>
            static __CLA_QGrp_CorpZoneQ()
            {
                string [] f=new string[4];

                    f[0]="Label";

                    f[1]="UpLab";

                    f[2]="ApiStr";

                    f[3]="Id";

                __CLA____FldNames=f;

                __CLA____FldExtNames=new System.Collections.Hashtable();

                __CLA____FldExtNamesID=new System.Collections.Hashtable();

            }
            public __CLA_QGrp_CorpZoneQ(string pre):base(pre)
            {
                __CLA___ClaInit();
            }
            public __CLA_QGrp_CorpZoneQ(string pre, ref uint offset, int sz):base(pre, ref offset, sz)
            {
                __CLA___ClaInit();
            }
            public __CLA_QGrp_CorpZoneQ():base()
            {
                __CLA___ClaInit();
            }

            /// <summary>
            /// Every constructor runs this, so each string field is a fresh CString-kind ClaString
            /// and Id starts at 0.
            /// </summary>
            void __CLA___ClaInit()
            {
                Label=new ClaString( ClaString.EStringKind.CString);

                UpLab=new ClaString( ClaString.EStringKind.CString);

                ApiStr=new ClaString( ClaString.EStringKind.CString);

                Id=(int)0;

            }

            /// <summary>
            /// After the base clone, each string field gets its own cloned ClaString so edits to
            /// the copy don't reach the original. Id is not touched here and keeps whatever value
            /// the base clone produced.
            /// </summary>
            public override CGroup __CLA____Clone()
            {
                CorpZoneQ.__CLA_QGrp_CorpZoneQ f=(CorpZoneQ.__CLA_QGrp_CorpZoneQ)base.__CLA____Clone();
                f.Label=(ClaString)Label.Clone();
                f.UpLab=(ClaString)UpLab.Clone();
                f.ApiStr=(ClaString)ApiStr.Clone();

                return f;
            }

            /// <summary>
            /// Copies by value into this record's existing ClaString objects through AssignString
            /// rather than swapping references, so other holders of those objects see the new text.
            /// </summary>
            public override void ___CLA_CopyFrom( object /*__CLA_QGrp_CorpZoneQ*/ grpFrom)
            {
                CorpZoneQ.__CLA_QGrp_CorpZoneQ f=(CorpZoneQ.__CLA_QGrp_CorpZoneQ)grpFrom;

                base.___CLA_CopyFrom( grpFrom);
                ((ClaString)Label).AssignString( f.Label);
                ((ClaString)UpLab).AssignString( f.UpLab);
                ((ClaString)ApiStr).AssignString( f.ApiStr);
                Id=f.Id;

            }


            /// <summary>
            /// Compares one field chosen by zero-based index and returns the sign of the result.
            /// For example, idx 3 with Id 5 against Id 9 returns a negative number. The string
            /// cases use string.CompareTo, which is culture-sensitive.
            /// </summary>
            public int __CLA___Compare( Clarion.IQRecord grp, int idx)
            {
                CorpZoneQ.__CLA_QGrp_CorpZoneQ f=(CorpZoneQ.__CLA_QGrp_CorpZoneQ)grp;
                int j=idx;
                switch( j)
                {
                case 3:
                    return  Id.CompareTo( f.Id);
                case 2:
                    return  ApiStr.ToString().CompareTo( f.ApiStr.ToString());
                case 1:
                    return  UpLab.ToString().CompareTo( f.UpLab.ToString());
                case 0:
                    return  Label.ToString().CompareTo( f.Label.ToString());

                // Any index outside 0 to 3 throws ArgumentOutOfRangeException instead of falling
                // back to another field.
                default:
                    throw new ArgumentOutOfRangeException();
                }

            }


            public void __CLA___SetAuxKey( int auxKey)
            {
                __CLA___AuxKey=auxKey;
            }


            public int __CLA___GetAuxKey()
            {
                return __CLA___AuxKey;
            }


            /// <summary>
            /// Same clone as __CLA____Clone, typed for the IQRecord interface.
            /// </summary>
            public Clarion.IQRecord __CLA___Clone()
            {
                return (Clarion.IQRecord)__CLA____Clone();
            }


            /// <summary>
            /// The IQRecord copy goes straight to the base __CLA_CopyFrom. The CGroup cast throws
            /// if the argument isn't a CGroup.
            /// </summary>
            public void __CLA___CopyFrom( Clarion.IQRecord grp)
            {
                base.__CLA_CopyFrom( (Clarion.CGroup)grp);
            }

            /// <summary>
            /// Explicit interface form reached from the queue's __CLA_CopyFrom; it also delegates
            /// to the base implementation.
            /// </summary>
            void Clarion.IClaClass.__CLA_CopyFrom(object f)
            {
                base.__CLA_CopyFrom( f);
            }


        }
    }

    /// <summary>
    /// Second queue with the same structure as CorpZoneQ; its rows are __CLA_QGrp_OldStatVarQ
    /// records.
    /// </summary>
    [ClassType(EClassType.Queue)]
    [NotTypeOnly]

    internal class OldStatVarQ:Clarion.CQueue, Clarion.IClaClass, IEnumerable<OldStatVarQ.__CLA_QGrp_OldStatVarQ>, IEnumerable
    {
        public static new string[] __CLA____FldNames;

        public static new System.Collections.Hashtable __CLA____FldExtNames;
        static OldStatVarQ()
        {
            __CLA____FldNames= new string[0];

            __CLA____FldExtNames=new System.Collections.Hashtable();
        }
        public OldStatVarQ():base()
        {
            __CLA___ClaInit();
        }
        public new OldStatVarQ.__CLA_QGrp_OldStatVarQ __CLA_RECORD { get { return (OldStatVarQ.__CLA_QGrp_OldStatVarQ) m_rec;}}
        private new void __CLA___ClaInit()
        {
            // The buffer is created with a null prefix, exactly as in CorpZoneQ.
            m_rec = new OldStatVarQ.__CLA_QGrp_OldStatVarQ(null);
        }


        /// <summary>
        /// Requires an OldStatVarQ source, otherwise the cast throws. Base queue state is copied
        /// first, then the buffer through its IClaClass implementation.
        /// </summary>
        public override void __CLA_CopyFrom(object /*OldStatVarQ*/ grpFrom)
        {
            OldStatVarQ f = (OldStatVarQ)grpFrom;

            base.__CLA_CopyFrom( grpFrom);
            ((Clarion.IClaClass)m_rec).__CLA_CopyFrom( f.m_rec);
        }


        public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties( System.Type tp)
        {
            return Clarion.RTL.CDataBindingSupport.GenPropertyList( tp);
        }


        public virtual IEnumerator<__CLA_QGrp_OldStatVarQ> GetEnumerator()
        {
            return Clarion.RTLSupport.GetTypedEnumerator<__CLA_QGrp_OldStatVarQ>( base.GetEnumerator());
        }
        [ClassType(EClassType.Group)]
        public class __CLA_QGrp_OldStatVarQ:Clarion.CGroup, Clarion.IClaClass, Clarion.IQRecord
        {
            public static new string[] __CLA____FldNames;

            public static new System.Collections.Hashtable __CLA____FldExtNames;
            /// <summary>
            /// Offsets here run oldname 1, oldId 2, oldtype 3, NewName 4, CorpStatVarId 5, so
            /// oldname is index 0 and CorpStatVarId is index 4 in both the name table and Compare.
            /// </summary>
            [FieldValueType(EFieldValueType.CString)]
            [ClaType(EClaType.String)]
            [ClaOffset(1)]
            [ClaGroupOffset(0)]
            public Clarion.ClaString oldname;
            [ClaGroupOffset(0)]
            [ClaOffset(2)]
            public int oldId;
            [ClaGroupOffset(0)]
            [ClaOffset(3)]
            public int oldtype;
            [ClaOffset(4)]
            [ClaGroupOffset(0)]
            [ClaType(EClaType.String)]
            [FieldValueType(EFieldValueType.CString)]
            public Clarion.ClaString NewName;
            [ClaOffset(5)]
            [ClaGroupOffset(0)]
            public int CorpStatVarId;

            public static new System.Collections.Hashtable __CLA____FldExtNamesID;

            int __CLA___AuxKey;
            /// <summary>
            /// Five names in offset order; the array size must match the number of fields and the
            /// highest Compare case plus one.
            /// </summary>
            static __CLA_QGrp_OldStatVarQ()
            {
                string [] f=new string[5];

                    f[0]="oldname";

                    f[1]="oldId";

                    f[2]="oldtype";

                    f[3]="NewName";

                    f[4]="CorpStatVarId";

                __CLA____FldNames=f;

                __CLA____FldExtNames=new System.Collections.Hashtable();

                __CLA____FldExtNamesID=new System.Collections.Hashtable();

            }
            public __CLA_QGrp_OldStatVarQ(string pre):base(pre)
            {
                __CLA___ClaInit();
            }
            public __CLA_QGrp_OldStatVarQ(string pre, ref uint offset, int sz):base(pre, ref offset, sz)
            {
                __CLA___ClaInit();
            }
            public __CLA_QGrp_OldStatVarQ():base()
            {
                __CLA___ClaInit();
            }

            /// <summary>
            /// Gives both strings fresh CString-kind instances and zeroes all three integers.
            /// </summary>
            void __CLA___ClaInit()
            {
                oldname=new ClaString( ClaString.EStringKind.CString);

                oldId=(int)0;

                oldtype=(int)0;

                NewName=new ClaString( ClaString.EStringKind.CString);

                CorpStatVarId=(int)0;

            }

            /// <summary>
            /// Only the two string fields are replaced with clones. The three integers stay as the
            /// base clone left them.
            /// </summary>
            public override CGroup __CLA____Clone()
            {
                OldStatVarQ.__CLA_QGrp_OldStatVarQ f=(OldStatVarQ.__CLA_QGrp_OldStatVarQ)base.__CLA____Clone();
                f.oldname=(ClaString)oldname.Clone();
                f.NewName=(ClaString)NewName.Clone();

                return f;
            }

            /// <summary>
            /// Strings are assigned into existing instances and the integers are copied directly,
            /// in field-offset order.
            /// </summary>
            public override void ___CLA_CopyFrom( object /*__CLA_QGrp_OldStatVarQ*/ grpFrom)
            {
                OldStatVarQ.__CLA_QGrp_OldStatVarQ f=(OldStatVarQ.__CLA_QGrp_OldStatVarQ)grpFrom;

                base.___CLA_CopyFrom( grpFrom);
                ((ClaString)oldname).AssignString( f.oldname);
                oldId=f.oldId;

                oldtype=f.oldtype;

                ((ClaString)NewName).AssignString( f.NewName);
                CorpStatVarId=f.CorpStatVarId;

            }


            /// <summary>
            /// Cases are written out of order but still cover 0 to 4. For example, idx 2 compares
            /// oldtype, so 1 against 1 gives 0.
            /// </summary>
            public int __CLA___Compare( Clarion.IQRecord grp, int idx)
            {
                OldStatVarQ.__CLA_QGrp_OldStatVarQ f=(OldStatVarQ.__CLA_QGrp_OldStatVarQ)grp;
                int j=idx;
                switch( j)
                {
                case 1:
                    return  oldId.CompareTo( f.oldId);

                case 2:
                    return  oldtype.CompareTo( f.oldtype);
                case 4:
                    return  CorpStatVarId.CompareTo( f.CorpStatVarId);
                case 0:
                    return  oldname.ToString().CompareTo( f.oldname.ToString());
                case 3:
                    return  NewName.ToString().CompareTo( f.NewName.ToString());

                // Indexes outside 0 to 4 throw ArgumentOutOfRangeException.
                default:
                    throw new ArgumentOutOfRangeException();
                }

            }


            public void __CLA___SetAuxKey( int auxKey)
            {
                __CLA___AuxKey=auxKey;
            }


            public int __CLA___GetAuxKey()
            {
                return __CLA___AuxKey;
            }


            public Clarion.IQRecord __CLA___Clone()
            {
                return (Clarion.IQRecord)__CLA____Clone();
            }


            /// <summary>
            /// Delegates to the base copy just like the CorpZoneQ record does. A non-CGroup
            /// argument fails at the cast.
            /// </summary>
            public void __CLA___CopyFrom( Clarion.IQRecord grp)
            {
                base.__CLA_CopyFrom( (Clarion.CGroup)grp);
            }

            void Clarion.IClaClass.__CLA_CopyFrom(object f)
            {
                base.__CLA_CopyFrom( f);
            }


        }
    }
}
