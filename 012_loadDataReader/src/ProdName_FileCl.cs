/*
 * Imports product names from the ProductNames table of a named file into the Corp.Product table
 * and keeps the global ProductNameQ queue in step with what ends up in the database. Import calls
 * FillProds first, which loads existing Corp.Product rows into ProductNameQ and, for some labels,
 * into the pj queue, and then links each pj pair through par.AddtoProdJoin. Import then calls
 * buildTable to create the CorpProduct staging schema, opens the file, and calls loadTable.
 * loadTable reads each record, renames duplicate or clashing names, classifies the product type,
 * and pushes one staged row at a time through DoSp. Results are written to shared globals
 * (ProductNameQ, UserErrorQ, globMaxPCode, GlobAbortImport), so call order matters.
 */
#pragma warning disable 1591

namespace loadDataReader
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Diagnostics;
    using Clarion;
    using PRIVARA.PhdSql.Framework.Dal;
    using PRIVARA.PhdSql.Tables;
    using PRIVARA.PhdSql.Tables.Corp;
    using PRIVARA.PhdSql.Tables.Tbm;
    using PRIVARA.PhdSql.Tables.Base;
    
    public partial class ProdName_FileCl : claTableClass
    {
            #region CPublicData
    /// <summary>
    /// Queue of (Corp product id, product code) pairs filled by FillProds. Its record is 8 bytes:
    /// two 4-byte ints laid out back to back.
    /// </summary>
    [ClaGroupSize(8)] 
    [NotTypeOnly] 
    [ClassType(EClassType.Queue)] 
    [ClaGroupOffset(0)] 
    public class pj : CQueue, System.Collections.Generic.IEnumerable<ProdName_FileCl.pj.__CLA_QGrp_pj>
    {
        [ClaGroupOffset(0)] 
        [ClaGroupSize(8)] 
        [ClassType(EClassType.Group)] 
        public class __CLA_QGrp_pj : CGroup, IClaClass, IQRecord 
        {
            /// <summary>
            /// Stored at byte offset 0 of the record; pcode follows at offset 4.
            /// </summary>
            [ClaOffset(1)] 
            [ClaGroupOffset(0)] 
            public int corpid;
    
            [ClaOffset(2)] 
            [ClaGroupOffset(4)] 
            public int pcode;
    
            /// <summary>
            /// Field names in declaration order; position 0 is corpid and 1 is pcode, the same
            /// numbering __CLA___Compare uses for idx.
            /// </summary>
            public static string[] __CLA____FldNames = new string[]
               {
                   "corpid", // 0
                   "pcode", // 1
               };
    
            public static System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();
            public static System.Collections.Hashtable __CLA____FldExtNamesID = new System.Collections.Hashtable();
            /// <summary>
            /// Set and read only through __CLA___SetAuxKey and __CLA___GetAuxKey; nothing in this
            /// file uses it.
            /// </summary>
            private int __CLA___AuxKey;
    
            public __CLA_QGrp_pj(string pre)
                : base(pre)
            {
                __CLA___ClaInit();
            }
    
            public __CLA_QGrp_pj(string pre, ref uint offset, int sz)
                : base(pre, ref offset, sz)
            {
                __CLA___ClaInit();
            }
    
            public __CLA_QGrp_pj()
            {
                __CLA___ClaInit();
            }
    
            /// <summary>
            /// Zeros both fields and advances an interim offset by sizeof(int) per field, which
            /// mirrors the 0/4 byte layout declared in the attributes.
            /// </summary>
            private void __CLA___ClaInit()
            {
                uint __CLA___interimOffset;
                __CLA___interimOffset = m_offset;
                corpid = 0;
                RTLSupport.ModOffset(ref __CLA___interimOffset, sizeof(int));
                pcode = 0;
                RTLSupport.ModOffset(ref __CLA___interimOffset, sizeof(int));
            }
    
            public override CGroup __CLA____Clone()
            {
                __CLA_QGrp_pj tmp;
                tmp = (__CLA_QGrp_pj)base.__CLA____Clone();
    
                return tmp;
            }
    
            public override void ___CLA_CopyFrom(object grpFrom)
            {
                __CLA_QGrp_pj srcGrp;
                srcGrp = (__CLA_QGrp_pj)grpFrom;
                base.___CLA_CopyFrom(grpFrom);
                corpid = srcGrp.corpid;
                pcode = srcGrp.pcode;
    
            }
    
            /// <summary>
            /// Writes corpid and then pcode as Int32 starting at the given offset and returns the
            /// offset just past them. For example, offset 0 returns 8. __CLA____Retrieve must read
            /// in this same order.
            /// </summary>
            public int __CLA____Store(CGroupBuffer __buf, int __CLA___offset)
            {
                __buf.SetSystem_Int32(corpid, __CLA___offset);
                __CLA___offset += sizeof(int);
                __buf.SetSystem_Int32(pcode, __CLA___offset);
                __CLA___offset += sizeof(int);
                return __CLA___offset;
            }
    
            /// <summary>
            /// Reads the two Int32 values back in the order __CLA____Store wrote them, then raises
            /// a property change once both fields are loaded.
            /// </summary>
            public int __CLA____Retrieve(CGroupBuffer __buf, int __CLA___offset)
            {
                __buf.GetSystem_Int32(ref corpid, __CLA___offset);
                __CLA___offset += sizeof(int);
                __buf.GetSystem_Int32(ref pcode, __CLA___offset);
                __CLA___offset += sizeof(int);
                OnPropertyChanged();
    
                return __CLA___offset;
            }
    
            /// <summary>
            /// Reports 8 bytes (4 per int). This must stay equal to the number of bytes
            /// __CLA____Store writes.
            /// </summary>
            public override int __CLA___GetSize()
            {
                int tmp;
    
                tmp = 0;
                tmp += 4; // corpid
                tmp += 4; // pcode
                return tmp;
            }
    
            public override void __CLA___Store(CGroupBuffer __buf)
            {
                __CLA____Store(__buf, 0);
            }
    
            public override void __CLA___Retrieve(CGroupBuffer __buf)
            {
                __CLA____Retrieve(__buf, 0);
            }
    
            /// <summary>
            /// Compares one field chosen by idx against another pj record: 0 compares corpid, 1
            /// compares pcode, and any other index throws ArgumentOutOfRangeException. The result
            /// has the sign of int.CompareTo.
            /// </summary>
            public int __CLA___Compare(IQRecord grp, int idx)
            {
                __CLA_QGrp_pj __CLA___I;
                int fldNum;
                __CLA___I = (__CLA_QGrp_pj)grp;
                fldNum = idx;
                switch (fldNum)
                {
                case 0:
                    return (corpid).CompareTo(__CLA___I.corpid);
                case 1:
                    return (pcode).CompareTo(__CLA___I.pcode);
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
                return (IQRecord)this.__CLA____Clone();
            }
    
            public void __CLA___CopyFrom(IQRecord grp)
            {
                base.__CLA_CopyFrom(grp);
            }
    
            void IClaClass.__CLA_CopyFrom(object grp)
            {
                base.__CLA_CopyFrom(grp);
            }
    
        } // QGROUP
    
        public static string[] __CLA____FldNames = new string[]
        {
        };
    
        public static System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();
        /// <summary>
        /// Typed view of the queue's single record buffer m_rec. GET, ADD and PUT on the queue move
        /// data through this buffer, so callers set its fields before ADD and read them after GET.
        /// </summary>
        public __CLA_QGrp_pj __CLA_RECORD
        {
            [DebuggerNonUserCode]
            [DebuggerStepThrough]
            get
            {
                return ((__CLA_QGrp_pj)m_rec);
            }
        }
    
        /// <summary>
        /// Creates the record buffer. The constructor calls this before anything uses __CLA_RECORD,
        /// which would otherwise cast a missing m_rec.
        /// </summary>
        private void __CLA___ClaInit()
        {
            m_rec = new __CLA_QGrp_pj(null);
        }
    
        public pj()
        {
            __CLA___ClaInit();
        }
    
        /// <summary>
        /// Copies queue-level state through the base class, then copies the record buffer contents
        /// from the source queue's buffer.
        /// </summary>
        public override void __CLA_CopyFrom(object grpFrom)
        {
            pj srcGrp;
            srcGrp = (pj)grpFrom;
            base.__CLA_CopyFrom(grpFrom);
            ((IClaClass)m_rec).__CLA_CopyFrom(srcGrp.m_rec);
        }
    
        public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(System.Type tp)
        {
            return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
        }
    
        /// <summary>
        /// Wraps the untyped base enumerator so foreach yields __CLA_QGrp_pj records.
        /// </summary>
        public new virtual System.Collections.Generic.IEnumerator<__CLA_QGrp_pj> GetEnumerator()
        {
            return RTLSupport.GetTypedEnumerator<__CLA_QGrp_pj>(base.GetEnumerator());
        }
    
    }
    
    /// <summary>
    /// Private queue used only inside loadTable to count how often each upper-cased product name
    /// has appeared in the file. Lookups use field 1, the name.
    /// </summary>
    [ClassType(EClassType.Queue)] 
    [NotTypeOnly] 
    private class __CLA_prodlist__CLA_ID_137 : CQueue, System.Collections.Generic.IEnumerable<ProdName_FileCl.__CLA_prodlist__CLA_ID_137.__CLA_QGrp_prodlist>
    {
        [ClassType(EClassType.Group)] 
        public class __CLA_QGrp_prodlist : CGroup, IClaClass, IQRecord 
        {
            /// <summary>
            /// Name key as stored by loadTable, already upper-cased; cnt holds how many repeats of
            /// this name have been seen after the first.
            /// </summary>
            [ClaGroupOffset(0)] 
            [ClaType(EClaType.String)]
            [ClaOffset(1)] 
            [FieldValueType(EFieldValueType.Var)]
            public ClaString name = new ClaString(ClaString.EStringKind.Fixed);
    
            [ClaGroupOffset(0)] 
            [ClaOffset(2)] 
            public int cnt;
    
            public static string[] __CLA____FldNames = new string[]
               {
                   "name", // 0
                   "cnt", // 1
               };
    
            public static System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();
            public static System.Collections.Hashtable __CLA____FldExtNamesID = new System.Collections.Hashtable();
            private int __CLA___AuxKey;
    
            public __CLA_QGrp_prodlist(string pre)
                : base(pre)
            {
                __CLA___ClaInit();
            }
    
            public __CLA_QGrp_prodlist(string pre, ref uint offset, int sz)
                : base(pre, ref offset, sz)
            {
                __CLA___ClaInit();
            }
    
            public __CLA_QGrp_prodlist()
            {
                __CLA___ClaInit();
            }
    
            private void __CLA___ClaInit()
            {
    name = new ClaString(ClaString.EStringKind.Fixed);
                cnt = 0;
            }
    
            /// <summary>
            /// Gives the clone its own ClaString from name.Clone(), so editing the clone's name
            /// does not change this record's name.
            /// </summary>
            public override CGroup __CLA____Clone()
            {
                __CLA_QGrp_prodlist tmp;
                tmp = (__CLA_QGrp_prodlist)base.__CLA____Clone();
                tmp.name = (ClaString)name.Clone();
    
                return tmp;
            }
    
            /// <summary>
            /// Copies the name with AssignString into this record's existing ClaString instead of
            /// taking the source instance, so the two records stay separate.
            /// </summary>
            public override void ___CLA_CopyFrom(object grpFrom)
            {
                __CLA_QGrp_prodlist srcGrp;
                srcGrp = (__CLA_QGrp_prodlist)grpFrom;
                base.___CLA_CopyFrom(grpFrom);
                name.AssignString(srcGrp.name);
                cnt = srcGrp.cnt;
    
            }
    
            public int __CLA___Compare(IQRecord grp, int idx)
            {
                __CLA_QGrp_prodlist __CLA___I;
                int fldNum;
                __CLA___I = (__CLA_QGrp_prodlist)grp;
                fldNum = idx;
                switch (fldNum)
                {
                case 0:
                    // Field 0 compares names by their string form with string.CompareTo, which is
                    // culture-sensitive. Field 1 compares cnt numerically. Any other index throws.
                    return (name).ToString().CompareTo(__CLA___I.name.ToString());
                case 1:
                    return (cnt).CompareTo(__CLA___I.cnt);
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
                return (IQRecord)this.__CLA____Clone();
            }
    
            public void __CLA___CopyFrom(IQRecord grp)
            {
                base.__CLA_CopyFrom(grp);
            }
    
            void IClaClass.__CLA_CopyFrom(object grp)
            {
                base.__CLA_CopyFrom(grp);
            }
    
        } // QGROUP
    
        public static string[] __CLA____FldNames = new string[]
        {
        };
    
        public static System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();
        public __CLA_QGrp_prodlist __CLA_RECORD
        {
            [DebuggerNonUserCode]
            [DebuggerStepThrough]
            get
            {
                return ((__CLA_QGrp_prodlist)m_rec);
            }
        }
    
        private void __CLA___ClaInit()
        {
            m_rec = new __CLA_QGrp_prodlist(null);
        }
    
        public __CLA_prodlist__CLA_ID_137()
        {
            __CLA___ClaInit();
        }
    
        public override void __CLA_CopyFrom(object grpFrom)
        {
            __CLA_prodlist__CLA_ID_137 srcGrp;
            srcGrp = (__CLA_prodlist__CLA_ID_137)grpFrom;
            base.__CLA_CopyFrom(grpFrom);
            ((IClaClass)m_rec).__CLA_CopyFrom(srcGrp.m_rec);
        }
    
        public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(System.Type tp)
        {
            return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
        }
    
        public new virtual System.Collections.Generic.IEnumerator<__CLA_QGrp_prodlist> GetEnumerator()
        {
            return RTLSupport.GetTypedEnumerator<__CLA_QGrp_prodlist>(base.GetEnumerator());
        }
    
    }
    
#pragma warning restore 1591
    #endregion
    
        /// <summary>
        /// Staging table created by buildTable. loadTable adds one row per product and DoSp sends
        /// it and clears it, so it holds at most one row between calls.
        /// </summary>
        [ClaOffsetAttribute(1)]
        public DataTable CorpProduct;

        /// <summary>
        /// Instance of the pj queue, created in __CLA___ClaInit and filled and walked in FillProds.
        /// </summary>
        [ClaOffsetAttribute(2)]
        [FieldValueType(EFieldValueType.Var)]
        public ProdName_FileCl.pj __CLA_CVar_pj = null;

        /// <summary>
        /// Parent importer used for logging, label normalisation, SQL queries, the table import
        /// call and the product join.
        /// </summary>
        [ClaOffsetAttribute(6)]
        public ImportPhdTpsBaseCl par;

        /// <summary>
        /// Binds the base table class to the global ProdName_File record and its By_Name key, so
        /// reading this file fills that shared record buffer.
        /// </summary>
        public ProdName_FileCl(IPhdAdo iAdo, [ClaTypeAttribute(EClaType.String)] [ParamType(EParamType.ByRef)] ClaString __CLA_phdname__CLA_ID_136, ImportPhdTpsBaseCl mpar)
           
               : base(iAdo, GlobalProdName_FileCl.__CLA_CVar_ProdName_File, GlobalProdName_FileCl.__CLA_CVar_ProdName_File.By_Name)
            {
            __CLA___ClaInit();
            // Works on a local copy of the passed name, so the caller's string is not changed.
            ClaString phdname = new ClaString( __CLA_phdname__CLA_ID_136);
            
            // Uses Clarion's "file\!table" form to point at the ProductNames table inside the
            // named file. For example, a name "abc" padded with spaces becomes
            // "abc\!ProductNames".
            f[PROP.Name] = Clarion.RTLProcs.CLIP(phdname) + @"\!ProductNames";
            par =  mpar;


        }

        private void __CLA___ClaInit()
        {
            // Creates the pj queue. It must exist before FillProds calls FREE and ADD on it.
            __CLA_CVar_pj = new ProdName_FileCl.pj();
        }

        /// <summary>
        /// Runs in order: FillProds seeds ProductNameQ with database products, buildTable creates
        /// the staging schema that loadTable and DoSp use, and the file is then opened, read and
        /// closed. An open failure throws before any file record is read, but only after FillProds
        /// has already added joins.
        /// </summary>
        [NonProc]
        public void Import()
        {
            FillProds(); // fill the build in prods
            buildTable();

            if (Open() != 0)
            {
                throw new Exception("Unable to open file, ProdName_File.");
            }

            loadTable();
            close();
        }
        [NonProc]
        public void loadTable()
        {
            
            DataRow row;
            string cmd;
            ClaString lname=new ClaString();
            bool badname=false;
            ClaString ClnameOrg=new ClaString();
            bool newCname=false;
            int total=0;
            int addval = 0;
            // Fresh per call, so duplicate counting covers only the records of this one import.
            __CLA_prodlist__CLA_ID_137 prodList = new __CLA_prodlist__CLA_ID_137();
            total = 0;

            // Reset before reading, so globMaxPCode ends as the largest ProductCode among records
            // that got past the skip rules in this file.
            GlobalFileDefine.globMaxPCode = 0;

            // If positioning on the key fails, the method returns before the total check, so
            // GlobAbortImport is not set on this path.
            if (setKey() != 0)
            {
                return;
            }

            while (next() == 0)
            {
                // Counts every record read, including ones skipped below and ones that later fail.
                // total is 0 only when the file yields no records at all.
                total++;
                badname = false;
                try
                {
                    // In test mode each record's code and description are logged as a warning, and
                    // the record is still processed normally.
                    if (par.TestOnly)
                    {
                        par.LogWarn(GlobalProdName_FileCl.__CLA_CVar_ProdName_File.__CLA_CVar_Record.ProductCode, GlobalProdName_FileCl.__CLA_CVar_ProdName_File.__CLA_CVar_Record.DESCR);
                    }

                    // Product codes 14 through 20 are skipped. The bounds are inclusive 14 and
                    // exclusive 21.
                    if (GlobalProdName_FileCl.__CLA_CVar_ProdName_File.__CLA_CVar_Record.ProductCode >= 14 && GlobalProdName_FileCl.__CLA_CVar_ProdName_File.__CLA_CVar_Record.ProductCode < 21) 
                        continue;

                    // Code 32 is skipped as well.
                    if (GlobalProdName_FileCl.__CLA_CVar_ProdName_File.__CLA_CVar_Record.ProductCode == 32)
                        continue;


                    // Code 10002 has its description replaced with "Length" before any naming
                    // logic runs, so it is stored and reported under that name.
                    if (GlobalProdName_FileCl.__CLA_CVar_ProdName_File.__CLA_CVar_Record.ProductCode == 10002)
                        GlobalProdName_FileCl.__CLA_CVar_ProdName_File.__CLA_CVar_Record.DESCR.AssignString("Length");

                    // The normalised label from par.CheckUnLabel is the starting name for all
                    // later duplicate and clash checks.
                    lname.AssignString(par.CheckUnLabel(GlobalProdName_FileCl.__CLA_CVar_ProdName_File.__CLA_CVar_Record.DESCR, "Products"));

                    // store in prodlist queue ..check name and count dups
                    prodList.__CLA_RECORD.name.AssignString(Clarion.RTLProcs.UPPER(lname));
                    // Looks up the upper-cased name by the queue's first field. A non-zero
                    // ERRORCODE means this name has not appeared yet in this file.
                    Clarion.RTLProcs.GET(prodList, new int[] { 1 });
                    if (Clarion.RTLProcs.ERRORCODE() != 0)
                    {
                        // not found so add it..
                        prodList.__CLA_RECORD.name.AssignString(Clarion.RTLProcs.UPPER(lname));
                        // The first occurrence is stored with cnt 0 and keeps its name unchanged.
                        prodList.__CLA_RECORD.cnt = 0;
                        Clarion.RTLProcs.ADD(prodList);
                    }
                    else
                    {
                        // found dup so add or inc by 1 and set up lname
                        addval = prodList.__CLA_RECORD.cnt + 1;
                        // Each repeat gets a suffix equal to its repeat number before
                        // normalisation. For example, a third "OIL" has cnt 1 stored, so addval is
                        // 2 and the name becomes "OIL2" after par.CheckUnLabel. cnt is then saved
                        // back with PUT.
                        lname.AssignString(par.CheckUnLabel(lname + addval.ToString(), "Products"));
                        prodList.__CLA_RECORD.cnt = addval;
                        Clarion.RTLProcs.PUT(prodList);
                    }

                    

                    // Keeps the name as it stands here, so a rename by the local CheckUnLabel
                    // below can be detected by comparison.
                    ClnameOrg.AssignString(lname);  // used below as lname may be modified

                    GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.ShowDescr.AssignString(Clarion.RTLProcs.UPPER(Clarion.RTLProcs.CLIP(lname)));
                    // Looks up ProductNameQ by key field 2, the ShowDescr just set. A hit means
                    // this name is already known from the database or from an earlier record.
                    Clarion.RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ProductNameQ, new int[] { 2 });
                    if (Clarion.RTLProcs.ERRORCODE() == 0)
                    {
                        // When the name is already present, any of these rules marks the record
                        // badname: a code below 40, a code of 11901 or more against an existing
                        // type-5 entry, a code from 201 to 9999 against a type-4 entry, or a
                        // "yield" name against a type-3 entry.
                        if (GlobalProdName_FileCl.__CLA_CVar_ProdName_File.__CLA_CVar_Record.ProductCode < 40)
                        {
                            badname = true; // overiten with betetr data later
                        }

                        if (GlobalProdName_FileCl.__CLA_CVar_ProdName_File.__CLA_CVar_Record.ProductCode >= 11901 && GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.ProdType == 5)
                        {
                            badname = true;
                        }
                        if (GlobalProdName_FileCl.__CLA_CVar_ProdName_File.__CLA_CVar_Record.ProductCode >= 201 && GlobalProdName_FileCl.__CLA_CVar_ProdName_File.__CLA_CVar_Record.ProductCode < 10000 && GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.ProdType == 4)
                        {
                            badname = true;
                        }
                     
                        if (CheckRatio(lname) && GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.ProdType == 3)
                        {
                            badname = true;
                        }

                        // If no rule applied, the local CheckUnLabel may rename lname to avoid a
                        // clash with an entry of a different type. Any change from ClnameOrg also
                        // marks the record badname.
                        if (!badname)
                        {
                            lname.AssignString(CheckUnLabel(lname));             // renamed to an alredy loaded name
                            if (Clarion.RTLProcs.CLIP(lname) != Clarion.RTLProcs.CLIP(ClnameOrg))
                            {
                                badname = true;
                            }
                        }
                    }


                    newCname = false;
                    // For a badname record, the queue entry most recently fetched is rewritten
                    // with this record's code and original description instead of adding a new
                    // entry. For codes 40 and above, ShowDescr is also set to the current lname.
                    if (badname) // keep the origianl name
                    {
                        newCname = true;

                        if (GlobalProdName_FileCl.__CLA_CVar_ProdName_File.__CLA_CVar_Record.ProductCode >= 40)
                        {
                            GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.ShowDescr.AssignString(Clarion.RTLProcs.UPPER(Clarion.RTLProcs.CLIP(lname)));
                        }

                        GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.Pcode = GlobalProdName_FileCl.__CLA_CVar_ProdName_File.__CLA_CVar_Record.ProductCode;
                        GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.OrigName.AssignString(Clarion.RTLProcs.UPPER(Clarion.RTLProcs.CLIP(GlobalProdName_FileCl.__CLA_CVar_ProdName_File.__CLA_CVar_Record.DESCR)));
                        // PUT updates whichever ProductNameQ entry the last GET positioned on.
                        // CheckUnLabel also does GETs on this queue, so its lookups can change
                        // which entry that is.
                        Clarion.RTLProcs.PUT(GlobalFileDefine.__CLA_CVar_ProductNameQ);
                    }
                    else
                    {
                        // newCname is true on both branches, so newprod is set to true for every
                        // entry added below.
                        newCname = true;
                    }

                    // Keeps a running maximum of the product codes processed.
                    if (GlobalProdName_FileCl.__CLA_CVar_ProdName_File.__CLA_CVar_Record.ProductCode > GlobalFileDefine.globMaxPCode)
                    {
                        GlobalFileDefine.globMaxPCode = GlobalProdName_FileCl.__CLA_CVar_ProdName_File.__CLA_CVar_Record.ProductCode;
                    }

                    // Row values are placed by index and must follow the column order created in
                    // buildTable: id, Label, TypeOf, DoNotDelete. The first column receives the
                    // file's ProductCode here.
                    row = CorpProduct.NewRow();
                    row[0] = GlobalProdName_FileCl.__CLA_CVar_ProdName_File.__CLA_CVar_Record.ProductCode;
                    row[1] = Clarion.RTLSupport.CastClaStringToObject(lname);
                    // Type is chosen by code first, then by name: 11901 and above gives 5, 201 to
                    // 9999 gives 4, a name containing "yield" gives 3, and anything else gives 1.
                    // For example, code 10500 named "Oil Yield" gives 3 because it is outside both
                    // code ranges.
                    if (GlobalProdName_FileCl.__CLA_CVar_ProdName_File.__CLA_CVar_Record.ProductCode >= 11901)
                    {
                        row[2] = 5;

                    }
                    else if (GlobalProdName_FileCl.__CLA_CVar_ProdName_File.__CLA_CVar_Record.ProductCode >= 201 && GlobalProdName_FileCl.__CLA_CVar_ProdName_File.__CLA_CVar_Record.ProductCode < 10000)
                    {
                        row[2] = 4;
                    }
                    else if (CheckRatio(lname))
                    {
                        row[2] = 3;
                    }
                    else
                    {
                        row[2] = 1;
                    }

                    // DoNotDelete is always 0 for imported rows.
                    row[3] = 0;
                    CorpProduct.Rows.Add(row);

                    // Only records that are not badname get a new ProductNameQ entry. It starts
                    // with CorpProductId 0, which is filled in after the database insert below.
                    if (!badname)
                    {
                        GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.Pcode = GlobalProdName_FileCl.__CLA_CVar_ProdName_File.__CLA_CVar_Record.ProductCode;
                        GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.ShowDescr.AssignString(Clarion.RTLProcs.UPPER(Clarion.RTLProcs.CLIP(lname)));
                        GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.OrigName.AssignString(Clarion.RTLProcs.UPPER(Clarion.RTLProcs.CLIP(GlobalProdName_FileCl.__CLA_CVar_ProdName_File.__CLA_CVar_Record.DESCR)));

                        // Reuses the type just chosen for the row, so the queue and the database
                        // row agree.
                        GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.ProdType = Clarion.RTLSupport.CastObjectToInt(row[2]);
                        GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.CorpProductId = 0;
                        GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.deleted = false;
                        GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.newprod = newCname;
                        Clarion.RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_ProductNameQ);
                    }

                    // Sends the single staged row to the database and clears the table. On failure
                    // DoSp marks the current ProductNameQ entry deleted.
                    DoSp();  // add to prod table and get new ids


                    if (!badname) // get the id from the table for the added item
                    {
                        // Reads back the id assigned to the label, taking the smallest if the
                        // label appears more than once. Single quotes are doubled so the name can
                        // sit inside the SQL string literal.
                        cmd = "select min(tab.CorpProductId) from Corp.Product tab where tab.Label = '" + Clarion.RTLProcs.CLIP(lname).Replace("'", "''") + "'";
                        GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.CorpProductId = par.QuerySingleValue(cmd);
                        // Writes the id into the entry added above, which is still the current
                        // queue record at this point.
                        Clarion.RTLProcs.PUT(GlobalFileDefine.__CLA_CVar_ProductNameQ);
                    }

                }
                catch (Exception ex)
                {
                    // A failure on one record is logged with its description and the loop moves on
                    // to the next record.
                    par.LogError(0, "Error adding product: " + Clarion.RTLProcs.CLIP(GlobalProdName_FileCl.__CLA_CVar_ProdName_File.__CLA_CVar_Record.DESCR) + " : " + ex.Message);
                }
            }

            // An empty file sets the global abort flag and logs an error for the user, without
            // throwing.
            if (total == 0)
            {
                GlobalFileDefine.GlobAbortImport = true;
                par.LogError(0, "Error reading ProdName File. No Products found. Contact support to fix the phz before importing.");
            }
        }

        /// <summary>
        /// Creates the four staging columns in the order that loadTable fills them by index.
        /// </summary>
        [NonProc]
        public void buildTable()
        {
            CorpProduct = new DataTable("CorpProduct");
            iAdo.buildTableSchema("CorpProductId", "int", ref CorpProduct);
            iAdo.buildTableSchema("Label", "string", ref CorpProduct);
            iAdo.buildTableSchema("TypeOf", "int", ref CorpProduct);
            iAdo.buildTableSchema("DoNotDelete", "int", ref CorpProduct);
        }

        /// <summary>
        /// Clears ProductNameQ and pj, then loads every Corp.Product row with TypeOf &gt; -1 into
        /// ProductNameQ so loadTable can detect clashes with names already in the database. Some
        /// rows also go into pj and are then linked through par.AddtoProdJoin.
        /// </summary>
        [NonProc]
        public void FillProds()  // take the 'build in products and push to differnt queues
        {
            PRIVARA.PhdSql.Tables.Corp.CorpProductStruc cproduct = new PRIVARA.PhdSql.Tables.Corp.CorpProductStruc();

            Clarion.RTLProcs.FREE(GlobalFileDefine.__CLA_CVar_ProductNameQ);
            Clarion.RTLProcs.FREE(__CLA_CVar_pj);

            // Codes handed out from here count up by one per product added in the final else
            // branch: 55000, 55001, and so on.
            int usePcode = 55000; // start at 55000 for new products
          
           // range is wide to prevet clash with built in ranges

            int idx = 1;
            int cnt = Clarion.RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_ProductNameQ);
            // Translated FOR loop with step 1: it visits idx from 1 to cnt inclusive and does
            // nothing when cnt is below 1.
            if (((idx <= cnt && 1 >= 0) || (idx >= cnt && 1 < 0)))
            {
                do
                {
                    Clarion.RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ProductNameQ, idx);
ClaString entry = new ClaString(GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.Pcode.ToString() + " : " + GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.ShowDescr + "#");
                } while(!((idx == cnt && 1 >= 0) || (idx == cnt && 1 < 0)) && (((idx += 1) == (0)) || true));
            }

            cproduct = new PRIVARA.PhdSql.Tables.Corp.CorpProductStruc();
            // Reads id, label and type for every product whose type is above -1.
            par.iAdo.CmdText = "select tab.CorpProductId, tab.Label, tab.TypeOf from Corp.Product tab where tab.TypeOf > -1";
            par.iAdo.CmdType = CommandType.Text;
            par.iAdo.clearParameters();
            par.iAdo.ExecuteReader();
            while (par.iAdo.Read())
            {
                // The struct is reused for each row, so it is cleared before the reader's values
                // are copied in.
                cproduct.Clear();
                int productId = par.iAdo.GetInt32(0);
                cproduct.CorpProductId = productId;
                string label = par.iAdo.GetString(1);
                cproduct.Label = label;
                int typeOf = par.iAdo.GetInt32(2);
                cproduct.TypeOf = (PRIVARA.Common.Product_TypesEnum)typeOf;

                // Set before the branches. A later GET in the final branch reloads the record
                // buffer, so that branch sets the flag again itself.
                GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.deleted = false;
                // A "CASE" label gets the fixed code 18 and is also added to pj, so it is joined
                // to that code.
                if (Clarion.RTLSupport.StringEqual(Clarion.RTLProcs.UPPER(Clarion.RTLProcs.CLIP(cproduct.Label)), "CASE"))
                {
                    GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.ShowDescr.AssignString(Clarion.RTLProcs.UPPER(Clarion.RTLProcs.CLIP(cproduct.Label)));
                    GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.OrigName.AssignString(GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.ShowDescr);
                    GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.CorpProductId = cproduct.CorpProductId;
                    GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.ProdType = ((int)cproduct.TypeOf);
                    GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.Pcode = 18;
                    Clarion.RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_ProductNameQ);

                    __CLA_CVar_pj.__CLA_RECORD.corpid = cproduct.CorpProductId;
                    __CLA_CVar_pj.__CLA_RECORD.pcode = 18;
                    Clarion.RTLProcs.ADD(__CLA_CVar_pj);
                }
                else if (Clarion.RTLSupport.StringEqual(Clarion.RTLProcs.UPPER(Clarion.RTLProcs.CLIP(cproduct.Label)), "MAJOR PHASE"))
                {
                    // "MAJOR PHASE" is stored under the underscore name with code 99. It is not
                    // added to pj, so no join is made for it here.
                    GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.ShowDescr.AssignString("MAJOR_PHASE");
                    GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.OrigName.AssignString(GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.ShowDescr);
                    GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.CorpProductId = cproduct.CorpProductId;
                    GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.ProdType = ((int)cproduct.TypeOf);
                    GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.Pcode = 99;
                    Clarion.RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_ProductNameQ);
                }
                else if (Clarion.RTLSupport.StringEqual(Clarion.RTLProcs.UPPER(Clarion.RTLProcs.CLIP(cproduct.Label)), "MINOR PHASE"))
                {
                    // "MINOR PHASE" gets the same treatment as major phase, with code 98.
                    GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.ShowDescr.AssignString("MINOR_PHASE");
                    GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.OrigName.AssignString(GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.ShowDescr);
                    GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.CorpProductId = cproduct.CorpProductId;
                    GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.ProdType = ((int)cproduct.TypeOf);
                    GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.Pcode = 98;
                    Clarion.RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_ProductNameQ);
                }
                else
                {
                    // Any other label is upper-cased, trimmed, converted by par.ConvertProdString,
                    // and then trimmed and upper-cased again before the lookup.
                    ClaString localname = new ClaString(Clarion.RTLProcs.UPPER(Clarion.RTLProcs.CLIP(cproduct.Label)));
                    if (Clarion.RTLSupport.StringEqual(localname, "NGL YIELD"))
                    {localname.AssignString("NGL YIELD");
                    }


                    localname.AssignString(Clarion.RTLProcs.UPPER(Clarion.RTLProcs.CLIP(par.ConvertProdString(localname))));

                    GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.ShowDescr.AssignString(localname);
                    // Looks up the converted name by field 2, ShowDescr.
                    Clarion.RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ProductNameQ, new int[] { 2 });

                    // On a hit, the existing entry keeps its Pcode and receives this product's id,
                    // type and names. No pj entry is added.
                    if (Clarion.RTLProcs.ERRORCODE() == 0) // already exists  update needed details as its also build in
                    {
                        GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.CorpProductId = cproduct.CorpProductId;
                        GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.ProdType = ((int)cproduct.TypeOf);
                        GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.ShowDescr.AssignString(localname);
                        GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.OrigName.AssignString(GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.ShowDescr);
                        Clarion.RTLProcs.PUT(GlobalFileDefine.__CLA_CVar_ProductNameQ);
                    }
                    else
                    {
                        // On a miss, a new entry gets the next code from 55000 upward and a
                        // matching pj pair. Only the counter advances; no database row is written
                        // here.
                        GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.CorpProductId = cproduct.CorpProductId;
                        GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.ProdType = ((int)cproduct.TypeOf);
                        GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.ShowDescr.AssignString(localname);

                        GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.deleted = false;
                        GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.Pcode = usePcode;

                        GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.OrigName.AssignString(localname);
                        Clarion.RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_ProductNameQ);

                        __CLA_CVar_pj.__CLA_RECORD.corpid = cproduct.CorpProductId;
                        __CLA_CVar_pj.__CLA_RECORD.pcode = usePcode;
                        Clarion.RTLProcs.ADD(__CLA_CVar_pj);
                        usePcode = usePcode + 1; // add but don't add product to tble as already in there

                    }
                }
            }
            // The reader must be closed before the loop below, which calls back into par.
            par.iAdo.CloseReader();

            // just run through queue to add 'join' for these

            idx = 1;
            cnt = Clarion.RTLProcs.RECORDS(__CLA_CVar_pj);
            // Same step-1 loop form, running over every pj entry. Only entries fetched without
            // error are passed to par.AddtoProdJoin.
            if (((idx <= cnt && 1 >= 0) || (idx >= cnt && 1 < 0)))
            {
                do
                {
                    Clarion.RTLProcs.GET(__CLA_CVar_pj, idx);
                    if (Clarion.RTLProcs.ERRORCODE() == 0)
                    {
                        par.AddtoProdJoin(__CLA_CVar_pj.__CLA_RECORD.corpid, __CLA_CVar_pj.__CLA_RECORD.pcode);
                    }
                } while(!((idx == cnt && 1 >= 0) || (idx == cnt && 1 < 0)) && (((idx += 1) == (0)) || true));
            }

        }

        
        
        /// <summary>
        /// Imports the staged CorpProduct rows through the dbo.import_CorpProduct procedure. Rows
        /// are cleared whether or not the import succeeds, so each call sends only what was added
        /// since the last call.
        /// </summary>
        [NonProc]
        public void DoSp()
        {
            try
            {
                par.iAdoImportTable("CorpProduct", "dbo.import_CorpProduct", CorpProduct);
            }
            catch (Exception ex)
            {
                // On failure, a user-facing error is queued with case id 0 and the current file
                // record's description.
                GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.casecaseid = 0;
                GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.errstr.AssignString("Error adding Product " + Clarion.RTLProcs.CLIP(GlobalProdName_FileCl.__CLA_CVar_ProdName_File.__CLA_CVar_Record.DESCR) + " : " + ex.Message);
                Clarion.RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_UserErrorQ);

                // Marks whichever ProductNameQ entry is current as deleted. In loadTable that is
                // the entry just added for a name that is not badname.
                GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.deleted = true;
                Clarion.RTLProcs.PUT(GlobalFileDefine.__CLA_CVar_ProductNameQ);
            }

            CorpProduct.Rows.Clear();
        }

        
        
        /// <summary>
        /// Returns a name that does not clash with an entry of a different type. The type is
        /// derived from the current file record's code, with "yield" in the name as the fallback
        /// test. While an entry has the same name but another type and the derived type is not 1,
        /// "1" is appended and par.CheckUnLabel is applied again. For example, "GAS" with derived
        /// type 4 against an existing type-1 "GAS" becomes "GAS1", then "GAS11" if that also
        /// clashes.
        /// </summary>
        [NonProc]
        ClaString CheckUnLabel([ParamType(EParamType.ByRef)][ClaTypeAttribute(EClaType.String)]ClaString __CLA_oldlabel__CLA_ID_138)
        {
            ClaString oldlabel = new ClaString(__CLA_oldlabel__CLA_ID_138);
            ClaString tstr=new ClaString();
            bool keepgoing = false;
            int ttype = 0;
            tstr.AssignString(Clarion.RTLProcs.CLIP(oldlabel));
            // Same type rules as the row classification in loadTable, so the derived type matches
            // the TypeOf that will be stored.
            if (GlobalProdName_FileCl.__CLA_CVar_ProdName_File.__CLA_CVar_Record.ProductCode >= 11901)
            {
                ttype = 5;
            }
            else if (GlobalProdName_FileCl.__CLA_CVar_ProdName_File.__CLA_CVar_Record.ProductCode >= 201 && GlobalProdName_FileCl.__CLA_CVar_ProdName_File.__CLA_CVar_Record.ProductCode < 10000)
            {
                ttype = 4;
            }
            else if (CheckRatio(tstr))
            {
                ttype = 3;
            }
            else
            {
                ttype = 1;
            }

            keepgoing = true;
            while (keepgoing)
            {
                GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.ShowDescr.AssignString(Clarion.RTLProcs.UPPER(Clarion.RTLProcs.CLIP(tstr)));
                GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.ProdType = ttype;
                // A match on both name and type means this name already belongs to this type, so
                // it is kept as is.
                Clarion.RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ProductNameQ, new int[] { 2, 4 });
                if (Clarion.RTLProcs.ERRORCODE() == 0)
                {
                    keepgoing = false;
                }
                else
                {
                    GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.ShowDescr.AssignString(Clarion.RTLProcs.UPPER(Clarion.RTLProcs.CLIP(tstr)));
                    // Retries on name alone. A miss means the name is free and the search stops.
                    Clarion.RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ProductNameQ, new int[] { 2 });
                    if (Clarion.RTLProcs.ERRORCODE() == 0)
                    {
                        // Type 1 accepts a name clash with other types and keeps the name.
                        if (ttype == 1)
                        {
                            keepgoing = false;
                        }
                        else
                        {
                            // Appends "1" and normalises the result, then loops to test the new
                            // name.
                            tstr.AssignString(Clarion.RTLProcs.CLIP(tstr) + "1");
                            tstr.AssignString(par.CheckUnLabel(tstr, "Products"));
                        }
                    }
                    else
                    {
                        keepgoing = false;
                    }
                }

                // Ends the search once the name is longer than 58 characters, even if it still
                // clashes.
                if (Clarion.RTLProcs.LEN(tstr) > 58)
                {
                    keepgoing = false;
                }
            }


            return new ClaString(tstr);
        }
        /// <summary>
        /// Returns true when the name contains "yield" in any letter case. Both loadTable and
        /// CheckUnLabel use this to choose type 3.
        /// </summary>
        [NonProc]
        bool CheckRatio([ClaTypeAttribute(EClaType.String)][ParamType(EParamType.ByRef)] ClaString __CLA_tstr__CLA_ID_139)
        {
            ClaString tstr = new ClaString(__CLA_tstr__CLA_ID_139);

            string cmpstr;
            bool retval=false;
            bool found = false;
            cmpstr = Clarion.RTLProcs.LOWER(tstr);
            retval = false;

            // Both the name and the search word are lower case, so "NGL Yield" and "YIELD" both
            // match.
            found = par.StringContains(new ClaString("yield"), new ClaString(Clarion.RTLProcs.LOWER(cmpstr)));
            if (found)
            {
                retval = true;
            }

            return retval;
        }

    }
}

#pragma warning restore 1591
