/*
 * Holds the settings and working state for one import run into a SQL database, and prepares the
 * database session for that run. The constructor first resets the fields through __CLA___ClaInit.
 * It then records the paths and names, sets two process-wide values in GlobalFileDefine, and
 * creates the IPhdAdo object that runs every later statement. The other methods build two
 * in-memory DataTable layouts, create or drop a set of local temporary join tables, resolve the
 * scenario id by label, and refill global lookup queues. Each one drives iAdo by setting CmdText
 * and CmdType and then executing, so they share its command and reader state and must not run
 * interleaved.
 */
using System;
using System.Data;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Constants;
namespace loadDataReader
{
    using Clarion;
    using PRIVARA.PhdSql.Tables;
    
    
    public partial class ImportPhdTpsBaseCl
    {
        
        /// <summary>
        /// Data access object created by the constructor from connectStr. Every SQL statement in
        /// this class goes through it, so its CmdText, CmdType, parameters and open reader act as
        /// shared state between methods.
        /// </summary>
        [ClaOffsetAttribute(1)]
        public IPhdAdo iAdo;
        
        /// <summary>
        /// Connection settings passed to the constructor and used to create iAdo.
        /// </summary>
        [ClaOffsetAttribute(1)]
        public PhdSqlConnStrCl connectStr;
        
        /// <summary>
        /// Source file name given to the constructor. When it is blank after trailing spaces are
        /// clipped, the constructor switches GlobalFileDefine into models-file-only mode.
        /// </summary>
        [ClaOffsetAttribute(2)]
        [ClaTypeAttribute(EClaType.String)]
        [FieldValueType(EFieldValueType.Field)]
        public ClaString phdname;
        
        /// <summary>
        /// Scenario label that SetCorpScen looks up, or inserts when no match exists.
        /// </summary>
        [ClaOffsetAttribute(3)]
        private string ScenarioName;
        
        [ClaOffsetAttribute(4)]
        private string ProjectName;
        
        [ClaOffsetAttribute(5)]
        public int ProjectID;
        
        /// <summary>
        /// Scenario id resolved by SetCorpScen. It stays 0 from __CLA___ClaInit until that method
        /// runs.
        /// </summary>
        [ClaOffsetAttribute(6)]
        public int ScenID;
        
        [ClaOffsetAttribute(7)]
        [ClaTypeAttribute(EClaType.String)]
        [FieldValueType(EFieldValueType.Field)]
        public ClaString filenameonly;
        
        [ClaOffsetAttribute(8)]
        [ClaTypeAttribute(EClaType.String)]
        [FieldValueType(EFieldValueType.Field)]
        public ClaString DBName;
        
        [ClaOffsetAttribute(9)]
        [ClaTypeAttribute(EClaType.String)]
        [FieldValueType(EFieldValueType.Field)]
        public ClaString SrvName;
        
        [ClaOffsetAttribute(10)]
        [ClaTypeAttribute(EClaType.String)]
        [FieldValueType(EFieldValueType.Field)]
        public ClaString ImportTime;
        
        [ClaOffsetAttribute(11)]
        public bool TestOnly;
        
        /// <summary>
        /// Null until buildLDTable runs, which gives it six columns.
        /// </summary>
        [ClaOffsetAttribute(12)]
        public DataTable CorpLinkDate;
        
        /// <summary>
        /// Null until buildLDTable runs, which gives it fifteen int columns.
        /// </summary>
        [ClaOffsetAttribute(13)]
        public DataTable IncrementalProperties;
        
        [ClaOffsetAttribute(14)]
        [ClaTypeAttribute(EClaType.String)]
        [FieldValueType(EFieldValueType.Field)]
        public ClaString ModelPath;
        
        [ClaOffsetAttribute(15)]
        [ClaTypeAttribute(EClaType.String)]
        [FieldValueType(EFieldValueType.Field)]
        public ClaString OrigModPath;
        
        [ClaOffsetAttribute(16)]
        public DateTime StartTime;
        
        [ClaOffsetAttribute(17)]
        [ClaTypeAttribute(EClaType.String)]
        [FieldValueType(EFieldValueType.Field)]
        public ClaString OrigPath;
        
        [ClaOffsetAttribute(18)]
        [ClaTypeAttribute(EClaType.String)]
        [FieldValueType(EFieldValueType.Field)]
        public ClaString statuspath;
        
        [ClaOffsetAttribute(19)]
        public int ConvProcId;
        
        [ClaOffsetAttribute(20)]
        public int Count1;
        
        [ClaOffsetAttribute(21)]
        public int Count2;
        
        [ClaOffsetAttribute(22)]
        public int Count3;
        
        [ClaOffsetAttribute(23)]
        public int Count4;
        
        [ClaOffsetAttribute(24)]
        public bool LinkExistingTemplates;
        
        [ClaOffsetAttribute(25)]
        public bool LeaveTempTables;
        
        [ClaOffsetAttribute(26)]
        public bool PreQueries;
        
        [ClaOffsetAttribute(27)]
        [FieldValueType(EFieldValueType.Field)]
        public TimerQ __CLA_CVar_TimerQ;

        [ClaOffsetAttribute(31)]
        [FieldValueType(EFieldValueType.Field)]
        public TimeCumQ __CLA_CVar_TimeCumQ;
        
        [ClaOffsetAttribute(37)]
        public DateTime PrevTime;
        
        [ClaOffsetAttribute(38)]
        public int RowCount;
        
        [ClaOffsetAttribute(39)]
        public bool TimerOn;
        
        [ClaOffsetAttribute(40)]
        public bool SkipEco;
        
        static ImportPhdTpsBaseCl()
        {
        }
        
        /// <summary>
        /// The order of steps matters. ClaString fields must exist before AssignString is called on
        /// them, and iAdo must exist before any other method is used.
        /// </summary>
        public ImportPhdTpsBaseCl(PhdSqlConnStrCl connStr, string phdfilename, string modfilename, string Projname,
            string ScenName, string dname, string sname, string OrigPath, string OrigModPath)
        {
            // Allocates every ClaString and queue field and sets defaults. Without it, the
            // AssignString calls below would run against null fields.
            this.__CLA___ClaInit();
            // ModelsFileOnly lives in GlobalFileDefine and outlasts this instance, so it is reset
            // to false on every construction before the blank-name test can set it to true.
            GlobalFileDefine.ModelsFileOnly = false;
            // CLIP drops trailing spaces, so a name made only of spaces also counts as blank and
            // selects models-only mode.
            if (RTLSupport.StringEqual(RTLProcs.CLIP(phdfilename), ""))
            {
                GlobalFileDefine.ModelsFileOnly = true;
            }
            // Sets a process-wide value in GlobalFileDefine, not a field of this instance, so it
            // affects any other code that reads it.
            GlobalFileDefine.GlobMaxCaseCount = 30;
            this.connectStr = connStr;
            // Creates the data access object from the same connection settings kept in connectStr.
            // Every method below depends on it.
            this.iAdo = PRIVARA.PhdSql.CreateDal.phdSqlDalCl.CreatePhdSqlDal(connStr);
            this.phdname.AssignString(phdfilename);
            this.ModelPath.AssignString(modfilename);
            // Requests a substring of LEN-4 characters. With start 0 taken as the beginning,
            // "C:\m\deck.abc" (13 characters) would keep "C:\m\deck" (9 characters). An argument
            // shorter than four characters makes the requested length negative.
            this.OrigModPath.AssignString(RTLProcs.SUB(OrigModPath, 0, (RTLProcs.LEN(OrigModPath) - 4)));
            this.ScenarioName = ScenName;
            this.ProjectName = Projname;
            this.DBName.AssignString(dname);
            this.OrigPath.AssignString(OrigPath);
            this.SrvName.AssignString(sname);
            this.LinkExistingTemplates = true;
            this.ProjectName = Projname;
            this.Count1 = 0;
            this.Count2 = 0;
            this.Count3 = 0;
            this.Count4 = 0;
            // Takes the file-name component from the original path (component index 0 of
            // GetFilenameComponent), not from phdfilename or modfilename.
            this.filenameonly.AssignString(this.GetFilenameComponent(new ClaString(OrigPath), 0));
        }
        
        /// <summary>
        /// Default-initialises per-instance state. It does not touch iAdo, connectStr,
        /// ScenarioName, ProjectName, the DataTables or the DateTime fields, so those keep whatever
        /// value they had or are set elsewhere.
        /// </summary>
        private void __CLA___ClaInit()
        {
            this.phdname = new ClaString();
            this.ProjectID = 0;
            this.ScenID = 0;
            this.filenameonly = new ClaString();
            this.DBName = new ClaString();
            this.SrvName = new ClaString();
            this.ImportTime = new ClaString();
            this.TestOnly = false;
            this.ModelPath = new ClaString();
            this.OrigModPath = new ClaString();
            this.OrigPath = new ClaString();
            this.statuspath = new ClaString();
            this.ConvProcId = 0;
            this.Count1 = 0;
            this.Count2 = 0;
            this.Count3 = 0;
            this.Count4 = 0;
            this.LinkExistingTemplates = false;
            this.LeaveTempTables = false;
            this.PreQueries = false;
            // Fresh queue objects, so each instance starts with empty timing queues.
            this.__CLA_CVar_TimerQ = new TimerQ();
            this.__CLA_CVar_TimeCumQ = new TimeCumQ();
            this.RowCount = 0;
            this.TimerOn = false;
            this.SkipEco = false;
        }
        
        [NonProcAttribute()]
        public void buildLDTable()
        {
            this.CorpLinkDate = new DataTable("CorpLinkDate");
            this.IncrementalProperties = new DataTable("IncrementalProperties");
            // The table is passed by ref so buildTableSchema can add the column to this instance's
            // DataTable. The columns are added in the order listed.
            this.iAdo.buildTableSchema("LseId", "int", ref CorpLinkDate);
            this.iAdo.buildTableSchema("LinkType", "int", ref CorpLinkDate);
            this.iAdo.buildTableSchema("Offset", "int", ref CorpLinkDate);
            this.iAdo.buildTableSchema("CorpProductId", "int", ref CorpLinkDate);
            this.iAdo.buildTableSchema("LinkSegment", "int", ref CorpLinkDate);
            // CumVal is the only non-int column in either table.
            this.iAdo.buildTableSchema("CumVal", "float", ref CorpLinkDate);
            // From here on, every column belongs to IncrementalProperties and uses the int type.
            this.iAdo.buildTableSchema("GroupType", "int", ref IncrementalProperties);
            this.iAdo.buildTableSchema("CorpScenarioId", "int", ref IncrementalProperties);
            this.iAdo.buildTableSchema("CaseId", "int", ref IncrementalProperties);
            this.iAdo.buildTableSchema("FiscalModels", "int", ref IncrementalProperties);
            this.iAdo.buildTableSchema("DailyData", "int", ref IncrementalProperties);
            this.iAdo.buildTableSchema("Investments", "int", ref IncrementalProperties);
            this.iAdo.buildTableSchema("MonthlyHistory", "int", ref IncrementalProperties);
            this.iAdo.buildTableSchema("Ownership", "int", ref IncrementalProperties);
            this.iAdo.buildTableSchema("ProjectionsAll", "int", ref IncrementalProperties);
            this.iAdo.buildTableSchema("EcoOptions", "int", ref IncrementalProperties);
            this.iAdo.buildTableSchema("GeneralInfo", "int", ref IncrementalProperties);
            this.iAdo.buildTableSchema("TestData", "int", ref IncrementalProperties);
            this.iAdo.buildTableSchema("Revenue", "int", ref IncrementalProperties);
            this.iAdo.buildTableSchema("Expenses", "int", ref IncrementalProperties);
            this.iAdo.buildTableSchema("Shrinkage", "int", ref IncrementalProperties);
        }
        
        [NonProcAttribute()]
        private void CreateCaseJoinTable()
        {
            this.iAdo.CmdType = System.Data.CommandType.Text;
            // Runs as plain command text with no parameters. If a table with this name already
            // exists in the session, the CREATE fails and the error path below is taken.
            this.iAdo.CmdText = "create table #CaseJoin(Lse_Id int not null, CaseCaseId int not null, CurArcSeq int not null) ";
            try
            {
                iAdo.ExecuteNonQuery();
                // The primary key on Lse_Id allows only one row per Lse_Id, so inserting a
                // duplicate Lse_Id into #CaseJoin fails. The ALTER shares the try block, so it
                // runs only when the CREATE succeeded.
                iAdo.CmdText = "ALTER TABLE #CaseJoin ADD PRIMARY KEY (Lse_Id ASC)";
                iAdo.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // TransactionError is set on iAdo before rethrowing. The new Exception carries
                // only the original message, so callers see a plain Exception without the original
                // type or inner exception.
                iAdo.TransactionError = true;
                throw new System.Exception(ex.Message);
            }
            this.iAdo.CmdType = System.Data.CommandType.Text;
            this.iAdo.CmdText = "create table #impconvprod(caseid int not null,CorpProductId int not null, NUnitId int not null, DUnitId int not null)";
            try
            {
                iAdo.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                iAdo.TransactionError = true;
                throw new System.Exception(ex.Message);
            }
            this.iAdo.CmdType = System.Data.CommandType.Text;
            this.iAdo.CmdText = "create table #ProdJoin(CorpProductId int not null, Pcode int not null)";
            try
            {
                iAdo.ExecuteNonQuery();
                // The key on Pcode allows at most one CorpProductId per Pcode in #ProdJoin.
                iAdo.CmdText = "ALTER TABLE #ProdJoin ADD PRIMARY KEY (Pcode ASC)";
                iAdo.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                iAdo.TransactionError = true;
                throw new System.Exception(ex.Message);
            }
            this.iAdo.CmdType = System.Data.CommandType.Text;
            this.iAdo.CmdText = "create table #ForJoin(Lse_Id int not null, Pcode int not null, ArcSeq int not null, ModelProjectionId int not null)";
            try
            {
                iAdo.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                iAdo.TransactionError = true;
                throw new System.Exception(ex.Message);
            }
            this.iAdo.CmdType = System.Data.CommandType.Text;
            this.iAdo.CmdText = "create table #QualJoin(CorpQualifierId int not null, ArcSeq int not null)";
            try
            {
                iAdo.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                iAdo.TransactionError = true;
                throw new System.Exception(ex.Message);
            }
            this.iAdo.CmdType = System.Data.CommandType.Text;
            this.iAdo.CmdText = "create table #ScenJoin(CorpScenarioId int not null, ArcSeq int not null)";
            try
            {
                iAdo.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                iAdo.TransactionError = true;
                throw new System.Exception(ex.Message);
            }
            this.iAdo.CmdType = System.Data.CommandType.Text;
            this.iAdo.CmdText = "create table #IdCodeJoin(LblNum int not null, CorpIdCodeId int not null)";
            try
            {
                iAdo.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                iAdo.TransactionError = true;
                throw new System.Exception(ex.Message);
            }
            this.iAdo.CmdType = System.Data.CommandType.Text;
            this.iAdo.CmdText = "create table #ModJoin(oldtype int not null, mpvid int not null, ModelDeckId int not null)";
            try
            {
                iAdo.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                iAdo.TransactionError = true;
                throw new System.Exception(ex.Message);
            }
            this.iAdo.CmdType = System.Data.CommandType.Text;
            this.iAdo.CmdText = "create table #LpvJoin(oldtype int not null, Lse_Id int not null, CorpProductId int not null, Seq int not null, ModelDeckId int not null)";
            try
            {
                iAdo.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                iAdo.TransactionError = true;
                throw new System.Exception(ex.Message);
            }
            this.iAdo.CmdType = System.Data.CommandType.Text;
            this.iAdo.CmdText = "create table #MMDeck(Lse_Id int not null, CorpProductId int not null, CorpStreamId int not null, oldtype int not null, mpvid int not null, CurSeq int not null, CorpQual int not null)";
            try
            {
                iAdo.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                iAdo.TransactionError = true;
                throw new System.Exception(ex.Message);
            }
            this.iAdo.CmdType = System.Data.CommandType.Text;
            // Label, StartDate, BeginCum and IsPublished are the only nullable columns among these
            // temporary tables. Every other column is declared not null.
            this.iAdo.CmdText = "create table #MPtemp(Lse_Id int not null, Pcode int not null, ArcSeq int not null, Label [nchar](60) NULL, CumXProductId int not null, StartDate int NULL,BeginCum float NULL,IsPublished int NULL)";
            try
            {
                iAdo.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                iAdo.TransactionError = true;
                throw new System.Exception(ex.Message);
            }
            this.iAdo.CmdType = System.Data.CommandType.Text;
            this.iAdo.CmdText = "create table #GraphJoin(Lse_Id int not null, GraphOrder int not null, GraphId int not null)";
            try
            {
                iAdo.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                iAdo.TransactionError = true;
                throw new System.Exception(ex.Message);
            }
            this.iAdo.CmdType = System.Data.CommandType.Text;
            this.iAdo.CmdText = "create table #ProjJoin(CorpScenarioId int not null, ProjProjectId int not null, GroupId int not null)";
            try
            {
                iAdo.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                iAdo.TransactionError = true;
                throw new System.Exception(ex.Message);
            }

            // Created through the class's NonQuery helper rather than the inline try/catch pattern
            // above, so this method does not set TransactionError for it.
            this.NonQuery("create table #skipIt(dummy int);");

        }
        
        [NonProcAttribute()]
        private void DeleteCaseJoinTable()
        {
            // CmdType is set before each statement so each drop stands on its own, whatever
            // command iAdo ran last.
            this.iAdo.CmdType = System.Data.CommandType.Text;
            this.iAdo.CmdText = "drop table #impconvprod";
            try
            {
                iAdo.ExecuteNonQuery();
            }
            catch (Exception)
            {
                // Do nothing. Table may not exist
            }
            this.iAdo.CmdType = System.Data.CommandType.Text;
            this.iAdo.CmdText = "drop table #CaseJoin";
            try
            {
                iAdo.ExecuteNonQuery();
            }
            catch (Exception)
            {
                // Do nothing. Table may not exist
            }
            this.iAdo.CmdType = System.Data.CommandType.Text;
            this.iAdo.CmdText = "drop table #MMDeck";
            try
            {
                iAdo.ExecuteNonQuery();
            }
            catch (Exception)
            {
                // Do nothing. Table may not exist
            }
            this.iAdo.CmdType = System.Data.CommandType.Text;
            this.iAdo.CmdText = "drop table #MPtemp";
            try
            {
                iAdo.ExecuteNonQuery();
            }
            catch (Exception)
            {
                // Do nothing. Table may not exist
            }
            this.iAdo.CmdType = System.Data.CommandType.Text;
            this.iAdo.CmdText = "drop table #ProdJoin";
            try
            {
                iAdo.ExecuteNonQuery();
            }
            catch (Exception)
            {
                // Do nothing. Table may not exist
            }
            this.iAdo.CmdType = System.Data.CommandType.Text;
            this.iAdo.CmdText = "drop table #ForJoin";
            try
            {
                iAdo.ExecuteNonQuery();
            }
            catch (Exception)
            {
                // Do nothing. Table may not exist
            }
            this.iAdo.CmdType = System.Data.CommandType.Text;
            this.iAdo.CmdText = "drop table #QualJoin";
            try
            {
                iAdo.ExecuteNonQuery();
            }
            catch (Exception)
            {
                // Do nothing. Table may not exist
            }
            this.iAdo.CmdType = System.Data.CommandType.Text;
            this.iAdo.CmdText = "drop table #ScenJoin";
            try
            {
                iAdo.ExecuteNonQuery();
            }
            catch (Exception)
            {
                // Do nothing. Table may not exist
            }
            this.iAdo.CmdType = System.Data.CommandType.Text;
            this.iAdo.CmdText = "drop table #IdCodeJoin";
            try
            {
                iAdo.ExecuteNonQuery();
            }
            catch (Exception)
            {
                // Do nothing. Table may not exist
            }
            this.iAdo.CmdType = System.Data.CommandType.Text;
            this.iAdo.CmdText = "drop table #ModJoin";
            try
            {
                iAdo.ExecuteNonQuery();
            }
            catch (Exception)
            {
                // Do nothing. Table may not exist
            }
            this.iAdo.CmdType = System.Data.CommandType.Text;
            this.iAdo.CmdText = "drop table #LpvJoin";
            try
            {
                iAdo.ExecuteNonQuery();
            }
            catch (Exception)
            {
                // Do nothing. Table may not exist
            }
            this.iAdo.CmdType = System.Data.CommandType.Text;
            this.iAdo.CmdText = "drop table #GraphJoin";
            try
            {
                iAdo.ExecuteNonQuery();
            }
            catch (Exception)
            {
                // Do nothing. Table may not exist
            }
            this.iAdo.CmdType = System.Data.CommandType.Text;
            this.iAdo.CmdText = "drop table #ProjJoin";
            try
            {
                iAdo.ExecuteNonQuery();
            }
            catch (Exception)
            {
                // Do nothing. Table may not exist
            }
            try
            {
                iAdo.ExecuteNonQuery();
            }

            catch (Exception)
            {
                // Do nothing. Table may not exist
            }
        }
        
        [NonProcAttribute()]
        private void SetCorpScen()
        {
            CorpScenarioClass CorpScenarioClassInstance;
            CorpScenarioStruc csRecord;
            csRecord = new CorpScenarioStruc();
            CorpScenarioClassInstance = CorpScenarioClass.CorpScenarioClassInstance;
            csRecord = new CorpScenarioStruc();
            // The label is the only lookup key. Two scenarios with the same label resolve to
            // whichever comes first in WorkList.
            csRecord.Label = this.ScenarioName;
            csRecord.DoNotDelete = false;
            try
            {
                CorpScenarioClassInstance.getByLabel(csRecord);
                // A match whose id is 0 or negative counts as not found, so a new row is inserted
                // instead of using that match.
                if ((CorpScenarioClassInstance.WorkList.Count > 0) && (CorpScenarioClassInstance.WorkList[0].CorpScenarioId > 0))
                {
                    ScenID = CorpScenarioClassInstance.WorkList[0].CorpScenarioId;
                }
                else
                {
                    // Marks the record for insert before setById, which makes setById add a new
                    // scenario instead of updating one.
                    csRecord.Status = PRIVARA.Common.RecordStatus.Insert;
                    CorpScenarioClassInstance.setById(csRecord);
                    ScenID = CorpScenarioClassInstance.LastAutoInc;
                    // If LastAutoInc gives 0 or less after the insert, the id is read back from
                    // the record passed to setById.
                    if ((ScenID <= 0))
                    {
                        ScenID = csRecord.CorpScenarioId;
                    }
                }
            }
            catch (Exception ex)
            {
                // Rethrows with only the message, so the caller gets a plain Exception.
                throw new Exception(ex.Message);
            }
        }
        
        [NonProcAttribute()]
        private void SetProjScen()
        {
        }
        

        
        [NonProcAttribute()]
        private void LoadCorpDeckTypes()
        {
            int intValue = 0;
            var strval = new ClaString();
            // FREE empties the global queue first, so repeated calls replace its contents instead
            // of appending duplicates.
            RTLProcs.FREE(GlobalFileDefine.__CLA_CVar_CorpDeckQ);
            this.iAdo.CmdText = "select DeckTypeId, ModelDeckLabel from Model.DeckTypes";
            this.iAdo.CmdType = System.Data.CommandType.Text;
            this.iAdo.clearParameters();
            try
            {
                this.iAdo.ExecuteReader();
                while (this.iAdo.Read())
                {
                    intValue = this.iAdo.GetInt32(0);
                    // Each row is written into the queue's record buffer and then ADD appends that
                    // buffer as a new entry, so the buffer is reused for every row.
                    GlobalFileDefine.__CLA_CVar_CorpDeckQ.__CLA_RECORD.CorpDeckTypeId = intValue;
                    var strVal = this.iAdo.GetString(1);
                    // CLIP drops trailing spaces from the label before it is stored.
                    GlobalFileDefine.__CLA_CVar_CorpDeckQ.__CLA_RECORD.Label.AssignString(RTLProcs.CLIP(strVal));
                    RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_CorpDeckQ);
                }
            }
            catch (Exception)
            {
                this.LogError(new ClaString("Unable to load ModelDeckTypes."));
            }
            // Closed outside the try, so the reader is released whether the loop finished or an
            // error was logged.
            this.iAdo.CloseReader();
            RTLProcs.FREE(GlobalFileDefine.__CLA_CVar_CorpDeckSetQ);
            // Grouping by DeckTypeId makes min(DeckTypeId) equal the group's own id, so each row
            // pairs a deck type with its lowest sequence. Example: rows (3,5), (3,2), (4,7) give
            // (3,2) and (4,7).
            this.iAdo.CmdText = "select min(DeckTypeId),min(DeckSequence) from Corp.DeckSet group by DeckTypeId";
            this.iAdo.CmdType = System.Data.CommandType.Text;
            this.iAdo.clearParameters();
            try
            {
                this.iAdo.ExecuteReader();
                while (this.iAdo.Read())
                {
                    intValue = this.iAdo.GetInt32(0);
                    GlobalFileDefine.__CLA_CVar_CorpDeckSetQ.__CLA_RECORD.CorpDeckTypeId = intValue;
                    intValue = this.iAdo.GetInt32(1);
                    GlobalFileDefine.__CLA_CVar_CorpDeckSetQ.__CLA_RECORD.Sequence = intValue;
                    RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_CorpDeckSetQ);
                }
            }
            catch (Exception)
            {
                this.LogError(new ClaString("Unable to load Corp.DeckSet values."));
            }
            this.iAdo.CloseReader();
        }
        
        [NonProcAttribute()]
        public void LoadTaxStatVars(int tempid)
        {
            int tmp;
            double dval;
            var strval = new ClaString();
            RTLProcs.FREE(GlobalFileDefine.__CLA_CVar_TaxPubQ);
            // tempid is an int and is appended as text, so for 7 the query ends with
            // "ModelCashTemplateId = 7". The joins keep only rows that have a matching deck
            // segment and cash template.
            this.iAdo.CmdText = "SELECT mm.CorpStaticVariableId,mm.ModelCashTemplateId,mds.SegmentValue FROM Cases.MM_TemplateStatVar mm inner join Model.DeckSegment mds on mds.ModelDeckId = mm.ModelDeckId inner join Model.CashTemplate mct on mct.ModelCashTemplateId = mm.ModelCashTemplateId where mct.ModelCashTemplateId = " + tempid;
            this.iAdo.CmdType = System.Data.CommandType.Text;
            this.iAdo.clearParameters();
            try
            {
                this.iAdo.ExecuteReader();
                while (this.iAdo.Read())
                {
                    tmp = this.iAdo.GetInt32(0);
                    GlobalFileDefine.__CLA_CVar_TaxPubQ.__CLA_RECORD.statid = tmp;
                    tmp = this.iAdo.GetInt32(1);
                    GlobalFileDefine.__CLA_CVar_TaxPubQ.__CLA_RECORD.ModelCashTemplateId = tmp;
                    dval = this.iAdo.GetDouble(2);
                    GlobalFileDefine.__CLA_CVar_TaxPubQ.__CLA_RECORD.val = dval;
                    // ADD appends the filled record buffer as a new queue entry. An error partway
                    // through leaves the queue with only the rows read so far, and the error is
                    // logged.
                    RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_TaxPubQ);
                }
            }
            catch (Exception)
            {
                this.LogError(new ClaString("Unable to load TaxPubQ."));
            }
            this.iAdo.CloseReader();
        }
        
        [NonProcAttribute()]
        private void LoadCorpUnit()
        {
            CorpUnitClass cpUnitInstance;
            int i;
            var labelStr = new ClaString();
            RTLProcs.FREE(GlobalFileDefine.__CLA_CVar_CorpUnitQ);
            cpUnitInstance = CorpUnitClass.CorpUnitClassInstance;
            cpUnitInstance.getAll();
            // Walks WorkList by index from 0 to Count-1. An empty list adds nothing and leaves the
            // queue empty after the FREE.
            for (i = 0; (i <= (cpUnitInstance.WorkList.Count - 1)); i++)
            {
                GlobalFileDefine.__CLA_CVar_CorpUnitQ.__CLA_RECORD.CorpUnitId = cpUnitInstance.WorkList[i].CorpUnitId;
                // Labels are stored upper-cased with trailing spaces clipped, so code that
                // searches this queue by label has to compare against upper-case, clipped text.
                GlobalFileDefine.__CLA_CVar_CorpUnitQ.__CLA_RECORD.Label.AssignString(RTLProcs.UPPER(RTLProcs.CLIP(cpUnitInstance.WorkList[i].Label)));
                GlobalFileDefine.__CLA_CVar_CorpUnitQ.__CLA_RECORD.CorpBaseUnitId = cpUnitInstance.WorkList[i].CorpBaseUnitId;
                GlobalFileDefine.__CLA_CVar_CorpUnitQ.__CLA_RECORD.CorpConvertId = cpUnitInstance.WorkList[i].CorpConvertId;
                // Scale is converted to double to match the queue's scale field.
                GlobalFileDefine.__CLA_CVar_CorpUnitQ.__CLA_RECORD.scale = ((double)(cpUnitInstance.WorkList[i].Scale));
                RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_CorpUnitQ);
                labelStr.AssignString(cpUnitInstance.WorkList[i].Label);
            }
        }
    }
}
