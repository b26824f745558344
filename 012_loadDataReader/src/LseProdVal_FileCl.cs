/*
 * Reads lease production value records from a Clarion file, turns them into rows of in-memory deck
 * tables, and then sends those tables to the database. LoadData builds the table schemas, opens
 * the file and runs loadTable. loadTable walks the records by Id and fills LeaseDeck and
 * LeaseDeckSegment rows, plus paired ProdStreamDeck and MM_StreamDeckModelDeck rows through
 * SetLinkage, and it also adds entries to several global queues. Import is the second stage: it
 * adjusts the collected rows with CheckPubModUnits, appends energy-factor rows with
 * DoAllEnergyFactors, sends LeaseDeck and LeaseDeckSegment in per-lease batches, sends
 * ProdStreamDeck whole, and then links model decks with SQL in ImportMMStreamDeckMD. Much of the
 * state is shared through the file's global record buffer and the GlobalFileDefine queues, so
 * helpers such as CheckUnit and NoExpBefore read the record loadTable is currently on.
 */
using System;
using System.Collections;
using System.ComponentModel;
using Clarion;
using PRIVARA.Common;

namespace loadDataReader
{
	/// <summary>
	/// Summary description for LseProdVal_File.
	/// </summary>
	public class LseProdVal_FileCl : claTableClass
	{
		/// <summary>
		/// Main deck-line table, filled by loadTable and DoAllEnergyFactors. buildTable gives it
		/// the columns Lse_Id, UnitId, Label, CorpProductId, DeckType, Action, StartDate, CapValue,
		/// oldtype, FixedEsc and MajorCap, and every row builder writes them by index 0 to 10 in
		/// that order.
		/// </summary>
		[ClaOffset(1)]public System.Data.DataTable LeaseDeck;
		/// <summary>
		/// Gets one row per SetLinkage call, pairing a lease, product and stream with an oldtype, a
		/// mod pointer and a sequence. CheckPubModUnits rewrites its oldtype column for
		/// escalations, and ImportMMStreamDeckMD bulk-inserts it into #MMDeck.
		/// </summary>
		[ClaOffset(2)]public System.Data.DataTable MM_StreamDeckModelDeck;
		/// <summary>
		/// Holds a value for deck lines that need more than CapValue. Each severance percentage, ad
		/// valorem and BTU line adds one segment keyed by lease, product and oldtype.
		/// </summary>
		[ClaOffset(3)]public System.Data.DataTable LeaseDeckSegment;
		[ClaOffset(4)]public System.Data.DataTable CorpLinkdate;
		/// <summary>
		/// Gets one row per SetLinkage call (lease, product, stream, qualifier, sequence, deck
		/// type). Import sends it to dbo.import_ProdStreamDeck in a single call.
		/// </summary>
		[ClaOffset(5)]public System.Data.DataTable ProdStreamDeck;
		/// <summary>
		/// Batch table for LeaseDeck. Import copies one lease's rows into it, sends it and empties
		/// it, so its columns must line up by position with LeaseDeck.
		/// </summary>
		[ClaOffset(6)]public System.Data.DataTable LD;
		[ClaOffset(7)]public System.Data.DataTable MMSDMD;
		/// <summary>
		/// Batch table for LeaseDeckSegment, filled, sent and emptied per lease by Import in the
		/// same way as LD.
		/// </summary>
		[ClaOffset(8)]public System.Data.DataTable LDS;
		[ClaOffset(9)]public System.Data.DataTable CLD;
		[ClaOffset(10)]public System.Data.DataTable PSD;
		/// <summary>
		/// Owning importer. This class relies on it for timing logs, error logs, database calls,
		/// link-date and product-id lookups, and the ProjectID and ImportTime parts of every deck
		/// label.
		/// </summary>
		[ClaOffset(11)]public ImportPhdTpsBaseCl par;
		/// <summary>
		/// Per-instance queue with one entry for each record that loadTable processes with a mod
		/// pointer. CheckPubModUnits later looks these entries up by lease, product and deck type.
		/// </summary>
		[ClaOffset(52), FieldValueType(EFieldValueType.DirectUse)] public PubLinkQ __CLA_CVar_PubLinkQ;

		static LseProdVal_FileCl()
		{
		}

		/// <summary>
		/// Passes the database accessor and the shared global file object to the base class, then
		/// creates PubLinkQ. It points the file at the clipped phdname with \!LSEPRODVAL appended,
		/// so proj becomes proj\!LSEPRODVAL, and keeps mpar for all later calls.
		/// </summary>
		public LseProdVal_FileCl(PRIVARA.PhdSql.Framework.Dal.IPhdAdo iAdo, [ParamType(EParamType.ValOrRes), ClaType(EClaType.String)] Clarion.ClaString phdname, ImportPhdTpsBaseCl mpar) :
		    base(iAdo, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File)
		{
			// Must run first, because it creates the PubLinkQ that loadTable adds entries to.
			__CLA___ClaInit();
			var tmpstr = new Clarion.ClaString((string)phdname);
			// CLIP removes the trailing padding of the fixed-length string, so no spaces end up in
			// the middle of the path.
			f[(PROP)29462] = RTLProcs.CLIP((string)tmpstr) + "\\!LSEPRODVAL";
			par = mpar;
		}

		private void __CLA___ClaInit()
		{
			__CLA_CVar_PubLinkQ = new PubLinkQ();
		}
		/// <summary>
		/// Sends the collected deck tables to the database </summary>
		[NonProc]public void Import()
		{
			// lseid counts the rows seen so far so that the last row can trigger a final send. cur
			// holds the Lse_Id of the batch being built and starts at -999 so the first row never
			// sends.
			int lseid = 0, cur = 0;
			try
			{
				// Runs before DoAllEnergyFactors, so it only sees the rows loadTable produced. The
				// BTU rows added next use Deck_Multi and would not pass its Deck_Pct filter
				// anyway. Each step is wrapped in LogTimeCum start and stop calls for cumulative
				// timing.
				par.LogTimeCum(new ClaString("CheckPubModUnits"), true);
				this.CheckPubModUnits();
                par.LogTimeCum(new ClaString("CheckPubModUnits"), false);

                par.LogTimeCum(new ClaString("DoAllEnergyFactors"), true);
                // Appends BTU rows to LeaseDeck, LeaseDeckSegment, ProdStreamDeck and
                // MM_StreamDeckModelDeck, so it has to run before those tables are sent below.
                this.DoAllEnergyFactors();
                par.LogTimeCum(new ClaString("DoAllEnergyFactors"), false);

                //***Insert into deck table here from lease deck table
                lseid = 0;
				cur = -999;
				
				par.LogTimeCum(new ClaString("import_LeaseDeck"), true);
				// Sends the rows one lease at a time. With Lse_Id values 5, 5, 7, the first two
				// rows go into LD. At the third row the id changes while cur is 5, so LD is sent
				// with two rows and emptied. The third row is then added, lseid reaches the row
				// count of 3, and LD is sent again with one row. A lease whose rows are not
				// consecutive is sent as separate batches.
				foreach (System.Data.DataRow row in LeaseDeck.Rows){
                    // The cur > 0 test stops a send on the first row, when cur is still -999. It
                    // also means that moving away from a zero or negative Lse_Id does not send the
                    // batch.
                    if (RTLSupport.ClaOperators.ClaValueInequality(row[0], cur) && cur > 0)
                    {
                        par.iAdoImportTable("Import_LeaseDeck", "dbo.import_LeaseDeck", this.LD);
                        LD.Rows.Clear();
                    }
					cur = RTLSupport.CastObjectToInt(row[0]);
					lseid = lseid + 1;
					// ItemArray copies values by column position, so LD's second column, named
					// isPublished, receives LeaseDeck's UnitId value.
					LD.Rows.Add(row.ItemArray);
                    // Final send: after the last row, lseid equals the row count. When LeaseDeck
                    // is empty the loop never runs and nothing is sent.
                    if (lseid >= LeaseDeck.Rows.Count)
                    {
                        par.iAdoImportTable("Import_LeaseDeck", "dbo.import_LeaseDeck", this.LD);
                        LD.Rows.Clear();
                    }
				}
				par.LogTimeCum(new ClaString("import_LeaseDeck"), false);
				
				cur = -999;
				lseid = 0;
				// Same per-lease batching as above, applied to segments through LDS. Both counters
				// are reset first because they still hold their values from the LeaseDeck pass.
				foreach (System.Data.DataRow row in LeaseDeckSegment.Rows){
					if (RTLSupport.ClaOperators.ClaValueInequality(row[0], cur) && cur > 0)
					{
                        // Each send and each clear is timed separately under its own LogTimeCum
                        // label, so a slow clear shows up on its own.
                        par.LogTimeCum(new ClaString("import_LeaseDeckSegment"), true);
                        par.iAdoImportTable("Import_LeaseDeckSegment", "dbo.import_LeaseDeckSegment", this.LDS);
                        par.LogTimeCum(new ClaString("import_LeaseDeckSegment"), false);
                        par.LogTimeCum(new ClaString("Clear"), true);
                        LDS.Rows.Clear();
                        par.LogTimeCum(new ClaString("Clear"), false);
					}
					cur = RTLSupport.CastObjectToInt(row[0]);
					lseid = lseid + 1;
					LDS.Rows.Add(row.ItemArray);
                    // Sends the last batch once every segment row has been counted.
                    if (lseid >= LeaseDeckSegment.Rows.Count)
                    {
                        par.LogTimeCum(new ClaString("import_LeaseDeckSegment"), true);
                        par.iAdoImportTable("Import_LeaseDeckSegment", "dbo.import_LeaseDeckSegment", this.LDS);
                        par.LogTimeCum(new ClaString("import_LeaseDeckSegment"), false);
                        par.LogTimeCum(new ClaString("Clear"), true);
                        LDS.Rows.Clear();
                        par.LogTimeCum(new ClaString("Clear"), false);
					}
				}
                par.LogTimeCum(new ClaString("import_ProdStreamDeck"), true);
                // ProdStreamDeck is sent whole in one call rather than per lease.
                par.iAdoImportTable("Import_ProdStreamDeck", "dbo.import_ProdStreamDeck", this.ProdStreamDeck);
                par.LogTimeCum(new ClaString("import_ProdStreamDeck"), false);
                // Runs after the ProdStreamDeck send. Its SQL matches the model-deck rows to
                // Model.ProdStreamDeck rows by Sequence and CorpQualifierId.
                this.ImportMMStreamDeckMD();
			}
			catch (Exception ex){
				// On any failure, the current batch tables and the whole ProdStreamDeck and
				// MM_StreamDeckModelDeck tables are written to CSV through par, and then the error
				// is logged. The exception is not rethrown, so the caller carries on.
				par.DatatabletoCSV(LD, "LeaseDeck");
				par.DatatabletoCSV(LDS, "LeaseDeckSeg");
				par.DatatabletoCSV(ProdStreamDeck, "ProdStreamDeck");
				par.DatatabletoCSV(MM_StreamDeckModelDeck, "MM_StreamDeckModelDeck");
				par.LogError(0, new ClaString("Error in LeaseDeck Import: " + ex.Message));
			}
			// Runs whether or not the import failed, so the source tables start empty for the next
			// load. LD and LDS are not cleared here; after a normal run they are already empty
			// from their last send.
			LeaseDeck.Rows.Clear();
			LeaseDeckSegment.Rows.Clear();
			ProdStreamDeck.Rows.Clear();
			MM_StreamDeckModelDeck.Rows.Clear();
		}
		/// <summary>
		/// Reads the lease production value file into the deck tables </summary>
		[NonProc]public void loadTable()
		{
			int lastLse_Id = 0;
			System.Data.DataRow rowvals;
			int seq = 0, prodid = 0, DeckType = 0, strem = 0, action = 0, addtype = 0, arcidx = 0, cur = 0;
			ClaString str = new ClaString();
			string s;
			int iret = 0, corpqual = 0;
			bool EscWef = false;
			bool IsGroup = false;
			IsGroup = false;
			// Starts at a value that matches no lease, so the first record always runs the
			// per-lease lookups.
			lastLse_Id = -9123;
			// Fetched once per load and passed to every CheckUnit call.
			int gasbaseunit = par.GetGasBaseUnit();
            // Takes the lowest qualifier id labelled Active and falls back to 1 when the query
            // gives zero or less.
            s = "select min(tab.CorpQualifierId) from Corp.Qualifier tab where tab.Label = 'Active'";
            corpqual = par.QuerySingleValue(s);
            if (corpqual <= 0)
                corpqual = 1;
            //*** Need to do LeaseDeck in Procedure deck order
            RTLProcs.SORT(GlobalFileDefine.__CLA_CVar_LseProdLocalQ, new int[]{1, 2, 3});
			// The SORT just above orders LseProdLocalQ by its first three fields, which is the key
			// the GET with {1, 2, 3} uses later. A non-zero result from @set() ends the load
			// before any row is read.
			if (@set() != 0)
			{
				return;
			}
			// Reads the file in Id key order. The loop below calls next() until it returns
			// non-zero at the end of the file, and that return is the method's only normal exit.
			RTLProcs.SET(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.Id, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.Id);
			// cur remembers a lease that GetLseData said to skip; -999 matches no real lease.
			cur = -999;
			//* new deck processing
			while (true)
			{
				if (next() != 0)
				{
					return;
				}
				// Records of type 19 or 20 are never processed. Every other record goes through
				// the lease checks below.
				if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type != 19)
				{
					if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type != 20)
					{
						// Records of a skipped lease are passed over without calling GetLseData
						// again, for as long as cur still holds that lease id. A later record
						// whose ModPointer is 103, 104 or 105 resets cur to 0.
						if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id != cur)
						{
							// The lease-level lookups run only when the lease changes, so
							// consecutive records of one lease share IsGroup and the MiscQ buffer.
							if (lastLse_Id != GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id)
							{
								// A true result skips the whole lease: cur is set so that its
								// remaining records drop out at the check above. Otherwise the
								// next line reads lsedata's CaseCaseId, so the code relies on that
								// record describing this lease.
								if (par.GetLseData(Convert.ToInt32(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id)))
								{
									cur = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id;
									continue;
								}
								IsGroup = false;
								// IsGroup becomes true only when GroupQ has an entry for the
								// lease's case with ecogrp above zero. NoExpBefore uses it to pick
								// group start-date rules.
								GlobalFileDefine.__CLA_CVar_GroupQ.__CLA_RECORD.caseid = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId;
								RTLProcs.GET(GlobalFileDefine.__CLA_CVar_GroupQ, new int[]{1});
								if (RTLProcs.ERRORCODE() == 0 && GlobalFileDefine.__CLA_CVar_GroupQ.__CLA_RECORD.ecogrp > 0)
								{
									IsGroup = true;
								}
								// Fetches this lease's type-24 MiscQ entry, matched on the queue's
								// third and first fields. When there is none, the buffer is
								// cleared, so bytevalue and longvalue are zero and NoExpBefore
								// skips all of its MiscQ rules.
								GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.lseid = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id;
								GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.type = 24;
								RTLProcs.GET(GlobalFileDefine.__CLA_CVar_MiscQ, new int[]{3, 1});
								if (RTLProcs.ERRORCODE() != 0)
								{
									RTLProcs.CLEAR(GlobalFileDefine.__CLA_CVar_MiscQ.__GetRecord());
								}
							}
							// Set on every lease change, so the lookups above run once per run of
							// records for the same lease.
							lastLse_Id = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id;
							// Each record is handled in its own try block. A failure goes to
							// UserErrorQ and the loop moves on to the next record.
							try
							{
								//* carries logic from Deck Template
								action = 1;
								EscWef = false;
								// A negative product id skips the record; a result of zero is
								// still processed.
								prodid = GetSpecialProduct(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type);
                                if (prodid < 0)
									continue;
								if (action > 0)
								{
									//* at least one line to procedure deck
									addtype = 0;
                                    // addtype is 1 when the first BoolParam is positive and 0
                                    // otherwise. It feeds getdecktype and is stored in the queues
                                    // below.
                                    if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.BoolParam[0] > 0)
										addtype = 1;
                                    // For mod pointers 103, 104 and 105, cur is cleared to 0. It
                                    // then matches no lease, so a previously skipped lease id is
                                    // forgotten.
                                    if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer == 103 || GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer == 104 || GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer == 105)
                                    {
                                        cur = 0;
                                    }
                                    // Tax entries are queued only for records with a mod pointer
                                    // and a Type of 15, 16 or above 18; types 19 and 20 never get
                                    // this far.
                                    if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer > 0)
                                    {
                                        //*****add tax rates to TaxCaseQ
                                        if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type == 15 || GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type == 16 || GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type > 18)
                                        {
                                            GlobalFileDefine.__CLA_CVar_TaxCaseQ.__CLA_RECORD.caseid = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId;
                                            GlobalFileDefine.__CLA_CVar_TaxCaseQ.__CLA_RECORD.ttype = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type;
                                            GlobalFileDefine.__CLA_CVar_TaxCaseQ.__CLA_RECORD.mpvid = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer;
                                            GlobalFileDefine.__CLA_CVar_TaxCaseQ.__CLA_RECORD.prodid = prodid;
                                            RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_TaxCaseQ);
                                        }
                                    }
                                    // getdecktype maps the record type and addtype to a deck type.
                                    // A result of zero or less drops the record before any table
                                    // row is added, although a tax entry may already have been
                                    // queued.
                                    DeckType = par.getdecktype(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type, addtype);
									if (DeckType <= 0)
										continue;
									// A record without a mod pointer, other than cash switching
									// (type 59), must already have an LseProdLocalQ entry for its
									// lease, product and type. When the entry is found, its
									// addtype is overwritten with PUT.
									if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer <= 0 && GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type != 59)
									{
                                        //**** Need this to load and show production switching
                                        GlobalFileDefine.__CLA_CVar_LseProdLocalQ.__CLA_RECORD.LseId = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id;
                                        GlobalFileDefine.__CLA_CVar_LseProdLocalQ.__CLA_RECORD.prodid = prodid;
                                        GlobalFileDefine.__CLA_CVar_LseProdLocalQ.__CLA_RECORD.lpvtype = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type;
                                        RTLProcs.GET(GlobalFileDefine.__CLA_CVar_LseProdLocalQ, new int[]{1, 2, 3});
                                        if (RTLProcs.ERRORCODE() != 0)  // if error we don't add to LseProdLocalQ so that the prod switching doesn't get put into LeaseDeck twice
                                        {
                                            str.AssignString(RTLProcs.ERROR());
                                            continue;
                                        }
                                        GlobalFileDefine.__CLA_CVar_LseProdLocalQ.__CLA_RECORD.addtype = addtype;
                                        RTLProcs.PUT(GlobalFileDefine.__CLA_CVar_LseProdLocalQ);
                                    }
                                    //*** special handling for MPV/Escalations
                                    seq = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type;
                                    // seq starts as the record Type. For mod-pointer records other
                                    // than type 59, deck types 14 and 15 are replaced by the
                                    // escalation's real deck type and addtype when EscModQ has an
                                    // entry, and seq becomes 100 plus that deck type, so a stored
                                    // deck type 3 gives 103. Without an entry, 14 or 15 is kept
                                    // and seq is 114 or 115.
                                    if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer > 0 && GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type != 59)
                                    {
                                        if (DeckType == 14 || DeckType == 15)
                                        {
                                            // get real action - esc
                                            GlobalFileDefine.__CLA_CVar_EscModQ.__CLA_RECORD.mpvid = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer;
                                            RTLProcs.GET(GlobalFileDefine.__CLA_CVar_EscModQ, new int[]{1});
                                            if (RTLProcs.ERRORCODE() == 0)
                                            {
                                                DeckType = GlobalFileDefine.__CLA_CVar_EscModQ.__CLA_RECORD.DeckType;
                                                addtype = GlobalFileDefine.__CLA_CVar_EscModQ.__CLA_RECORD.addtype;
                                            }
                                            //*** change to new type
                                            seq = 100 + DeckType;
                                            EscWef = true;
                                        }

                                        //*** record mpv mods
                                        GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.ModPointer = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer;
                                        // ModUsedQ gets one entry per distinct value of the three
                                        // key fields used by this GET. A new entry starts with
                                        // InDB false, unitid 0 and ScaleDiv 0, and its Esc flag
                                        // records whether the escalation branch ran. An existing
                                        // entry is left as it is.
                                        GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.oldtype = seq;
                                        GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.decktype = DeckType;
                                        RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ModUsedQ, new int[]{2, 6, 1});
                                        if (RTLProcs.ERRORCODE() != 0)
                                        {
                                            GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.decktype = DeckType;
                                            GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.ModPointer = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer;
                                            GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.pcode = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode;
                                            GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.InDB = false;
                                            GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.addtype = addtype;
                                            GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.oldtype = seq;
                                            GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.unitid = 0;
                                            GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.Esc = EscWef;
                                            GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.ScaleDiv = 0;
                                            RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_ModUsedQ);
                                        }
                                        // PubLinkQ gets an entry for every mod-pointer record,
                                        // duplicates included. CheckPubModUnits later finds these
                                        // entries by lease, product and deck type.
                                        __CLA_CVar_PubLinkQ.__CLA_RECORD.ModPointer = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer;
                                        __CLA_CVar_PubLinkQ.__CLA_RECORD.lseid = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id;
                                        __CLA_CVar_PubLinkQ.__CLA_RECORD.pcode = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode;
                                        __CLA_CVar_PubLinkQ.__CLA_RECORD.ProdId = prodid;
                                        __CLA_CVar_PubLinkQ.__CLA_RECORD.DeckType = DeckType;
                                        __CLA_CVar_PubLinkQ.__CLA_RECORD.oldtype = seq;
                                        RTLProcs.ADD(__CLA_CVar_PubLinkQ);
									}
                                    //*** id corp stream
                                    strem = this.getCorpStream(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type);
                                    // getCorpStream returns -99 when a scheduled-expense product
                                    // code is not in SchedExpQ, which skips the record. Unmapped
                                    // types return 0 and still continue.
                                    if (strem < 0)
										continue;
									// Replaces seq, including any escalation value set above, with
									// ProductCode * 1000 + Type, so product 2 with type 1 gives
									// 2001. The gas-style cases below reset it to 100 plus
									// DeckType when a mod pointer is present.
									seq = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode * 1000 + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type;
                                    // Only Type 1 asks CheckUnit for a price unit. Either way its
                                    // result becomes the UnitId column of the deck rows built
                                    // below.
                                    if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type == 1)
                                    {
                                        iret = CheckUnit(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode, gasbaseunit, true);
                                    }
                                    else
                                    {
                                        iret = CheckUnit(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode, gasbaseunit, false);
                                    }
                                    str.AssignString(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.STARTDATE.ToString() + " : " + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode.ToString());
                                    // In each case, a LeaseDeck row is written only when there is
                                    // no mod pointer, and a stream link is recorded through
                                    // SetLinkage. Types 17 and 59 follow their own rules. Types
                                    // with no case here produce no deck row and no link.
                                    switch (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type)
									{
									case 1:  //* OIL
                                        if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer <= 0)
                                        {
                                            // The row layout follows the LeaseDeck columns from
                                            // buildTable. The Label joins ProjectID, lease, type,
                                            // product code, ImportTime and action with hyphens;
                                            // project 7, lease 120, type 1, product 2 and action 1
                                            // give 7-120-1-2-<ImportTime>-1.
                                            rowvals = this.LeaseDeck.NewRow();
                                            rowvals[0] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id;
                                            rowvals[1] = iret;
                                            rowvals[2] = this.par.ProjectID.ToString() + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id.ToString() + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type.ToString()
                                                + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode.ToString() + "-" + par.ImportTime + "-" + action.ToString();
                                            rowvals[3] = prodid;
                                            rowvals[4] = DeckType;
                                            // Oil rows multiply, and their CapValue comes from the
                                            // first RealParam.
                                            rowvals[5] = Deck_ActionsEnum.Deck_Multi;
                                            rowvals[6] = par.GetLinkDateWP(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.STARTDATE, 0, new ClaString("lpv"), GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode);
                                            rowvals[7] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.RealParam[0];
                                            rowvals[8] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode * 1000 + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type;
                                            rowvals[9] = 0;
                                            rowvals[10] = 0;
                                            LeaseDeck.Rows.Add(rowvals);
                                        }
                                        // The link is written for both plain and mod-pointer oil
                                        // records. loc is false, so a positive mod pointer is kept
                                        // as the model-deck mpvid.
                                        this.SetLinkage(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer, prodid, DeckType, false, seq, strem, 1);
                                        //*** severance and adval revenue using wp pct for taxes
                                        if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer > 0)
										{
                                            // With a mod pointer, a non-zero fourth RealParam adds
                                            // a severance percentage line. It is a Deck_Add row
                                            // with UnitId 39, deck type 5 and oldtype 300, plus a
                                            // local link and a segment whose value is the
                                            // percentage divided by 100, so 4.5 becomes 0.045.
                                            // action is increased first, so this label ends in -2
                                            // instead of -1.
                                            if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.RealParam[3] != 0)
                                            {
                                                action = action + 1;
                                                rowvals = this.LeaseDeck.NewRow();
                                                rowvals[0] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id;
                                                rowvals[1] = 39;
                                                rowvals[2] = this.par.ProjectID.ToString() + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id.ToString() + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type.ToString()
                                                    + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode.ToString() + "-" + par.ImportTime + "-" + action.ToString();  //MPV Pct Sev from MPV
                                                rowvals[3] = prodid;
                                                rowvals[4] = 5;
                                                rowvals[5] = Deck_ActionsEnum.Deck_Add;
                                                rowvals[6] = par.GetLinkDateWP(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.STARTDATE, 0, new ClaString("lpv"), GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode);
                                                rowvals[7] = 0;
                                                rowvals[8] = 300;
                                                rowvals[9] = 0;
                                                rowvals[10] = 0;
                                                LeaseDeck.Rows.Add(rowvals);
                                                this.SetLinkage(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id, 0, prodid, 5, true, 300, strem, 1);
                                                rowvals = this.LeaseDeckSegment.NewRow();
                                                rowvals[0] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id;
                                                rowvals[1] = prodid;
                                                rowvals[2] = 300;
                                                rowvals[3] = 1;
                                                rowvals[4] = -1;
                                                rowvals[5] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.RealParam[3] / 100;
                                                rowvals[6] = 0;
                                                LeaseDeckSegment.Rows.Add(rowvals);
											}
											// A non-zero fifth RealParam adds an ad valorem line
											// with deck type 6, action Deck_Pct and oldtype 400.
											// Its segment value is stored as given, not divided by
											// 100. The label ends in -2 or -3, depending on
											// whether the severance line was added.
											if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.RealParam[4] != 0)
											{
												action = action + 1;
                                                rowvals = this.LeaseDeck.NewRow();
												rowvals[0] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id;
                                                rowvals[1] = iret;
                                                rowvals[2] = this.par.ProjectID.ToString() + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id.ToString() + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type.ToString()
                                                    + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode.ToString() + "-" + par.ImportTime + "-" + action.ToString();  //MPV Pct AdVal
                                                rowvals[3] = prodid;
                                                rowvals[4] = 6; //** adval
                                                rowvals[5] = Deck_ActionsEnum.Deck_Pct;
												rowvals[6] = par.GetLinkDateWP(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.STARTDATE, 0, new ClaString("lpv"), GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode);
                                                rowvals[7] = 0;
                                                rowvals[8] = 400;
                                                rowvals[9] = 0;
                                                rowvals[10] = 0;
                                                LeaseDeck.Rows.Add(rowvals);
                                                this.SetLinkage(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id, 0, prodid, 6, true, 400, strem, 1);
                                                rowvals = this.LeaseDeckSegment.NewRow();
                                                rowvals[0] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id;
                                                rowvals[1] = prodid;
                                                rowvals[2] = 400;
                                                rowvals[3] = 1;
                                                rowvals[4] = -1;
                                                rowvals[5] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.RealParam[4];
                                                rowvals[6] = 0;
                                                LeaseDeckSegment.Rows.Add(rowvals);
											}
                                        }
                                        break;
									// Gas and types 9 to 14 follow one pattern. The plain row
									// takes its action from the first BoolParam, copies the second
									// and third BoolParam into FixedEsc and MajorCap, and always
									// has a label ending in -1. With a mod pointer, no row is
									// added and seq becomes 100 plus DeckType before the link is
									// written.
									case 2:  //* GAS
										if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer <= 0)
										{
                                            rowvals = this.LeaseDeck.NewRow();
                                            rowvals[0] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id;
                                            rowvals[1] = iret;
                                            rowvals[2] = this.par.ProjectID.ToString() + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id.ToString() + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type.ToString()
                                                + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode.ToString() + "-" + par.ImportTime + "-1";

                                            // prodid is recomputed from the product code and type,
                                            // and this value is also the one SetLinkage receives
                                            // below.
                                            prodid = this.GetSpecialProduct(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type);
                                            rowvals[3] = prodid;
                                            rowvals[4] = DeckType;
                                            //*** Wellhead Sales Price attribute - must zero out starting rev
                                            if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.BoolParam[0] > 0)
                                                rowvals[5] = Deck_ActionsEnum.Deck_Pct;
                                            else
                                                rowvals[5] = Deck_ActionsEnum.Deck_Add;
                                            rowvals[6] = par.GetLinkDateWP(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.STARTDATE, 0, new ClaString("lpv"), GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode);
                                            rowvals[7] = 0;
                                            rowvals[8] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode * 1000 + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type;
                                            rowvals[9] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.BoolParam[1];
                                            rowvals[10] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.BoolParam[2];
                                            LeaseDeck.Rows.Add(rowvals);
                                        }
                                        else
                                        {
                                            // Mod-pointer links use 100 plus the deck type as
                                            // their oldtype, the same form the escalation branch
                                            // uses, instead of ProductCode * 1000 + Type.
                                            seq = 100 + DeckType;
                                        }
                                        this.SetLinkage(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer, prodid, DeckType, false, seq, strem, 1);
                                        break;
									// Same handling as the gas case; only the record type in the
									// label and in oldtype differs.
									case 9:
                                        if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer <= 0)
                                        {
                                            rowvals = this.LeaseDeck.NewRow();
                                            rowvals[0] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id;
                                            rowvals[1] = iret;
                                            rowvals[2] = this.par.ProjectID.ToString() + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id.ToString() + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type.ToString()
                                                + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode.ToString() + "-" + par.ImportTime + "-1";

                                            prodid = this.GetSpecialProduct(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type);
                                            rowvals[3] = prodid;
                                            rowvals[4] = DeckType;
                                            //*** Wellhead Sales Price attribute - must zero out starting rev
                                            if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.BoolParam[0] > 0)
                                                rowvals[5] = Deck_ActionsEnum.Deck_Pct;
                                            else
                                                rowvals[5] = Deck_ActionsEnum.Deck_Add;
                                            rowvals[6] = par.GetLinkDateWP(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.STARTDATE, 0, new ClaString("lpv"), GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode);
                                            rowvals[7] = 0;
                                            rowvals[8] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode * 1000 + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type;
                                            rowvals[9] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.BoolParam[1];
                                            rowvals[10] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.BoolParam[2];
                                            LeaseDeck.Rows.Add(rowvals);
                                        }
                                        else
                                        {
                                            seq = 100 + DeckType;
                                        }
                                        this.SetLinkage(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer, prodid, DeckType, false, seq, strem, 1);
                                        break;
									// Same handling as the gas case, for type 10.
									case 10:
										if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer <= 0)
										{
                                            rowvals = this.LeaseDeck.NewRow();
                                            rowvals[0] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id;
                                            rowvals[1] = iret;
                                            rowvals[2] = this.par.ProjectID.ToString() + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id.ToString() + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type.ToString()
                                                + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode.ToString() + "-" + par.ImportTime + "-1";

                                            prodid = this.GetSpecialProduct(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type);
                                            rowvals[3] = prodid;
                                            rowvals[4] = DeckType;
                                            //*** Wellhead Sales Price attribute - must zero out starting rev
                                            if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.BoolParam[0] > 0)
                                                rowvals[5] = Deck_ActionsEnum.Deck_Pct;
                                            else
                                                rowvals[5] = Deck_ActionsEnum.Deck_Add;
                                            rowvals[6] = par.GetLinkDateWP(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.STARTDATE, 0, new ClaString("lpv"), GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode);
                                            rowvals[7] = 0;
                                            rowvals[8] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode * 1000 + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type;
                                            rowvals[9] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.BoolParam[1];
                                            rowvals[10] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.BoolParam[2];
                                            LeaseDeck.Rows.Add(rowvals);
                                        }
                                        else
                                        {
                                            seq = 100 + DeckType;
                                        }
                                        this.SetLinkage(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer, prodid, DeckType, false, seq, strem, 1);
                                        break;
									// Same handling as the gas case, for type 11.
									case 11:
										if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer <= 0)
										{
                                            rowvals = this.LeaseDeck.NewRow();
                                            rowvals[0] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id;
                                            rowvals[1] = iret;
                                            rowvals[2] = this.par.ProjectID.ToString() + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id.ToString() + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type.ToString()
                                                + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode.ToString() + "-" + par.ImportTime + "-1";

                                            prodid = this.GetSpecialProduct(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type);
                                            rowvals[3] = prodid;
                                            rowvals[4] = DeckType;
                                            //*** Wellhead Sales Price attribute - must zero out starting rev
                                            if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.BoolParam[0] > 0)
                                                rowvals[5] = Deck_ActionsEnum.Deck_Pct;
                                            else
                                                rowvals[5] = Deck_ActionsEnum.Deck_Add;
                                            rowvals[6] = par.GetLinkDateWP(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.STARTDATE, 0, new ClaString("lpv"), GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode);
                                            rowvals[7] = 0;
                                            rowvals[8] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode * 1000 + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type;
                                            rowvals[9] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.BoolParam[1];
                                            rowvals[10] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.BoolParam[2];
                                            LeaseDeck.Rows.Add(rowvals);
                                        }
                                        else
                                        {
                                            seq = 100 + DeckType;
                                        }
                                        this.SetLinkage(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer, prodid, DeckType, false, seq, strem, 1);
                                        break;
									// Same handling as the gas case, for type 12.
									case 12:
										if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer <= 0)
										{
                                            rowvals = this.LeaseDeck.NewRow();
                                            rowvals[0] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id;
                                            rowvals[1] = iret;
                                            rowvals[2] = this.par.ProjectID.ToString() + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id.ToString() + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type.ToString()
                                                + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode.ToString() + "-" + par.ImportTime + "-1";

                                            prodid = this.GetSpecialProduct(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type);
                                            rowvals[3] = prodid;
                                            rowvals[4] = DeckType;
                                            //*** Wellhead Sales Price attribute - must zero out starting rev
                                            if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.BoolParam[0] > 0)
                                                rowvals[5] = Deck_ActionsEnum.Deck_Pct;
                                            else
                                                rowvals[5] = Deck_ActionsEnum.Deck_Add;
                                            rowvals[6] = par.GetLinkDateWP(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.STARTDATE, 0, new ClaString("lpv"), GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode);
                                            rowvals[7] = 0;
                                            rowvals[8] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode * 1000 + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type;
                                            rowvals[9] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.BoolParam[1];
                                            rowvals[10] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.BoolParam[2];
                                            LeaseDeck.Rows.Add(rowvals);
                                        }
                                        else
                                        {
                                            seq = 100 + DeckType;
                                        }
                                        this.SetLinkage(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer, prodid, DeckType, false, seq, strem, 1);
                                        break;
									// Same handling as the gas case, for type 13.
									case 13:
										if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer <= 0)
										{
                                            rowvals = this.LeaseDeck.NewRow();
                                            rowvals[0] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id;
                                            rowvals[1] = iret;
                                            rowvals[2] = this.par.ProjectID.ToString() + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id.ToString() + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type.ToString()
                                                + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode.ToString() + "-" + par.ImportTime + "-1";

                                            prodid = this.GetSpecialProduct(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type);
                                            rowvals[3] = prodid;
                                            rowvals[4] = DeckType;
                                            //*** Wellhead Sales Price attribute - must zero out starting rev
                                            if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.BoolParam[0] > 0)
                                                rowvals[5] = Deck_ActionsEnum.Deck_Pct;
                                            else
                                                rowvals[5] = Deck_ActionsEnum.Deck_Add;
                                            rowvals[6] = par.GetLinkDateWP(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.STARTDATE, 0, new ClaString("lpv"), GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode);
                                            rowvals[7] = 0;
                                            rowvals[8] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode * 1000 + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type;
                                            rowvals[9] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.BoolParam[1];
                                            rowvals[10] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.BoolParam[2];
                                            LeaseDeck.Rows.Add(rowvals);
                                        }
                                        else
                                        {
                                            seq = 100 + DeckType;
                                        }
                                        this.SetLinkage(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer, prodid, DeckType, false, seq, strem, 1);
                                        break;
									// Same handling as the gas case, for type 14.
									case 14:
										if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer <= 0)
										{
                                            rowvals = this.LeaseDeck.NewRow();
                                            rowvals[0] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id;
                                            rowvals[1] = iret;
                                            rowvals[2] = this.par.ProjectID.ToString() + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id.ToString() + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type.ToString()
                                                + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode.ToString() + "-" + par.ImportTime + "-1";

                                            prodid = this.GetSpecialProduct(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type);
                                            rowvals[3] = prodid;
                                            rowvals[4] = DeckType;
                                            //*** Wellhead Sales Price attribute - must zero out starting rev
                                            if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.BoolParam[0] > 0)
                                                rowvals[5] = Deck_ActionsEnum.Deck_Pct;
                                            else
                                                rowvals[5] = Deck_ActionsEnum.Deck_Add;
                                            rowvals[6] = par.GetLinkDateWP(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.STARTDATE, 0, new ClaString("lpv"), GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode);
                                            rowvals[7] = 0;
                                            rowvals[8] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode * 1000 + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type;
                                            rowvals[9] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.BoolParam[1];
                                            rowvals[10] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.BoolParam[2];
                                            LeaseDeck.Rows.Add(rowvals);
                                        }
                                        else
                                        {
                                            seq = 100 + DeckType;
                                        }
                                        this.SetLinkage(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer, prodid, DeckType, false, seq, strem, 1);
                                        break;
									// Volume-style types 3 to 8 use Deck_Multi with CapValue from
									// the first RealParam. Their start date comes from
									// NoExpBefore, which applies the group, MiscQ and start-date
									// rules rather than a plain link date.
									case 4:  //* Gas Volume
										if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer <= 0)
										{
                                            rowvals = this.LeaseDeck.NewRow();
                                            rowvals[0] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id;
                                            rowvals[1] = iret;
                                            rowvals[2] = this.par.ProjectID.ToString() + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id.ToString() + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type.ToString()
                                                + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode.ToString() + "-" + par.ImportTime + "-" + action.ToString();

                                            prodid = this.GetSpecialProduct(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type);
                                            rowvals[3] = prodid;
                                            rowvals[4] = DeckType;
                                            rowvals[5] = Deck_ActionsEnum.Deck_Multi;
                                            // NoExpBefore reads the current file record and the
                                            // MiscQ buffer that was loaded when this lease was
                                            // first seen.
                                            rowvals[6] = this.NoExpBefore(IsGroup);
                                            rowvals[7] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.RealParam[0];
                                            rowvals[8] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode * 1000 + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type;
                                            rowvals[9] = 0;
                                            rowvals[10] = 0;
                                            LeaseDeck.Rows.Add(rowvals);
                                        }
                                        // Here seq keeps its ProductCode * 1000 + Type value even
                                        // with a mod pointer, unlike in the gas-style cases.
                                        this.SetLinkage(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer, prodid, DeckType, false, seq, strem, 1);
                                        break;
									// Same volume handling as type 4, including the NoExpBefore
									// start date.
									case 3:  //** OIL volume
										if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer <= 0)
										{
                                            rowvals = this.LeaseDeck.NewRow();
                                            rowvals[0] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id;
                                            rowvals[1] = iret;
                                            rowvals[2] = this.par.ProjectID.ToString() + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id.ToString() + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type.ToString()
                                                + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode.ToString() + "-" + par.ImportTime + "-" + action.ToString();

                                            prodid = this.GetSpecialProduct(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type);
                                            rowvals[3] = prodid;
                                            rowvals[4] = DeckType;
                                            rowvals[5] = Deck_ActionsEnum.Deck_Multi;
                                            rowvals[6] = this.NoExpBefore(IsGroup);
                                            rowvals[7] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.RealParam[0];

                                            rowvals[8] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode * 1000 + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type;
                                            rowvals[9] = 0;
                                            rowvals[10] = 0;
                                            LeaseDeck.Rows.Add(rowvals);
                                        }
                                        this.SetLinkage(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer, prodid, DeckType, false, seq, strem, 1);
                                        break;
									// Same volume handling as type 4.
									case 5:  //** NGLVOL
										if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer <= 0)
										{
                                            rowvals = this.LeaseDeck.NewRow();
                                            rowvals[0] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id;
                                            rowvals[1] = iret;
                                            rowvals[2] = this.par.ProjectID.ToString() + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id.ToString() + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type.ToString()
                                                + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode.ToString() + "-" + par.ImportTime + "-" + action.ToString();

                                            prodid = this.GetSpecialProduct(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type);
                                            rowvals[3] = prodid;
                                            rowvals[4] = DeckType;
                                            rowvals[5] = Deck_ActionsEnum.Deck_Multi;
                                            rowvals[6] = this.NoExpBefore(IsGroup);
                                            rowvals[7] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.RealParam[0];
                                            rowvals[8] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode * 1000 + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type;
                                            rowvals[9] = 0;
                                            rowvals[10] = 0;
                                            LeaseDeck.Rows.Add(rowvals);
                                        }
                                        this.SetLinkage(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer, prodid, DeckType, false, seq, strem, 1);
                                        break;
									// Same volume handling as type 4.
									case 6:  //** NGL PURITY
										if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer <= 0)
										{
                                            rowvals = this.LeaseDeck.NewRow();
                                            rowvals[0] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id;
                                            rowvals[1] = iret;
                                            rowvals[2] = this.par.ProjectID.ToString() + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id.ToString() + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type.ToString()
                                                + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode.ToString() + "-" + par.ImportTime + "-" + action.ToString();

                                            prodid = this.GetSpecialProduct(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type);
                                            rowvals[3] = prodid;
                                            rowvals[4] = DeckType;
                                            rowvals[5] = Deck_ActionsEnum.Deck_Multi;
                                            rowvals[6] = this.NoExpBefore(IsGroup);
                                            rowvals[7] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.RealParam[0];
                                            rowvals[8] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode * 1000 + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type;
                                            rowvals[9] = 0;
                                            rowvals[10] = 0;
                                            LeaseDeck.Rows.Add(rowvals);
                                        }
                                        this.SetLinkage(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer, prodid, DeckType, false, seq, strem, 1);
                                        break;
									// Same volume handling as type 4.
									case 7:  //** GPREM
										if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer <= 0)
										{
                                            rowvals = this.LeaseDeck.NewRow();
                                            rowvals[0] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id;
                                            rowvals[1] = iret;
                                            rowvals[2] = this.par.ProjectID.ToString() + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id.ToString() + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type.ToString() + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode.ToString() + "-" + par.ImportTime + "-" + action.ToString();

                                            prodid = this.GetSpecialProduct(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type);
                                            rowvals[3] = prodid;
                                            rowvals[4] = DeckType;
                                            rowvals[5] = Deck_ActionsEnum.Deck_Multi;
                                            rowvals[6] = this.NoExpBefore(IsGroup);
                                            rowvals[7] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.RealParam[0];
                                            rowvals[8] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode * 1000 + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type;
                                            rowvals[9] = 0;
                                            rowvals[10] = 0;
                                            LeaseDeck.Rows.Add(rowvals);
                                        }
                                        this.SetLinkage(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer, prodid, DeckType, false, seq, strem, 1);
                                        break;
									// Same volume handling as type 4.
									case 8:  //** GPUR
										if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer <= 0)
										{
                                            rowvals = this.LeaseDeck.NewRow();
                                            rowvals[0] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id;
                                            rowvals[1] = iret;
                                            rowvals[2] = this.par.ProjectID.ToString() + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id.ToString() + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type.ToString() + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode.ToString() + "-" + par.ImportTime + "-" + action.ToString();

                                            prodid = this.GetSpecialProduct(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type);
                                            rowvals[3] = prodid;
                                            rowvals[4] = DeckType;
                                            rowvals[5] = Deck_ActionsEnum.Deck_Multi;
                                            rowvals[6] = this.NoExpBefore(IsGroup);
                                            rowvals[7] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.RealParam[0];
                                            rowvals[8] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode * 1000 + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type;
                                            rowvals[9] = 0;
                                            rowvals[10] = 0;
                                            LeaseDeck.Rows.Add(rowvals);
                                        }
                                        this.SetLinkage(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer, prodid, DeckType, false, seq, strem, 1);
                                        break;
									// Types 15 and 16 use the Case product when the fourth
									// BoolParam is set, and otherwise the product mapped from
									// ProductCode.
									case 15:
										if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer <= 0)
										{
                                            rowvals = this.LeaseDeck.NewRow();
                                            rowvals[0] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id;
                                            rowvals[1] = iret;
                                            rowvals[2] = this.par.ProjectID.ToString() + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id.ToString() + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type.ToString()
                                                + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode.ToString() + "-" + par.ImportTime + "-" + action.ToString();

                                            if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.BoolParam[3] > 0)
                                                prodid = this.par.GetCorpProdIdFromName(new ClaString("Case"));
                                            else
                                                prodid = this.par.GetCorpProdId(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode);
                                            rowvals[3] = prodid;
                                            rowvals[4] = DeckType;
                                            rowvals[5] = Deck_ActionsEnum.Deck_Multi;
                                            // A start date on or before 1 January 1900, including
                                            // zero and negative codes, falls back to the global
                                            // AsOfDate.
                                            if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.STARTDATE > RTLProcs.DATE(1, 1, 1900))
                                                rowvals[6] = par.GetLinkDate(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.STARTDATE, 0, new ClaString(""));
                                            else
                                                rowvals[6] = par.GetLinkDate(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id, GlobalFileDefine.AsOfDate, 0, new ClaString(""));
                                            rowvals[7] = 0;
                                            rowvals[8] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode * 1000 + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type;
                                            rowvals[9] = 0;
                                            rowvals[10] = 0;
                                            LeaseDeck.Rows.Add(rowvals);
                                        }
                                        // With a mod pointer, no row is built, so the prodid
                                        // linked here is still the value from GetSpecialProduct.
                                        this.SetLinkage(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer, prodid, DeckType, false, seq, strem, 1);
                                        break;
									// Same handling as type 15: the product choice, the start-date
									// fallback and the linking are identical.
									case 16:
										if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer <= 0)
										{
                                            rowvals = this.LeaseDeck.NewRow();
                                            rowvals[0] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id;
                                            rowvals[1] = iret;
                                            rowvals[2] = this.par.ProjectID.ToString() + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id.ToString() + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type.ToString()
                                                + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode.ToString() + "-" + par.ImportTime + "-" + action.ToString();

                                            if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.BoolParam[3] > 0)
                                                prodid = this.par.GetCorpProdIdFromName(new ClaString("Case"));
                                            else
                                                prodid = this.par.GetCorpProdId(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode);
                                            rowvals[3] = prodid;
                                            rowvals[4] = DeckType;
                                            rowvals[5] = Deck_ActionsEnum.Deck_Multi;
                                            if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.STARTDATE > RTLProcs.DATE(1, 1, 1900))
                                                rowvals[6] = par.GetLinkDate(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.STARTDATE, 0, new ClaString(""));
                                            else
                                                rowvals[6] = par.GetLinkDate(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id, GlobalFileDefine.AsOfDate, 0, new ClaString(""));
                                            rowvals[7] = 0;
                                            rowvals[8] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode * 1000 + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type;
                                            rowvals[9] = 0;
                                            rowvals[10] = 0;
                                            LeaseDeck.Rows.Add(rowvals);
                                        }
                                        this.SetLinkage(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer, prodid, DeckType, false, seq, strem, 1);
                                        break;
									case 17:
										//** shrinkages - only use defaults if mpv not defined
                                        if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer <= 0)
										{
                                            //** shrink defaults are used
                                            GlobalFileDefine.__CLA_CVar_ShrQ.__CLA_RECORD.lseid = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id;
                                            // Looks for any ShrQ entry for the lease, matched on
                                            // its first field only. A lease with none skips the
                                            // record entirely.
                                            RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ShrQ, new int[]{1});
                                            if (RTLProcs.ERRORCODE() != 0)
												continue;
                                            // Walks ArcQueue by position from 1 to its record
                                            // count and stops early if a GET fails.
                                            arcidx = 1;
                                            for (int tmp = RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_ArcQueue); arcidx <= tmp; arcidx += 1)
											{
                                                RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ArcQueue, arcidx);
                                                if (RTLProcs.ERRORCODE() != 0)
													break;
                                                GlobalFileDefine.__CLA_CVar_ShrQ.__CLA_RECORD.lseid = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id;
                                                GlobalFileDefine.__CLA_CVar_ShrQ.__CLA_RECORD.arc = GlobalFileDefine.__CLA_CVar_ArcQueue.__CLA_RECORD.ArcId;
                                                GlobalFileDefine.__CLA_CVar_ShrQ.__CLA_RECORD.pcode = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode;
                                                // Each arc gets a ShrQ entry for this lease and
                                                // product. A missing entry is added with shrinkon
                                                // true, so an arc that has no entry yet counts as
                                                // having shrinkage on.
                                                RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ShrQ, new int[]{1, 2, 3});
                                                if (RTLProcs.ERRORCODE() != 0)
												{
                                                    GlobalFileDefine.__CLA_CVar_ShrQ.__CLA_RECORD.lseid = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id;
                                                    GlobalFileDefine.__CLA_CVar_ShrQ.__CLA_RECORD.arc = GlobalFileDefine.__CLA_CVar_ArcQueue.__CLA_RECORD.ArcId;
                                                    GlobalFileDefine.__CLA_CVar_ShrQ.__CLA_RECORD.pcode = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode;
                                                    GlobalFileDefine.__CLA_CVar_ShrQ.__CLA_RECORD.shrinkon = true;
                                                    RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_ShrQ);
                                                }
                                                // A deck row and a link are written only for the arc
                                                // equal to the lease's CurArcSeq, and only when
                                                // shrinkage is on for it.
                                                if (GlobalFileDefine.__CLA_CVar_ShrQ.__CLA_RECORD.shrinkon && GlobalFileDefine.__CLA_CVar_ShrQ.__CLA_RECORD.arc == GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CurArcSeq)
												{
                                                    rowvals = this.LeaseDeck.NewRow();
                                                    rowvals[0] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id;
                                                    rowvals[1] = iret;
                                                    rowvals[2] = this.par.ProjectID.ToString() + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id.ToString() + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type.ToString()
                                                        + "-" + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode.ToString() + "-" + par.ImportTime + "-" + action.ToString();

                                                    rowvals[3] = prodid;
                                                    rowvals[4] = DeckType;
                                                    if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.BoolParam[0] > 0)
                                                        rowvals[5] = Deck_ActionsEnum.Deck_Pct;
                                                    else
                                                        rowvals[5] = Deck_ActionsEnum.Deck_Add;
                                                    rowvals[6] = par.GetLinkDateWP(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.STARTDATE, 0, new ClaString("lpv"), GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode);
                                                    rowvals[7] = 0;
                                                    rowvals[8] = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode * 1000 + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type;
                                                    rowvals[9] = 0;
                                                    rowvals[10] = 0;
                                                    LeaseDeck.Rows.Add(rowvals);
                                                    this.SetLinkage(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer, prodid, DeckType, false, seq, strem, 1);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            //** shrink - these are mpv mods
                                            GlobalFileDefine.__CLA_CVar_ShrQ.__CLA_RECORD.lseid = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id;
                                            // The mod-pointer branch needs the same lease entry.
                                            // It only links existing ShrQ entries that have
                                            // shrinkage on for the current arc, writes no
                                            // LeaseDeck row, and adds no missing entries.
                                            RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ShrQ, new int[]{1});
                                            if (RTLProcs.ERRORCODE() != 0)
												continue;
                                            arcidx = 1;
                                            for (int tmp = RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_ArcQueue); arcidx <= tmp; arcidx += 1)
											{
                                                //** make sure the given arc we are on is a curarc
                                                RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ArcQueue, arcidx);
                                                if (RTLProcs.ERRORCODE() != 0)
													break;
                                                GlobalFileDefine.__CLA_CVar_ShrQ.__CLA_RECORD.lseid = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id;
                                                GlobalFileDefine.__CLA_CVar_ShrQ.__CLA_RECORD.arc = GlobalFileDefine.__CLA_CVar_ArcQueue.__CLA_RECORD.ArcId;
                                                GlobalFileDefine.__CLA_CVar_ShrQ.__CLA_RECORD.pcode = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode;
                                                RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ShrQ, new int[]{1, 2, 3});
                                                if (RTLProcs.ERRORCODE() == 0 && GlobalFileDefine.__CLA_CVar_ShrQ.__CLA_RECORD.shrinkon && GlobalFileDefine.__CLA_CVar_ShrQ.__CLA_RECORD.arc == GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CurArcSeq)
												{
                                                    SetLinkage(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ModPointer, prodid, DeckType, false, seq, strem, 1);
                                                }
                                            }
                                        }
                                        break;
									case 59:
                                        //* cash switching
                                        RTLProcs.CLEAR(GlobalFileDefine.__CLA_CVar_CashSwitchQ.__GetRecord());
                                        // The whole CashSwitchQ buffer is cleared first so no
                                        // field carries over from the previous entry; then a
                                        // switched-on entry is added with BaseDate -1 and zero
                                        // interest. AffectEcl is true when the first, second or
                                        // fourth BoolParam is non-zero; the third is not checked.
                                        GlobalFileDefine.__CLA_CVar_CashSwitchQ.__CLA_RECORD.lseId = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id;
                                        GlobalFileDefine.__CLA_CVar_CashSwitchQ.__CLA_RECORD.ProductCode = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode;
                                        GlobalFileDefine.__CLA_CVar_CashSwitchQ.__CLA_RECORD.BoolParam = 0;
                                        GlobalFileDefine.__CLA_CVar_CashSwitchQ.__CLA_RECORD.BaseDate = -1;
                                        GlobalFileDefine.__CLA_CVar_CashSwitchQ.__CLA_RECORD.CustomInt = false;
                                        GlobalFileDefine.__CLA_CVar_CashSwitchQ.__CLA_RECORD.Interest = 0;
                                        GlobalFileDefine.__CLA_CVar_CashSwitchQ.__CLA_RECORD.SwitchOn = true;
                                        if (RTLSupport.CastNumToBool(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.BoolParam[0]) || RTLSupport.CastNumToBool(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.BoolParam[1]) || RTLSupport.CastNumToBool(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.BoolParam[3]))
                                            GlobalFileDefine.__CLA_CVar_CashSwitchQ.__CLA_RECORD.AffectEcl = true;
                                        else 
                                            GlobalFileDefine.__CLA_CVar_CashSwitchQ.__CLA_RECORD.AffectEcl = false;
                                        RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_CashSwitchQ);
                                        break;
									}
								}
							}
							catch (Exception ex){
								// Stores the lease id in casecaseid and a message with the product
								// code, type and exception text; the loop then continues with the
								// next record.
								GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.casecaseid = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id;
                                GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.errstr.AssignString("LPV error: " + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode.ToString() + " : " + GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Type.ToString() + " : " + ex.Message);
                                RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_UserErrorQ);
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Creates the deck tables and their columns </summary>
		[NonProc]public void buildTable()
		{
			// Creates the four working tables and their four batch twins, each twin sharing its
			// primary table's DataTable name. Columns are added through iAdo.buildTableSchema with
			// a name and a type word, and the order of those calls fixes the indexes every row
			// builder writes by position.
			LeaseDeck = new System.Data.DataTable("LeaseDeck");
            CorpLinkdate = new System.Data.DataTable("CorpLinkdate");
            MM_StreamDeckModelDeck = new System.Data.DataTable("MM_StreamDeckModelDeck");
            LeaseDeckSegment = new System.Data.DataTable("LeaseDeckSegment");
            ProdStreamDeck = new System.Data.DataTable("ProdStreamDeck");
            LD = new System.Data.DataTable("LeaseDeck");
            MMSDMD = new System.Data.DataTable("MM_StreamDeckModelDeck");
            LDS = new System.Data.DataTable("LeaseDeckSegment");
            PSD = new System.Data.DataTable("ProdStreamDeck");
            iAdo.buildTableSchema("Lse_Id", "int", ref ProdStreamDeck);
            iAdo.buildTableSchema("Pcode", "int", ref ProdStreamDeck);
            iAdo.buildTableSchema("CorpStreamId", "int", ref ProdStreamDeck);
            iAdo.buildTableSchema("ArcSeq", "int", ref ProdStreamDeck);
            iAdo.buildTableSchema("Sequence", "int", ref ProdStreamDeck);
            iAdo.buildTableSchema("CorpDeckTypesId", "int", ref ProdStreamDeck);

            // CurSeq gets the same NextSeq value that SetLinkage writes to ProdStreamDeck's
            // Sequence, and the model-deck SQL matches on it.
            iAdo.buildTableSchema("Lse_Id", "int", ref MM_StreamDeckModelDeck);
            iAdo.buildTableSchema("CorpProductId", "int", ref MM_StreamDeckModelDeck);
            iAdo.buildTableSchema("CorpStreamId", "int", ref MM_StreamDeckModelDeck);
            iAdo.buildTableSchema("oldtype", "int", ref MM_StreamDeckModelDeck);
            iAdo.buildTableSchema("mpvid", "int", ref MM_StreamDeckModelDeck);
            iAdo.buildTableSchema("CurSeq", "int", ref MM_StreamDeckModelDeck);  //* this allows link to model to refs
            iAdo.buildTableSchema("CorpQual", "int", ref MM_StreamDeckModelDeck);

            iAdo.buildTableSchema("Lse_Id", "int", ref LeaseDeck);
            iAdo.buildTableSchema("UnitId", "int", ref LeaseDeck);
            iAdo.buildTableSchema("Label", "string", ref LeaseDeck);
            iAdo.buildTableSchema("CorpProductId", "int", ref LeaseDeck);
            iAdo.buildTableSchema("DeckType", "int", ref LeaseDeck);
            iAdo.buildTableSchema("Action", "int", ref LeaseDeck);
            iAdo.buildTableSchema("StartDate", "int", ref LeaseDeck);
            iAdo.buildTableSchema("CapValue", "float", ref LeaseDeck);
            iAdo.buildTableSchema("oldtype", "int", ref LeaseDeck);
            iAdo.buildTableSchema("FixedEsc", "int", ref LeaseDeck);
            iAdo.buildTableSchema("MajorCap", "int", ref LeaseDeck);

            iAdo.buildTableSchema("Lse_Id", "int", ref LeaseDeckSegment);
            iAdo.buildTableSchema("CorpProductId", "int", ref LeaseDeckSegment);
            iAdo.buildTableSchema("oldtype", "int", ref LeaseDeckSegment);
            iAdo.buildTableSchema("Sequence", "int", ref LeaseDeckSegment);
            iAdo.buildTableSchema("Length", "int", ref LeaseDeckSegment);
            iAdo.buildTableSchema("SegmentValue", "float", ref LeaseDeckSegment);
            iAdo.buildTableSchema("CustomInterest", "float", ref LeaseDeckSegment);

            iAdo.buildTableSchema("Lse_Id", "int", ref PSD);
            iAdo.buildTableSchema("Pcode", "int", ref PSD);
            iAdo.buildTableSchema("CorpStreamId", "int", ref PSD);
            iAdo.buildTableSchema("ArcSeq", "int", ref PSD);
            iAdo.buildTableSchema("Sequence", "int", ref PSD);
            iAdo.buildTableSchema("CorpDeckTypesId", "int", ref PSD);

            iAdo.buildTableSchema("Lse_Id", "int", ref MMSDMD);
            iAdo.buildTableSchema("CorpProductId", "int", ref MMSDMD);
            iAdo.buildTableSchema("CorpStreamId", "int", ref MMSDMD);
            iAdo.buildTableSchema("oldtype", "int", ref MMSDMD);
            iAdo.buildTableSchema("mpvid", "int", ref MMSDMD);
            iAdo.buildTableSchema("CurSeq", "int", ref MMSDMD);
            iAdo.buildTableSchema("CorpQual", "int", ref MMSDMD);

            // Same layout as LeaseDeck apart from the second column's name. Import copies
            // LeaseDeck's UnitId value into that column by position.
            iAdo.buildTableSchema("Lse_Id", "int", ref LD);
            iAdo.buildTableSchema("isPublished", "int", ref LD);
            iAdo.buildTableSchema("Label", "string", ref LD);
            iAdo.buildTableSchema("CorpProductId", "int", ref LD);
            iAdo.buildTableSchema("DeckType", "int", ref LD);
            iAdo.buildTableSchema("Action", "int", ref LD);
            iAdo.buildTableSchema("StartDate", "int", ref LD);
            iAdo.buildTableSchema("CapValue", "float", ref LD);
            iAdo.buildTableSchema("oldtype", "int", ref LD);
            iAdo.buildTableSchema("FixedEsc", "int", ref LD);
            iAdo.buildTableSchema("MajorCap", "int", ref LD);

            iAdo.buildTableSchema("Lse_Id", "int", ref LDS);
            iAdo.buildTableSchema("CorpProductId", "int", ref LDS);
            iAdo.buildTableSchema("oldtype", "int", ref LDS);
            iAdo.buildTableSchema("Sequence", "int", ref LDS);
            iAdo.buildTableSchema("Length", "int", ref LDS);
            iAdo.buildTableSchema("SegmentValue", "float", ref LDS);
            iAdo.buildTableSchema("CustomInterest", "float", ref LDS);

            iAdo.buildTableSchema("CorpLinkdateId", "int", ref CorpLinkdate);
            iAdo.buildTableSchema("CaseCaseId", "int", ref CorpLinkdate);
            iAdo.buildTableSchema("LinkType", "int", ref CorpLinkdate);
            iAdo.buildTableSchema("Offset", "int", ref CorpLinkdate);
            iAdo.buildTableSchema("CorpProductId", "int", ref CorpLinkdate);
            iAdo.buildTableSchema("LinkSegment", "int", ref CorpLinkdate);
            iAdo.buildTableSchema("CumVal", "float", ref CorpLinkdate);
		}
		/// <summary>
		/// Opens the file and loads its records </summary>
		[NonProc]public void LoadData()
		{
			// buildTable must come first because loadTable writes rows into the tables it creates.
			this.buildTable();
			// A non-zero Open result throws. Otherwise loadTable reads to the end of the file and
			// close is called after it returns.
			if (Open() != 0)
			{
				throw new System.Exception("Unable to open file, LseProdVal_FileCl.");
			}
			this.loadTable();
			close();
		}
		[NonProc]public int getaction(int mpvtype, int esctype)
		{
			// Maps an mpv type to an action code. Types 1 and 3 to 8 give 1; types 2 and 9 to 14
			// give 1 when esctype is 1 and 3 otherwise; types 15, 16 and 17 give 2; any other type
			// gives 0. For example, getaction(10, 2) returns 3.
			int ret = 0;
			int rv2 = mpvtype;
			if (rv2 == 1)
			{
				ret = 1; // oper ex
			}
			else if (rv2 == 3)
			{
				ret = 1; // oper ex
			}
			else if (rv2 == 4)
			{
				ret = 1;
			}
			else if (rv2 == 5)
			{
				ret = 1; //renewalbonus
			}
			else if (rv2 == 6)
			{
				ret = 1; //bonus
			}
			else if (rv2 == 7)
			{
				ret = 1; // MPV Sev, Adval
			}
			else if (rv2 == 8)
			{
				ret = 1;
			}
			else if (rv2 == 9)
			{
				if (esctype == 1)
				{
					ret = 1; // price
				}
				else
				{
					ret = 3;
				}
			}
			else if (rv2 == 10)
			{
				//*** escalations multiple
				if (esctype == 1)
				{
					ret = 1;
				}
				else
				{
					ret = 3;
				}
			}
			else if (rv2 == 11)
			{
				if (esctype == 1)
				{
					ret = 1;
				}
				else
				{
					ret = 3;
				}
			}
			else if (rv2 == 12)
			{
				if (esctype == 1)
				{
					ret = 1;
				}
				else
				{
					ret = 3;
				}
			}
			else if (rv2 == 13)
			{
				if (esctype == 1)
				{
					ret = 1;
				}
				else
				{
					ret = 3;
				}
			}
			else if (rv2 == 14)
			{
				if (esctype == 1)
				{
					ret = 1;
				}
				else
				{
					ret = 3;
				}
			}
			else if (rv2 == 2)
			{
				if (esctype == 1)
				{
					ret = 1;
				}
				else
				{
					ret = 3;
				}
			}
			else if (rv2 == 15)
			{
				ret = 2; //'Reservoir Cap or Lim'
			}
			else if (rv2 == 16)
			{
				ret = 2; //'Technical Abandonment'
			}
			else if (rv2 == 17)
			{
				ret = 2; //'Surface Indirect Shrinkages'
			}
			else
			{
				ret = 0;
			}
			return ret;
		}
		/// <summary>
		/// Local methods *
		/// </summary>
		[NonProc]public int GetSpecialProduct(int PCode, int mpvtype)
		{
			// Types 3 and 9 map to the Total_Wells product and types 4 and 10 to Case. For other
			// types, product codes of 40 and above are looked up in SchedExpQ: no entry uses
			// GetCorpProdId, a well-based entry uses Total_Wells, and any other entry uses Case.
			// Codes below 40 go straight to GetCorpProdId(PCode).
			int ret = 0;
			//***  this needs to work for flatfile as well
			ret = 0;
			int rv2 = mpvtype;
			if (rv2 == 3)
			{
				ret = par.GetCorpProdIdFromName(new ClaString("Total_Wells"));
			}
			else if (rv2 == 9)
			{
				ret = par.GetCorpProdIdFromName(new ClaString("Total_Wells"));
			}
			else if (rv2 == 4)
			{
				ret = par.GetCorpProdIdFromName(new ClaString("Case"));
			}
			else if (rv2 == 10)
			{
				ret = par.GetCorpProdIdFromName(new ClaString("Case"));
			}
			else
			{
				if (PCode >= 40)
				{
					GlobalFileDefine.__CLA_CVar_SchedExpQ.__CLA_RECORD.pcode = PCode;
					RTLProcs.GET(GlobalFileDefine.__CLA_CVar_SchedExpQ, new int[]{1});
					if (RTLProcs.ERRORCODE() != 0)
					{
						ret = par.GetCorpProdId(PCode);
					}
					else if (GlobalFileDefine.__CLA_CVar_SchedExpQ.__CLA_RECORD.wellbased)
					{
						ret = par.GetCorpProdIdFromName(new ClaString("Total_Wells"));
					}
					else
					{
						ret = par.GetCorpProdIdFromName(new ClaString("Case"));
					}
				}
				// Also covers a name lookup that gave zero or less, so a failed name lookup still
				// gets a product-code mapping attempt.
				if (ret <= 0)
				{
					ret = par.GetCorpProdId(PCode);
				}
			}
			return ret;
		}
		/// <summary>
		/// Returns the corp stream for an mpv type </summary>
		[NonProc]public int getCorpStream(int lseid, int pcode, int mpvtype)
		{
			// Most types return a fixed stream number: 1 and 2 give 2, 5 and 11 give 3, 6 and 12
			// give 4, 7, 8, 13 and 14 give 5, 15 gives 8, 16 gives 9, 17 gives 1, and anything
			// else gives 0. lseid is only used in the scheduled-expense lookups.
			int ret = 0;
			int rv2 = mpvtype;
			if (rv2 == 1)
			{
				ret = 2; // oper ex
			}
			else if (rv2 == 2)
			{
				ret = 2; // oper ex
			}
			else if (rv2 == 3)
			{
				//* check if pcode well is found.
				if (pcode == 17)
				{
					ret = 6;
				}
				else
				{
					// For types 3 and 9, product code 17 always gives stream 6. Any other code
					// must be in SchedExpQ, or the result is -99 and loadTable skips the record; a
					// code that is found takes its stream from GetSchedExpStream.
					GlobalFileDefine.__CLA_CVar_SchedExpQ.__CLA_RECORD.pcode = pcode;
					RTLProcs.GET(GlobalFileDefine.__CLA_CVar_SchedExpQ, new int[]{1});
					if (RTLProcs.ERRORCODE() != 0)
					{
						ret = -99;
					}
					else
					{
						ret = par.GetSchedExpStream(lseid, pcode);
					}
				}
			}
			else if (rv2 == 9)
			{
				//* check if pcode well is found.
				if (pcode == 17)
				{
					ret = 6;
				}
				else
				{
					GlobalFileDefine.__CLA_CVar_SchedExpQ.__CLA_RECORD.pcode = pcode;
					RTLProcs.GET(GlobalFileDefine.__CLA_CVar_SchedExpQ, new int[]{1});
					if (RTLProcs.ERRORCODE() != 0)
					{
						ret = -99;
					}
					else
					{
						ret = par.GetSchedExpStream(lseid, pcode);
					}
				}
			}
			else if (rv2 == 4)
			{
				//* check if pcode well is found.
				if (pcode == 18)
				{
					// Types 4 and 10 mirror types 3 and 9, but with product code 18 mapping to
					// stream 7.
					ret = 7;
				}
				else
				{
					GlobalFileDefine.__CLA_CVar_SchedExpQ.__CLA_RECORD.pcode = pcode;
					RTLProcs.GET(GlobalFileDefine.__CLA_CVar_SchedExpQ, new int[]{1});
					if (RTLProcs.ERRORCODE() != 0)
					{
						ret = -99;
					}
					else
					{
						ret = par.GetSchedExpStream(lseid, pcode);
					}
				}
			}
			else if (rv2 == 10)
			{
				//* check if pcode well is found.
				if (pcode == 18)
				{
					ret = 7;
				}
				else
				{
					GlobalFileDefine.__CLA_CVar_SchedExpQ.__CLA_RECORD.pcode = pcode;
					RTLProcs.GET(GlobalFileDefine.__CLA_CVar_SchedExpQ, new int[]{1});
					if (RTLProcs.ERRORCODE() != 0)
					{
						ret = -99;
					}
					else
					{
						ret = par.GetSchedExpStream(lseid, pcode);
					}
				}
			}
			else if (rv2 == 5)
			{
				ret = 3;
			}
			else if (rv2 == 11)
			{
				ret = 3;
			}
			else if (rv2 == 6)
			{
				ret = 4;
			}
			else if (rv2 == 12)
			{
				ret = 4;
			}
			else if (rv2 == 7)
			{
				ret = 5;
			}
			else if (rv2 == 8)
			{
				ret = 5;
			}
			else if (rv2 == 13)
			{
				ret = 5;
			}
			else if (rv2 == 14)
			{
				ret = 5;
			}
			else if (rv2 == 15)
			{
				ret = 8;
			}
			else if (rv2 == 16)
			{
				ret = 9;
			}
			else if (rv2 == 17)
			{
				ret = 1;
			}
			else
			{
				ret = 0; // error
			}
			return ret;
		}
		/// <summary>
		/// Returns the deck sequence for a deck type </summary>
		[NonProc]public int NextSeq(int DeckType)
		{
			// Starts at 100 and switches to the Sequence stored in CorpDeckSetQ for this deck type
			// when the entry exists and is positive. A deck type with no entry, or with a zero
			// sequence, gives 100.
			int ret = 0;
			ret = 100;
			GlobalFileDefine.__CLA_CVar_CorpDeckSetQ.__CLA_RECORD.CorpDeckTypeId = DeckType;
			RTLProcs.GET(GlobalFileDefine.__CLA_CVar_CorpDeckSetQ, new int[]{1});
			if (RTLProcs.ERRORCODE() == 0 && GlobalFileDefine.__CLA_CVar_CorpDeckSetQ.__CLA_RECORD.Sequence > 0)
			{
				ret = GlobalFileDefine.__CLA_CVar_CorpDeckSetQ.__CLA_RECORD.Sequence;
			}
			return ret;
		}
		[NonProc]private int CheckUnit(int lseid, int ModPointer, int ProdId, int gasbaseunit, bool isprice)
		{
			// Acts only when ProdId is 1 and isprice is true; every other call returns 0.
			// loadTable passes the record's ProductCode as ProdId and sets isprice only for Type
			// 1.
			int ret = 0;
			if (ProdId == 1)
			{
				if (isprice)
				{
					// This first GetConvUnit result only chooses between units 36 and 35 in the
					// wellhead case; the other branch replaces it.
					ret = par.GetConvUnit(ProdId, true);
					GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.LseId = lseid;
					RTLProcs.GET(GlobalFileDefine.__CLA_CVar_EcoDataQ, new int[]{1});
					if (ModPointer > 0)
					{
						GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.gasmodptr = ModPointer;
					}
					// Reads the first BoolParam straight from the current file record, so
					// CheckUnit has to be called while loadTable is on the record being processed.
					// The chosen gasprunit is written back to EcoDataQ with PUT, where
					// DoAllEnergyFactors later reads it.
					if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.BoolParam[0] > 0)
					{
						//*** wellhead per case
						if (ret == 1)
						{
							GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.gasprunit = 36; // 1,000,000btu
						}
						else
						{
							GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.gasprunit = 35;
						}
					}
					else
					{
						ret = par.GetConvUnit(ProdId, false);
						GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.gasprunit = ret;
					}
					RTLProcs.PUT(GlobalFileDefine.__CLA_CVar_EcoDataQ);
					// Returns the stored gasprunit rather than the GetConvUnit value, so the
					// wellhead case returns 36 or 35.
					ret = GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.gasprunit;
				}
			}
			return ret;
		}
		[NonProc]private int GetGasUnit(int lseid)
		{
			// Defaults to 50. It finds lsedata by EcoDataQ's current LseId, which
			// DoAllEnergyFactors also passes as lseid. When that lease is found, it asks the
			// database for the unit of product 10007 in the case's convention.
			int ret = 0;
			ret = 50; // per case
			GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.lse_id = GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.LseId;
			RTLProcs.GET(GlobalFileDefine.__CLA_CVar_lsedata, new int[]{1});
			if (RTLProcs.ERRORCODE() == 0)
			{
				string stmp = "SELECT ccu.NUnitId FROM Cases.Cases cc inner join Corp.ConventionUnit ccu on ccu.CorpConventionId = cc.CorpConventionId "
						+ "where ccu.CorpProductId = 10007 and cc.CaseCaseId = " + GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId.ToString();
				ret = par.QuerySingleValue(stmp);
			}
			return ret;
		}
		/// <summary>
		/// Adds the BTU energy factor rows </summary>
		[NonProc]public void DoAllEnergyFactors()
		{
			double btu = 0;
			System.Data.DataRow rowvals;
			int lastLse_Id = 0, ct = 0, nv = 0, cunit1 = 0, iRet = 0;
			int cunitmj = 0, cunitbtu = 0;
			// Looks up the corporate unit ids labelled BTU and MJ in CorpUnitQ by its second key;
			// an id stays 0 when its label is not found.
			try
			{
				GlobalFileDefine.__CLA_CVar_CorpUnitQ.__CLA_RECORD.Label.AssignString("BTU");
				RTLProcs.GET(GlobalFileDefine.__CLA_CVar_CorpUnitQ, new int[]{2});
				if (RTLProcs.ERRORCODE() == 0)
				{
					cunitbtu = GlobalFileDefine.__CLA_CVar_CorpUnitQ.__CLA_RECORD.CorpUnitId;
				}
				GlobalFileDefine.__CLA_CVar_CorpUnitQ.__CLA_RECORD.Label.AssignString("MJ");
				RTLProcs.GET(GlobalFileDefine.__CLA_CVar_CorpUnitQ, new int[]{2});
				if (RTLProcs.ERRORCODE() == 0)
				{
					cunitmj = GlobalFileDefine.__CLA_CVar_CorpUnitQ.__CLA_RECORD.CorpUnitId;
				}
                iRet = par.GetConvUnit(1, false);
                if(iRet >= 1 && iRet <= 5)
                    iRet = 4;
                if(iRet >= 13 && iRet <= 15)
			        iRet = 13;
				// lastLse_Id is used here as the position index while walking every EcoDataQ
				// entry; a failed GET ends the walk.
				lastLse_Id = 1;
				for (int tmp = RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_EcoDataQ); lastLse_Id <= tmp; lastLse_Id += 1)
				{
					RTLProcs.GET(GlobalFileDefine.__CLA_CVar_EcoDataQ, lastLse_Id);
					if (RTLProcs.ERRORCODE() != 0)
						break;
					//* mods object
					if (GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.gasmodptr > 0)
					{
						// For an entry with a gas mod pointer, a ModUsedQ unitid of 36 or 35
						// resets gasprunit: to 36 when the case's gas unit from GetGasUnit is 50,
						// and to 35 otherwise. The change is made in the queue buffer and is used
						// by the checks below.
						cunit1 = GetGasUnit(GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.LseId);
                        GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.ModPointer = GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.gasmodptr;
                        RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ModUsedQ, new int[]{2});
                        if (GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.unitid == 36 || GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.unitid == 35)
						{
							if (cunit1 == 50)
							{
								GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.gasprunit = 36; // 1,000,000btu
							}
							else
							{
								GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.gasprunit = 35;
							}
						}
					}
					// Only entries priced in unit 36 or 35 get an energy-factor row.
					if (GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.gasprunit == 36 || GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.gasprunit == 35)
					{
                        btu = (double)GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.BTU;
                        // A stored BTU of 0 or 1000 counts as unset and is replaced by a per-unit
                        // default: 1000 for unit 36 and 37.432 for unit 35. An entry with unit 35
                        // and BTU 1000 gets 37.432, while one with BTU 1030 keeps 1030.
                        if (GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.BTU == 0 || GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.BTU == 1000)
						{
							//** default btu value per unit type
							if (GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.gasprunit == 36)   // 1,000,000btu
							{
								btu = 1000;
							}
							else
							{
								btu = 37.432;
							}
						}
						if (GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.gasprunit == 36)   // 1,000,000btu
						{
							cunit1 = cunitbtu;
						}
						else
						{
							cunit1 = cunitmj;
						}
						nv = 0;
						ct = 99;
						// Adds a Deck_Multi row for product 1 and deck type 8, with UnitId 0,
						// oldtype 900 and a label of the form ProjectID-lease-BTU-ImportTime-99.
						// It is dated at the lease's link date for AsOfDate, and the btu value
						// itself goes in the matching segment row.
						rowvals = LeaseDeck.NewRow();
						rowvals[0] = GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.LseId;
						rowvals[1] = nv;
						rowvals[2] = par.ProjectID.ToString() + "-" + GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.LseId.ToString() + "-BTU-" + par.ImportTime + "-" + ct.ToString();

						rowvals[3] = 1;
						rowvals[4] = 8;
						rowvals[5] = Deck_ActionsEnum.Deck_Multi;
						rowvals[6] = par.GetLinkDate(GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.LseId, GlobalFileDefine.AsOfDate, 0, new ClaString(""));
						rowvals[7] = 0;
						rowvals[8] = 900;
						rowvals[9] = 0;
						rowvals[10] = 0;
						LeaseDeck.Rows.Add(rowvals);
						// loc is true and modpnt is 0, so the model-deck row carries mpvid 0 and
						// is matched through the lpv join in ImportMMStreamDeckMD.
						this.SetLinkage(GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.LseId, 0, 1, 8, true, 900, 2, 1);
						rowvals = LeaseDeckSegment.NewRow();
						rowvals[0] = GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.LseId;
						rowvals[1] = 1;
						rowvals[2] = 900;
						rowvals[3] = 1;
						rowvals[4] = -1;
						rowvals[5] = btu;
						rowvals[6] = 0;
						LeaseDeckSegment.Rows.Add(rowvals);
					}
				}
			}
			catch (Exception ex){
				// One failure stops the whole walk, and the error is queued against the EcoDataQ
				// entry that was current.
				GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.casecaseid = GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.LseId;
				GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.errstr.AssignString("BTU error: " + ex.Message);
				RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_UserErrorQ);
			}
		}
		/// <summary>
		/// Returns the start date for a volume deck line </summary>
		[NonProc]private int NoExpBefore(bool isGrp)
		{
			// Builds a start date by trying rules in order and keeping the first positive result.
			// Group cases try the record start date first. Then, when the lease's MiscQ entry has
			// a positive bytevalue or longvalue and a positive type, up to six MiscQ-driven rules
			// are tried. Last comes GetLinkDateWP with the lpv tag.
			int ret = 0;
			int nv = 0;
			int lastLse_Id = 0;
			ret = 0;
			// For group cases, STARTDATE -6 or -8 asks for the first-production link date. Any
			// other value of zero or below asks for the AsOf link date, and a date after 1 January
			// 1950 uses that date. A positive date on or before 1950 leaves ret at 0 for the rules
			// below.
			if (isGrp)
			{
				//**** if startdate is -6 or -8 then use first prod
				if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.STARTDATE == -6 || GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.STARTDATE == -8)
				{
					ret = par.GetLinkDate(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id, 0, 0, new ClaString("FirstProd"));
				}
				else
				{
					if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.STARTDATE <= 0)
					{
						ret = par.GetLinkDate(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id, 0, 0, new ClaString("AsOf"));
					}
					if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.STARTDATE > RTLProcs.DATE(1, 1, 1950))
					{
						ret = par.GetLinkDate(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.STARTDATE, 0, new ClaString(""));
					}
				}
			}
			// MiscQ holds the type-24 entry fetched when the lease was first seen, or a cleared
			// buffer. A cleared buffer fails this test, and the method goes straight to the
			// default.
			if (GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.bytevalue > 0 || GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.longvalue > 0)
			{
				if (GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.type > 0)
				{
					if (ret <= 0)
					{
						// Rule 1: a longvalue strictly between 1900 and 2300 is taken as a date.
						// nv is the record start date if that is later than this date, else
						// AsOfDate if that is later, else the date itself. With longvalue in
						// March, AsOfDate in June and STARTDATE 0, nv is AsOfDate.
						if (GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.longvalue > RTLProcs.DATE(1, 1, 1900) && GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.longvalue < RTLProcs.DATE(1, 1, 2300))
						{
							if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.STARTDATE > GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.longvalue)
							{
								nv = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.STARTDATE;
							}
							else if (GlobalFileDefine.AsOfDate > GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.longvalue)
							{
								nv = GlobalFileDefine.AsOfDate;
							}
							else
							{
								nv = GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.longvalue;
							}
							ret = par.GetLinkDate(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id, nv, 0, new ClaString(""));
						}
					}
					if (ret <= 0)
					{
						//******* Production history of Lease
						if (par.StringContains(new ClaString("Seg"), GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.stringvalue))
						{
							// Rule 2: when stringvalue contains Seg, GetLinkDateWP receives
							// longvalue both as the date and as its last argument, together with
							// realvalue and the clipped string.
							lastLse_Id = GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.longvalue;
							ret = par.GetLinkDateWP(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id, GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.longvalue, (double)GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.realvalue, new ClaString(RTLProcs.CLIP((string)GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.stringvalue)), lastLse_Id);
						}
					}
					if (ret <= 0)
					{
						//*** start late but use asof
						if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.STARTDATE > RTLProcs.DATE(1, 1, 1900))
						{
							// Rule 3: a record start date after 1900 is used as it is, or replaced
							// by AsOfDate when stringvalue is exactly AsOf and AsOfDate is later.
							nv = GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.STARTDATE;
							if (RTLSupport.StringEqual(RTLProcs.CLIP((string)GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.stringvalue), "AsOf") && GlobalFileDefine.AsOfDate > GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.STARTDATE)
							{
								nv = GlobalFileDefine.AsOfDate;
							}
							ret = par.GetLinkDate(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id, nv, 0, new ClaString(""));
						}
					}
					if (ret <= 0)
					{
						//**** past cum prod
						if (RTLSupport.StringEqual(RTLProcs.CLIP((string)GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.stringvalue), "AsOf"))
						{
							// Rule 4: when stringvalue is AsOf and STARTDATE is 0 or -1, the link
							// date is built from AsOfDate and realvalue.
							if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.STARTDATE == 0 || GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.STARTDATE == -1)
							{
								nv = GlobalFileDefine.AsOfDate;
								ret = par.GetLinkDate(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id, nv, (double)GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.realvalue, new ClaString(RTLProcs.CLIP((string)GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.stringvalue)));
							}
						}
					}
					if (ret <= 0)
					{
						// Rule 5: when stringvalue is FirstProd or contains StartHist, and
						// STARTDATE is -1 or 0, a FirstProd link date is requested from longvalue
						// and realvalue.
						if (RTLSupport.StringEqual(RTLProcs.CLIP((string)GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.stringvalue), "FirstProd") || par.StringContains(new ClaString("StartHist"), GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.stringvalue))
						{
							if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.STARTDATE == -1 || GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.STARTDATE == 0)
							{
								ret = par.GetLinkDate(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id, GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.longvalue, (double)GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.realvalue, new ClaString("FirstProd"));
							}
						}
					}
					if (ret <= 0)
					{
						//** old date defaulting
						if (GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.STARTDATE == 0 || GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.STARTDATE == -1)
						{
							// Rule 6: a STARTDATE of 0 or -1 that is still unresolved uses
							// longvalue, realvalue and the string. This happens when bytevalue is
							// 0 with a longvalue after 1900, or when the string is AsOf, MajSeg1,
							// DeclSeg1, FirstProd or Seg1. Because && binds tighter than ||, the
							// string list applies whatever bytevalue is.
							if (GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.bytevalue == 0 && GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.longvalue > RTLProcs.DATE(1, 1, 1900) || (RTLSupport.StringEqual(RTLProcs.CLIP((string)GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.stringvalue), "AsOf") || RTLSupport.StringEqual(RTLProcs.CLIP((string)GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.stringvalue), "MajSeg1") || RTLSupport.StringEqual(RTLProcs.CLIP((string)GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.stringvalue), "DeclSeg1") || RTLSupport.StringEqual(RTLProcs.CLIP((string)GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.stringvalue), "FirstProd") || RTLSupport.StringEqual(RTLProcs.CLIP((string)GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.stringvalue), "Seg1")))
							{
								ret = par.GetLinkDate(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id, GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.longvalue, (double)GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.realvalue, new ClaString(RTLProcs.CLIP((string)GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.stringvalue)));
							}
						}
					}
				}
			}
			// Reached when every earlier rule gave zero or less, which includes all non-group
			// cases without a usable MiscQ entry.
			if (ret <= 0)
			{
				//** default to the linkdate wp
				ret = par.GetLinkDateWP(GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.Lse_Id, GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.STARTDATE, 0, new ClaString("lpv"), GlobalLseProdVal_FileCl.__CLA_CVar_LseProdVal_File.__CLA_CVar_Record.ProductCode);
			}
			return ret;
		}
		[NonProc]private int GetSeg([ParamType(EParamType.ValOrRes), ClaType(EClaType.String)] Clarion.ClaString instr)
		{
			// Takes the one character at position length-1 (Clarion positions count from 1) and
			// converts it with Convert.ToInt32. A digit from 2 to 5 is returned, and any other
			// number gives 1. A character that is not a digit makes Convert.ToInt32 throw.
			ClaString lstr = new ClaString((string)instr);
			int nv = 0, seelngth = 0;
			ClaString astr = new ClaString();
			nv = 1;
			seelngth = RTLProcs.LEN((string)lstr);
			astr.AssignString(RTLProcs.SUB((string)lstr, seelngth - 1, 1));
			seelngth = Convert.ToInt32((string)astr);
			if (seelngth > 1 && seelngth < 6)
			{
				nv = seelngth;
			}
			return nv;
		}
		/// <summary>
		/// Applies mod units and escalation deck types to published rows </summary>
		[NonProc]private void CheckPubModUnits() 
		{
			System.Data.DataRow rowvals, trow;
			System.Data.DataRow[] rows;
			int tmp = 0, tmp2 = 0, idx = 0, corpstrm = 0;
			// Walks LeaseDeck from the last row to the first and changes only Deck_Pct rows. Deck
			// types 4 and 11 give the values 2 and 9 and every other type gives 0; that value is
			// then matched against PubLinkQ's DeckType field.
			idx = LeaseDeck.Rows.Count;
			for (tmp = idx - 1; tmp >= 0; tmp += -1) 
			{
				rowvals = LeaseDeck.Rows[tmp];
				if (RTLSupport.ClaOperators.ClaValueEquality(rowvals[5], Deck_ActionsEnum.Deck_Pct))
				{
					corpstrm = 0;
					if (RTLSupport.ClaOperators.ClaValueEquality(rowvals[4], 4)) 
					{
						corpstrm = 2;
					}
					if (RTLSupport.ClaOperators.ClaValueEquality(rowvals[4], 11)) 
					{
						corpstrm = 9;
					}
					__CLA_CVar_PubLinkQ.__CLA_RECORD.lseid = RTLSupport.CastObjectToInt(rowvals[0]);
					__CLA_CVar_PubLinkQ.__CLA_RECORD.ProdId = RTLSupport.CastObjectToInt(rowvals[3]);
					__CLA_CVar_PubLinkQ.__CLA_RECORD.DeckType = corpstrm;
					// By their ClaOffset numbers, keys 1, 4 and 5 are lseid, ProdId and DeckType.
					// A match leads to a ModUsedQ lookup by mod pointer and product code, and a
					// found entry's unitid overwrites the row's UnitId column. Any miss leaves the
					// row unchanged.
					RTLProcs.GET(__CLA_CVar_PubLinkQ, new int[]{1, 4, 5});
					if (RTLProcs.ERRORCODE() == 0)
					{
						GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.ModPointer = __CLA_CVar_PubLinkQ.__CLA_RECORD.ModPointer;
						GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.pcode = __CLA_CVar_PubLinkQ.__CLA_RECORD.pcode;
						RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ModUsedQ, new int[]{2, 3});
						if (RTLProcs.ERRORCODE() == 0)
						{
							rowvals[1] = GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.unitid;
						}
					}
				}
			}
			//*** escalations
			idx = MM_StreamDeckModelDeck.Rows.Count;
			// For each model-deck row, finds the ModUsedQ escalation entry for its mpvid; only
			// entries with addtype above 0 and Esc set change anything. Such a row takes the
			// entry's oldtype. ProdStreamDeck rows for the same lease, the entry's product code
			// and the row's stream, with deck type 3 or 10, take the entry's deck type.
			for (tmp = idx - 1; tmp >= 0; tmp += -1) 
			{
				trow = MM_StreamDeckModelDeck.Rows[tmp];
				GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.ModPointer = RTLSupport.CastObjectToInt(trow[4]);
				GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.Esc = true;
				RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ModUsedQ, new int[]{2, 8});
				if (RTLProcs.ERRORCODE() == 0 && GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.addtype > 0 && GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.Esc)
				{
					trow[3] = GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.oldtype;
					// The Select filter is built from the values: lease and stream come from the
					// model-deck row and Pcode comes from the ModUsedQ entry.
					rows = ProdStreamDeck.Select("Lse_Id = " + RTLSupport.CastObjectToString(trow[0]) + " and Pcode = " + GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.pcode.ToString() + " and CorpStreamId = " + RTLSupport.CastObjectToString(trow[2]) + " and (CorpDeckTypesId =3 or CorpDeckTypesId = 10)");
					for (tmp2 = 0; tmp2 <= rows.Length - 1; tmp2++) 
					{
						rowvals = rows[tmp2];
						rowvals[5] = GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.decktype;
					}
				}
			}
		}
		/// <summary>
		/// build model deck
		/// </summary>
		[NonProc]private void ImportMMStreamDeckMD() 
		{
			par.LogTimeCum(new ClaString("ImportMMStreamDeckMD"), true);
			// #MMDeck is emptied and then reloaded with every MM_StreamDeckModelDeck row. #MMDeck,
			// #CaseJoin, #ModJoin and #LpvJoin are not created here, so they must already exist
			// for these statements to run.
			string sqlcom = "delete from #MMDeck";
			par.NonQuery(sqlcom);
			iAdo.bulkInsert("#MMDeck", this.MM_StreamDeckModelDeck, false);
			// The first insert handles rows that have an mpvid. Each row finds its case through
			// #CaseJoin, the case product stream by product and stream, and the
			// Model.ProdStreamDeck row by that stream, Sequence = CurSeq and qualifier. The model
			// deck comes from #ModJoin on oldtype and mpvid.
			sqlcom = "insert into Model.MM_StreamDeckModelDeck (ProdStreamDeckId,ModelDeckId) select psd.ProdStreamDeckId, mj.ModelDeckId from #MMDeck as inTbl" 
				  + " inner join #CaseJoin cj on cj.Lse_id = inTbl.Lse_Id inner join Cases.ProductStream cps on cps.CorpProductId = inTbl.CorpProductId"
				  + " and cps.CaseId = cj.CaseCaseId and cps.CorpStreamId = inTbl.CorpStreamId inner join Model.ProdStreamDeck psd on psd.CaseProductStreamId = cps.CaseProductStreamId"
				  + " and psd.Sequence = inTbl.CurSeq and psd.CorpQualifierId = inTbl.CorpQual inner join #ModJoin mj on mj.oldtype = inTbl.oldtype and mj.mpvid = inTbl.mpvid where inTbl.mpvid > 0";
			par.NonQuery(sqlcom);
			//**** lpv escalator which point to real mpv's
			sqlcom = "insert into Model.MM_StreamDeckModelDeck (ProdStreamDeckId,ModelDeckId) select psd.ProdStreamDeckId, lj.ModelDeckId from #MMDeck as inTbl"
				 + " inner join #CaseJoin cj on cj.Lse_id = inTbl.Lse_Id inner join Cases.ProductStream cps on cps.CorpProductId = inTbl.CorpProductId and cps.CaseId = cj.CaseCaseId"
				 + " and cps.CorpStreamId = inTbl.CorpStreamId inner join Model.ProdStreamDeck psd on psd.CaseProductStreamId = cps.CaseProductStreamId and psd.Sequence = inTbl.CurSeq"
				 + " and psd.CorpQualifierId = inTbl.CorpQual inner join #LpvJoin lj on lj.oldtype = inTbl.oldtype and lj.Lse_Id = inTbl.Lse_Id and lj.CorpProductId = inTbl.CorpProductId"
				 + " where inTbl.mpvid = 0";
			// Runs the second insert. It covers rows with mpvid 0, such as the BTU, severance and
			// ad valorem lines, and takes their model deck from #LpvJoin on oldtype, lease and
			// product.
			par.NonQuery(sqlcom);
			par.LogTimeCum(new ClaString("ImportMMStreamDeckMD"), false);
		}
		/// <summary>
		/// THIS IS TO INSERT INTO A DATATABLE
		/// </summary>
		[NonProc]public void SetLinkage(int lseid, int modpnt, int ProdId, int DeckType, bool loc, int oldtype, int stream, int CorpQual)
		{
			System.Data.DataRow row;
			int strm = 0, seq = 0;
			par.LogTimeCum(new ClaString("SetLinkage"), true);
			try
			{
				// Each call adds one ProdStreamDeck row and one MM_StreamDeckModelDeck row that
				// share lease, product, stream and the NextSeq sequence; the model-deck SQL
				// matches that shared sequence as CurSeq. CorpQual is written into
				// ProdStreamDeck's ArcSeq column, index 3.
				strm = stream;
				seq = NextSeq(DeckType);
				row = ProdStreamDeck.NewRow();
				row[0] = lseid;
				row[1] = ProdId;
				row[2] = strm;
				row[3] = CorpQual;
				row[4] = seq;
				row[5] = DeckType;
				ProdStreamDeck.Rows.Add(row);
				row = MM_StreamDeckModelDeck.NewRow();
				row[0] = lseid;
				row[1] = ProdId;
				row[2] = strm;
				row[3] = oldtype;
				// The mod pointer is kept only for non-local links with a positive pointer.
				// Everything else stores 0, so ImportMMStreamDeckMD routes it through the lpv
				// join.
				if (modpnt > 0 && !loc)
				{
					row[4] = modpnt;
				}
				else
				{
					row[4] = 0;
				}
				row[5] = seq;
				row[6] = CorpQual;
				MM_StreamDeckModelDeck.Rows.Add(row);
			}
			catch (Exception ex){
				// A failure is queued in UserErrorQ under the lease id, and the caller is not
				// interrupted.
				GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.casecaseid = lseid;
				GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.errstr.AssignString("LPV Linkage error: " + ex.Message);
				RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_UserErrorQ);
			}
			par.LogTimeCum(new ClaString("SetLinkage"), false);
		}
		/// <summary>
		/// Queue whose record is a 24-byte group of six ints: lseid, pcode, ModPointer, ProdId,
		/// DeckType and oldtype. RTLProcs GET, ADD and PUT work on it through __CLA_RECORD.
		/// </summary>
		[ClassType(EClassType.Queue), ClaGroupOffset(0), ClaGroupSize(24), NotTypeOnly] public class PubLinkQ : CQueue, IClaClass, System.Collections.Generic.IEnumerable<LseProdVal_FileCl.PubLinkQ.__CLA_QGrp_PubLinkQ>, System.Collections.IEnumerable
		{
			public __CLA_QGrp_PubLinkQ __CLA_RECORD
			{
				get
				{
					// m_rec is created as a __CLA_QGrp_PubLinkQ in __CLA___ClaInit, so this cast
					// holds for every instance.
					return (__CLA_QGrp_PubLinkQ)m_rec;
				}
			}
			public new virtual System.Collections.Generic.IEnumerator<LseProdVal_FileCl.PubLinkQ.__CLA_QGrp_PubLinkQ> GetEnumerator()
			{
				// Wraps the base enumerator so that foreach yields typed records.
				return RTLSupport.GetTypedEnumerator<__CLA_QGrp_PubLinkQ>(base.GetEnumerator());
			}
			public static string[] __CLA____FldNames;
            public static System.Collections.Hashtable __CLA____FldExtNames;
			
			static PubLinkQ()
			{
				__CLA____FldNames = new string[]{};
				__CLA____FldExtNames = new System.Collections.Hashtable();
			}
			public PubLinkQ() : base()
			{
				__CLA___ClaInit();
			}
			
			private void __CLA___ClaInit()
			{
				m_rec = new __CLA_QGrp_PubLinkQ(null);
			}
			public override void __CLA_CopyFrom(object grpFrom)
			{
				// Copies the queue state through the base class, then copies the record buffer
				// field by field.
				PubLinkQ from = (PubLinkQ)grpFrom;
				base.__CLA_CopyFrom(grpFrom);
				((IClaClass)m_rec).__CLA_CopyFrom(from.m_rec);
			}
			public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(System.Type _tp)
			{
				return Clarion.RTL.CDataBindingSupport.GenPropertyList(_tp);
			}
			[ClaGroupSize(24), ClaGroupOffset(0), ClassType(EClassType.Top)]
			public class __CLA_QGrp_PubLinkQ : CGroup, IClaClass, IQRecord
			{
				public __CLA_QGrp_PubLinkQ(string _pre) : base(_pre)
				{
					__CLA___ClaInit();
				}
				public __CLA_QGrp_PubLinkQ(string _pre, ref uint _offset, int _sz) : base(_pre, ref _offset, _sz)
				{
					__CLA___ClaInit();
				}
				public __CLA_QGrp_PubLinkQ() : base()
				{
					__CLA___ClaInit();
				}
				private void __CLA___ClaInit()
				{
					// Sets all six fields to 0 in declaration order.
					uint __CLA___tmpoffset = m_offset;
					lseid = 0;
					RTLSupport.ModOffset(ref __CLA___tmpoffset, 4);
					pcode = 0;
					RTLSupport.ModOffset(ref __CLA___tmpoffset, 4);
					ModPointer = 0;
					RTLSupport.ModOffset(ref __CLA___tmpoffset, 4);
					ProdId = 0;
					RTLSupport.ModOffset(ref __CLA___tmpoffset, 4);
					DeckType = 0;
					RTLSupport.ModOffset(ref __CLA___tmpoffset, 4);
					oldtype = 0;
					RTLSupport.ModOffset(ref __CLA___tmpoffset, 4);
				}
				/// <summary>
				/// Byte offsets 0 to 20 in steps of 4 match the Store and Retrieve order below.
				/// ClaOffset numbers 1 to 6 are the field numbers that GET keys refer to, as in the
				/// {1, 4, 5} lookup in CheckPubModUnits.
				/// </summary>
				[ClaGroupOffset(0), ClaOffset(1)] public int lseid;
				[ClaGroupOffset(4), ClaOffset(2)] public int pcode;
				[ClaGroupOffset(8), ClaOffset(3)] public int ModPointer;
				[ClaGroupOffset(12), ClaOffset(4)] public int ProdId;
				[ClaGroupOffset(16), ClaOffset(5)] public int DeckType;
				[ClaGroupOffset(20), ClaOffset(6)] public int oldtype;
				public static System.Collections.Hashtable __CLA____FldExtNamesID;

                public static string[] __CLA____FldNames;
                public static System.Collections.Hashtable __CLA____FldExtNames;
				static __CLA_QGrp_PubLinkQ() 
				{
					// Field names listed in the same order as their ClaOffset numbers.
					__CLA____FldNames = new string[]{"lseid", "pcode", "ModPointer", "ProdId", "DeckType", "oldtype"};
					__CLA____FldExtNames = new System.Collections.Hashtable();

					__CLA____FldExtNamesID = new System.Collections.Hashtable();
				}
				public override CGroup __CLA____Clone()
				{
					__CLA_QGrp_PubLinkQ rv = (__CLA_QGrp_PubLinkQ)base.__CLA____Clone();
					return rv;
				}
				public override void ___CLA_CopyFrom(object grpFrom)
				{
					__CLA_QGrp_PubLinkQ from = (__CLA_QGrp_PubLinkQ)grpFrom;
					base.___CLA_CopyFrom(grpFrom);
					lseid = from.lseid;
					pcode = from.pcode;
					ModPointer = from.ModPointer;
					ProdId = from.ProdId;
					DeckType = from.DeckType;
					oldtype = from.oldtype;
				}
				public int __CLA____Store(CGroupBuffer __buf, int __CLA___offset)
				{
					// Writes the six ints back to back from the given offset and returns the
					// offset just past them, so a record written at 0 ends at 24.
					__buf.SetSystem_Int32(lseid, __CLA___offset);
					__CLA___offset = __CLA___offset + 4;
					__buf.SetSystem_Int32(pcode, __CLA___offset);
					__CLA___offset = __CLA___offset + 4;
					__buf.SetSystem_Int32(ModPointer, __CLA___offset);
					__CLA___offset = __CLA___offset + 4;
					__buf.SetSystem_Int32(ProdId, __CLA___offset);
					__CLA___offset = __CLA___offset + 4;
					__buf.SetSystem_Int32(DeckType, __CLA___offset);
					__CLA___offset = __CLA___offset + 4;
					__buf.SetSystem_Int32(oldtype, __CLA___offset);
					__CLA___offset = __CLA___offset + 4;
					return __CLA___offset;
				}
				public int __CLA____Retrieve(CGroupBuffer __buf, int __CLA___offset)
				{
					// Reads the same layout that Store writes, then calls OnPropertyChanged.
					__buf.GetSystem_Int32(ref lseid, __CLA___offset);
					__CLA___offset = __CLA___offset + 4;
					__buf.GetSystem_Int32(ref pcode, __CLA___offset);
					__CLA___offset = __CLA___offset + 4;
					__buf.GetSystem_Int32(ref ModPointer, __CLA___offset);
					__CLA___offset = __CLA___offset + 4;
					__buf.GetSystem_Int32(ref ProdId, __CLA___offset);
					__CLA___offset = __CLA___offset + 4;
					__buf.GetSystem_Int32(ref DeckType, __CLA___offset);
					__CLA___offset = __CLA___offset + 4;
					__buf.GetSystem_Int32(ref oldtype, __CLA___offset);
					__CLA___offset = __CLA___offset + 4;
					OnPropertyChanged();
					return __CLA___offset;
				}
				public override int __CLA___GetSize()
				{
					// Six 4-byte ints give 24, which matches ClaGroupSize(24).
					int __retval = 0;
					__retval = __retval + 4;
					__retval = __retval + 4;
					__retval = __retval + 4;
					__retval = __retval + 4;
					__retval = __retval + 4;
					__retval = __retval + 4;
					return __retval;
				}
				public override void __CLA___Store(CGroupBuffer __buf)
				{
					__CLA____Store(__buf, 0);
				}
				public override void __CLA___Retrieve(CGroupBuffer __buf)
				{
					__CLA____Retrieve(__buf, 0);
				}
				public int __CLA___Compare(IQRecord grp, int idx)
				{
					// Compare indexes are zero-based: 0 is lseid and 5 is oldtype, one less than
					// their ClaOffset numbers. Any other index throws ArgumentOutOfRangeException.
					__CLA_QGrp_PubLinkQ from = (__CLA_QGrp_PubLinkQ)grp;
					switch (idx) 
					{
						case 3 :
							return ((IComparable)ProdId).CompareTo(from.ProdId);
						case 2 :
							return ((IComparable)ModPointer).CompareTo(from.ModPointer);
						case 4 :
							return ((IComparable)DeckType).CompareTo(from.DeckType);
						case 5 :
							return ((IComparable)oldtype).CompareTo(from.oldtype);
						case 0 :
							return ((IComparable)lseid).CompareTo(from.lseid);
						case 1 :
							return ((IComparable)pcode).CompareTo(from.pcode);
						default :
							throw new ArgumentOutOfRangeException();
					}
				}
				/// <summary>
				/// Holds an extra key value that the setter and getter below store and return
				/// unchanged.
				/// </summary>
				private int __CLA___AuxKey;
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
					// Both copy paths defer to the base group copy.
					base.__CLA_CopyFrom((CGroup)grp);
				}
				void IClaClass.__CLA_CopyFrom(object group)
				{
                    base.__CLA_CopyFrom(group);
				}
			}
		}
	}
}
