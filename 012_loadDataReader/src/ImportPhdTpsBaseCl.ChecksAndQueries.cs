/*
 * Helpers for the import that link cases to scenarios, make labels unique, keep convention-unit
 * rows in step with products, find or create fiscal models, and write status and CSV files. Every
 * database call goes through the shared iAdo object, and each helper resets its command text and
 * parameters before it runs, so a call replaces whatever command state the previous one left.
 * In-memory GlobalFileDefine queues act as working tables: a GET loads a matching entry into the
 * queue's __CLA_RECORD buffer, and a nonzero ERRORCODE afterwards means nothing matched. Several
 * methods read the current lsedata record, so that entry must be loaded before they are called.
 * Query failures are not thrown to the caller; they become UserErrorQ entries or LogError calls,
 * and the methods return -1, 0 or an empty string instead.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Data;
using Clarion;
using PRIVARA.PhdSql.Framework.Dal;
using EcoIface;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Tbm;
using System.Data.SqlClient;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Tables;

namespace loadDataReader
{
    public partial class ImportPhdTpsBaseCl
    {

        /// <summary>
        /// For each LinkedScenQ entry, walks every lsedata entry and calls
        /// corp.AddNewCaseToLinkedScenario with the entry's parid and the case id. When parid is
        /// above 1, a case is skipped if PartQ has an entry for that scenario whose Groupid is not
        /// paired with the case's lse_id in PartListQ. For example, with parid 5, PartQ Groupid 7
        /// and lse_id 12 absent from PartListQ, CaseId becomes 0 and nothing is sent. If PartQ has
        /// no entry for the scenario, the case is still added. A parid of 1 bypasses the filter,
        /// and a parid of 0 or below adds nothing.
        /// </summary>
        private void AddLinkedScenarios()
        {
            int x, y, LinkId, CaseId;

            y = 1;
            while (y <= RTLProcs.RECORDS(GlobalFileDefine.LinkedScenQ))
            {
                // Loads entry y by position into the LinkedScenQ record buffer.
                RTLProcs.GET(GlobalFileDefine.LinkedScenQ, y);
                LinkId = GlobalFileDefine.LinkedScenQ.__CLA_RECORD.parid;
                x = 1;
                while (x <= RTLProcs.RECORDS(GlobalFileDefine.lsedata))
                {
                    RTLProcs.GET(GlobalFileDefine.lsedata, x);
                    CaseId = GlobalFileDefine.lsedata.__CLA_RECORD.CaseCaseId;
                    // The PartQ and PartListQ membership filter applies only to parid values above
                    // 1.
                    if (LinkId > 1)
                    {
                        GlobalFileDefine.PartQ.__CLA_RECORD.CorpScenarioId = LinkId;
                        // Searches PartQ with the value just placed in CorpScenarioId; a nonzero
                        // ERRORCODE means no scenario entry, and in that case CaseId is kept.
                        RTLProcs.GET(GlobalFileDefine.PartQ, new int[] { 3 });
                        if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()) == false)
                        {
                            GlobalFileDefine.PartListQ.__CLA_RECORD.Groupid = GlobalFileDefine.PartQ.__CLA_RECORD.Groupid;
                            GlobalFileDefine.PartListQ.__CLA_RECORD.LseId = GlobalFileDefine.lsedata.__CLA_RECORD.lse_id;
                            // Looks for the Groupid and lse_id pair; when the pair is not found,
                            // the case does not belong to this scenario's group.
                            RTLProcs.GET(GlobalFileDefine.PartListQ, new int[] { 1, 2 });
                            if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()) == true)
                            {
                                // A zero CaseId fails the check below, so this case is not linked.
                                CaseId = 0;
                            }
                        }
                    }
                    if (LinkId > 0 && CaseId > 0)
                    {
                        try
                        {
                            iAdo.clearParameters();
                            // Both arguments are ints, so they are concatenated directly into the
                            // exec text.
                            iAdo.CmdText = "exec corp.AddNewCaseToLinkedScenario " + LinkId.ToString() + " , " + CaseId.ToString();
                            iAdo.ExecuteNonQuery();
                        }
                        catch (System.Exception ex)
                        {
                            // The failure is recorded with case id 0 and the loop carries on with
                            // the next case.
                            GlobalFileDefine.UserErrorQ.__CLA_RECORD.casecaseid = 0;
                            GlobalFileDefine.UserErrorQ.__CLA_RECORD.errstr.AssignString("Unable to Add Linked Scenario Cases.");
                            RTLProcs.ADD(GlobalFileDefine.UserErrorQ);
                        }
                    }
                    x++;
                }
                y++;
            }

        }

        [Clarion.ClassTypeAttribute((Clarion.EClassType)1)]
        [Clarion.ClaGroupSizeAttribute(4)]
        [Clarion.ClaGroupOffsetAttribute(0)]
        [Clarion.NotTypeOnlyAttribute]
        private partial class __CLA_pq__CLA_ID_102 : Clarion.CQueue, Clarion.IClaClass, System.Collections.Generic.IEnumerable<ImportPhdTpsBaseCl.__CLA_pq__CLA_ID_102.__CLA_QGrp_pq>, System.Collections.IEnumerable
        {
            /// <summary>
            /// Field-name table for the queue itself; its static constructor leaves it empty, and
            /// the record type below has its own table.
            /// </summary>
            public static string[] __CLA____FldNames;
            public static System.Collections.Hashtable __CLA____FldExtNames;

            [Clarion.ClassTypeAttribute((Clarion.EClassType)0)]
            [Clarion.ClaGroupSizeAttribute(4)]
            [Clarion.ClaGroupOffsetAttribute(0)]
            public partial class __CLA_QGrp_pq : Clarion.CGroup, Clarion.IClaClass, Clarion.IQRecord
            {
                /// <summary>
                /// Field-name table for the record; it holds only "prodid".
                /// </summary>
                public static string[] __CLA____FldNames;
                public static System.Collections.Hashtable __CLA____FldExtNames;

                /// <summary>
                /// The record's only field, a 4-byte int, which matches the group size of 4.
                /// </summary>
                [Clarion.ClaOffsetAttribute(1)]
                [Clarion.ClaGroupOffsetAttribute(0)]
                public int prodid;

                public static System.Collections.Hashtable __CLA____FldExtNamesID;
                private int __CLA___AuxKey;
                /// <summary>
                /// Fills the name table once per type and creates empty external-name tables.
                /// </summary>
                static __CLA_QGrp_pq()
                {
                    __CLA____FldNames = new string[]
        {
            "prodid"};
                    __CLA____FldExtNames = new System.Collections.Hashtable();
                    __CLA____FldExtNamesID = new System.Collections.Hashtable();
                }

                /// <summary>
                /// Each constructor runs __CLA___ClaInit, so prodid starts at 0 however the group
                /// is built.
                /// </summary>
                public __CLA_QGrp_pq(string pre) : 
                        base(pre)
                {
                    this.__CLA___ClaInit();
                }

                public __CLA_QGrp_pq(string pre, ref uint offset, int sz) : 
                        base(pre, ref offset, sz)
                {
                    this.__CLA___ClaInit();
                }

                public __CLA_QGrp_pq()
                {
                    this.__CLA___ClaInit();
                }

                /// <summary>
                /// Zeroes prodid and moves a local copy of the offset forward by the field's 4
                /// bytes.
                /// </summary>
                private void __CLA___ClaInit()
                {
                    uint m_Offset = m_offset;
                    prodid = 0;
                    RTLSupport.ModOffset(ref m_Offset, 4);

                }

                /// <summary>
                /// The base clone is cast back to the record type; prodid needs no extra copying
                /// here.
                /// </summary>
                public override Clarion.CGroup __CLA____Clone()
                {
                    ImportPhdTpsBaseCl.__CLA_pq__CLA_ID_102.__CLA_QGrp_pq result = (ImportPhdTpsBaseCl.__CLA_pq__CLA_ID_102.__CLA_QGrp_pq)base.__CLA____Clone();

                    return result;
                }

                /// <summary>
                /// Copies the base group state first, then prodid from the source, which must be a
                /// __CLA_QGrp_pq or the cast throws.
                /// </summary>
                public override void ___CLA_CopyFrom(object grpFrom)
                {
                    ImportPhdTpsBaseCl.__CLA_pq__CLA_ID_102.__CLA_QGrp_pq from = (ImportPhdTpsBaseCl.__CLA_pq__CLA_ID_102.__CLA_QGrp_pq)grpFrom;

                    base.___CLA_CopyFrom(grpFrom);
                    prodid = from.prodid;


                }

                /// <summary>
                /// Writes prodid as an Int32 at the given buffer offset and returns the offset just
                /// past it, so calls can be chained; an offset of 8 returns 12.
                /// </summary>
                public int __CLA____Store(CGroupBuffer __buf, int __CLA___offset)
                {
                    __buf.SetSystem_Int32(prodid, __CLA___offset);
                    __CLA___offset += 4;
                    return __CLA___offset;
                }

                /// <summary>
                /// Reads prodid back from the same layout that __CLA____Store writes, then raises
                /// OnPropertyChanged so anything bound to the record sees the new value.
                /// </summary>
                public int __CLA____Retrieve(CGroupBuffer __buf, int __CLA___offset)
                {
                    __buf.GetSystem_Int32(ref prodid, __CLA___offset);
                    __CLA___offset += 4;
                    this.OnPropertyChanged();
                    return __CLA___offset;
                }

                /// <summary>
                /// The record size is the 4 bytes of prodid.
                /// </summary>
                public override int __CLA___GetSize()
                {
                    int sz = 0;
                    sz += 4;

                    return sz;
                }
            }

            /// <summary>
            /// Creates the record buffer that queue operations read from and write to.
            /// </summary>
            public __CLA_pq__CLA_ID_102()
            {
                this.__CLA___ClaInit();
            }

            /// <summary>
            /// Typed view of m_rec, the buffer that GET fills and ADD or PUT take their values
            /// from.
            /// </summary>
            public ImportPhdTpsBaseCl.__CLA_pq__CLA_ID_102.__CLA_QGrp_pq __CLA_RECORD
            {
                get
                {
                    return (ImportPhdTpsBaseCl.__CLA_pq__CLA_ID_102.__CLA_QGrp_pq)this.m_rec;
                }
            }

            private void __CLA___ClaInit()
            {
                // The record is created with a null prefix.
                this.m_rec = new ImportPhdTpsBaseCl.__CLA_pq__CLA_ID_102.__CLA_QGrp_pq(null);
            }

            /// <summary>
            /// Copies the queue's base state, then copies the record buffer from the other queue's
            /// record.
            /// </summary>
            public override void __CLA_CopyFrom(object grpFrom)
            {

                ImportPhdTpsBaseCl.__CLA_pq__CLA_ID_102 from = (ImportPhdTpsBaseCl.__CLA_pq__CLA_ID_102)grpFrom;
                base.__CLA_CopyFrom(grpFrom);
                ((Clarion.IClaClass)this.m_rec).__CLA_CopyFrom(from.m_rec);
            }

            /// <summary>
            /// Property descriptors for data binding come from the runtime's generator for the
            /// given type.
            /// </summary>
            public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp)
            {

                return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
            }

            /// <summary>
            /// Wraps the untyped base enumerator so a foreach over the queue yields __CLA_QGrp_pq
            /// records.
            /// </summary>
            public virtual System.Collections.Generic.IEnumerator<ImportPhdTpsBaseCl.__CLA_pq__CLA_ID_102.__CLA_QGrp_pq> GetEnumerator()
            {

                return Clarion.RTLSupport.GetTypedEnumerator<ImportPhdTpsBaseCl.__CLA_pq__CLA_ID_102.__CLA_QGrp_pq>(base.GetEnumerator());
            }

            /// <summary>
            /// The queue itself declares no fields of its own, so its name table is empty.
            /// </summary>
            static __CLA_pq__CLA_ID_102()
            {
                __CLA____FldNames = new string[]
    {
    };
                __CLA____FldExtNames = new System.Collections.Hashtable();
            }
        }

        /// <summary>
        /// Returns 1 when longval and lopt share a set bit, otherwise 0; for example 6 and 2 give 6
        /// &amp; 2 = 2, which returns 1. Only a positive AND counts, so a match on the sign bit
        /// alone returns 0.
        /// </summary>
        private int IsLinked(int longval, int lopt)
        {
            int retval = 0;
            retval = 0;
            if ((longval & (lopt)) > 0)
            {
                retval = (1);
            }
            return retval;

        }
        /// <summary>
        /// Normalises the label (ConvertProdString for type PRODUCTS, FixString otherwise), then
        /// makes it unique across tables through UnLabQ, which stores upper-case labels with the
        /// table they came from. An unused label is added under typestr and returned. A label
        /// already held by the same table is reused as it is. A label held by another table gets
        /// "1" appended and is tried again. For example, if "GAS" belongs to WELLS and the type is
        /// PRODUCTS, "GAS1" is tried and, when free, added and returned. The returned label keeps
        /// its original case.
        /// </summary>
        public Clarion.ClaString CheckUnLabel(Clarion.ClaString inOldLabel, Clarion.ClaString inTypeStr)
        {
            // Local copy of the input string, so the caller's value is not changed.
            Clarion.ClaString oldlabel = new Clarion.ClaString((string)inOldLabel, false, default(Clarion.ClaString.EStringKind));
            string typestr = (string)inTypeStr;
            string NewLabel = string.Empty;
            bool Looking = false;
            string ShortLabel = string.Empty;

            if (RTLProcs.UPPER(RTLProcs.CLIP(typestr)) == "PRODUCTS")
            {
                NewLabel = RTLProcs.CLIP((string)ConvertProdString(oldlabel));
            }
            else
            {
                NewLabel = (string)FixString(oldlabel);
            }
            Looking = true;
            while (Looking == true)
            {
                // Queue keys are upper case, so the lookup and the ADD both use upper-case text
                // while NewLabel keeps its case.
                GlobalFileDefine.UnLabQ.__CLA_RECORD.Label.AssignString(RTLProcs.UPPER(NewLabel));
                RTLProcs.GET(GlobalFileDefine.UnLabQ, new int[] { 1 });
                if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()) == true)
                {
                    Looking = false;
                    GlobalFileDefine.UnLabQ.__CLA_RECORD.Label.AssignString(RTLProcs.UPPER(NewLabel));
                    GlobalFileDefine.UnLabQ.__CLA_RECORD.fromtab.AssignString(RTLProcs.UPPER(RTLProcs.CLIP(typestr)));
                    RTLProcs.ADD(GlobalFileDefine.UnLabQ);
                }
                else
                {
                    ShortLabel = (string)GlobalFileDefine.UnLabQ.__CLA_RECORD.Label + " : " + (string)GlobalFileDefine.UnLabQ.__CLA_RECORD.fromtab;

                    // Table names are compared clipped and upper case, so trailing spaces and case
                    // differences still count as the same table.
                    if (RTLSupport.StringEqual(RTLProcs.UPPER(RTLProcs.CLIP((string)GlobalFileDefine.UnLabQ.__CLA_RECORD.fromtab)), RTLProcs.UPPER(RTLProcs.CLIP(typestr))) == false)
                    {
                        NewLabel = RTLProcs.CLIP(NewLabel) + "1";
                    }
                    else
                    {
                        Looking = false;
                    }

                }
                // Once the label is longer than 58 characters the search stops and returns that
                // label, even if it still collides.
                if (RTLProcs.LEN(NewLabel) > 58)
                {
                    Looking = false;
                }
            }
            return new Clarion.ClaString(NewLabel, default(Clarion.ClaString.EStringKind));

        }

        /// <summary>
        /// Makes a product label unique against ProductNameQ, searched on upper-case ShowDescr, and
        /// against the Corp.UniqueLabel table. A queue hit with the same ptype is accepted as it
        /// is. If the label is not in the queue, "1" is appended for as long as Corp.UniqueLabel
        /// already counts it; for example "OIL" taken gives "OIL1", which is returned if free. A
        /// hit with a different ptype appends "1" and resolves the new label recursively.
        /// </summary>
        public Clarion.ClaString CheckUnProdLabel(Clarion.ClaString inOldLabel, int ptype)
        {
            string oldlabel = (string)inOldLabel;
            string NewLabel = string.Empty;
            bool Looking = false;
            string cmdstr = string.Empty;
            int unrecords = 0;
            NewLabel = RTLProcs.CLIP(oldlabel);

            Looking = true;
            while (Looking == true)
            {
                GlobalFileDefine.ProductNameQ.__CLA_RECORD.ShowDescr.AssignString(RTLProcs.UPPER(RTLProcs.CLIP(NewLabel)));
                RTLProcs.GET(GlobalFileDefine.ProductNameQ, new int[] { 2 });
                if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()) == false)
                {
                    if (GlobalFileDefine.ProductNameQ.__CLA_RECORD.ProdType == ptype)
                    {
                        Looking = false;
                    }
                    else
                    {
                        NewLabel = RTLProcs.CLIP(NewLabel) + "1";
                        // The recursive call runs the full check on the extended label; the table
                        // check after it can add one more "1" and recurse again before the loop
                        // ends.
                        NewLabel = (string)CheckUnProdLabel(new Clarion.ClaString(NewLabel, default(Clarion.ClaString.EStringKind)), ptype);
                        cmdstr = "select count(*) from Corp.UniqueLabel where UniqueLabel = @label";
                        // QuerySingleValueParam returns -1 when it cannot run, and -1 is treated
                        // the same as a free label.
                        unrecords = QuerySingleValueParam(cmdstr, "@label", RTLProcs.CLIP(NewLabel));
                        if (unrecords > 0)
                        {
                            NewLabel = RTLProcs.CLIP(NewLabel) + "1";
                            NewLabel = (string)CheckUnProdLabel(new Clarion.ClaString(NewLabel, default(Clarion.ClaString.EStringKind)), ptype);
                        }
                        Looking = false;
                    }

                }
                else
                {
                    // The label is not in the product queue, so only the database table decides
                    // whether it is taken.
                    cmdstr = "select count(*) from Corp.UniqueLabel where UniqueLabel = @label";
                    unrecords = QuerySingleValueParam(cmdstr, "@label", RTLProcs.CLIP(NewLabel));
                    if (unrecords > 0)
                    {
                        NewLabel = RTLProcs.CLIP(NewLabel) + "1";
                    }
                    else
                    {
                        Looking = false;
                    }
                }
                // The same 58-character cap as CheckUnLabel stops the loop even while the label is
                // still taken.
                if (RTLProcs.LEN(NewLabel) > 58)
                {
                    Looking = false;
                }
            }
            return new Clarion.ClaString(NewLabel, default(Clarion.ClaString.EStringKind));

        }

        /// <summary>
        /// Returns the lowest CaseCaseId whose CaseGuid equals the clipped string, as read by
        /// QuerySingleValueParam, or -1 when the query cannot run or fails.
        /// </summary>
        public int CheckUIDExists(Clarion.ClaString inTempStr)
        {
            string TempStr = (string)inTempStr;
            int retval = 0;
            string cmdstr = string.Empty;
            cmdstr = "select min(tab.CaseCaseId) from Cases.Cases tab where tab.CaseGuid = @guid";
            retval = QuerySingleValueParam(cmdstr, "@guid", RTLProcs.CLIP(TempStr));
            return retval;
        }
        /// <summary>
        /// Works out a convention type for the current lsedata case and stores it when it changes.
        /// When the corp unit for MajUnit differs from the conversion unit for the case's
        /// MajorPhase, phase 1 picks type 1 for corp units 1 or 36, phase 2 picks type 1 for units
        /// 6 or 10, and other units in those phases pick type 2. For example, phase 2 with corp
        /// unit 6 and a conversion unit of 3 gives type 1. Other phases, or matching units, leave
        /// the type at 0 and nothing is written.
        /// </summary>
        public void CheckConvention(int lseid, int MajUnit)
        {
            string cmdstr = string.Empty;
            int rc = 0;
            int NVolCorp = 0;
            int CorpUnitid = 0;
            int ctypeid = 0;
            LogTimeCum(new Clarion.ClaString("CheckConvention", default(Clarion.ClaString.EStringKind)), true);
            CorpUnitid = GetCorpUnitId(MajUnit, true);
            ctypeid = 0;
            NVolCorp = GetConvUnit(GlobalFileDefine.lsedata.__CLA_RECORD.MajorPhase, true);
            if (CorpUnitid != NVolCorp)
            {
                if (GlobalFileDefine.lsedata.__CLA_RECORD.MajorPhase == 1)
                {
                    if (CorpUnitid == 1 || CorpUnitid == 36)
                    {
                        ctypeid = 1;
                    }
                    else
                    {
                        ctypeid = 2;
                    }
                }
                if (GlobalFileDefine.lsedata.__CLA_RECORD.MajorPhase == 2)
                {
                    if (CorpUnitid == 6 || CorpUnitid == 10)
                    {
                        ctypeid = 1;
                    }
                    else
                    {
                        ctypeid = 2;
                    }
                }
            }

            if (ctypeid != GlobalFileDefine.lsedata.__CLA_RECORD.ConvId && ctypeid > 0)
            {
                GlobalFileDefine.lsedata.__CLA_RECORD.ConvId = ctypeid;
                // PUT writes the changed ConvId back to the current lsedata entry, so the queue
                // agrees with the Cases.Cases update that follows.
                RTLProcs.PUT(GlobalFileDefine.lsedata);
                cmdstr = "update Cases.Cases set CorpConventionId = " + ctypeid.ToString() + " where CaseCaseId = " + GlobalFileDefine.lsedata.__CLA_RECORD.CaseCaseId.ToString();
                rc = NonQuery(cmdstr);
            }
            LogTimeCum(new Clarion.ClaString("CheckConvention", default(Clarion.ClaString.EStringKind)), false);

        }

        /// <summary>
        /// Makes sure CorpProdId has Corp.ConventionUnit rows by copying the unit settings of
        /// CopyProdId. With a positive caseid, both the existence check and the copy are limited to
        /// that case's convention; otherwise the copy takes CopyProdId's rows from every
        /// convention.
        /// </summary>
        public void CheckCorpConvUnit(int CorpProdId, int CopyProdId, int caseid)
        {
            string cmdstr = string.Empty;
            int retval = 0;

            try
            {
                cmdstr = "select min(ccu2.CorpConventionUnitId) from Corp.ConventionUnit ccu2 inner join Cases.Cases cc on cc.CorpConventionId = ccu2.CorpConventionId where ccu2.CorpProductId = " + CorpProdId.ToString() + " and cc.CaseCaseId = " + caseid.ToString();
                retval = QuerySingleValue(cmdstr);
                // Any result that is not above zero, including the -1 that QuerySingleValue
                // returns on failure, leads to the insert.
                if (retval <= 0)
                {
                    if (caseid > 0)
                    {
                        cmdstr = "insert into Corp.ConventionUnit (CorpConventionId, CorpProductId, NUnitId, DUnitId, DisplayDecPlaces) select ccu2.CorpConventionId," + CorpProdId.ToString() + ", ccu2.NUnitId,ccu2.DUnitId,ccu2.DisplayDecPlaces from Corp.ConventionUnit ccu2 inner join Cases.Cases cc on cc.CorpConventionId = ccu2.CorpConventionId where ccu2.CorpProductId = " + CopyProdId.ToString() + " and cc.CaseCaseId = " + caseid.ToString();
                        retval = NonQuery(cmdstr);
                    }
                    else
                    {
                        cmdstr = "insert into Corp.ConventionUnit (CorpConventionId, CorpProductId, NUnitId, DUnitId, DisplayDecPlaces) select ccu2.CorpConventionId," + CorpProdId.ToString() + ", ccu2.NUnitId,ccu2.DUnitId,ccu2.DisplayDecPlaces from Corp.ConventionUnit ccu2 where ccu2.CorpProductId = " + CopyProdId.ToString();
                        retval = NonQuery(cmdstr);
                    }
                }
            }
            catch (System.Exception e)
            {
                LogError(GlobalFileDefine.lsedata.__CLA_RECORD.lse_id, new Clarion.ClaString("Error adding to CorpConvUnit prodid of : " + CorpProdId.ToString(), default(Clarion.ClaString.EStringKind)));
            }
        }

        /// <summary>
        /// Runs a text query and returns the first column of the first row as an int. It returns -1
        /// when CheckConnection fails or no row comes back, and also after an exception, which is
        /// logged to UserErrorQ with the query text. When connected, the reader is closed after the
        /// try block whether or not the query succeeded.
        /// </summary>
        public int QuerySingleValue(string qstr)
        {
            int retval = 0;
            retval = -1;
            if (CheckConnection() == true)
            {
                try
                {
                    iAdo.CmdText = qstr;
                    iAdo.CmdType = System.Data.CommandType.Text;
                    iAdo.clearParameters();
                    iAdo.ExecuteReader();
                    if (iAdo.Read())
                    {
                        retval = iAdo.GetInt32(0);
                    }

                }
                catch (System.Exception e)
                {
                    GlobalFileDefine.UserErrorQ.__CLA_RECORD.casecaseid = 0;
                    GlobalFileDefine.UserErrorQ.__CLA_RECORD.errstr.AssignString("Error in QuerySingleValue when trying: " + qstr + " GET ERROR: " + e.Message);
                    RTLProcs.ADD(GlobalFileDefine.UserErrorQ);
                }
                iAdo.CloseReader();
            }
            return retval;
        }

        /// <summary>
        /// Same contract as QuerySingleValue, but binds one string input parameter so the value is
        /// not put into the SQL text; errors are logged under the QuerySingleValue name.
        /// </summary>
        private int QuerySingleValueParam(string qstr, string pname, string pvalue)
        {
            int retval = 0;
            retval = -1;
            if (CheckConnection() == true)
            {
                try
                {
                    iAdo.CmdText = qstr;
                    iAdo.CmdType = System.Data.CommandType.Text;
                    iAdo.clearParameters();
                    iAdo.AddInputParameter<string>(pname, pvalue);
                    iAdo.ExecuteReader();
                    if (iAdo.Read())
                    {
                        retval = iAdo.GetInt32(0);
                    }

                }
                catch (System.Exception e)
                {
                    GlobalFileDefine.UserErrorQ.__CLA_RECORD.casecaseid = 0;
                    GlobalFileDefine.UserErrorQ.__CLA_RECORD.errstr.AssignString("Error in QuerySingleValue when trying: " + qstr + " GET ERROR: " + e.Message);
                    RTLProcs.ADD(GlobalFileDefine.UserErrorQ);
                }
                iAdo.CloseReader();
            }
            return retval;
        }

        /// <summary>
        /// Returns the first column of the first row as a string, or an empty string when there is
        /// no connection, no row, or an exception, which is logged to UserErrorQ.
        /// </summary>
        public Clarion.ClaString QuerySingleString(string qstr)
        {
            string retstr = string.Empty;
            string ttry = qstr;
            retstr = string.Empty;
            if (CheckConnection() == true)
            {
                try
                {
                    iAdo.CmdText = qstr;
                    iAdo.CmdType = System.Data.CommandType.Text;
                    iAdo.clearParameters();
                    iAdo.ExecuteReader();
                    if (iAdo.Read())
                    {
                        retstr = iAdo.GetString(0);
                    }

                }
                catch (System.Exception e)
                {
                    GlobalFileDefine.UserErrorQ.__CLA_RECORD.casecaseid = 0;
                    GlobalFileDefine.UserErrorQ.__CLA_RECORD.errstr.AssignString("Error in QuerySingleString when trying: " + ttry + " GET ERROR: " + e.Message);
                    RTLProcs.ADD(GlobalFileDefine.UserErrorQ);
                }
                iAdo.CloseReader();
            }
            return new Clarion.ClaString(retstr, default(Clarion.ClaString.EStringKind));
        }

        public int QueryWithIdOut(string qstr)
        {
            string qs2 = string.Empty;
            int retval = 0;
            qs2 = qstr + "; set @outAutoId = scope_identity(); if (@outAutoId is null) or (@outAutoId <= 0) begin set @outAutoId = -1; end";
            iAdo.clearParameters();
            iAdo.CmdText = qs2;
            iAdo.CmdType = System.Data.CommandType.Text;
            try
            {
                iAdo.AddOutputParameter<Int32>("@outAutoId");
                // The output parameter is the last one added, so its index is Count - 1.
                iAdo.ExecuteNonQueryOut(qs2, iAdo.CmdType, iAdo.Command.Parameters.Count - 1);
                // Reads the output value back from that same last parameter after execution.
                System.Data.IDataParameter myParm = (System.Data.IDataParameter)((System.Collections.IList)iAdo.Command.Parameters)[iAdo.Command.Parameters.Count - 1];
                retval = RTLSupport.CastObjectToInt(myParm.Value);
            }
            catch (System.Exception e)
            {
                if (TimerOn == true)
                {
                    LogError(GlobalFileDefine.lsedata.__CLA_RECORD.CaseCaseId, new Clarion.ClaString("Error in QueryWithIdOut: " + e.Message + " : " + qstr, default(Clarion.ClaString.EStringKind)));
                }
            }


            return retval;
        }

        /// <summary>
        /// Runs a statement through iAdo.ExecuteNonQuery and returns its result, or -1 when there
        /// is no connection or the statement throws. The error, with any inner exception message
        /// appended, is queued to UserErrorQ only when TimerOn is true.
        /// </summary>
        public int NonQuery(string qstr)
        {
            int retval = 0;
            retval = -1;
            if (CheckConnection() == true)
            {
                iAdo.clearParameters();
                try
                {
                    retval = iAdo.ExecuteNonQuery(qstr);
                }
                catch (System.Exception e)
                {
                    if (TimerOn == true)
                    {
                        GlobalFileDefine.UserErrorQ.__CLA_RECORD.casecaseid = 0;
                        GlobalFileDefine.UserErrorQ.__CLA_RECORD.errstr.AssignString("Error in NonQuery when trying: " + qstr + " GET ERROR: " + e.Message);
                        if (e.InnerException != null)
                        {
                            GlobalFileDefine.UserErrorQ.__CLA_RECORD.errstr.AssignString((string)GlobalFileDefine.UserErrorQ.__CLA_RECORD.errstr + " : inner = " + e.InnerException.Message);
                        }
                        RTLProcs.ADD(GlobalFileDefine.UserErrorQ);
                    }
                }
            }
            return retval;
        }

        /// <summary>
        /// Finds a Model.CashTemplate id by label under parent pid, where pid 0 means parent 8. If
        /// none is found, FiscalModels.UpsertFiscalModel is called with inMctId -1, empty notes and
        /// the FixStringSQL form of the label. A positive id from that call is returned; otherwise
        /// the lookup result (0 or below) is kept. The lookup binds the clipped input as given,
        /// while the insert uses the FixStringSQL text.
        /// </summary>
        public int GetFiscalModel(Clarion.ClaString inTempStr, int pid)
        {
            Clarion.ClaString TempStr = new Clarion.ClaString((string)inTempStr, false, default(Clarion.ClaString.EStringKind));
            int retval = 0;
            string InvLabel, Notess;
            string LastSQLError = string.Empty;
            string cmdstr = string.Empty;
            int modrecords = 0;
            int ParId = 0;
            retval = 0;
            ParId = pid;
            if (ParId == 0)
            {
                ParId = 8;
            }

            TempStr.AssignString(FixStringSQL(TempStr));
            cmdstr = "select min(mct.ModelCashTemplateId) from Model.CashTemplate mct where mct.Label = @label and mct.ParentId = " + ParId.ToString();
            modrecords = QuerySingleValueParam(cmdstr, "@label", RTLProcs.CLIP((string)inTempStr));
            retval = modrecords;
            if (modrecords <= 0)
            {
                InvLabel = (string)TempStr;
                Notess = "";
                iAdo.clearParameters();
                try
                {

                    iAdo.clearParameters();
                    iAdo.AddInputParameter<Int32>("inParentId", ParId);
                    iAdo.AddInputParameter<Int32>("inMctId", -1);
                    iAdo.AddInputParameter<string>("inLabel", InvLabel);
                    iAdo.AddInputParameter<string>("notes", Notess);
                    iAdo.AddOutputParameter<Int32>("outAutoId");
                    // Five parameters are added, so 4 is the zero-based index of outAutoId, the
                    // output that is read back.
                    modrecords = iAdo.ExecuteNonQueryOut("FiscalModels.UpsertFiscalModel", System.Data.CommandType.StoredProcedure, 4);
                    if (modrecords > 0)
                    {
                        retval = modrecords;
                    }
                }
                catch (System.Exception e)
                {
                    LastSQLError = e.Message;
                    LogError(0, new Clarion.ClaString("Error in GetFiscalModel : " + InvLabel + " with error: " + LastSQLError, default(Clarion.ClaString.EStringKind)));
                }
            }


            return retval;
        }

        /// <summary>
        /// Replaces the file at statuspath with a single line holding the percentage and records it
        /// in CurrentActivity. If the delete or write fails, CurrentActivity is cleared instead.
        /// </summary>
        private void writestatus(int perc)
        {
            try
            {
                GlobalFileDefine.CurrentActivity.AssignString("Last Percent Marker" + perc.ToString());
                if (File.Exists((string)statuspath))
                {
                    File.Delete((string)statuspath);
                }
                StreamWriter wr = new StreamWriter((string)statuspath);
                wr.WriteLine(perc.ToString());
                wr.Close();
                wr.Dispose();
            }
            catch (System.Exception e)
            {
                GlobalFileDefine.CurrentActivity.AssignString("");
            }

        }

        /// <summary>
        /// Queues a CaseUnitQ entry for the current lsedata case when pcode maps to a product and
        /// nunit maps to a corp unit other than 44 or 28. When the ProdType in the ProductNameQ
        /// buffer is 3 and dunit is not positive, cupid is zeroed so nothing is queued. DUnit is
        /// stored as the corp unit for dunit, cast to short.
        /// </summary>
        public void CheckProdInConv(int pcode, int nunit, int dunit)
        {
            int cupid = 0;
            int prodid = 0;
            cupid = GetCorpUnitId(nunit, false);
            prodid = GetCorpProdId(pcode);

            if (prodid > 0 && GlobalFileDefine.ProductNameQ.__CLA_RECORD.ProdType == 3)
            {
                if (dunit <= 0)
                {
                    cupid = 0;  //force no add
                }
            }
            GetCorpUnitId(dunit, false);

            if (prodid > 0 && cupid > 0 && cupid != 44 && cupid != 28)
            {
                GlobalFileDefine.CaseUnitQ.__CLA_RECORD.caseid = GlobalFileDefine.lsedata.__CLA_RECORD.CaseCaseId;
                GlobalFileDefine.CaseUnitQ.__CLA_RECORD.CorpProdId = prodid;
                GlobalFileDefine.CaseUnitQ.__CLA_RECORD.NUnit = (short)cupid;
                GlobalFileDefine.CaseUnitQ.__CLA_RECORD.DUnit = (short)GetCorpUnitId(dunit, false);
                GlobalFileDefine.CaseUnitQ.__CLA_RECORD.PCode = pcode;
                RTLProcs.ADD(GlobalFileDefine.CaseUnitQ);
            }
        }

        /// <summary>
        /// Makes sure the convention for ocid has a Corp.ConventionUnit row for the product. A new
        /// row is inserted with nunit, dunit and 3 display decimal places, and is also recorded in
        /// ConvUnitQ. The ConvQ buffer works as a one-entry cache: GET runs only when its Cvtid
        /// differs from ocid. A cleared buffer has Cvtid 0, so the next call with the same ocid
        /// searches again.
        /// </summary>
        public void CheckifProdinConvention(int ocid, int pcode, int nunit, int dunit)
        {
            int prodid = 0;
            string cmdstr = string.Empty;
            int cvrec = 0;
            if (GlobalFileDefine.ConvQ.__CLA_RECORD.Cvtid != ocid)
            {
                // Cvtid is a short, so ocid is cast down before the search.
                GlobalFileDefine.ConvQ.__CLA_RECORD.Cvtid = (short)ocid;
                RTLProcs.GET(GlobalFileDefine.ConvQ, new int[] { 1 });
                if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()) == true)
                {
                    RTLProcs.CLEAR(GlobalFileDefine.ConvQ.__CLA_RECORD);
                }
            }
            // If the GET failed, the record is cleared, so nothing is added.
            if (GlobalFileDefine.ConvQ.__CLA_RECORD.CorpConventionID > 0)
            {
                prodid = GetCorpProdId(pcode);
                if (prodid > 0)
                {
                    cmdstr = "select min(ccu.CorpConventionUnitId) from Corp.ConventionUnit ccu where ccu.CorpProductId = " + prodid.ToString() + " and ccu.CorpConventionId = " + GlobalFileDefine.ConvQ.__CLA_RECORD.CorpConventionID.ToString();
                    cvrec = QuerySingleValue(cmdstr);
                    if (cvrec <= 0)
                    {
                        cmdstr = "insert into Corp.ConventionUnit (CorpConventionId, CorpProductId, NUnitId, DUnitId, DisplayDecPlaces) values (" + GlobalFileDefine.ConvQ.__CLA_RECORD.CorpConventionID.ToString() + "," + prodid.ToString() + "," + nunit.ToString() + "," + dunit.ToString() + ",3)";
                        // The new row's id is returned into cvrec, but the ConvUnitQ entry below
                        // is built from the input values.
                        cvrec = QueryWithIdOut(cmdstr);
                        RTLProcs.CLEAR(GlobalFileDefine.ConvUnitQ.__CLA_RECORD);
                        GlobalFileDefine.ConvUnitQ.__CLA_RECORD.cvtid = ocid;
                        GlobalFileDefine.ConvUnitQ.__CLA_RECORD.convid = GlobalFileDefine.ConvQ.__CLA_RECORD.CorpConventionID;
                        GlobalFileDefine.ConvUnitQ.__CLA_RECORD.CorpProdId = prodid;
                        GlobalFileDefine.ConvUnitQ.__CLA_RECORD.DUnit = (short)dunit;
                        GlobalFileDefine.ConvUnitQ.__CLA_RECORD.NUnit = (short)nunit;
                        GlobalFileDefine.ConvUnitQ.__CLA_RECORD.PCode = pcode;
                        RTLProcs.ADD(GlobalFileDefine.ConvUnitQ);
                    }
                }
            }
        }

        /// <summary>
        /// When TimerOn is set, writes the table to a file named after tablename in the directory
        /// of OrigPath. The file has a header line of column names, then one line per row of
        /// ToString values, with every field followed by a comma. For example, columns A and B with
        /// a row of 1 and x give "A,B," then "1,x,". Otherwise it returns without writing.
        /// </summary>
        public void DatatabletoCSV(DataTable dt, string tablename)
        {
            string tfile = string.Empty;
            System.IO.StreamWriter sw;
            string linestr, tname;
            int col, maxx, row;
            maxx = 0;
            if (TimerOn == false)
            {
                return;
            }
            // The file name is built from the directory of OrigPath, not from the current
            // directory.
            tname = Path.GetDirectoryName((string)OrigPath) + "\\\\" + tablename + ".csv";
            try
            {
                sw = new StreamWriter(tname);
                linestr = "";

                maxx = dt.Columns.Count;
                for (col = 0; col <= maxx - 1; col++)
                {
                    linestr = linestr + dt.Columns[col].ColumnName + ",";
                }
                sw.WriteLine(linestr);
                for (row = 0; row <= dt.Rows.Count - 1; row++)
                {
                    linestr = "";
                    for (col = 0; col <= maxx - 1; col++)
                    {
                        linestr = linestr + dt.Rows[row].ItemArray[col].ToString() + ",";
                    }
                    sw.WriteLine(linestr);
                }
                // Closing the writer flushes the lines to disk; any exception from creating or
                // writing the file goes to LogError instead.
                sw.Close();
            }
            catch (System.Exception e)
            {
                if (TimerOn == true)
                {
                    LogError(new Clarion.ClaString("error dumping datatable to csv : " + e.Message, default(Clarion.ClaString.EStringKind)));
                }
            }
        }
    }

}
