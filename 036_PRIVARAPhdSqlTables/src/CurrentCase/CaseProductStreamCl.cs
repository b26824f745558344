/*
 * Loads a case's product streams from stored procedures into an in-memory tree of streams, product
 * stream decks, model decks and segments, then writes that tree back according to each record's
 * status. Reading walks one flat, ordered row set with control breaks and reads columns by
 * ordinals that primeOrdinals caches. Rows go into caseProductStreamList or, for the qualifier
 * status bar, into qualifierDispalyList. Writing must keep its order: CheckPsdUpdateQualifiers
 * sets the per-type update flags, deleteCaseProductStream depends on them, streams are upserted
 * before their decks so new decks can take the new stream id, and model decks are saved before
 * their segments. The copy methods move a loaded qualifier's streams into the main list marked
 * Insert, and the next writeCaseProductStream call acts on the copied and clear flags they set,
 * then resets them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    /// <summary>
    /// Every database call goes through the single phdAdo object. Each method therefore clears the
    /// parameters and sets CmdText and CmdType before it runs. A command text set by one method
    /// stays in place until another method overwrites it.
    /// </summary>
    class CaseProductStreamCl
    {
        // struc table column values.
        int caseProductStreamIdPos;
        /// <summary>
        /// These ordinals are filled by primeOrdinals from the first row of a read, and every fill
        /// method reads columns by them. They therefore match only the column layout of the
        /// procedure read most recently.
        /// </summary>
        int caseIdPos;
        int corpProductIdPos;
        int corpStreamIdPos;
        int netInterestPos;
        int affectEclPos;
        int eclInterestPos;
        int combinedModePos;
        int inputStreamPos;
        int InputInterestPos;
        int ProductLabelPos;
        int StreamLabelPos;
        int StreamAbbrPos;
        int StreamCategoryIdPos;
        int ProductTypePos;
        int prodStreamDeckIdPos;
        int psdCaseProductStreamIdPos;
        int corpQualifierIdPos;
        int sequencePos;
        int CorpDeckTypesIdPos;
        int CorpDeckLabelPos;
        /// <summary>
        /// primeOrdinals does not look this up by name; it sets it to the column right after Unit.
        /// fillModelDeck then reads the currency id and the currency label from the next two
        /// columns. For example, Unit at 40 gives unit id 41, currency id 42 and currency label 43.
        /// </summary>
        int CorpUnitLabelPos;
        int CorpUnitIdPos;
        int CorpDUnitIdPos;
        /// <summary>
        /// This is set to the column after DUnitId rather than found by name, so the procedure must
        /// return the denominator label immediately after its id.
        /// </summary>
        int CorpDUnitLabelPos;
        int modelDeckIdPos;
        int mdCorpProductIdPos;
        int actionPos;
        int capValuePos;
        int isPublishedPos;
        int mdlabelPos;
        int startDatePos;
        int DoNotApplyCapPos;
        int corpQuailiferTypeIdPos;
        int DeckTypeLabelPos;
        int IsEnergyPos;
        int modelDeckSegmentIdPos;
        int segModelDeckIdPos;
        int segSequencePos;
        int lengthPos;
        int segmentValuePos;

        /// <summary>
        /// User information
        /// </summary>
        CurrentUserClass currentUser = CurrentUserClass.Instance;

        /// <summary>
        /// Data access object used for all reads and writes.
        /// </summary>
        IPhdAdo phdAdo = null;

        /// <summary>
        /// CheckPsdUpdateQualifiers sets this when a price stream, deck, model deck or segment is
        /// not Clean and the qualifier it was loaded under differs from the user's prices
        /// qualifier. While it is true, writeCaseProductStream rewrites every price stream as a new
        /// row, and deleteCaseProductStream leaves the old price rows out of its delete statement.
        /// </summary>
        bool pricesUpdateHasData = false;
        /// <summary>
        /// copyPrices sets this. When it is true, writeCaseProductStream calls updateDecksWithData
        /// for prices even if nothing was flagged as changed, and then resets it to false.
        /// </summary>
        internal bool pricesCopied = false;
        bool expensesUpdateHasData = false;
        internal bool expensesCopied = false;
        /// <summary>
        /// This plays the same role as pricesUpdateHasData for shrinkage streams.
        /// CheckPsdUpdateQualifiers returns its value.
        /// </summary>
        internal bool ShrinkageUpdateHasData = false;
        internal bool shrinkageCopied = false;

        /// <summary>
        /// These start at -1 and are compared with the current user's qualifier ids to decide
        /// whether edits belong to a different qualifier. checkCpsQualifierForZero also uses
        /// PricesQualWd and ExpensesQualWd as the qualifier for inserted streams that have none.
        /// </summary>
        internal int ProjectionQualWd = -1;
        internal int PricesQualWd = -1;
        internal int ExpensesQualWd = -1;
        internal int shrinkageQualWd = -1;

        /// <summary>
        /// Both flags are reset at the start of every read. One is set when a loaded price or
        /// expense row belongs to a case other than the one being loaded. While a flag is true,
        /// writeCaseProductStream(ref) skips every stream of that type.
        /// </summary>
        internal bool PriceIsIncrmental = false;
        internal bool ExpenseIsIncrmental = false;

        /// <summary>
        /// Used primarily for Qualifier Status Bar to remove prices/shrink/expenses on primary qual
        /// </summary>
        internal bool clearPricesPrimary = false;
        /// <summary>
        /// These are used the same way as clearPricesPrimary for expenses and shrinkage. The clear
        /// procedure runs only when the type is not linked and no stream of that type remains in
        /// the list; writeCaseProductStream then resets all three flags.
        /// </summary>
        internal bool clearExpensesPrimary = false;
        internal bool clearShrinkagePrimary = false;

        /// <summary>
        /// This is the main stream list. readCaseProdStreamRows creates it on the first read and
        /// appends to it. The price, expense and shrinkage loaders first remove their own stream
        /// type, and writeCaseProductStream returns at once when the list is null.
        /// </summary>
        internal CaseProductStreamListCl caseProductStreamList;


        /// <summary>
        /// Used in qualifierStatusBar to load the values for the selected Qualifier and store them here
        /// for later checking and deleting of any existing data
        /// </summary>
        internal CaseProductStreamListCl qualifierDispalyList;

        /// <summary>
        /// This is a cache of deck lists per qualifier type, filled on demand by getDecks.
        /// deleteProdStreamDeck sends the ids of the removed decks held here and of those marked for deletion.
        /// </summary>
        SortedList<CorpQualifierTypeEnum, ProdStreamDeckListCl> prodStreamDeckLists
            = new SortedList<CorpQualifierTypeEnum, ProdStreamDeckListCl>();

        /// <summary>
        /// constructor taking an instance of the IPhdAdo as argument.
        /// </summary>
        /// <param name="ado"></param>
        public CaseProductStreamCl( IPhdAdo ado )
        {
            // The ado object is used for every command this instance runs, so its open state is
            // shared. Methods close the connection only when they opened it themselves.
            phdAdo = ado;
        }

        /// <summary>
        /// Load all the Price Product streams with the case.
        /// </summary> 
        /// <param name="actualCaseId"></param>
        /// <param name="qualId"></param>
        /// <param name="scenId"></param>
        ///  <returns> a list of Case Product Stream</returns> 
        internal CaseProductStreamListCl LoadCasePriceProductStream(int actualCaseId, int qualId, int scenId)
        {
            // This records whether this call opened the connection. The finally block then closes
            // only a connection it opened, and a connection the caller already had open stays open
            // for the caller.
            bool openedConnection = false;

            // need to clear out old stuff first...
            for (int i = caseProductStreamList.Count - 1; i >= 0; --i)
            {
                // Only price (Rev) streams are dropped before the reload, so expense and shrinkage
                // streams already in the list survive. The loop runs backwards so RemoveAt does
                // not shift indices that are still to be visited. The list must already exist, as
                // it does after an earlier load.
                if (caseProductStreamList[i].CorpStreamId == (int)StreamTypeEnum.Rev)
                {
                    caseProductStreamList.RemoveAt(i);
                }
            }
            // end clear out

            setUpRead(actualCaseId, scenId, qualId);

            // setUpRead sets the parameters and the default LoadProductStream procedure. The
            // procedure name is overwritten here, so this assignment must come after setUpRead.
            phdAdo.CmdText = "cases.LoadPriceProductStream";

            try
            {
                if (phdAdo.State != System.Data.ConnectionState.Open)
                {
                    phdAdo.openConnection();
                    openedConnection = true;
                }

                // The reader's rows are turned into streams and appended to caseProductStreamList.
                // The reader is closed before the connection is released.
                phdAdo.ExecuteReader();
                readCaseProdStreamRows(actualCaseId);
                phdAdo.CloseReader();
            }
            catch (Exception caught)
            {
                // Any failure is rethrown as a plain Exception that carries only the original
                // message, so callers cannot catch by the original exception type.
                throw new Exception(caught.Message);
            }
            finally
            {
                if (openedConnection)
                {
                    if (phdAdo.State == System.Data.ConnectionState.Open)
                    {
                        phdAdo.closeConnection();
                    }

                }
            }

            // Sorting uses the list's own ordering, which places the reloaded price streams among
            // the streams that were kept.
            caseProductStreamList.Sort();
            return caseProductStreamList;
        }

        /// <summary>
        /// Load all the Expenses Product streams with the case.
        /// </summary> 
        /// <param name="actualCaseId"></param>
        /// <param name="scenId"></param>
        ///  <returns> a list of Case Product Stream</returns> 
        internal CaseProductStreamListCl LoadCaseExpenseProductStream( int actualCaseId, int qualId, int scenId )
        {
            bool openedConnection = false;

            // need to clear out old stuff first...
            for (int i = caseProductStreamList.Count - 1; i >= 0; --i)
            {
                // The same clear-then-reload pattern as the price loader, limited to expense (Exp)
                // streams. Price and shrinkage entries stay in the list.
                if ( caseProductStreamList[ i ].CorpStreamId == (int)StreamTypeEnum.Exp )
                {
                    caseProductStreamList.RemoveAt(i);
                }
            }
            // end clear out

            setUpRead(actualCaseId, scenId, qualId);
            // This replaces the default procedure that setUpRead set. It must follow setUpRead, or
            // the generic load procedure would run instead.
            phdAdo.CmdText = "cases.LoadExpenseProductStream";

            try
            {
                if (phdAdo.State != System.Data.ConnectionState.Open)
                {
                    phdAdo.openConnection();
                    openedConnection = true;
                }
                phdAdo.ExecuteReader();
                readCaseProdStreamRows(actualCaseId);
                phdAdo.CloseReader();
            }
            catch (Exception caught)
            {
                // The failure is rethrown as a new Exception with the same message; the finally
                // block still closes a connection opened here.
                throw new Exception(caught.Message);
            }
            finally
            {
                if (openedConnection)
                {
                    if (phdAdo.State == System.Data.ConnectionState.Open)
                    {
                        phdAdo.closeConnection();
                    }
                }
            }

            caseProductStreamList.Sort();
            return caseProductStreamList;
        }

        /// <summary>
        /// Load the Shrinkage Product streams for the case.  There is only one Accounting Qualifier per qualifier view.
        /// So this should be a small list, typically.
        /// </summary>
        /// <param name="actualCaseId"></param>
        /// <param name="qualId"></param>
        /// <param name="scenId"></param>
        /// <returns></returns>
        internal CaseProductStreamListCl LoadCaseShrinkageProductStream( int actualCaseId, int qualId, int scenId )
        {
            bool openedConnection = false;
            // need to clear out old stuff first...
            for (int i = caseProductStreamList.Count - 1; i >= 0; --i)
            {
                // Only shrinkage (Shr) streams are cleared before the shrinkage rows are read back
                // in.
                if ( caseProductStreamList[ i ].CorpStreamId == (int)StreamTypeEnum.Shr )
                {
                    caseProductStreamList.RemoveAt(i);
                }
            }
            // end clear out

            setUpRead(actualCaseId, scenId, qualId );
            // The shrinkage procedure receives the same parameters as the other loaders: scenario,
            // case, qualifier with data and an empty qualifier type label.
            phdAdo.CmdText = "cases.LoadShrinkageProductStream";
            try
            {
                if (phdAdo.State != System.Data.ConnectionState.Open)
                {
                    phdAdo.openConnection();
                    openedConnection = true;
                }
                phdAdo.ExecuteReader();
                readCaseProdStreamRows(actualCaseId);
                phdAdo.CloseReader();
            }
            catch (Exception caught)
            {
                throw new Exception(caught.Message);
            }
            finally
            {
                if (openedConnection)
                {
                    if (phdAdo.State == System.Data.ConnectionState.Open)
                    {
                        phdAdo.closeConnection();
                    }
                }
            }
            // The list is sorted so the new shrinkage streams take their place among the streams
            // that were kept.
            caseProductStreamList.Sort();
            return caseProductStreamList;
        }

        /// <summary>
        /// Load all the Product streams with the case.
        /// </summary>
        /// <param name="actualCaseId"></param>
        /// <returns> a list of Case Product Stream</returns>
        internal CaseProductStreamListCl LoadCaseProductStream(int actualCaseId, int scenId = 0)
        {
            // This loader neither clears the list nor sorts it. Rows are appended to whatever
            // caseProductStreamList already holds, in the order the procedure returns them.
            bool openedConnection = false;
            // A scenario id of 0 makes setUpRead use the current user's scenario. The qualifier id
            // defaults to 0 and the procedure stays cases.LoadProductStream.
            setUpRead(actualCaseId, scenId);

            try
            {
                if (phdAdo.State != System.Data.ConnectionState.Open)
                {
                    phdAdo.openConnection();
                    openedConnection = true;
                }
                phdAdo.ExecuteReader();
                readCaseProdStreamRows(actualCaseId);
                phdAdo.CloseReader();
            }
            catch (Exception caught)
            {
                // Failures reach the caller as a new Exception with the original message. The
                // connection is closed only if it was opened here.
                throw new Exception(caught.Message);
            }
            finally
            {
                if (openedConnection)
                {
                    if (phdAdo.State == System.Data.ConnectionState.Open)
                    {
                        phdAdo.closeConnection();
                    }

                }
            }
            return caseProductStreamList;
        }

        /// <summary>
        /// Reads Case Product Streams in hierarchical order.
        /// </summary>
        private void readCaseProdStreamRows(int actualCaseId)
        {
            // Each row carries stream, deck, model deck and segment columns, ordered by hierarchy.
            // A change of key at each level starts a new node. For example, rows (stream 5, deck
            // 10, model deck 20, segment 30), (5, 10, 20, 31) and (5, 11, 21, 32) give one stream
            // with two decks; the first deck's model deck holds segments 30 and 31, the second's
            // holds 32.
            CaseProductStreamStruc struc = new CaseProductStreamStruc();
            ModelDeckListListCl mdList = null;
            ModelDeckSegmentListCl mdSegList = null;
            bool read = false;

            int inputCaseId;

            int inputCasePrdStreamId = 0;
            int inputProdStreamDeckId = 0;
            int inputSegModelDeckId = 0;
            int inputSequence = 0;
            int tmpSequence = 0;

            int inputModelDeckId = 0;
            int tmpModelDeckId = 0;
            int inputModelDeckSegmentId = 0;
            int tmpModelDeckSegmentId = 0;

            // The list is created on the first read, so the loaders can be called before anything
            // else builds it.
            if (caseProductStreamList == null)
            {
                caseProductStreamList = new CaseProductStreamListCl();
            }

            // The incremental flags describe only the rows of this read. They are cleared here and
            // set again by ctrlBreakCaseProdStream.
            PriceIsIncrmental = false;
            ExpenseIsIncrmental = false;

            read = phdAdo.Read();

            if ( !read )
            {
                // When the first result set is empty, further result sets are tried until one
                // yields a row. With no rows anywhere, nothing is added and the ordinals are not
                // primed.
                while ( phdAdo.NextResultSet() )
                {
                    read = phdAdo.Read();
                    if ( read ) break;
                }
            }

            if (read)
            {
                // Ordinals are taken once, from the first result set that has a row. Later result
                // sets are read with the same positions, so they must have the same column layout.
                primeOrdinals();
            }

            while (read)
            {
                // Despite its name, inputCaseId receives the CaseProductStreamId column. A change
                // from the previous value starts a new stream.
                inputCaseId = phdAdo.GetInt32(caseProductStreamIdPos);
                if ( inputCaseId != inputCasePrdStreamId )
                {
                    ctrlBreakCaseProdStream(actualCaseId, caseProductStreamList);
                    // struc is pointed at the stream just added, so the decks read from the
                    // following rows are attached to it.
                    struc = caseProductStreamList[caseProductStreamList.Count - 1];
                    inputCasePrdStreamId = inputCaseId;
                    // Both trackers are reset so the first deck and model deck of the new stream
                    // always start a new node, even if their ids equal those of the previous
                    // stream.
                    tmpModelDeckId = 0;
                    inputModelDeckId = 0;
                }
                inputProdStreamDeckId = phdAdo.GetInt32(prodStreamDeckIdPos);
                // A row whose ProdStreamDeckId is 0 or less carries only the stream, as for a
                // stream with no decks. The stream is still added, but no deck is built.
                if (inputProdStreamDeckId > 0)
                {
                    // tmpModelDeckId holds the last ProdStreamDeckId seen. Rows that repeat the
                    // deck id only add model decks or segments under the current deck.
                    if (inputProdStreamDeckId != tmpModelDeckId)
                    {
                        ctrlBreakProdStreamDeck(ref struc, out mdList);
                        tmpModelDeckId = inputProdStreamDeckId;
                    }
                    inputSegModelDeckId = phdAdo.GetInt32(segModelDeckIdPos);
                    inputSequence = phdAdo.GetInt32(sequencePos);
                    if (inputSegModelDeckId > 0)
                    {
                        // A new model deck entry starts when the segment's model deck id changes
                        // or when the deck Sequence changes. The same model deck id under a
                        // different sequence therefore becomes a separate entry.
                        if (inputModelDeckId != inputSegModelDeckId || inputSequence != tmpSequence)
                        {
                            ctrlBreakModelDeck(ref mdList, out mdSegList, ref struc);
                            inputModelDeckId = inputSegModelDeckId;
                            tmpSequence = inputSequence;
                            // The segment tracker is reset so the first segment of the new model
                            // deck is always added.
                            tmpModelDeckSegmentId = 0;
                        }
                        inputModelDeckSegmentId = phdAdo.GetInt32(modelDeckSegmentIdPos);
                        // A segment is added only when its id is positive and differs from the
                        // previous row's. Repeated rows for the same segment, or rows without a
                        // segment, add nothing.
                        if (inputModelDeckSegmentId > 0 && inputModelDeckSegmentId != tmpModelDeckSegmentId)
                        {
                            ctrlBreakModelDeck(ref mdSegList);
                            tmpModelDeckSegmentId = inputModelDeckSegmentId;
                        }
                    }
                }
                // When the current result set runs out, the next one is read. If it is empty, one
                // more result set is tried before the loop ends. At most two result-set advances
                // happen per exhaustion.
                read = phdAdo.Read();
                if (!read)
                {
                    if (phdAdo.NextResultSet())
                    {
                        read = phdAdo.Read();
                        if (!read && phdAdo.NextResultSet())
                        {
                            read = phdAdo.Read();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds one stream from the current row. If the row's CaseId differs from the case being
        /// loaded, the stream comes from another case, and the price or expense incremental flag is
        /// set.
        /// </summary>
        private void ctrlBreakCaseProdStream(int actualCaseId, CaseProductStreamListCl list)
        {
            // fillWorkStruct builds a new stream from the current row with an empty deck list. A
            // row whose CaseId differs from the case being loaded comes from another case; only
            // the Rev and Exp types set an incremental flag, and shrinkage never does.
            CaseProductStreamStruc struc = new CaseProductStreamStruc();
            struc = fillWorkStruct();
            if (struc.CaseId != actualCaseId)
            {
                switch (struc.StreamType)
                {
                    case (int)StreamTypeEnum.Rev:
                        PriceIsIncrmental = true;
                        break;
                    case (int)StreamTypeEnum.Exp:
                        ExpenseIsIncrmental = true;
                        break;
                    default:
                        break;
                }
            }

            list.AddFromRead(struc);
        }

        /// <summary>
        /// Callers call this only for a positive ProdStreamDeckId, so the deck is added. mdList
        /// then refers to that deck's model deck list, which later rows fill.
        /// </summary>
        private void ctrlBreakProdStreamDeck(ref CaseProductStreamStruc struc, out ModelDeckListListCl mdList)
        {
            ProdStreamDeckStruc workStruc = fillProdStreamDeck(ref struc);
            if (workStruc.ProdStreamDeckId > 0)
            {
                struc.ProdStreamDeckList.AddFromRead(workStruc);
            }
            mdList = struc.ProdStreamDeckList[struc.ProdStreamDeckList.Count - 1].modelDeckList;
        }

        /// <summary>
        /// A model deck with a positive id is appended, and mdSegList is set to its segment list so
        /// later segment rows land there. Otherwise mdSegList becomes null.
        /// </summary>
        private void ctrlBreakModelDeck(ref ModelDeckListListCl mdList, out ModelDeckSegmentListCl mdSegList, ref CaseProductStreamStruc struc)
        {
            ModelDeckStruc workStruc = fillModelDeck();
            if (workStruc.ModelDeckId > 0)
            {
                mdList.AddFromRead(workStruc);
                mdSegList = mdList[mdList.Count - 1].ModelDeckSegmentList;
            }
            else
            {
                mdSegList = null;
            }
        }

        /// <summary>
        /// This appends the segment on the current row to the segment list of the model deck most
        /// recently added.
        /// </summary>
        private void ctrlBreakModelDeck(ref ModelDeckSegmentListCl mdSegList)
        {
            ModelDeckSegmentStruc struc = FillDeckSegStruc();
            mdSegList.AddFromRead(struc);
        }

        /// <summary>
        /// CaseProductId is not part of the row and is set to -1. ProductType is read from the
        /// column right after StreamType rather than by its own ordinal, so this depends on the
        /// column order of the procedure.
        /// </summary>
        private CaseProductStreamStruc fillWorkStruct()
        {
            CaseProductStreamStruc struc = new CaseProductStreamStruc
            {
                CaseProductStreamId = phdAdo.GetInt32(caseProductStreamIdPos),
                CorpStreamId = phdAdo.GetInt32(this.corpStreamIdPos),
                CaseProductId = -1,
                CaseId = phdAdo.GetInt32(caseIdPos),
                CorpProductId = phdAdo.GetInt32(corpProductIdPos),
                NetInterest = phdAdo.GetInt32(netInterestPos),
                AffectEcl = phdAdo.GetInt32(affectEclPos),
                EclInterest = phdAdo.GetInt32(eclInterestPos),
                CombinedMode = phdAdo.GetInt32(combinedModePos),
                InputStream = phdAdo.GetInt32(inputStreamPos),
                InputIntType = phdAdo.GetInt32(InputInterestPos),
                ProductLabel = phdAdo.GetString(ProductLabelPos).Trim(),
                StreamLabel = phdAdo.GetString(StreamLabelPos).Trim(),
                StreamAbbr = phdAdo.GetString(StreamAbbrPos).Trim(),
                StreamType = phdAdo.GetInt32(StreamCategoryIdPos),
                CorpQualifierId = phdAdo.GetInt32(corpQualifierIdPos),
                ProductType = (Product_TypesEnum)phdAdo.GetInt32(StreamCategoryIdPos + 1),
                ProdStreamDeckList = new ProdStreamDeckListCl(),
            };
            return struc;
        }

        /// <summary>
        /// The deck copies the parent stream's id, labels, product and type so it can be shown
        /// without the stream. CorpQualifierType is read three columns after DoNotApplyCap, which
        /// is a positional dependency on the result layout.
        /// </summary>
        private ProdStreamDeckStruc fillProdStreamDeck(ref CaseProductStreamStruc struc)
        {
            ProdStreamDeckStruc prodStreamDeckStruc = new ProdStreamDeckStruc
            {
                ProdStreamDeckId = phdAdo.GetInt32(prodStreamDeckIdPos),
                CaseProductStreamId = phdAdo.GetInt32(psdCaseProductStreamIdPos),
                CorpQualifierId = phdAdo.GetInt32(corpQualifierIdPos),
                Sequence = phdAdo.GetInt32(sequencePos),
                CorpDeckTypesId = phdAdo.GetInt32(CorpDeckTypesIdPos),
                CorpDeckLabel = phdAdo.GetString(CorpDeckLabelPos).Trim(),
                CorpQualifierType = (CorpQualifierTypeEnum)phdAdo.GetInt32(DoNotApplyCapPos + 3),
                modelDeckList = new ModelDeckListListCl(),
                CorpStreamId = struc.CorpStreamId,
                CorpStreamLabel = struc.StreamLabel,
                CorpProductId = struc.CorpProductId,
                CorpProductLabel = struc.ProductLabel,
                ProductType = struc.ProductType,
            };

            return prodStreamDeckStruc;
        }

        /// <summary>
        /// The model deck is filled from the same wide row as its stream and deck. Three flags are
        /// read from the columns right after MdLabel, and the start date from the eight columns
        /// after CorpQualifierTypeId.
        /// </summary>
        private ModelDeckStruc fillModelDeck()
        {
            ModelDeckStruc struc = new ModelDeckStruc();

            struc.ModelDeckId = phdAdo.GetInt32(modelDeckIdPos);
            struc.Action = (Deck_ActionsEnum) phdAdo.GetInt32(actionPos);
            struc.CapValue = phdAdo.GetDouble(capValuePos);
            struc.IsPublished = phdAdo.GetBoolean(isPublishedPos);
            struc.Label = phdAdo.GetString(mdlabelPos).Trim();
            // DoNotApplyCap is assigned here and again from its own column further down. The later
            // read from DoNotApplyCapPos is the value that is kept.
            struc.DoNotApplyCap = phdAdo.GetBoolean(mdlabelPos + 1);
            struc.FixedEscalation = phdAdo.GetBoolean(mdlabelPos + 2);
            struc.UntilMajorCap = phdAdo.GetBoolean(mdlabelPos + 3);
            struc.CorpQualifierTypeId = (CorpQualifierTypeEnum)phdAdo.GetInt32(corpQuailiferTypeIdPos);
            struc.CorpProductId = phdAdo.GetInt32(mdCorpProductIdPos);
            struc.ProductLabel = phdAdo.GetString(ProductLabelPos).Trim();
            struc.DeckTypeLabel = phdAdo.GetString(DeckTypeLabelPos).Trim();
            struc.DoNotApplyCap = phdAdo.GetBoolean(DoNotApplyCapPos);
            // The link date is built from eight consecutive columns following CorpQualifierTypeId,
            // in this order: link date id, case id, cumulative value, date, segment, link type,
            // offset and product id.
            struc.StartDate = new Corp.CorpLinkDateStruc
            {
                LinkDateId = phdAdo.GetInt32(corpQuailiferTypeIdPos + 1),
                CaseCaseId = phdAdo.GetInt32(corpQuailiferTypeIdPos + 2),
                CumVal = phdAdo.GetDouble(corpQuailiferTypeIdPos + 3),
                LinkDate = phdAdo.GetDateTime(corpQuailiferTypeIdPos + 4),
                LinkSegment = phdAdo.GetInt32(corpQuailiferTypeIdPos + 5),
                LinkType = (Link_DatesEnum)phdAdo.GetInt32(corpQuailiferTypeIdPos + 6),
                Offset = phdAdo.GetInt32(corpQuailiferTypeIdPos + 7),
                ProductId = phdAdo.GetInt32(corpQuailiferTypeIdPos + 8),
            };
            struc.UnitLabel = phdAdo.GetString(CorpUnitLabelPos);

            // For a shrinkage stream with the Deck_Multi action, the unit label gets a per-month
            // suffix after trimming. For example, "Mcf  " becomes "Mcf/month". All other decks
            // keep the untrimmed label.
            if (phdAdo.GetInt32(StreamCategoryIdPos) == (int)StreamTypeEnum.Shr && struc.Action == Deck_ActionsEnum.Deck_Multi)
            {
                struc.UnitLabel = struc.UnitLabel.Trim() + "/month";
            }

            struc.UnitId = phdAdo.GetInt32(CorpUnitIdPos);
            struc.CurrencyId = phdAdo.GetInt32(CorpUnitIdPos + 1);
            struc.CurrencyLabel = phdAdo.GetString(CorpUnitIdPos + 2).Trim();
            struc.DUnitId = phdAdo.GetInt32(CorpDUnitIdPos);
            struc.DUnitLabel = phdAdo.GetString(CorpDUnitLabelPos).Trim();
            struc.IsEnergy = phdAdo.GetBoolean(IsEnergyPos);
            // ProdStreamId stays -1 until writeModelDeck assigns the parent deck id before an
            // insert. Loaded decks start Clean, so nothing is written unless they are later
            // edited.
            struc.ProdStreamId = -1;
            struc.CaseProductStreamId = phdAdo.GetInt32(caseProductStreamIdPos);
            struc.ModelDeckSegmentList = new ModelDeckSegmentListCl();
            struc.Status = RecordStatus.Clean;
            return struc;
        }

        /// <summary>
        /// Builds a segment from the current row. The segment starts Clean and is written only if
        /// its status later changes.
        /// </summary>
        private ModelDeckSegmentStruc FillDeckSegStruc()
        {
            ModelDeckSegmentStruc struc = new ModelDeckSegmentStruc
            {
                ModelDeckSegmentId = phdAdo.GetInt32(modelDeckSegmentIdPos),
                ModelDeckId = phdAdo.GetInt32(segModelDeckIdPos),
                Length = phdAdo.GetInt32(lengthPos),
                SegmentValue = phdAdo.GetDouble(segmentValuePos),
                Sequence = phdAdo.GetInt32(segSequencePos),
                Status = RecordStatus.Clean,
            };
            return struc;
        }
        #region write logic

        /// <summary>
        /// Runs the full save in this order. First the clear procedures run for unlinked types
        /// marked for clearing, and the connection is opened if needed. Then the update flags are
        /// computed, deleted streams are removed, and remaining streams are upserted (re-inserted
        /// if flagged). Then decks are written. Qualifier-with-data updates follow after the
        /// connection is released. Finally the one-shot flags are reset.
        /// </summary>
        internal void writeCaseProductStream( bool linkedByPrices, bool LinkedByExpenses, bool linkedByShrinkage )
        {
            bool closeConnection = false;

            if (caseProductStreamList == null) return;

            try
            {
                // A primary qualifier is cleared only for a type that is not linked, was marked
                // for clearing, and has no streams left in the list. A list that still holds
                // prices never clears prices.
                if ( !linkedByPrices && clearPricesPrimary && !containsPrices() )
                {
                    clearPricesQualifier();
                }
                if ( !LinkedByExpenses && clearExpensesPrimary && !containsExpenses() )
                {
                    clearExpensesQualifier();
                }
                if ( !linkedByShrinkage && clearShrinkagePrimary && !containsShrinkage() )
                {
                    clearShrinkageQualifier();
                }

                // The connection is opened here once, so the many commands below run on it. It is
                // closed at the end only if it was opened here.
                if (phdAdo.State != System.Data.ConnectionState.Open)
                {
                    phdAdo.openConnection();
                    closeConnection = true;
                }

                // The flags must be computed before deleteCaseProductStream, which uses them to
                // decide which stream rows it deletes from the database.
                CheckPsdUpdateQualifiers();

                deleteCaseProductStream();
                // The loop runs backwards over the list, so the index of each entry stays valid
                // while it is written back.
                for (int i = caseProductStreamList.Count - 1; i >= 0; --i)
                {
                    CaseProductStreamStruc cpsstruc = caseProductStreamList[i];

                    switch (cpsstruc.StreamType)
                    {
                        case (int)StreamTypeEnum.Shr:
                            // When shrinkage edits belong to another qualifier, the whole stream
                            // is written as a new row: its id becomes -1, and its decks, model
                            // decks and segments are marked Insert under the user's shrinkage
                            // qualifier.
                            if (!linkedByShrinkage && ShrinkageUpdateHasData)
                            {
                                cpsstruc.Status = RecordStatus.Insert;
                                cpsstruc.CaseProductStreamId = -1;
                                MarkProdStreamDeckForInsert(ref cpsstruc, currentUser.ShrinkageQualifierId);
                            }
                            break;
                        case (int)StreamTypeEnum.Rev:
                            if (!linkedByPrices && pricesUpdateHasData)
                            {
                                // Prices are handled like shrinkage, but the stream's
                                // CorpQualifierId is also set to the user's prices qualifier here
                                // before its decks are marked for insert.
                                cpsstruc.Status = RecordStatus.Insert;
                                cpsstruc.CaseProductStreamId = -1;
                                cpsstruc.CorpQualifierId = currentUser.PricesQualiferId;
                                MarkProdStreamDeckForInsert(ref cpsstruc, currentUser.PricesQualiferId);
                            }
                            break;
                        case (int)StreamTypeEnum.Exp:
                            if ( !LinkedByExpenses && expensesUpdateHasData)
                            {
                                cpsstruc.Status = RecordStatus.Insert;
                                cpsstruc.CaseProductStreamId = -1;
                                MarkProdStreamDeckForInsert(ref cpsstruc, currentUser.ExpensesQualiferId);
                            }
                            break;
                    }

                    // Only Insert and Change streams are upserted here. Clean streams are skipped,
                    // and Delete streams were already handled by deleteCaseProductStream.
                    switch (cpsstruc.Status)
                    {
                        case RecordStatus.Insert:
                        case RecordStatus.Change:
                            writeCaseProductStream(ref cpsstruc);
                            // The written entry, now holding any new id and a Clean status, is
                            // stored back at its index.
                            caseProductStreamList[i] = cpsstruc;
                            break;
                    }
                }
                caseProductStreamList.DeletedList.Clear();
                // Decks are written after all streams, so an inserted deck can take the
                // CaseProductStreamId that its stream has just received.
                writeprodStreamDeckLists();
            }
            catch (Exception caught)
            {
                throw new System.Exception(caught.Message);
            }
            finally
            {
                if (closeConnection && phdAdo.State == System.Data.ConnectionState.Open)
                {
                    phdAdo.closeConnection();
                }
            }

            // This runs after the finally block, so the connection opened above is already closed.
            // It runs for each unlinked type that had flagged changes or was copied.
            if ( ! linkedByShrinkage)
            {
                if (ShrinkageUpdateHasData || shrinkageCopied)
                {
                    updateDecksWithData(currentUser.ShrinkageQualifierId, (int)StreamTypeEnum.Shr);
                }
            }

            if ( !linkedByPrices )
            {
                if (pricesUpdateHasData || pricesCopied)
                {
                    updateDecksWithData( currentUser.PricesQualiferId, (int)StreamTypeEnum.Rev);
                }
            }
            
            if ( !LinkedByExpenses )
            {
                if (expensesUpdateHasData || expensesCopied)
                {
                    updateDecksWithData( currentUser.ExpensesQualiferId, (int)StreamTypeEnum.Exp);
                }
            }

            // The clear and copied flags apply to one save only. They are reset here whether or
            // not anything was written for them.
            clearPricesPrimary = false;
            pricesCopied = false;
            clearExpensesPrimary = false;
            expensesCopied = false;
            clearShrinkagePrimary = false;
            shrinkageCopied = false;
        }

        private void updateDecksWithData(int qualId, int streamType)
        {
            // A qualifier id of 0 or less stops the update with an exception before any parameter
            // is set.
            if (qualId <= 0)
            {
                throw new Exception("Attempt to use an invalid Qualifier Id, Current Case Investments.");
            }

            phdAdo.clearParameters();
            phdAdo.AddInputParameter<int>("inScenId", currentUser.ScenarioId);
            phdAdo.AddInputParameter<int>("inCaseId", currentUser.CurrentCaseId);

            // The qualifier type label sent to the procedure depends on the stream type. Any other
            // stream type sends no label parameter.
            switch (streamType)
            {
                case (int)StreamTypeEnum.Shr:
                    phdAdo.AddInputParameter<string>("inQualTypeLabel", "Shrinkage");
                    break;
                case (int)StreamTypeEnum.Rev:
                    phdAdo.AddInputParameter<string>("inQualTypeLabel", "Prices");
                    break;
                case (int)StreamTypeEnum.Exp:
                    phdAdo.AddInputParameter<string>("inQualTypeLabel", "Expenses");
                    break;
            }

            phdAdo.AddInputParameter<int>("inQualId", qualId);

            phdAdo.CmdType = System.Data.CommandType.StoredProcedure;
            phdAdo.CmdText = "QualWd.Update_CaseQualifierWithData";

            phdAdo.ExecuteNonQuery();
        }

        /// <summary>
        /// Upserts one stream row and returns its new id through the struc. Price or expense
        /// streams are skipped entirely while the matching incremental flag is set, and their
        /// status is then left unchanged.
        /// </summary>
        internal void writeCaseProductStream( ref CaseProductStreamStruc struc)
        {
            int rtn = 0;

            if ( struc.StreamType == (int)StreamTypeEnum.Rev && PriceIsIncrmental )
            {
                return;
            }

            if ( struc.StreamType == (int)StreamTypeEnum.Exp && ExpenseIsIncrmental )
            {
                return;
            }

            phdAdo.clearParameters();
            phdAdo.AddInputParameter<int>("inScenId", CurrentUserClass.Instance.ScenarioId);
            phdAdo.AddInputParameter<int>("inCaseProductStreamId", struc.CaseProductStreamId);
            phdAdo.AddInputParameter<int>("inCaseProductId", struc.CaseProductId);
            phdAdo.AddInputParameter<int>("inCaseId", struc.CaseId);
            phdAdo.AddInputParameter<int>("inCorpProductId", struc.CorpProductId);
            phdAdo.AddInputParameter<int>("inCorpStreamId", struc.CorpStreamId);

            // The stream's qualifier is always set to the current user's qualifier for its type. A
            // Rev stream saved with qualifier 3 while the user's prices qualifier is 9 is saved
            // with 9.
            switch ( struc.StreamType )
            {
                case (int)StreamTypeEnum.Shr:
                    if ( struc.CorpQualifierId != this.currentUser.ShrinkageQualifierId )
                    {
                        struc.CorpQualifierId = this.currentUser.ShrinkageQualifierId;
                    }
                    break;
                case (int)StreamTypeEnum.Rev:
                    if (struc.CorpQualifierId != this.currentUser.PricesQualiferId)
                    {
                        struc.CorpQualifierId = this.currentUser.PricesQualiferId;
                    }
                    break;
                case (int)StreamTypeEnum.Exp:
                    if (struc.CorpQualifierId != this.currentUser.ExpensesQualiferId)
                    {
                        struc.CorpQualifierId = this.currentUser.ExpensesQualiferId;
                    }
                    break;
            }

            // This fallback applies only when no qualifier resulted above, for example an unknown
            // stream type or a user qualifier of 0 or less. The first deck's qualifier is then
            // used.
            if ( struc.CorpQualifierId <= 0 && struc.ProdStreamDeckList.Count > 0 )
            {
                struc.CorpQualifierId = struc.ProdStreamDeckList[0].CorpQualifierId;
            }
            phdAdo.AddInputParameter<int>("inQualId", struc.CorpQualifierId);
            phdAdo.AddInputParameter<int>("inAffectEcl", struc.AffectEcl);
            phdAdo.AddInputParameter<int>("inCombinedMode", struc.CombinedMode);
            phdAdo.AddOutputParameter<int>("outAutoId");

            // The output parameter was added last, so its index is the parameter count minus one.
            // The returned id is the value of that output.
            rtn = phdAdo.ExecuteNonQueryOut("dbo.Upsert_CaseProductStream", System.Data.CommandType.StoredProcedure
                    , phdAdo.Command.Parameters.Count - 1);

            // A new id is taken only for an Insert that got a positive id back. For a Change, the
            // existing id is kept. Either way, the stream ends Clean.
            if ((int)struc.Status == (int)RecordStatus.Insert && rtn > 0)
            {
                struc.CaseProductStreamId = rtn;
            }

            struc.Status = RecordStatus.Clean;
        }

        /// <summary>
        /// Deletes the decks cached by getDecks, then walks each stream's decks. Deleted rows are
        /// removed first and the remaining decks are written by status. Clean decks still pass
        /// through writeModelDeck, so edited model decks and segments under an unchanged deck are
        /// saved.
        /// </summary>
        internal void writeprodStreamDeckLists()
        {
            bool updPriceQual = false;

            deleteProdStreamDeck(updPriceQual);

            for (int i = caseProductStreamList.Count - 1; i >= 0; --i)
            {
                ProdStreamDeckListCl psdStruc = caseProductStreamList[i].ProdStreamDeckList;
                DeletePsdRows(psdStruc);

                #region Logic to write the Product Stream Deck
                for (int j = 0; j < psdStruc.Count; j++)
                {
                    ProdStreamDeckStruc psdsStruc = psdStruc[j];
                    switch (psdsStruc.Status)
                    {
                        case RecordStatus.Clean:
                            writeModelDeck(ref psdsStruc.modelDeckList, psdsStruc.ProdStreamDeckId, caseProductStreamList[i].CorpProductId);
                            break;
                        case RecordStatus.Insert:
                        case RecordStatus.Change:
                            // An inserted deck takes its parent stream's current id, which is
                            // valid only because the streams were written before this. Its own id
                            // is set to -1 so the upsert creates a new row.
                            if ((int)psdsStruc.Status == (int)RecordStatus.Insert)
                            {
                                psdsStruc.CaseProductStreamId = caseProductStreamList[i].CaseProductStreamId;
                                psdsStruc.ProdStreamDeckId = -1;
                            }
                            // A deck type or qualifier of 0 or less is replaced with 1 before
                            // saving.
                            if (psdsStruc.CorpDeckTypesId <= 0)
                            {
                                psdsStruc.CorpDeckTypesId = 1;
                            }
                            if (psdsStruc.CorpQualifierId <= 0)
                            {
                                psdsStruc.CorpQualifierId = 1;
                            }
                            writeProdStreamDeck(ref psdsStruc);
                            writeModelDeck(ref psdsStruc.modelDeckList, psdsStruc.ProdStreamDeckId, caseProductStreamList[i].CorpProductId);
                            break;
                        // A deck marked Delete is removed through the delete procedure by its id.
                        // It is not removed from the in-memory list here.
                        case RecordStatus.Delete:
                            phdAdo.CmdText = "cases.Del_ProdStreamDeck";
                            phdAdo.CmdType = System.Data.CommandType.StoredProcedure;
                            phdAdo.clearParameters();
                            phdAdo.AddInputParameter<int>("InDeleteId", psdsStruc.ProdStreamDeckId);
                            phdAdo.ExecuteNonQuery();
                            break;
                    }
                }
                // The deck rows in DeletedList were removed by DeletePsdRows above, so the list is
                // emptied and they are not deleted again on the next save.
                psdStruc.DeletedList.Clear();
                #endregion
            }
        }

        /// <summary>
        /// Joins the ids in the deck list's DeletedList into one comma-separated list and deletes
        /// those rows in one statement. For example, ids 4 and 9 give "in (4, 9)". An empty
        /// DeletedList sends nothing, and the caller clears the list afterwards.
        /// </summary>
        internal void DeletePsdRows( ProdStreamDeckListCl psdList )
        {
            StringBuilder sb = new StringBuilder();
            for ( int i = 0; i < psdList.DeletedList.Count; ++i )
            {
                if ( sb.Length > 0 )
                {
                    sb.Append( ", " );
                }
                sb.Append( psdList.DeletedList[ i ].ProdStreamDeckId.ToString() );
            }

            if ( sb.Length > 0 )
            {
                phdAdo.clearParameters();
                phdAdo.CmdType = System.Data.CommandType.Text;
                phdAdo.CmdText = "delete from Model.ProdStreamDeck where (ProdStreamDeckId in (" + sb.ToString() + "));";
                phdAdo.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Sends the deck fields to the upsert procedure. For an Insert, the new id is read back
        /// from the output parameter added last. For other statuses, the procedure runs without
        /// reading that output.
        /// </summary>
        internal void writeProdStreamDeck(ref ProdStreamDeckStruc struc)
        {
            phdAdo.clearParameters();
            phdAdo.AddInputParameter<int>("inProdStreamDeckId", struc.ProdStreamDeckId);
            phdAdo.AddInputParameter<int>("inCaseProductStreamId", struc.CaseProductStreamId);
            phdAdo.AddInputParameter<int>("inCorpQualifierId", struc.CorpQualifierId);
            phdAdo.AddInputParameter<int>("inSequence", struc.Sequence);
            phdAdo.AddInputParameter<int>("inCorpDeckTypesId", struc.CorpDeckTypesId);
            phdAdo.AddInputParameter<string>("inDeckLabel", struc.CorpDeckLabel);

            phdAdo.AddOutputParameter<int>("outAutoId");

            if (struc.Status == RecordStatus.Insert )
            {
                int rtn = phdAdo.ExecuteNonQueryOut("dbo.Upsert_ProdStreamDeck", System.Data.CommandType.StoredProcedure
                    , phdAdo.Command.Parameters.Count - 1);
                // The deck becomes Clean and gets its new id only when the procedure returns a
                // positive id. Otherwise it stays Insert and will be tried again on the next save.
                if (rtn > 0)
                {
                    struc.ProdStreamDeckId = rtn;
                    struc.Status = RecordStatus.Clean;
                }
            }
            else
            {
                phdAdo.CmdType = System.Data.CommandType.StoredProcedure;
                phdAdo.CmdText = "dbo.Upsert_ProdStreamDeck";
                phdAdo.ExecuteNonQuery();

                struc.Status = RecordStatus.Clean;
            }
        }

        /// <summary>
        /// delCaseProductStream ... deletes Case Product Stream.
        /// </summary>
        internal void deleteCaseProductStream()
        {
            // Collects the ids of stream rows to delete. It must run after
            // CheckPsdUpdateQualifiers, because deleted entries whose type has its update-has-data
            // flag set are left out of the statement.
            StringBuilder sb = new StringBuilder();
            string sql;

            for (int i = 0; i < caseProductStreamList.DeletedList.Count; ++i)
            {
                // An entry is kept out of the statement when its type's flag is set. For example,
                // with only pricesUpdateHasData true, deleted entries Rev 7 and Exp 8 produce "in
                // (8)".
                if ( ! this.ShrinkageUpdateHasData ||  caseProductStreamList.DeletedList[i].StreamType != (int)StreamTypeEnum.Shr )
                {
                    if ( ! this.pricesUpdateHasData || caseProductStreamList.DeletedList[i].StreamType != (int)StreamTypeEnum.Rev)
                    {
                        if ( ! this.expensesUpdateHasData || caseProductStreamList.DeletedList[i].StreamType != (int)StreamTypeEnum.Exp)
                        {
                            if (sb.Length > 0)
                            {
                                sb.Append(", ");
                            }
                            sb.Append( caseProductStreamList.DeletedList[i].CaseProductStreamId.ToString() );
                        }
                    }
                }
            }

            // Live entries marked Delete are always removed from the list. Their ids join the
            // statement only when their type's update-has-data flag is not set. The loop runs
            // backwards because of the removals.
            for (int i = caseProductStreamList.Count - 1; i >= 0; --i)
            {
                if (caseProductStreamList[i].Status == RecordStatus.Delete)
                {
                    if (ShrinkageUpdateHasData && caseProductStreamList[i].StreamType == (int)StreamTypeEnum.Shr)
                    {
                        caseProductStreamList.RemoveAt( i );
                    }
                    else if ( pricesUpdateHasData && caseProductStreamList[i].StreamType == (int)StreamTypeEnum.Rev)
                    {
                        caseProductStreamList.RemoveAt(i);
                    }
                    else if ( expensesUpdateHasData && caseProductStreamList[i].StreamType == (int)StreamTypeEnum.Exp)
                    {
                        caseProductStreamList.RemoveAt(i);
                    }
                    else
                    {
                        if (sb.Length > 0)
                        {
                            sb.Append(", ");
                        }
                        sb.Append(caseProductStreamList[i].CaseProductStreamId.ToString());
                        caseProductStreamList.RemoveAt(i);
                    }
                }
            }
            if (sb.Length > 0)
            {
                phdAdo.clearParameters();
                sql = @"delete from Cases.ProductStream
              where (CaseProductStreamId in (" + sb.ToString() + "));";
                phdAdo.ExecuteNonQuery(sql);
            }
            // DeletedList is emptied whether or not a statement ran, so entries skipped because of
            // a flag are not considered on a later save.
            this.caseProductStreamList.DeletedList.Clear();

        }

        /// <summary>
        /// Deletes in one call the decks held in the per-qualifier cache that were removed or are
        /// marked for deletion. The ids go to the procedure as one
        /// comma-separated string. When the cache is empty, as it is until getDecks runs, nothing
        /// is sent.
        /// </summary>
        internal void deleteProdStreamDeck(bool updPriceQual)
        {
            // The ids from DeletedList are added in reverse order, then the ids of entries still
            // in the lists with Delete status. For example, a removed deck 12 and a marked deck 15
            // give the string "12, 15".
            ProdStreamDeckListCl psdList;

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < prodStreamDeckLists.Count; ++i)
            {
                psdList = prodStreamDeckLists.Values[i];
                for (int j = psdList.DeletedList.Count - 1;  j >= 0; --j)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(", ");
                    }
                    sb.Append(psdList.DeletedList[j].ProdStreamDeckId.ToString());
                }
            }

            for (int i = 0; i < prodStreamDeckLists.Count; ++i)
            {
                psdList = prodStreamDeckLists.Values[i];
                for (int j = psdList.Count - 1; j >= 0; --j)
                {
                    if (psdList[j].Status != RecordStatus.Delete)
                    {
                        continue;
                    }
                    if (sb.Length > 0)
                    {
                        sb.Append(", ");
                    }
                    sb.Append(psdList[j].ProdStreamDeckId.ToString());
                }
            }
            if (sb.Length > 0)
            {
                phdAdo.CmdText = "cases.Del_ProdStreamDeck";
                phdAdo.CmdType = System.Data.CommandType.StoredProcedure;
                phdAdo.clearParameters();
                phdAdo.AddInputParameter<string>("InDeletedIds", sb.ToString());
                phdAdo.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns true only when the caller asks for a price qualifier update and the qualifier
        /// type is Pricing. Every other combination returns false.
        /// </summary>
        private bool CheckForPriceUpdate(bool updPriceQual, CorpQualifierTypeEnum qualType)
        {
            bool retVal = false;
            if (updPriceQual && qualType == CorpQualifierTypeEnum.Pricing)
            {
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// Saves one deck's model decks. Deleted model decks are removed first, then each remaining
        /// model deck is handled by status. A null list does nothing. The link-date refresh at the
        /// end runs on every non-null call, even when nothing was written.
        /// </summary>
        internal void writeModelDeck(ref ModelDeckListListCl mdList, int prodStreamId, int productId)
        {
            int nUnitId = -1;
            int dUnitId = -1;

            int unitIdFromProduct = 0;

            if (mdList == null) return;
            deleteModelDeck(ref mdList);

            for (int i = mdList.Count - 1; i >= 0; --i)
            {
                ModelDeckStruc mdStruc = mdList[i];
                // An unpublished model deck loses its unit ids, so the unit is resolved again on
                // save. The old unit id is kept in unitIdFromProduct and passed to findUnitId as
                // the current unit.
                if ( ! mdStruc.IsPublished)
                {
                    unitIdFromProduct = mdStruc.UnitId;
                    mdStruc.UnitId = 0;
                    mdStruc.DUnitId = 0;
                }
                switch (mdStruc.Status)
                {
                    // A Clean model deck is not upserted, but its segments are still checked, so a
                    // segment edited under an unchanged deck is saved.
                    case RecordStatus.Clean:
                        writeModelDeckSegment(ref mdStruc);
                        break;
                    case RecordStatus.Insert:
                    case RecordStatus.Change:
                        // The deck id is set on the model deck before the upsert, because
                        // insertModelDeck sends ProdStreamId as the parent deck.
                        mdStruc.ProdStreamId = prodStreamId;
                        if ( mdStruc.UnitId <= 0 )
                        {
                            if (mdStruc.CorpDeckTypesId == 8) // Owned products
                            {
                                findUnitId(10007, unitIdFromProduct, out nUnitId, out dUnitId);
                            }
                            else if (mdStruc.DeckTypeLabel.ToLower().Contains("percent"))
                            {
                                nUnitId = (int)CorpUnitsEnum.Percent;
                                dUnitId = 0;
                            }
                            else
                            {   // default to product numerator selected
                                findUnitId(productId, unitIdFromProduct, out nUnitId, out dUnitId);
                            }

                            // If no numerator unit could be found, the save stops with an
                            // exception before the model deck is written.
                            if (nUnitId > 0)
                            {
                                mdStruc.UnitId = nUnitId;
                                mdStruc.DUnitId = dUnitId;
                            }
                            else
                            {
                                throw new Exception("Unable to find the Unit for the Price Deck.");
                            }
                        }
                        insertModelDeck( ref mdStruc);
                        // The upserted model deck, with any new id and a Clean status, is stored
                        // back at its index.
                        mdList[i] = mdStruc;
                        break;
                }
            }

            DependUpdateClass.UpdateLinkDateGuid(phdAdo, CurrentUserClass.Instance.ScenarioId);
        }

        /// <summary>
        /// Finds the numerator and denominator unit ids for a deck by calling the cases.FindDeckUnit stored procedure.
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="currentUnitId"></param>
        /// <param name="nUnitId"></param>
        /// <param name="dUnitId"></param>
        /// <returns></returns>
        private int findUnitId(int productId, int currentUnitId, out int nUnitId, out int dUnitId)
        {
            int rtn = 0;
            phdAdo.clearParameters();
            phdAdo.AddInputParameter<int>("inCaseId", this.currentUser.CurrentCaseId);
            phdAdo.AddInputParameter<int>("inProductId", productId);
            phdAdo.AddInputParameter<int>("inCurrentUnitId", currentUnitId);
            phdAdo.AddOutputParameter<int>("nUnit");
            phdAdo.AddOutputParameter<int>("dUnit");
            nUnitId = 0;
            dUnitId = 0;
            phdAdo.ExecuteNonQueryOut("cases.FindDeckUnit", System.Data.CommandType.StoredProcedure, 3, 4, ref nUnitId, ref dUnitId);
            return rtn;
        }

        internal int insertModelDeck(ref ModelDeckStruc mdStruc)
        {
            int rtn = 0;
            int inCaseId = 0;
            bool openedConnection = false;

            phdAdo.clearParameters();
            phdAdo.AddInputParameter<int>("inModelDeckId", mdStruc.ModelDeckId);
            phdAdo.AddInputParameter<bool>("inIsPublished", mdStruc.IsPublished);

            // Defaults are applied before sending: an action of 0 or less becomes Deck_Multi, a
            // NaN cap becomes 0, and a qualifier type of 0 is taken from CorpQualfierTypesId.
            if (mdStruc.Action <= 0)
            {
                mdStruc.Action = Deck_ActionsEnum.Deck_Multi;
            }
            
            phdAdo.AddInputParameter<int>("inAction", (int)mdStruc.Action );
            if ( double.IsNaN( mdStruc.CapValue ) )
            {
                mdStruc.CapValue = 0;
            }
            phdAdo.AddInputParameter<double>("inCapValue", mdStruc.CapValue);
            phdAdo.AddInputParameter<bool>("inDoNotApplyCap", mdStruc.DoNotApplyCap);

            if (mdStruc.CorpQualifierTypeId == 0)
            {
                mdStruc.CorpQualifierTypeId = (CorpQualifierTypeEnum)mdStruc.CorpQualfierTypesId;
            }

            phdAdo.AddInputParameter<int>("inProdStreamDeckId", mdStruc.ProdStreamId);
            if ( mdStruc.Status == RecordStatus.Insert)
            {
                if ( mdStruc.IsPublished) // an admin deck, keep these
                {
                    phdAdo.AddInputParameter<int>("inLinkDateId", mdStruc.StartDate.LinkDateId);
                }
                else // post macro linking these are no longer needed
                {   // by sending in -1 the upsert will delete an old one or discard the send.
                    phdAdo.AddInputParameter<int>("inLinkDateId", -1);
                }

            }
            else
            {
                phdAdo.AddInputParameter<int>("inLinkDateId", mdStruc.StartDate.LinkDateId);
            }


            phdAdo.AddInputParameter<DateTime>("inLinkDate", mdStruc.StartDate.LinkDate);
            phdAdo.AddInputParameter<int>("inCaseCaseId", mdStruc.StartDate.CaseCaseId);

            // A link type of None is saved as a hard link. The change is also kept on the struc.
            if ( (int)mdStruc.StartDate.LinkType == (int)Link_DatesEnum.None )
            {
                mdStruc.StartDate.LinkType = Link_DatesEnum.Link_Hard;
            }
                
            phdAdo.AddInputParameter<int>("inLinkType", (int)mdStruc.StartDate.LinkType);
            phdAdo.AddInputParameter<int>("inOffset", mdStruc.StartDate.Offset);
            phdAdo.AddInputParameter<int>("inProductId", mdStruc.StartDate.ProductId);
            phdAdo.AddInputParameter<int>("inLinkSegment", mdStruc.StartDate.LinkSegment);
            phdAdo.AddInputParameter<double>("inCumVal", mdStruc.StartDate.CumVal);
            phdAdo.AddInputParameter<bool>("inFixedEscalation", mdStruc.FixedEscalation);
            phdAdo.AddInputParameter<bool>("inUntilMajorCap", mdStruc.UntilMajorCap);
            phdAdo.AddInputParameter<bool>("inIsEnergy", mdStruc.IsEnergy);
            phdAdo.AddOutputParameter<int>("outAutoId");

            try
            {
                if (phdAdo.State != System.Data.ConnectionState.Open)
                {
                    phdAdo.openConnection();
                    openedConnection = true;
                }

                // The output id comes from the last parameter. For an Insert or Change, the model
                // deck takes the returned id only when it has no positive id yet, so a published
                // deck being inserted keeps its existing id.
                rtn = phdAdo.ExecuteNonQueryOut("dbo.Upsert_ModelDeck", System.Data.CommandType.StoredProcedure
                    , phdAdo.Command.Parameters.Count - 1);
                if (mdStruc.Status != RecordStatus.Clean && mdStruc.Status != RecordStatus.Delete)
                {
                    if (mdStruc.ModelDeckId <= 0 && rtn > 0)
                    {
                        mdStruc.ModelDeckId = rtn;
                    }
                }
                else
                {
                    if (mdStruc.Status == RecordStatus.Insert && rtn > 0)
                    {
                        mdStruc.ModelDeckId = rtn;
                    }
                }
                mdStruc.Status = RecordStatus.Clean;

                // Segments are written only for unpublished model decks, and only after the model
                // deck has its id, so inserted segments can take that id as their parent.
                if (!mdStruc.IsPublished)
                {
                    // It's NOT a Corp Baseline Model Deck, we'll also save the segment information...
                    writeModelDeckSegment(ref mdStruc);
                }
            }
            catch (Exception caught)
            {
                // The failure is rethrown with a fixed message and the original exception as its
                // inner exception.
                throw new Exception("Insert of Model Deck record failed.", caught);
            }
            finally
            {
                if (openedConnection)
                {
                    phdAdo.closeConnection();
                }
            }

            // inCaseId is never changed, so this method always returns 0. Callers get the new id
            // through mdStruc instead.
            return inCaseId;
        }

        /// <summary>
        /// Joins the ids from DeletedList and the ids of entries marked Delete, then deletes them
        /// in one statement. DeletedList is cleared before the statement runs. Entries marked
        /// Delete stay in mdList, and writeModelDeck's switch skips them. This method always
        /// returns 0.
        /// </summary>
        internal int deleteModelDeck(ref ModelDeckListListCl mdList)
        {
            StringBuilder sb = new StringBuilder();
            int rtn = 0;

            phdAdo.clearParameters();
            for (int i = 0; i < mdList.DeletedList.Count; ++i)
            {
                if (sb.Length > 0)
                {
                    sb.Append(", ");
                }
                sb.Append(mdList.DeletedList[i].ModelDeckId.ToString());
            }

            for (int i = 0; i < mdList.Count; ++i)
            {
                if (mdList[i].Status == RecordStatus.Delete )
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(", ");
                    }
                    sb.Append( mdList[i].ModelDeckId.ToString() );
                }
            }
            mdList.DeletedList.Clear();

            if (sb.Length > 0)
            {
                string sql = @"delete from Model.Deck 
             where ModelDeckId in (" + sb.ToString() + ");";

                phdAdo.ExecuteNonQuery(sql);
            }

            return rtn;
        }

        /// <summary>
        /// Removes deleted segments first, then upserts each segment that is not Clean. An inserted
        /// segment takes its model deck's current id, so this must run after the model deck itself
        /// has been saved.
        /// </summary>
        internal void writeModelDeckSegment(ref ModelDeckStruc struc)
        {
            ModelDeckSegmentListCl mdssList = struc.ModelDeckSegmentList;

            deleteModelDeckSegment(ref struc);
            struc.ModelDeckSegmentList.DeletedList.Clear();

            for (int i = 0; i < mdssList.Count; i++)
            {
                if (mdssList[i].Status != (int)RecordStatus.Clean)
                {
                    ModelDeckSegmentStruc workStruct = mdssList[i];
                    if (workStruct.Status == RecordStatus.Insert)
                    {
                        workStruct.ModelDeckId = struc.ModelDeckId;
                    }
                    updateModelDeckSegment(ref workStruct);
                }
            }
        }

        /// <summary>
        /// Upserts one segment. A new id from the output parameter is kept only for an Insert with
        /// a positive result, and the segment always ends Clean.
        /// </summary>
        internal void updateModelDeckSegment(ref ModelDeckSegmentStruc struc)
        {
            int rtn = 0;
            phdAdo.clearParameters();
            phdAdo.AddInputParameter<int>("inModelDeckSegmentId", struc.ModelDeckSegmentId);
            phdAdo.AddInputParameter<int>("inModelDeckId", struc.ModelDeckId);
            phdAdo.AddInputParameter<int>("inSequence", struc.Sequence);
            phdAdo.AddInputParameter<int>("inLength", struc.Length);
            phdAdo.AddInputParameter<double>("inSegmentValue", struc.SegmentValue);
            phdAdo.AddOutputParameter<int>("outAutoId");

            rtn = phdAdo.ExecuteNonQueryOut("dbo.Upsert_ModelDeckSegment", System.Data.CommandType.StoredProcedure
                , phdAdo.Command.Parameters.Count - 1);

            if (struc.Status == RecordStatus.Insert && rtn > 0)
            {
                struc.ModelDeckSegmentId = rtn;
            }
            struc.Status = RecordStatus.Clean;
        }

        /// <summary>
        /// Builds one delete statement from the DeletedList ids and from segments marked Delete.
        /// Marked segments are removed from the list, going backwards to keep indices valid. For
        /// example, segments 3 and 5 give "where (ModelDeckSegmentId in (3, 5));".
        /// </summary>
        internal void deleteModelDeckSegment(ref ModelDeckStruc struc)
        {
            const string modelDeckSegStart = "delete from Model.DeckSegment \r\n";
            const string modelDeckSegEnd = "            where (ModelDeckSegmentId in (";

            StringBuilder sb = new StringBuilder();
            string sql;

            for (int i = 0; i < struc.ModelDeckSegmentList.DeletedList.Count; i++)
            {
                if (sb.Length > 0)
                {
                    sb.Append(", ");
                }
                sb.Append(struc.ModelDeckSegmentList.DeletedList[i].ModelDeckSegmentId.ToString());
            }
            for (int i = struc.ModelDeckSegmentList.Count - 1; i >= 0; i--)
            {
                if (struc.ModelDeckSegmentList[i].Status == RecordStatus.Delete)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(", ");
                    }
                    sb.Append(struc.ModelDeckSegmentList[i].ModelDeckSegmentId.ToString());
                    struc.ModelDeckSegmentList.RemoveAt(i);
                }
            }
            struc.ModelDeckSegmentList.DeletedList.Clear();

            if (sb.Length > 0)
            {
                phdAdo.clearParameters();
                sql = modelDeckSegStart + modelDeckSegEnd + sb.ToString() + "));";
                phdAdo.CmdText = sql;
                phdAdo.CmdType = System.Data.CommandType.Text;
                phdAdo.ExecuteNonQuery();
            }
        }

        #endregion

        #region  detail lists section

        /// <summary>
        /// Prepares the parameters shared by every product stream load. A scenario id of 0 means
        /// the current user's scenario. The qualifier id defaults to 0 and the qualifier type label
        /// to an empty string. Callers that need a different procedure overwrite CmdText
        /// afterwards.
        /// </summary>
        private void setUpRead(int caseId, int scenId, int qualId = 0, string qualifierTypeLabel = "")
        {
            phdAdo.clearParameters();

            if (scenId == 0)
            {
                phdAdo.AddInputParameter<int>("inScenId", currentUser.ScenarioId);
            }
            else
            {
                phdAdo.AddInputParameter<int>("inScenId", scenId);
            }

            phdAdo.AddInputParameter<int>("inCaseId", caseId);

            phdAdo.AddInputParameter<int>("@inQualWithData", qualId);
            phdAdo.AddInputParameter<string>("@inQualifierTypeLabel", qualifierTypeLabel);


            phdAdo.CmdText = "cases.LoadProductStream";
            phdAdo.CmdType = System.Data.CommandType.StoredProcedure;
        }


        /// <summary>
        /// Returns a Prod Stream Deck List filter by using the CorpQualifierTypeEnum
        /// </summary>
        /// <param name="CorpQualifierTypeId"></param>
        /// <returns></returns>
        public ProdStreamDeckListCl getDecks(CorpQualifierTypeEnum CorpQualifierTypeId)
        {
            // Results are cached per qualifier type. The first call builds the list from the
            // current streams, and later calls return the same cached list even if
            // caseProductStreamList has changed since.
            ProdStreamDeckListCl prodStreamDeckList = null;

            int index = this.prodStreamDeckLists.IndexOfKey(CorpQualifierTypeId);
            if (index >= 0)
            {
                prodStreamDeckList = prodStreamDeckLists.Values[index];
            }
            else
            {
                prodStreamDeckList = new ProdStreamDeckListCl();
                ProdStreamDeckListCl psdList;
                ModelDeckListListCl mdList;

                // A qualifier type of 0 collects every deck of every stream. Any other type
                // collects only decks that have at least one model deck of that type; the break
                // adds each such deck once.
                if (CorpQualifierTypeId == 0)
                {
                    for (int i = 0; i < caseProductStreamList.Count; ++i)
                    {
                        psdList = caseProductStreamList[i].ProdStreamDeckList;
                        for (int j = 0; j < psdList.Count; j++)
                        {
                            prodStreamDeckList.AddFromRead(psdList[j]);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < this.caseProductStreamList.Count; ++i)
                    {
                        psdList = caseProductStreamList[i].ProdStreamDeckList;
                        for (int j = 0; j < psdList.Count; ++j)
                        {
                            mdList = psdList[j].modelDeckList;
                            for (int k = 0; k < mdList.Count; ++k)
                            {
                                if (mdList[k].CorpQualifierTypeId == CorpQualifierTypeId)
                                {
                                    prodStreamDeckList.AddFromRead(psdList[j]);
                                    break;
                                }
                            }
                        }
                    }
                }

                this.prodStreamDeckLists.Add(CorpQualifierTypeId, prodStreamDeckList);
            }
            return prodStreamDeckList;
        }

        /// <summary>
        /// Returns a filtered Product Stream list based on the DeckTypeEnum
        /// </summary>
        /// <param name="deckType"></param>
        /// <returns></returns>
        internal CaseProductStreamListCl getCPSByDeckType(DeckTypesEnum deckType, CaseProductStreamCl cpsCl)
        {
            CaseProductStreamListCl cpsList = new CaseProductStreamListCl();
            CaseProductStreamStruc cpsStruc;
            ProdStreamDeckListCl psdListWork;
            ProdStreamDeckListCl psdList = new ProdStreamDeckListCl();

            for (int i = 0; i < cpsCl.caseProductStreamList.Count; ++i)
            {
                psdList = new ProdStreamDeckListCl();
                psdListWork = cpsCl.caseProductStreamList[i].ProdStreamDeckList;
                for (int j = 0; j < psdListWork.Count; ++j)
                {
                    if (psdListWork[j].CorpDeckTypesId == (int)deckType)
                    {
                        psdList.AddFromRead(psdListWork[j]);
                    }
                }
                // add it to the list
                if (psdList.Count > 0)
                {
                    cpsStruc = fillCaseProdStream(cpsCl.caseProductStreamList[i]);
                    cpsStruc.ProdStreamDeckList = psdList;
                    cpsList.Add(cpsStruc);
                }
            }
            return cpsList;
        }

        /// <summary>
        /// filters a list of case product streams down to what fits in the qualifier identified in the parameter.
        /// </summary>
        /// <param name="qualType">CorpQualifierTypeEnum entity.</param>
        /// <param name="cpsCl">This instance of CaseProductStreamCl.</param>
        /// <returns>Returns a filtered Product Stream list based on the qualifier type</returns>
        internal CaseProductStreamListCl getCPSByQualifierType(CorpQualifierTypeEnum qualType, CaseProductStreamCl cpsCl)
        {
            // Works like getCPSByDeckType but matches each deck's CorpQualifierType. A stream is
            // included only when at least one of its decks has the requested type.
            CaseProductStreamListCl cpsList = new CaseProductStreamListCl();
            CaseProductStreamStruc cpsStruc;
            ProdStreamDeckListCl psdListWork;
            bool psdListHasData;
            ProdStreamDeckListCl psdList = new ProdStreamDeckListCl();

            for (int i = 0; i < cpsCl.caseProductStreamList.Count; ++i)
            {
                psdListWork = cpsCl.caseProductStreamList[i].ProdStreamDeckList;
                psdListHasData = false;
                psdList = new ProdStreamDeckListCl();
                for (int j = 0; j < psdListWork.Count; ++j)
                {
                    if (psdListWork[j].CorpQualifierType == qualType)
                    {
                        psdListHasData = true;
                        psdList.AddFromRead(psdListWork[j]);
                    }
                }

                if (psdList.Count > 0)
                {
                    if (psdListHasData)
                    {
                        cpsStruc = fillCaseProdStream(cpsCl.caseProductStreamList[i]);
                        cpsStruc.ProdStreamDeckList = psdList;
                        cpsList.Add(cpsStruc);
                    }
                }
            }
            return cpsList;
        }

        /// <summary>
        /// Returns a filtered Product Stream list based on the StreamTypeEnum
        /// </summary>
        /// <param name="sType"></param>
        /// <param name="cpsCl"></param>
        /// <returns></returns>
        internal CaseProductStreamListCl getCPSByStreamCategoryType(StreamTypeEnum sType, CaseProductStreamCl cpsCl)
        {
            // Keeps the streams whose StreamType equals the requested category. The entries are
            // added as they are, not copied, so changes through the result also change the source
            // list.
            CaseProductStreamListCl cpsList = new CaseProductStreamListCl();
            for (int i = 0; i < cpsCl.caseProductStreamList.Count; ++i)
            {
                if (cpsCl.caseProductStreamList[i].StreamType == (int)sType)
                {
                    cpsList.Add(cpsCl.caseProductStreamList[i]);
                }
            }
            return cpsList;
        }

        /// <summary>
        /// Copies the stream's scalar fields and its status into a new entry. The deck list and
        /// CorpQualifierId are not copied; callers attach a filtered deck list afterwards.
        /// </summary>
        private CaseProductStreamStruc fillCaseProdStream(CaseProductStreamStruc struc)
        {
            CaseProductStreamStruc rtnStruc = new CaseProductStreamStruc
            {
                CaseProductStreamId = struc.CaseProductStreamId,
                AffectEcl = struc.AffectEcl,
                CaseId = struc.CaseId,
                CaseProductId = struc.CaseProductId,
                CombinedMode = struc.CombinedMode,
                CorpProductId = struc.CorpProductId,
                CorpStreamId = struc.CorpStreamId,
                EclInterest = struc.EclInterest,
                InputIntType = struc.InputIntType,
                InputStream = struc.InputStream,
                NetInterest = struc.NetInterest,
                ProductLabel = struc.ProductLabel,
                ProductType = struc.ProductType,
                StreamAbbr = struc.StreamAbbr,
                StreamLabel = struc.StreamLabel,
                StreamType = struc.StreamType,
                Status = struc.Status
            };

            return rtnStruc;
        }

        #endregion

        #region write functions

        /// <summary>
        /// Looks up column positions by name once per read. Column names must match what the
        /// procedures return. A few positions are derived by offset instead, and both
        /// CorpDeckLabelPos and DeckTypeLabelPos point to the DeckTypeLabel column.
        /// </summary>
        private void primeOrdinals()
        {
            caseProductStreamIdPos = phdAdo.GetOrdinal("CaseProductStreamId");
            caseIdPos = phdAdo.GetOrdinal("CaseId");
            corpProductIdPos = this.phdAdo.GetOrdinal("CorpProductId");
            corpStreamIdPos = this.phdAdo.GetOrdinal("CorpStreamId");
            netInterestPos = this.phdAdo.GetOrdinal("NetInterest");
            affectEclPos = this.phdAdo.GetOrdinal("AffectEcl");
            eclInterestPos = this.phdAdo.GetOrdinal("EclInterest");
            combinedModePos = this.phdAdo.GetOrdinal("CombinedMode");
            inputStreamPos = this.phdAdo.GetOrdinal("InputStream");
            InputInterestPos = this.phdAdo.GetOrdinal("InputInterest");
            ProductLabelPos = this.phdAdo.GetOrdinal("ProductLabel");
            StreamLabelPos = this.phdAdo.GetOrdinal("StreamLabel");
            StreamAbbrPos = this.phdAdo.GetOrdinal("StreamAbbr");
            StreamCategoryIdPos = this.phdAdo.GetOrdinal("StreamType");
            ProductTypePos = this.phdAdo.GetOrdinal("ProductType");
            prodStreamDeckIdPos = this.phdAdo.GetOrdinal("ProdStreamDeckId");
            psdCaseProductStreamIdPos = this.phdAdo.GetOrdinal("PsdCaseProductStreamId");
            corpQualifierIdPos = this.phdAdo.GetOrdinal("CorpQualifierId");
            sequencePos = this.phdAdo.GetOrdinal("Sequence");
            CorpDeckTypesIdPos = this.phdAdo.GetOrdinal("CorpDeckTypesId");
            CorpDeckLabelPos = this.phdAdo.GetOrdinal("DeckTypeLabel");
            modelDeckIdPos = this.phdAdo.GetOrdinal("ModelDeckId");
            mdCorpProductIdPos = this.phdAdo.GetOrdinal("mdCorpProductId");
            actionPos = this.phdAdo.GetOrdinal("Action");
            capValuePos = phdAdo.GetOrdinal("CapValue");
            IsEnergyPos = phdAdo.GetOrdinal("IsEnergy");
            isPublishedPos = this.phdAdo.GetOrdinal("isPublished");
            mdlabelPos = this.phdAdo.GetOrdinal("MdLabel");
            startDatePos = this.phdAdo.GetOrdinal("StartDate");
            DoNotApplyCapPos = this.phdAdo.GetOrdinal("DoNotApplyCap");
            corpQuailiferTypeIdPos = phdAdo.GetOrdinal("CorpQualifierTypeId");
            modelDeckSegmentIdPos = this.phdAdo.GetOrdinal("ModelDeckSegmentId");
            segModelDeckIdPos = this.phdAdo.GetOrdinal("SegModelDeckId");
            segSequencePos = this.phdAdo.GetOrdinal("segSequence");
            lengthPos = this.phdAdo.GetOrdinal("Length");
            segmentValuePos = this.phdAdo.GetOrdinal("SegmentValue");
            DeckTypeLabelPos = phdAdo.GetOrdinal("DeckTypeLabel");
            CorpUnitLabelPos = this.phdAdo.GetOrdinal("Unit");
            CorpUnitIdPos = CorpUnitLabelPos + 1;
            CorpDUnitIdPos = this.phdAdo.GetOrdinal("DUnitId");
            CorpDUnitLabelPos = CorpDUnitIdPos + 1;
        }

        /// <summary>
        /// Recomputes the three update-has-data flags from scratch on every call. It scans the
        /// deleted streams first and the live streams second, filling in missing qualifiers on
        /// inserted streams along the way. Only the shrinkage flag is returned, and a null list
        /// returns false with all flags cleared.
        /// </summary>
        internal bool CheckPsdUpdateQualifiers()
        {
            pricesUpdateHasData = false;
            expensesUpdateHasData = false;
            ShrinkageUpdateHasData = false;
            if (caseProductStreamList == null)
            {
                return false;
            }

            CaseProductStreamStruc cpsStruc;

            for ( int i = 0; i < caseProductStreamList.DeletedList.Count; ++i )
            {
                cpsStruc = caseProductStreamList.DeletedList[ i ];
                checkCpsQualifierForZero(ref cpsStruc);
                CheckStreams(ref cpsStruc);
            }

            for (int i = 0; i < caseProductStreamList.Count; ++i)
            {
                cpsStruc = caseProductStreamList[i];
                checkCpsQualifierForZero( ref cpsStruc );
                CheckStreams( ref cpsStruc );
            }
            return ShrinkageUpdateHasData;
        }

        /// <summary>
        /// A stream that is not Clean sets its type's flag when the qualifier with data differs
        /// from the user's qualifier. A Clean stream is searched deeper through its decks. For
        /// example, PricesQualWd 4 and a prices qualifier of 7 on a changed price stream set
        /// pricesUpdateHasData.
        /// </summary>
        private void CheckStreams(ref CaseProductStreamStruc cpsStruc)
        {
            switch (cpsStruc.StreamType)
            {
                case (int)StreamTypeEnum.Shr:
                    if (!ShrinkageUpdateHasData && cpsStruc.Status != RecordStatus.Clean)
                    {
                        if (shrinkageQualWd != currentUser.ShrinkageQualifierId)
                        {
                            ShrinkageUpdateHasData = true;
                            break;
                        }
                    }
                    else if ( !ShrinkageUpdateHasData )
                    {
                        CheckProdStream(ref cpsStruc, StreamTypeEnum.Shr, shrinkageQualWd);
                        break;
                    }
                    break;
                case (int)StreamTypeEnum.Rev:
                    if (!pricesUpdateHasData && cpsStruc.Status != RecordStatus.Clean)
                    {
                        if (PricesQualWd != currentUser.PricesQualiferId)
                        {
                            pricesUpdateHasData = true;
                            break;
                        }
                    }
                    else if (!pricesUpdateHasData)
                    {
                        CheckProdStream(ref cpsStruc, StreamTypeEnum.Rev, PricesQualWd);
                        break;
                    }
                    break;
                case (int)StreamTypeEnum.Exp:
                    // Unlike the other two types, the first branch for expenses does not check
                    // whether the flag is already set, so a stream that is not Clean is
                    // re-evaluated even after expensesUpdateHasData is true.
                    if (cpsStruc.Status != RecordStatus.Clean)
                    {
                        if (ExpensesQualWd != currentUser.ExpensesQualiferId)
                        {
                            expensesUpdateHasData = true;
                            break;
                        }
                    }
                    else if ( !expensesUpdateHasData ) 
                    {
                        CheckProdStream(ref cpsStruc, StreamTypeEnum.Exp, ExpensesQualWd);
                        break;
                    }
                    break;
            }
        }

        /// <summary>
        /// A deck that is not Clean decides the flag by comparing the qualifier id passed in with
        /// the user's qualifier for the type. A Clean deck is searched further through its model
        /// decks. Decks are visited backwards.
        /// </summary>
        private void CheckProdStream(ref CaseProductStreamStruc struc, StreamTypeEnum streamType, int qualId)
        {
            ProdStreamDeckListCl prodStreamDeckList = struc.ProdStreamDeckList;
            for (int i = prodStreamDeckList.Count - 1; i >= 0; --i )
            {
                if (prodStreamDeckList[i].Status != RecordStatus.Clean)
                {
                    switch (streamType)
                    {
                        case StreamTypeEnum.Shr:
                            if (qualId != currentUser.ShrinkageQualifierId)
                            {
                                ShrinkageUpdateHasData = true;
                            }
                            break;
                        case StreamTypeEnum.Rev:
                            if (qualId != currentUser.PricesQualiferId)
                            {
                                pricesUpdateHasData = true;
                            }
                            break;
                        case StreamTypeEnum.Exp:
                            if ( qualId != currentUser.ExpensesQualiferId )
                            {
                                expensesUpdateHasData = true;
                            }
                            break;
                    }
                }
                else
                {
                    CheckDeckList(prodStreamDeckList[i].modelDeckList, streamType, qualId);
                }
            }
        }

        /// <summary>
        /// A model deck that is not Clean, or a Clean one whose start date is not Clean, sets the
        /// type's flag when the qualifiers differ. Otherwise its segments are checked. The scan
        /// stops as soon as any of the three flags is set, including a flag set earlier for another
        /// stream type.
        /// </summary>
        private void CheckDeckList(phdBaseListCl<ModelDeckStruc> DeckList, StreamTypeEnum streamType, int qualId )
        {
            for (int i = DeckList.Count - 1; i >= 0; --i)
            {
                ModelDeckStruc mdStruc = DeckList[i];
                if (mdStruc.Status != RecordStatus.Clean)
                {
                    switch (streamType)
                    {
                        case StreamTypeEnum.Shr:
                            if (qualId != currentUser.ShrinkageQualifierId)
                            {
                                ShrinkageUpdateHasData = true;
                            }
                            break;
                        case StreamTypeEnum.Rev:
                            if (qualId != currentUser.PricesQualiferId)
                            {
                                pricesUpdateHasData = true;
                            }
                            break;
                        case StreamTypeEnum.Exp:
                            if ( qualId != currentUser.ExpensesQualiferId )
                            {
                                expensesUpdateHasData = true;
                            }
                            break;
                    }
                }
                else
                {
                    switch (streamType)
                    {
                        case StreamTypeEnum.Shr:
                            if (mdStruc.StartDate.Status != RecordStatus.Clean)
                            {
                                if (qualId != currentUser.ShrinkageQualifierId)
                                {
                                    ShrinkageUpdateHasData = true;
                                }
                            }
                            else
                            {
                                CheckSegList(mdStruc.ModelDeckSegmentList, streamType, qualId);
                            }
                            break;
                        case StreamTypeEnum.Rev:
                            if (mdStruc.StartDate.Status != RecordStatus.Clean)
                            {
                                if (qualId != currentUser.PricesQualiferId)
                                {
                                    pricesUpdateHasData = true;
                                }
                            }
                            else
                            {
                                CheckSegList(mdStruc.ModelDeckSegmentList, streamType, qualId);
                            }
                            break;
                        case StreamTypeEnum.Exp:
                            if (mdStruc.StartDate.Status != RecordStatus.Clean)
                            {
                                if ( qualId != currentUser.ExpensesQualiferId )
                                {
                                    expensesUpdateHasData = true;
                                }
                            }
                            else
                            {
                                CheckSegList(mdStruc.ModelDeckSegmentList, streamType, qualId );
                            }
                            break;
                    }
                }
                if (ShrinkageUpdateHasData || pricesUpdateHasData || expensesUpdateHasData )
                {
                    break;
                }
            }
        }

        /// <summary>
        /// CheckSegList ... checks if the list of segments contain any rows that indicate data.
        /// </summary>
        /// <param name="segs">A list of segments to check for data rows.</param>
        private void CheckSegList(phdBaseListCl<ModelDeckSegmentStruc> segs, StreamTypeEnum streamType, int qualId )
        {
            // Just checking for a status...
            for (int j = (segs.Count - 1); j >= 0; --j)
            {
                // This compares the stored QualWd field for the stream type rather than the qualId
                // argument. Callers pass that same field, so the result is the same.
                if (segs[j].Status != RecordStatus.Clean)
                {
                    switch (streamType)
                    {
                        case StreamTypeEnum.Shr:
                            if (shrinkageQualWd != currentUser.ShrinkageQualifierId)
                            {
                                ShrinkageUpdateHasData = true;
                            }
                            break;
                        case StreamTypeEnum.Rev:
                            if (PricesQualWd != currentUser.PricesQualiferId)
                            {
                                pricesUpdateHasData = true;
                            }
                            break;
                        case StreamTypeEnum.Exp:
                            if (ExpensesQualWd != currentUser.ExpensesQualiferId)
                            {
                                expensesUpdateHasData = true;
                            }
                            break;
                    }
                    //break out, we only need one positive...
                    if (ShrinkageUpdateHasData || pricesUpdateHasData || expensesUpdateHasData)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Prepares a stream's decks to be written as new rows under newQualId. Clean and Change
        /// decks become Insert, Insert decks only get their id and qualifier reset, and Delete
        /// decks are removed and skipped. DeletedList is emptied, so decks removed earlier are not
        /// deleted from the database.
        /// </summary>
        private void MarkProdStreamDeckForInsert(ref CaseProductStreamStruc struc, int newQualId)
        {
            for (int j = struc.ProdStreamDeckList.Count - 1; j >= 0; --j)
            {
                switch (struc.ProdStreamDeckList[j].Status)
                {
                    case RecordStatus.Clean:
                    case RecordStatus.Change:
                        struc.ProdStreamDeckList[j].Status = RecordStatus.Insert;
                        struc.ProdStreamDeckList[j].ProdStreamDeckId = -1;
                        struc.ProdStreamDeckList[j].CorpQualifierId = newQualId;
                        break;
                    case RecordStatus.Insert:
                        struc.ProdStreamDeckList[j].ProdStreamDeckId = -1;
                        struc.ProdStreamDeckList[j].CorpQualifierId = newQualId;
                        break;
                    case RecordStatus.Delete:
                        struc.ProdStreamDeckList.RemoveAt(j);
                        continue;
                }
                MarkModelDeckListForInsert(struc.ProdStreamDeckList[j].modelDeckList);
            }
            struc.ProdStreamDeckList.DeletedList.Clear();
        }

        private void MarkModelDeckListForInsert(phdBaseListCl<ModelDeckStruc> DeckList)
        {
            for ( int i = DeckList.Count - 1; i >= 0; --i )
            {
                // Published model decks keep their ModelDeckId while switching to Insert;
                // unpublished ones get -1 so a new row is created. Segments are re-marked only for
                // unpublished model decks.
                ModelDeckStruc mdStruc = DeckList[ i ];
                switch (mdStruc.Status)
                {
                    case RecordStatus.Clean:
                    case RecordStatus.Change:
                        mdStruc.Status = RecordStatus.Insert;
                        if ( !mdStruc.IsPublished )
                            mdStruc.ModelDeckId = -1;
                        break;
                    case RecordStatus.Delete:
                        DeckList.RemoveAt( i );
                        break;
                }
                if ( !mdStruc.IsPublished )
                    MarkSegListForInsert( mdStruc.ModelDeckSegmentList );
            }
            DeckList.DeletedList.Clear();
        }

        /// <summary>
        /// Every remaining segment becomes Insert with both ids set to -1. The parent id is filled
        /// in again when writeModelDeckSegment runs after its model deck is saved.
        /// </summary>
        private void MarkSegListForInsert(phdBaseListCl<ModelDeckSegmentStruc> segs)
        {
            for (int i = segs.Count - 1; i >= 0; --i)
            {
                ModelDeckSegmentStruc workStruct = segs[i];
                switch (workStruct.Status)
                {
                    case RecordStatus.Clean:
                    case RecordStatus.Change:
                        workStruct.Status = RecordStatus.Insert;
                        workStruct.ModelDeckId = -1;
                        workStruct.ModelDeckSegmentId = -1;
                        break;
                    case RecordStatus.Delete:
                        segs.RemoveAt(i);
                        break;
                }
            }
            segs.DeletedList.Clear();
        }

        /// <summary>
        /// Only inserted streams with a qualifier of 0 or less are filled in. Shrinkage takes the
        /// user's shrinkage qualifier, while prices and expenses take the PricesQualWd and
        /// ExpensesQualWd fields.
        /// </summary>
        private void checkCpsQualifierForZero( ref CaseProductStreamStruc cpsStruc )
        {
            if ( cpsStruc.Status == RecordStatus.Insert && cpsStruc.CorpQualifierId <= 0 )
            {
                switch ( cpsStruc.StreamType )
                {
                    case (int)StreamTypeEnum.Shr:
                        cpsStruc.CorpQualifierId = currentUser.ShrinkageQualifierId;
                        break;
                    case (int)StreamTypeEnum.Rev:
                        cpsStruc.CorpQualifierId = PricesQualWd;
                        break;
                    case (int)StreamTypeEnum.Exp:
                        cpsStruc.CorpQualifierId = ExpensesQualWd;
                        break;
                }
            }
        }
        #endregion

        #region qualifier status bar functions
        /// <summary>
        /// Copies the prices of the qualifier chosen in the status bar into the current prices
        /// qualifier. The qualifier's streams are loaded, the current price streams are cleared,
        /// and the loaded ones are added, all marked Insert. pricesCopied makes the next save
        /// update the qualifier-with-data record.
        /// </summary>
        internal void copyPrices(qualifierStatusBarStruc sbStruc)
        {
            CaseProductStreamStruc cpsStruc;

            LoadCasePrices(sbStruc);

            //clear prices, expenses, and shrink in current
            for (int i = caseProductStreamList.Count - 1; i >= 0; --i)
            {
                if (caseProductStreamList[i].CorpStreamId == (int)StreamTypeEnum.Rev)
                {
                    // A price stream already under the user's prices qualifier is removed from the
                    // list outright. Other price streams go through the list's deleteElement
                    // instead.
                    if (caseProductStreamList[i].CorpQualifierId == currentUser.PricesQualiferId)
                    {
                        caseProductStreamList[i].Status = RecordStatus.Delete;
                        caseProductStreamList.RemoveAt(i);
                    }
                    else
                    {
                        caseProductStreamList.deleteElement(caseProductStreamList[i]);
                    }
                }
            }

            for (int i = 0; i < qualifierDispalyList.Count; ++i)
            {
                cpsStruc = qualifierDispalyList[i];
                // Each loaded stream is moved to the user's prices qualifier and fully marked for
                // insert. Its id becomes -1, so saving creates a new row.
                cpsStruc.CorpQualifierId = PRIVARA.Common.CurrentUserClass.Instance.PricesQualiferId;

                markAllForInsert(ref cpsStruc, cpsStruc.CorpQualifierId);
                cpsStruc.CaseProductStreamId = -1;
                caseProductStreamList.Add(cpsStruc);
            }
            this.caseProductStreamList.Sort();
            this.pricesCopied = true;
        }

        /// <summary>
        /// Marks the stream and everything below it as Insert with ids reset to -1. Published model
        /// decks keep their own ModelDeckId, and their segments keep that parent id. Both link date
        /// id fields are reset, and each start date becomes Insert.
        /// </summary>
        private void markAllForInsert(ref CaseProductStreamStruc struc, int qualifierId)
        {
            struc.Status = RecordStatus.Insert;

            for (int j = 0; j < struc.ProdStreamDeckList.Count; ++j)
            {
                for (int k = 0; k < struc.ProdStreamDeckList[j].modelDeckList.Count; ++k)
                {
                    for (int l = 0; l < struc.ProdStreamDeckList[j].modelDeckList[k].ModelDeckSegmentList.Count; ++l)
                    {
                        struc.ProdStreamDeckList[j].modelDeckList[k].ModelDeckSegmentList[l].Status = RecordStatus.Insert;
                        if ( !struc.ProdStreamDeckList[ j].modelDeckList[ k ].IsPublished )
                        {
                            struc.ProdStreamDeckList[j].modelDeckList[k].ModelDeckSegmentList[l].ModelDeckId = -1;
                        }
                        struc.ProdStreamDeckList[j].modelDeckList[k].ModelDeckSegmentList[l].ModelDeckSegmentId = -1;
                    }
                    struc.ProdStreamDeckList[j].modelDeckList[k].Status = RecordStatus.Insert;
                    if ( ! struc.ProdStreamDeckList[ j ].modelDeckList[ k ].IsPublished )
                    {
                        struc.ProdStreamDeckList[j].modelDeckList[k].ModelDeckId = -1;
                    }
                    struc.ProdStreamDeckList[j].modelDeckList[k].LinkDateId = -1;
                    struc.ProdStreamDeckList[j].modelDeckList[k].StartDate.LinkDateId = -1;
                    struc.ProdStreamDeckList[j].modelDeckList[k].StartDate.Status = RecordStatus.Insert;
                }
                struc.ProdStreamDeckList[j].CaseProductStreamId = -1;
                struc.ProdStreamDeckList[j].Status = RecordStatus.Insert;
                struc.ProdStreamDeckList[j].CorpQualifierId = qualifierId;
                struc.ProdStreamDeckList[j].ProdStreamDeckId = -1;
            }
        }


        /// <summary>
        /// Marks every segment as Insert and clears both of its ids, whatever the publish state of
        /// its model deck.
        /// </summary>
        private void markSegmentListInsert(ModelDeckSegmentListCl segments)
        {
            for (int k = 0; k < segments.Count; ++k)
            {
                segments[k].Status = RecordStatus.Insert;
                segments[k].ModelDeckId = -1;
                segments[k].ModelDeckSegmentId = -1;
            }
        }

        internal void copyExpenses(qualifierStatusBarStruc sbStruc)
        {
            CaseProductStreamStruc cpsStruc;
            // Expense streams are matched against the stream ids loaded from corp.Stream for the
            // expense type, not against the Rev and Exp enum values used by copyPrices. That
            // lookup opens and closes the connection itself.
            List<int> streamFilterList = loadStreamTypeFilter(StreamTypeEnum.Exp);
            LoadCasePrices(sbStruc);

            //clear prices, expenses, and shrink in current
            for (int i = caseProductStreamList.Count - 1; i >= 0; --i)
            {
                if (validStreamId(caseProductStreamList[i].CorpStreamId, streamFilterList))
                {
                    if ( caseProductStreamList[i].CorpQualifierId == currentUser.ExpensesQualiferId )
                    {
                        // Expense streams under the user's expenses qualifier stay in the list
                        // marked Delete, so deleteCaseProductStream handles them on save. Other
                        // expense streams go through deleteElement.
                        caseProductStreamList[i].Status = RecordStatus.Delete;
                    }
                    else
                    {
                        caseProductStreamList.deleteElement(caseProductStreamList[i]);
                    }
                }
            }

            for (int i = 0; i < qualifierDispalyList.Count; ++i)
            {
                cpsStruc = qualifierDispalyList[i];
                cpsStruc.CorpQualifierId = PRIVARA.Common.CurrentUserClass.Instance.ExpensesQualiferId;
                markAllForInsert(ref cpsStruc, cpsStruc.CorpQualifierId);
                cpsStruc.CaseProductStreamId = -1;
                caseProductStreamList.Add(cpsStruc);
            }
            this.caseProductStreamList.Sort();
            this.expensesCopied = true;
        }

        /// <summary>
        /// Linear search. Returns true on the first id that equals streamId, and false for an empty
        /// list.
        /// </summary>
        private bool validStreamId(int streamId, List<int> list)
        {
            bool rtn = false;
            for (int i = 0; i < list.Count; ++i)
            {
                if (streamId == list[i])
                {
                    rtn = true;
                    break;
                }
            }
            return rtn;
        }

        /// <summary>
        /// Returns the ids of every corp stream whose StreamType equals strType, using a
        /// parameterized text query. The connection is opened and closed here whatever its earlier
        /// state.
        /// </summary>
        private List<int> loadStreamTypeFilter( StreamTypeEnum strType )
        {
            List<int> list = new List<int>();

            phdAdo.clearParameters();
            phdAdo.AddInputParameter<int>("inStreamTypeId", (int)strType);

            phdAdo.CmdType = System.Data.CommandType.Text;
            phdAdo.CmdText = @"select s.StreamId
        from corp.Stream s
        where s.StreamType = @inStreamTypeId";

            phdAdo.openConnection();

            phdAdo.ExecuteReader();
            while (phdAdo.Read())
            {
                list.Add(phdAdo.GetInt32(0));
            }
            phdAdo.closeConnection();
            return list;

        }

        /// <summary>
        /// Works like copyExpenses for the shrinkage stream type and the user's shrinkage
        /// qualifier. shrinkageCopied makes the next save run the shrinkage qualifier-with-data
        /// update.
        /// </summary>
        internal void copyShrinkage(qualifierStatusBarStruc sbStruc)
        {
            CaseProductStreamStruc cpsStruc;
            List<int> streamFilterList = loadStreamTypeFilter(StreamTypeEnum.Shr);

            LoadCasePrices(sbStruc);

            //clear prices, expenses, and shrink in current
            for (int i = caseProductStreamList.Count - 1; i >= 0; --i)
            {
                if (validStreamId(caseProductStreamList[i].CorpStreamId, streamFilterList))
                {
                    if ( caseProductStreamList[i].CorpQualifierId == currentUser.ShrinkageQualifierId )
                    {
                        caseProductStreamList[i].Status = RecordStatus.Delete;
                    }
                    else
                    {
                        caseProductStreamList.deleteElement(caseProductStreamList[i]);
                    }
                }
            }

            for (int i = 0; i < qualifierDispalyList.Count; ++i)
            {
                cpsStruc = qualifierDispalyList[i];
                cpsStruc.CorpQualifierId = PRIVARA.Common.CurrentUserClass.Instance.ShrinkageQualifierId;

                markAllForInsert(ref cpsStruc, cpsStruc.CorpQualifierId);
                cpsStruc.CaseProductStreamId = -1;
                caseProductStreamList.Add(cpsStruc);
            }
            this.caseProductStreamList.Sort();
            this.shrinkageCopied = true;
        }


        /// <summary>
        /// Loads the case prices for the indicated qualifier so that any or all
        /// Product Stream Decks may be copied to another one of the Qualifiers
        /// </summary>
        /// <param name="sbStruc"></param>
        /// <returns></returns>
        internal CaseProductStreamListCl LoadCasePrices(qualifierStatusBarStruc sbStruc)
        {
            bool openedConnection = false;
            phdAdo.clearParameters();

            phdAdo.AddInputParameter<int>("inScenId", currentUser.ScenarioId);
            phdAdo.AddInputParameter<int>("inCaseId", currentUser.CurrentCaseId);
            phdAdo.AddInputParameter<int>("inQualifierId", sbStruc.QualifierId);

            // The procedure is chosen from the status bar's type label, ignoring letter case. The
            // label values are "prices", "expenses" and "shrinkage".
            switch (sbStruc.typeLabel.ToLower())
            {
                case @"prices":
                    phdAdo.CmdText = "qualifierSb.LoadPrices";
                    break;
                case @"expenses":
                    phdAdo.CmdText = "qualifierSb.LoadExpenses";
                    break;
                case @"shrinkage":
                    phdAdo.CmdText = "qualifierSb.LoadShrinkage";
                    break;
            }
            phdAdo.CmdType = System.Data.CommandType.StoredProcedure;

            try
            {
                if (phdAdo.State != System.Data.ConnectionState.Open)
                {
                    phdAdo.openConnection();
                    openedConnection = true;
                }
                phdAdo.ExecuteReader();
                // The rows go into a new qualifierDispalyList; the main stream list is left as it
                // is. The incremental flags are reset and recomputed from these rows.
                readCaseProdStreamRowsSb(CurrentUserClass.Instance.CurrentCaseId);
            }
            catch (Exception caught)
            {
                throw new Exception(caught.Message);
            }
            finally
            {
                if (openedConnection)
                {
                    if (phdAdo.State == System.Data.ConnectionState.Open)
                    {
                        phdAdo.closeConnection();
                    }

                }
            }
            return qualifierDispalyList;
        }

        /// <summary>
        /// Reads Case Product Streams in hierarchical order.
        /// </summary>
        private void readCaseProdStreamRowsSb(int actualCaseId)
        {
            // Uses the same control-break walk as readCaseProdStreamRows but always starts a new
            // qualifierDispalyList. It does not skip leading empty result sets, so an empty first
            // result set ends the read with an empty list.
            CaseProductStreamStruc struc = new CaseProductStreamStruc();
            ModelDeckListListCl mdList = null;
            ModelDeckSegmentListCl mdSegList = null;
            bool read = false;

            int inputCaseId;

            int inputCasePrdStreamId = 0;
            int inputProdStreamDeckId = 0;
            int inputSegModelDeckId = 0;
            int inputSequence = 0;
            int tmpSequence = 0;

            int inputModelDeckId = 0;
            int tmpModelDeckId = 0;
            int inputModelDeckSegmentId = 0;
            int tmpModelDeckSegmentId = 0;

            qualifierDispalyList = new CaseProductStreamListCl();

            PriceIsIncrmental = false;
            ExpenseIsIncrmental = false;

            read = phdAdo.Read();
            if (read)
            {
                primeOrdinals();
            }

            while (read)
            {
                inputCaseId = phdAdo.GetInt32(caseProductStreamIdPos);
                if (inputCaseId != inputCasePrdStreamId)
                {
                    ctrlBreakCaseProdStream(actualCaseId, qualifierDispalyList);
                    struc = qualifierDispalyList[qualifierDispalyList.Count - 1];
                    inputCasePrdStreamId = inputCaseId;
                    tmpModelDeckId = 0;
                    inputModelDeckId = 0;
                }
                inputProdStreamDeckId = phdAdo.GetInt32(prodStreamDeckIdPos);
                if (inputProdStreamDeckId > 0)
                {
                    if (inputProdStreamDeckId != tmpModelDeckId)
                    {
                        ctrlBreakProdStreamDeck(ref struc, out mdList);
                        tmpModelDeckId = inputProdStreamDeckId;
                    }
                    inputSegModelDeckId = phdAdo.GetInt32(segModelDeckIdPos);
                    inputSequence = phdAdo.GetInt32(sequencePos);
                    if (inputSegModelDeckId > 0)
                    {
                        if (inputModelDeckId != inputSegModelDeckId || inputSequence != tmpSequence)
                        {
                            ctrlBreakModelDeck(ref mdList, out mdSegList, ref struc);
                            inputModelDeckId = inputSegModelDeckId;
                            tmpSequence = inputSequence;
                            tmpModelDeckSegmentId = 0;
                        }
                        inputModelDeckSegmentId = phdAdo.GetInt32(modelDeckSegmentIdPos);
                        if (inputModelDeckSegmentId > 0 && inputModelDeckSegmentId != tmpModelDeckSegmentId)
                        {
                            ctrlBreakModelDeck(ref mdSegList);
                            tmpModelDeckSegmentId = inputModelDeckSegmentId;
                        }
                    }
                }
                read = phdAdo.Read();
                if (!read)
                {
                    if (phdAdo.NextResultSet())
                    {
                        read = phdAdo.Read();
                        if (!read && phdAdo.NextResultSet())
                        {
                            read = phdAdo.Read();
                        }
                    }
                }
            }
        }
        #endregion

        #region qualifier status new checks ( 05-24-2017 )
        /// <summary>
        /// The next three methods each call one clear procedure with the user's matching qualifier.
        /// writeCaseProductStream calls them only when that type was marked for clearing and no
        /// stream of it remains.
        /// </summary>
        private void clearPricesQualifier()
        {
            executeClearQualifier(@"qualifierSb.clearPrices"
                    , PRIVARA.Common.CurrentUserClass.Instance.PricesQualiferId);
        }

        private void clearExpensesQualifier()
        {
            executeClearQualifier(@"qualifierSb.clearExpenses"
                , PRIVARA.Common.CurrentUserClass.Instance.ExpensesQualiferId);
        }

        private void clearShrinkageQualifier()
        {
            executeClearQualifier(@"qualifierSb.clearShrinkage"
                , PRIVARA.Common.CurrentUserClass.Instance.ShrinkageQualifierId);
        }

        /// <summary>
        /// Runs a clear procedure for the current scenario, case and qualifier, opening the
        /// connection only if needed. Failures are rethrown with a fixed message, keeping the
        /// original exception as the inner exception.
        /// </summary>
        private void executeClearQualifier(string spName, int qualifierId)
        {
            bool closeConnection = false;
            phdAdo.clearParameters();
            phdAdo.AddInputParameter<int>("inScenId", PRIVARA.Common.CurrentUserClass.Instance.ScenarioId);
            phdAdo.AddInputParameter<int>("inCaseId", PRIVARA.Common.CurrentUserClass.Instance.CurrentCaseId);
            phdAdo.AddInputParameter<int>("inQualifierId", qualifierId);
            phdAdo.CmdType = System.Data.CommandType.StoredProcedure;

            phdAdo.CmdText = spName;
            try
            {
                if (phdAdo.State != System.Data.ConnectionState.Open)
                {
                    closeConnection = true;
                    phdAdo.openConnection();
                }
                phdAdo.ExecuteNonQuery();
                phdAdo.CloseReader();
            }
            catch (Exception caught)
            {
                throw new Exception("Unable to clear the primary qualifier.", caught);
            }
            finally
            {
                if (closeConnection && phdAdo.State != System.Data.ConnectionState.Closed)
                {
                    phdAdo.closeConnection();
                }
            }
        }

        /// <summary>
        /// Streams are matched by CorpStreamId: 2 (Rev) for prices, 3 (Exp) for expenses and 1 (Shr) for
        /// shrinkage. The same stream types are used in markPricesDeleted and the similar methods.
        /// </summary>
        private bool containsPrices()
        {
            // The scan runs backwards and stops at the first match. An empty list returns false,
            // which allows clearPricesQualifier to run.
            bool retVal = false;
            for (int i = caseProductStreamList.Count - 1; i >= 0; --i)
            {
                if (caseProductStreamList[i].CorpStreamId == (int)StreamTypeEnum.Rev)
                {
                    retVal = true;
                    break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns true when any stream in the list has the Exp stream id. The result decides
        /// whether the expenses primary qualifier may be cleared.
        /// </summary>
        private bool containsExpenses()
        {
            bool retVal = false;
            for (int i = caseProductStreamList.Count - 1; i >= 0; --i)
            {
                if (caseProductStreamList[i].CorpStreamId == (int)StreamTypeEnum.Exp)
                {
                    retVal = true;
                    break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns true when any stream in the list has the Shr stream id. An empty list returns
        /// false.
        /// </summary>
        private bool containsShrinkage()
        {
            bool retVal = false;
            for (int i = caseProductStreamList.Count - 1; i >= 0; --i)
            {
                if (caseProductStreamList[i].CorpStreamId == (int)StreamTypeEnum.Shr)
                {
                    retVal = true;
                    break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Every price stream is taken out of the list with RemoveAt. This method issues no command
        /// of its own; what is written later depends on the list and the flags at save time.
        /// </summary>
        internal void markPricesDeleted()
        {
            for ( int i = this.caseProductStreamList.Count - 1; i >= 0; --i )
            {
                if (this.caseProductStreamList[i].CorpStreamId == (int)StreamTypeEnum.Rev)
                {
                    this.caseProductStreamList.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// The same removal as markPricesDeleted, for expense (Exp) streams, going backwards so
        /// indices stay valid.
        /// </summary>
        internal void markExpensesDeleted()
        {
            for (int i = this.caseProductStreamList.Count - 1; i >= 0; --i)
            {
                if (this.caseProductStreamList[i].CorpStreamId == (int)StreamTypeEnum.Exp)
                {
                    this.caseProductStreamList.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// The same removal as markPricesDeleted, for shrinkage (Shr) streams.
        /// </summary>
        internal void markShrinkageDeleted()
        {
            for (int i = this.caseProductStreamList.Count - 1; i >= 0; --i)
            {
                if (this.caseProductStreamList[i].CorpStreamId == (int)StreamTypeEnum.Shr)
                {
                    this.caseProductStreamList.RemoveAt(i);
                }
            }
        }
        #endregion
    }
}
