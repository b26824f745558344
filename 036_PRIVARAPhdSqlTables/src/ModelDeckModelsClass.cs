/*
 * Loads and saves model decks together with their ordered segments, through one shared ADO helper
 * (PhdAdoClass). The read methods load a SQL command and then call ReadRows, which turns the
 * joined result set into one deck per ModelDeckId, each holding its segment rows. The write path
 * runs from setAll or setById to SetRow, then to UpsertTable or deleteByPk, and then to
 * setAllSegments, which deletes, inserts or updates segments through DeleteMdSegments and
 * UpsertSegmentsTable. Every public call opens the connection only if it is closed and closes only
 * what it opened, so nested calls reuse one connection. Writes are serialised on a per-instance
 * lock.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Data;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.EventManager;
namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// Table wrapper for model decks, built on phdSqlBaseTable. Callers use either the shared
    /// singleton or a separate instance bound to a named DAL. Results are held in the inherited
    /// workList, which every read clears and then refills.
    /// </summary>
    public class ModelDeckModelsClass : phdSqlBaseTable<ModelDeckModelsStruc>
    {
        /// <summary>
        /// This is the one instance of the singleton pattern
        /// </summary>
        private static readonly ModelDeckModelsClass instance = new ModelDeckModelsClass();
        /// <summary>
        /// Lock object to manage multiple thread issues
        /// </summary>
        private Object lockObj;

        /// <summary>
        /// This is the (Singleton) instance of this class.
        /// </summary>
        public static ModelDeckModelsClass ModelDeckModelsClassInstance
        {
            // The instance is created once, by the static field initialiser, with the
            // parameterless constructor.
            get { return instance; }
        }

        /// <summary>
        /// Created by setupSqlStatements with (-1, -1) for each instance.
        /// </summary>
        public SequenceGenerator seqGenerator;

        /// <summary>
        /// Returns a new, independent instance for the given DAL label, with its own lock and
        /// workList, rather than the shared singleton.
        /// </summary>
        public static ModelDeckModelsClass ModelDeckModelsClassNewInstance(string dalLabel)
        {
            return new ModelDeckModelsClass(dalLabel);
        }

        /// <summary>
        /// select statement to load all relevant fields in the master tables
        /// </summary>
        private string selectCode = @"select ma.ModelDeckId, ma.CurrencyId, ma.NUnitId [UnitId],
               ma.Label, ma.DeckTypeId, ma.ProductId,
               md.Action, md.CapValue, md.DoNotApplyCap,
               ld.LinkDateId, ld.CaseCaseId, ld.LinkDate, ld.LinkType,
               ld.Offset, ld.ProductId [ld_ProductId], ld.LinkSegment, ld.CumVal,
               md.FixedEscalation, md.UntilMajorCap,
               mds.ModelDeckSegmentId, mds.Sequence, mds.Length,
               mds.SegmentValue, mds.CustomInterest,
               cp.Label [cp_Label],
               isnull(mm.ModelDeckId, 0) [MM_LinkId],
               md.IsEnergy
        from Model.Attributes ma
        inner join Model.Deck md on 
          md.ModelDeckId = ma.ModelDeckId
        inner join corp.LinkDate ld on 
          ld.LinkDateId = md.LinkDateId
        inner join Corp.product cp on 
          cp.CorpProductId = ma.ProductId
        left outer join Model.DeckSegment mds on 
          mds.ModelDeckId = md.ModelDeckId
        left outer join Model.MM_StreamDeckModelDeck mm on 
          mm.ModelDeckId = md.ModelDeckId
        #whereClause#
        order by ma.Label, ma.DeckTypeId, ma.ProductId, mds.Sequence; ";

        #region contructor(s)

        /// <summary>
        /// Both constructors build the schema first and then create the lock that guards the write
        /// methods.
        /// </summary>
        internal ModelDeckModelsClass()
        {
            setupSqlStatements();
            lockObj = new Object();
        }
        internal ModelDeckModelsClass(string dalLabel)
            : base(dalLabel)
        {
            setupSqlStatements();
            lockObj = new Object();
        }
        #endregion

        #region Get
        /// <summary>
        /// getAll
        /// </summary>
        /// <returns>an entire phd Sql table</returns>
        public override phdBaseListCl<ModelDeckModelsStruc> getAll()
        {
            // Tracks whether this call opened the connection, so that finally closes only a
            // connection it opened itself.
            bool CloseConn = false;

            // Loads the select with the #whereClause# token replaced by an empty string, so that
            // every deck is read.
            PrepRead();
            this.Clear();

            try
            {
                CloseConn = OpenConn();
                ReadRows();
            }
            catch (Exception ex)
            {
                // Wraps any read or connection failure, keeping the original exception as
                // InnerException.
                throw new Exception("Unable to read the Model.Deck table.", ex);
            }
            finally
            {
                this.CloseConn(CloseConn);
            }

            return workList;
        }

        /// <summary>
        /// getByPk
        /// </summary>
        /// <param name="struc">The primary key</param>
        /// <returns>entire phd Sql table</returns>
        public override phdBaseListCl<ModelDeckModelsStruc> getByPk(ModelDeckModelsStruc struc)
        {
            bool CloseConn = false;

            // Parameters are cleared first because PhdAdoClass is shared by every command this
            // class sends. Parameters left over from an earlier call would go out with this query.
            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter<int>("inModelDeckId", struc.ModelDeckId);
            PhdAdoClass.CmdType = CommandType.Text;
            // Filters on md.ModelDeckId. Because segments are left-joined, one deck id can still
            // return several rows, one per segment, and ReadRows folds them into one struct.
            PhdAdoClass.CmdText = selectCode.Replace("#whereClause#", " where (md.ModelDeckId = @inModelDeckId) ");

            this.Clear();

            try
            {
                CloseConn = OpenConn();
                ReadRows();
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to read the ModelDeck table, by PK.", ex);
            }
            finally
            {
                this.CloseConn(CloseConn);
            }

            return workList;
        }

        /// <summary>
        /// getByDeckType
        /// </summary>
        /// <param name="struc">The Deck Type Id</param>
        /// <returns>entire phd Sql table</returns>
        public phdBaseListCl<ModelDeckModelsStruc> getByDeckType(ModelDeckModelsStruc struc)
        {
            bool CloseConn = false;

            PhdAdoClass.clearParameters();
            // Only DeckTypesId is read from struc; its other fields are ignored.
            PhdAdoClass.AddInputParameter<int>("inDeckTypeId", struc.DeckTypesId);
            PhdAdoClass.CmdType = CommandType.StoredProcedure;
            // Calls a stored procedure instead of selectCode. ReadRows and PrimeOrdinals look
            // columns up by name, so the procedure must return the same column names and aliases
            // as selectCode, such as UnitId, ld_ProductId, cp_Label and MM_LinkId.
            PhdAdoClass.CmdText = "ModelDecks.LoadModelDeckByDeckType";

            this.Clear();

            try
            {
                CloseConn = OpenConn();
                ReadRows();
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to read the ModelDeck table, by Deck Type.", ex);
            }
            finally
            {
                this.CloseConn(CloseConn);
            }

            return workList;
        }

        /// <summary>
        /// getByLabel
        /// </summary>
        /// <param name="label">The ModelDeck Label</param>
        /// <returns>entire phd Sql table</returns>
        public phdBaseListCl<ModelDeckModelsStruc> getByLabel(string label)
        {
            // Wraps the label in a cleared struct so that the struct overload does the actual
            // read.
            ModelDeckModelsStruc struc = new ModelDeckModelsStruc();
            struc.Clear();
            struc.Label = label;
            return getByLabel(struc);
        }

        /// <summary>
        /// getByLabel
        /// </summary>
        /// <param name="struc">The structure holding the label</param>
        /// <returns>entire phd Sql table</returns>
        public override phdBaseListCl<ModelDeckModelsStruc> getByLabel(ModelDeckModelsStruc struc)
        {
            bool CloseConn = false;

            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter<string>("inLabel", struc.Label);
            PhdAdoClass.CmdType = CommandType.Text;
            // The label goes in as a parameter, not as text spliced into the SQL. Several decks
            // can share a label, and each one becomes its own entry in workList.
            PhdAdoClass.CmdText = selectCode.Replace("#whereClause#", " where ma.Label = @inLabel ");

            this.Clear();

            try
            {
                CloseConn = OpenConn();
                ReadRows();
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to read the ModelDeck table, by PK.", ex);
            }
            finally
            {
                this.CloseConn(CloseConn);
            }

            return workList;
        }

        /// <summary>
        /// getByProduct
        /// </summary>
        /// <param name="struc">The Product Id</param>
        /// <returns>entire phd Sql table</returns>
        public phdBaseListCl<ModelDeckModelsStruc> getByProduct(ModelDeckModelsStruc struc)
        {
            bool CloseConn = false;

            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter<int>("inProductId", struc.CorpProductId);
            PhdAdoClass.CmdType = CommandType.Text;
            // Filters on the deck's own product (ma.ProductId), not on the link date's product
            // column.
            PhdAdoClass.CmdText = selectCode.Replace("#whereClause#", " where ma.ProductId = @inProductId ");

            this.Clear();

            try
            {
                CloseConn = OpenConn();
                ReadRows();
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to read the ModelDeck table, by Product.", ex);
            }
            finally
            {
                this.CloseConn(CloseConn);
            }

            return workList;
        }
        #endregion

        /// <summary>
        /// setAll
        /// </summary>
        public override void setAll()
        {
            // Holds each item taken from workList so it can be passed by ref to SetRow.
            ModelDeckModelsStruc struc = new ModelDeckModelsStruc();
            // Monitor is re-entrant. When SetRow reaches setAllSegments, which takes the same lock
            // on the same thread, it does not block.
            Monitor.Enter(lockObj);
            try
            {
                bool CloseConn = false;

                try
                {
                    // Opens the connection once for the whole batch. The nested OpenConn inside
                    // setAllSegments then finds it open and leaves closing to this call.
                    CloseConn = OpenConn();
                    // Walks the list backwards because a Delete-status item is removed from
                    // workList inside SetRow. Removing the current item shifts only the items
                    // already visited, so no index is skipped. With 3 items, the order is 2, 1, 0.
                    for (int i = workList.Count - 1; i >= 0; i--)
                    {
                        struc = workList[i];
                        SetRow(ref struc);
                    }
                    // Clears the deleted-items list once all rows have been written.
                    workList.DeletedList.Clear();
                }
                catch (Exception ex)
                {
                    // Marks the transaction on PhdAdoClass as failed before rethrowing. Only the
                    // message is kept; the original stack trace and inner exception are dropped.
                    PhdAdoClass.TransactionError = true;
                    throw new Exception(ex.Message);
                }
                finally
                {
                    this.CloseConn(CloseConn);
                }
            }
            finally
            {
                Monitor.Exit(lockObj);
            }
        }

        /// <summary>
        /// setById
        /// </summary>
        /// <param name="struc">the structure who's status to use in setting the row.</param>
        /// <returns>the structure after the row has been set</returns>
        public ModelDeckModelsStruc setById(ModelDeckModelsStruc struc)
        {
            // Same locking and connection pattern as setAll, but for a single struct passed in by
            // the caller.
            Monitor.Enter(lockObj);
            try
            {
                bool CloseConn = false;

                try
                {
                    CloseConn = OpenConn();
                    SetRow(ref struc);
                }
                catch (Exception ex)
                {
                    PhdAdoClass.TransactionError = true;
                    throw new Exception(ex.Message);
                }
                finally
                {
                    this.CloseConn(CloseConn);
                }
            }
            finally
            {
                Monitor.Exit(lockObj);
            }
            // Returns the struct as SetRow left it. After an insert it carries the new ModelDeckId
            // and Clean status.
            return struc;
        }

        /// <summary>
        /// SetRow: Row editting (insert, update, or delete based on the structure's action)
        /// </summary>
        private void SetRow(ref ModelDeckModelsStruc struc)
        {
            // Chooses the write by the record status. Any other status writes nothing.
            switch (struc.Status)
            {
                case RecordStatus.Clean:
                    // A clean deck is not rewritten, but its segments are still saved, because
                    // segments can be added, changed or deleted while the deck itself is
                    // unchanged.
                    setAllSegments(struc.SegmentList, struc.ModelDeckId);
                    break;

                case RecordStatus.Insert:
                    // insert the row, get the autoId
                    struc.ModelDeckId = UpsertTable(ref struc, PhdAdoClass);
                    // Segments are saved after the deck upsert so that new segments can be given
                    // the ModelDeckId the upsert has just returned.
                    setAllSegments(struc.SegmentList, struc.ModelDeckId);
                    break;

                case RecordStatus.Change:
                    // The return value is ignored here because the deck keeps its existing
                    // ModelDeckId.
                    UpsertTable(ref struc, PhdAdoClass);
                    setAllSegments(struc.SegmentList, struc.ModelDeckId);
                    break;

                case RecordStatus.Delete:
                    // Deletes only the Model.Deck row by id and then drops the struct from
                    // workList. This removal is why setAll iterates in reverse.
                    deleteByPk(struc);
                    workList.Remove(struc);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Saves one deck's segments in two passes. DeleteMdSegments first removes the deleted ones
        /// from the database and from the list. The loop then upserts what remains by status. mdId
        /// is the parent deck id, used only for inserts.
        /// </summary>
        private void setAllSegments(phdBaseListCl<ModelDeckSegmentStruc> segments, int mdId)
        {
            ModelDeckSegmentStruc segmentStruc = new ModelDeckSegmentStruc();
            Monitor.Enter(lockObj);
            try
            {
                bool CloseConn = false;

                try
                {
                    CloseConn = OpenConn();
                    // Deletes run before the loop, so the loop never sees a Delete-status segment,
                    // because DeleteMdSegments has already removed them from the list.
                    DeleteMdSegments(segments);
                    for (int i = 0; i < segments.Count; i++)
                    {
                        segmentStruc = segments[i];
                        switch (segmentStruc.Status)
                        {
                            case RecordStatus.Insert:
                                // Ties the new segment to its parent before the upsert. For a
                                // newly inserted deck, this is the id just returned by
                                // UpsertTable.
                                segmentStruc.ModelDeckId = mdId;
                                // The value from UpsertSegmentsTable, read from the output
                                // parameter position, becomes the new segment id.
                                segmentStruc.ModelDeckSegmentId = UpsertSegmentsTable(ref segmentStruc, PhdAdoClass);
                                // Writes the updated copy back into the list, so the new id and
                                // Clean status set by UpsertSegmentsTable are kept.
                                segments[i] = segmentStruc;
                                break;

                            case RecordStatus.Change:
                                UpsertSegmentsTable(ref segmentStruc, PhdAdoClass);
                                segments[i] = segmentStruc;
                                break;
                            default:
                                break;
                        }
                    }
                    // Clears the deleted list again. DeleteMdSegments clears it only when it
                    // actually ran a delete.
                    segments.DeletedList.Clear();
                }
                catch (Exception ex)
                {
                    PhdAdoClass.TransactionError = true;
                    throw new Exception(ex.Message);
                }
                finally
                {
                    this.CloseConn(CloseConn);
                }
            }
            finally
            {
                Monitor.Exit(lockObj);
            }
        }

        /// <summary>
        /// Delete the Segments on Model.DeckSegment
        /// </summary>
        private void DeleteMdSegments(phdBaseListCl<ModelDeckSegmentStruc> segList)
        {
            // Builds one delete statement for every segment to remove. The ids come both from the
            // list's DeletedList and from items still in the list with Delete status. Example:
            // DeletedList holds id 7 and the list holds id 9 marked Delete, which gives "delete
            // from Model.DeckSegment where ModelDeckSegmentId in (7, 9);".
            string tempValue;
            StringBuilder delSb = new StringBuilder();
            StringBuilder preSb = new StringBuilder();
            for (int i = 0; i < segList.DeletedList.Count; i++)
            {
                // A separator goes in only after the first id, so the list never starts with a
                // comma.
                if (delSb.Length > 0)
                {
                    delSb.Append(", ");
                }
                // Ids are ints turned into text with ToString and put straight into the statement.
                tempValue = segList.DeletedList[i].ModelDeckSegmentId.ToString();
                delSb.Append(tempValue);
            }

            for (int i = 0; i < segList.Count; i++)
            {
                if (segList[i].Status == RecordStatus.Delete)
                {
                    if (delSb.Length > 0)
                    {
                        delSb.Append(", ");
                    }
                    tempValue = segList[i].ModelDeckSegmentId.ToString();
                    delSb.Append(tempValue);

                    // Removes the deleted item in place. The i-- that follows makes the next pass
                    // re-check the same index, which now holds the item that came after it.
                    segList.RemoveAt(i);
                    i--;
                }
            }

            // With nothing to delete, no statement is sent.
            if (delSb.Length > 0)
            {
                preSb.Append("delete from Model.DeckSegment where ModelDeckSegmentId in (");
                preSb.Append(delSb.ToString());
                preSb.Append(");");

                DoTheDelete(preSb);
                segList.DeletedList.Clear();
            }
        }
        /// <summary>
        /// Runs the given text as a parameterless command. Parameters are cleared first so that
        /// none from an earlier call go along with it.
        /// </summary>
        private void DoTheDelete(StringBuilder sb)
        {
            PhdAdoClass.clearParameters();
            PhdAdoClass.CmdType = CommandType.Text;
            PhdAdoClass.CmdText = sb.ToString();

            try
            {
                PhdAdoClass.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // Rethrows with only the message, so the original stack trace is lost.
                throw new Exception(ex.Message);
            }
        }


        /// <summary>
        /// UpsertSegmentsTable
        /// Add(upsert) row to Segments table.
        /// </summary>
        private int UpsertSegmentsTable(ref ModelDeckSegmentStruc struc, IPhdAdo phdAdo)
        {
            // Loads the segment parameters. outAutoId is added last.
            SetupSegmentUpdate(struc, phdAdo);

            // The index Parameters.Count - 1 points to the last parameter, outAutoId, as added by
            // SetupSegmentUpdate. Adding a new parameter after it would move that position.
            int rowsAffected = phdAdo.ExecuteNonQueryOut("dbo.Upsert_ModelDeckSegment", CommandType.StoredProcedure, phdAdo.Command.Parameters.Count - 1);

            // flag the row as unchanged
            struc.Status = RecordStatus.Clean;

            // return the rows affected.
            return rowsAffected;
        }

        /// <summary>
        /// SetupSegmentUpdate: setup the input/output parameters to support the UPSERT
        /// </summary>
        private void SetupSegmentUpdate(ModelDeckSegmentStruc struc, IPhdAdo phdAdo)
        {
            // Parameter names must match those of dbo.Upsert_ModelDeckSegment. The order matters
            // only in that the output parameter has to stay last.
            phdAdo.clearParameters();
            phdAdo.AddInputParameter<int>("inModelDeckSegmentId", struc.ModelDeckSegmentId);
            phdAdo.AddInputParameter<int>("inModelDeckId", struc.ModelDeckId);
            phdAdo.AddInputParameter<int>("inSequence", struc.Sequence);
            phdAdo.AddInputParameter<int>("inLength", struc.Length);
            phdAdo.AddInputParameter<double>("inSegmentValue", struc.SegmentValue);
            phdAdo.AddOutputParameter<int>("outAutoId");
        }


        /// <summary>
        /// SetupUpdate: setup the input/output parameters to support the UPSERT
        /// </summary>
        private void SetupUpdate(ModelDeckModelsStruc struc, IPhdAdo phdAdo)
        {
            phdAdo.clearParameters();

            #region params
            phdAdo.AddInputParameter<int>("inModelDeckId", struc.ModelDeckId);
            // Every deck saved through this path is sent as published.
            phdAdo.AddInputParameter<bool>("inIsPublished", true);

            // A missing label is filled with a fixed text. This changes the struct that was passed
            // in, not only the parameter value.
            if (struc.Label == null)
            {
                struc.Label = "Auto Added, Published Model";
            }
            phdAdo.AddInputParameter<string>("inLabel", struc.Label);

            // Only a negative CorpProductId throws here, and it does so before any parameter
            // reaches the database.
            if (struc.CorpProductId < 0)
            {
                throw new Exception("Product Id cannot be zero or less than zero.");
            }
            phdAdo.AddInputParameter<int>("inCorpProductId", struc.CorpProductId);

            // A DeckTypesId of zero or less throws.
            if (struc.DeckTypesId <= 0)
            {
                throw new Exception("Deck Type cannot be zero or less than zero.");
            }
            phdAdo.AddInputParameter<int>("inDeckTypesId", struc.DeckTypesId);

            // Enum values are sent as their integer values. fillWorkStruct casts them back when
            // reading.
            phdAdo.AddInputParameter<int>("inAction", (int)struc.Action);
            phdAdo.AddInputParameter<double>("inCapValue", struc.CapValue);
            phdAdo.AddInputParameter<bool>("inDoNotApplyCap", struc.DoNotApplyCap);

            // The start date is sent as its separate fields, taken from StartDate and matching the
            // corp.LinkDate columns read by selectCode.
            phdAdo.AddInputParameter<int>("inLinkDateId", struc.StartDate.LinkDateId);
            phdAdo.AddInputParameter<int>("inCaseCaseId", struc.StartDate.CaseCaseId);
            phdAdo.AddInputParameter<DateTime>("inLinkDate", struc.StartDate.LinkDate);
            phdAdo.AddInputParameter<int>("inLinkType", (int)struc.StartDate.LinkType);
            phdAdo.AddInputParameter<int>("inOffset", struc.StartDate.Offset);
            phdAdo.AddInputParameter<int>("inProductId", struc.StartDate.ProductId);
            phdAdo.AddInputParameter<int>("inLinkSegment", struc.StartDate.LinkSegment);
            phdAdo.AddInputParameter<double>("inCumVal", struc.StartDate.CumVal);

            phdAdo.AddInputParameter<int>("inCurrencyId", struc.CurrencyId);
            phdAdo.AddInputParameter<int>("inUnitId", struc.UnitId);
            phdAdo.AddInputParameter<int>("inDUnitId", struc.DUnitId);

            phdAdo.AddInputParameter<bool>("inFixedEscalation", struc.FixedEscalation);
            phdAdo.AddInputParameter<bool>("inUntilMajorCap", struc.UntilMajorCap);

            phdAdo.AddInputParameter<bool>("inIsEnergy", struc.IsEnergy);

            // Must stay the last parameter, because UpsertTable reads its output at position
            // Parameters.Count - 1.
            phdAdo.AddOutputParameter<int>("outAutoId");
            #endregion
        }

        /// <summary>
        /// UpsertTable: Add(upsert) row to Model.Deck table.
        /// </summary>
        private int UpsertTable(ref ModelDeckModelsStruc struc, IPhdAdo phdAdo)
        {
            SetupUpdate(struc, phdAdo);

            // Runs the deck upsert. For an insert, SetRow uses the returned value as the new
            // ModelDeckId.
            int rowsAffected = phdAdo.ExecuteNonQueryOut("dbo.Upsert_ModelDeckModels", CommandType.StoredProcedure, phdAdo.Command.Parameters.Count - 1);

            // flag the row as unchanged
            struc.Status = RecordStatus.Clean;

            // return the rows affected.
            return rowsAffected;
        }

        /// <summary>
        /// deleteByPk: This method deletes a row by its primary key.
        /// </summary>
        /// <param name="struc">the structure who's row need to be deleted by pk.</param>
        private void deleteByPk(ModelDeckModelsStruc struc)
        {
            PhdAdoClass.clearParameters();

            #region params
            // The id is passed as a parameter. Only the Model.Deck row is targeted by this
            // statement.
            PhdAdoClass.AddInputParameter<int>("inModelDeckId", struc.ModelDeckId);
            #endregion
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

        #region read/edit helpers

        /// <summary>
        /// PrepRead: This method prepares the sql query.
        /// </summary>
        private void PrepRead()
        {
            // Used by getAll only. The other reads set their own parameters and command text.
            PhdAdoClass.clearParameters();

            PhdAdoClass.CmdType = CommandType.Text;
            // Replacing #whereClause# with an empty string leaves the select with no filter.
            PhdAdoClass.CmdText = selectCode.Replace("#whereClause#", "");
        }

        /// <summary>
        /// ReadRows: Every select should have a ReadRows method that iterates across the selected rows and fills in the return structure while keeping the list updated.
        /// </summary>
        private void ReadRows()
        {
            // Folds the joined rows into decks. A new deck struct starts whenever a row's
            // ModelDeckId differs from the previous row's. Every row, including the first row of a
            // deck, adds one segment to the current deck. Example: rows with deck ids 5, 5, 8 give
            // deck 5 with two segments and deck 8 with one.
            bool hasRows = false;
            int mdIdOrd;
            // Starting at -1 makes the first row always open a new deck.
            int cmpMdId = -1;
            phdBaseListCl<ModelDeckSegmentStruc> currentSegment = null;
            // The reader must be open before PrimeOrdinals, which looks the columns up on it.
            PhdAdoClass.ExecuteReader();
            PrimeOrdinals();
            hasRows = PhdAdoClass.Read();
            while (hasRows)
            {
                mdIdOrd = PhdAdoClass.GetInt32(ModelModelsOrdinals.ModelDeckIdPos);
                if (mdIdOrd != cmpMdId)
                {
                    fillWorkStruct();
                    // AddFromRead adds the freshly filled workStruct to workList.
                    workList.AddFromRead(workStruct);

                    cmpMdId = mdIdOrd;
                    // Keeps a reference to the new deck's own segment list, so the next rows of
                    // the same deck are added to it.
                    currentSegment = workStruct.SegmentList;
                }

                ModelDeckSegmentStruc mds = fillSegStruct();
                currentSegment.AddFromRead(mds);

                hasRows = PhdAdoClass.Read();
            }
        }

        /// <summary>
        /// Column positions cached once per read. They are static, so every instance of this class
        /// shares them, and every call to PrimeOrdinals overwrites them.
        /// </summary>
        static class ModelModelsOrdinals
        {
            public static int ModelDeckIdPos;
            public static int LabelPos;
            public static int CorpProductIdPos;
            public static int ActionPos;
            public static int LinkDatePos;
            public static int CapValuePos;
            public static int DoNotApplyCapPos;
            public static int CorpQualfierTypeIdPos;
            public static int CurrencyIdPos;
            public static int FixedEscalationPos;
            public static int UntilMajorCapPos;
            public static int DeckTypeIdPos;
            public static int UnitIdPos;
            public static int LinkDateIdPos;
            public static int CaseCaseIdPos;
            public static int CumValPos;
            public static int LinkSegmentPos;
            public static int LinkTypePos;
            public static int OffsetPos;
            public static int ProductIdPos;
            public static int ModelDeckSegmentIdPos;
            public static int LengthPos;
            public static int SegmentValuePos;
            public static int SequencePos;
            public static int cp_LabelPos;
            public static int MM_LinkIdPos;
            public static int IsEnergyPos;
        }

        /// <summary>
        /// Prime the ordinals to avoid high cost calls that return the same value many times.
        /// </summary>
        private void PrimeOrdinals()
        {
            // ProductId maps to the deck's product, ma.ProductId. The link date's product comes
            // through the alias ld_ProductId (ProductIdPos) so that the two are kept apart.
            ModelModelsOrdinals.ModelDeckIdPos = PhdAdoClass.GetOrdinal("ModelDeckId");
            ModelModelsOrdinals.ActionPos = PhdAdoClass.GetOrdinal("Action");
            ModelModelsOrdinals.CapValuePos = PhdAdoClass.GetOrdinal("CapValue");
            ModelModelsOrdinals.CorpProductIdPos = PhdAdoClass.GetOrdinal("ProductId");
            ModelModelsOrdinals.DoNotApplyCapPos = PhdAdoClass.GetOrdinal("DoNotApplyCap");
            ModelModelsOrdinals.LabelPos = PhdAdoClass.GetOrdinal("Label");
            ModelModelsOrdinals.LinkDateIdPos = PhdAdoClass.GetOrdinal("LinkDateId");
            ModelModelsOrdinals.FixedEscalationPos = PhdAdoClass.GetOrdinal("FixedEscalation");
            ModelModelsOrdinals.UntilMajorCapPos = PhdAdoClass.GetOrdinal("UntilMajorCap");
            ModelModelsOrdinals.DeckTypeIdPos = PhdAdoClass.GetOrdinal("DeckTypeId");
            ModelModelsOrdinals.CurrencyIdPos = PhdAdoClass.GetOrdinal("CurrencyId");
            // UnitId is the alias selectCode gives to ma.NUnitId.
            ModelModelsOrdinals.UnitIdPos = PhdAdoClass.GetOrdinal("UnitId");

            ModelModelsOrdinals.LinkDateIdPos = PhdAdoClass.GetOrdinal("LinkDateId");
            ModelModelsOrdinals.LinkDatePos = PhdAdoClass.GetOrdinal("LinkDate");
            ModelModelsOrdinals.CaseCaseIdPos = PhdAdoClass.GetOrdinal("CaseCaseId");
            ModelModelsOrdinals.CumValPos = PhdAdoClass.GetOrdinal("CumVal");
            ModelModelsOrdinals.LinkSegmentPos = PhdAdoClass.GetOrdinal("LinkSegment");
            ModelModelsOrdinals.LinkTypePos = PhdAdoClass.GetOrdinal("LinkType");
            ModelModelsOrdinals.OffsetPos = PhdAdoClass.GetOrdinal("Offset");
            ModelModelsOrdinals.ProductIdPos = PhdAdoClass.GetOrdinal("ld_ProductId");

            ModelModelsOrdinals.ModelDeckSegmentIdPos = PhdAdoClass.GetOrdinal("ModelDeckSegmentId");
            ModelModelsOrdinals.LengthPos = PhdAdoClass.GetOrdinal("Length");
            ModelModelsOrdinals.SegmentValuePos = PhdAdoClass.GetOrdinal("SegmentValue");
            ModelModelsOrdinals.SequencePos = PhdAdoClass.GetOrdinal("Sequence");
            ModelModelsOrdinals.cp_LabelPos = PhdAdoClass.GetOrdinal("cp_Label");
            // MM_LinkId is the wrapped MM_StreamDeckModelDeck link id, which is 0 when no link row
            // exists.
            ModelModelsOrdinals.MM_LinkIdPos = PhdAdoClass.GetOrdinal("MM_LinkId");
            ModelModelsOrdinals.IsEnergyPos = PhdAdoClass.GetOrdinal("IsEnergy");
        }

        /// <summary>
        /// fillWorkStruct: This method takes the current row and fills in this.workStruct.
        /// </summary>
        protected override void fillWorkStruct()
        {
            // Builds a fresh struct for each deck rather than reusing the previous one, which has
            // already been added to workList.
            workStruct = new ModelDeckModelsStruc();
            workStruct.ModelDeckId = PhdAdoClass.GetInt32(ModelModelsOrdinals.ModelDeckIdPos);

            workStruct.CurrencyId = PhdAdoClass.GetInt32(ModelModelsOrdinals.CurrencyIdPos);
            workStruct.UnitId = PhdAdoClass.GetInt32(ModelModelsOrdinals.UnitIdPos);

            // Label and product label are trimmed, so padded text from the database does not leak
            // into comparisons.
            workStruct.Label = PhdAdoClass.GetString(ModelModelsOrdinals.LabelPos).Trim();
            workStruct.DeckTypesId = PhdAdoClass.GetInt32(ModelModelsOrdinals.DeckTypeIdPos);
            workStruct.CorpProductId = PhdAdoClass.GetInt32(ModelModelsOrdinals.CorpProductIdPos);
            workStruct.Action = (Deck_ActionsEnum)PhdAdoClass.GetInt32(ModelModelsOrdinals.ActionPos);
            workStruct.CapValue = PhdAdoClass.GetDouble(ModelModelsOrdinals.CapValuePos);
            workStruct.DoNotApplyCap = PhdAdoClass.GetBoolean(ModelModelsOrdinals.DoNotApplyCapPos);

            // LinkDateId is set on the deck itself. The other link-date fields go into a new
            // StartDate.
            workStruct.LinkDateId = PhdAdoClass.GetInt32(ModelModelsOrdinals.LinkDateIdPos);
            workStruct.StartDate = new CorpLinkDateStruc();
            workStruct.StartDate.CaseCaseId = PhdAdoClass.GetInt32(ModelModelsOrdinals.CaseCaseIdPos);
            workStruct.StartDate.LinkDate = PhdAdoClass.GetDateTime(ModelModelsOrdinals.LinkDatePos);
            workStruct.StartDate.LinkType = (Link_DatesEnum)PhdAdoClass.GetInt32(ModelModelsOrdinals.LinkTypePos);
            workStruct.StartDate.Offset = PhdAdoClass.GetInt32(ModelModelsOrdinals.OffsetPos);
            workStruct.StartDate.ProductId = PhdAdoClass.GetInt32(ModelModelsOrdinals.ProductIdPos);
            workStruct.StartDate.LinkSegment = PhdAdoClass.GetInt32(ModelModelsOrdinals.LinkSegmentPos);
            workStruct.StartDate.CumVal = PhdAdoClass.GetDouble(ModelModelsOrdinals.CumValPos);
            workStruct.FixedEscalation = PhdAdoClass.GetBoolean(ModelModelsOrdinals.FixedEscalationPos);
            workStruct.UntilMajorCap = PhdAdoClass.GetBoolean(ModelModelsOrdinals.UntilMajorCapPos);

            workStruct.ProductLabel = PhdAdoClass.GetString(ModelModelsOrdinals.cp_LabelPos).Trim();

            workStruct.IsEnergy = PhdAdoClass.GetBoolean(ModelModelsOrdinals.IsEnergyPos);

            // A deck counts as used when a stream link exists. With no link row, the isnull in
            // selectCode yields 0, so IsUsed becomes false.
            if (PhdAdoClass.GetInt32(ModelModelsOrdinals.MM_LinkIdPos) <= 0)
            {
                workStruct.IsUsed = false;
            }
            else
            {
                workStruct.IsUsed = true;
            }

            // Freshly read rows start as Clean, so setAll rewrites only what the caller has
            // changed since.
            workStruct.Status = RecordStatus.Clean;

            // Empty list that ReadRows fills with this deck's segment rows.
            workStruct.SegmentList = new phdBaseListCl<ModelDeckSegmentStruc>();
        }

        /// <summary>
        /// Builds one segment from the current row, marked Clean. ModelDeckId is not set here.
        /// </summary>
        private ModelDeckSegmentStruc fillSegStruct()
        {
            ModelDeckSegmentStruc ps = new ModelDeckSegmentStruc()
            {
                ModelDeckSegmentId = PhdAdoClass.GetInt32(ModelModelsOrdinals.ModelDeckSegmentIdPos),
                Sequence = PhdAdoClass.GetInt32(ModelModelsOrdinals.SequencePos),
                Length = PhdAdoClass.GetInt32(ModelModelsOrdinals.LengthPos),
                SegmentValue = PhdAdoClass.GetDouble(ModelModelsOrdinals.SegmentValuePos),
                Status = RecordStatus.Clean
            };

            return ps;
        }
        /// <summary>
        /// This method checks to see if the connection is open and opens it if it is not.
        /// </summary>
        /// <returns>true if connection is to be closed for this object, false if the connection is to remain open.</returns>
        private bool OpenConn()
        {
            // Returns true only when this call opened the connection. If the connection was
            // already open, the call that opened it stays responsible for closing it.
            bool closeConn = false;

            if (PhdAdoClass.State != ConnectionState.Open)
            {
                PhdAdoClass.openConnection();
                closeConn = true;
            }

            return closeConn;
        }

        /// <summary>
        /// This method is used to complement a call to OpenConn(), allowing for cleaner code.
        /// </summary>
        /// <param name="opened">OpenConn()'s return value to tell this method if a connection that it needs to close is open.</param>
        private void CloseConn(bool opened)
        {
            // Closes only when the matching OpenConn opened the connection and it is still open.
            // This keeps nested calls from closing a connection an outer call still needs.
            if (opened)
                if (PhdAdoClass.State == ConnectionState.Open)
                {
                    PhdAdoClass.closeConnection();
                }
        }
        #endregion

        /// <summary>
        /// setupSqlStatements
        /// </summary>
        private void setupSqlStatements()
        {
            // Sets the table name, builds the in-memory schema and creates the sequence generator.
            // Both constructors run this.
            this.TableName = "ModelDeck";
            buildTableSchema();
            seqGenerator = new SequenceGenerator(-1, -1);
        }

        #region ListEvents
        /// <summary>
        /// Fires the added event, then marks the list dirty.
        /// </summary>
        protected override void ListAddEventHandler(object sender, ModelDeckModelsStruc data)
        {
            PhdDbEventArgs<ModelDeckModelsStruc> args = new PhdDbEventArgs<ModelDeckModelsStruc>(data, "ModelDeckList");
            evMgr.Fire<ModelDeckModelsEvEnum, PhdDbEventArgs<ModelDeckModelsStruc>>(ModelDeckModelsEvEnum.ModelDeckListAdded, this, args);
            workList.ListDirty = true;
        }

        protected override void ListChangeEventHandler(object sender, ModelDeckModelsStruc data)
        {
            PhdDbEventArgs<ModelDeckModelsStruc> args = new PhdDbEventArgs<ModelDeckModelsStruc>(data, "ModelDeckModelsList");
            evMgr.Fire<ModelDeckModelsEvEnum, PhdDbEventArgs<ModelDeckModelsStruc>>(ModelDeckModelsEvEnum.ModelDeckListChanged, this, args);
            
            // When a change sets an item to Delete, the item is also copied to the deleted list,
            // so the change is kept if the item later leaves the list.
            if (data.Status == RecordStatus.Delete)
            {
                this.WorkList.saveToDeleted(data);
            }
            
            workList.ListDirty = true;
        }

        protected override void ListDeleteEventHandler(object sender, ModelDeckModelsStruc data)
        {
            PhdDbEventArgs<ModelDeckModelsStruc> args = new PhdDbEventArgs<ModelDeckModelsStruc>(data, "ModelDeckList");
            evMgr.Fire<ModelDeckModelsEvEnum, PhdDbEventArgs<ModelDeckModelsStruc>>(ModelDeckModelsEvEnum.ModelDeckListDeleted, this, args);
            workList.ListDirty = true;
        }
        #endregion


        #region Schema
        /// <summary>
        /// buildTableSchema: This methed is used to build the PHD table.
        /// </summary>
        protected void buildTableSchema()
        {
            // Defines the columns of the in-memory ModelDeck table through the base class helper.
            this.createDataTable("ModelDeck");

            this.buildTableSchema("ModelDeckId", "int", true);
            this.buildTableSchema("Protection", "bool");
            this.buildTableSchema("Label", "string");
            this.buildTableSchema("CorpProductId", "int");
            this.buildTableSchema("Action", "int");
            this.buildTableSchema("StartDate", "date");
            this.buildTableSchema("CapValue", "double");
            this.buildTableSchema("DoNotApplyCap", "bool");
            this.buildTableSchema("CorpQualfierTypeId", "int");
            this.buildTableSchema("RowAction", "int");
        }
        #endregion
    }
}
