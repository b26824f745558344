/*
 * Reads and saves model deck types together with their models and each model's segments, kept in
 * the inherited workList as a three-level tree. Each read method points the shared PhdAdoClass
 * command at a stored procedure, clears workList, and lets ReadRows or ReadDeckRows rebuild it
 * from reader rows grouped by deck label and then by model deck id. Saving goes through setAll or
 * setById, which walk each deck type's model list by RecordStatus, upsert or delete models, and
 * then pass each model's segments to setAllSegments. Connections are closed only by the call that
 * opened them, and writes serialize on lockObj.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Common;
using PRIVARA.EventManager;

namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// Table class for model deck types, each holding a list of models and each model a list of
    /// segments; built once as a shared instance or per data-access label.
    /// </summary>
    public class ModelDeckTypesClass :
          phdSqlBaseTable<ModelDeckTypesStruc>
    {
        /// <summary>
        /// Model deck ids read from the first result set of a full load, kept sorted so ReadRows
        /// can binary search them when setting IsUsed.
        /// </summary>
        private List<int> inUseIdList;
        /// <summary>
        /// True only after getAll has succeeded; the filtered reads set it false so getByDeckLabel
        /// knows to reload the full list before searching.
        /// </summary>
        private bool allLoaded;
        /// <summary>
        /// Parent model deck id handed from setAllSegments to DeleteMdSegments; it must be set
        /// before DeleteMdSegments runs or the delete goes to the previous model.
        /// </summary>
        private int segParentId;
        /// <summary>
        /// Currency rows copied once at construction from the shared currency class, for use as a
        /// lookup list.
        /// </summary>
        private phdBaseListCl<CorpCurrencyStruc> currencyList;
        public phdBaseListCl<CorpCurrencyStruc> CurrencyList
        {
            get { return currencyList; }
        }
        /// <summary>
        /// Unit rows copied once at construction from the shared unit class, for use as a lookup
        /// list.
        /// </summary>
        private phdBaseListCl<CorpUnitStruc> unitsList;
        public phdBaseListCl<CorpUnitStruc> UnitsList
        {
            get { return unitsList; }
        }
        /// <summary>
        /// Lock shared by setAll, setById and setAllSegments; since C# locks are reentrant,
        /// setAllSegments can take it again on the same thread while setById holds it.
        /// </summary>
        private object lockObj;
        // =================================================
        public Common.SequenceGenerator seqGenerator;

        /// <summary>
        /// Shared instance built on the default data-access setup; because the constructor loads
        /// currencies and units, first use of this type reads the database.
        /// </summary>
        private static readonly ModelDeckTypesClass instance = new ModelDeckTypesClass();

        public static ModelDeckTypesClass ModelDeckTypesClassInstance { get { return instance; } }
        /// <summary>
        /// Builds a separate instance bound to the given data-access label instead of the shared
        /// one, with its own workList and lookup lists.
        /// </summary>
        public static ModelDeckTypesClass ModelDeckTypesClassNewInstance(string dalLabel)
        { return new ModelDeckTypesClass(dalLabel); }

        internal ModelDeckTypesClass()
        {
            // Sets the table schema and loads the currency and unit lists before the instance is
            // used.
            setupSqlStatements();
            lockObj = new object();
        }
        // ============================================
        internal ModelDeckTypesClass(string dalLabel)
            : base(dalLabel)
        {
            setupSqlStatements();
            lockObj = new object();
        }
        // ===========================================================
        //			Working  Methods
        // ===========================================================
        public override phdBaseListCl<ModelDeckTypesStruc>
            getAll()
        {
            // Records whether this call opened the connection, so the finally block closes it only
            // in that case.
            bool opened = false;
            // PrepRead must come before ReadRows because it replaces any parameters and command
            // text left by an earlier call on the shared command.
            PrepRead();
            Clear();
            try
            {
                opened = OpenConn();
                ReadRows();
                // Reached only if ReadRows did not throw, so a failed load leaves allLoaded as it
                // was and the list cleared.
                allLoaded = true;
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to read the Model.Deck table.", ex);
            }
            finally
            { CloseConn(opened); }

            return workList;
        }

        /// <summary>
        /// Replaces workList with the deck types that the product procedure returns for
        /// corpProductId; the returned list is workList itself, not a copy.
        /// </summary>
        public phdBaseListCl<ModelDeckTypesStruc> getByProduct(
            int corpProductId, bool isPublished = true)
        {
            phdBaseListCl<ModelDeckTypesStruc> structList =
                new phdBaseListCl<ModelDeckTypesStruc>();
            bool opened = false;

            // A full load is done first when nothing is cached; it runs before the parameters
            // below are set, because getAll resets the command.
            if (ReferenceEquals(workList, null) || workList.Count <= 0)
                getAll();

            PhdAdoClass.clearParameters();
            PhdAdoClass.CmdType = CommandType.StoredProcedure;
            PhdAdoClass.AddInputParameter("inProductId", corpProductId);
            PhdAdoClass.CmdText = "modelDecks.LoadModelDeckTypesByProduct";
            Clear();
            // The list now holds a filtered subset, so a later getByDeckLabel will reload
            // everything before searching.
            allLoaded = false;
            try
            {
                opened = OpenConn();

                ReadRows();
            }
            catch (Exception ex)
            {
                throw new Exception(
                    "Unable to read the ModelDeck table, by Product.", ex);
            }
            finally
            { CloseConn(opened); }
            return workList;
        }

        /// <summary>
        /// Replaces workList with the rows returned for one deck type id, following the same
        /// pattern as getByProduct but without a prior full load.
        /// </summary>
        public phdBaseListCl<ModelDeckTypesStruc>
            getByDeckType(int deckTypeId)
        {
            bool opened = false;

            PhdAdoClass.clearParameters();
            PhdAdoClass.CmdType = CommandType.StoredProcedure;
            PhdAdoClass.AddInputParameter("inDeckTypeId", deckTypeId);
            PhdAdoClass.CmdText = "modelDecks.LoadModelDeckByDeckType";
            Clear();
            allLoaded = false;
            try
            {
                opened = OpenConn();

                ReadRows();
            }
            catch (Exception ex)
            {
                throw new Exception(
                    "Unable to read the ModelDeck table, by Product.", ex);
            }
            finally
            { CloseConn(opened); }
            return workList;
        }

        /// <summary>
        /// Returns a new list holding at most one deck type whose label matches inLabel exactly,
        /// found in the cached full list.
        /// </summary>
        public phdBaseListCl<ModelDeckTypesStruc>
            getByDeckLabel(string inLabel)
        {
            phdBaseListCl<ModelDeckTypesStruc> structList =
               new phdBaseListCl<ModelDeckTypesStruc>();
            ModelDeckTypesStruc tmpStruc;

            // BinarySearch only finds a match when workList is already ordered the way this
            // comparer orders labels, so the load order must agree with it.
            ModelDeckLblSort lblSorter = new ModelDeckLblSort();

            // Loads from the database when the full list is not cached. Once loaded, later calls
            // search the cached list and do not see database changes until getAll runs again.
            if (ReferenceEquals(workList, null) || workList.Count <= 0 || !allLoaded)
                getAll();

            // Probe item carrying only the label, which is all the comparer looks at.
            tmpStruc = new ModelDeckTypesStruc();
            tmpStruc.ModelDeckLabel = inLabel;
            int iFound = workList.BinarySearch(tmpStruc, lblSorter);

            // A negative index means no match, so an empty list is returned rather than null.
            if (iFound >= 0)
            { structList.AddFromRead(workList[iFound]); }


            return structList;
        }

        /// <summary>
        /// Loads deck types only, with empty model lists; ReadDeckRows expects one result set and
        /// no in-use ids.
        /// </summary>
        public virtual phdBaseListCl<ModelDeckTypesStruc>
            getAllDecks()
        {
            bool opened = false;


            PhdAdoClass.clearParameters();
            PhdAdoClass.CmdType = CommandType.StoredProcedure;
            PhdAdoClass.CmdText = "modelDecks.readDeckTypes";
            Clear();
            allLoaded = false;
            try
            {
                opened = OpenConn();

                ReadDeckRows();
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to read the Model Deck table.", ex);
            }
            finally
            { CloseConn(opened); }

            return workList;
        }


        // -------------------------------------------
        //  Database methods
        // -------------------------------------------

        public override void setAll()
        {
            // Saves every deck type in workList, walking it from the end; each entry is passed to
            // SetRow, which writes its models and segments.
            ModelDeckTypesStruc tmpStruc = new ModelDeckTypesStruc();
            bool opened = false;

            lock (lockObj)
            {
                try
                {
                    opened = OpenConn();
                    // The connection is opened once here and stays open for the nested calls,
                    // since their own OpenConn sees it open and does not close it.
                    for (int i = workList.Count - 1; i >= 0; i--)
                    {
                        tmpStruc = workList[i];
                        SetRow(ref tmpStruc);
                    }

                    // Clears the tracked deleted deck types; no deck type rows are deleted by this
                    // method itself.
                    workList.DeletedList.Clear();
                }
                catch (Exception err)
                {
                    // Flags the shared command's transaction as failed before rethrowing; the new
                    // exception keeps only the message, not the original exception.
                    PhdAdoClass.TransactionError = true;
                    throw new Exception(err.Message);
                }
                finally
                { CloseConn(opened); }
            }
        }

        /// <summary>
        /// Saves one deck type's models and segments and returns the struc with ids filled in by
        /// SetRow; callers should use the returned value.
        /// </summary>
        public ModelDeckTypesStruc setById(ModelDeckTypesStruc struc)
        {
            bool opened = false;

            lock (lockObj)
            {
                try
                {
                    // Only for this deck type id, default units are set on the first inserted
                    // model before saving.
                    if (struc.ModelDeckTypesId == (int)Deck_Types.EEDI)
                        findDefaultUnits(struc);
                    opened = OpenConn();
                    SetRow(ref struc);
                }
                catch (Exception err)
                {
                    PhdAdoClass.TransactionError = true;
                    throw new Exception(err.Message);
                }
                finally
                { CloseConn(opened); }
            }

            return struc;

        }

        /// <summary>
        /// Gives the first inserted model in struc the numerator and denominator unit ids of the
        /// default convention's energy-per-throughput entry, or fixed fallback ids when no such
        /// entry exists.
        /// </summary>
        private void findDefaultUnits(ModelDeckTypesStruc struc)
        {
            int iNUnit;
            int iConv = 0;
            // find the insert struc
            int iInsert = -1;
            iInsert = hasAnInsert(struc);
            // With no model in Insert status there is nothing to set.
            if (iInsert < 0)
                return;


            CorpConventionClass cc = CorpConventionClass.CorpConventionClassInstance;

            iConv = findDefaultConvention(cc);

            // A negative result is BinarySearch's not-found value, which selects the fallback
            // branch below.
            iNUnit = findEnergyUnits(cc, iConv);

            if (iNUnit >= 0)
            {
                struc.ModelDeckList[iInsert].UnitId =
                    cc.WorkList[iConv].ConventionUnits[iNUnit].NUnitId;
                struc.ModelDeckList[iInsert].DUnitId =
                    cc.WorkList[iConv].ConventionUnits[iNUnit].DUnitId;
            }
            else
            {
                // Fallback unit ids used when the convention has no energy-per-throughput entry.
                struc.ModelDeckList[iInsert].UnitId = 50;
                struc.ModelDeckList[iInsert].DUnitId = 4;
            }
        }

        /// <summary>
        /// Returns the index of the first model with Insert status, or -1 when none; later inserted
        /// models are not looked at.
        /// </summary>
        private int hasAnInsert(ModelDeckTypesStruc struc)
        {
            int iInsert = -1;
            for (int i = 0; i < struc.ModelDeckList.Count; i++)
            {
                if (struc.ModelDeckList[i].Status ==
                    PRIVARA.Common.RecordStatus.Insert)
                { iInsert = i; break; }
            }
            return iInsert;
        }

        /// <summary>
        /// Searches the convention's unit list with a probe that carries only the convention id and
        /// product id; the result is an index or a negative not-found value, so the list must be
        /// ordered the way its comparison orders those two fields.
        /// </summary>
        private int findEnergyUnits(CorpConventionClass cc, int convIndex)
        {
            CorpConventionUnitStruc sSearch;
            sSearch = new CorpConventionUnitStruc();
            sSearch.CorpConventionId = cc.WorkList[convIndex].CorpConventionId;
            sSearch.CorpProductId = (int)Product_Flow_WHPP_Ids.ENERGY_PER_THROUGHPUT;

            return cc.WorkList[convIndex].ConventionUnits.BinarySearch(sSearch);
        }

        /// <summary>
        /// Loads conventions when none are cached, then returns the index of the first one flagged
        /// as default; when none is flagged it falls back to 0.
        /// </summary>
        private int findDefaultConvention(CorpConventionClass cc)
        {
            int iConv = 0;
            // what is the default convention
            if (cc.WorkList.Count <= 0)
                cc.getAll();

            for (int i = 0; i < cc.WorkList.Count; i++)
            {
                if (cc.WorkList[i].CorpDefault == (int)yesNoEnum.yes)
                { iConv = i; break; }
            }

            return iConv;
        }

        /// <summary>
        /// Writes one deck type's models: deletes tracked removals, then handles each model by
        /// status, saving segments for every model that is kept.
        /// </summary>
        private void SetRow(ref ModelDeckTypesStruc struc)
        {
            ModelDeckModelsStruc tmpStruc;
            // Models already moved to DeletedList are deleted first, before the live list is
            // processed.
            for (int i = 0; i < struc.ModelDeckList.DeletedList.Count; i++)
            {
                tmpStruc = struc.ModelDeckList.DeletedList[i];
                deleteByPk(tmpStruc);
            }

            // Walks backwards so removing a Delete entry does not shift entries not yet visited;
            // for example with three models and index 2 removed, indexes 1 and 0 are unchanged.
            for (int i = struc.ModelDeckList.Count - 1; i >= 0; i--)
            {
                tmpStruc = struc.ModelDeckList[i];
                switch (tmpStruc.Status)
                {
                    case RecordStatus.Clean:
                        // A Clean model still has its segments written, so segment edits under an
                        // unchanged model are saved.
                        setAllSegments(
                            tmpStruc.SegmentList, tmpStruc.ModelDeckId);
                        break;
                    case RecordStatus.Insert:
                        // Fills missing units before the upsert so the saved row carries them.
                        primeUnits(ref struc, i);
                        // The id returned by the upsert becomes the model's id and is passed to
                        // setAllSegments as the parent of its new segments.
                        tmpStruc.ModelDeckId =
                          UpsertTable(ref tmpStruc,
                          struc.ModelDeckTypesId,
                          PhdAdoClass);
                        setAllSegments(
                            tmpStruc.SegmentList, tmpStruc.ModelDeckId);
                        break;
                    case RecordStatus.Change:
                        primeUnits(ref struc, i);
                        UpsertTable(ref tmpStruc,
                          struc.ModelDeckTypesId,
                          PhdAdoClass);
                        setAllSegments(
                            tmpStruc.SegmentList, tmpStruc.ModelDeckId);
                        break;
                    // Deleted both in the database and from the list, so this entry is not visited
                    // again.
                    case RecordStatus.Delete:
                        deleteByPk(tmpStruc);
                        struc.ModelDeckList.Remove(tmpStruc);
                        break;
                }
            }
            // Deletions have been sent, so the tracked list is emptied to avoid repeating them on
            // the next save.
            struc.ModelDeckList.DeletedList.Clear();
        }

        /// <summary>
        /// Fills UnitId and DUnitId for the model at ndx when UnitId is not positive and the deck
        /// type is neither of the two AOIT types; values are taken only when the lookup returns a
        /// positive unit id.
        /// </summary>
        private void primeUnits(ref ModelDeckTypesStruc struc, int ndx)
        {
            ModelDeckModelsStruc tmpStruc = struc.ModelDeckList[ndx];

            if (tmpStruc.UnitId <= 0)
            {
                if (tmpStruc.DeckTypesId != (int)Deck_Types.AOIT_PER &&
                    tmpStruc.DeckTypesId != (int)Deck_Types.AOIT_CE)
                {
                    int iU;
                    int iD;

                    // get units
                    findUnitId(tmpStruc.CorpProductId, out iU, out iD);
                    if (iU > 0)
                    {
                        tmpStruc.UnitId = iU;
                        tmpStruc.DUnitId = iD;
                    }
                }
            }
        }
        /// <summary>
        /// Runs the unit lookup procedure for a product, with case id and current unit id passed as
        /// 0, and reads the fourth and fifth parameters (indexes 3 and 4) as the two output unit
        /// ids; both start at 0 so a lookup that returns nothing leaves 0.
        /// </summary>
        private int findUnitId(int productId, out int nUnitId,
            out int dUnitId)
        {
            int retVal = 0;
            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter("inCaseId", 0);
            PhdAdoClass.AddInputParameter("inProductId", productId);
            PhdAdoClass.AddInputParameter("inCurrentUnitId", 0);
            PhdAdoClass.AddOutputParameter<int>("nUnit");
            PhdAdoClass.AddOutputParameter<int>("dUnit");

            nUnitId = 0;
            dUnitId = 0;
            PhdAdoClass.ExecuteNonQueryOut(
                "cases.FindDeckUnit", CommandType.StoredProcedure,
                3, 4, ref  nUnitId, ref dUnitId);
            // Closes any reader left on the shared command so the next command on the connection
            // can run.
            PhdAdoClass.CloseReader();


            return retVal;
        }

        /// <summary>
        /// Writes one model's segments under lockObj: first deletes removed segments for model
        /// mdId, then inserts or updates the rest, storing each result back into the list.
        /// </summary>
        private void setAllSegments(
            phdBaseListCl<ModelDeckSegmentStruc> segments,
            int mdId)
        {
            ModelDeckSegmentStruc tmpStruc = new ModelDeckSegmentStruc();
            bool opened = false;

            lock (lockObj)
            {
                try
                {

                    opened = OpenConn();
                    // first delete the ones that should be deleted
                    segParentId = mdId;
                    // Deletes run before upserts, and must follow the segParentId assignment just
                    // above.
                    DeleteMdSegments(segments);

                    // now update or insert 
                    for (int i = 0; i < segments.Count; i++)
                    {
                        tmpStruc = segments[i];
                        switch (tmpStruc.Status)
                        {
                            case RecordStatus.Clean:
                                break;
                            case RecordStatus.Insert:
                                // New segments are tied to the parent model's id, which for a
                                // just-inserted model is the id returned by UpsertTable.
                                tmpStruc.ModelDeckId = mdId;
                                tmpStruc.ModelDeckSegmentId =
                                  UpsertSegmentsTable(ref tmpStruc, tmpStruc.Sequence,
                                  PhdAdoClass);
                                // Writes the updated segment back into the list so its new id and
                                // Clean status are kept.
                                segments[i] = tmpStruc;
                                break;
                            case RecordStatus.Change:
                                UpsertSegmentsTable(ref tmpStruc, tmpStruc.Sequence,
                                  PhdAdoClass);
                                segments[i] = tmpStruc;
                                break;
                        }
                    }
                    // Cleared here too in case DeleteMdSegments sent nothing and left entries
                    // behind.
                    segments.DeletedList.Clear();
                }
                catch (Exception err)
                {
                    PhdAdoClass.TransactionError = true;
                    throw new Exception(err.Message);
                }
                finally
                { CloseConn(opened); }
            }
        }

        /// <summary>
        /// Collects segment ids to delete into a one-column table and, only when there is at least
        /// one, sends them in one procedure call for the current parent model.
        /// </summary>
        private void DeleteMdSegments(phdBaseListCl<ModelDeckSegmentStruc> segList)
        {
            DataTable dt = CreateDeleteTable();
            if (FillDeleteTable(dt, segList))
            {
                // The parent id is the model id that setAllSegments received.
                DoTheDelete(segParentId, dt);
                segList.DeletedList.Clear();
            }
            dt.Rows.Clear();
            dt = null;
        }
        /// <summary>
        /// Adds a row for each id in DeletedList and for each live segment with Delete status,
        /// removing the latter from the list; returns true when any row was added.
        /// </summary>
        private bool FillDeleteTable(DataTable dt, phdBaseListCl<ModelDeckSegmentStruc> segList)
        {
            bool retVal = false;
            DataRow tmpRow;

            for (int i = 0; i < segList.DeletedList.Count; i++)
            {
                tmpRow = dt.NewRow();
                tmpRow[0] = segList.DeletedList[i].ModelDeckSegmentId;
                dt.Rows.Add(tmpRow);
            }

            for (int i = 0; i < segList.Count; i++)
            {
                if (segList[i].Status == RecordStatus.Delete)
                {
                    tmpRow = dt.NewRow();
                    tmpRow[0] = segList[i].ModelDeckSegmentId;
                    dt.Rows.Add(tmpRow);
                    // After RemoveAt the next item shifts into index i, so i is stepped back to
                    // recheck it; for example with [A(Delete), B(Clean)], A is removed, i becomes
                    // -1, then 0, and B is checked.
                    segList.RemoveAt(i);
                    i--;
                }
            }

            if (dt.Rows.Count > 0)
                retVal = true;

            return retVal;
        }

        /// <summary>
        /// Builds the single Int32 column table whose layout must match the table type named in
        /// DoTheDelete.
        /// </summary>
        private DataTable CreateDeleteTable()
        {
            DataTable dt = new DataTable();
            DataColumn dc = new DataColumn("CaseId",
             System.Type.GetType("System.Int32"));
            dt.Columns.Add(dc);
            return dt;

        }

        /// <summary>
        /// Passes the model id and the id table to the segment delete procedure as a typed
        /// table-valued parameter; errors are rethrown with the message only.
        /// </summary>
        private void DoTheDelete(int modelDeckId, DataTable dt)
        {
            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter("inModelDeckId", modelDeckId);
            PhdAdoClass.AddTableParameterByType(
               "inTable", "RptData.CaseIdType", dt);
            PhdAdoClass.CmdType = CommandType.StoredProcedure;
            PhdAdoClass.CmdText = "modelDecks.DeleteDeckSegment";

            try
            {
                PhdAdoClass.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }


        /// <summary>
        /// Upserts one segment and returns the value from the last parameter, outAutoId, which
        /// SetupSegmentUpdate adds last; the struc is then marked Clean.
        /// </summary>
        private int UpsertSegmentsTable(
            ref ModelDeckSegmentStruc struc,
            int ndx,
            PRIVARA.PhdSql.Framework.Dal.IPhdAdo phdAdo)
        {
            // ndx is written as the segment's sequence; setAllSegments passes the segment's own
            // Sequence value.
            SetupSegmentUpdate(struc, ndx, phdAdo);

            int retVal = phdAdo.ExecuteNonQueryOut(
                "dbo.Upsert_ModelDeckSegment",
                CommandType.StoredProcedure,
                phdAdo.Command.Parameters.Count - 1);

            struc.Status = RecordStatus.Clean;

            return retVal;
        }

        /// <summary>
        /// Fills the command with five segment inputs followed by the single output, in the order
        /// UpsertSegmentsTable relies on.
        /// </summary>
        private void SetupSegmentUpdate(
            ModelDeckSegmentStruc struc, int ndx,
            PRIVARA.PhdSql.Framework.Dal.IPhdAdo phdAdo)
        {
            phdAdo.clearParameters();
            phdAdo.AddInputParameter("inModelDeckSegmentId",
               struc.ModelDeckSegmentId);
            phdAdo.AddInputParameter("inModelDeckId",
              struc.ModelDeckId);
            phdAdo.AddInputParameter("inSequence",
              ndx);
            phdAdo.AddInputParameter("inLength",
              struc.Length);
            phdAdo.AddInputParameter("inSegmentValue",
              struc.SegmentValue);
            phdAdo.AddOutputParameter<int>(
               "outAutoId");
        }
        /// <summary>
        /// Fills the command with the model's inputs and, last, two outputs; UpsertTable reads
        /// those outputs by position, so any new input must be added before them.
        /// </summary>
        private void SetupUpdate(
            ModelDeckModelsStruc struc,
            int deckTypeId,
            PRIVARA.PhdSql.Framework.Dal.IPhdAdo phdAdo)
        {

            phdAdo.clearParameters();

            phdAdo.AddInputParameter("inModelDeckId",
               struc.ModelDeckId);
            // Models saved here are always sent as published.
            phdAdo.AddInputParameter("inIsPublished",
               true);
            if (struc.Label == null)
                struc.Label = "Auto Added, Published Model";
            phdAdo.AddInputParameter("inLabel",
               struc.Label);

            // A model without its own deck type takes the parent deck type id.
            if (struc.DeckTypesId <= 0)
                struc.DeckTypesId = deckTypeId;

            // For the two AOIT deck types the product is always sent as the no-product value,
            // whatever the model holds.
            if (struc.DeckTypesId == (int)Deck_Types.AOIT_PER ||
                struc.DeckTypesId == (int)Deck_Types.AOIT_CE)
                phdAdo.AddInputParameter("inCorpProductId",
                    (int)Corp_Products.NO_PRODUCT);
            else
                phdAdo.AddInputParameter("inCorpProductId",
                    struc.CorpProductId);

            phdAdo.AddInputParameter("inDeckTypesId",
               struc.DeckTypesId);
            phdAdo.AddInputParameter("inAction",
               (int)struc.Action);
            phdAdo.AddInputParameter("inCapValue",
               struc.CapValue);
            phdAdo.AddInputParameter("inDoNotApplyCap",
               struc.DoNotApplyCap);
            // On insert the start date is reset to a hard link with id -1, so the procedure
            // creates a new link date row whose id comes back in outAutoLdId.
            if (struc.Status == RecordStatus.Insert)
            {
                struc.LinkDateId = -1;
                struc.StartDate.Clear();
                struc.StartDate.LinkType = Link_DatesEnum.Link_Hard;
                struc.StartDate.LinkDateId = -1;
                struc.StartDate.Status = RecordStatus.Insert;
            }

            phdAdo.AddInputParameter(
            "inLinkDateId", struc.StartDate.LinkDateId);
            phdAdo.AddInputParameter(
            "inCaseCaseId", struc.StartDate.CaseCaseId);
            phdAdo.AddInputParameter(
            "inLinkDate", struc.StartDate.LinkDate);
            phdAdo.AddInputParameter(
            "inLinkType", (int)struc.StartDate.LinkType);
            phdAdo.AddInputParameter(
            "inOffset", struc.StartDate.Offset);
            phdAdo.AddInputParameter(
            "inProductId", struc.StartDate.ProductId);
            phdAdo.AddInputParameter(
            "inLinkSegment", struc.StartDate.LinkSegment);
            phdAdo.AddInputParameter(
            "inCumVal", struc.StartDate.CumVal);
            phdAdo.AddInputParameter("inCurrencyId",
               struc.CurrencyId);

            phdAdo.AddInputParameter("inFixedEscalation",
               struc.FixedEscalation);
            phdAdo.AddInputParameter("inUntilMajorCap",
               struc.UntilMajorCap);

            phdAdo.AddInputParameter("inUnitId",
               struc.UnitId);
            phdAdo.AddInputParameter("inDUnitId",
              struc.DUnitId);

            phdAdo.AddInputParameter("inIsEnergy",
               struc.IsEnergy);


            // These two must stay the last parameters; UpsertTable reads them at Count - 2 and
            // Count - 1.
            phdAdo.AddOutputParameter<int>(
               "outAutoId");
            phdAdo.AddOutputParameter<int>(
               "outAutoLdId");

        }

        /// <summary>
        /// Runs the model upsert and returns the model id from the first output; for inserts it
        /// also copies the new model id and link date id onto the struc.
        /// </summary>
        private int UpsertTable(
            ref ModelDeckModelsStruc struc,
            int deckTypeId,
            PRIVARA.PhdSql.Framework.Dal.IPhdAdo phdAdo)
        {
            int retVal = 0;
            int linkId = 0;

            SetupUpdate(struc, deckTypeId, phdAdo);
            // SetupUpdate adds 22 inputs and 2 outputs, so ndx is 24 and the outputs are read at
            // indexes 22 and 23.
            int ndx = phdAdo.Command.Parameters.Count;
            phdAdo.ExecuteNonQueryOut(
                "dbo.Upsert_ModelDeckModels",
                CommandType.StoredProcedure,
                ndx - 2, ndx - 1,
                ref retVal, ref linkId);

            // Only inserts take the returned ids; for changes the existing ids stay as they were.
            if (struc.Status == RecordStatus.Insert)
            {
                struc.StartDate.LinkDateId = linkId;
                struc.ModelDeckId = retVal;
                struc.LinkDateId = linkId;
            }

            struc.Status = RecordStatus.Clean;

            return retVal;
        }
        /// <summary>
        /// Deletes one model row by its id with a parameterized text command; errors are rethrown
        /// with the message only.
        /// </summary>
        private void deleteByPk(ModelDeckModelsStruc struc)
        {

            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter("inModelDeckId", struc.ModelDeckId);
            PhdAdoClass.CmdType = CommandType.Text;
            PhdAdoClass.CmdText = "delete from Model.Deck where (ModelDeckId = @inModelDeckId);";

            try
            {
                PhdAdoClass.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Points the shared command at the full-load procedure with no parameters; getAll must
        /// call it before reading because other methods leave their own settings on the command.
        /// </summary>
        private void PrepRead()
        {
            PhdAdoClass.clearParameters();
            // ---------------------------------
            // the where clause go in the stored procedure
            // ---------------------------------
            PhdAdoClass.CmdType = CommandType.StoredProcedure;
            PhdAdoClass.CmdText = "modelDecks.LoadModelDeckTypes";
        }

        /// <summary>
        /// Reads a single result set, creating one deck type per row with no models, using only the
        /// two deck-level ordinals.
        /// </summary>
        private void ReadDeckRows()
        {
            bool fillIndex = false;
            PhdAdoClass.ExecuteReader();
            PrimeOrdinals(true);
            fillIndex = PhdAdoClass.Read();
            while (fillIndex)
            {
                fillWorkStruct();
                workList.AddFromRead(workStruct);
                fillIndex = PhdAdoClass.Read();
            }
        }

        /// <summary>
        /// Expects two result sets: in-use model ids, then rows ordered so each label's rows and
        /// each model's rows are contiguous. A new label starts a deck type, a new model id starts
        /// a model, and each row with a positive segment id adds a segment.
        /// </summary>
        private void ReadRows()
        {
            bool fillIndex = false;
            string lblIndex;
            string currentLblIndex = String.Empty;
            int modelDeckId;
            int currModelDeckId = -1;
            ModelDeckModelsStruc mdStruc;
            phdBaseListCl<ModelDeckModelsStruc> modelList = null;
            phdBaseListCl<ModelDeckSegmentStruc> segList = null;
            PhdAdoClass.ExecuteReader();
            // FillInUseIds consumes the whole first result set, so NextResultSet must follow
            // before ordinals are read.
            FillInUseIds();
            PhdAdoClass.NextResultSet();
            PrimeOrdinals();
            fillIndex = PhdAdoClass.Read();
            while (fillIndex)
            {
                lblIndex = PhdAdoClass.GetString(
                   ModelsOrdinals.mdt_ModelDeckLabelPos).Trim();
                // Grouping relies on ordering: rows labelled A, A, B, A would give two separate A
                // deck types.
                if (!lblIndex.Equals(currentLblIndex))
                {
                    fillWorkStruct();
                    workList.AddFromRead(workStruct);
                    modelList = workStruct.ModelDeckList;
                    currentLblIndex = lblIndex;
                }
                modelDeckId = PhdAdoClass.GetInt32(
                    ModelsOrdinals.md_ModelDeckIdPos);
                // A row with no positive model id represents a deck type without models, so only
                // the deck type is kept.
                if (modelDeckId > 0)
                {
                    if (modelDeckId != currModelDeckId)
                    {
                        mdStruc = FillMdWorkStruc();
                        modelList.AddFromRead(mdStruc);
                        currModelDeckId = modelDeckId;
                        segList = mdStruc.SegmentList;
                    }
                    ModelDeckSegmentStruc tmpSegStruc =
                        fillSegStruct();
                    // A model row with no positive segment id adds the model but no segment.
                    if (tmpSegStruc.ModelDeckSegmentId > 0)
                        segList.AddFromRead(tmpSegStruc);
                }
                fillIndex = PhdAdoClass.Read();
            }
            // set the isUsed flags
            for (int i = 0; i < workList.Count; i++)
            {
                for (int j = 0; j < workList[i].ModelDeckList.Count; j++)
                {
                    if (inUseIdList.BinarySearch(
                        workList[i].ModelDeckList[j].ModelDeckId) >= 0)
                        workList[i].ModelDeckList[j].IsUsed = true;

                }
            }
        }

        /// <summary>
        /// Reuses the list when it exists, reads the first column of every row in the current
        /// result set, and sorts it so BinarySearch in ReadRows works.
        /// </summary>
        private void FillInUseIds()
        {
            if (ReferenceEquals(inUseIdList, null))
                inUseIdList = new List<int>();
            else
                inUseIdList.Clear();

            while (PhdAdoClass.Read())
                inUseIdList.Add(PhdAdoClass.GetInt32(0));

            inUseIdList.Sort();
        }

        /// <summary>
        /// Caches column positions by name in ModelsOrdinals; with deckOnly set, only the label and
        /// deck type id positions are refreshed and the model positions keep earlier values.
        /// </summary>
        private void PrimeOrdinals(bool deckOnly = false)
        {
            ModelsOrdinals.mdt_DeckTypeIdPos =
                PhdAdoClass.GetOrdinal("mdt_DeckTypeId");
            ModelsOrdinals.mdt_ModelDeckLabelPos =
               PhdAdoClass.GetOrdinal("mdt_ModelDeckLabel");
            if (!deckOnly)
            {
                ModelsOrdinals.md_ModelDeckIdPos =
                  PhdAdoClass.GetOrdinal("md_ModelDeckId");
                ModelsOrdinals.md_ActionPos =
                  PhdAdoClass.GetOrdinal("md_Action");
                ModelsOrdinals.md_CapValuePos =
                  PhdAdoClass.GetOrdinal("md_CapValue");
                ModelsOrdinals.ma_ProductIdPos =
                  PhdAdoClass.GetOrdinal("ma_ProductId");
                ModelsOrdinals.md_DoNotApplyCapPos =
                  PhdAdoClass.GetOrdinal("md_DoNotApplyCap");
                ModelsOrdinals.md_IsPublishedPos =
                  PhdAdoClass.GetOrdinal("md_IsPublished");
                ModelsOrdinals.ma_LabelPos =
                  PhdAdoClass.GetOrdinal("ma_Label");
                ModelsOrdinals.md_LinkDateIdPos =
                  PhdAdoClass.GetOrdinal("md_LinkDateId");
                ModelsOrdinals.md_FixedEscalationPos =
                  PhdAdoClass.GetOrdinal("md_FixedEscalation");
                ModelsOrdinals.md_UntilMajorCapPos =
                  PhdAdoClass.GetOrdinal("md_UntilMajorCap");
                ModelsOrdinals.ma_DeckTypeIdPos =
                  PhdAdoClass.GetOrdinal("ma_DeckTypeId");
                ModelsOrdinals.ma_CurrencyIdPos =
                  PhdAdoClass.GetOrdinal("ma_CurrencyId");
                ModelsOrdinals.md_UnitIdPos =
                  PhdAdoClass.GetOrdinal("md_UnitId");
                ModelsOrdinals.md_DUnitIdPos =
                  PhdAdoClass.GetOrdinal("md_DUnitId");
                ModelsOrdinals.md_UnitLabelPos =
                  PhdAdoClass.GetOrdinal("md_UnitLabel");
                ModelsOrdinals.md_DUnitLabelPos =
                  PhdAdoClass.GetOrdinal("md_DUnitLabel");

                ModelsOrdinals.ld_LinkDateIdPos =
                  PhdAdoClass.GetOrdinal("ld_LinkDateId");
                ModelsOrdinals.ld_LinkDatePos =
                  PhdAdoClass.GetOrdinal("ld_LinkDate");
                ModelsOrdinals.ld_CaseCaseIdPos =
                  PhdAdoClass.GetOrdinal("ld_CaseCaseId");
                ModelsOrdinals.ld_CumValPos =
                  PhdAdoClass.GetOrdinal("ld_CumVal");
                ModelsOrdinals.ld_LinkSegmentPos =
                  PhdAdoClass.GetOrdinal("ld_LinkSegment");
                ModelsOrdinals.ld_LinkTypePos =
                  PhdAdoClass.GetOrdinal("ld_LinkType");
                ModelsOrdinals.ld_OffsetPos =
                  PhdAdoClass.GetOrdinal("ld_Offset");
                ModelsOrdinals.ld_ProductIdPos =
                  PhdAdoClass.GetOrdinal("ld_ProductId");

                ModelsOrdinals.mds_ModelDeckSegmentIdPos =
                  PhdAdoClass.GetOrdinal("mds_ModelDeckSegmentId");
                ModelsOrdinals.mds_ModelDeckIdPos =
                  PhdAdoClass.GetOrdinal("mds_ModelDeckId");
                ModelsOrdinals.mds_LengthPos =
                  PhdAdoClass.GetOrdinal("mds_Length");
                ModelsOrdinals.mds_SegmentValuePos =
                  PhdAdoClass.GetOrdinal("mds_SegmentValue");
                ModelsOrdinals.mds_SequencePos =
                  PhdAdoClass.GetOrdinal("mds_Sequence");
                ModelsOrdinals.cp_LabelPos =
                    PhdAdoClass.GetOrdinal("cp_Label");
                ModelsOrdinals.md_IsEnergyPos =
                    PhdAdoClass.GetOrdinal("IsEnergy");
            }
        }


        /// <summary>
        /// Starts a new deck type from the current row's label (trimmed) and type id, with an empty
        /// model list for ReadRows to fill.
        /// </summary>
        protected override void fillWorkStruct()
        {
            workStruct = new ModelDeckTypesStruc();

            workStruct.ModelDeckLabel =
                PhdAdoClass.GetString(
                   ModelsOrdinals.mdt_ModelDeckLabelPos).Trim();
            workStruct.ModelDeckTypesId =
                PhdAdoClass.GetInt32(ModelsOrdinals.mdt_DeckTypeIdPos);
            workStruct.ModelDeckList = new phdBaseListCl<ModelDeckModelsStruc>();
        }
        /// <summary>
        /// Builds a model from the current row, including its start-date link fields, with IsUsed
        /// false and an empty segment list; ReadRows sets IsUsed afterwards.
        /// </summary>
        protected ModelDeckModelsStruc FillMdWorkStruc()
        {
            ModelDeckModelsStruc tmpStruc = new ModelDeckModelsStruc();

            tmpStruc.ModelDeckId = PhdAdoClass.GetInt32(
                ModelsOrdinals.md_ModelDeckIdPos);
            tmpStruc.IsPublished = PhdAdoClass.GetBoolean(
                ModelsOrdinals.md_IsPublishedPos);
            tmpStruc.Label = PhdAdoClass.GetString(
                ModelsOrdinals.ma_LabelPos).Trim();
            tmpStruc.CorpProductId = PhdAdoClass.GetInt32(
                ModelsOrdinals.ma_ProductIdPos);
            tmpStruc.Action = (Deck_ActionsEnum)PhdAdoClass.GetInt32(
                ModelsOrdinals.md_ActionPos);
            tmpStruc.DeckTypesId = PhdAdoClass.GetInt32(
                ModelsOrdinals.ma_DeckTypeIdPos);
            tmpStruc.CapValue = PhdAdoClass.GetDouble(
                ModelsOrdinals.md_CapValuePos);
            tmpStruc.DoNotApplyCap = PhdAdoClass.GetBoolean(
                ModelsOrdinals.md_DoNotApplyCapPos);
            tmpStruc.FixedEscalation = PhdAdoClass.GetBoolean(
                ModelsOrdinals.md_FixedEscalationPos);
            tmpStruc.UntilMajorCap = PhdAdoClass.GetBoolean(
                ModelsOrdinals.md_UntilMajorCapPos);
            // Product labels are trimmed and underscores become spaces.
            tmpStruc.ProductLabel = PhdAdoClass.GetString(
                 ModelsOrdinals.cp_LabelPos).Trim().Replace("_", " ");

            tmpStruc.StartDate = new CorpLinkDateStruc();
            tmpStruc.StartDate.LinkDate = PhdAdoClass.GetDateTime(
                ModelsOrdinals.ld_LinkDatePos);
            tmpStruc.LinkDateId = PhdAdoClass.GetInt32(
                ModelsOrdinals.ld_LinkDateIdPos);

            tmpStruc.CurrencyId = PhdAdoClass.GetInt32(
                ModelsOrdinals.ma_CurrencyIdPos);

            tmpStruc.UnitId = PhdAdoClass.GetInt32(
               ModelsOrdinals.md_UnitIdPos);
            tmpStruc.DUnitId = PhdAdoClass.GetInt32(
               ModelsOrdinals.md_DUnitIdPos);
            tmpStruc.UnitLabel = PhdAdoClass.GetString(
               ModelsOrdinals.md_UnitLabelPos).Trim();
            tmpStruc.DUnitLabel = PhdAdoClass.GetString(
               ModelsOrdinals.md_DUnitLabelPos).Trim();
            tmpStruc.IsEnergy = PhdAdoClass.GetBoolean(
             ModelsOrdinals.md_IsEnergyPos);

            // The start date takes its link date id from the model's own link date id column, not
            // the ld_LinkDateId position read separately.
            tmpStruc.StartDate.LinkDateId = tmpStruc.LinkDateId;
            tmpStruc.StartDate.CaseCaseId =
                PhdAdoClass.GetInt32(ModelsOrdinals.ld_CaseCaseIdPos);
            tmpStruc.StartDate.CumVal =
                PhdAdoClass.GetDouble(ModelsOrdinals.ld_CumValPos);
            tmpStruc.StartDate.LinkSegment =
                PhdAdoClass.GetInt32(ModelsOrdinals.ld_LinkSegmentPos);
            tmpStruc.StartDate.LinkType =
                (Link_DatesEnum)PhdAdoClass.GetInt32(ModelsOrdinals.ld_LinkTypePos);
            tmpStruc.StartDate.Offset =
                PhdAdoClass.GetInt32(ModelsOrdinals.ld_OffsetPos);
            tmpStruc.StartDate.ProductId =
                PhdAdoClass.GetInt32(ModelsOrdinals.ld_ProductIdPos);

            tmpStruc.IsUsed = false;
            tmpStruc.SegmentList = new phdBaseListCl<ModelDeckSegmentStruc>();

            return tmpStruc;
        }

        /// <summary>
        /// Builds a segment from the current row and marks it Clean so an unchanged reload is not
        /// written back on save.
        /// </summary>
        private ModelDeckSegmentStruc fillSegStruct()
        {
            ModelDeckSegmentStruc tmpStruc = new ModelDeckSegmentStruc();

            tmpStruc.ModelDeckSegmentId =
                PhdAdoClass.GetInt32(ModelsOrdinals.mds_ModelDeckSegmentIdPos);
            tmpStruc.ModelDeckId = PhdAdoClass.GetInt32(
                ModelsOrdinals.mds_ModelDeckIdPos);
            tmpStruc.Length = PhdAdoClass.GetInt32(ModelsOrdinals.mds_LengthPos);
            tmpStruc.SegmentValue = PhdAdoClass.GetDouble(
                ModelsOrdinals.mds_SegmentValuePos);
            tmpStruc.Sequence = PhdAdoClass.GetInt32(
                ModelsOrdinals.mds_SequencePos);
            tmpStruc.Status = RecordStatus.Clean;

            return tmpStruc;
        }

        /// <summary>
        /// Opens the shared connection only when it is not already open and returns true only in
        /// that case; the caller passes the result to CloseConn.
        /// </summary>
        private bool OpenConn()
        {
            bool opened = false;

            if (PhdAdoClass.State != ConnectionState.Open)
            {
                PhdAdoClass.openConnection();
                opened = true;
            }

            return opened;
        }

        /// <summary>
        /// Closes only when this caller opened the connection, so nested calls leave an outer
        /// caller's connection open.
        /// </summary>
        private void CloseConn(bool opened)
        {
            if (opened && PhdAdoClass.State == ConnectionState.Open)
                PhdAdoClass.closeConnection();
        }

        /// <summary>
        /// Sets the table name and schema, starts the sequence generator, then loads the currency
        /// and unit lookup lists from their shared classes.
        /// </summary>
        private void setupSqlStatements()
        {

            TableName = "ModelDeck";

            buildTableSchema();

            seqGenerator = new PRIVARA.Common.SequenceGenerator(-1, -1);

            LoadCurrencyList();
            LoadUnitsList();
        }

        /// <summary>
        /// Returns true when at least one row in the stream deck link table refers to the given
        /// model deck id.
        /// </summary>
        public bool InUse(int modelDeckId)
        {
            bool answerIs = false;

            string sqlText =
              @"select count(*) " +
              "          from Model.MM_StreamDeckModelDeck mm " +
              "          where mm.ModelDeckId = @inId;";

            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter("inId", modelDeckId);

            try
            {
                // Opens directly rather than through OpenConn, and the finally block closes
                // whenever the state is not Closed, whoever opened it.
                PhdAdoClass.openConnection();
                int tableCount = PhdAdoClass.ExecuterScalar<int>(
                    sqlText, CommandType.Text);

                if (tableCount > 0)
                    answerIs = true;
            }
            catch (Exception ex)
            {
                throw new Exception(
                   "Unable to check the assignment of the Model.", ex);
            }
            finally
            {
                if (PhdAdoClass.State != ConnectionState.Closed)
                    PhdAdoClass.closeConnection();
            }

            return answerIs;
        }

        #region "Event handling"
        /// <summary>
        /// Forwards a list add as the added event with this table as sender and marks the list
        /// dirty.
        /// </summary>
        override protected void
          ListAddEventHandler(object sender, ModelDeckTypesStruc data)
        {
            PhdDbEventArgs<ModelDeckTypesStruc> evnt =
              new PhdDbEventArgs<ModelDeckTypesStruc>(data, "ModelDeckTypesList");
            evMgr.Fire<ModelDeckTypesEvEnum,
              PhdDbEventArgs<ModelDeckTypesStruc>>(
              ModelDeckTypesEvEnum.ModelDeckListAdded, this, evnt);
            workList.ListDirty = true;
        }

        /// <summary>
        /// Forwards a list change as the changed event and marks the list dirty.
        /// </summary>
        override protected void
          ListChangeEventHandler(object sender, ModelDeckTypesStruc data)
        {
            PhdDbEventArgs<ModelDeckTypesStruc> evnt =
              new PhdDbEventArgs<ModelDeckTypesStruc>(data, "ModelDeckTypesList");
            evMgr.Fire<ModelDeckTypesEvEnum,
              PhdDbEventArgs<ModelDeckTypesStruc>>(
              ModelDeckTypesEvEnum.ModelDeckListChanged, this, evnt);
            workList.ListDirty = true;
        }

        /// <summary>
        /// Forwards a list delete as the deleted event and marks the list dirty.
        /// </summary>
        override protected void
          ListDeleteEventHandler(object sender, ModelDeckTypesStruc data)
        {
            PhdDbEventArgs<ModelDeckTypesStruc> evnt =
              new PhdDbEventArgs<ModelDeckTypesStruc>(data, "ModelDeckTypeList");
            evMgr.Fire<ModelDeckTypesEvEnum,
              PhdDbEventArgs<ModelDeckTypesStruc>>(
              ModelDeckTypesEvEnum.ModelDeckListDeleted, this, evnt);
            workList.ListDirty = true;
        }
        #endregion "Event handling"


        // build the table schema
        protected void buildTableSchema()
        {
            // Defines the in-memory table's columns; only ModelDeckId passes true as the third
            // argument.
            createDataTable("ModelDeck");
            buildTableSchema("ModelDeckId", "int", true);
            buildTableSchema("Protection", "bool");
            buildTableSchema("Label", "string");
            buildTableSchema("CorpProductId", "int");
            buildTableSchema("Action", "int");
            buildTableSchema("StartDate", "date");
            buildTableSchema("CapValue", "double");
            buildTableSchema("DoNotApplyCap", "bool");
            buildTableSchema("CorpQualfierTypeId", "int");
            buildTableSchema("RowAction", "int");
        }
        #region "load drop down lists"
        /// <summary>
        /// Refreshes the shared unit class and copies its rows into this instance's own list, so
        /// later unit changes are not seen until a new instance is built.
        /// </summary>
        private void LoadUnitsList()
        {
            CorpUnitClass corpUnitsClass = CorpUnitClass.CorpUnitClassInstance;
            CorpUnitStruc tmpStruc;

            corpUnitsClass.getAll();

            unitsList = new phdBaseListCl<CorpUnitStruc>();
            for (int i = 0; i < corpUnitsClass.Count; i++)
            {
                tmpStruc = corpUnitsClass.WorkList[i];
                unitsList.AddFromRead(tmpStruc);
            }
        }

        /// <summary>
        /// Refreshes the shared currency class and copies its rows into this instance's own list,
        /// fixed from then on for this instance.
        /// </summary>
        private void LoadCurrencyList()
        {
            CorpCurrencyClass corpCurrencyClass = CorpCurrencyClass.CorpCurrencyClassInstance;
            CorpCurrencyStruc tmpStruc = new CorpCurrencyStruc();

            


            corpCurrencyClass.getAll();

            currencyList = new phdBaseListCl<CorpCurrencyStruc>();
            for (int i = 0; i < corpCurrencyClass.Count; i++)
            {
                tmpStruc = corpCurrencyClass.WorkList[i];
                currencyList.AddFromRead(tmpStruc);
            }
        }
        #endregion "load drop down lists"
    }

}
