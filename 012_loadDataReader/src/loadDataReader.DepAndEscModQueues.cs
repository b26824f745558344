using System;
using Clarion;


namespace loadDataReader
{
    /// <summary>
    /// Queue of records that map an old sequence number to a new id, with a text label. Because
    /// label is held by reference, this queue has no fixed-size Store or Retrieve.
    /// </summary>
    [ClassTypeAttribute(Clarion.EClassType.Queue)]
    [NotTypeOnly]
    internal class DepTypeQ : CQueue, IClaClass, System.Collections.Generic.IEnumerable<DepTypeQ.__CLA_QGrp_DepTypeQ>, System.Collections.IEnumerable
    {

        /// <summary> 
        /// field names
        /// </summary>
        public static new string[] __CLA____FldNames = new string[0];

        /// <summary>
        /// dictionary of field names with their external names
        /// </summary>
        public static new System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();

        [ClassType(Clarion.EClassType.Normal)]
        public class __CLA_QGrp_DepTypeQ : CGroup, IClaClass, IQRecord         
        {
            /// <summary> 
            /// field names
            /// </summary>
            public static new string[] __CLA____FldNames = new string[] {"oldSeq", "newid", "label"};

            /// <summary>
            /// dictionary of field names with their external names
            /// </summary>
            public static new System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();

            /// <summary>
            /// dictionary of field names with their IDs
            /// </summary>
            public static System.Collections.Hashtable __CLA____FldExtNamesID = new System.Collections.Hashtable();
            
        [ClaGroupOffset(0)]
        [ClaOffset(1)]
             public  int oldSeq;
        
        [ClaGroupOffset(0)]
        [ClaOffset(2)]
             public  int newid;
        
        [ClaType(Clarion.EClaType.String)]
        [ClaGroupOffset(0)]
        [ClaOffset(3)]
        [FieldValueType(Clarion.EFieldValueType.Reference)]
             public  Clarion.ClaString label;
                
            /// <summary>
            /// constructor - don't use it, it's for internal use only
            /// </summary>
            public __CLA_QGrp_DepTypeQ(string pre) : base(pre)
            {
                __CLA___ClaInit();
            }

            /// <summary>
            /// constructor - don't use it, it's for internal use only
            /// </summary>
            public __CLA_QGrp_DepTypeQ(string pre, ref uint offset, int sz): base(pre, ref offset, sz)
            {
                __CLA___ClaInit();
            }

            /// <summary>
            /// constructor
            /// </summary>
            public __CLA_QGrp_DepTypeQ():base()
            {
                __CLA___ClaInit();                
            }

            /// <summary>
            /// initializes fields
            /// </summary>
            private void __CLA___ClaInit()
            {
this.oldSeq = 0;
this.newid = 0;
// A new ClaString is created for each record so that no two records share one label buffer, which
// the copy and clone methods depend on.
this.label = new Clarion.ClaString(Clarion.ClaString.EStringKind.ClaStringValue);
            }
            
            /// <summary> 
            /// copies this object
            /// </summary>
            override public CGroup __CLA____Clone()
            {
                // The base clone is followed by giving label its own copy, so that editing the
                // cloned label text does not also change this record.
                var ref0 = (__CLA_QGrp_DepTypeQ)base.__CLA____Clone();
                                ref0.label = (Clarion.ClaString)this.label.Clone();

                return ref0;
            }
           
            /// <summary>
            /// copies fields from the parameter into this object
            /// </summary>
            override public void ___CLA_CopyFrom(object grpFrom)
            {
                // The cast throws InvalidCastException if grpFrom is another record type. It also
                // runs before the base copy, so a wrong type fails before anything is written.
                __CLA_QGrp_DepTypeQ f = (__CLA_QGrp_DepTypeQ)grpFrom;
            
                base.___CLA_CopyFrom(grpFrom);
                
                this.oldSeq = f.oldSeq;
                this.newid = f.newid;
                // Text is copied into the existing label object instead of sharing f.label, so the
                // two records keep separate strings.
                this.label.AssignString(f.label);
            }
                
            /// <summary>
            /// comparer, used for sorting queues
            /// </summary>
            /// <returns>greater than 0 if this > grp, less than 0 if this &lt; grp, 0 if this == grp</returns>
            public int __CLA___Compare(IQRecord grp, int idx)
            {
                __CLA_QGrp_DepTypeQ oTemp2 = (__CLA_QGrp_DepTypeQ)grp;
                int rtn;

                // Sort index maps to field order: 0 oldSeq, 1 newid, 2 label. Any other index
                // throws ArgumentOutOfRangeException. The cases are not in numeric order, but a
                // switch on constants does not depend on that.
                switch (idx) {
                    default:
                        throw new ArgumentOutOfRangeException();
                    case 2:
                        // Labels are compared as plain .NET strings with String.CompareTo, which
                        // uses the current culture, not the ordinal byte order.
                        rtn = ((object)this.label).ToString().CompareTo(((object)oTemp2.label).ToString());
                        return rtn;
                    case 1:
                        return this.newid.CompareTo(oTemp2.newid);
                    case 0:
                        return this.oldSeq.CompareTo(oTemp2.oldSeq);
                }                
            }

            /// <summary>
            /// The sorting code uses this spare key. It is not copied by ___CLA_CopyFrom.
            /// </summary>
            private int __CLA___AuxKey;

            /// <summary> 
            /// sets the internal auxilliary key (as used by sorting functionality)
            /// </summary>
            /// <param name="auxKey">the new value of the key</param>
            public void __CLA___SetAuxKey(int auxKey)
            {
                __CLA___AuxKey = auxKey;
            }

            /// <summary>
            /// gets the current value of the internal auxilliary key (as used by sorting functionality)
            /// </summary>
            /// <returns>the key value</returns>
            public int __CLA___GetAuxKey()
            {
                return __CLA___AuxKey;
            }


            /// <summary>
            /// creates a new copy of this object
            /// </summary>
            /// <returns>the newly created object</returns>
            public IQRecord __CLA___Clone()
            {
                return (IQRecord)__CLA____Clone();
            }

            /// <summary>
            /// copies data from a given object
            /// </summary>
            /// <param name="grp">the object to copy from</param>
            public void __CLA___CopyFrom(IQRecord grp)
            {
                base.__CLA_CopyFrom(grp);
            }

            void IClaClass.__CLA_CopyFrom(object f)
            {
                base.__CLA_CopyFrom(f);
            }


            
        }            
        
        
        /// <summary>
        /// constructor
        /// </summary>
        public DepTypeQ() : base()
        {
            this.__CLA___ClaInit();
        }

        private void __CLA___ClaInit()
        {
                    // The queue keeps one current record buffer in m_rec. __CLA_RECORD casts it
                    // back to the typed record, so m_rec must always hold a __CLA_QGrp_DepTypeQ.
                    this.m_rec = new __CLA_QGrp_DepTypeQ(null);
        }

        public __CLA_QGrp_DepTypeQ __CLA_RECORD
        {
            get
            {
                return (__CLA_QGrp_DepTypeQ)this.m_rec;
            }
            
        }

        /// <summary>
        /// populates given object based on the values of the parameter
        /// </summary>
        /// <param name="grpFrom">the object to copy from</param>
        override public void __CLA_CopyFrom(object grpFrom)
        {
            // The cast throws if grpFrom is not a DepTypeQ. After the base copy, the current
            // record buffer is copied as well, so both queues end up on the same record values.
            DepTypeQ f = (DepTypeQ)grpFrom;
            
            base.__CLA_CopyFrom(grpFrom);            
            ((IClaClass)this.m_rec).__CLA_CopyFrom(f.m_rec);            
        }            
             
        /// <summary>
        /// returns the properties
        /// </summary>
        /// <param name="tp">the type we want the properties for</param>
        /// <returns>the properties</returns>
        override public System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(System.Type tp)
        {
            return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
        }
        
        //ENUMERABLE SUPPORT
        /// <summary>
        /// gets the typed enumerator
        /// </summary>
        /// <returns>the typed enumerator</returns>
        virtual public new System.Collections.Generic.IEnumerator<__CLA_QGrp_DepTypeQ> GetEnumerator()
        {
            // Wraps the untyped base enumerator so that foreach yields typed records. The static
            // type of the variable decides whether this method or the base one is used, because it
            // hides the base method with new.
            return Clarion.RTLSupport.GetTypedEnumerator<__CLA_QGrp_DepTypeQ>(base.GetEnumerator());
        }
    }
    
    /// <summary>
    /// Queue with the same three fields as DepTypeQ, but the first field is named oldseq.
    /// </summary>
    [ClassTypeAttribute(Clarion.EClassType.Queue)]
    [NotTypeOnly]
    internal class DepQ : CQueue, IClaClass, System.Collections.Generic.IEnumerable<DepQ.__CLA_QGrp_DepQ>, System.Collections.IEnumerable
    {

        /// <summary> 
        /// field names
        /// </summary>
        public static new string[] __CLA____FldNames = new string[0];

        /// <summary>
        /// dictionary of field names with their external names
        /// </summary>
        public static new System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();

        [ClassType(Clarion.EClassType.Normal)]
        public class __CLA_QGrp_DepQ : CGroup, IClaClass, IQRecord         
        {
            /// <summary> 
            /// field names
            /// </summary>
            public static new string[] __CLA____FldNames = new string[] {"oldseq", "newid", "label"};

            /// <summary>
            /// dictionary of field names with their external names
            /// </summary>
            public static new System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();

            /// <summary>
            /// dictionary of field names with their IDs
            /// </summary>
            public static System.Collections.Hashtable __CLA____FldExtNamesID = new System.Collections.Hashtable();
            
        [ClaGroupOffset(0)]
        [ClaOffset(1)]
             public  int oldseq;
        
        [ClaGroupOffset(0)]
        [ClaOffset(2)]
             public  int newid;
        
        [ClaType(Clarion.EClaType.String)]
        [ClaGroupOffset(0)]
        [ClaOffset(3)]
        [FieldValueType(Clarion.EFieldValueType.Reference)]
             public  Clarion.ClaString label;
                
            /// <summary>
            /// constructor - don't use it, it's for internal use only
            /// </summary>
            public __CLA_QGrp_DepQ(string pre) : base(pre)
            {
                __CLA___ClaInit();
            }

            /// <summary>
            /// constructor - don't use it, it's for internal use only
            /// </summary>
            public __CLA_QGrp_DepQ(string pre, ref uint offset, int sz): base(pre, ref offset, sz)
            {
                __CLA___ClaInit();
            }

            /// <summary>
            /// constructor
            /// </summary>
            public __CLA_QGrp_DepQ():base()
            {
                __CLA___ClaInit();                
            }

            /// <summary>
            /// initializes fields
            /// </summary>
            private void __CLA___ClaInit()
            {
this.oldseq = 0;
this.newid = 0;
// A new ClaString is created for each record so that no two records share one label buffer, which
// the copy and clone methods depend on.
this.label = new Clarion.ClaString(Clarion.ClaString.EStringKind.ClaStringValue);
            }
            
            /// <summary> 
            /// copies this object
            /// </summary>
            override public CGroup __CLA____Clone()
            {
                // The base clone is followed by giving label its own copy, so that editing the
                // cloned label text does not also change this record.
                var ref0 = (__CLA_QGrp_DepQ)base.__CLA____Clone();
                                ref0.label = (Clarion.ClaString)this.label.Clone();

                return ref0;
            }
           
            /// <summary>
            /// copies fields from the parameter into this object
            /// </summary>
            override public void ___CLA_CopyFrom(object grpFrom)
            {
                // The cast throws InvalidCastException if grpFrom is another record type, before
                // anything is written.
                __CLA_QGrp_DepQ f = (__CLA_QGrp_DepQ)grpFrom;
            
                base.___CLA_CopyFrom(grpFrom);
                
                this.oldseq = f.oldseq;
                this.newid = f.newid;
                // Text is copied into the existing label object instead of sharing f.label, so the
                // two records keep separate strings.
                this.label.AssignString(f.label);
            }
                
            /// <summary>
            /// comparer, used for sorting queues
            /// </summary>
            /// <returns>greater than 0 if this > grp, less than 0 if this &lt; grp, 0 if this == grp</returns>
            public int __CLA___Compare(IQRecord grp, int idx)
            {
                __CLA_QGrp_DepQ oTemp2 = (__CLA_QGrp_DepQ)grp;
                int rtn;

                // Sort index maps to field order: 0 oldseq, 1 newid, 2 label. Any other index
                // throws ArgumentOutOfRangeException.
                switch (idx) {
                    default:
                        throw new ArgumentOutOfRangeException();
                    case 1:
                        return this.newid.CompareTo(oTemp2.newid);
                    case 2:
                        // Labels are compared as .NET strings with String.CompareTo, which uses
                        // the current culture.
                        rtn = ((object)this.label).ToString().CompareTo(((object)oTemp2.label).ToString());
                        return rtn;
                    case 0:
                        return this.oldseq.CompareTo(oTemp2.oldseq);
                }                
            }

            private int __CLA___AuxKey;

            /// <summary> 
            /// sets the internal auxilliary key (as used by sorting functionality)
            /// </summary>
            /// <param name="auxKey">the new value of the key</param>
            public void __CLA___SetAuxKey(int auxKey)
            {
                __CLA___AuxKey = auxKey;
            }

            /// <summary>
            /// gets the current value of the internal auxilliary key (as used by sorting functionality)
            /// </summary>
            /// <returns>the key value</returns>
            public int __CLA___GetAuxKey()
            {
                return __CLA___AuxKey;
            }


            /// <summary>
            /// creates a new copy of this object
            /// </summary>
            /// <returns>the newly created object</returns>
            public IQRecord __CLA___Clone()
            {
                return (IQRecord)__CLA____Clone();
            }

            /// <summary>
            /// copies data from a given object
            /// </summary>
            /// <param name="grp">the object to copy from</param>
            public void __CLA___CopyFrom(IQRecord grp)
            {
                base.__CLA_CopyFrom(grp);
            }

            void IClaClass.__CLA_CopyFrom(object f)
            {
                base.__CLA_CopyFrom(f);
            }


            
        }            
        
        
        /// <summary>
        /// constructor
        /// </summary>
        public DepQ() : base()
        {
            this.__CLA___ClaInit();
        }

        private void __CLA___ClaInit()
        {
                    // The queue keeps one current record buffer in m_rec. __CLA_RECORD casts it
                    // back to the typed record, so m_rec must always hold a __CLA_QGrp_DepQ.
                    this.m_rec = new __CLA_QGrp_DepQ(null);
        }

        public __CLA_QGrp_DepQ __CLA_RECORD
        {
            get
            {
                return (__CLA_QGrp_DepQ)this.m_rec;
            }
            
        }

        /// <summary>
        /// populates given object based on the values of the parameter
        /// </summary>
        /// <param name="grpFrom">the object to copy from</param>
        override public void __CLA_CopyFrom(object grpFrom)
        {
            // The cast throws if grpFrom is not a DepQ. After the base copy, the current record
            // buffer is copied as well.
            DepQ f = (DepQ)grpFrom;
            
            base.__CLA_CopyFrom(grpFrom);            
            ((IClaClass)this.m_rec).__CLA_CopyFrom(f.m_rec);            
        }            
             
        /// <summary>
        /// returns the properties
        /// </summary>
        /// <param name="tp">the type we want the properties for</param>
        /// <returns>the properties</returns>
        override public System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(System.Type tp)
        {
            return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
        }
        
        //ENUMERABLE SUPPORT
        /// <summary>
        /// gets the typed enumerator
        /// </summary>
        /// <returns>the typed enumerator</returns>
        virtual public new System.Collections.Generic.IEnumerator<__CLA_QGrp_DepQ> GetEnumerator()
        {
            return Clarion.RTLSupport.GetTypedEnumerator<__CLA_QGrp_DepQ>(base.GetEnumerator());
        }
    }
    
    /// <summary>
    /// Queue of three int codes per entry, in a fixed 12-byte layout that supports binary Store and
    /// Retrieve.
    /// </summary>
    [ClassTypeAttribute(Clarion.EClassType.Queue)]
    [NotTypeOnly]
    [ClaGroupOffset(0)]
    [ClaGroupSize(12)]
    internal class EscModQ : CQueue, IClaClass, System.Collections.Generic.IEnumerable<EscModQ.__CLA_QGrp_EscModQ>, System.Collections.IEnumerable
    {

        /// <summary> 
        /// field names
        /// </summary>
        public static new string[] __CLA____FldNames = new string[0];

        /// <summary>
        /// dictionary of field names with their external names
        /// </summary>
        public static new System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();

        [ClassType(Clarion.EClassType.Normal)]
        [ClaGroupOffset(0)]
        [ClaGroupSize(12)]
        public class __CLA_QGrp_EscModQ : CGroup, IClaClass, IQRecord         
        {
            /// <summary> 
            /// field names
            /// </summary>
            public static new string[] __CLA____FldNames = new string[] {"mpvid", "DeckType", "addtype"};

            /// <summary>
            /// dictionary of field names with their external names
            /// </summary>
            public static new System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();

            /// <summary>
            /// dictionary of field names with their IDs
            /// </summary>
            public static System.Collections.Hashtable __CLA____FldExtNamesID = new System.Collections.Hashtable();
            
        [ClaGroupOffset(0)]
        [ClaOffset(1)]
             public  int mpvid;
        
        [ClaGroupOffset(4)]
        [ClaOffset(2)]
             public  int DeckType;
        
        [ClaGroupOffset(8)]
        [ClaOffset(3)]
             public  int addtype;
                
            /// <summary>
            /// constructor - don't use it, it's for internal use only
            /// </summary>
            public __CLA_QGrp_EscModQ(string pre) : base(pre)
            {
                __CLA___ClaInit();
            }

            /// <summary>
            /// constructor - don't use it, it's for internal use only
            /// </summary>
            public __CLA_QGrp_EscModQ(string pre, ref uint offset, int sz): base(pre, ref offset, sz)
            {
                __CLA___ClaInit();
            }

            /// <summary>
            /// constructor
            /// </summary>
            public __CLA_QGrp_EscModQ():base()
            {
                __CLA___ClaInit();                
            }

            /// <summary>
            /// initializes fields
            /// </summary>
            private void __CLA___ClaInit()
            {
// Steps a local offset forward by 4 for each int field so it matches the ClaGroupOffset values 0,
// 4 and 8 on the fields. The local copy is never written back, so m_offset itself does not change
// here.
uint l_offset = m_offset;
this.mpvid = 0;
Clarion.RTLSupport.ModOffset(ref l_offset, 4);
this.DeckType = 0;
Clarion.RTLSupport.ModOffset(ref l_offset, 4);
this.addtype = 0;
Clarion.RTLSupport.ModOffset(ref l_offset, 4);
            }
            
            /// <summary> 
            /// copies this object
            /// </summary>
            override public CGroup __CLA____Clone()
            {
                // All fields are value-type ints, so the base clone is enough and no field needs
                // its own copy here.
                var ref0 = (__CLA_QGrp_EscModQ)base.__CLA____Clone();
                

                return ref0;
            }
           
            /// <summary>
            /// copies fields from the parameter into this object
            /// </summary>
            override public void ___CLA_CopyFrom(object grpFrom)
            {
                // The cast throws InvalidCastException if grpFrom is another record type, before
                // anything is written.
                __CLA_QGrp_EscModQ f = (__CLA_QGrp_EscModQ)grpFrom;
            
                base.___CLA_CopyFrom(grpFrom);
                
                this.mpvid = f.mpvid;
                this.DeckType = f.DeckType;
                this.addtype = f.addtype;
            }
                        
            /// <summary>
            /// stores the fields in a byte array
            /// </summary>
            ///<param name="__buf">buffer to use</param>
            /// <param name="__CLA___offset">The offset - will be updated to reflect last byte written</param>
            /// <returns>the offset after writing</returns>
            public int __CLA____Store(Clarion.CGroupBuffer __buf, int __CLA___offset)
            {
                // Writes the three fields as consecutive 4-byte integers in declared order, each
                // starting 4 bytes after the last. For example, from offset 0 mpvid goes to 0 to
                // 3, DeckType to 4 to 7 and addtype to 8 to 11, and 12 is returned.
                // __CLA____Retrieve reads in the same order and __CLA___GetSize counts the same 12
                // bytes, so a field added, removed or reordered here must be changed the same way
                // in all three and in the ClaGroupSize(12) and ClaGroupOffset attributes.
                __buf.SetSystem_Int32(this.mpvid, __CLA___offset);
                __CLA___offset += 4;

                __buf.SetSystem_Int32(this.DeckType, __CLA___offset);
                __CLA___offset += 4;

                __buf.SetSystem_Int32(this.addtype, __CLA___offset);
                __CLA___offset += 4;

                return __CLA___offset;
            }
        
            /// <summary>
            /// restores the fields from a byte array
            /// </summary>
            /// <param name="__buf">buffer to read from</param>
            /// <param name="__CLA___offset">The offset - will be updated to reflect last byte read</param>
            /// <returns>the offset after reading</returns>
            public int __CLA____Retrieve(Clarion.CGroupBuffer __buf, int __CLA___offset)
            {
                // Reads the fields back in the same order and at the same 4-byte steps as
                // __CLA____Store, so a buffer written by Store at a given offset comes back
                // unchanged when read at that offset.
                __buf.GetSystem_Int32(ref mpvid, __CLA___offset);
                __CLA___offset += 4;

                __buf.GetSystem_Int32(ref DeckType, __CLA___offset);
                __CLA___offset += 4;

                __buf.GetSystem_Int32(ref addtype, __CLA___offset);
                __CLA___offset += 4;

                // Fields are filled through ref parameters, not setters, so change notification is
                // raised once here after all three are read. Data-bound views see the new values
                // only because of this call.
                this.OnPropertyChanged();
                return __CLA___offset;
            }

            /// <summary>
            /// returns the size of the data in bytes; can be an estimation if the size is dynamic
            /// </summary>
            public override int __CLA___GetSize()
            {
                // Fixed at 4 + 4 + 4 = 12 bytes, which matches ClaGroupSize(12) on the record and
                // queue types and the offset Store and Retrieve return when they start at 0.
                int rtn = 0;

                /* mpvid */ 
                 rtn+=4;

                /* DeckType */ 
                 rtn+=4;

                /* addtype */ 
                 rtn+=4;
                return rtn;
            }
                        
            /// <summary>
            /// stores the fields in a byte array
            /// </summary>
            ///<param name="__buf">buffer to use</param>
            public override void __CLA___Store(Clarion.CGroupBuffer __buf)
            {
                __CLA____Store(__buf, 0);
            }
        
            /// <summary>
            /// restores the fields from a byte array
            /// </summary>
            /// <param name="__buf">buffer to read from</param>
            public override void __CLA___Retrieve(Clarion.CGroupBuffer __buf)
            {
                __CLA____Retrieve(__buf, 0);
            }
                
            /// <summary>
            /// comparer, used for sorting queues
            /// </summary>
            /// <returns>greater than 0 if this > grp, less than 0 if this &lt; grp, 0 if this == grp</returns>
            public int __CLA___Compare(IQRecord grp, int idx)
            {
                __CLA_QGrp_EscModQ oTemp2 = (__CLA_QGrp_EscModQ)grp;

                // Sort index maps to field order: 0 mpvid, 1 DeckType, 2 addtype. Any other index
                // throws ArgumentOutOfRangeException. Integer CompareTo returns only -1, 0 or 1,
                // so there is no subtraction that could overflow.
                switch (idx) {
                    default:
                        throw new ArgumentOutOfRangeException();
                    case 0:
                        return this.mpvid.CompareTo(oTemp2.mpvid);
                    case 2:
                        return this.addtype.CompareTo(oTemp2.addtype);
                    case 1:
                        return this.DeckType.CompareTo(oTemp2.DeckType);
                }                
            }

            private int __CLA___AuxKey;

            /// <summary> 
            /// sets the internal auxilliary key (as used by sorting functionality)
            /// </summary>
            /// <param name="auxKey">the new value of the key</param>
            public void __CLA___SetAuxKey(int auxKey)
            {
                __CLA___AuxKey = auxKey;
            }

            /// <summary>
            /// gets the current value of the internal auxilliary key (as used by sorting functionality)
            /// </summary>
            /// <returns>the key value</returns>
            public int __CLA___GetAuxKey()
            {
                return __CLA___AuxKey;
            }


            /// <summary>
            /// creates a new copy of this object
            /// </summary>
            /// <returns>the newly created object</returns>
            public IQRecord __CLA___Clone()
            {
                return (IQRecord)__CLA____Clone();
            }

            /// <summary>
            /// copies data from a given object
            /// </summary>
            /// <param name="grp">the object to copy from</param>
            public void __CLA___CopyFrom(IQRecord grp)
            {
                base.__CLA_CopyFrom(grp);
            }

            void IClaClass.__CLA_CopyFrom(object f)
            {
                base.__CLA_CopyFrom(f);
            }


            
        }            
        
        
        /// <summary>
        /// constructor
        /// </summary>
        public EscModQ() : base()
        {
            this.__CLA___ClaInit();
        }

        private void __CLA___ClaInit()
        {
                    // The queue keeps one current record buffer in m_rec. __CLA_RECORD casts it
                    // back to the typed record, so m_rec must always hold a __CLA_QGrp_EscModQ.
                    this.m_rec = new __CLA_QGrp_EscModQ(null);
        }

        public __CLA_QGrp_EscModQ __CLA_RECORD
        {
            get
            {
                return (__CLA_QGrp_EscModQ)this.m_rec;
            }
            
        }

        /// <summary>
        /// populates given object based on the values of the parameter
        /// </summary>
        /// <param name="grpFrom">the object to copy from</param>
        override public void __CLA_CopyFrom(object grpFrom)
        {
            // The cast throws if grpFrom is not an EscModQ. After the base copy, the current
            // record buffer is copied as well.
            EscModQ f = (EscModQ)grpFrom;
            
            base.__CLA_CopyFrom(grpFrom);            
            ((IClaClass)this.m_rec).__CLA_CopyFrom(f.m_rec);            
        }            
             
        /// <summary>
        /// returns the properties
        /// </summary>
        /// <param name="tp">the type we want the properties for</param>
        /// <returns>the properties</returns>
        override public System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(System.Type tp)
        {
            return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
        }
        
        //ENUMERABLE SUPPORT
        /// <summary>
        /// gets the typed enumerator
        /// </summary>
        /// <returns>the typed enumerator</returns>
        virtual public new System.Collections.Generic.IEnumerator<__CLA_QGrp_EscModQ> GetEnumerator()
        {
            return Clarion.RTLSupport.GetTypedEnumerator<__CLA_QGrp_EscModQ>(base.GetEnumerator());
        }
    }
}
