/*
 * Copies one qualifier's data into another, or clears a qualifier, for the current scenario and
 * case through stored procedures, using a scratch table with a unique name. Each public operation
 * first builds a table definition under a fresh name, creates and registers that table, and has a
 * procedure add one row keyed by the current scenario and case. It then runs a copy or clear
 * procedure picked from the qualifier label, and finally drops the table. The `ado` object and
 * `workTableName` are shared instance state, so `makeEditTable` must run before `insertRow` and
 * the procedure call, because both read the name it sets. Scenario, case and user ids come from
 * `CurrentUserClass.Instance`.
 */
using System;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Constants;
using PRIVARA.Common;
using System.Data.SqlClient;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.CreateDal;
using System.Data;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    public class caseCopyQualifiers
    {
        /// <summary>
        /// Built once in the constructor from the default connection string. Each method clears its
        /// parameter list before adding its own, so no parameters carry over between calls.
        /// </summary>
        protected IPhdAdo ado;
        protected PhdSqlConnStrCl connStr;

        /// <summary>
        /// Both fields are reassigned by `makeDataTable` on every operation and stay null until the
        /// first one, so `TableName` and `insertRow` depend on `makeEditTable` having run.
        /// </summary>
        private WorkTableCl copyTable;
        private string workTableName;

        public caseCopyQualifiers()
        {
            connStr = phdSqlDalCl.GetDefaultConnStr();
            ado = phdSqlDalCl.CreatePhdSqlDal(connStr);
        }

        public string TableName { get { return workTableName; } }


        /// <summary>
        /// The source is `primaryId` and the destination is `alternateId`. `copyAlternateIntoPri`
        /// runs the same steps with the two ids swapped.
        /// </summary>
        public void copyPrimaryIntoAlt(string qualifierType, int primaryId, int alternateId)
        {
            makeEditTable();
            insertRow();
            makeProcedureCall(qualifierType, primaryId, alternateId);
            DropWorkTable();
        }

        public void copyAlternateIntoPri(string qualifierType, int primaryId, int alternateId)
        {
            makeEditTable();
            insertRow();
            makeProcedureCall(qualifierType, alternateId, primaryId);
            DropWorkTable();
        }

        /// <summary>
        /// `primaryId` must equal the current user's id for this qualifier type. For example, with
        /// label "Prices" and a `PricesQualiferId` of 7, an id of 7 passes, while 8 throws before
        /// any table is created.
        /// </summary>
        public void clearQualifier(string qualifierType, int primaryId)
        {
            if(!validPrimaryId(qualifierType, primaryId))
            { throw new System.SystemException("Invalid values for the primary qualifier were input."); }

            makeEditTable();
            insertRow();

            ado.clearParameters();
            ado.AddInputParameter<string>("inTableName", workTableName);
            ado.AddInputParameter<int>("inScenId", CurrentUserClass.Instance.ScenarioId);
            ado.AddInputParameter<int>("inQualifierId", primaryId);
            // Both labels map to the same clear procedure, so `inLabel` is the only input that
            // tells them apart. This test matches exact case, unlike the lowercased switch in
            // `clearSpName`.
            if (qualifierType == "Prices" || qualifierType == "Expenses")
            { ado.AddInputParameter<string>("inLabel", qualifierType); }
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = clearSpName(qualifierType);

            try
            {
                ado.openConnection();
                ado.ExecuteNonQuery();
            }
            catch (Exception e)
            { throw new Exception("Unable to clear the requested Primary Qualifier.", e); }
            finally
            {
                // Runs on success and on failure, so the scratch table is dropped and the
                // connection closed even when the procedure throws. The procedure's error is kept
                // as the inner exception.
                DropWorkTable();
                if (ado.State != System.Data.ConnectionState.Closed) { ado.closeConnection(); }
            }
        }


        /// <summary>
        /// Matching ignores case. An unknown label sets the expected id to -1, so the check fails
        /// unless `primaryId` is also -1.
        /// </summary>
        private Boolean validPrimaryId(string qualifierType, int primaryId)
        {
            Boolean retFlag = true;
            int testFlag;

            switch (qualifierType.ToLower())
            {
                case "prices": testFlag = CurrentUserClass.Instance.PricesQualiferId; break;
                case "expenses": testFlag = CurrentUserClass.Instance.ExpensesQualiferId; break;
                case "prms": testFlag = CurrentUserClass.Instance.PRMSQualifierId; break;
                case "investments": testFlag = CurrentUserClass.Instance.InvestmentQualifierId; break;
                case "ownership": testFlag = CurrentUserClass.Instance.OwnershipQualifierId; break;
                case "projections": testFlag = CurrentUserClass.Instance.ProjectionQualifierId; break;
                case "shrinkage": testFlag = CurrentUserClass.Instance.ShrinkageQualifierId; break;
                case "fiscal models": testFlag = CurrentUserClass.Instance.FiscalModelsQualifierId; break;
                default: testFlag = -1; break;
            }

            if (testFlag != primaryId)
            { retFlag = false; }

            return retFlag;
        }


        /// <summary>
        /// An unknown label leaves the name empty, and that empty string becomes the command text.
        /// </summary>
        protected string clearSpName(string qualifierType)
        {
            string retName = String.Empty;

            switch (qualifierType.ToLower())
            {
                case "prices": retName = "glbEdit.clearProductStream"; break;
                case "expenses": retName = "glbEdit.clearProductStream"; break;
                case "prms": retName = "glbEdit.clearPRMS"; break;
                case "investments": retName = "glbEdit.clearInvestments"; break;
                case "ownership": retName = "glbEdit.clearOwnership"; break;
                case "projections": retName = "glbEdit.clearProjections"; break;
                case "shrinkage": retName = "glbEdit.clearShrinkageStream"; break;
                case "fiscal models": retName = "glbEdit.clearFiscalModels"; break;
            }

            return retName;
        }



        /// <summary>
        /// Opens and closes a connection around this single procedure call.
        /// </summary>
        private void makeProcedureCall(string qualifierType, int srcQualId, int destQualId)
        {
            setupParameters(srcQualId, destQualId);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = selectSpName(qualifierType);
            ado.openConnection();
            ado.ExecuteNonQuery();
            ado.closeConnection();
        }


        protected string selectSpName(string qualLabel)
        {
            string retName = String.Empty;

            switch (qualLabel.ToLower())
            {
                case "prices": retName = "glbEdit.copyPricesQualifier"; break;
                case "expenses": retName = "glbEdit.copyExpenseQualifier"; break;
                case "prms": retName = "glbEdit.copyPRMSQualifier"; break;
                case "investments": retName = "glbEdit.copyInvestmentQualifier"; break;
                case "ownership": retName = "glbEdit.copyOwnershipQualifier"; break;
                case "projections": retName = "glbEdit.copyProjectionQualifier"; break;
                case "shrinkage": retName = "glbEdit.copyShrinkageQualifier"; break;
                case "fiscal models": retName = "glbEdit.copyFiscalModelsQualifier"; break;
            }

            return retName;
        }


        /// <summary>
        /// The work-table parameter here is named "tName", while `insertRow` and the clear call use
        /// "inTableName".
        /// </summary>
        private void setupParameters(int srcQualId, int destQualId)
        {
            ado.clearParameters();
            
            ado.AddInputParameter<string>("tName", workTableName);
            ado.AddInputParameter<int>("inSrcQualId", srcQualId);
            ado.AddInputParameter<int>("inDestQualId", destQualId);
            ado.AddInputParameter<int>("inScenId", CurrentUserClass.Instance.ScenarioId);
            ado.AddInputParameter<int>("inUserId", CurrentUserClass.Instance.CurrentUserId);
            ado.AddInputParameter<Guid>("inAppId", TableIdCl.AppId);
        }


        /// <summary>
        /// Public, but it reads `workTableName`, so `makeEditTable` must have run first.
        /// </summary>
        public void insertRow()
        {
            ado.clearParameters();
            ado.CmdType = CommandType.StoredProcedure;
            ado.AddInputParameter<string>("inTableName", workTableName);
            ado.AddInputParameter<int>("inScenId", CurrentUserClass.Instance.ScenarioId);
            ado.AddInputParameter<int>("inCaseId", CurrentUserClass.Instance.CurrentCaseId);

            ado.CmdText = "cases.insertCopyQualifierRow";
            ado.openConnection();
            ado.ExecuteNonQuery();
            ado.closeConnection();
        }


        protected void makeEditTable()
        {
            makeDataTable();
            createWorkTable();
        }


        private void makeDataTable()
        {
            // `Guid.NewGuid` with its dashes removed gives 32 hex characters, so each call
            // produces a distinct name such as "glbEdit.copyQualifier_" followed by those 32
            // characters.
            workTableName = @"glbEdit.copyQualifier_" + Guid.NewGuid().ToString().Replace("-", "");

            copyTable = new WorkTableCl(workTableName);
            
            copyTable.AddColumn("ProjectId", "int", false);         /* 0 */
            copyTable.AddColumn("CorpScenarioId", "int", false);    /* 1 */
            copyTable.AddColumn("CaseId", "int", false);            /* 2 */
            copyTable.AddColumn("ParentId", "int", false);          /* 3 */
            copyTable.AddNullableColumn("IsLocked", "bit");         /* 4 */
            // The indexes 4, 5 and 7 follow the order of the `AddColumn` calls, so adding or
            // reordering columns would put these defaults on the wrong column.
            copyTable.workTable.Columns[4].DefaultValue = 0;
            copyTable.AddNullableColumn("IsLinked", "bit");         /* 5 */
            copyTable.workTable.Columns[5].DefaultValue = 0;
            copyTable.AddNullableColumn("QualifierId", "int");      /* 6 */
            copyTable.AddColumn("PhaseProduct", "int", false);      /* 7 */
            copyTable.workTable.Columns[7].DefaultValue = -1;
            copyTable.AddColumn("CaseName", "nchar", 60, false);    /* 8 */
            copyTable.AddColumn("Seq", "int", false);               /* 9 */

            // The key is composite, allowing one row per project, corporate scenario and case.
            copyTable.AddPkColumn("ProjectId", " asc ");            /* PrimaryKey(ProjectId, CorpScenarioId, CaseId) */
            copyTable.AddPkColumn("CorpScenarioId", " asc ");
            copyTable.AddPkColumn("CaseId", " asc ");
        }


        private void createWorkTable()
        {
            copyTable.CreateTable();
            // Registers the new table name with `TableIdCl` through the shared `ado`.
            TableIdCl.AddWorkingTable(ado, workTableName);
        }


        protected void DropWorkTable()
        { 
            copyTable.DropTable();
        }

    }
}
