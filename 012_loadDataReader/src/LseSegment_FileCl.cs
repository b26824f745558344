/*
 * Reads lease segment records from a file opened through the base table class and turns them into
 * rows of the in-memory LeaseDeckSegment table, updating several shared global queues along the
 * way. The constructor builds the file name from the caller's directory string and builds the
 * table schema. LoadLPLQ then opens the file, walks the records in Id key order, adds table rows,
 * records each row's lease, product id, type and sequence in LseProdLocalQ, and closes the file.
 * loadTable and LoadData look entries up in LseProdLocalQ by lease, product id and type to choose
 * a value's scale, and loadTable neither opens nor closes the file itself. Records of type 59
 * become no rows and update CashSwitchQ instead; types 15 and 16 also feed tax static variables
 * through TaxCheck and AddStatVar, and Import hands the table to the parent's import routine.
 */
using System;
using System.Data;
using Clarion;
using loadDataReader;
using PRIVARA.PhdSql.Framework.Dal;

namespace loadDataReader
{
    /// <summary>
    /// Containing the implementation of class LseSegment_FileCl
    /// </summary>
    public class LseSegment_FileCl : claTableClass
    {
        /// <summary>
        /// Parent import object, set in the constructor; supplies corporate product id lookups,
        /// lease data lookups and the final table import.
        /// </summary>
        [ClaOffset(1)]
        public ImportPhdTpsBaseCl par;
        /// <summary>
        /// Seven columns in the fixed order set by buildtable; every load method writes them by
        /// index 0 to 6, so the column order and those indexes must change together.
        /// </summary>
        [ClaOffset(42)]
        public DataTable LeaseDeckSegment;

        /// <summary>
        /// Passes the shared global file definition to the base class, so every instance reads and
        /// positions the same record buffer that the methods below use through
        /// GlobalLseSegment_FileCl.
        /// </summary>
        public LseSegment_FileCl(IPhdAdo iAdo, [ClaType(EClaType.String), ParamType(EParamType.Value)] ClaString __CLA_phdname__CLA_ID_128, ImportPhdTpsBaseCl mpar) : base(iAdo, GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File) { __CLA___ClaInit();
            ClaString phdname = new ClaString(__CLA_phdname__CLA_ID_128);
            // CLIP strips trailing spaces before the suffix is added, so a padded directory such
            // as "PHD   " gives the file name "PHD\!LSESEGMENT".
            f[PROP.Name] = RTLProcs.CLIP((string)phdname) + @"\!LSESEGMENT";
            par = mpar;
            // Creates the table here so it exists before any load method adds rows to it.
            buildtable();
        }

        /// <summary>
        /// Called first in the constructor and holds no steps.
        /// </summary>
        private void __CLA___ClaInit()
        {
        }

        [NonProcAttribute()]
        public void Import()
        {
            try
            {
                // Sends whatever rows the table holds at this moment in one call, so a load method
                // should have filled it first.
                par.iAdoImportTable("Import_LeaseDeckSegment", "dbo.import_LeaseDeckSegment", LeaseDeckSegment);

            }
            catch (Exception e)
            {
                // Only the message is carried on; the original exception type and stack trace are
                // not kept.
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// A second loading pass over the file that takes addtype from LseProdLocalQ and adds an
        /// extra row for a positive Value2, unlike LoadLPLQ; it expects the file to be open
        /// already.
        /// </summary>
        [NonProcAttribute()]
        public void loadTable()
        {
            int cnt = 0;
            DataRow row;

            // Group trackers start at 0, so a first record whose type, product id and lease id are
            // all 0 does not reset cnt, which is already 0.
            int lasttype = 0;
            int lastPcode = 0;
            int lastId = 0;
            int ptype = 0;
            ClaString errmsg = new ClaString(default(ClaString.EStringKind));
            int record = 0;
            // A nonzero result from set() means the file could not be positioned, and the method
            // returns without adding rows.
            if (set() != 0)
            {
                return;
            }
            record = 0;
            // Positions the file at the start of the Id key, so next() returns records in Id
            // order; the sequence count below only runs on across consecutive records of one
            // group.
            RTLProcs.SET(GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.Id, GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.Id);
            while (true)
            {

                // End of file or a read error ends the method; rows already added stay in the
                // table.
                if (next() != 0)
                {
                    errmsg.AssignString(record.ToString() + ":" + errmsg);
                    return;
                }
                record++;
                // Type 59 records change a cash switch entry instead of becoming a table row.
                if (GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Type == 59)
                {
                    GlobalFileDefine.__CLA_CVar_CashSwitchQ.__CLA_RECORD.lseId = GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Lse_Id;
                    GlobalFileDefine.__CLA_CVar_CashSwitchQ.__CLA_RECORD.ProductCode = GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.ProductCode;
                    // Looks up by lease id and product code; when no entry matches, nothing is
                    // added and the record is dropped.
                    RTLProcs.GET(GlobalFileDefine.__CLA_CVar_CashSwitchQ, 1, 2);
                    if (RTLProcs.ERRORCODE() == 0)
                    {
                        // A positive Value turns the switch on; zero or a negative Value turns it
                        // off.
                        if (GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Value > 0)
                        {
                            GlobalFileDefine.__CLA_CVar_CashSwitchQ.__CLA_RECORD.SwitchOn = true;
                        }
                        else
                        {
                            GlobalFileDefine.__CLA_CVar_CashSwitchQ.__CLA_RECORD.SwitchOn = false;
                        }
                        if (GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.CarriedInt != 0)
                        {
                            // CLEAR empties the buffer so fields not assigned below carry no
                            // values from an earlier lookup into the three-key GET.
                            RTLProcs.CLEAR(GlobalFileDefine.__CLA_CVar_CashCustIntQ.__GetRecord());
                            GlobalFileDefine.__CLA_CVar_CashCustIntQ.__CLA_RECORD.LseId = GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Lse_Id;
                            GlobalFileDefine.__CLA_CVar_CashCustIntQ.__CLA_RECORD.grpid = GlobalFileDefine.Glo__CLN__GroupId;
                            RTLProcs.GET(GlobalFileDefine.__CLA_CVar_CashCustIntQ, 1, 2, 3);
                            if (RTLProcs.ERRORCODE() == 0)
                            {
                                // Only a found custom interest entry changes Interest and
                                // CustomInt; on a miss the switch entry keeps its earlier values
                                // for both.
                                GlobalFileDefine.__CLA_CVar_CashSwitchQ.__CLA_RECORD.Interest = (double)GlobalFileDefine.__CLA_CVar_CashCustIntQ.__CLA_RECORD.CustInt;
                                GlobalFileDefine.__CLA_CVar_CashSwitchQ.__CLA_RECORD.CustomInt = true;
                            }
                        }
                        // Writes the changed switch entry back into its queue position.
                        RTLProcs.PUT(GlobalFileDefine.__CLA_CVar_CashSwitchQ);
                    }
                }
                else
                {
                    // Maps the record's product code and type to a corporate product id, which
                    // becomes column 1 of the row.
                    ptype = GetSpecialProduct(GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.ProductCode, GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Type);
                    // A new group starts when the type, the mapped product id or the lease
                    // changes, and its sequence restarts at 1. Example: two type 12 records for
                    // lease 5 with product id 30 get sequences 1 and 2, and a following type 13
                    // record starts again at 1.
                    if (lasttype != GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Type || lastPcode != ptype || lastId != GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Lse_Id)
                    {
                        cnt = 0;
                        lasttype = GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Type;
                        lastPcode = ptype;
                        lastId = GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Lse_Id;
                    }

                    GlobalFileDefine.__CLA_CVar_LseProdLocalQ.__CLA_RECORD.LseId = GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Lse_Id;
                    GlobalFileDefine.__CLA_CVar_LseProdLocalQ.__CLA_RECORD.prodid = ptype;
                    GlobalFileDefine.__CLA_CVar_LseProdLocalQ.__CLA_RECORD.lpvtype = GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Type;
                    // Looks up by lease, product id and type to fetch this combination's addtype.
                    RTLProcs.GET(GlobalFileDefine.__CLA_CVar_LseProdLocalQ, 1, 2, 3);
                    if (RTLProcs.ERRORCODE() != 0)
                    {
                        // On a miss addtype is forced to 0, so a value left in the buffer by an
                        // earlier lookup cannot change this record's scale.
                        GlobalFileDefine.__CLA_CVar_LseProdLocalQ.__CLA_RECORD.addtype = 0;
                    }

                    cnt++;
                    row = LeaseDeckSegment.NewRow();
                    row[0] = GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Lse_Id;
                    row[1] = ptype;
                    // Packs product code and type into one number: ProductCode 7 and Type 12 give
                    // 7012. LoadData recovers 12 with modulus 1000, which holds only while Type
                    // stays between 0 and 999.
                    row[2] = GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.ProductCode * 1000 + GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Type;
                    row[3] = cnt;
                    row[4] = GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Length;
                    // Scales Value by type: with addtype 0, types 2 and 9 to 14 are divided by
                    // 100.
                    row[5] = GetSegValueByType(GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Value, GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Type, GlobalFileDefine.__CLA_CVar_LseProdLocalQ.__CLA_RECORD.addtype);
                    if (GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.CarriedInt != 0)
                    {
                        row[6] = 0;
                    }
                    else
                    {
                        row[6] = 0;
                    }
                    LeaseDeckSegment.Rows.Add(row);
                    // A positive Value2 adds a second row in the same group with the next sequence
                    // number, so one record can use two sequence numbers.
                    if (GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Value2 > 0)
                    {
                        cnt++;
                        row = LeaseDeckSegment.NewRow();
                        row[0] = GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Lse_Id;
                        row[1] = ptype;
                        row[2] = GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.ProductCode * 1000 + GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Type;
                        row[3] = cnt;
                        row[4] = GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Length;

                        // Value2 is always divided by 100 here, whatever the type or addtype: 250
                        // gives 2.5.
                        row[5] = (double)GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Value2 / 100;

                        if (GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.CarriedInt != 0)
                        {
                            row[6] = 0;
                        }
                        else
                        {
                            row[6] = 0;
                        }
                        LeaseDeckSegment.Rows.Add(row);
                    }
                }
            }
        }

        /// <summary>
        /// Each call creates a new table, so rows from an earlier load are dropped; the column
        /// names and types fix the layout that the index-based row writes depend on.
        /// </summary>
        [NonProcAttribute()]
        public void buildtable()
        {
            LeaseDeckSegment = new DataTable("LeaseDeckSegment");
            iAdo.buildTableSchema("Lse_Id", "int", ref LeaseDeckSegment);
            iAdo.buildTableSchema("CorpProductId", "int", ref LeaseDeckSegment);
            iAdo.buildTableSchema("oldtype", "int", ref LeaseDeckSegment);
            iAdo.buildTableSchema("Sequence", "int", ref LeaseDeckSegment);
            iAdo.buildTableSchema("Length", "int", ref LeaseDeckSegment);
            iAdo.buildTableSchema("SegmentValue", "float", ref LeaseDeckSegment);
            iAdo.buildTableSchema("CustomInterest", "float", ref LeaseDeckSegment);
        }

        /// <summary>
        /// Main loading pass: fills the table and rebuilds LseProdLocalQ from the file, which later
        /// lookups in loadTable and LoadData depend on.
        /// </summary>
        [NonProcAttribute()]
        public void LoadLPLQ()
        {
            int cnt = 0;
            DataRow row;

            int lasttype = 0;
            int lastPcode = 0;
            int lastId = 0;
            int ptype = 0;
            double segval = 0;
            // Empties the queue first, so entries from an earlier run are not mixed with this
            // run's entries.
            RTLProcs.FREE(GlobalFileDefine.__CLA_CVar_LseProdLocalQ);
            if (Open() != 0)
            {
                // Failing to open the file is fatal here, unlike a failed set(), which just
                // returns.
                throw new Exception(@"Unable to open file, LseSegment_FileCl.");
            }
            // A failed positioning leaves the table and queue without new entries.
            if (set() != 0)
            {
                return;
            }
            RTLProcs.SET(GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.Id, GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.Id);

            // The first record starts a new group unless its type, product code and lease id all
            // equal these values; cnt is 0 either way.
            lasttype = -9877;
            lastPcode = -98767;
            lastId = -9999;
            while (true)
            {
                if (next() != 0)
                {
                    break;
                }
                // Tax types first update tax static variables and then fall through to the row
                // logic below, so they also become rows.
                if (GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Type == 15 || GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Type == 16)
                {
                    TaxCheck();
                }
                // As in loadTable, type 59 records only change an existing cash switch entry.
                if (GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Type == 59)
                {
                    GlobalFileDefine.__CLA_CVar_CashSwitchQ.__CLA_RECORD.lseId = GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Lse_Id;
                    GlobalFileDefine.__CLA_CVar_CashSwitchQ.__CLA_RECORD.ProductCode = GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.ProductCode;
                    RTLProcs.GET(GlobalFileDefine.__CLA_CVar_CashSwitchQ, 1, 2);
                    if (RTLProcs.ERRORCODE() == 0)
                    {
                        if (GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Value > 0)
                        {
                            GlobalFileDefine.__CLA_CVar_CashSwitchQ.__CLA_RECORD.SwitchOn = true;
                        }
                        else
                        {
                            GlobalFileDefine.__CLA_CVar_CashSwitchQ.__CLA_RECORD.SwitchOn = false;
                        }
                        if (GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.CarriedInt != 0)
                        {
                            RTLProcs.CLEAR(GlobalFileDefine.__CLA_CVar_CashCustIntQ.__GetRecord());
                            GlobalFileDefine.__CLA_CVar_CashCustIntQ.__CLA_RECORD.LseId = GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Lse_Id;
                            GlobalFileDefine.__CLA_CVar_CashCustIntQ.__CLA_RECORD.grpid = GlobalFileDefine.Glo__CLN__GroupId;
                            RTLProcs.GET(GlobalFileDefine.__CLA_CVar_CashCustIntQ, 1, 2, 3);
                            if (RTLProcs.ERRORCODE() == 0)
                            {
                                GlobalFileDefine.__CLA_CVar_CashSwitchQ.__CLA_RECORD.Interest = (double)GlobalFileDefine.__CLA_CVar_CashCustIntQ.__CLA_RECORD.CustInt;
                                GlobalFileDefine.__CLA_CVar_CashSwitchQ.__CLA_RECORD.CustomInt = true;
                            }
                        }
                        RTLProcs.PUT(GlobalFileDefine.__CLA_CVar_CashSwitchQ);
                    }
                }
                else
                {
                    ptype = GetSpecialProduct(GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.ProductCode, GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Type);
                    // Groups here are keyed on the raw product code, not the mapped product id as
                    // in loadTable, so two product codes that map to the same id keep separate
                    // sequences.
                    if (lasttype != GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Type || lastPcode != GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.ProductCode || lastId != GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Lse_Id)
                    {
                        cnt = 0;
                        lasttype = GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Type;
                        lastPcode = GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.ProductCode;
                        lastId = GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Lse_Id;
                    }

                    // addtype is always 0 here, so types 2 and 9 to 14 are always divided by 100
                    // in this pass.
                    segval = GetSegValueByType(GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Value, GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Type, 0);

                    // A record whose scaled value is 0 and whose Length is 0 or below is skipped:
                    // it takes no sequence number, adds no row and adds no queue entry. Value 0
                    // with Length 12 is still kept.
                    if (segval == 0 && GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Length <= 0) continue;

                    cnt++;
                    row = LeaseDeckSegment.NewRow();
                    row[0] = GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Lse_Id;
                    row[1] = ptype;
                    row[2] = GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.ProductCode * 1000 + GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Type;
                    row[3] = cnt;
                    row[4] = GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Length;
                    row[5] = segval;
                    if (GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.CarriedInt != 0)
                    {
                        row[6] = 0;
                    }
                    else
                    {
                        row[6] = 0;
                    }

                    LeaseDeckSegment.Rows.Add(row);
                    if (GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Type != 59)
                    {
                        // Records this row's lease, product id, type and sequence in the queue,
                        // with addtype 0, for the later lookups in loadTable and LoadData.
                        GlobalFileDefine.__CLA_CVar_LseProdLocalQ.__CLA_RECORD.LseId = GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Lse_Id;
                        GlobalFileDefine.__CLA_CVar_LseProdLocalQ.__CLA_RECORD.prodid = ptype;
                        GlobalFileDefine.__CLA_CVar_LseProdLocalQ.__CLA_RECORD.lpvtype = GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Type;
                        GlobalFileDefine.__CLA_CVar_LseProdLocalQ.__CLA_RECORD.seq = cnt;
                        GlobalFileDefine.__CLA_CVar_LseProdLocalQ.__CLA_RECORD.addtype = 0;
                        // ADD appends a new entry each time; it does not replace an entry with the
                        // same lease, product id and type.
                        RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_LseProdLocalQ);
                    }
                }
            }
            // Reached only after next() ends the loop.
            close();
        }

        /// <summary>
        /// Post-pass over the filled table: only rows whose type, taken from the packed column 2,
        /// is 2 or 9 to 14 are checked; all other rows are skipped by continue. Example: a row with
        /// oldtype 7012 has type 12, and if its queue entry has addtype 1, a value of 0.35 becomes
        /// 35.
        /// </summary>
        [NonProcAttribute()]
        public void LoadData()
        {
            int dtype = 0;
            DataRow row;
            ClaString errmsg = new ClaString(default(ClaString.EStringKind));

            foreach (DataRow row_loopVar in LeaseDeckSegment.Rows)
            {
                row = row_loopVar;
                // Modulus 1000 undoes the ProductCode * 1000 + Type packing and leaves only the
                // type.
                dtype = RTLSupport.CastObjectToInt(RTLSupport.ClaOperators.ClaModulus(row[2], 1000));
                switch (dtype)
                {
                    case 2:
                        errmsg.AssignString("dtype = " + dtype);
                        break;
                    case 9:
                        errmsg.AssignString("dtype = " + dtype);
                        break;
                    case 10:
                        errmsg.AssignString("dtype = " + dtype);
                        break;
                    case 11:
                        errmsg.AssignString("dtype = " + dtype);
                        break;
                    case 12:
                        errmsg.AssignString("dtype = " + dtype);
                        break;
                    case 13:
                        errmsg.AssignString("dtype = " + dtype);
                        break;
                    case 14:
                        errmsg.AssignString("dtype = " + dtype);
                        break;
                    default:
                        continue;
                }

                GlobalFileDefine.__CLA_CVar_LseProdLocalQ.__CLA_RECORD.LseId = RTLSupport.CastObjectToInt(row[0]);
                GlobalFileDefine.__CLA_CVar_LseProdLocalQ.__CLA_RECORD.prodid = RTLSupport.CastObjectToInt(row[1]);
                GlobalFileDefine.__CLA_CVar_LseProdLocalQ.__CLA_RECORD.lpvtype = dtype;
                // Looks up by lease, product id and type; on a miss the row's value is left as it
                // is.
                RTLProcs.GET(GlobalFileDefine.__CLA_CVar_LseProdLocalQ, 1, 2, 3);
                if (RTLProcs.ERRORCODE() == 0)
                {
                    if (GlobalFileDefine.__CLA_CVar_LseProdLocalQ.__CLA_RECORD.addtype > 0)
                    {
                        // Multiplying by 100 reverses the division by 100 that GetSegValueByType
                        // applies to these types when addtype is 0.
                        row[5] = RTLSupport.ClaOperators.ClaMultiply(row[5], 100);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the stored value scaled by type: types 2 and 9 to 14 are divided by 100 unless
        /// addtype is positive, type 17 is always divided by 100, and every other type, listed or
        /// not, returns val unchanged. Example: type 11 with val 1250 and addtype 0 gives 12.5;
        /// with addtype 1 it gives 1250.
        /// </summary>
        [NonProcAttribute()]
        public double GetSegValueByType(double val, int Oldtype, int addtype)
        {
            double returnvalue = 0;
            returnvalue = val;
            switch (Oldtype)
            {
                case 1:
                    returnvalue = val;
                    break;
                case 2:
                    if (addtype > 0)
                    {
                        returnvalue = val;
                    }
                    else
                    {
                        returnvalue = val / 100;
                    }
                    break;
                case 9:
                    if (addtype > 0)
                    {
                        returnvalue = val;
                    }
                    else
                    {
                        returnvalue = val / 100;
                    }
                    break;
                case 10:
                    if (addtype > 0)
                    {
                        returnvalue = val;
                    }
                    else
                    {
                        returnvalue = val / 100;
                    }
                    break;
                case 11:
                    if (addtype > 0)
                    {
                        returnvalue = val;
                    }
                    else
                    {
                        returnvalue = val / 100;
                    }
                    break;
                case 12:
                    if (addtype > 0)
                    {
                        returnvalue = val;
                    }
                    else
                    {
                        returnvalue = val / 100;
                    }
                    break;
                case 13:
                    if (addtype > 0)
                    {
                        returnvalue = val;
                    }
                    else
                    {
                        returnvalue = val / 100;
                    }
                    break;
                case 14:
                    if (addtype > 0)
                    {
                        returnvalue = val;
                    }
                    else
                    {
                        returnvalue = val / 100;
                    }
                    break;
                case 3:
                    returnvalue = val;
                    break;
                case 4:
                    returnvalue = val;
                    break;
                case 5:
                    returnvalue = val;
                    break;
                case 6:
                    returnvalue = val;
                    break;
                case 7:
                    returnvalue = val;
                    break;
                case 8:
                    returnvalue = val;
                    break;
                case 15:
                    returnvalue = val;
                    break;
                case 16:
                    returnvalue = val;
                    break;
                case 17:
                    returnvalue = val / 100;
                    break;
            }
            return returnvalue;
        }

        /// <summary>
        /// Types 3 and 9 map to the Total_Wells product id and types 4 and 10 to the Case id,
        /// whatever the product code; for all other types the product code decides, as traced
        /// below.
        /// </summary>
        [NonProcAttribute()]
        public int GetSpecialProduct(int PCode, int mpvtype)
        {
            int ptype = 0;
            ptype = 0;
            switch (mpvtype)
            {
                case 3:
                    ptype = par.GetCorpProdIdFromName(new ClaString("Total_Wells"));
                    break;
                case 9:
                    ptype = par.GetCorpProdIdFromName(new ClaString("Total_Wells"));
                    break;
                case 4:
                    ptype = par.GetCorpProdIdFromName(new ClaString("Case"));
                    break;
                case 10:
                    ptype = par.GetCorpProdIdFromName(new ClaString("Case"));
                    break;
                default:
                    // Product codes of 40 or more are first checked in SchedExpQ; a found entry's
                    // wellbased flag picks Total_Wells or Case, and a miss falls back to the plain
                    // product code lookup.
                    if (PCode >= 40)
                    {
                        GlobalFileDefine.__CLA_CVar_SchedExpQ.__CLA_RECORD.pcode = PCode;
                        RTLProcs.GET(GlobalFileDefine.__CLA_CVar_SchedExpQ, new int[] { 1 });
                        if (RTLProcs.ERRORCODE() != 0)
                        {
                            ptype = par.GetCorpProdId(PCode);
                        }
                        else
                        {
                            if (GlobalFileDefine.__CLA_CVar_SchedExpQ.__CLA_RECORD.wellbased)
                            {
                                ptype = par.GetCorpProdIdFromName(new ClaString("Total_Wells"));
                            }
                            else
                            {
                                ptype = par.GetCorpProdIdFromName(new ClaString("Case"));
                            }
                        }
                    }
                    // Codes below 40, and any lookup above that gave 0 or less, fall back to the
                    // plain product code lookup; after a SchedExpQ miss that lookup can run a
                    // second time.
                    if (ptype <= 0)
                    {
                        ptype = par.GetCorpProdId(PCode);
                    }
                    break;
            }
            return ptype;
        }

        /// <summary>
        /// Works on the record now in the shared buffer, so it must be called before next() moves
        /// the file on. It builds labels from a tax level, a product name and a kind, such as
        /// "StateTaxOilDollarRate" for a type 15 record whose product name is Oil, and passes the
        /// record's values to AddStatVar.
        /// </summary>
        [NonProcAttribute()]
        public void TaxCheck()
        {
            ClaString lbl = new ClaString(default(ClaString.EStringKind));
            ClaString DollarLbl = new ClaString(default(ClaString.EStringKind));
            ClaString StateLbl = new ClaString(default(ClaString.EStringKind));
            ClaString TaxType = new ClaString(default(ClaString.EStringKind));
            ClaString ProdName = new ClaString(default(ClaString.EStringKind));
            // Nothing to record when neither the dollar rate in Value nor the percent in Value2 is
            // positive.
            if (GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Value <= 0 && GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Value2 <= 0)
            {
                return;
            }
            // Only a false result lets the method go on to read CaseCaseId from the lsedata
            // record.
            if (par.GetLseData(GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Lse_Id))
            {
                return;
            }
            // Makes sure the case has a TaxStatVarQ entry before any label is matched, adding an
            // empty one on a miss.
            GlobalFileDefine.__CLA_CVar_TaxStatVarQ.__CLA_RECORD.caseid = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId;
            RTLProcs.GET(GlobalFileDefine.__CLA_CVar_TaxStatVarQ, new int[] { 1 });
            if (RTLProcs.ERRORCODE() != 0)
            {
                RTLProcs.CLEAR(GlobalFileDefine.__CLA_CVar_TaxStatVarQ.__GetRecord());
                GlobalFileDefine.__CLA_CVar_TaxStatVarQ.__CLA_RECORD.caseid = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId;
                RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_TaxStatVarQ);
            }
            // Product code 5 gets the fixed name "Combined"; every other code needs a ProductNameQ
            // entry, and a miss ends the method with no labels added.
            if (GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.ProductCode == 5)
            {
                ProdName.AssignString("Combined");
            }
            else
            {
                GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.Pcode = GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.ProductCode;
                RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ProductNameQ, new int[] { 1 });
                if (RTLProcs.ERRORCODE() != 0)
                {
                    return;
                }
                ProdName.AssignString(RTLProcs.CLIP((string)GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.OrigName));
            }

            // Type 15 gives the state label and type 16, the only other type routed here, gives
            // the local label.
            if (GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Type == 15)
            {
                StateLbl.AssignString("StateTax");
            }
            else
            {
                StateLbl.AssignString("LocalTax");
            }
            if (GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Value > 0)
            {
                DollarLbl.AssignString((string)StateLbl + (string)ProdName + "DollarRate");
                AddStatVar(DollarLbl, GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Value, 78);
            }
            if (GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Value2 > 0)
            {
                lbl.AssignString((string)StateLbl + (string)ProdName + "Percent");
                AddStatVar(lbl, GlobalLseSegment_FileCl.__CLA_CVar_LseSegment_File.__CLA_CVar_Record.Value2, 78);
            }
        }

        /// <summary>
        /// Finds the static variable whose label is the upper-cased, clipped lbl, and stores val in
        /// that variable's slot of the current case's TaxStatVarQ entry. Example:
        /// "StateTaxOilPercent" is looked up as "STATETAXOILPERCENT".
        /// </summary>
        [NonProcAttribute()]
        public void AddStatVar([ParamType(EParamType.Value), ClaType(EClaType.String)] ClaString __CLA_lbl__CLA_ID_129, double val, int tempid)
        {
            ClaString lbl = new ClaString(__CLA_lbl__CLA_ID_129);
            GlobalFileDefine.__CLA_CVar_CorpStaticVariableQ.__CLA_RECORD.Label.AssignString(RTLProcs.UPPER(RTLProcs.CLIP((string)lbl)));
            RTLProcs.GET(GlobalFileDefine.__CLA_CVar_CorpStaticVariableQ, new int[] { 2 });
            // Only a found variable with an id from 1 to 10 is written; any other label or id is
            // ignored.
            if (RTLProcs.ERRORCODE() == 0 && GlobalFileDefine.__CLA_CVar_CorpStaticVariableQ.__CLA_RECORD.CorpStaticVariableId > 0 && GlobalFileDefine.__CLA_CVar_CorpStaticVariableQ.__CLA_RECORD.CorpStaticVariableId <= 10)
            {
                GlobalFileDefine.__CLA_CVar_TaxStatVarQ.__CLA_RECORD.caseid = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId;
                RTLProcs.GET(GlobalFileDefine.__CLA_CVar_TaxStatVarQ, new int[] { 1 });
                // With no entry for the case, a cleared one is built with only this slot set; an
                // existing entry keeps its other slots and is updated in place.
                if (RTLProcs.ERRORCODE() != 0)
                {
                    RTLProcs.CLEAR(GlobalFileDefine.__CLA_CVar_TaxStatVarQ.__GetRecord());
                    GlobalFileDefine.__CLA_CVar_TaxStatVarQ.__CLA_RECORD.caseid = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId;
                    GlobalFileDefine.__CLA_CVar_TaxStatVarQ.__CLA_RECORD.local = true;
                    GlobalFileDefine.__CLA_CVar_TaxStatVarQ.__CLA_RECORD.val[GlobalFileDefine.__CLA_CVar_CorpStaticVariableQ.__CLA_RECORD.CorpStaticVariableId] = val;
                    RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_TaxStatVarQ);
                }
                else
                {
                    GlobalFileDefine.__CLA_CVar_TaxStatVarQ.__CLA_RECORD.local = true;
                    GlobalFileDefine.__CLA_CVar_TaxStatVarQ.__CLA_RECORD.val[GlobalFileDefine.__CLA_CVar_CorpStaticVariableQ.__CLA_RECORD.CorpStaticVariableId] = val;
                    RTLProcs.PUT(GlobalFileDefine.__CLA_CVar_TaxStatVarQ);
                }
            }
        }
    }
}
