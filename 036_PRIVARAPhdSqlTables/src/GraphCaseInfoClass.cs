/*
 * Loads one case's descriptive record by running a stored procedure with the current scenario, the
 * case ID and a projection qualifier. It maps each result row by column position into
 * GraphCaseInfoStruc and returns the first row. Saving goes the other way: the struc's fields are
 * copied into a CaseCasesStruc, which CaseCasesClass writes. That write runs on this class's
 * connection, inside a transaction that is opened here only when none is already open. List add,
 * change and delete notifications are forwarded to the event manager as typed events.
 */
using System;
using System.Data;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables
{
    public class GraphCaseInfoClass : phdSqlBaseTable<GraphCaseInfoStruc>
    {
        /// <summary>
        /// Backs the shared static instance. Both constructors set up the statement metadata before
        /// any query can run, and both turn WithProductList on.
        /// </summary>
        internal GraphCaseInfoClass()
        {
            setupSqlStatements();
            WithProductList = true;
        }

        /// <summary>
        /// Used by GraphCaseInfoClassNewInstance to build a separate, unshared object, with the DAL
        /// label handed to the base table.
        /// </summary>
        internal GraphCaseInfoClass(string dalLabel)
            : base(dalLabel)
        {
            setupSqlStatements();
            WithProductList = true;
        }

        /// <summary>
        /// Built once through the parameterless constructor. Every caller of
        /// GraphCaseInfoClassInstance shares this object's workList, workStruct and parameter
        /// state.
        /// </summary>
        private static readonly GraphCaseInfoClass instance = new GraphCaseInfoClass();

        public static GraphCaseInfoClass GraphCaseInfoClassInstance => instance;

        public static GraphCaseInfoClass GraphCaseInfoClassNewInstance(string dalLabel)
        {
            return new GraphCaseInfoClass(dalLabel);
        }

        /// <summary>
        /// WithProductKeys keeps the bool default of false, while WithProductList is set true by
        /// both constructors.
        /// </summary>
        public Boolean WithProductKeys { get; set; }
        public Boolean WithProductList { get; set; }

        /// <summary>
        /// Shared user singleton: getByPk reads its ScenarioId and may overwrite it.
        /// </summary>
        private readonly CurrentUserClass currentUser = CurrentUserClass.Instance;
        public GraphProductListClass xxproductList = new GraphProductListClass();


        public virtual GraphCaseInfoStruc getByPk(GraphCaseInfoStruc struc)
        {

            // The parameter set and workList are members reused across calls, so they are emptied
            // first; otherwise stale parameters and rows from an earlier call would carry over.
            PhdAdoClass.clearParameters();
            workList.Clear();

            if (struc.CaseCaseId <= 0)
            {
                throw new Exception("Call to GraphCaseInfo Class, getByPk with a case ID of zero or less");
            }

            // A non-positive scenario falls back to 1, and that value is written back onto the
            // shared user object, so later callers also see 1.
            if (currentUser.ScenarioId <= 0)
            {
                currentUser.ScenarioId = 1;
            }

            // These names must match the stored procedure's parameters. ProjectionQualifierId is
            // passed without the range check applied to the case ID.
            PhdAdoClass.AddInputParameter("InScenarioId", currentUser.ScenarioId);
            PhdAdoClass.AddInputParameter("inCaseId", struc.CaseCaseId);
            PhdAdoClass.AddInputParameter("inQualId", struc.ProjectionQualifierId);

            // baseSelect holds the procedure name set in setupSqlStatements, so CmdType must be
            // StoredProcedure for the name to run as a call rather than as SQL text.
            PhdAdoClass.CmdText = baseSelect;
            PhdAdoClass.CmdType = CommandType.StoredProcedure;


            try
            { //  open the connection
                PhdAdoClass.openConnection();

                // execute the Select query saved in CmdText
                PhdAdoClass.ExecuteReader();


                // Each row is mapped into workStruct and then added to workList. Only the first
                // entry is returned below, so any further rows are loaded but not returned.
                while (PhdAdoClass.Read())
                {
                    fillWorkStruct();

                    workList.AddFromRead(workStruct);

                }  // end first while
                PhdAdoClass.CloseReader();

            }
            catch (Exception e)
            {
                // Callers receive a plain Exception carrying only the original message; the
                // original exception type is not kept.
                throw new Exception(e.Message);

            }
            finally
            {  // finally close the connection to the database
                // The state check skips closing when the connection was never opened or is already
                // closed.
                if (PhdAdoClass.State == ConnectionState.Open)
                {
                    PhdAdoClass.closeConnection();
                }
            }


            // With no rows, the cleared workStruct is returned rather than null, so callers must
            // inspect its contents to tell that nothing was found.
            if (workList.Count > 0)
            {
                // return the first item in the worklist
                workStruct = workList[0];
            }
            else
            {
                workStruct.Clear();
            }
            return workStruct;
        }


        /// <summary>
        /// Clean records come straight back without any database work. Delete and other statuses
        /// are turned into a single CaseCasesClass write.
        /// </summary>
        public override GraphCaseInfoStruc setById(GraphCaseInfoStruc struc)
        {
            if (struc.Status == RecordStatus.Clean)
            {
                return struc;
            }
            Boolean txOpenHere = false;
            GraphCaseInfoStruc tempStruc = new GraphCaseInfoStruc();
            CaseCasesStruc caseCasesStruc = new CaseCasesStruc();
            CaseCasesClass caseCasesClass = CaseCasesClass.CaseCasesClassInstance;
            CaseGeneralPurposeClass caseGenPurpClass = CaseGeneralPurposeClass.CaseGeneralPurposeClassInstance;

            // When a caller already holds an open connection, this write joins its transaction and
            // leaves ending and closing to that caller. Only a transaction started here is ended
            // and closed in finally.
            if (PhdAdoClass.State != ConnectionState.Open)
            {
                PhdAdoClass.openConnection();
                PhdAdoClass.BeginTransaction();
                txOpenHere = true;
            }

            try
            {
                // A delete needs only the key and the status, so no existing record is fetched.
                if (struc.Status == RecordStatus.Delete)
                {  //  delete the case record
                    caseCasesStruc.CaseCaseId = struc.CaseCaseId;
                    caseCasesStruc.Status = RecordStatus.Delete;
                }
                else
                {
                    caseCasesStruc = copyFieldsCaseCases(struc);
                    copyFieldsCaseGeneralPurpose(struc);
                }

                // Passing this class's PhdAdoClass keeps the case write on the same connection and
                // transaction handled above.
                caseCasesClass.setById(PhdAdoClass, caseCasesStruc);
            }  //  end try
            catch (PhdDbException e)
            {
                throw new PhdDbException(e.Message);
            }
            finally
            {  // finally close the connection to the database
                if (txOpenHere)
                {
                    PhdAdoClass.EndTransaction();
                    PhdAdoClass.closeConnection();
                }
            }   // End Finally

            // The returned struc is the one newly constructed at the top of the method, not the
            // input or the saved record.
            return tempStruc;
        }


        /// <summary>
        /// For Change, the stored case row is loaded first, so fields not copied below keep their
        /// database values. Any other status starts from a new struc, and CaseCaseId is not copied
        /// in that case.
        /// </summary>
        private CaseCasesStruc copyFieldsCaseCases(GraphCaseInfoStruc struc)
        {
            CaseCasesStruc caseCasesStruc = new CaseCasesStruc();
            CaseCasesClass caseCasesClass = CaseCasesClass.CaseCasesClassInstance;

            if (struc.Status == RecordStatus.Change)
            {
                caseCasesStruc.CaseCaseId = struc.CaseCaseId;

                phdBaseListCl<CaseCasesStruc> found = caseCasesClass.getByPk(caseCasesStruc);


                // A Change whose case ID matches no stored row stops the save before anything is
                // written.
                if (found.Count <= 0)
                {
                    throw new Exception("Attempt to update a case record with an invalid Case ID.");
                }

                caseCasesStruc = found[0];

            }

            caseCasesStruc.Label = struc.Label;
            caseCasesStruc.Field = struc.Field;
            caseCasesStruc.Reservoir = struc.Reservoir;
            caseCasesStruc.State = struc.State;
            caseCasesStruc.Country = struc.Country;
            caseCasesStruc.OperatorName = struc.OperatorName;
            caseCasesStruc.Well = struc.Well;
            // Status is copied from the input so the case class receives the same record status.
            caseCasesStruc.Status = struc.Status;
            return caseCasesStruc;
        }

        private CaseGeneralPurposeStruc copyFieldsCaseGeneralPurpose(GraphCaseInfoStruc struc)
        {
            CaseGeneralPurposeStruc caseGeneralPurposeStruc = new CaseGeneralPurposeStruc();
            CaseGeneralPurposeClass caseGeneralPurposeClass = CaseGeneralPurposeClass.CaseGeneralPurposeClassInstance;

            // Same load-then-overlay pattern as copyFieldsCaseCases, applied to the
            // general-purpose row for the case.
            if (struc.Status == RecordStatus.Change)
            {
                caseGeneralPurposeStruc.CaseCaseId = struc.CaseCaseId;

                phdBaseListCl<CaseGeneralPurposeStruc> found = caseGeneralPurposeClass.getByPk(caseGeneralPurposeStruc);


                if (found.Count <= 0)
                {
                    throw new Exception("Attempt to update a case general purpose record with an invalid Case ID.");
                }

                caseGeneralPurposeStruc = found[0];

            }

            // Unlike copyFieldsCaseCases, the case ID is copied for every status, so a record that
            // was not loaded still carries its key.
            caseGeneralPurposeStruc.CaseCaseId = struc.CaseCaseId;
            caseGeneralPurposeStruc.Location = struc.Location;
            caseGeneralPurposeStruc.TotalDepth = struc.TotalDepth;
            caseGeneralPurposeStruc.GasGather = struc.GasGather;
            caseGeneralPurposeStruc.OilGather = struc.OilGather;
            caseGeneralPurposeStruc.Status = struc.Status;

            return caseGeneralPurposeStruc;
        }


        /// <summary>
        /// TableId and TableName identify this table to the base class. baseSelect names the
        /// procedure getByPk calls, and the order, where and range strings are left empty.
        /// </summary>
        private void setupSqlStatements()
        {
            TableId = 1;
            TableName = "GraphCaseInfo";
            baseSelect = "dbo.Load_GraphCaseInfo";
            DefaultOrderBy = String.Empty;
            PkDefaultOrderBy = String.Empty;
            defaultWhere = String.Empty;
            defaultRange = String.Empty;
        }

        //  This function will fill the work structure with the current data record
        protected override void fillWorkStruct()
        {
            // Columns are read by ordinal, so this order must match the result set of
            // dbo.Load_GraphCaseInfo, columns 0 through 32. String columns are trimmed of padding.
            workStruct.CaseCaseId = PhdAdoClass.GetInt32(0);
            workStruct.Location = PhdAdoClass.GetString(1).Trim();
            workStruct.County = PhdAdoClass.GetString(2).Trim();
            workStruct.BaseCaseId = PhdAdoClass.GetInt32(3);
            // A case is flagged as its own base when both IDs match: case 42 with base 42 gives
            // true, while case 42 with base 17 gives false.
            if (workStruct.BaseCaseId == workStruct.CaseCaseId)
            {
                workStruct.IsBaseCaseOfIncrmental = true;
            }
            else
            {
                workStruct.IsBaseCaseOfIncrmental = false;
            }
            workStruct.CaseTypeLabel = PhdAdoClass.GetString(4).Trim();
            // IsWaterFlood is not read from the result set and is set false for every loaded row.
            workStruct.IsWaterFlood = false;
            workStruct.RecompletionDate = PhdAdoClass.GetDateTime(5);
            workStruct.Label = PhdAdoClass.GetString(6).Trim();
            workStruct.OperatorName = PhdAdoClass.GetString(7).Trim();
            workStruct.Country = PhdAdoClass.GetString(8).Trim();
            workStruct.State = PhdAdoClass.GetString(9).Trim();
            workStruct.Field = PhdAdoClass.GetString(10).Trim();
            workStruct.Reservoir = PhdAdoClass.GetString(11).Trim();
            workStruct.RsvClassLabel = PhdAdoClass.GetString(12).Trim();
            workStruct.RsvCatLabel = PhdAdoClass.GetString(13).Trim();
            workStruct.Well = PhdAdoClass.GetString(14).Trim();
            workStruct.WellTypeLabel = PhdAdoClass.GetString(15).Trim();
            workStruct.ProjectLabel = PhdAdoClass.GetString(16).Trim();
            workStruct.TotalDepth = PhdAdoClass.GetDouble(17);
            workStruct.OilGather = PhdAdoClass.GetString(18).Trim();
            workStruct.GasGather = PhdAdoClass.GetString(19).Trim();
            workStruct.ExcludeSum = PhdAdoClass.GetBoolean(20);
            workStruct.StartDate = PhdAdoClass.GetDateTime(21);
            workStruct.MajorPhase = PhdAdoClass.GetInt32(22);
            workStruct.MinorPhase = PhdAdoClass.GetInt32(23);
            workStruct.MajorLabel = PhdAdoClass.GetString(24).Trim();
            workStruct.MinorLabel = PhdAdoClass.GetString(25).Trim();
            workStruct.CurrencyCode = PhdAdoClass.GetString(26).Trim();
            workStruct.Symbol = PhdAdoClass.GetString(27).Trim();
            workStruct.Prefix = PhdAdoClass.GetString(28).Trim();
            // Factor arrives as an integer column and is widened to double; for example, 1000
            // becomes 1000.0.
            workStruct.Factor = Convert.ToDouble(PhdAdoClass.GetInt32(29));
            workStruct.PDPCat = PhdAdoClass.GetBoolean(30);
            workStruct.RecompletionOffset = PhdAdoClass.GetInt32(31);
            workStruct.IsRecompletionCase = PhdAdoClass.GetBoolean(32);
           



        }  // end of function fillWorkStruct

        #region EventHandlers

        /// <summary>
        /// Wraps the added struc in PhdDbEventArgs tagged with this class's name and fires
        /// GraphCaseInfoListAdded through evMgr. The change and delete handlers below follow the
        /// same pattern with their own event values.
        /// </summary>
        protected override void ListAddEventHandler(object sender, GraphCaseInfoStruc data)
        {
            var dbArgs = new PhdDbEventArgs<GraphCaseInfoStruc>(data, "GraphCaseInfoClass");
            evMgr.Fire(GraphCaseInfoEvEnum.GraphCaseInfoListAdded, this, dbArgs);
        }
        /// <summary>
        /// invokes the list_entry_updated event for the class GraphCaseInfoClass passing a copy
        /// of the struc that was updated as event data
        /// </summary>
        protected override void ListChangeEventHandler(object sender, GraphCaseInfoStruc data)
        {
            var dbArgs = new PhdDbEventArgs<GraphCaseInfoStruc>(data, "GraphCaseInfoClass");
            evMgr.Fire(GraphCaseInfoEvEnum.GraphCaseInfoListChanged, this, dbArgs);
        }
        /// <summary>
        /// invokes the list_entry_deleted event for the class GraphCaseInfoClass passing a copy
        /// of the struc that was deleted as event data
        /// </summary>
        protected override void ListDeleteEventHandler(object sender, GraphCaseInfoStruc data)
        {
            var dbArgs = new PhdDbEventArgs<GraphCaseInfoStruc>(data, "GraphCaseInfoClass");
            evMgr.Fire(GraphCaseInfoEvEnum.GraphCaseInfoListDeleted, this, dbArgs);
        }

        #endregion EventHandlers
    }     //  end of public class GraphCaseInfoClass
}
